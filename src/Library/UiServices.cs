/*
 * Small UI services shared by the windows: the culture of the program, a wait cursor while the
 * dispatcher is busy, and the export of a grid to an Excel workbook.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using ClosedXML.Excel;

namespace InventoryPlus
{
    public static class UiServices
    {
        private static bool IsBusy;

        /// <summary>
        /// Applies the culture to the current thread, to new threads and to the resource classes;
        /// an empty or unknown name leaves the culture as it is.
        /// </summary>
        public static void SetCulture(string cultureName)
        {
            if (string.IsNullOrEmpty(cultureName))
                return;
            CultureInfo culture;
            try
            {
                culture = new CultureInfo(cultureName);
            }
            catch (CultureNotFoundException)
            {
                return;
            }
            Thread.CurrentThread.CurrentCulture = culture;
            Thread.CurrentThread.CurrentUICulture = culture;
            CultureInfo.DefaultThreadCurrentCulture = culture;
            CultureInfo.DefaultThreadCurrentUICulture = culture;
            LocalResources.MessageResources.Culture = culture;
            LocalResources.LabelResources.Culture = culture;
            LocalResources.TitleResources.Culture = culture;
            LocalResources.TooltipResources.Culture = culture;
        }

        /// <summary>
        /// Shows the wait cursor until the dispatcher has finished the work queued after this call.
        /// </summary>
        public static void SetBusyState()
        {
            if (IsBusy)
                return;
            IsBusy = true;
            ShowWaitCursor();
        }

        // Apart from SetBusyState, so that code which finds the cursor already shown runs without WPF (the tests).
        private static void ShowWaitCursor()
        {
            Mouse.OverrideCursor = Cursors.Wait;
            new DispatcherTimer(TimeSpan.FromSeconds(0), DispatcherPriority.ApplicationIdle, (sender, e) =>
            {
                IsBusy = false;
                Mouse.OverrideCursor = null;
                ((DispatcherTimer)sender).Stop();
            }, Dispatcher.CurrentDispatcher);
        }

        /// <summary>
        /// Writes the grid's shown columns (headers in the first row) and its rows to an Excel workbook
        /// at a path the user picks; the title names the sheet and the proposed file.
        /// </summary>
        public static void ExportDataGridToExcel(C1.WPF.DataGrid.C1DataGrid grid, string title)
        {
            string name = Regex.Replace(title, @"[\\/:*?""<>|\[\]]", "-");
            var dlg = new Microsoft.Win32.SaveFileDialog { FileName = name, DefaultExt = ".xlsx", Filter = "Excel Workbook (*.xlsx)|*.xlsx" };
            if (dlg.ShowDialog() != true)
                return;
            var columns = grid.Columns.Where(c => c.Visibility == Visibility.Visible && c.Binding is Binding).ToList();
            using (var workbook = new XLWorkbook())
            {
                var sheet = workbook.Worksheets.Add(name.Length > 31 ? name.Substring(0, 31) : name);
                for (int c = 0; c < columns.Count; c++)
                    sheet.Cell(1, c + 1).Value = Convert.ToString(columns[c].Header);
                int row = 2;
                foreach (object item in grid.ItemsSource ?? new object[0])
                {
                    for (int c = 0; c < columns.Count; c++)
                    {
                        var property = TypeDescriptor.GetProperties(item)[((Binding)columns[c].Binding).Path.Path];
                        sheet.Cell(row, c + 1).Value = XLCellValue.FromObject(property == null ? null : property.GetValue(item));
                    }
                    row++;
                }
                workbook.SaveAs(dlg.FileName);
            }
        }
    }
}
