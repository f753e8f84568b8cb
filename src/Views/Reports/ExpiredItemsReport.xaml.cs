/*
 * Lists stock items whose expiry date falls in a chosen date range, shows them in a grid, and can
 * export them to Excel or print them through an RDLC report. The Loaded handler sets default
 * dates, bounded by the financial year held in Utility.Instance. ExtractReport turns the date
 * pickers and the three filter checkboxes into a where fragment and hands it to the view model's
 * GetExpiredItemStock. GridStockBookGridBind then shows Vm.ExpiredItemColl. Printing reads that
 * same collection, so it reflects the last extract. CheckBox_Checked keeps at most one of the
 * three filter boxes checked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using InventoryPlus.ViewModel;
using Common;
using Common.Utilities;
using Business.Entities.Entities;
using InventoryPlus;
using C1.WPF.DataGrid;
using InventoryPlus.Library;
using System.IO;
using System.Reflection;

namespace InventoryPlus.Views.Reports
{
    /// <summary>
    /// Interaction logic for ExpiredItemsReport.xaml
    /// </summary>
    public partial class ExpiredItemsReport : Page
    {
        public ExpiredItemsReport()
        {
            InitializeComponent();
            this.Loaded += new System.Windows.RoutedEventHandler(ExpiredItemsReport_Loaded);
        }

        private void ExpiredItemsReport_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // Sets the page language from the current culture so that WPF formats bound dates and
            // numbers in the user's culture instead of its default en-US.
            this.Language = System.Windows.Markup.XmlLanguage.GetLanguage(System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag);
            this.cmbItems.SelectedIndex = 0;
            // The range defaults to the start of the login month through the login date; a login
            // on the 17th gives the 1st to the 17th.
            this.txtFromDate.DateTime = new DateTime(Utility.Instance.LoginDate.Year, Utility.Instance.LoginDate.Month, 1);
            this.txtToDate.DateTime = Utility.Instance.LoginDate;
            // The from date cannot precede the financial-year start, and both dates are capped at
            // its end; the to date has no minimum set here.
            this.txtFromDate.MinDate = Utility.Instance.FyearStart;
            this.txtFromDate.MaxDate = Utility.Instance.FyearEnd;
            this.txtToDate.MaxDate = Utility.Instance.FyearEnd;
            chkAllItem.IsChecked = true;
        }

        /// <summary>
        /// Casts DataContext on every access, so it throws if the context is another type and
        /// returns null if none is set.
        /// </summary>
        public StockbookViewModel Vm
        {
            get
            {
                return (InventoryPlus.ViewModel.StockbookViewModel)this.DataContext;
            }
        }

        /// <summary>
        /// If selected-item mode or group mode has nothing chosen, returns before querying, leaving
        /// the grid as it was.
        /// </summary>
        private void ExtractReport()
        {
            string strWhere = "";
            UiServices.SetBusyState();

            // The date() wrappers compare whole days, and BETWEEN includes both ends, so items
            // expiring on the to date are listed.
            strWhere += " date(expire_dt) between date('" + txtFromDate.DateTime.Value.ConvertToDbStringDateOnly() + "') and date('" + txtToDate.DateTime.Value.ConvertToDbStringDateOnly() + "') ";
            if (this.chkSelectedItem.IsChecked == true)
            {
                if (this.cmbItems.SelectedValue == null)
                {
                    return;
                }
                strWhere += " and  Item_Id = " + this.cmbItems.SelectedValue.ToString();
            }
            if (chkAllGroup.IsChecked.Value)
            {
                if (this.cmbGroups.SelectedValue == null)
                {
                    return;
                }

                // Group mode filters by item ids rather than by group: for example, items with ids
                // 4, 9 and 12 whose gpname matches the chosen group give " and Item_Id in
                // (4,9,12)".
                var itemIds = Vm.ItemsColl.Where(s => s.gpname == this.cmbGroups.SelectedValue.ToString()).Select(s => s.Id.ToString()).ToList();
                strWhere += " and Item_Id in  (" + string.Join(",", itemIds) + ")";
            }
            // The query fills Vm.ExpiredItemColl, which the next call binds to the grid.
            Vm.GetExpiredItemStock(strWhere);
            GridStockBookGridBind();
        }

        private void GridStockBookGridBind()
        {
            this.grdStockBook.ItemsSource = Vm.ExpiredItemColl;
            // Print and export are enabled only when the extract returned rows.
            if (Vm.ExpiredItemColl.Count() > 0)
            {
                this.menuExportToExcel.IsEnabled = true;
                this.btnPrint.IsEnabled = true;
            }
            else
            {
                this.btnPrint.IsEnabled = false;
                this.menuExportToExcel.IsEnabled = false;
            }
        }

        private void btnExtract_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            ExtractReport();
        }

        /// <summary>
        /// Finds the checked box by its CommandParameter and clears the other two. Unchecking a box
        /// does not reach this code, so all three can end up clear, which leaves a date-only
        /// filter.
        /// </summary>
        private void CheckBox_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            CheckBox cheked = sender as CheckBox;
            if (cheked.CommandParameter.ToString() == "AllItem")
            {
                this.chkAllGroup.IsChecked = false;
                this.chkSelectedItem.IsChecked = false;
            }
            if (cheked.CommandParameter.ToString() == "SelectedItem")
            {
                this.chkAllGroup.IsChecked = false;
                this.chkAllItem.IsChecked = false;
            }
            if (cheked.CommandParameter.ToString() == "AllGroup")
            {
                this.chkAllItem.IsChecked = false;
                this.chkSelectedItem.IsChecked = false;
            }
        }

        private void menuExportToExcel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            UiServices.ExportDataGridToExcel(grdStockBook, "Expired Items details");
        }

        private void btnPrint_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            UiServices.SetBusyState();
            PrintPreview preview = new PrintPreview();
            preview.WinHost.Visibility = System.Windows.Visibility.Visible;

            Microsoft.Reporting.WinForms.ReportParameter reportCulture = new Microsoft.Reporting.WinForms.ReportParameter("pReportCulture",
                                                                                    System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag);

            Stream reportStream;
            // A report file in the Reports folder beside the executable takes precedence over the
            // layout embedded in the assembly.
            if (File.Exists(System.Windows.Forms.Application.StartupPath + @"\Reports\rptItemExpireDateReport.rdlc"))
            {
                reportStream = File.OpenRead(System.Windows.Forms.Application.StartupPath + @"\Reports\rptItemExpireDateReport.rdlc");
            }
            else
            {
                Assembly asm = Assembly.GetExecutingAssembly();
                reportStream = asm.GetManifestResourceStream("InventoryPlus.Reports.rptItemExpireDateReport.rdlc");
            }

            reportStream = RdlcReportHelper.TranslateReport(reportStream);
            preview.reportViewer.LocalReport.LoadReportDefinition(reportStream);
            preview.reportViewer.LocalReport.SetParameters(new Microsoft.Reporting.WinForms.ReportParameter[] { reportCulture });


            // These data source names have to match the dataset names inside the RDLC. The company
            // set holds a single row.
            preview.reportViewer.LocalReport.DataSources.Add(new Microsoft.Reporting.WinForms.ReportDataSource("dsCompany", new List<company>() { Utility.Instance.CompanySettings }));

            preview.reportViewer.LocalReport.DataSources.Add(new Microsoft.Reporting.WinForms.ReportDataSource("dsItemStockReports", Vm.ExpiredItemColl));

            preview.reportViewer.RefreshReport();
            preview.reportViewer.Refresh();
            // The preview is modal and blocks this page until it is closed.
            preview.ShowDialog();
        }


    }
}
