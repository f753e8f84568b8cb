/*
 * A view model for a sales or sales-return entry screen. onLoad starts a blank bill: it creates
 * the header, address and line collection, reads the bill counters from defaults, and loads the
 * customer and quick-link lists on background tasks. Picking a customer or payment mode switches
 * the cash, card and cheque fields, and CalcualteTotalAmount turns the lines into header totals.
 * FindSale reloads a stored bill for editing. Save runs one SQL batch in a transaction that
 * replaces or creates the header, address and line rows and adds cashbook rows, then prints and
 * resets. Call onLoad before the other members, since they assume the header, the collections and
 * DefaultSettings exist.
 */
using Business.Entities.Entities;
using Common.Utilities;
using Dapper;
using DSoft;
using InventoryPlus.DataSet;
using InventoryPlus.Helpers;
using InventoryPlus.Library;
using GalaSoft.MvvmLight;
using Microsoft.Reporting.WinForms;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Forms;
using System.Threading.Tasks;

namespace InventoryPlus.ViewModel
{
    /// <summary>
    /// Holds the state of one bill: header, optional address row, invoice lines and the chosen
    /// customer. It also keeps the customer and quick-link lists the screen binds to.
    /// </summary>
    public class SalesViewModel : ViewModelBase
    {
        #region Fields
        /// <summary>
        /// Created on the first direct print and reused after that; each print only replaces its
        /// data sources.
        /// </summary>
        LocalReport objReportLocal;
        /// <summary>
        /// Built once around objReportLocal; the printer name is applied only when it is created.
        /// </summary>
        RDLCPrinter rdlcPrinter;
        /// <summary>
        /// Lets only one background print use objReportLocal and rdlcPrinter at a time.
        /// </summary>
        private readonly object _PrintLock = new object();
        private bool _IsEdit;
        private defaults _DefaultSettings;
        private Heads _SelectedCustomer;
        private List<Heads> _CustomerColl;
        /// <summary>
        /// The most recent customer-loading task. FindSale waits on it so that CustomerColl is
        /// filled before the lookups run.
        /// </summary>
        private Task _LoadCustomerTask;
        private Sales_header _SelectedSales;
        private Sales_address _SelectedSalesAddress;
        private ObservableCollection<Sales_invoice> _SalesInvoice;
        private ObservableCollection<sales_quicklink> _salesQuicklink;
        private decimal _SubTotal;
        private decimal _Tax;
        private decimal _Discount;
        private string _SalesType;
        private string _SalesTransactionDescription;
        private string _BackgroundColour;
        private string _PaymentType;
        private bool _EnableCashAmountTextbox;
        private bool _EnableCreditCardAmountTextbox;
        private bool _EnableChequeAmountTextbox;
        #endregion

        #region Constructor
        public SalesViewModel()
        {
        }
        #endregion

        #region BindingProperties
        public bool IsEdit
        {
            get { return _IsEdit; }
            set
            {
                _IsEdit = value;
                this.RaisePropertyChanged("IsEdit");
            }
        }

        public defaults DefaultSettings
        {
            get { return _DefaultSettings; }
            set
            {
                _DefaultSettings = value;
                this.RaisePropertyChanged("DefaultSettings");
            }
        }

        /// <summary>
        /// The setter stores the result of DeepClone, not the list instance. Editing name or
        /// address fields on the selection therefore leaves the CustomerColl entry alone, and
        /// IsCustomerAddressChangedVerify compares the two.
        /// </summary>
        public Heads SelectedCustomer
        {
            get { return _SelectedCustomer; }
            set
            {
                if (value != null)
                {
                    Heads customer = this._SelectedCustomer = value.DeepClone();
                    // Keeps the header's Head_Id in step with the chosen customer before any
                    // payment-mode change recalculates totals.
                    SelectedSalesHeader.Head_Id = value.Id;
                    // Loads the ledger balance in the background and writes it to the clone
                    // captured in customer. Customers in the cash-account group get no balance.
                    // The change notification fires again once the balance arrives.
                    Task task = new Task(obj =>
                    {
                        if (value.Group_Id != Library.Utility.Instance.CashAccount && value != null)
                        {
                            var data = ValuePlusFunc.getLedgerBalance(value);
                            customer.ob = data.balance;
                            customer.obtype = data.type;
                            this.RaisePropertyChanged("SelectedCustomer");
                        }
                        else
                        {
                            customer.ob = null;
                            customer.obtype = "";
                        }
                    }, "LoadBalance");
                    task.Start();

                    // Only a new bill changes payment mode here. A customer outside the
                    // cash-account group, or with no group, switches to cheque mode, and a
                    // cash-account customer switches to cash mode. While editing, FindSale sets
                    // the mode from the stored amounts instead.
                    if (!this.IsEdit)
                    {
                        if (value.Group_Id != Library.Utility.Instance.CashAccount || value.Group_Id == null)
                            SelectChequeAccount();
                    }

                    if (!this.IsEdit)
                    {
                        if (value.Group_Id == Library.Utility.Instance.CashAccount)
                            SelectCashAccount();
                    }
                }
                else
                {
                    // Assigning null stores an empty Heads, so the null check in ConfigCashAccount
                    // can succeed only before the first assignment.
                    this._SelectedCustomer = new Heads();
                }

                this.RaisePropertyChanged("SelectedCustomer");
            }
        }

        public List<Heads> CustomerColl
        {
            get { return _CustomerColl; }
            set
            {
                _CustomerColl = value;
                this.RaisePropertyChanged("CustomerColl");
            }
        }

        /// <summary>
        /// Assigning null keeps the previous header but still raises the change. FindSale relies on
        /// this when no bill matches.
        /// </summary>
        public Sales_header SelectedSalesHeader
        {
            get { return _SelectedSales; }
            set
            {
                if (value != null)
                {
                    _SelectedSales = value;
                }
                this.RaisePropertyChanged("SelectedSalesHeader");
            }
        }

