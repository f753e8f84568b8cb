/*
 * Builds a stock summary for all items, one item or one item group, shows it in a grid and can
 * export or print it. The checkboxes chkAllItems, chkSelectedItem and chkAllGroup are kept
 * mutually exclusive by CheckBox_Checked, and extractstock reads whichever one is ticked to choose
 * the items. StockbookViewModel in the DataContext fills StockSummaryColl. GridStockBookGridBind
 * then filters it for rows at or below minimum quantity if asked, groups it, and shows the batch
 * columns for batchwise output. Printing loads an RDLC definition from disk or from the assembly,
 * translates it, and passes company settings and StockSummaryColl to the report viewer.
 */
#region Using Directives

using C1.WPF.DataGrid;

using InventoryPlus.DataSet;
using InventoryPlus.Library;
using InventoryPlus.ViewModel;

using Business.Entities.Entities;

using Microsoft.Reporting.WinForms;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

#endregion


namespace InventoryPlus.Views.Reports
{
    /// <summary>
    /// Interaction logic for StockSummaryReport.xaml
    /// </summary>
    public partial class StockSummaryReport : Page
    {
        #region Constructor

        public StockSummaryReport()
        {
            this.InitializeComponent();
            this.Loaded += new RoutedEventHandler(this.StockSummaryReport_Loaded);
        }

        #endregion

        #region Events

        void StockSummaryReport_Loaded(object sender, RoutedEventArgs e)
        {
            // Gives bindings the current thread culture for number and date formatting.
            this.Language = XmlLanguage.GetLanguage(System.Threading.Thread.CurrentThread.CurrentCulture.IetfLanguageTag);
            // The page starts with no item or group selected and all items ticked, so the first
            // extract covers every item.
            cmbItems.SelectedIndex = -1;
            cmbGroups.SelectedIndex = -1;
            chkAllItems.IsChecked = true;
        }

        #endregion

        #region Context

        /// <summary>
        /// The DataContext is cast on every read, so this is null until a StockbookViewModel is
        /// assigned, and every handler below depends on it.
        /// </summary>
        public StockbookViewModel Vm
        {
            get { return (StockbookViewModel)this.DataContext; }
        }

        #endregion

        #region Extract

        private void btnExtract_Click(object sender, RoutedEventArgs e)
        {
            extractstock();
        }

        private void extractstock()
        {
            // The three checks are separate ifs, not else-if. CheckBox_Checked leaves only one of
            // them ticked after a user click, so normally one branch runs. When none is ticked,
            // nothing is extracted and the grid keeps its rows.
            if (chkAllItems.IsChecked.Value)
            {
                UiServices.SetBusyState();
                ExtractGroupStock(Utility.Instance.ItemsColl.ToList());
            }

            if (chkSelectedItem.IsChecked.Value)
            {
                UiServices.SetBusyState();
                // With no item chosen, the method returns before extracting, so the grid keeps its
                // earlier contents.
                if (this.cmbItems.SelectedValue == null) { return; }
                // The item is found by comparing its Id with the combo's selected value converted
                // to long. FirstOrDefault passes null when no item matches.
                ExtractItemWiseStock(Utility.Instance.ItemsColl.Where(s => s.Id == Convert.ToInt64(this.cmbItems.SelectedValue)).FirstOrDefault());
            }

            if (chkAllGroup.IsChecked.Value)
            {
                UiServices.SetBusyState();
                if (this.cmbGroups.SelectedValue == null) { return; }
                // Items are matched to the group by comparing gpname with the selected value's
                // text.
                ExtractGroupStock(Utility.Instance.ItemsColl.Where(s => s.gpname == this.cmbGroups.SelectedValue.ToString()).ToList());
            }
        }

        private void ExtractItemWiseStock(Items Itm)
        {
            // StockSummaryColl is reset to an empty list before the view model call that builds
            // the report.
            Vm.StockSummaryColl = new List<Stock_List>();
            Vm.GetStockSummaryReport(Itm, chkBatchwise.IsChecked.Value);
            GridStockBookGridBind();
        }

        private void ExtractGroupStock(List<Items> Itms)
        {
            Vm.StockSummaryColl = new List<Stock_List>();
            Vm.GetStockSummaryReportAllItems(Itms, chkBatchwise.IsChecked.Value);
            GridStockBookGridBind();
        }

        #endregion

        #region GridBind

        private void GridStockBookGridBind()
        {
            // Keeps only rows whose qty is at or below a positive min_qty. For example, qty 4 with
            // min_qty 5 stays, qty 6 with min_qty 5 is dropped, and rows with min_qty 0 or null
            // are dropped.
            if (chkMinQtyStock.IsChecked.Value)
                Vm.StockSummaryColl = Vm.StockSummaryColl.Where(s => s.qty <= s.min_qty && s.min_qty > 0 && s.min_qty != null).ToList();

            grdStockBook.ItemsSource = Vm.StockSummaryColl;
            // Output for a single item is grouped by item name.
            if (chkSelectedItem.IsChecked.Value) grdStockBook.GroupBy(grdStockBook.Columns["item_name"]);

            if (chkBatchwise.IsChecked.Value)
            {
                // Batchwise output is grouped by batch number. For a group extract, GroupBy is
                // then called again with item name and batch number.
                grdStockBook.GroupBy(grdStockBook.Columns["batch_no"]);
                if (chkAllGroup.IsChecked.Value)
                { grdStockBook.GroupBy(grdStockBook.Columns["item_name"], grdStockBook.Columns["batch_no"]); }
                // Columns are addressed by position, so indexes 2, 3, 6 and 7 depend on the column
                // order in the page's XAML. They are shown for batchwise output and collapsed
                // otherwise.
                grdStockBook.Columns[2].Visibility = Visibility.Visible;
                grdStockBook.Columns[3].Visibility = Visibility.Visible;
                grdStockBook.Columns[6].Visibility = Visibility.Visible;
                grdStockBook.Columns[7].Visibility = Visibility.Visible;
            }
            else
            {
                grdStockBook.Columns[2].Visibility = Visibility.Collapsed;
                grdStockBook.Columns[3].Visibility = Visibility.Collapsed;
                grdStockBook.Columns[6].Visibility = Visibility.Collapsed;
                grdStockBook.Columns[7].Visibility = Visibility.Collapsed;
            }

            // Export and print are enabled only when the summary has at least one row.
            if (Vm.StockSummaryColl.Count() > 0)
            {
                menuExportToExcel.IsEnabled = true;
                btnPrint.IsEnabled = true;
            }
            else
            {
                menuExportToExcel.IsEnabled = false;
                btnPrint.IsEnabled = false;
            }
        }

