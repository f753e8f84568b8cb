using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using C1.WPF.DataGrid;
using System.Windows.Automation.Peers;
using C1.WPF.DataGrid.Summaries;
using System.Text.RegularExpressions;
using Business.Entities;
using System.Globalization;
using InventoryPlus.Library;
using Business.Entities.Entities;
using InventoryPlus.ViewModel;

namespace InventoryPlus.Views
{
    /// <summary>
    /// Interaction logic for ItemsGroups.xaml
    /// </summary>
    public partial class ItemsGroups : Window
    {
        /// <summary>
        /// Creates the items groups window
        /// </summary>
        public ItemsGroups()
        {
            InitializeComponent();
        this.Loaded += new RoutedEventHandler(ItemsGroups_Loaded);

        }

        /// <summary>
        /// On load, a user with master entry rights gets the group list, the stock types (the first
        /// one selected) and the Under combo: a blank entry, then every group name.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void ItemsGroups_Loaded(object sender, RoutedEventArgs e)
        {
            this.Language = System.Windows.Markup.XmlLanguage.GetLanguage(System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag);
            if (Utility.Instance.GrantAccess(Utility.AccessRights.MasterEntryContributor) || Utility.Instance.GrantAccess(Utility.AccessRights.MasterEntryView))
            {
                Vm.onLoadItemsGroups();
                cmbStock_type.SelectedIndex = 0;
                cmbUnder.Items.Add("");
                foreach (Item_groups g in Vm.ItemsGroups)
                {
                    cmbUnder.Items.Add(g.group_name);
                }  
               
            }
            txtName.Focus();                          
        }

        /// <summary>
        /// The view model held in the DataContext.
        /// </summary>
        public ViewModel.ItemsGroupsViewModel Vm
        {
            get { return (ViewModel.ItemsGroupsViewModel)this.DataContext; }
        }

        private void btnNew_Click(object sender, RoutedEventArgs e)
        {
            CreateNewGroup();
        }

        /// <summary>
        /// creates new group
        /// </summary>
        private void CreateNewGroup()
        {
            this.Vm.SelectedGroupItem = new Item_groups() {show_batchno=false,show_expiredt=false};
            this.txtName.Focus();
        }

        /// <summary>
        /// Deletes the selected group when the user is a contributor, no item is in the group and
        /// the user confirms; a blank group is then put in the form.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            if (this.Vm.SelectedGroupItem == null)
            {
                return;
            }
            if (!Utility.Instance.GrantAccess(Utility.AccessRights.MasterEntryContributor))
            {
                MessageBox.Show(LocalResources.MessageResources.User_access_Denied, LocalResources.MessageResources.Access_denied, System.Windows.MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            if (Vm.GroupNameExistInItem(Vm.SelectedGroupItem.group_name.Trim()))
            {
                MessageBox.Show(LocalResources.MessageResources.Group_Exist_in_material, LocalResources.MessageResources.NotSaved);
                return;
            }


            if (MessageBox.Show(LocalResources.MessageResources.Do_you_want_to_delete_the_Group +" " + Vm.SelectedGroupItem.group_name, LocalResources.MessageResources.Warning, System.Windows.MessageBoxButton.YesNo, MessageBoxImage.Hand,MessageBoxResult.No) == MessageBoxResult.No)
                    return;
                Vm.SaveGroup(ViewModel.ItemsGroupsViewModel.DBOperation.Delete);
            MessageBox.Show(LocalResources.MessageResources.Deleted_Sucessfully, LocalResources.MessageResources.Saved);
            CreateNewGroup();
        }

        /// <summary>
        /// Saves the group when it has a stock type, the user is a contributor and no other group has
        /// its name: a stored group (Id above zero) is updated, a new one is created and a blank group
        /// then put in the form, each after the user confirms.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            if (this.Vm.SelectedGroupItem == null || (this.Vm.SelectedGroupItem.stock_type == 0))
            {
                return;
            }

            if (!Utility.Instance.GrantAccess(Utility.AccessRights.MasterEntryContributor))
            {
                MessageBox.Show(LocalResources.MessageResources.User_access_Denied, LocalResources.MessageResources.Access_denied, System.Windows.MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            if (this.Vm.SelectedGroupItem != null && this.Vm.SelectedGroupItem.group_name != null && this.Vm.ItemsGroups.Where(s => s.Id != this.Vm.SelectedGroupItem.Id && s.group_name.Trim().ToUpper() == this.Vm.SelectedGroupItem.group_name.Trim().ToUpper()).Count() > 0)
            {
                MessageBox.Show(LocalResources.MessageResources.Group_already_exist, LocalResources.MessageResources.NotSaved);
                return;

            }
            if (this.Vm.SelectedGroupItem.Id > 0)
            {
                if (MessageBox.Show(LocalResources.MessageResources.Do_you_want_to_Update_the_Group + " " + Vm.SelectedGroupItem.group_name, LocalResources.MessageResources.Message, System.Windows.MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                    return;
                Vm.SaveGroup(ViewModel.ItemsGroupsViewModel.DBOperation.Edit);
                MessageBox.Show(LocalResources.MessageResources.Updated_Sucessfully, LocalResources.MessageResources.Saved);
                return;
            }



            if (MessageBox.Show(LocalResources.MessageResources.Do_you_want_to_Create_the_Group +" " + Vm.SelectedGroupItem.group_name, LocalResources.MessageResources.Message, System.Windows.MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                return;
            Vm.SaveGroup(ViewModel.ItemsGroupsViewModel.DBOperation.Create);

            MessageBox.Show(LocalResources.MessageResources.Added_Sucessfully, LocalResources.MessageResources.Saved);
            CreateNewGroup();


        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Check the Action is Added or Removed and Count Errors
        /// Buttons Disable or Enable according to the Error
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Validation_Error(object sender, System.Windows.Controls.ValidationErrorEventArgs e)
        {
            if (e.Action == System.Windows.Controls.ValidationErrorEventAction.Added)
                this.Vm.Errors++;
            if (e.Action == System.Windows.Controls.ValidationErrorEventAction.Removed)
                this.Vm.Errors--;

            if (this.Vm.Errors <= 0)
            {
                if (btnSave != null)
                {
                    btnSave.IsEnabled = true;
                }
            }
            else
            {
                if (btnSave != null)
                {
                    btnSave.IsEnabled = false;

                }
            }
        }

        private void cmbStock_type_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cmbStock_type.SelectedValue != null && (int)cmbStock_type.SelectedValue == (int)Utility.StockType.Batch)
            {
                if (chkShowExpiredDate != null)
                {
                    chkShowExpiredDate.IsEnabled = true;
                }
            }
            else
            {
                if (chkShowExpiredDate != null)
                {
                    chkShowExpiredDate.IsChecked = false;
                    chkShowExpiredDate.IsEnabled = false;

                }
            }

        }
    }
}