        /// <summary>
        /// As with the header, null is ignored and the previous address is kept.
        /// </summary>
        public Sales_address SelectedSalesAddress
        {
            get { return _SelectedSalesAddress; }
            set
            {
                if (value != null)
                {
                    _SelectedSalesAddress = value;
                }
                this.RaisePropertyChanged("SelectedSalesAddress");
            }
        }


        public ObservableCollection<Sales_invoice> SalesInvoice
        {
            get { return _SalesInvoice; }
            set
            {
                _SalesInvoice = value;
                this.RaisePropertyChanged("SalesInvoice");
            }
        }

        public ObservableCollection<sales_quicklink> SalesQuicklink
        {
            get { return _salesQuicklink; }
            set
            {
                _salesQuicklink = value;
                this.RaisePropertyChanged("SalesQuicklink");
            }
        }

        public decimal SubTotal
        {
            get { return _SubTotal; }
            set
            {
                _SubTotal = value;
                this.RaisePropertyChanged("SubTotal");
            }
        }

        public decimal Tax
        {
            get { return _Tax; }
            set
            {
                _Tax = value;
                this.RaisePropertyChanged("Tax");
            }
        }

        public decimal Discount
        {
            get { return _Discount; }
            set
            {
                _Discount = value;
                this.RaisePropertyChanged("Discount");
            }
        }

        /// <summary>
        /// An empty stored value reads as "S". The setter also refreshes the two values derived
        /// from the type.
        /// </summary>
        public string SalesType
        {
            get
            {
                // Only string.Empty is replaced. A null stored value is returned unchanged.
                if (_SalesType == string.Empty)
                    _SalesType = "S";
                return _SalesType;
            }
            set
            {
                _SalesType = value;
                this.RaisePropertyChanged("SalesType");
                this.RaisePropertyChanged("BackgroundColour");
                this.RaisePropertyChanged("SalesTransactionDescription");
            }
        }

        /// <summary>
        /// Recomputed on every read from the stored type. Anything other than the sale type shows
        /// the return label. There is no setter; SalesType raises this change.
        /// </summary>
        public string SalesTransactionDescription
        {
            get
            {
                if (_SalesType == Library.Utility.Instance.SaleType)
                {
                    _SalesTransactionDescription = LocalResources.LabelResources.Sales_Transaction;
                }
                else
                {
                    _SalesTransactionDescription = LocalResources.LabelResources.Sales_Return_Transaction;
                }
                return _SalesTransactionDescription;
            }

        }

        /// <summary>
        /// The getter rebuilds the value from SalesType on every read, so a value assigned through
        /// the setter only triggers a notification and is replaced at the next read.
        /// </summary>
        public string BackgroundColour
        {
            get
            {
                _BackgroundColour = "#00FFFFFF";
                if (SalesType == Library.Utility.Instance.SaleReturnType)
                {
                    _BackgroundColour = "#FFFFB6C1";
                }
                return _BackgroundColour;
            }
            set
            {
                _BackgroundColour = value;
                this.RaisePropertyChanged("BackgroundColour");
            }
        }

        public string PaymentType
        {
            get { return _PaymentType; }
            set
            {
                _PaymentType = value;
                this.RaisePropertyChanged("PaymentType");
            }
        }

        /// <summary>
        /// This flag and the two below are set together by the Config methods, one per payment
        /// mode.
        /// </summary>
        public bool EnableCashAmountTextbox
        {
            get { return _EnableCashAmountTextbox; }
            set
            {
                _EnableCashAmountTextbox = value;
                this.RaisePropertyChanged("EnableCashAmountTextbox");
            }
        }

        public bool EnableCreditCardAmountTextbox
        {
            get { return _EnableCreditCardAmountTextbox; }
            set
            {
                _EnableCreditCardAmountTextbox = value;
                this.RaisePropertyChanged("EnableCreditCardAmountTextbox");
            }
        }

        public bool EnableChequeAmountTextbox
        {
            get { return _EnableChequeAmountTextbox; }
            set
            {
                _EnableChequeAmountTextbox = value;
                this.RaisePropertyChanged("EnableChequeAmountTextbox");
            }
        }


        #endregion

        #region Commands
        /// <summary>
        /// Resets the screen to a new, unsaved bill. The header type comes from SalesType, so set
        /// SalesType before calling this (Save does so before Refresh). The customer and quick-link
        /// loads only start here, so CustomerColl may still be null when this returns.
        /// DefaultSettings is read synchronously so the bill number is ready at once.
        /// </summary>
        public void onLoad()
        {
            this.IsEdit = false;
            SelectedSalesHeader = new Sales_header() { bill_dt = Library.Utility.Instance.LoginDate, bill_no = 0, type = SalesType, net_amount=0, cash_amt=0 };
            SelectedSalesAddress = new Sales_address();
            SalesInvoice = new ObservableCollection<Sales_invoice>();
            // The collection is new, so this Clear has nothing to remove.
            SalesInvoice.Clear();
            SalesQuicklink = new ObservableCollection<sales_quicklink>();

            // Loads the shared item list once; later calls reuse it.
            if (Library.Utility.Instance.ItemsColl == null)
                Library.Utility.Instance.LoadDefaults();

            onLoadCustomer();
            onLoadQuickLink();
            DefaultSettings = SimpleCRUD.GetList<defaults>(DBHelper.Instance.DbConnection).FirstOrDefault();

            // The displayed number is the stored counter plus one. For example, salesbill_no 41
            // shows bill 42. Save's batch makes the same increment and reads back the same value.
            if (SalesType == Library.Utility.Instance.SaleType)
            {
                SelectedSalesHeader.bill_no = DefaultSettings.salesbill_no + 1;
            }
            else
            {
                SelectedSalesHeader.bill_no = DefaultSettings.creditbill_no + 1;
            }
        }

