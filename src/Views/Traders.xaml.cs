/*
 * Window for keeping supplier or customer accounts through the TradersViewModel held in its
 * DataContext. After constructing it, a caller must call UsersType to set the account kind,
 * because that kind decides the captions and the blank record that RefreshScreen puts in
 * Vm.SelectedItem. Save and delete both require the contributor access right and then call
 * Vm.SaveTraders with 1 to add, 2 to update or 3 to delete. Delete is refused while the account
 * has purchase, sales or general transactions. After each completed action the form resets to a
 * fresh blank record.
 */
using InventoryPlus.Library;

using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace InventoryPlus.Views
{
    /// <summary>
    /// Interaction logic for Traders.xaml
    /// </summary>
    public partial class Traders : Window
    {
        public Traders()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(Traders_Loaded);
        }

        void Traders_Loaded(object sender, RoutedEventArgs e)
        {
            // Gives bindings the current culture for number and date formatting; without it WPF
            // formats bound values as en-US whatever the system culture is.
            this.Language = System.Windows.Markup.XmlLanguage.GetLanguage(System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag);
        }

        /// <summary>
        /// Data is loaded, captions are set and a blank record is prepared only when the user holds
        /// the MasterEntryView right; otherwise the window opens with nothing loaded.
        /// </summary>
        public void UsersType(Utility.UserTypes UserType)
        {
            obType.SelectedIndex = 0;
            Vm.UserType = UserType;

            if (Utility.Instance.GrantAccess(Utility.AccessRights.MasterEntryView) || Utility.Instance.GrantAccess(Utility.AccessRights.MasterEntryView))
            {
                Vm.onLoad();

                if (UserType == Utility.UserTypes.Trader)
                {
                    this.Title = LocalResources.TitleResources.Suppliers_Detail;
                    grpDetails.Header = LocalResources.LabelResources.Supplier_Details;
                    grpList.Header = LocalResources.LabelResources.Suppliers;
                }
                if (UserType == Utility.UserTypes.Customer)
                {
                    this.Title = LocalResources.TitleResources.Customers_Detail;
                    grpDetails.Header = LocalResources.LabelResources.Customer_Details;
                    grpList.Header = LocalResources.LabelResources.Customers;
                }

                RefreshScreen();
            }
        }

        /// <summary>
        /// Casts the DataContext on every read, so it returns null until a view model has been
        /// assigned, and every handler below depends on one being there.
        /// </summary>
        public ViewModel.TradersViewModel Vm
        {
            get
            {
                return (ViewModel.TradersViewModel)this.DataContext;
            }
        }

        private void btnNew_Click(object sender, RoutedEventArgs e)
        {
            RefreshScreen();
        }

        /// <summary>
        /// Starts a new, unsaved account, so Id stays at its default and a later save takes the
        /// insert path. A supplier goes under TradeCreditor with a "CR" opening-balance type and a
        /// customer under TradeDebtor with "DB", both with a zero balance. The grid row is cleared
        /// so that no listed account appears selected.
        /// </summary>
        private void RefreshScreen()
        {
            if (Vm.UserType == Utility.UserTypes.Trader)
            {
                Vm.SelectedItem = new Business.Entities.Entities.Heads()
                {
                    Group_Id = Utility.Instance.TradeCreditor,
                    interstate_party = false,
                    ob = 0,
                    obtype = "CR"
                };
            }
            if (Vm.UserType == Utility.UserTypes.Customer)
            {
                Vm.SelectedItem = new Business.Entities.Entities.Heads()
                {
                    Group_Id = Utility.Instance.TradeDebtor,
                    interstate_party = false,
                    ob = 0,
                    obtype = "DB"
                };
            }
            grdTraders.SelectedIndex = -1;
            txtName.Focus();
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            if (Vm.SelectedItem == null) { return; }
            
            if (!Utility.Instance.GrantAccess(Utility.AccessRights.MasterEntryContributor))
            {
                MessageBox.Show(LocalResources.MessageResources.User_access_Denied, LocalResources.MessageResources.Access_denied, MessageBoxButton.OK, MessageBoxImage.Asterisk); 
                return;
            }
            

            // IsTraderExistInInvoice fills these counts. They are checked in the order purchase,
            // sales, general, so only the first kind of transaction that blocks the delete is
            // reported.
            long pInvoiceCount = 0;
            long sInvoiceCount = 0;
            long generalCount = 0;
            Vm.IsTraderExistInInvoice(Vm.SelectedItem.Id, out pInvoiceCount, out sInvoiceCount, out generalCount);
            if (pInvoiceCount > 0)
            {
                MessageBox.Show(LocalResources.MessageResources.Account_exist_in_purchase_transaction, LocalResources.MessageResources.Can_not_be_deleted, MessageBoxButton.OK, MessageBoxImage.Asterisk); 
                return;
            }
            if (sInvoiceCount > 0)
            {
                MessageBox.Show(LocalResources.MessageResources.Account_exist_in_sales_transaction, LocalResources.MessageResources.Can_not_be_deleted, MessageBoxButton.OK, MessageBoxImage.Asterisk); 
                return;
            }
            if (generalCount > 0)
            {
                MessageBox.Show(LocalResources.MessageResources.Account_exist_in_general_transaction, LocalResources.MessageResources.Can_not_be_deleted, MessageBoxButton.OK, MessageBoxImage.Asterisk); 
                return;
            }

            // MessageBoxResult.No is the default button, so pressing Enter on the prompt keeps the
            // account.
            if (MessageBox.Show(LocalResources.MessageResources.Do_you_want_to_Delete + " " + Vm.SelectedItem.name, LocalResources.MessageResources.Warning, MessageBoxButton.YesNo, MessageBoxImage.Hand, MessageBoxResult.No) == MessageBoxResult.No)
                return;    
            
            // Mode 3 deletes the selected account; the form is then reset so the deleted record is
            // no longer being edited.
            Vm.SaveTraders(3);
            MessageBox.Show(LocalResources.MessageResources.Deleted_Sucessfully, LocalResources.MessageResources.Saved);
            RefreshScreen();
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {

            if (Vm.SelectedItem == null)
            {
                return;
            }

           // The text box is checked here rather than the model, so a name made only of spaces,
           // such as "   ", counts as blank.
           if(txtName.Text.Trim().Length==0)
           {
               MessageBox.Show(LocalResources.MessageResources.Name_Cannot_Be_Blank, LocalResources.MessageResources.Message, MessageBoxButton.OK, MessageBoxImage.Hand);
               return;
           }

            if (!Utility.Instance.GrantAccess(Utility.AccessRights.MasterEntryContributor))
            {
                MessageBox.Show(LocalResources.MessageResources.User_access_Denied, LocalResources.MessageResources.Access_denied, MessageBoxButton.OK, MessageBoxImage.Asterisk); 
                return;
            }


            // An Id above zero marks an account that has already been stored, so it is updated
            // after confirmation; a new record falls to the insert branch.
            if (Vm.SelectedItem != null && Vm.SelectedItem.Id > 0)
            {                
                if (MessageBox.Show(LocalResources.MessageResources.Do_you_want_to_Update + " - " + Vm.SelectedItem.name, LocalResources.MessageResources.Message, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                    return;

                Vm.SaveTraders(2);
                MessageBox.Show(LocalResources.MessageResources.Updated_Sucessfully, LocalResources.MessageResources.Saved);
            }
            else
            {
                if (Vm.SelectedItem != null && Vm.SelectedItem.name != null)
                {
                    // Only new accounts are checked for duplicates, by trimmed, upper-cased name
                    // against the loaded list, so " abc " clashes with "ABC". Updates skip this
                    // check.
                    if (Vm.TranderColl.Where(s => s.name.Trim().ToUpper() == Vm.SelectedItem.name.Trim().ToUpper()).Count() > 0)
                    {
                        MessageBox.Show(LocalResources.MessageResources.Name_Already_Exists, LocalResources.MessageResources.NotSaved);
                        return;
                    }
                }

                if (MessageBox.Show(LocalResources.MessageResources.Do_you_want_to_Save + " " + Vm.SelectedItem.name, LocalResources.MessageResources.Message, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                    return;

                Vm.SaveTraders(1);
                MessageBox.Show(LocalResources.MessageResources.Added_Sucessfully, LocalResources.MessageResources.Saved);
            }
            RefreshScreen();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }    
}
