/*
 * Shows one item's stock movement split into periods: quantities and amounts for purchases,
 * purchase returns, sales and sales returns. The grid shows column totals, and a row opens the
 * invoices behind it. Monthly or non-monthly periods are chosen with rbtnMonthly. The page can be
 * opened with an item id, in which case it extracts on load; otherwise it selects the first item
 * in the combo box. Vm.SelectedItemId is the state ExtractReport reads. Vm.Items_StockReportsColl
 * is what the grid is built from and what printing uses. Export reads the grid itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Navigation;
using InventoryPlus.ViewModel;
using C1.WPF.DataGrid;
using C1.WPF.DataGrid.Summaries;
using Common.Utilities;
using InventoryPlus.DataSet;
using InventoryPlus.Views.Reports;
using Common;
using InventoryPlus.Library;
using System.IO;
using Business.Entities.Entities;
using System.Reflection;

namespace InventoryPlus.Views.Reports
{
    /// <summary>
    /// Interaction logic for StockMonthlyReport.xaml
    /// </summary>
    public partial class StockMonthlyReport : Page
    {
        public StockMonthlyReport()
        {
            this.InitializeComponent();
            this.Loaded += new System.Windows.RoutedEventHandler(StockMonthlyReport_Loaded);
        }

        public StockMonthlyReport(long Item_Id)
        {
            this.InitializeComponent();
            // Vm reads DataContext, so this assignment works only if a DataContext exists once
            // InitializeComponent has run. The Loaded handler then uses the id to extract at once.
            Vm.SelectedItemId = Item_Id;
            this.Loaded += new System.Windows.RoutedEventHandler(StockMonthlyReport_Loaded);
        }

        private void StockMonthlyReport_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            this.Language = System.Windows.Markup.XmlLanguage.GetLanguage(System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag);
            // A null id makes the greater-than test false, so only a positive id triggers the
            // automatic extract. Anything else falls back to selecting the first item.
            if (Vm.SelectedItemId > 0 && Vm.SelectedItemId != null)
            {
                this.ExtractReport();
            }
            else
            {
                this.cmbItems.SelectedIndex = 0;
            }
            // The totals are attached after load and look columns up by key, so these keys must
            // match the column names in the grid.
            SetAggrigateGridColumn();
        }

        public StockbookViewModel Vm
        {
            get
            {
                return (StockbookViewModel)this.DataContext;
            }
        }

        /// <summary>
        /// Gives each quantity and amount column a sum shown with the format " {0}", which puts a
        /// leading space before the total.
        /// </summary>
        private void SetAggrigateGridColumn()
        {
            //Quantity
            DataGridAggregate.SetAggregateFunctions(grdStockBook.Columns["qty_Purchase"], new DataGridAggregatesCollection { new DataGridAggregateSum() { ResultFormat = " {0}" } });
            DataGridAggregate.SetAggregateFunctions(grdStockBook.Columns["qty_PurchaseReturn"], new DataGridAggregatesCollection { new DataGridAggregateSum() { ResultFormat = " {0}" } });
            DataGridAggregate.SetAggregateFunctions(grdStockBook.Columns["qty_Sales"], new DataGridAggregatesCollection { new DataGridAggregateSum() { ResultFormat = " {0}" } });
            DataGridAggregate.SetAggregateFunctions(grdStockBook.Columns["qty_SalesReturn"], new DataGridAggregatesCollection { new DataGridAggregateSum() { ResultFormat = " {0}" } });

            //Amount
            DataGridAggregate.SetAggregateFunctions(grdStockBook.Columns["amount_Purchase"], new DataGridAggregatesCollection { new DataGridAggregateSum() { ResultFormat = " {0}" } });
            DataGridAggregate.SetAggregateFunctions(grdStockBook.Columns["amount_PurchaseReturn"], new DataGridAggregatesCollection { new DataGridAggregateSum() { ResultFormat = " {0}" } });
            DataGridAggregate.SetAggregateFunctions(grdStockBook.Columns["amount_Sales"], new DataGridAggregatesCollection { new DataGridAggregateSum() { ResultFormat = " {0}" } });
            DataGridAggregate.SetAggregateFunctions(grdStockBook.Columns["amount_SalesReturn"], new DataGridAggregatesCollection { new DataGridAggregateSum() { ResultFormat = " {0}" } });

        }

        

        private void ExtractReport()
        {
            // With no item chosen, the collection is replaced with an empty list and no query is
            // run.
            if (!Vm.SelectedItemId.HasValue)
            {
                Vm.Items_StockReportsColl = new List<Items_StockReports>();
                return;
            }
            // Looks up the item entity by id; FirstOrDefault passes null if ItemsColl has no
            // match. The second argument tells the view model whether to build monthly periods.
            Vm.GetMonthlyStock(Vm.ItemsColl.Where(s => s.Id == Vm.SelectedItemId).FirstOrDefault(), this.rbtnMonthly.IsChecked.Value);
            if (this.rbtnMonthly.IsChecked.Value)
            {
                Vm.Items_StockReportsColl.ForEach(s =>
                {
                    // Monthly rows are labelled as the culture's month name, a dash and the year
                    // of fromDate. fromDate must be set, because .Value throws on null.
                    s.Item = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(s.fromDate.Value.Month) + "-" + s.fromDate.Value.Year.ToString();
                });
            }
            else
            {
                Vm.Items_StockReportsColl.ForEach(s =>
                {
                    // Non-monthly rows are labelled with their span, "<month> <year> - <month>
                    // <year>", from fromDate to toDate. Both dates must be set.
                    s.Item = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(s.fromDate.Value.Month) + " " + s.fromDate.Value.Year.ToString() + " - " +
                        System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(s.toDate.Value.Month) + " " + s.toDate.Value.Year.ToString();

                });
            }
            // The grid gets an observable copy of the list, while printing keeps using
            // Vm.Items_StockReportsColl itself.
            this.grdStockBook.ItemsSource = Vm.Items_StockReportsColl.ToObservableCollection();
            if (Vm.Items_StockReportsColl.Count() > 0)
            {
                this.menuExportToExcel.IsEnabled = true;
                this.btnPrint.IsEnabled = true;
            }
            else
            {
                this.menuExportToExcel.IsEnabled = false;
                this.btnPrint.IsEnabled = false;
            }
        }

        private void grdStockBook_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Drills into InvoiceDetailsReport for the row's Id and period. This needs the page to
            // be hosted where NavigationService is available.
            if (this.grdStockBook.SelectedItem != null && this.grdStockBook.SelectedItem is Items_StockReports)
            {
                this.NavigationService.Navigate(new InvoiceDetailsReport((this.grdStockBook.SelectedItem as Items_StockReports).Id,
                    (this.grdStockBook.SelectedItem as Items_StockReports).fromDate, (this.grdStockBook.SelectedItem as Items_StockReports).toDate));
            }
        }

        private void btnExtract_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            ExtractReport();
        }

        private void grdStockBook_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Pressing Enter on a row does the same drill-down as a double-click.
            if (e.Key == Key.Return && this.grdStockBook.SelectedItem != null && this.grdStockBook.SelectedItem is Items_StockReports)
            {
                this.NavigationService.Navigate(new InvoiceDetailsReport((this.grdStockBook.SelectedItem as Items_StockReports).Id,
                    (this.grdStockBook.SelectedItem as Items_StockReports).fromDate, (this.grdStockBook.SelectedItem as Items_StockReports).toDate));
            }
        }

        private void menuExportToExcel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The export title carries the financial-year start and end years.
            UiServices.ExportDataGridToExcel(this.grdStockBook, "Monthly Stock Report "+Utility.Instance.FyearStart.Year+"-"+Utility.Instance.FyearEnd.Year);
        }

        private void btnPrint_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            PrintPreview preview = new PrintPreview();
            preview.WinHost.Visibility = System.Windows.Visibility.Visible;

            Microsoft.Reporting.WinForms.ReportParameter reportCulture = new Microsoft.Reporting.WinForms.ReportParameter("pReportCulture",
                                                                                    System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag);

            Stream reportStream;
            // A report file beside the executable overrides the embedded layout; the translated
            // stream is then loaded.
            if (File.Exists(System.Windows.Forms.Application.StartupPath + @"\Reports\rptMonthlyStockBook.rdlc"))
            {
                reportStream = File.OpenRead(System.Windows.Forms.Application.StartupPath + @"\Reports\rptMonthlyStockBook.rdlc");
            }
            else
            {
                Assembly asm = Assembly.GetExecutingAssembly();
                reportStream = asm.GetManifestResourceStream("InventoryPlus.Reports.rptMonthlyStockBook.rdlc");
            }

            reportStream = RdlcReportHelper.TranslateReport(reportStream);
            preview.reportViewer.LocalReport.LoadReportDefinition(reportStream);
            preview.reportViewer.LocalReport.SetParameters(new Microsoft.Reporting.WinForms.ReportParameter[] { reportCulture });


            // The names dsCompany and dsItemStockReports have to match the datasets defined in the
            // RDLC.
            preview.reportViewer.LocalReport.DataSources.Add(new Microsoft.Reporting.WinForms.ReportDataSource("dsCompany", new List<company>() { Utility.Instance.CompanySettings }));

            preview.reportViewer.LocalReport.DataSources.Add(new Microsoft.Reporting.WinForms.ReportDataSource("dsItemStockReports", Vm.Items_StockReportsColl));

            preview.reportViewer.RefreshReport();
            preview.reportViewer.Refresh();
            preview.ShowDialog();
        }


    }
}