        /// <summary>
        /// Joins the quick-link table with Items to get each item's name. Entries whose image file
        /// is missing on disk point to the packaged placeholder image instead.
        /// </summary>
        public void onLoadQuickLink()
        {
            Task task = new Task(obj =>
            {
                var data = DBHelper.Instance.DbConnection.Query<sales_quicklink>("select Item_Id, src, Name as Item_Name, text from Sales_QuickLink a inner join Items b on a.Item_Id==b.Id").ToList();
                data.Where(x => File.Exists(x.src) == false).ToList().ForEach(s => s.src = "/InventoryPlus;component/Images/NoImageQuicklink.png");
                this.SalesQuicklink = new ObservableCollection<sales_quicklink>(data);
                this.RaisePropertyChanged("SalesQuicklink");
            }, "LoadQuickLinkAsync");
            task.Start();
        }

        /// <summary>
        /// Builds CustomerColl from two loads through a TradersViewModel: first the Case_In_Hand
        /// heads, then the Customer heads. When the cash-in-hand list is not empty, index 0 is
        /// therefore one of those. The task is kept in _LoadCustomerTask for FindSale.
        /// </summary>
        public void onLoadCustomer(bool selectCashAccountAsDefault=true)
        {
           Task task = new Task(obj =>
            {
                List<Heads> customers = new List<Heads>();
                TradersViewModel vm = new TradersViewModel();

                vm.UserType = Library.Utility.UserTypes.Case_In_Hand;
                vm.onLoad();
                customers.AddRange(vm.TranderColl);

                vm.UserType = Library.Utility.UserTypes.Customer;
                vm.onLoad();
                customers.AddRange(vm.TranderColl);
                CustomerColl = customers;

                // Only this branch replaces blank names with the head text and selects a default
                // customer. With false, the list is published as loaded and the current selection
                // stays.
                if (selectCashAccountAsDefault)
                {
                    if (CustomerColl.Count > 0)
                    {
                        CustomerColl.ForEach(s => s.name = ((s.name == null || s.name.Trim().Length == 0) ? s.head : s.name));
                        SelectedCustomer = CustomerColl[0];
                        this.RaisePropertyChanged("SelectedCustomer");
                    }

                    this.RaisePropertyChanged("CustomerColl");
                    // Runs after the first entry is selected, so ConfigCashAccount sees a non-null
                    // customer and keeps it.
                    SelectCashAccount();
                }

            }, "LoadCustomerAsync");
            _LoadCustomerTask = task;
            task.Start();
        }


        #region Configuration
        /// <summary>
        /// Cash mode puts the whole net amount into cash, so card and cheque are zeroed before the
        /// recalculation.
        /// </summary>
        public void SelectCashAccount()
        {
            ConfigCashAccount(true);
            SelectedSalesHeader.creditcard_amt = 0;
            SelectedSalesHeader.cheque_amt = 0;
            CalcualteTotalAmount();
        }

        /// <summary>
        /// Shows cash mode and enables only the cash amount field. With IsOverrideHeads and no
        /// customer yet, it picks one. With no configured cash head it takes the first list entry.
        /// Otherwise it takes the header's Head_Id when positive, else the configured head. For
        /// example, cashaccount_head 5 and Head_Id 0 select the entry with Id 5.
        /// </summary>
        public void ConfigCashAccount(bool IsOverrideHeads)
        {
            PaymentType = LocalResources.TooltipResources.Cash_Transaction;

            if (IsOverrideHeads && this.SelectedCustomer == null)
            {
                if (DefaultSettings.cashaccount_head == null)
                {
                    SelectedCustomer = CustomerColl[0];
                }
                else
                {
                    long CustID = DefaultSettings.cashaccount_head ?? 0;
                    if (SelectedSalesHeader.Head_Id > 0)
                    {
                        CustID = SelectedSalesHeader.Head_Id;
                    }
                    SelectedCustomer = CustomerColl.Where(s => s.Id == CustID).FirstOrDefault();
                }
            }
            EnableCashAmountTextbox = true;
            EnableChequeAmountTextbox = false;
            EnableCreditCardAmountTextbox = false;
        }

        /// <summary>
        /// Card mode keeps the cash amount the user typed; CalcualteTotalAmount assigns the rest of
        /// the net amount to the card.
        /// </summary>
        public void SelectCreditCardAccount()
        {
            ConfigCreditCardAccount();
            CalcualteTotalAmount();
        }

        /// <summary>
        /// Enables the cash and card fields and disables cheque.
        /// </summary>
        public void ConfigCreditCardAccount()
        {
            PaymentType = LocalResources.TooltipResources.Credit_Card_Transaction;

            EnableCashAmountTextbox = true;
            EnableCreditCardAmountTextbox = true;
            EnableChequeAmountTextbox = false;
        }

        /// <summary>
        /// In cheque mode CalcualteTotalAmount leaves all three amounts as entered.
        /// </summary>
        public void SelectChequeAccount()
        {
            ConfigChequeAccount();
            CalcualteTotalAmount();
        }

        /// <summary>
        /// Enables all three amount fields so the bill can be split freely.
        /// </summary>
        public void ConfigChequeAccount()
        {
            PaymentType = LocalResources.TooltipResources.Cheque_Transaction;

            EnableCashAmountTextbox = true;
            EnableCreditCardAmountTextbox = true;
            EnableChequeAmountTextbox = true;
        }

        #endregion

        /// <summary>
        /// Reloads a blank bill. The derived properties are raised as well because SalesType may
        /// have changed just before this call.
        /// </summary>
        public void Refresh()
        {
            onLoad();
            this.RaisePropertyChanged("BackgroundColour");
            this.RaisePropertyChanged("SalesTransactionDescription");
        }

        //Edit
        public void RefreshSelectedCustomerEdit()
        {
            // Lets bindings pick up changes made directly on fields of the selected customer,
            // which the setter does not see.
            this.RaisePropertyChanged("SelectedCustomer");
        }
        #endregion

        #region Items
        /// <summary>
        /// Reads one Items row by its key over the shared connection.
        /// </summary>
        public Items getItem(long Id)
        {
            return DBHelper.Instance.DbConnection.Get<Items>(Id);
        }

        #endregion

