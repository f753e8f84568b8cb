/*
 * Builds a general-ledger report for a date range and shows it in a grid that can be printed,
 * exported to Excel or drilled into. Three filter checkboxes pick the ledgers: heads flagged as
 * selected, every head in a selected group, or one party from the combo. Extract passes the chosen
 * head ids and the two dates to the view model's GetAllLedgersDetails, then GledgerGridBind lays
 * out the grid from TransactionsColl. That layout is either detail rows grouped by head (and by
 * group for the group filter) or a balance-only layout. Print preview feeds the same
 * TransactionsColl to an RDLC report, and double-clicking a row opens its voucher, purchase or
 * sale.
 */
using Business.Entities;
using Business.Entities.Entities;
using C1.WPF;
using C1.WPF.DataGrid.Summaries;
using Microsoft.Reporting.WinForms;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using InventoryPlus.Model;
using InventoryPlus.ViewModel;
using InventoryPlus.Library;

namespace InventoryPlus.Views.Reports
{
    /// <summary>
    /// Interaction logic for GledgerReport.xaml
    /// </summary>
    public partial class GledgerReport : Page
    {
        public GledgerReport()
        {
            InitializeComponent();
            // Setup waits for Loaded because it reads Vm, which is cast from DataContext.
            this.Loaded+=new RoutedEventHandler(GledgerReport_Loaded);
        }
        void GledgerReport_Loaded(object sender,RoutedEventArgs e)
        {
            // WPF formats bound dates and numbers as en-US unless Language is set, so the page's
            // language is set to the current culture.
            this.Language = XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag);
            // The default range runs from the first of the login month to the login date. A login
            // on the 15th gives the 1st through the 15th of that month.
            this.txtFromDate.DateTime = new DateTime(Utility.Instance.LoginDate.Year, Utility.Instance.LoginDate.Month, 1);
            this.txtToDate.DateTime = Utility.Instance.LoginDate;
            // The start date is kept inside the fiscal year; the end date only has the upper
            // bound.
            this.txtFromDate.MinDate = Utility.Instance.FyearStart;
            this.txtFromDate.MaxDate = Utility.Instance.FyearEnd;
            this.txtToDate.MaxDate = Utility.Instance.FyearEnd;
            // An empty list ensures that GledgerGridBind, printing and export have a collection to
            // read before the first extract.
            Vm.TransactionsColl = new List<cashbook>();
            // Any exception here is discarded and the party combo is left without items.
            try
            {
                this.cmbParty.ItemsSource = this.Vm.HeadsColl;
            }
            catch (Exception)
            {
            }

        }
        /// <summary>
        /// Cast, not `as`: a DataContext of another type throws InvalidCastException, and a null
        /// DataContext yields null.
        /// </summary>
        public GeneralLedgerViewModel Vm
        {
            get { return (GeneralLedgerViewModel)this.DataContext; }
        }

        private void Extract()
        {
            // Each checked filter runs its own query in the order ledger, group, party.
            // CheckBox_Checked clears the other boxes so that normally one query runs.
            UiServices.SetBusyState();
            if (this.chkAllFilterByLedger.IsChecked.Value)
            {
                // Ids come from heads whose IsSelected flag is set.
                this.Vm.GetAllLedgersDetails(this.Vm.HeadsColl.Where(s => s.IsSelected).Select(s => s.Id),this.txtFromDate.DateTime.Value,this.txtToDate.DateTime.Value);
            }
            if(this.chkFilterByGroup.IsChecked.Value)
            {
                // Heads are joined to their groups so a head is kept when its group is selected.
                // With group A selected holding heads 1 and 2 and group B unselected holding head
                // 3, ids is [1, 2].
                var res = from h in Vm.HeadsColl 
                      join g in Vm.GroupColl on h.Group_Id equals g.Id
                      select new{ g
                           , h };
                var ids = res.Where(d => d.g.IsSelected).Select(d => d.h.Id).ToArray();
                this.Vm.GetAllLedgersDetails(ids, this.txtFromDate.DateTime.Value, this.txtToDate.DateTime.Value);
                // Group_Name is filled on each row because the grid groups on it. Every row's
                // Group_Id must exist in GroupColl, otherwise FirstOrDefault returns null and
                // reading Group_Name throws.
                Vm.TransactionsColl.ForEach( s=>  {
                    s.Group_Name = this.Vm.GroupColl.Where(grp => grp.Id == s.Group_Id ).FirstOrDefault().Group_Name;
                });

            }
            if (this.chkFilterByParty.IsChecked.Value)
            {
                // With no party chosen the method returns before binding, so the grid and the
                // print and export buttons keep their previous state.
                if (this.cmbParty.SelectedValue == null)
                    return;
                // SelectedValue is converted to a long and wrapped as a one-element id array.
                var ids = new List<long>() { Convert.ToInt64(cmbParty.SelectedValue) }.ToArray();
                this.Vm.GetAllLedgersDetails(ids, this.txtFromDate.DateTime.Value, this.txtToDate.DateTime.Value);
            }
            GledgerGridBind();
        }

