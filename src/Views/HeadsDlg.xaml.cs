/*
 * An entry dialog for ledger accounts, bound to an AccountInfoViewModel through its DataContext.
 * RefreshScreen resets the form to a blank record and runs on load, on New and after every
 * completed save or delete. Delete and Save run their checks in a fixed order and stop at the
 * first failure: a selected record, access rights, then rules specific to each action. A delete is
 * refused for the cash ledger's group or for any ledger used in purchase, sale or general
 * transactions. The dialog then calls Vm.Save with 1, 2 or 3, which go with the add, update and
 * delete success messages that follow.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Business.Entities.Entities;
using InventoryPlus.ViewModel;
using InventoryPlus.Library;

namespace InventoryPlus.Views
{
    /// <summary>
    /// Interaction logic for HeadsDlg.xaml
    /// </summary>
    public partial class HeadsDlg : Window
    {
        public HeadsDlg()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(HeadsDlg_Loaded);
        }

        void HeadsDlg_Loaded(object sender, RoutedEventArgs e)
        {
            // Applies the current culture to the window's XAML language, so bound numbers and
            // dates are formatted for that culture rather than the WPF default.
            this.Language = System.Windows.Markup.XmlLanguage.GetLanguage(System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag);
            Vm.onLoad();
            RefreshScreen();
        }
        /// <summary>
        /// Throws on first use if the DataContext is not an AccountInfoViewModel, because the cast
        /// is direct.
        /// </summary>
        public AccountInfoViewModel Vm
        {
            get { return (AccountInfoViewModel)this.DataContext; }
        }

        private void btnNew_Click(object sender, RoutedEventArgs e)
        {
            RefreshScreen();
        }
        private void RefreshScreen()
        {
            grdLedger.SelectedIndex = -1;
            // A new record has Id 0, which sends the next save down the add path. It starts with
            // an opening balance of 0 of type "CR" and is not an interstate party.
            Vm.SelectedItem = new Heads() { interstate_party = false, ob = 0, obtype = "CR" };
            txtName.Focus();

        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            if (Vm.SelectedItem == null || Vm.SelectedItem.Id == 0) return;
            if (!Utility.Instance.GrantAccess(Utility.AccessRights.MasterEntryContributor))
            {
                MessageBox.Show(LocalResources.MessageResources.User_access_Denied, LocalResources.MessageResources.Access_denied, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            // A record is refused if its group is the cash account, so every ledger in that group
            // is protected from deletion.
            if (Vm.SelectedItem.Group_Id == Utility.Instance.CashAccount)
            {
                MessageBox.Show(LocalResources.MessageResources.Special_ledger_cannot_be_deleted, LocalResources.MessageResources.Can_not_be_deleted, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            Int64 PurchaseExist = 0, SaleExist = 0, GeneralExist = 0;
            // Each count comes back through an out parameter, and the checks below report only the
            // first kind of transaction found, in the order purchase, sale, general.
            Vm.IsLedgerExistInTransaction(Vm.SelectedItem.Id, out PurchaseExist, out SaleExist, out GeneralExist);
            if (PurchaseExist > 0)
            {
                MessageBox.Show(LocalResources.MessageResources.Account_exist_in_purchase_transaction, LocalResources.MessageResources.Can_not_be_deleted, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            if (SaleExist > 0)
            {
                MessageBox.Show(LocalResources.MessageResources.Account_exist_in_sales_transaction, LocalResources.MessageResources.Can_not_be_deleted, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            if (GeneralExist > 0)
            {
                MessageBox.Show(LocalResources.MessageResources.Account_exist_in_general_transaction, LocalResources.MessageResources.Can_not_be_deleted, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            // The confirmation defaults to No, so pressing Enter cancels the delete.
            if ((MessageBox.Show(LocalResources.MessageResources.Do_you_want_to_Delete + " " + Vm.SelectedItem.head, LocalResources.MessageResources.Warning, MessageBoxButton.YesNo, MessageBoxImage.Stop, MessageBoxResult.No)) == MessageBoxResult.No) return;
            Vm.Save(3);
            MessageBox.Show(LocalResources.MessageResources.Deleted_Sucessfully, LocalResources.MessageResources.Saved);
            RefreshScreen();
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            if (Vm.SelectedItem == null) return;
            // The blank check uses the text box, so a name made only of spaces is rejected before
            // the access check runs.
            if (txtName.Text.Trim().Length == 0)
            {
                MessageBox.Show(LocalResources.MessageResources.Name_Cannot_Be_Blank, LocalResources.MessageResources.Message, MessageBoxButton.OK, MessageBoxImage.Stop);
                return;
            }
            if (!Utility.Instance.GrantAccess(Utility.AccessRights.MasterEntryContributor))
            {
                MessageBox.Show(LocalResources.MessageResources.User_access_Denied, LocalResources.MessageResources.Access_denied, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            // An Id above zero marks a record already stored, so it is updated after confirmation;
            // the duplicate-name check is not run on this path.
            if (Vm.SelectedItem.Id > 0)
            {
                if ((MessageBox.Show(LocalResources.MessageResources.Do_you_want_to_Update + " - " + Vm.SelectedItem.head, LocalResources.MessageResources.Message, MessageBoxButton.YesNo, MessageBoxImage.Question)) == MessageBoxResult.No) return;

                Vm.Save(2);
                MessageBox.Show(LocalResources.MessageResources.Updated_Sucessfully, LocalResources.MessageResources.Saved);
            }
            else
            {
                if (Vm.SelectedItem.name != null)
                {

                    // The match ignores case and surrounding spaces. For example, a new name "
                    // cash " against an existing head "Cash" compares "CASH" with "CASH" and is
                    // refused. The check is skipped when name is null.
                    if (Vm.LedgerColl.Where(s => s.head.Trim().ToUpper() == Vm.SelectedItem.name.Trim().ToUpper()).Count() > 0)
                    {
                        MessageBox.Show(LocalResources.MessageResources.Name_Already_Exists, LocalResources.MessageResources.NotSaved);
                        return;
                    }
                }

                if ((MessageBox.Show(LocalResources.MessageResources.Do_you_want_to_Save + " " + Vm.SelectedItem.name, LocalResources.MessageResources.Message, MessageBoxButton.YesNo, MessageBoxImage.Question)) == MessageBoxResult.No) return;
                Vm.Save(1);
                MessageBox.Show(LocalResources.MessageResources.Added_Sucessfully, LocalResources.MessageResources.Saved);
            }
            // The form is reset only after a completed add or update; any earlier return keeps the
            // entered values on screen.
            RefreshScreen();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        



    }
}