        #region SalesInvoice
        /// <summary>
        /// The discount is per unit, so it is multiplied by qty. Both amounts round to 2 places,
        /// away from zero. For example, qty 3, rate 10.00 and discount 0.50 give 30.00 − 1.50 =
        /// 28.50, and vat_per 5 gives 1.425, which rounds to 1.43. A null discount or vat_per
        /// counts as 0.
        /// </summary>
        public void CalculateItemAmount(Sales_invoice sv)
        {
            decimal dis_amt = (sv.qty * sv.discount) ?? 0;
            sv.totalAmount = decimal.Round((sv.qty * sv.rate) - dis_amt, 2, MidpointRounding.AwayFromZero);
            sv.vat_amt = decimal.Round(((sv.totalAmount * sv.vat_per) / 100) ?? 0, 2, MidpointRounding.AwayFromZero);

            // Fills in a missing display name from the shared item list by Item_Id.
            if (sv.Item_Name == null)
                sv.Item_Name = Library.Utility.Instance.ItemsColl.Where(s => s.Id == sv.Item_Id).FirstOrDefault().name;

          
        }
        #endregion

        #region First Section Common Functions
        /// <summary>
        /// Recomputes header totals from the lines. SubTotal is already net of each line's
        /// discount; Discount is only shown and is not subtracted again. Net = SubTotal + Tax +
        /// other charges, rounded to the configured number of places, and rounded_amt keeps the
        /// difference. For example, 28.50 + 1.43 rounded to 0 places gives 30 and rounded_amt 0.07.
        /// </summary>
        public void CalcualteTotalAmount()
        {
            SubTotal = SalesInvoice.Sum(s => s.totalAmount);
            Tax = SalesInvoice.Sum(s => s.vat_amt ?? 0);
            // The ?? applies to the whole product qty * discount, so lines with no discount add 0.
            Discount = SalesInvoice.Sum(s => s.qty * s.discount ?? 0);
            decimal netamt = SubTotal + Tax + (SelectedSalesHeader.bank_other_amt ?? 0);
            SelectedSalesHeader.net_amount = Math.Round(netamt,Library.Utility.Instance.DefaultSettings.netamontdecimalround, MidpointRounding.AwayFromZero);
            SelectedSalesHeader.rounded_amt = SelectedSalesHeader.net_amount - netamt;

            // Cash mode assigns the full net amount to cash.
            if (this.PaymentType == LocalResources.TooltipResources.Cash_Transaction)
            {
                SelectedSalesHeader.cash_amt = SelectedSalesHeader.net_amount;
                SelectedSalesHeader.creditcard_amt = 0;
                SelectedSalesHeader.cheque_amt = 0;
            }

            // Card mode gives the card whatever the typed cash amount leaves. For example, net 30
            // and cash 10 give a card amount of 20.
            if (this.PaymentType == LocalResources.TooltipResources.Credit_Card_Transaction)
            {
                SelectedSalesHeader.creditcard_amt = SelectedSalesHeader.net_amount - SelectedSalesHeader.cash_amt;
                SelectedSalesHeader.cheque_amt = 0;
            }

            this.RaisePropertyChanged("SelectedSalesHeader");
        }

        /// <summary>
        /// Loads a stored bill, matched on number, calendar day and type, into the screen for
        /// editing. If nothing matches, the screen resets to a new bill. Type has its quotes
        /// doubled by SqlText before it goes into the filter text.
        /// </summary>
        public void FindSale(long BillNo, DateTime BillDt, string Type)
        {
            _LoadCustomerTask?.Wait();
            // IsEdit is cleared before the lookup so a miss leaves the screen in new-bill mode.
            IsEdit = false;
            var header = SimpleCRUD.GetList<Sales_header>(DBHelper.Instance.DbConnection, "where bill_no=" + BillNo.ToString() + " and date(bill_dt)=date('" + BillDt.ConvertToDbStringDateOnly() + "') and type='" + SqlText(Type) + "'").FirstOrDefault();
            SelectedSalesHeader = header;

            if (header != null)
            {
                // Set before SelectedCustomer is assigned so the setter does not switch payment
                // mode.
                IsEdit = true;
                var address = SimpleCRUD.GetList<Sales_address>(DBHelper.Instance.DbConnection, "where bill_no=" + BillNo.ToString() + " and date(bill_dt)=date('" + BillDt.ConvertToDbStringDateOnly() + "') and type='" + SqlText(Type) + "'").ToList().FirstOrDefault();
                if (address != null)
                {
                    // A stored address row overrides the display fields. The setter cloned the
                    // list entry, so these assignments change only the selection, and Save later
                    // sees them as a changed address.
                    SelectedCustomer = CustomerColl.Where(s => s.Id == address.Head_Id).FirstOrDefault();
                    SelectedCustomer.name = address.Name;
                    SelectedCustomer.address1 = address.Address1;
                    SelectedCustomer.address2 = address.Address2;
                    SelectedCustomer.address3 = address.Address3;
                    SelectedCustomer.phone = address.phone;
                    SelectedCustomer.Email = address.Email;

                }
                else
                {
                    SelectedCustomer = CustomerColl.Where(s => s.Id == SelectedSalesHeader.Head_Id).FirstOrDefault();
                }

                // A customer outside the cash-account group, or with no group, opens in cheque
                // mode.
                if (SelectedCustomer.Group_Id != Library.Utility.Instance.CashAccount || SelectedCustomer.Group_Id == null)
                {
                    PaymentType = LocalResources.TooltipResources.Cheque_Transaction;
                }


                var itemList = SimpleCRUD.GetList<Sales_invoice>(DBHelper.Instance.DbConnection, "where bill_no=" + BillNo.ToString() + " and date(bill_dt)=date('" + BillDt.ConvertToDbStringDateOnly() + "') and type='" + SqlText(Type) + "'").ToList();
                if (itemList.Count > 0)
                {
                    SalesInvoice = new ObservableCollection<Sales_invoice>(itemList);
                }

                // The mode is restored from the stored data. A positive card amount means card
                // mode; otherwise it is cash mode without replacing the customer.
                if (PaymentType == LocalResources.TooltipResources.Cheque_Transaction)
                {
                    ConfigChequeAccount();
                }
                else if (SelectedSalesHeader.creditcard_amt > 0)
                {
                    ConfigCreditCardAccount();
                }
                else
                {
                    ConfigCashAccount(false);
                }

                // Line totals are not stored, so they are recomputed before the header totals. In
                // cash mode this resets cash_amt to the net amount.
                foreach (var item in SalesInvoice)
                {
                    CalculateItemAmount(item);
                }
                CalcualteTotalAmount();

                this.RaisePropertyChanged("SelectedSalesHeader");
                this.RaisePropertyChanged("SelectedSalesAddress");
                this.RaisePropertyChanged("SalesInvoice");

                IsEdit = true;
            }
            else
            {
                Refresh();
            }
        }