        private void GledgerGridBind()
        {
           
            // Debit and credit get sum aggregates, which the grid shows for each group and in
            // total.
            grdledger.Columns["debit"].SetAggregateFunctions(new DataGridAggregatesCollection { 
                     new DataGridAggregateSum(){ ResultFormat=" {0}" }});
            grdledger.Columns["credit"].SetAggregateFunctions(new DataGridAggregatesCollection { 
                     new DataGridAggregateSum(){ ResultFormat=" {0}" }
            });
            // The defaults below are the detail layout: date, particular, voucher number and type
            // are visible, while Head is hidden because it becomes the group header.
            this.grdledger.ItemsSource = this.Vm.TransactionsColl;
            grdledger.Columns["Group_Name"].Visibility = Visibility.Collapsed;
            grdledger.Columns["Head"].Visibility = Visibility.Collapsed;
            grdledger.Columns["date"].Visibility = Visibility.Visible;
            grdledger.Columns["particular"].Visibility =  Visibility.Visible;
            grdledger.Columns["vrano"].Visibility = Visibility.Visible;
            grdledger.Columns["transactionType"].Visibility = Visibility.Visible;
            grdledger.Columns["Id"].Visibility = Visibility.Collapsed;
            // In detail mode rows are grouped per head and sorted by head, then Id, which keeps
            // the entry order within each group.
            if (!this.Vm.ShowOnlyBalance)
            {
                this.grdledger.GroupBy(grdledger.Columns["Head"]);
                grdledger.SortBy(grdledger.Columns["Head"], grdledger.Columns["Id"]);

            }
            else
            {
                // The balance layout shows Head as a plain column and hides the per-entry columns.
                // It rebinds and reloads before sorting, and no grouping is applied.
                grdledger.Columns["Group_Name"].Visibility = Visibility.Collapsed;
                grdledger.Columns["Head"].Visibility = Visibility.Visible;
                grdledger.Columns["date"].Visibility = Visibility.Collapsed;
                grdledger.Columns["particular"].Visibility = Visibility.Collapsed;
                grdledger.Columns["vrano"].Visibility = Visibility.Collapsed;
                grdledger.Columns["transactionType"].Visibility = Visibility.Collapsed;
                grdledger.Columns["Id"].Visibility = Visibility.Collapsed;
                this.grdledger.ItemsSource = this.Vm.TransactionsColl;
                grdledger.Reload(false);
                grdledger.SortBy(grdledger.Columns["Head"], grdledger.Columns["Id"]);
                
            }
            // The group filter in detail mode regroups on two levels, group then head, replacing
            // the single-level grouping set above.
            if (this.chkFilterByGroup.IsChecked.Value && !this.Vm.ShowOnlyBalance)
            {
                this.grdledger.GroupBy(this.grdledger.Columns["Group_Name"],this.grdledger.Columns["Head"]);
                grdledger.SortBy(grdledger.Columns["Group_Name"], grdledger.Columns["Head"], grdledger.Columns["Id"]);
            }
            // Print and Excel export are enabled only when the extract returned at least one row.
            if (this.Vm.TransactionsColl.Count > 0)
            {
                this.btnPrint.IsEnabled = true;
                this.menuExportToExcel.IsEnabled = true;
            }
            else
            {
                this.btnPrint.IsEnabled = false;
                this.menuExportToExcel.IsEnabled = false;
            }
        }

