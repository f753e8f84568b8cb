/*
 * Maintains units of measure through an ItemsGroupsViewModel taken from the DataContext. On load
 * it fetches the unit list only for users with contributor or view rights, then always starts with
 * a blank unit in the editor. Save and Delete check contributor rights again, ask for
 * confirmation, call SaveUnit with a mode code (1 create, 2 update, 3 delete) and then reset to a
 * blank unit. A non-empty SelectedUnitType, meaning a unit was picked from the list, makes Save an
 * update; otherwise it is a create.
 */
using System.Windows;
using System.Windows.Controls;
using InventoryPlus.Library;
using LocalResources;
using InventoryPlus.ViewModel;
using System.Linq;
using Business.Entities.Entities;

namespace InventoryPlus.Views
{
    /// <summary>
    /// Interaction logic for ItemsUnits.xaml
    /// </summary>
    public partial class ItemsUnits : Window
    {
        public ItemsUnits()
        {
            InitializeComponent();
            this.Loaded += ItemsUnits_Loaded;
        }

        void ItemsUnits_Loaded(object sender, RoutedEventArgs e)
        {
            // Users with neither right get no unit list, but they still get the blank editor
            // below.
            if (Utility.Instance.GrantAccess(InventoryPlus.Library.Utility.AccessRights.MasterEntryContributor) || Utility.Instance.GrantAccess(InventoryPlus.Library.Utility.AccessRights.MasterEntryView))
            {
                Vm.onLoadUnitType();
            }

            CreateNewUnit();// just create a blank unit
            txtName.Focus();

        }



        /// <summary>
        /// Every handler goes through this cast, so the DataContext must hold an
        /// ItemsGroupsViewModel before Loaded fires.
        /// </summary>
        public ItemsGroupsViewModel Vm
        {
            get { return (ItemsGroupsViewModel)DataContext; }
        }



        private void btnNew_Click(object sender, RoutedEventArgs e)
        {
            CreateNewUnit();

        }
        private void CreateNewUnit()
        {
            // Replacing SelectedUnitItem with a fresh unit (decimal_part 0, empty type) clears the
            // editor fields bound to it.
            Vm.SelectedUnitItem = new unit_type { decimal_part = 0, type = "" };
            txtName.Focus();

        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {

            if (Vm.SelectedUnitItem == null)
                return;
            // Only contributors may change units.
            if (!Utility.Instance.GrantAccess(InventoryPlus.Library.Utility.AccessRights.MasterEntryContributor))
            {
                MessageBox.Show(MessageResources.User_access_Denied, MessageResources.Access_denied, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            // MessageBoxResult.No is the default button, so pressing Enter on the prompt cancels
            // the delete.
            if (MessageBox.Show(MessageResources.Do_you_want_to_delete_the_Unit + " " + Vm.SelectedUnitItem.type, MessageResources.Warning, MessageBoxButton.YesNo, MessageBoxImage.Hand, MessageBoxResult.No) == MessageBoxResult.No)
                return;

            Vm.SaveUnit(ItemsGroupsViewModel.DBOperation.Delete);
            MessageBox.Show(MessageResources.Deleted_Sucessfully, MessageResources.Saved);
            CreateNewUnit();// just create a blank unit

        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {

            if (Vm.SelectedUnitItem == null)
                return;
            // Only contributors may change units.
            if (!Utility.Instance.GrantAccess(InventoryPlus.Library.Utility.AccessRights.MasterEntryContributor))
            {
                MessageBox.Show(MessageResources.User_access_Denied, MessageResources.Access_denied, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            // A unit picked from the list is updated; otherwise a new unit is created.
            if ((Vm.SelectedUnitType != null && Vm.SelectedUnitType.Length > 0))
            {// for update factors

                if (MessageBox.Show(MessageResources.Do_you_want_to_Update_the_Unit + " " + Vm.SelectedUnitItem.type, MessageResources.Message, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                    return;

                Vm.SaveUnit(ItemsGroupsViewModel.DBOperation.Edit);
                MessageBox.Show(MessageResources.Updated_Sucessfully, MessageResources.Saved);
                CreateNewUnit();// just create a blank unit

                return;

            }
            else
            {// create  new


                if (Vm.SelectedUnitItem != null && Vm.SelectedUnitItem.type != null)
                {
                    // check whether unit with similar name already exits  before saving
                    if (Vm.UnitType.Where(s => s.type.Trim().ToUpper() == Vm.SelectedUnitItem.type.Trim().ToUpper()).Count() > 0)
                    {
                        MessageBox.Show(MessageResources.Unit_already_exist, MessageResources.NotSaved);
                        return;
                    }
                }

                if (MessageBox.Show(MessageResources.Do_you_want_to_Create_the_Unit + " " + Vm.SelectedUnitItem.type, MessageResources.Message, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                    return;

                Vm.SaveUnit(ItemsGroupsViewModel.DBOperation.Create);
                MessageBox.Show(MessageResources.Added_Sucessfully, MessageResources.Saved);
                CreateNewUnit();// just create a blank unit

            }

        }


        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();

        }

        private void Validation_Error(object sender, ValidationErrorEventArgs e)
        {
            // Adds or removes one from the view model's error count for each validation error, so
            // the count goes back to zero only when every Added has been matched by a Removed.
            if (e.Action == ValidationErrorEventAction.Added)

                Vm.UnitErrors += 1;

            if (e.Action == ValidationErrorEventAction.Removed)

                Vm.UnitErrors -= 1;



            // For non-contributors this disables Save and Delete the first time any validation
            // event fires.
            if (!Utility.Instance.GrantAccess(Utility.AccessRights.MasterEntryContributor))
            {
                btnSave.IsEnabled = false;
                btnDelete.IsEnabled = false;
            }
        }
    }
}