        /// <summary>
        /// condition is a raw SQL fragment placed after where, and displayTotalTransactions is
        /// placed after limit. Results are limited to the current SalesType, with the newest bill
        /// numbers first. Users are read once, and each header then gets its address, or a name
        /// taken from CustomerColl. Lines are fetched only with loadChild, and the modifying user
        /// is attached when set.
        /// </summary>
        public List<Sales_header> SearchInvoice(string condition, string displayTotalTransactions, bool loadChild)
        {

            var userRecord = SimpleCRUD.GetList<Users>(DBHelper.Instance.DbConnection);

            List<Sales_header> SalesHeaderColl = SimpleCRUD.GetList<Sales_header>(DBHelper.Instance.DbConnection, "where " + condition + " and type='" + this.SalesType + "'   order by bill_no desc limit " + displayTotalTransactions + " ").ToList();

            foreach (Sales_header itm in SalesHeaderColl)
            {
                var address = SimpleCRUD.GetList<Sales_address>(DBHelper.Instance.DbConnection, new { bill_no = itm.bill_no, bill_dt = itm.bill_dt, type = itm.type }).ToList().FirstOrDefault();

                if (address != null)
                {
                    itm.Sales_Address = address;
                }
                else
                {
                    itm.Sales_Address = new Sales_address() { Name = CustomerColl.Where(s => s.Id == itm.Head_Id).FirstOrDefault().name };
                }

                if (loadChild)
                {
                    List<Sales_invoice> invc = SimpleCRUD.GetList<Sales_invoice>(DBHelper.Instance.DbConnection, new { bill_no = itm.bill_no, bill_dt = itm.bill_dt, type = itm.type }).ToList();
                    if (invc.Count > 0)
                    {
                        itm.Sales_invoice = invc;
                    }
                }

                if (itm.modifiedBy != null)
                    itm.User = userRecord.Where(s => s.Id == itm.modifiedBy).FirstOrDefault();



            }
            return SalesHeaderColl;
        }

        public void AddNewSalesInvoice(string PurchaseType)
        {

        }
        #endregion

        #region Save
        /// <summary>
        /// saveType 1 saves the current bill and returns its number. saveType 2 deletes it. Any
        /// other value, and a completed delete, return null.
        /// </summary>
        public long? Save(int saveType)
        {
            long newID = SelectedSalesHeader.bill_no;
            var dbConnection = DBHelper.Instance.DbConnection;

            #region Save
            if (saveType == 1)
            {
                StringBuilder sb = new StringBuilder();
                DynamicParameters args = new DynamicParameters();
                // The whole batch and its parameters are built before the transaction opens.
                sb = BuildSql(sb, args);

                using (var tran = dbConnection.BeginTransaction())
                {
                    try
                    {
                        // The batch ends by selecting the current counter, so a new bill gets the
                        // number its rows were inserted under. An edited bill keeps the number it
                        // already had.
                        newID = dbConnection.ExecuteScalar<long>(sb.ToString(), args);
                        if (!IsEdit)
                        {
                            SelectedSalesHeader.bill_no = newID;
                        }
                        newID = SelectedSalesHeader.bill_no;

                        // Runs after bill_no is final, so the cashbook rows carry the saved
                        // number.
                        if (SelectedSalesHeader.cheque_amt > 0 || SelectedSalesHeader.creditcard_amt > 0)
                        {
                            sb = new StringBuilder();
                            args = new DynamicParameters();
                            sb = BuildSqlForCashbook(sb, args);

                            dbConnection.ExecuteScalar<long>(sb.ToString(), args);
                        }

                        // The commit comes before printing: PrintBill needs the current lines, and
                        // the saved data does not depend on the print. Refresh then clears the
                        // screen for a new sale.
                        tran.Commit();
                        this.PrintBill();
                        this.SalesType = Library.Utility.Instance.SaleType;
                        this.Refresh();
                        return newID;
                    }
                    catch (Exception)
                    {
                        tran.Rollback();
                        throw;
                    }
                }
            }
            #endregion

            #region Delete
            // Deletes the address, lines, header and cashbook rows of the current bill in one
            // transaction. bill_dt is passed as a date-only string and compared through date().
            if (saveType == 2)
            {
                using (var tran = dbConnection.BeginTransaction())
                {
                    try
                    {
                        StringBuilder sb = new StringBuilder();
                        sb.AppendLine("delete from Sales_address where bill_no=@bill_no and date(bill_dt)=date(@bill_dt) and type=@type;");
                        sb.AppendLine("delete from Sales_invoice where bill_no=@bill_no and date(bill_dt)=date(@bill_dt) and type=@type;");
                        sb.AppendLine("delete from Sales_header where bill_no=@bill_no and date(bill_dt)=date(@bill_dt) and type=@type;");
                        sb.AppendLine("delete from cashbook where vrano= '" + SelectedSalesHeader.bill_no.ToString() + "' and date(date)=date('" + SelectedSalesHeader.bill_dt.ConvertToDbStringDateOnly() + "') and vratype='" + this.SelectedSalesHeader.type + "';");
                        dbConnection.Execute(sb.ToString(), new { SelectedSalesHeader.bill_no, bill_dt = SelectedSalesHeader.bill_dt.ConvertToDbStringDateOnly(), SelectedSalesHeader.type });
                        tran.Commit();
                        this.SalesType = Library.Utility.Instance.SaleType;
                        this.Refresh();
                    }
                    catch (Exception)
                    {
                        tran.Rollback();
                        throw;
                    }
                }
            }
            #endregion

            return null;
        }

