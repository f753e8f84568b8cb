/*
 * WPF page that builds a stock book for a date range in one of three modes: all items, the items
 * of one group, or one selected item. The Extract button runs extractstock, which picks a mode
 * from the three check boxes. The chosen Extract method empties Vm.Items_StockReportsColl, has the
 * view model fill it, then calls GridStockBookGridBind to group the grid, add column totals and
 * enable or disable export and print. Printing and the detailed subreport read that same shared
 * collection, so they reflect the most recent extract. Double-clicking a row or pressing Enter on
 * it opens the monthly report for that item.
 */
namespace InventoryPlus.Views.Reports
{
    using Business.Entities.Entities;
    using C1.WPF;
    using C1.WPF.DataGrid.Summaries;
    using Common.Utilities;
    using InventoryPlus.DataModel;
    using InventoryPlus.DataSet;
    using InventoryPlus.Library;
    using InventoryPlus.ViewModel;
    using Microsoft.Reporting.WinForms;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Markup;

    /// <summary>
    /// Interaction logic for StockbookReport.xaml
    /// </summary>
    public partial class StockbookReport : Page
    {
        public StockbookReport()
        {
            InitializeComponent();
            // Setup is deferred to Loaded so that the named controls and the login session values
            // are read when the page is actually shown.
            this.Loaded += new RoutedEventHandler(StockbookReport_Loaded);
        }

        private void StockbookReport_Loaded(object sender, RoutedEventArgs e)
        {
            // WPF formats bound dates and numbers as en-US unless Language is set, so this makes
            // the grid and pickers follow the current culture.
            this.Language = XmlLanguage.GetLanguage(System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag);
            
            // The default range runs from the first day of the login month to the login date; a
            // login date on the 17th gives the 1st through the 17th of that month.
            txtFromDate.DateTime = new DateTime(Library.Utility.Instance.LoginDate.Year, Library.Utility.Instance.LoginDate.Month, 1);
            txtToDate.DateTime = Library.Utility.Instance.LoginDate;
            // A new view model is created each time Loaded fires, which discards any earlier
            // extract results held by the old one.
            this.Vm = new StockbookViewModel();
            this.DataContext = this.Vm;
            this.cmbItems.SelectedIndex = 0;
            this.cmbGroups.SelectedIndex = 0;
            this.chkAllItem.IsChecked = true;
            
            // Only the From date has a lower bound; both pickers are capped at the financial year
            // end.
            this.txtFromDate.MinDate = Library.Utility.Instance.FyearStart;
            this.txtFromDate.MaxDate = Library.Utility.Instance.FyearEnd;
            this.txtToDate.MaxDate = Library.Utility.Instance.FyearEnd;
        }
        /// <summary>
        /// Holds the shared result list Items_StockReportsColl, which the extract methods, the
        /// grid, printing and the subreport handler all read.
        /// </summary>
        public StockbookViewModel Vm { get; set; }