        #endregion

        #region Control Events

        private void cmbItems_SelectedItemChanged(object sender, C1.WPF.PropertyChangedEventArgs<object> e)
        {
            if (cmbItems.SelectedValue == null) { return; }

            // Finds the selected item's group by gpname and reads its stock_type. A batch-tracked
            // group ticks chkBatchwise automatically, and any other type clears it.
            var stockType = Vm.ItemGroupsColl.Where(s => s.group_name == Vm.ItemsColl.Where(si => si.Id == Convert.ToInt64(cmbItems.SelectedValue)).FirstOrDefault().gpname).FirstOrDefault().stock_type;
            if (stockType == (int)Utility.StockType.Batch) { chkBatchwise.IsChecked = true; }
            else { chkBatchwise.IsChecked = false; }
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            CheckBox chkBox = (sender as CheckBox);
            // CommandParameter identifies which box was ticked. Ticking all items also clears
            // batchwise and the group selection.
            if (chkBox.CommandParameter.ToString() == "AllItem")
            {
                chkAllGroup.IsChecked = false;
                chkSelectedItem.IsChecked = false;
                chkBatchwise.IsChecked = false;
                cmbGroups.SelectedIndex = -1;
            }
            if (chkBox.CommandParameter.ToString() == "SelectedItem")
            {
                chkAllGroup.IsChecked = false;
                chkAllItems.IsChecked = false;
            }
            if (chkBox.CommandParameter.ToString() == "AllGroup")
            {
                chkSelectedItem.IsChecked = false;
                chkAllItems.IsChecked = false;
            }
        }

        private void cmbGroups_SelectedItemChanged(object sender, C1.WPF.PropertyChangedEventArgs<object> e)
        {
            if (this.cmbGroups.SelectedValue != null)
            {
                // As for a single item, the group's stock_type decides whether batchwise is
                // ticked.
                var stockType = Vm.ItemGroupsColl.Where(s => s.group_name == this.cmbGroups.SelectedValue.ToString()).FirstOrDefault().stock_type;
                if (stockType == (int)Utility.StockType.Batch) { chkBatchwise.IsChecked = true; }
                else { chkBatchwise.IsChecked = false; }
            }
        }

        #endregion

        #region Menu Events

        private void menuExportToExcel_Click(object sender, RoutedEventArgs e)
        {
            // Exports the grid as it is shown, after filtering and grouping, under the title
            // "Stock Summary".
            UiServices.ExportDataGridToExcel(grdStockBook, "Stock Summary");
        }

        #endregion

        #region Printing

        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            UiServices.SetBusyState();

            PrintPreview objPrintPreview = new PrintPreview();
            objPrintPreview.WinHost.Visibility = Visibility.Visible;

            ReportParameter lan = new ReportParameter("pReportCulture", System.Threading.Thread.CurrentThread.CurrentCulture.IetfLanguageTag);
            Stream reportStream;
            // A report file in the Reports folder beside the executable takes precedence over the
            // embedded resource, so the layout can be replaced without rebuilding.
            if (File.Exists(System.Windows.Forms.Application.StartupPath + @"\Reports\rptStockBookSummary.rdlc"))
            {
                reportStream = File.OpenRead(System.Windows.Forms.Application.StartupPath + @"\Reports\rptStockBookSummary.rdlc");
            }
            else
            {
                Assembly thisExe = System.Reflection.Assembly.GetExecutingAssembly();
                reportStream = thisExe.GetManifestResourceStream("InventoryPlus.Reports.rptStockBookSummary.rdlc");
            }

            // The stream returned by TranslateReport replaces the original, and that is what
            // LoadReportDefinition reads.
            reportStream = RdlcReportHelper.TranslateReport(reportStream);
            objPrintPreview.reportViewer.LocalReport.LoadReportDefinition(reportStream);
            // pReportCulture carries the thread culture's IETF tag, such as "en-US", to the
            // report.
            objPrintPreview.reportViewer.LocalReport.SetParameters(new[] { lan });

            // The names dsCompany and dsStock_List must match the dataset names inside the RDLC,
            // or the report cannot bind its data.
            objPrintPreview.reportViewer.LocalReport.DataSources.Add(new ReportDataSource("dsCompany", new List<Business.Entities.Entities.company>() { Utility.Instance.CompanySettings }));
            objPrintPreview.reportViewer.LocalReport.DataSources.Add(new ReportDataSource("dsStock_List", Vm.StockSummaryColl));

            objPrintPreview.reportViewer.RefreshReport();
            objPrintPreview.reportViewer.Refresh();
            // The preview is shown modally, so the page waits until the user closes it.
            objPrintPreview.ShowDialog();
        }

        #endregion
    }
}