        /// <summary>
        /// Doubles single quotes so the value can sit inside a quoted SQL literal. C# concatenation
        /// turns null into empty text, so a null value ends up as ''.
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        private static string Arg(DynamicParameters args, object value)
        {
            string name = "@p" + args.ParameterNames.Count();
            args.Add(name, value);
            return name;
        }

        /// <summary>
        /// Builds the full save batch in order: old rows are deleted when editing, the counter is
        /// bumped for a new bill, then the header, optional address and one row per line are
        /// inserted, and the counter is read back. For a new bill, every insert uses a subquery on
        /// the counter, so all rows share the number the update just produced.
        /// </summary>
        private StringBuilder BuildSql(StringBuilder build, DynamicParameters args)
        {
            if (this.IsEdit)
            {
                build.AppendLine("delete from Sales_address where bill_no= " + SelectedSalesHeader.bill_no + " and date(bill_dt)=date('" + SelectedSalesHeader.bill_dt.ConvertToDbStringDateOnly() + "') and type='" + this.SelectedSalesHeader.type + "';");
                build.AppendLine("delete from Sales_invoice where bill_no= " + SelectedSalesHeader.bill_no + " and date(bill_dt)=date('" + SelectedSalesHeader.bill_dt.ConvertToDbStringDateOnly() + "') and type='" + this.SelectedSalesHeader.type + "';");
                build.AppendLine("delete from Sales_header where bill_no= " + SelectedSalesHeader.bill_no + " and date(bill_dt)=date('" + SelectedSalesHeader.bill_dt.ConvertToDbStringDateOnly() + "') and type='" + this.SelectedSalesHeader.type + "';");
                build.AppendLine("delete from cashbook where vrano= '" + SelectedSalesHeader.bill_no.ToString() + "' and date(date)=date('" + SelectedSalesHeader.bill_dt.ConvertToDbStringDateOnly() + "') and vratype='" + this.SelectedSalesHeader.type + "';");
            }


            if (!this.IsEdit)
            {
                if (SalesType == Library.Utility.Instance.SaleType)
                {
                    build.AppendLine("update defaults set salesbill_no = salesbill_no+1;");
                }
                else
                {
                    build.AppendLine("update defaults set creditbill_no = creditbill_no+1;");
                }
            }

            // An edited bill keeps its stored timestamp. A new bill takes the bill's date with the
            // current clock time, for example 14:05:09 on the chosen day.
            string BillDate_Time = SelectedSalesHeader.bill_dt.ToString("yyyy-MM-dd HH:mm:ss");

            if (!this.IsEdit)
            {
                BillDate_Time = SelectedSalesHeader.bill_dt.Date.AddHours(DateTime.Now.Hour).AddMinutes(DateTime.Now.Minute).AddSeconds(DateTime.Now.Second).ToString("yyyy-MM-dd HH:mm:ss"); ;
            }


            string billNo = "";

            if (!this.IsEdit)
            {
                if (SalesType == Library.Utility.Instance.SaleType)
                {
                    billNo = "(select max(salesbill_no) from defaults) ";
                }
                else
                {
                    billNo = "(select max(creditbill_no) from defaults) ";
                }
            }
            else
            {
                billNo = SelectedSalesHeader.bill_no.ToString();
            }

            build.AppendLine("insert into Sales_header (bill_no, bill_dt, ref_no, Head_Id, cheque_amt, cash_amt, bank_other_amt, creditcard_amt, rounded_amt, net_amount, type, modifiedBy,modifiedOn) values (" + billNo + " ," + Arg(args, BillDate_Time) + ", " + Arg(args, SelectedSalesHeader.ref_no ?? "") + ", " + Arg(args, SelectedSalesHeader.Head_Id) + ", " + Arg(args, SelectedSalesHeader.cheque_amt ?? 0) + ", " + Arg(args, SelectedSalesHeader.cash_amt ?? 0) + ", " + Arg(args, SelectedSalesHeader.bank_other_amt.HasValue ? SelectedSalesHeader.bank_other_amt.Value : 0) + ", " + Arg(args, SelectedSalesHeader.creditcard_amt ?? 0) + ", " + Arg(args, SelectedSalesHeader.rounded_amt ?? 0) + ", " + Arg(args, SelectedSalesHeader.net_amount) + ", " + Arg(args, SelectedSalesHeader.type) + ", " + Arg(args, Library.Utility.Instance.Identity.Id) + ", datetime(" + Arg(args, DateTime.Now.ConvertToDbString()) + ") );");

            // An address row is written only when the selection's name, address, phone or email
            // differs from its CustomerColl entry.
            if (IsCustomerAddressChangedVerify(SelectedCustomer))
            {
                build.AppendLine("insert into Sales_address ( bill_no, bill_dt, Head_Id, type, Name, Address1, Address2, Address3, phone, Email) values ( " + billNo + ",'" + BillDate_Time + "'," + SelectedCustomer.Id.ToString() + ", '" + SelectedSalesHeader.type + "', '" + SqlText(SelectedCustomer.name) + "', '" + SqlText(SelectedCustomer.address1) + "', '" + SqlText(SelectedCustomer.address2) + "','" + SqlText(SelectedCustomer.address3) + "', '" + SqlText(SelectedCustomer.phone) + "', '" + SqlText(SelectedCustomer.Email) + "');");
            }

            foreach (Sales_invoice sv in SalesInvoice)
            {
                // Missing batch or purchase dates are passed as empty strings into date(), and
                // missing text fields as empty strings.
                build.AppendLine("insert into Sales_invoice (Item_Id, bill_no, bill_dt, mrp, qty, rate, type, batch_no, batch_dt, vat_per, vat_amt, discount, purchase_no, purchase_dt) values (" + Arg(args, sv.Item_Id) + ", " + billNo + ", " + Arg(args, BillDate_Time) + ", " + Arg(args, sv.mrp) + ", " + Arg(args, sv.qty) + ", " + Arg(args, sv.rate) + "," + Arg(args, SelectedSalesHeader.type) + ", " + Arg(args, sv.batch_no ?? "") + ", date(" + Arg(args, !sv.batch_dt.HasValue ? "" : sv.batch_dt.Value.ToString("yyyy-MM-dd")) + "), " + Arg(args, sv.vat_per ?? 0) + "," + Arg(args, sv.vat_amt ?? 0) + ", " + Arg(args, sv.discount ?? 0) + ", " + Arg(args, sv.purchase_no ?? "") + ", date(" + Arg(args, !sv.purchase_dt.HasValue ? "" : sv.purchase_dt.Value.ToString("yyyy-MM-dd")) + ") );");
            }

            // This last select gives ExecuteScalar in Save its result.
            if (SalesType == Library.Utility.Instance.SaleType)
            {
                build.AppendLine("select max(salesbill_no) as id from defaults;");
            }
            else
            {
                build.AppendLine("select max(creditbill_no) as id from defaults;");
            }

            return build;
        }

