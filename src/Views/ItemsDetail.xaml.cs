/*
 * Code-behind for an item master page whose view model is taken from the DataContext. On load it
 * enables the quick-link button for users with master-entry rights, sets the page language from
 * the current culture, adds a sum footer to the batch grid's qty column and asks the view model to
 * load its data; F5 and Refresh repeat that load. Choosing an item group or an item row shows the
 * batch grid and locks quantity only when the matched group's stock type is Batch. Save and Delete
 * check access rights and a chain of rules, then call the view model's Save with Create, Edit or
 * Delete, resetting the form to a blank item after a create or delete.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using C1.WPF.DataGrid;
using System.Windows.Automation.Peers;
using C1.WPF.DataGrid.Summaries;
using Business.Entities;
using Business.Entities.Entities;
using System.Globalization;
using InventoryPlus.Library;

namespace InventoryPlus.Views
{
    /// <summary>
    /// Interaction logic for ItemsDetail.xaml
    /// </summary>
    public partial class ItemsDetail : Page
    {
        public ItemsDetail()
        {
            InitializeComponent();
            // Setup is deferred to Loaded so the named controls and the DataContext are in place
            // when it runs.
            this.Loaded += new RoutedEventHandler(ItemsDetail_Loaded); 
        }

        void ItemsDetail_Loaded(object sender, RoutedEventArgs e)
        {
            if (Utility.Instance.GrantAccess(Utility.AccessRights.MasterEntryContributor) || Utility.Instance.GrantAccess(Utility.AccessRights.MasterEntryView))
            {
                btnItemQuickLink.IsEnabled = true;
            }
            // WPF bindings format and parse numbers and dates with this language, so the page
            // follows the user's regional settings instead of the default en-US.
            this.Language = System.Windows.Markup.XmlLanguage.GetLanguage(System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag);  
 
            txtName.Focus();
            // The batch grid must have a column keyed "qty"; the aggregate is attached to it.
            C1.WPF.DataGrid.DataGridColumn objDataGridColumn = this.grdBatch.Columns["qty"];
            
            C1.WPF.DataGrid.Summaries.DataGridAggregatesCollection objDataGridAggregate = new C1.WPF.DataGrid.Summaries.DataGridAggregatesCollection();
            // The footer sums the column, e.g. batch rows of 5 and 3 show "Total Quantity = 8".
            objDataGridAggregate.Add(new C1.WPF.DataGrid.Summaries.DataGridAggregateSum() { ResultFormat = "Total Quantity = {0}" });
            C1.WPF.DataGrid.Summaries.DataGridAggregate.SetAggregateFunctions(objDataGridColumn, objDataGridAggregate);
            this.KeyDown += new KeyEventHandler(ItemsDetail_KeyDown);
            // KeyDown is hooked before the first load, so F5 reloads through the same onLoad call.
            Vm.onLoad();

        }

        void ItemsDetail_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F5)
            {
                Vm.onLoad();
            }
        }

        #region public

        public ViewModel.ItemDetailsViewModel Vm
        {
            // The cast throws if the DataContext holds another type and yields null if none is
            // set, so every handler here needs an ItemDetailsViewModel in place.
            get { return (ViewModel.ItemDetailsViewModel)this.DataContext; }
        }

        #endregion

        private void cmbItemGroups_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            displayBatchEntryGrid();         

        }


        private void displayBatchEntryGrid()
        {
            // An index of -1 means no group is chosen; the panel and quantity box then keep their
            // last state.
            if (cmbItemGroups.SelectedIndex != -1)
            {
                // Groups are matched by name, trimmed and case-insensitive, so " tablets " matches
                // "TABLETS"; with no match nothing changes.
                Business.Entities.Entities.Item_groups objItem_groups= Vm.ItemsGroups.Where(s => s.group_name.ToUpper().Trim() == cmbItemGroups.SelectedValue.ToString().ToUpper().Trim()).FirstOrDefault();
                if (objItem_groups != null)
                {
                    if (objItem_groups.stock_type != (int)Utility.StockType.Batch)
                    {
                        gpBatchDetails.Visibility = System.Windows.Visibility.Hidden;
                        txtQty.IsEnabled = true;
                    }
                    else
                    {
                        gpBatchDetails.Visibility = System.Windows.Visibility.Visible;
                        txtQty.IsEnabled = false;
                        // For batch groups the quantity comes from the batch rows, so the single
                        // quantity field is zeroed and locked.
                        txtQty.Value = 0;
                       
                    }

                }
            }
        }

        private void grdItems_SelectionChanged(object sender, C1.WPF.DataGrid.DataGridSelectionChangedEventArgs e)
        {
            displayBatchEntryGrid();   
        }

        private void btnNew_Click(object sender, RoutedEventArgs e)
        {
            CreateNewItem();
        }

        private void CreateNewItem()
        {
            // The grid row is cleared before the blank item is set, so the form no longer shows
            // the old row's selection.
            this.grdItems.SelectedIndex = -1;
            this.Vm.SelectedItem = new Business.Entities.Entities.Items();
            this.txtName.Focus();
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            // An Id of 0 marks an item never saved, so there is nothing to delete.
            if (Vm.SelectedItem.Id == 0)
                return;

            if (!Utility.Instance.GrantAccess(Utility.AccessRights.MasterEntryContributor))
            {
                MessageBox.Show(LocalResources.MessageResources.User_access_Denied, LocalResources.MessageResources.Access_denied,System.Windows.MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            long purchaseCount = 0;
            long salesCount = 0;
            // Both counts come back through out parameters; any use in purchases or sales blocks
            // the delete, purchases checked first.
            Vm.IsItemExistInInvoice(Vm.SelectedItem.Id, out purchaseCount, out salesCount);
            if (purchaseCount > 0)
            {
                MessageBox.Show(LocalResources.MessageResources.Material_exists_in_purchase_ledger, LocalResources.MessageResources.Can_not_be_deleted, System.Windows.MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            if (salesCount > 0)
            {
                MessageBox.Show(LocalResources.MessageResources.Material_exists_in_sales_ledger, LocalResources.MessageResources.Can_not_be_deleted, System.Windows.MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            // The last argument makes No the default button, so pressing Enter cancels the delete.
            if (MessageBox.Show(LocalResources.MessageResources.Do_you_want_to_delete_the_material + " " + Vm.SelectedItem.name, LocalResources.MessageResources.Warning, System.Windows.MessageBoxButton.YesNo, MessageBoxImage.Hand, MessageBoxResult.No) == MessageBoxResult.No)
                return;

            Vm.Save(ViewModel.ItemDetailsViewModel.DBOperation.Delete);
            MessageBox.Show(LocalResources.MessageResources.Deleted_Sucessfully, LocalResources.MessageResources.Saved);
            CreateNewItem();
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {            
            // Committing the pending batch row edit first lets its values reach the model before
            // the checks and the save.
            this.grdBatch.EndEditRow(true);           

           // Without a name or a group the save stops silently, with no message.
           if(Vm.SelectedItem.name == null || cmbItemGroups.SelectedValue == null)
               return;
           if (!Utility.Instance.GrantAccess(Utility.AccessRights.MasterEntryContributor))
           {
               MessageBox.Show(LocalResources.MessageResources.User_access_Denied, LocalResources.MessageResources.Access_denied,System.Windows.MessageBoxButton.OK, MessageBoxImage.Asterisk);
               return;
           }
           // mrp may be null and then passes; only a set value of zero or less is rejected, e.g. 0
           // fails, null passes.
           if (Vm.SelectedItem.mrp <= 0 && Vm.SelectedItem.mrp != null)
           {
               MessageBox.Show(LocalResources.MessageResources.MRP_should_be_greater_then_zero, LocalResources.MessageResources.NotSaved);
               return;

           }
            Business.Entities.Entities.Item_groups objItem_groups= Vm.ItemsGroups.Where(s => s.group_name.ToUpper().Trim() == cmbItemGroups.SelectedValue.ToString().ToUpper().Trim()).FirstOrDefault();
            // The selling-rate rule applies only to non-batch groups; if no group matches the
            // selected name, the check is skipped.
            if (objItem_groups != null && objItem_groups.stock_type != (int)Utility.StockType.Batch)
            {
                if (Vm.SelectedItem.selling_rate <= 0 && Vm.SelectedItem.selling_rate != null)
                {
                    MessageBox.Show(LocalResources.MessageResources.Selling_rate_should_be_greater_then_zero, LocalResources.MessageResources.NotSaved);
                    return;

                }
            }
            // An Id above zero means a stored item, so it goes straight to update and skips the
            // duplicate name and alias checks below.
            if (Vm.SelectedItem.Id > 0)
            {
                if (MessageBox.Show(LocalResources.MessageResources.Do_you_want_to_Update_the_material + " " + Vm.SelectedItem.name, LocalResources.MessageResources.Message, System.Windows.MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                    return;
                Vm.Save(ViewModel.ItemDetailsViewModel.DBOperation.Edit);
                MessageBox.Show(LocalResources.MessageResources.Updated_Sucessfully, LocalResources.MessageResources.Saved);
                return;
            }

            // New items must have a name unique among all loaded items, compared trimmed and
            // case-insensitive.
            if (Vm.SelectedItem != null && Vm.SelectedItem.name != null && Vm.Items.Where(s => s.name.Trim().ToUpper() == Vm.SelectedItem.name.Trim().ToUpper()).Count() > 0)
            {
                MessageBox.Show(LocalResources.MessageResources.Material_already_exist, LocalResources.MessageResources.NotSaved);
                return;

            }

            // Items without an alias are filtered out first so the comparison never trims a null;
            // an empty alias on the new item is still compared.
            if (Vm.SelectedItem != null && Vm.SelectedItem.alias != null && Vm.Items.Where(s => s.alias != null).Where(s => s.alias.Trim().ToUpper() == Vm.SelectedItem.alias.Trim().ToUpper()).Count() > 0)
            {
                MessageBox.Show(LocalResources.MessageResources.Alias_already_exist, LocalResources.MessageResources.NotSaved);
                return;

            }
            
            if (MessageBox.Show(LocalResources.MessageResources.Do_you_want_to_Create_the_Material + Vm.SelectedItem.name, LocalResources.MessageResources.Message, System.Windows.MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                return;
            Vm.Save(ViewModel.ItemDetailsViewModel.DBOperation.Create);
            MessageBox.Show(LocalResources.MessageResources.Added_Sucessfully, LocalResources.MessageResources.Saved);
            // After a create the form is reset to a blank item, while an update keeps the edited
            // item shown.
            CreateNewItem();

           

        }

        private void btnRefresh_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Show(LocalResources.MessageResources.Refresh_Screen, LocalResources.MessageResources.Message, System.Windows.MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                return;
            Vm.onLoad();
        }

        /// <summary>
        /// Keeps the view model's error count in step with binding validation, raising it when an
        /// error is added and lowering it when one is removed.
        /// </summary>
        private void Validation_Error(object sender, ValidationErrorEventArgs e)
        {
            if (e.Action == ValidationErrorEventAction.Added)
                Vm.Errors++;
            if (e.Action == ValidationErrorEventAction.Removed)
                Vm.Errors--;
            // On every validation change a user without contributor rights has Save and Delete
            // disabled; nothing here enables them again.
            if (!Library.Utility.Instance.GrantAccess(Library.Utility.AccessRights.MasterEntryContributor))
            {
                btnSave.IsEnabled = false;
                btnDelete.IsEnabled = false;
            }
        }

        private void grdBatch_KeyDown(object sender, KeyEventArgs e)
        {
        }

        private void btnItemQuickLink_Click(object sender, RoutedEventArgs e)
        {
            // ShowDialog blocks this page until the quick-link window closes.
            SalesQuickLink objSalesQuickLink = new SalesQuickLink();
            objSalesQuickLink.ShowDialog();
        }
    }
}