        /// <summary>
        /// Binds the grid to the current results and sets its grouping to match the mode. The check
        /// boxes are normally exclusive, so only one block applies; if more than one were checked,
        /// the later block would override the earlier one.
        /// </summary>
        private void GridStockBookGridBind()
        {
            grdStockBook.ItemsSource = this.Vm.Items_StockReportsColl;
            if (chkAllItem.IsChecked.Value)
            {
                grdStockBook.GroupBy(grdStockBook.Columns["Group"], C1.WPF.DataGrid.DataGridSortDirection.Ascending);
                grdStockBook.SortBy(grdStockBook.Columns["Item"], C1.WPF.DataGrid.DataGridSortDirection.Ascending);
                // Columns are addressed by index here, so this depends on the column order in the
                // XAML; the column at index 2 is hidden when rows are grouped by Group and shown
                // only in single-item mode.
                grdStockBook.Columns[2].Visibility = Visibility.Collapsed;
            }

            if (chkAllGroup.IsChecked.Value)
            {
                grdStockBook.GroupBy(grdStockBook.Columns["Group"], C1.WPF.DataGrid.DataGridSortDirection.Ascending);
                grdStockBook.SortBy(grdStockBook.Columns["Item"], C1.WPF.DataGrid.DataGridSortDirection.Ascending);
                grdStockBook.Columns[2].Visibility = Visibility.Collapsed;
            }
            if (chkSelectedItem.IsChecked.Value)
            {
                // For a single item the rows are grouped by Item and ordered by fromDate, so they
                // read as a timeline.
                grdStockBook.GroupBy(grdStockBook.Columns["Item"]);
                grdStockBook.SortBy(grdStockBook.Columns["fromDate"],C1.WPF.DataGrid.DataGridSortDirection.Ascending);
                grdStockBook.Columns[0].Visibility = Visibility.Visible;
                grdStockBook.Columns[2].Visibility = Visibility.Visible;
            }
            // Each total column gets its own aggregates collection holding one sum, formatted with
            // a leading space; these blocks cover the four quantity columns.
            C1.WPF.DataGrid.DataGridColumn gridColumn = this.grdStockBook.Columns["qty_Purchase"];
            C1.WPF.DataGrid.Summaries.DataGridAggregatesCollection dataGridAggregatesCollection = new C1.WPF.DataGrid.Summaries.DataGridAggregatesCollection();
            C1.WPF.DataGrid.Summaries.DataGridAggregateSum dataGridAggregateSum = new C1.WPF.DataGrid.Summaries.DataGridAggregateSum()
            {
                ResultFormat = " {0}"
            };
            dataGridAggregatesCollection.Add(dataGridAggregateSum);
            C1.WPF.DataGrid.Summaries.DataGridAggregate.SetAggregateFunctions(gridColumn, dataGridAggregatesCollection);
            C1.WPF.DataGrid.DataGridColumn gridColumn1 = this.grdStockBook.Columns["qty_PurchaseReturn"];
            C1.WPF.DataGrid.Summaries.DataGridAggregatesCollection dataGridAggregatesCollection2 = new C1.WPF.DataGrid.Summaries.DataGridAggregatesCollection();
            C1.WPF.DataGrid.Summaries.DataGridAggregateSum dataGridAggregateSum1 = new C1.WPF.DataGrid.Summaries.DataGridAggregateSum()
            {
                ResultFormat = " {0}"
            };
            dataGridAggregatesCollection2.Add(dataGridAggregateSum1);
            C1.WPF.DataGrid.Summaries.DataGridAggregate.SetAggregateFunctions(gridColumn1, dataGridAggregatesCollection2);
            C1.WPF.DataGrid.DataGridColumn gridColumn2 = this.grdStockBook.Columns["qty_Sales"];
            C1.WPF.DataGrid.Summaries.DataGridAggregatesCollection dataGridAggregatesCollection4 = new C1.WPF.DataGrid.Summaries.DataGridAggregatesCollection();
            C1.WPF.DataGrid.Summaries.DataGridAggregateSum dataGridAggregateSum2 = new C1.WPF.DataGrid.Summaries.DataGridAggregateSum()
            {
                ResultFormat = " {0}"
            };
            dataGridAggregatesCollection4.Add(dataGridAggregateSum2);
            C1.WPF.DataGrid.Summaries.DataGridAggregate.SetAggregateFunctions(gridColumn2, dataGridAggregatesCollection4);
            C1.WPF.DataGrid.DataGridColumn gridColumn3 = this.grdStockBook.Columns["qty_SalesReturn"];
            C1.WPF.DataGrid.Summaries.DataGridAggregatesCollection dataGridAggregatesCollection6 = new C1.WPF.DataGrid.Summaries.DataGridAggregatesCollection();
            C1.WPF.DataGrid.Summaries.DataGridAggregateSum dataGridAggregateSum3 = new C1.WPF.DataGrid.Summaries.DataGridAggregateSum()
            {
                ResultFormat = " {0}"
            };
            dataGridAggregatesCollection6.Add(dataGridAggregateSum3);
            C1.WPF.DataGrid.Summaries.DataGridAggregate.SetAggregateFunctions(gridColumn3, dataGridAggregatesCollection6);

            // The same per-column sum setup is repeated for the four amount columns.
            C1.WPF.DataGrid.DataGridColumn summationColName = this.grdStockBook.Columns["amount_Purchase"];
            //Define the summation type of the column.
            C1.WPF.DataGrid.Summaries.DataGridAggregatesCollection aggregatecollection1 = new C1.WPF.DataGrid.Summaries.DataGridAggregatesCollection();
            C1.WPF.DataGrid.Summaries.DataGridAggregateSum DataGridAggregateSum1 = new C1.WPF.DataGrid.Summaries.DataGridAggregateSum()
            {
                ResultFormat = " {0}"
            };
            aggregatecollection1.Add(DataGridAggregateSum1);
            C1.WPF.DataGrid.Summaries.DataGridAggregate.SetAggregateFunctions(summationColName, aggregatecollection1);

            C1.WPF.DataGrid.DataGridColumn summationColName1 = this.grdStockBook.Columns["amount_PurchaseReturn"];
            //Define the summation type of the column.
            C1.WPF.DataGrid.Summaries.DataGridAggregatesCollection aggregatecollection2 = new C1.WPF.DataGrid.Summaries.DataGridAggregatesCollection();
            C1.WPF.DataGrid.Summaries.DataGridAggregateSum DataGridAggregateSum2 = new C1.WPF.DataGrid.Summaries.DataGridAggregateSum()
            {
                ResultFormat = " {0}"
            };
            aggregatecollection2.Add(DataGridAggregateSum2);
            C1.WPF.DataGrid.Summaries.DataGridAggregate.SetAggregateFunctions(summationColName1, aggregatecollection2);

            C1.WPF.DataGrid.DataGridColumn summationColName2 = this.grdStockBook.Columns["amount_Sales"];
            //Define the summation type of the column.
            C1.WPF.DataGrid.Summaries.DataGridAggregatesCollection aggregatecollection3 = new C1.WPF.DataGrid.Summaries.DataGridAggregatesCollection();
            C1.WPF.DataGrid.Summaries.DataGridAggregateSum DataGridAggregateSum3 = new C1.WPF.DataGrid.Summaries.DataGridAggregateSum()
            {
                ResultFormat = " {0}"
            };
            aggregatecollection3.Add(DataGridAggregateSum3);
            C1.WPF.DataGrid.Summaries.DataGridAggregate.SetAggregateFunctions(summationColName2, aggregatecollection3);

            C1.WPF.DataGrid.DataGridColumn summationColName3 = this.grdStockBook.Columns["amount_SalesReturn"];
            //Define the summation type of the column.
            C1.WPF.DataGrid.Summaries.DataGridAggregatesCollection aggregatecollection4 = new C1.WPF.DataGrid.Summaries.DataGridAggregatesCollection();
            C1.WPF.DataGrid.Summaries.DataGridAggregateSum DataGridAggregateSum4 = new C1.WPF.DataGrid.Summaries.DataGridAggregateSum()
            {
                ResultFormat = " {0}"
            };
            aggregatecollection4.Add(DataGridAggregateSum4);
            C1.WPF.DataGrid.Summaries.DataGridAggregate.SetAggregateFunctions(summationColName3, aggregatecollection4);

            // An empty result disables export and print, and any rows re-enable them, so these
            // buttons follow the latest extract.
            if (Vm.Items_StockReportsColl.Count>0)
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

        /// <summary>
        /// Dispatches to one extract method based on the checked box. If the required combo box has
        /// no selection, it returns without extracting and the grid keeps its previous contents.
        /// </summary>
        private void extractstock()
        {
            if (chkAllItem.IsChecked.Value)
            {
                UiServices.SetBusyState();
                ExtractAllItemsStock();
            }
            if (chkSelectedItem.IsChecked.Value)
            {
                // In item mode the busy state is set before the null check, whereas in group mode
                // it is set only after the check passes.
                UiServices.SetBusyState();
                if (cmbItems.SelectedValue == null)
                    return;
                
                // SelectedValue is converted to long so it can be compared with the item Id in the
                // cached item list.
                var itm = Library.Utility.Instance.ItemsColl.Where(s => s.Id == Convert.ToInt64(cmbItems.SelectedValue)).FirstOrDefault();
                ExtractItemWiseStock(itm);
            }
            if (chkAllGroup.IsChecked.Value)
            {
                if (cmbGroups.SelectedValue == null)
                    return;
                UiServices.SetBusyState();
                ExtractItemByGroupStock(cmbGroups.SelectedValue.ToString());
            }
        }

        /// <summary>
        /// Both date pickers must hold a value, because reading .Value on an empty DateTime? throws
        /// InvalidOperationException.
        /// </summary>
        private void ExtractItemWiseStock(Items Itm)
        {
            DateTime fromDate = txtFromDate.DateTime.Value; DateTime toDate = txtToDate.DateTime.Value;
            // The shared list is replaced before the view model call, so the grid binding that
            // follows holds only this run's rows.
            Vm.Items_StockReportsColl = new List<Items_StockReports>();
            Vm.GetItemWiseStock(Itm, fromDate, toDate);
            this.GridStockBookGridBind();
        }

        private void ExtractItemByGroupStock(string gpName)
        {
            DateTime fromDate = txtFromDate.DateTime.Value; DateTime toDate = txtToDate.DateTime.Value;
            // Group names are compared after trimming both sides, but the comparison is
            // case-sensitive.
            var ItemsByGroup = Library.Utility.Instance.ItemsColl.Where(s => s.gpname.Trim() == gpName.Trim()).ToList();
            Vm.Items_StockReportsColl = new List<Items_StockReports>();
            // Dispatcher.Invoke runs this on the UI thread, and Parallel.ForEach blocks until
            // every batch has finished. As a result the grid is bound only after all results are
            // in. GetAllItemsStock is called concurrently on the same Vm, so it has to tolerate
            // parallel calls.
            Dispatcher.Invoke(new System.Action(() => Parallel.ForEach(ItemsByGroup.Batch(100), currentItem => Vm.GetAllItemsStock(currentItem, fromDate, toDate)))
          );

            this.GridStockBookGridBind();
        }

        /// <summary>
        /// Same batched, blocking extraction as the group mode, but over the whole cached item
        /// list.
        /// </summary>
        private void ExtractAllItemsStock()
        {
            DateTime fromDate = txtFromDate.DateTime.Value; DateTime toDate = txtToDate.DateTime.Value;
            Vm.Items_StockReportsColl = new List<Items_StockReports>();
            Dispatcher.Invoke(new System.Action(() => Parallel.ForEach(Library.Utility.Instance.ItemsColl.Batch(100), currentItem => Vm.GetAllItemsStock(currentItem, fromDate, toDate)))
          );
            
            this.GridStockBookGridBind();
        }

        private void btnExtract_Click(object sender, RoutedEventArgs e)
        {
            extractstock();
        }

        /// <summary>
        /// Makes the three mode check boxes behave like radio buttons, keyed by each box's
        /// CommandParameter string. Checking one clears the other two, but unchecking a box does
        /// not check another, so all three can end up clear and Extract then does nothing.
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            var itm = sender as CheckBox;
            if (itm.CommandParameter.ToString() == "AllItem")
            {
                chkAllGroup.IsChecked = false;
                chkSelectedItem.IsChecked = false;
            }
            else if (itm.CommandParameter.ToString() == "SelectedItem")
            {
                chkAllGroup.IsChecked = false;
                chkAllItem.IsChecked = false;
            }
            else if (itm.CommandParameter.ToString() == "AllGroup")
            {
                chkAllItem.IsChecked = false;
                chkSelectedItem.IsChecked = false;
            }
        }