        /// <summary>
        /// Adds cashbook rows for the cheque and card amounts. Type "S" writes them as debits and
        /// type "C" as credits. Cheque amounts post to bank_chrg_head and card amounts to
        /// creditcard_head, and both rows can be written for one bill. vrano and vratype let the
        /// delete statements find these rows again.
        /// </summary>
        private StringBuilder BuildSqlForCashbook(StringBuilder build, DynamicParameters args)
        {

            if (SelectedSalesHeader.cheque_amt > 0 && SelectedSalesHeader.type == "S")
            {
                build.AppendLine("insert into cashbook (date,Head_Id, debit, vrano, vratype, particular ) values (date(" + Arg(args, SelectedSalesHeader.bill_dt.ConvertToDbStringDateOnly()) + "), " + Arg(args, DefaultSettings.bank_chrg_head) + "," + Arg(args, SelectedSalesHeader.cheque_amt) + ", " + Arg(args, SelectedSalesHeader.bill_no.ToString()) + ", 'S' ," + Arg(args, "S. Bill No " + SelectedSalesHeader.bill_no.ToString() + ", Party: " + SelectedCustomer.name) + ");");
            }

            if (SelectedSalesHeader.cheque_amt > 0 && SelectedSalesHeader.type == "C")
            {
                build.AppendLine("insert into cashbook (date,Head_Id, credit, vrano, vratype, particular ) values (date(" + Arg(args, SelectedSalesHeader.bill_dt.ConvertToDbStringDateOnly()) + "), " + Arg(args, DefaultSettings.bank_chrg_head) + "," + Arg(args, SelectedSalesHeader.cheque_amt) + ", " + Arg(args, SelectedSalesHeader.bill_no.ToString()) + ", 'C' ," + Arg(args, "S. Bill No " + SelectedSalesHeader.bill_no.ToString() + ", Party: " + SelectedCustomer.name) + ");");
            }

            if (SelectedSalesHeader.creditcard_amt > 0 && SelectedSalesHeader.type == "S")
            {
                string party = "";

                // The card narration leaves out the party when the name is null or reads "CASH"
                // after trimming, in any case.
                if (SelectedCustomer.name != null && SelectedCustomer.name.ToUpper().Trim() != "CASH")
                {
                    party = ",Party: " + SelectedCustomer.name;
                }

                build.AppendLine("insert into cashbook (date,Head_Id, debit, vrano, vratype, particular ) values (date(" + Arg(args, SelectedSalesHeader.bill_dt.ConvertToDbStringDateOnly()) + "), " + Arg(args, DefaultSettings.creditcard_head) + "," + Arg(args, SelectedSalesHeader.creditcard_amt) + ", " + Arg(args, SelectedSalesHeader.bill_no.ToString()) + ", 'S' ," + Arg(args, "S. Bill No " + SelectedSalesHeader.bill_no.ToString() + ", CC Pay" + party) + ");");
            }

            if (SelectedSalesHeader.creditcard_amt > 0 && SelectedSalesHeader.type == "C")
            {
                string party = "";

                if (SelectedCustomer.name != null && SelectedCustomer.name.ToUpper().Trim() != "CASH")
                {
                    party = ",Party: " + SelectedCustomer.name;
                }

                build.AppendLine("insert into cashbook (date,Head_Id, credit, vrano, vratype, particular ) values (date(" + Arg(args, SelectedSalesHeader.bill_dt.ConvertToDbStringDateOnly()) + "), " + Arg(args, DefaultSettings.creditcard_head) + "," + Arg(args, SelectedSalesHeader.creditcard_amt) + ", " + Arg(args, SelectedSalesHeader.bill_no.ToString()) + ", 'C' ," + Arg(args, "S. Bill No " + SelectedSalesHeader.bill_no.ToString() + ", CC Pay" + party) + ");");
            }

            return build;
        }

        /// <summary>
        /// Compares the edited selection with its CustomerColl entry of the same Id. The first
        /// differing field among name, the three address lines, phone and email returns true.
        /// </summary>
        private bool IsCustomerAddressChangedVerify(Heads NewData)
        {
            Heads Existing = CustomerColl.Where(s => s.Id == NewData.Id).FirstOrDefault();
            if (NewData.name != null && NewData.name != Existing.name)
                return true;

            if (NewData.name != Existing.name)
                return true;

            if (NewData.address1 != Existing.address1)
                return true;

            if (NewData.address2 != Existing.address2)
                return true;

            if (NewData.address3 != Existing.address3)
                return true;


            if (NewData.phone != Existing.phone)
                return true;

            if (NewData.Email != Existing.Email)
                return true;


            return false;
        }

        #region Print