        private void btnExtract_Click(object sender, RoutedEventArgs e)
        {
            this.Extract();
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // CommandParameter identifies which filter was checked. Unchecking the other two keeps
            // the filters mutually exclusive.
            var chk = sender as CheckBox;
            if (chk.CommandParameter.ToString() == "AllLedger")
            {
                this.chkFilterByGroup.IsChecked = false;
                this.chkFilterByParty.IsChecked = false;
                
            }
            if (chk.CommandParameter.ToString() == "AllGroup")
            {
                this.chkAllFilterByLedger.IsChecked = false;
                this.chkFilterByParty.IsChecked = false;
            }
            if (chk.CommandParameter.ToString() == "AllParty")
            {
                this.chkAllFilterByLedger.IsChecked = false;
                this.chkFilterByGroup.IsChecked = false;
            }
            
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            
            // One handler serves several buttons, dispatched on CommandParameter.
            var btn = sender as Button;
            if (btn.CommandParameter.ToString() == "BtnLedger")
            {
                // The selection dialog is modal. After it closes the ledger filter is checked
                // whatever the dialog result.
                var glSelect = new GLedgerSelect();
                // IsHead is set only for ledger selection. The group branch leaves it at its
                // default.
                glSelect.IsHead = true;
                glSelect.grdHeads.Visibility = Visibility.Visible;
                glSelect.grdGroup.Visibility = Visibility.Collapsed;
                glSelect.ShowDialog();
                chkAllFilterByLedger.IsChecked = true;
                // Choosing a ledger or group set hides the reconcile panel and brings the grid
                // back.
                btnReconcile.IsEnabled = false;
                pnlReconcile.Visibility = Visibility.Collapsed;
                grdledger.Visibility = Visibility.Visible;
            }
            if (btn.CommandParameter.ToString() == "BtnGroup")
            {
                var glSelect = new GLedgerSelect();
                glSelect.grdGroup.Visibility = Visibility.Visible;
                glSelect.grdHeads.Visibility = Visibility.Collapsed;
                glSelect.ShowDialog();
                this.chkFilterByGroup.IsChecked = true;
                btnReconcile.IsEnabled = false;
                pnlReconcile.Visibility = Visibility.Collapsed;
                grdledger.Visibility = Visibility.Visible;
                
            }

            if (btn.CommandParameter.ToString() == "BtnPrint_preview")
            {
                UiServices.SetBusyState();
                var prevWindow = new PrintPreview();
                prevWindow.WinHost.Visibility = Visibility.Visible;
                // pReportCulture carries the current culture's IETF tag, for example "en-US", to
                // the report.
                ReportParameter Culture = new ReportParameter("pReportCulture", CultureInfo.CurrentCulture.IetfLanguageTag);
                Stream stream;
                if (!this.Vm.ShowOnlyBalance)
                {
                    // The detail report prefers an rptGledger.rdlc under a Reports folder beside
                    // the executable and falls back to the embedded copy. The balance report is
                    // read only from the embedded resource.
                    if (File.Exists(System.Windows.Forms.Application.StartupPath + "\\Reports\\rptGledger.rdlc"))
                        stream = File.OpenRead(System.Windows.Forms.Application.StartupPath + "\\Reports\\rptGledger.rdlc");
                    else
                    {
                        var myAssembly = Assembly.GetExecutingAssembly();
                        stream = myAssembly.GetManifestResourceStream("InventoryPlus.Reports.rptGledger.rdlc");
                    }
                }
                else
                {
                    var myAssembly = Assembly.GetExecutingAssembly();
                    stream = myAssembly.GetManifestResourceStream("InventoryPlus.Reports.rptGledgerBalance.rdlc");

                }
                // The definition stream is passed through TranslateReport before the viewer loads
                // it.
                stream = RdlcReportHelper.TranslateReport(stream);
                prevWindow.reportViewer.LocalReport.LoadReportDefinition(stream);
                prevWindow.reportViewer.LocalReport.SetParameters(new ReportParameter[] { Culture });
                // The names dsCompany and dsTransactions must match the datasets declared in the
                // RDLC. The company dataset is a one-item list from the settings.
                prevWindow.reportViewer.LocalReport.DataSources.Add(new ReportDataSource("dsCompany", new List<company>() { Utility.Instance.CompanySettings }));
                prevWindow.reportViewer.LocalReport.DataSources.Add(new ReportDataSource("dsTransactions", this.Vm.TransactionsColl));
                prevWindow.reportViewer.RefreshReport();
                // The preview is modal, so the page waits until it closes.
                prevWindow.ShowDialog();
                
            }
        }

        private void cmbParty_SelectedIndexChanged(object sender, PropertyChangedEventArgs<int> e)
        {
            // Any combo change marks the party filter as active.
            this.chkFilterByParty.IsChecked = true;
            var head = cmbParty.SelectedItem as Heads;
            // A head whose Group_Id equals the bank-account group returns early and leaves the
            // reconcile controls as they are. Other heads disable reconcile and show the grid.
            if (head != null && head.Group_Id == Utility.Instance.BankAccount)
            {
                return;
            }
                btnReconcile.IsEnabled = false;
                pnlReconcile.Visibility = Visibility.Collapsed;
                grdledger.Visibility = Visibility.Visible;
            
        }