        private void grdStockBook_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (grdStockBook.SelectedItem != null)
            {
                // Only data rows of type Items_StockReports navigate; any other selected object is
                // ignored.
                if (grdStockBook.SelectedItem is Items_StockReports)
                {
                    NavigationService.Navigate(new StockMonthlyReport((grdStockBook.SelectedItem as Items_StockReports).Id));
                }
            }
        }
        /// <summary>
        /// This is handled in the Preview (tunnelling) phase, so Enter is seen here before the grid
        /// processes it; it opens the same monthly report as a double-click.
        /// </summary>
        private void grdStockBook_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                if (grdStockBook.SelectedItem != null)
                {
                    if (grdStockBook.SelectedItem is Items_StockReports)
                    {
                        NavigationService.Navigate(new StockMonthlyReport((grdStockBook.SelectedItem as Items_StockReports).Id));
                    }
                }
            }
        }

        private void menuExportToExcel_Click(object sender, RoutedEventArgs e)
        {
            // The exported file title combines both dates in short-date form for the current
            // culture.
            UiServices.ExportDataGridToExcel(grdStockBook, "Stock book " + txtFromDate.DateTime.Value.ToShortDateString() + "-" + txtToDate.DateTime.Value.ToShortDateString());
        }

        /// <summary>
        /// Builds an RDLC report from the extracted rows and shows it in a modal preview. The
        /// simple report has one definition. The detailed report adds a batch subreport whose data
        /// is supplied per row by LocalReport_SubreportProcessing.
        /// </summary>
        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            UiServices.SetBusyState();
            List<Items_StockReports> _itemsstockReportsColl = new List<Items_StockReports>();
            // Rows are reordered to follow the order of ItemsGroups, then by item name within each
            // group, matching group names trimmed and upper-cased. Rows whose group matches no
            // entry in ItemsGroups are left out of the printed data, and a group name listed twice
            // would include its rows twice.
            foreach (var itm in Library.Utility.Instance.ItemsGroups.Select(s => s.group_name))
            {
                _itemsstockReportsColl.AddRange(Vm.Items_StockReportsColl.OrderBy(s => s.Item).Where(s => s.Group.Trim().ToUpper() == itm.Trim().ToUpper()));
            }
            var report = new PrintPreview();
            report.WinHost.Visibility = Visibility.Visible;
            // The culture tag is passed to the report so that it can format values the same way as
            // the page.
            ReportParameter p1 = new ReportParameter("pReportCulture", System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag);
            System.IO.Stream rptStreamDetail = null;
            System.IO.Stream rptStreamBatch = null;
            #region Report Load

            if (chkDetailedReport.IsChecked != true)
            {
                // A definition file in the Reports folder under the startup path takes precedence
                // over the copy embedded in the assembly, so a report can be replaced without
                // rebuilding.
                if (File.Exists(System.Windows.Forms.Application.StartupPath + "\\Reports\\rptStockBook.rdlc"))
                    rptStreamDetail = File.OpenRead(System.Windows.Forms.Application.StartupPath + "\\Reports\\rptStockBook.rdlc");
                else
                {
                    Assembly assembly = Assembly.GetExecutingAssembly();
                    rptStreamDetail = assembly.GetManifestResourceStream("InventoryPlus.Reports.rptStockBook.rdlc");
                }
            }
            else
            {
                if(File.Exists(System.Windows.Forms.Application.StartupPath + "\\Reports\\rptStockBookDetailed.rdlc"))
                    rptStreamDetail = File.OpenRead(System.Windows.Forms.Application.StartupPath + "\\Reports\\rptStockBookDetailed.rdlc");
                else
                {
                    Assembly assembly = Assembly.GetExecutingAssembly();
                    rptStreamDetail = assembly.GetManifestResourceStream("InventoryPlus.Reports.rptStockBookDetailed.rdlc");
                }
                if (File.Exists(System.Windows.Forms.Application.StartupPath + "\\Reports\\rptStockBookDetailedBatch.rdlc"))
                    rptStreamBatch = File.OpenRead(System.Windows.Forms.Application.StartupPath + "\\Reports\\rptStockBookDetailedBatch.rdlc");
                else
                {
                    Assembly assembly = Assembly.GetExecutingAssembly();
                    rptStreamBatch = assembly.GetManifestResourceStream("InventoryPlus.Reports.rptStockBookDetailedBatch.rdlc");
                }
                rptStreamBatch = RdlcReportHelper.TranslateReport(rptStreamBatch);
                // The subreport handler is attached only in detailed mode, the only case where a
                // subreport definition is loaded.
                report.reportViewer.LocalReport.SubreportProcessing += new SubreportProcessingEventHandler(LocalReport_SubreportProcessing);

                
            }
            #endregion
            // The main definition goes through the same TranslateReport step as the batch
            // subreport before it is loaded.
            rptStreamDetail = RdlcReportHelper.TranslateReport(rptStreamDetail);
            #region Bind Datasource
            // The definition has to be loaded before parameters and data sources are set. The
            // subreport name passed below must match the name the main definition uses.
            report.reportViewer.LocalReport.LoadReportDefinition(rptStreamDetail);
            if (chkDetailedReport.IsChecked == true)
            {
                report.reportViewer.LocalReport.LoadSubreportDefinition("rptStockBookDetailedBatch", rptStreamBatch);
            }
            report.reportViewer.LocalReport.SetParameters(new ReportParameter[] { p1 });
            // Data source names have to match the dataset names declared in the RDLC definitions.
            report.reportViewer.LocalReport.DataSources.Clear();
            report.reportViewer.LocalReport.DataSources.Add(new ReportDataSource("dsCompany", new List<Business.Entities.Entities.company>() { Library.Utility.Instance.CompanySettings }));
            report.reportViewer.LocalReport.DataSources.Add(new ReportDataSource("dsItemStockReports", _itemsstockReportsColl));
            #endregion
            
            report.reportViewer.RefreshReport();
            report.reportViewer.LocalReport.Refresh();
            // ShowDialog blocks until the preview window closes.
            report.ShowDialog();
        }

        /// <summary>
        /// Called once for each subreport instance. The first report parameter carries the item Id,
        /// and that item's Item_Details become the subreport data. The lookup searches the full Vm
        /// collection, not the reordered print list, so the row must still be present there.
        /// </summary>
        private void LocalReport_SubreportProcessing(object sender, SubreportProcessingEventArgs e)
        {
            int Item_Id = Convert.ToInt32(e.Parameters[0].Values[0]);
            e.DataSources.Clear();
            e.DataSources.Add(new ReportDataSource("dsCompany", new List<Business.Entities.Entities.company>() { Library.Utility.Instance.CompanySettings }));
            // Company data is added again because a subreport gets only the data sources supplied
            // in this handler.
            e.DataSources.Add(new ReportDataSource("Item_Details", Vm.Items_StockReportsColl.Where(s => s.Id == Item_Id).FirstOrDefault().Item_Details));
        }

        /// <summary>
        /// The detailed-report option is shown only when the To date equals the login date exactly,
        /// including any time part. For any other date, or an empty one, the option is hidden and
        /// IncludeDetailedStock is reset.
        /// </summary>
        private void txtToDate_LostFocus(object sender, RoutedEventArgs e)
        {
            var loginDate = Library.Utility.Instance.LoginDate;
            var toDt = txtToDate.DateTime;
            if (toDt != null)
                if (loginDate == toDt)
                {
                    chkDetailedReport.Visibility = Visibility.Visible;
                    return;
                }
            Vm.IncludeDetailedStock = false;
            // Hidden rather than Collapsed keeps the check box's space in the layout, so nearby
            // controls do not shift.
            chkDetailedReport.Visibility = Visibility.Hidden;
        }
    }
}