        /// <summary>
        /// Prints only when salesbillprint is true. The bill rows are built on the calling thread
        /// before the task starts, so they capture the lines before Save's Refresh clears them.
        /// With preview on, the task runs synchronously because it opens a dialog; otherwise it
        /// prints in the background. Exceptions raised while setting up are swallowed.
        /// </summary>
        private void PrintBill()
        {
            try
            {
                if (DefaultSettings.salesbillprint != null && DefaultSettings.salesbillprint == true)
                {
                    List<PrintSales_Bill> billdetails = getBillDetails();

                    Task printTask = new Task(obj =>
                    {
                        // The preview window gets a fresh report each time, with the current
                        // culture passed as a report parameter.
                        if (DefaultSettings.billprintpreview != null && DefaultSettings.billprintpreview == true)
                        {
                            InventoryPlus.Views.PrintPreview printPreview = new Views.PrintPreview();
                            printPreview.reportViewer.LocalReport.ReportPath = System.Windows.Forms.Application.StartupPath + "\\Reports\\rptSalesBill.rdlc";
                            ReportParameter rp = new ReportParameter("pReportCulture", System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag);
                            printPreview.reportViewer.LocalReport.SetParameters(new ReportParameter[] { rp });

                            printPreview.reportViewer.LocalReport.DataSources.Add(new ReportDataSource("dsCompany", new List<Business.Entities.Entities.company> { Library.Utility.Instance.CompanySettings }));
                            printPreview.reportViewer.LocalReport.DataSources.Add(new ReportDataSource("dsSalesBill", billdetails));
                            printPreview.reportViewer.RefreshReport();
                            printPreview.Topmost = true;
                            printPreview.ShowDialog();
                        }
                        else lock (_PrintLock)
                        {
                            if (objReportLocal == null)
                            {
                                objReportLocal = new LocalReport();
                                objReportLocal.ReportPath = System.Windows.Forms.Application.StartupPath + "\\Reports\\rptSalesBill.rdlc";
                                ReportParameter rp = new ReportParameter("pReportCulture", System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag);
                                objReportLocal.SetParameters(new ReportParameter[] { rp });
                            }

                            // Clears the previous bill's data sources before adding this bill's.
                            this.objReportLocal.DataSources.Clear();
                            this.objReportLocal.DataSources.Add(new ReportDataSource("dsCompany", new List<Business.Entities.Entities.company> { Library.Utility.Instance.CompanySettings }));
                            this.objReportLocal.DataSources.Add(new ReportDataSource("dsSalesBill", billdetails));

                            if (rdlcPrinter == null)
                            {
                                rdlcPrinter = new RDLCPrinter(objReportLocal);

                                // An empty configured printer name leaves the default printer in
                                // place.
                                if (!string.IsNullOrEmpty(Library.Utility.Instance.DefaultSettings.bill_printer_name))
                                {
                                    var tmp = this.rdlcPrinter.PrintDoc;
                                    tmp.PrinterSettings.PrinterName = Library.Utility.Instance.DefaultSettings.bill_printer_name;
                                    this.rdlcPrinter.PrintDoc = tmp;

                                }
                            }

                            rdlcPrinter.Refresh();
                            rdlcPrinter.Print();

                        }

                    }, "BillPrintAsync");

                    if (Library.Utility.Instance.DefaultSettings.billprintpreview == true)
                    {
                        printTask.RunSynchronously();
                    }
                    else
                    {
                        printTask.Start();
                    }



                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Builds one report row per invoice line and repeats the header, customer and
        /// amount-in-words values on each row so the report can read them from any line. The label
        /// follows SalesType. The unit's decimal places default to 2 and come from the matching
        /// UnitType entry when the item has a unit.
        /// </summary>
        private List<PrintSales_Bill> getBillDetails()
        {
            List<PrintSales_Bill> ret = new List<PrintSales_Bill>();

            foreach (var itm in SalesInvoice)
            {
                var selectedItem = Library.Utility.Instance.ItemsColl.Where(s => s.Id == itm.Item_Id).FirstOrDefault();
                string SaleSaleReturn = "";
                if (SalesType == Library.Utility.Instance.SaleType)
                {
                    SaleSaleReturn = LocalResources.LabelResources.Sales + " " + LocalResources.LabelResources.Bill_no;
                }
                else
                {
                    SaleSaleReturn = LocalResources.LabelResources.Sales_Return + " " + LocalResources.LabelResources.Bill_no;
                }
                float? unitDecimalPart = 2;
                if(selectedItem.unit != null && selectedItem.unit.Length>0)
                {
                    unitDecimalPart = Library.Utility.Instance.UnitType.Where(s => s.type == selectedItem.unit).FirstOrDefault().decimal_part;
                }

                ret.Add(new PrintSales_Bill()
                {
                    
                    billno = SelectedSalesHeader.bill_no,
                    billdt = SelectedSalesHeader.bill_dt,
                    item_name = itm.Item_Name,
                    alias=selectedItem.alias,
                    unit_type=selectedItem.unit,
                    unit_decimalpart=unitDecimalPart,
                    batch_no=itm.batch_no,
                    batch_date=itm.batch_dt,
                    discount = itm.discount,
                    qty = itm.qty,
                    rate = itm.rate,
                    amount = itm.totalAmount,
                    vat = itm.vat_amt,
                    vat_per = itm.vat_per,
                    mrp = itm.mrp,
                    net_amount = SelectedSalesHeader.net_amount,
                    cash_amt = SelectedSalesHeader.cash_amt,
                    cheque_amt = SelectedSalesHeader.cheque_amt,
                    creditcard_amt = SelectedSalesHeader.creditcard_amt,
                    round_amt = SelectedSalesHeader.rounded_amt,
                    other_charge = SelectedSalesHeader.bank_other_amt,
                    inwords = Number2WordUtility.AmountToWords((decimal)SelectedSalesHeader.net_amount),
                    cust_name = SelectedCustomer.name,
                    cust_add1 = SelectedCustomer.address1,
                    cust_add2 = SelectedCustomer.address2,
                    cust_add3 = SelectedCustomer.address3,
                    type= SaleSaleReturn

                });
            }

            return ret;

        }
        #endregion
        #endregion
    }
}