        private void grdledger_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            OpenLedger();
        }
        private void OpenLedger()
        {
            // Only cashbook rows open anything, and vratype codes other than those below do
            // nothing.
            if (this.grdledger.SelectedItem != null && this.grdledger.SelectedItem is cashbook)
            {
                var SelectedItem = grdledger.SelectedItem as cashbook;
                if (SelectedItem.vratype == "R" || SelectedItem.vratype == "P" || SelectedItem.vratype == "J")
                {
                    var voucher = new Voucher();
                    // The target page's controls and Vm are used inside its Loaded handler so they
                    // exist by the time the voucher is loaded.
                    voucher.Loaded += (object o, RoutedEventArgs i) =>
                    {
                        if (SelectedItem.vratype == "R")
                            voucher.rbtnReceipt.IsChecked = true;
                        if (SelectedItem.vratype == "P")
                            voucher.rbtnPayment.IsChecked = true;
                        if (SelectedItem.vratype == "J")
                            voucher.rbtnJournal.IsChecked = true;
                        // vrano must be numeric text, because Convert.ToInt32 throws
                        // FormatException otherwise.
                        voucher.txtNumber.Value = Convert.ToInt32(SelectedItem.vrano);
                        voucher.Vm.loadVoucher(Convert.ToInt32(SelectedItem.vrano), SelectedItem.vratype);
                        voucher.cmbHeadsBy.Focus();

                    };

                    this.NavigationService.Navigate(voucher);
                }
                if (SelectedItem.vratype == "IP" || SelectedItem.vratype == "IR")
                {
                    var purchase = new Purchase();
                    purchase.Loaded += delegate(object o, RoutedEventArgs i) {

                        // "P" is only a default, because each code that reaches this block
                        // overwrites type with the configured purchase or purchase-return type.
                        var type = "P";
                        if (SelectedItem.vratype == "IP")
                        {
                            type = Utility.Instance.PurchaseType;
                            purchase.rbtnPurchase.IsChecked = true;
                        }

                        if (SelectedItem.vratype == "IR")
                        {
                            type = Utility.Instance.PurchaseReturnType;
                            purchase.rbtnPurchaseReturn.IsChecked = true;
                        }
                        // The trader is found by the row's Head_Id and is null when none matches.
                        purchase.Vm.SelectedTrader = purchase.Vm.TranderColl.Where(s=>s.Id== SelectedItem.Head_Id).FirstOrDefault();
                        // date.Value throws when the row has no date.
                        purchase.Vm.SelectedPurchaseHeader.bill_dt = SelectedItem.date.Value.Date;
                        purchase.Vm.SelectedPurchaseHeader.type = type;
                        purchase.Vm.SelectedPurchaseHeader.bill_no = SelectedItem.vrano;
                        purchase.txtInvDate.DateTime = SelectedItem.date.Value.Date;
                        purchase.Vm.PurchaseType = type;
                        purchase.txtInvNo.Focus();
                        // LoadPurchase runs last because the trader, bill date, type and number
                        // set above identify the bill.
                        purchase.LoadPurchase();
                    };
                    this.NavigationService.Navigate(purchase);
                }

                if (SelectedItem.vratype == "S" || SelectedItem.vratype == "C")
                {
                    var sales = new SalesEntry();
                    sales.Loaded += (object o, RoutedEventArgs i) =>
                    {
                        
                        // S maps to the sale type and C to the sale-return type before FindSale
                        // looks up the voucher by number, date and code.
                        if(SelectedItem.vratype =="S")
                            sales.Vm.SalesType = Utility.Instance.SaleType;
                        if (SelectedItem.vratype == "C")
                            sales.Vm.SalesType = Utility.Instance.SaleReturnType;
                        sales.Vm.FindSale(Convert.ToInt32(SelectedItem.vrano), SelectedItem.date.Value, SelectedItem.vratype);
                       
                    };
                    // Sales entries open in a separate non-modal SalesDlg sized like this page
                    // rather than by navigation.
                    sales.IsPopupWindow = true;
                    var sw = new Sales.SalesDlg();
                    sw.Width = this.Width;
                    sw.Height = this.Height;
                    sw.Content = sales;
                    sw.Show();
                }


            }
        }

        private void menuExportToExcel_Click(object sender, RoutedEventArgs e)
        {
            // The export title combines the range's start and end in short-date format.
            UiServices.ExportDataGridToExcel(this.grdledger,"General Ledger " + this.txtFromDate.DateTime.Value.ToShortDateString() + "-" + this.txtToDate.DateTime.Value.ToShortDateString());
        }
    }
}
