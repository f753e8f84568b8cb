/*
 * Lists invoice lines for a date range, optionally narrowed by item, party and one of four
 * purchase or sales types, and lets the user open, print or export them. ExtractReport builds a
 * SQL-like condition string from the filter controls and passes it to the view model's
 * GetAllInvoice, then GridStockBookGridBind rebinds the grid to Vm.InvoiceColl. That collection is
 * the shared state: the grid, the printed report and the print and export buttons all read it.
 * Double-click or Enter on a row opens the matching purchase page or a sales dialog.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using LocalResources;
using System.Windows;
using System.Windows.Controls;
using C1.WPF.DataGrid;
using Business.Entities.Entities;
using System.Windows.Media.Animation;
using Microsoft.Reporting.WinForms;
using System.Globalization;
using System.Reflection;
using C1.WPF;
using InventoryPlus.ViewModel;
using InventoryPlus.Views.Sales;
using System.Windows.Input;
using System.IO;

namespace InventoryPlus.Views.Reports
{
    /// <summary>
    /// Interaction logic for InvoiceDetailsReport.xaml
    /// </summary>
    public partial class InvoiceDetailsReport : Page
    {
        public InvoiceDetailsReport()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(InvoiceDetailsReport_Loaded);
            // The default range runs from the first day of the login date's month to the login
            // date itself, so a login on the 15th gives the 1st through the 15th.
            txtFromDate.DateTime = new DateTime(Library.Utility.Instance.LoginDate.Year, Library.Utility.Instance.LoginDate.Month, 1);
            txtToDate.DateTime = Library.Utility.Instance.LoginDate;

        }

        /// <summary>
        /// Used to open the report pre-filtered on one item; Vm reads DataContext, so it must
        /// already be set here or assigning SelectedItemId throws.
        /// </summary>
        public InvoiceDetailsReport(Int64 arg, DateTime? fromDate, DateTime? toDate)
        {
            InitializeComponent();
            Vm.SelectedItemId = arg;
            txtFromDate.DateTime = fromDate;
            txtToDate.DateTime = toDate;
            this.Loaded += new RoutedEventHandler(InvoiceDetailsReport_Loaded);
        }

        private void InvoiceDetailsReport_Loaded(object sender, RoutedEventArgs e)
        {
            // Without this, WPF formats bound dates and numbers as en-US regardless of the user's
            // culture.
            this.Language = System.Windows.Markup.XmlLanguage.GetLanguage(System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag);

            // Date pickers are limited to the current financial year.
            txtFromDate.MinDate = Library.Utility.Instance.FyearStart.Date;
            txtToDate.MaxDate = Library.Utility.Instance.FyearEnd.Date;
            // Starts from an empty list so the grid always has a non-null source; an item id
            // passed to the second constructor triggers an immediate extract.
            Vm.InvoiceColl = new List<Sales_invoice>();
            if (Vm.SelectedItemId != null && Vm.SelectedItemId > 0)
            {
                chkSelectedItem.IsChecked = true;
                ExtractReport();
            }
            GridStockBookGridBind();
        }

        /// <summary>
        /// Read from DataContext on every access, so it follows any later change of DataContext.
        /// </summary>
        public StockbookViewModel Vm
        {
            get
            {
                return (StockbookViewModel)this.DataContext;
            }
        }

        #region "Methods..."

        private void GridStockBookGridBind()
        {
            // Columns "type" and "bill_no" must exist in the grid, since GroupBy and SortBy look
            // them up by name after the refresh.
            grdStockBook.ItemsSource = Vm.InvoiceColl;
            grdStockBook.Refresh(false, true, true, true, true);
            grdStockBook.UpdateLayout();
            grdStockBook.GroupBy(grdStockBook.Columns["type"], DataGridSortDirection.Ascending);
            grdStockBook.SortBy(grdStockBook.Columns["bill_no"], DataGridSortDirection.Ascending);
            // Print and export are enabled only when rows exist, so neither can run on an empty
            // result.
            if (Vm.InvoiceColl.Count > 0)
            {
                btnPrint.IsEnabled = true;
                menuExportToExcel.IsEnabled = true;
            }
            else
            {
                btnPrint.IsEnabled = false;
                menuExportToExcel.IsEnabled = false;
            }

        }
        #endregion

        #region "Event Handlers and Functions..."

        private void btnExtract_Click(object sender, RoutedEventArgs e)
        {
            ExtractReport();
        }

        private void ExtractReport()
        {
            UiServices.SetBusyState();
            string filter = "All";
            // "{0}" is a placeholder before bill_dt, filled later by string.Format with "si." for
            // sales types or "" for purchase types. Dates are written as yyyy-MM-dd, so the text
            // does not depend on the UI culture.
            String strCondition = " date({0}bill_dt)>=date('" + this.txtFromDate.DateTime.Value.ToString("yyyy-MM-dd") + "') and date({0}bill_dt)<=date('" + this.txtToDate.DateTime.Value.ToString("yyyy-MM-dd") + "') ";
            // Item and party clauses are added only when their checkbox is ticked and a value is
            // selected.
            if (chkSelectedItem.IsChecked == true && cmbItems.SelectedValue != null)
            {
                if (strCondition.Length > 0)
                {
                    strCondition = strCondition + " and ";
                }
                strCondition = strCondition + string.Format(" Item_Id={0} ", cmbItems.SelectedValue.ToString());
            }

            if (chkParty.IsChecked == true && cmbParty.SelectedValue != null)
            {
                if (strCondition.Length > 0)
                {
                    strCondition = strCondition + " and ";
                }
                    strCondition = strCondition + string.Format(" Head_Id={0} ", cmbParty.SelectedValue.ToString());
            }

            // At most one type branch applies; if none is checked, filter stays "All" and no type
            // clause is added.
            if (rbtnPurchase.IsChecked.Value)
            {
                filter = Library.Utility.Instance.PurchaseType;
                if (strCondition.Length > 0)
                {
                    strCondition = strCondition + " and type='" + filter + "'";
                }
                strCondition = string.Format(strCondition, "");
            }
            if (rbtnPurchaseReturn.IsChecked.Value)
            {
                filter = Library.Utility.Instance.PurchaseReturnType;
                if (strCondition.Length > 0)
                {
                    strCondition = strCondition + " and type='" + filter + "'";
                }
                strCondition = string.Format(strCondition, "");
            }

            if (rbtnSales.IsChecked.Value)
            {
                filter = Library.Utility.Instance.SaleType;
                if (strCondition.Length > 0)
                {
                    // The sales branches qualify both type and bill_dt with the "si." alias, while
                    // the purchase branches leave them unqualified.
                    strCondition = strCondition + " and si.type='" + filter + "'";
                }
                strCondition = string.Format(strCondition, "si.");
            }

            if (rbtnSalesReturn.IsChecked.Value)
            {
                filter = Library.Utility.Instance.SaleReturnType;
                if (strCondition.Length > 0)
                {
                    strCondition = strCondition + " and si.type='" + filter + "'";
                }
                strCondition = string.Format(strCondition, "si.");
            }
            // The grid is rebound afterwards so it shows whatever Vm.InvoiceColl now holds.
            Vm.GetAllInvoice(strCondition,filter);
            GridStockBookGridBind();
        }
        private void grdStockBook_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            OpenInvoice();
        }

        private void grdStockBook_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter && grdStockBook.SelectedItem != null)
            {
                OpenInvoice();
            }
        }

        private void OpenInvoice()
        {
            // The grid shows display labels for type, so each branch compares against
            // LabelResources values before mapping them back to internal type codes.
            if (grdStockBook.SelectedItem != null && grdStockBook.SelectedItem is Sales_invoice)
            {
                Sales_invoice item = grdStockBook.SelectedItem as Sales_invoice;

                if (item.type == LabelResources.Purchase || item.type == LabelResources.Purchase_Return)
                {
                    Purchase p = new Purchase();
                    // The setup waits for the purchase page's Loaded event, which fires after
                    // navigation, and then fills its header before LoadPurchase reads it.
                    p.Loaded += (o, ea) =>
                    {
                        var type = item.type;
                        if (type == LabelResources.Purchase)
                        {
                            type = Library.Utility.Instance.PurchaseType;
                            p.rbtnPurchase.IsChecked = true;
                        }
                        if (type == LabelResources.Purchase_Return)
                        {
                            type = Library.Utility.Instance.PurchaseReturnType;
                            p.rbtnPurchaseReturn.IsChecked = true;
                        }
                        // The party id is looked up from purchase number, date, item and quantity;
                        // if no trader has that Id, SelectedTrader becomes null.
                        var headId=Vm.getHeadFromPurchase(item.purchase_no, item.bill_dt.Value, item.Item_Id, item.qty);
                        p.Vm.SelectedTrader = p.Vm.TranderColl.Where(s => s.Id == headId).FirstOrDefault();
                        p.Vm.SelectedPurchaseHeader.bill_dt = item.bill_dt.Value.Date;
                        p.Vm.SelectedPurchaseHeader.type = type;
                        p.Vm.SelectedPurchaseHeader.bill_no = item.purchase_no;
                        p.txtInvDate.DateTime = item.bill_dt.Value.Date;
                        p.Vm.PurchaseType = type;
                        p.LoadPurchase();
                        p.txtRefNo.Focus();
                    };
                    NavigationService.Navigate(p);
                }
                if (item.type == LabelResources.Sales || item.type == LabelResources.Sales_Return)
                {
                    SalesEntry s = new SalesEntry();
                    // Sales rows are mapped to the codes "S" and "C" for FindSale, while SalesType
                    // takes the configured sale or return type.
                    s.Loaded += (o, ea) =>
                    {
                        var type = item.type;
                        if (type == LabelResources.Sales)
                        {
                            type = "S";
                            s.Vm.SalesType = Library.Utility.Instance.SaleType;
                        }
                        if (type == LabelResources.Sales_Return)
                        {
                            type = "C";
                            s.Vm.SalesType = Library.Utility.Instance.SaleReturnType;
                        }
                        s.Vm.FindSale(item.bill_no, item.bill_dt.Value, type);
                    };
                    // Sales invoices open in a separate SalesDlg window, sized like this page,
                    // instead of navigating away from the report.
                    s.IsPopupWindow = true;
                    SalesDlg Vw = new SalesDlg
                    {
                        Width = this.Width,
                        Height = this.Height,
                        Content = s
                    };
                    Vw.Show();
                    s.lblStatusDescription.Text = "";
                }
            }
        }


        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            UiServices.SetBusyState();
            PrintPreview w = new PrintPreview();

            w.WinHost.Visibility = Visibility.Visible;
            ReportParameter p1 = new ReportParameter("pReportCulture", CultureInfo.CurrentCulture.IetfLanguageTag);
            Stream xStream;
            // An rdlc file in the Reports folder next to the executable takes precedence over the
            // copy embedded in the assembly.
            if (System.IO.File.Exists(System.Windows.Forms.Application.StartupPath + "\\Reports\\rptInventory.rdlc"))
            {
                xStream = File.OpenRead(System.Windows.Forms.Application.StartupPath + "\\Reports\\rptInventory.rdlc");
            }
            else
            {
                Assembly assembly = Assembly.GetExecutingAssembly();
                xStream = assembly.GetManifestResourceStream("InventoryPlus.Reports.rptInventory.rdlc");
            }
            // The report definition passes through RdlcReportHelper.TranslateReport before it is
            // loaded.
            xStream = RdlcReportHelper.TranslateReport(xStream);
            w.reportViewer.LocalReport.LoadReportDefinition(xStream);
            w.reportViewer.LocalReport.SetParameters(new[]{p1});
            // "dsCompany" receives a one-element list because a report data source needs a
            // collection; "dsTransactions" is the same collection the grid shows.
            w.reportViewer.LocalReport.DataSources.Add(new ReportDataSource("dsCompany", new List<Business.Entities.Entities.company>(){Library.Utility.Instance.CompanySettings }));
            w.reportViewer.LocalReport.DataSources.Add(new ReportDataSource("dsTransactions", Vm.InvoiceColl));
            w.reportViewer.RefreshReport();
            w.reportViewer.Refresh();
            // ShowDialog keeps this page blocked until the preview closes.
            w.ShowDialog();
        }

        private void menuExportToExcel_Click(object sender, RoutedEventArgs e)
        {
            // The export title includes the selected from and to dates in the current short date
            // format.
            UiServices.ExportDataGridToExcel(grdStockBook, "Invoice Details " + txtFromDate.DateTime.Value.ToShortDateString() + "-" + txtToDate.DateTime.Value.ToShortDateString());
        }
        #endregion
    }
}
