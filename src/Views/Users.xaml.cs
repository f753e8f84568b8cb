/*
 * A WPF window for maintaining user records: every button handler checks the selection, guards the
 * record with Id 1, requires administrator access, asks for confirmation and then calls
 * Vm.SaveUser with a mode code. That code is 1 for a new record, 2 for an existing one and 3 for a
 * delete. RefreshScreen runs on load and after each successful action to reset the form. The
 * password box is synced to the selected user by hand in both directions.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using InventoryPlus.Library;
using InventoryPlus.ViewModel;
using LocalResources;
using Business.Entities.Entities;
using ModelBase.Bases;

namespace InventoryPlus.Views
{
    /// <summary>
    /// Interaction logic for Users.xaml
    /// </summary>
    public partial class frmUsers : Window
    {
        public frmUsers()
        {
            InitializeComponent();
            Loaded += new RoutedEventHandler(frmUsers_Loaded);
        }
        /// <summary>
        /// Setting Language from the current culture makes bindings format numbers and dates for
        /// the user's locale instead of WPF's default en-US.
        /// </summary>
        void frmUsers_Loaded(object sender, RoutedEventArgs e)
        {
            Language = System.Windows.Markup.XmlLanguage.GetLanguage(System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag);
            RefreshScreen();
        }
        /// <summary>
        /// The window's DataContext must be a UsersViewModel, or every handler fails on this cast.
        /// </summary>
        public UsersViewModel Vm
        {
            get { return ((UsersViewModel)DataContext); }
        }
        private void btnNew_Click(object sender, RoutedEventArgs e)
        {
            RefreshScreen();
        }
        /// <summary>
        /// Clears the password box and selects a blank user with culture en-US. It then reloads the
        /// view model and focuses the name field, so Vm.SelectedItem is never null right after this
        /// runs.
        /// </summary>
        private void RefreshScreen()
        {
            txtPassword.Password = "";
            Vm.SelectedItem = new Users() { LocalCulture = "en-US" };
            Vm.onLoad();
            txtName.Focus();
            IAuthenticationService authenticationService = new AuthenticationService();
            authenticationService.ResetUsers();
        }
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            if (Vm.SelectedItem == null)
                return;

            // The record with Id 1 is refused before the access check, so even an administrator
            // sees the admin message.
            if (Vm.SelectedItem.Id == 1)
            {
                MessageBox.Show(MessageResources.Admin_user_cannot_be_deleted, MessageResources.Message, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            if(!Utility.Instance.GrantAccess(Utility.AccessRights.Administrator))
            {
                MessageBox.Show(MessageResources.User_access_Denied, MessageResources.Access_denied, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            // MessageBoxResult.No is the default button, so pressing Enter cancels the delete.
            if (MessageBox.Show(MessageResources.Do_you_want_to_Delete + " - " + Vm.SelectedItem.Username, MessageResources.Warning, MessageBoxButton.YesNo, MessageBoxImage.Hand, MessageBoxResult.No) == MessageBoxResult.No)
                return;

            Vm.SaveUser(3);
            MessageBox.Show(MessageResources.Deleted_Sucessfully, MessageResources.Saved);
            RefreshScreen();
        }
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            if (Vm.SelectedItem == null) return;
            if (Vm.SelectedItem.Id == 1)
            {
                MessageBox.Show(MessageResources.Admin_user_cannot_be_modified, MessageResources.Message, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            if (txtName.Text.Trim().Length == 0)
            {
                MessageBox.Show(MessageResources.Name_Cannot_Be_Blank, MessageResources.Message, MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
            if (!Utility.Instance.GrantAccess(Utility.AccessRights.Administrator))
            {
                MessageBox.Show(MessageResources.User_access_Denied, MessageResources.Access_denied, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            // An Id above zero means the record already exists and is updated; otherwise it is
            // added.
            if (Vm.SelectedItem != null && Vm.SelectedItem.Id > 0)
            {
                if (MessageBox.Show(MessageResources.Do_you_want_to_Update + " - " + Vm.SelectedItem.Username, MessageResources.Message, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                    return;

                Vm.SaveUser(2);
                MessageBox.Show(MessageResources.Updated_Sucessfully, MessageResources.Saved);
            }
            else
            {
                // The duplicate check trims and upper-cases both sides, so " bob" matches "BOB"
                // and the add is rejected.
                if (Vm.SelectedItem != null && Vm.SelectedItem.Username != null && Vm.UsersColl.Where(s => s.Username.Trim().ToUpper() == Vm.SelectedItem.Username.Trim().ToUpper()).Count() > 0)
                {
                    MessageBox.Show(MessageResources.User_name_already_exist, MessageResources.NotSaved);
                    return;
                }
                if (MessageBox.Show(MessageResources.Do_you_want_to_Save + " - " + Vm.SelectedItem.Username, MessageResources.Message, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                    return;

                Vm.SaveUser(1);
                MessageBox.Show(MessageResources.Added_Sucessfully, MessageResources.Saved);
            }
            RefreshScreen();
        }
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        /// <summary>
        /// Added and Removed events keep Vm.Errors as a running count of fields that currently fail
        /// validation.
        /// </summary>
        private void txt_Error(object sender, ValidationErrorEventArgs e)
        {
            if (e.Action == ValidationErrorEventAction.Added)
                Vm.Errors += 1;

            if (e.Action == ValidationErrorEventAction.Removed)
                Vm.Errors -= 1;
        }
        /// <summary>
        /// Only saved users (Id &gt; 0) load their password into the box, so selecting an unsaved
        /// row keeps whatever was typed.
        /// </summary>
        private void grdUsers_SelectionChanged(object sender, C1.WPF.DataGrid.DataGridSelectionChangedEventArgs e)
        {
            if (Vm.SelectedItem != null && Vm.SelectedItem.Id > 0)
                txtPassword.Password = Vm.SelectedItem.Password;
        }

        /// <summary>
        /// PasswordBox.Password cannot be data-bound, so each change is copied into the selected
        /// user here.
        /// </summary>
        private void txtPassword_PasswordChanged(object sender, RoutedEventArgs e)
        {
            Vm.SelectedItem.Password = txtPassword.Password;
        }
    }
}
