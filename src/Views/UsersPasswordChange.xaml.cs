/*
 * Lets the signed-in user change their password. On load it reads the CustomPrincipal on the
 * current thread, shows its name, and has the UsersViewModel in the DataContext load that user
 * into SelectedItem. Saving checks the old password against the stored one, rejects a new password
 * that equals the old one or differs from its confirmation, and asks for confirmation before
 * calling UpdatePassword. On success it calls ResetUsers on an AuthenticationService and closes.
 */
using System;
using System.Threading;
using System.Windows;
using InventoryPlus.ViewModel;
using LocalResources;
using ModelBase.Bases;

namespace InventoryPlus.Views
{
    /// <summary>
    /// Interaction logic for UsersPasswordChange.xaml
    /// </summary>
    public partial class UsersPasswordChange : Window
    {
        public UsersPasswordChange()
        {
            InitializeComponent();
            Loaded += new RoutedEventHandler(UsersPasswordChange_Loaded);
        }
        void UsersPasswordChange_Loaded(object sender, RoutedEventArgs e)
        {
            // The principal is read with an as cast. Its Identity falls back to an anonymous
            // identity with Id 0 and an empty name when none has been set.
            var identity = Thread.CurrentPrincipal as CustomPrincipal;
            txtName.Text = identity.Identity.Name;
            Vm.GetCurrentLoggedInUser(identity.Identity.Id);
        }
        public UsersViewModel Vm
        {
            get { return ((UsersViewModel)DataContext); }
        }
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // Both sides are trimmed, so a typed "abc " matches a stored "abc".
            if (txtPasswordOld.Password.Trim() != Vm.SelectedItem.Password.Trim())
            {
                MessageBox.Show(MessageResources.Invalid_old_password, MessageResources.Message, MessageBoxButton.OK, MessageBoxImage.Hand);
                txtPasswordOld.SelectAll(); txtPasswordOld.Focus();

                return;
            }
            // This comparison is trimmed too, so "pass1" and "pass1 " count as the same password.
            if (txtPasswordNew.Password.Trim() == txtPasswordOld.Password.Trim())
            {
                MessageBox.Show(MessageResources.old_password_and_new_password_cannot_be_same, MessageResources.Message, MessageBoxButton.OK, MessageBoxImage.Hand);
                txtPasswordNew.SelectAll(); txtPasswordNew.Focus();

                return;
            }
            // On a mismatch, focus returns to the new-password box, not the confirmation box.
            if (txtPasswordNew.Password.Trim() != txtCnfPassword.Password.Trim())
            {
                MessageBox.Show(MessageResources.new_password_and_confirm_password_do_not_match, MessageResources.Message, MessageBoxButton.OK, MessageBoxImage.Hand);
                txtPasswordNew.SelectAll(); txtPasswordNew.Focus();

                return;
            }
            if (MessageBox.Show(MessageResources.Do_you_want_to_Save, MessageResources.Message, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                return;

            // The confirmation box's text is passed as typed, without trimming.
            if (Vm.UpdatePassword(Vm.SelectedItem.Id, txtCnfPassword.Password))
            {
                // ResetUsers sets this AuthenticationService instance's cached user list to null,
                // so its next AuthenticateUser call reads the Users table again.
                IAuthenticationService authenticationService = new AuthenticationService();
                authenticationService.ResetUsers();
                MessageBox.Show(MessageResources.Password_changed_sucessfully, MessageResources.Message, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                // When UpdatePassword returns false, the window stays open and no message is
                // shown.
                Close();
            }
        }
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void txtPasswordOld_PasswordChanged(object sender, RoutedEventArgs e)
        {

        }

        private void txtCnfPassword_PasswordChanged(object sender, RoutedEventArgs e)
        {

        }
    }
}
