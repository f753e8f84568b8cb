/*
 * Dialog for picking a stock batch. The caller fills stockItems before showing it. On load the
 * rows are shown in grdBatchDetails, or, after the caller calls DisplaySalesBatchList, in
 * grdPickBatchFromSalesLedger beside a panel for entering a new batch. The choice comes back in
 * SelectedItem with DialogResult true: either a listed row taken from a link button's Tag, or a
 * new Stock_List holding only a typed batch number and date. Escape closes with DialogResult
 * false. The DataContext must be a SalesViewModel, which is read for the barcode setting.
 */
#region Using Directives

using C1.WPF.DataGrid;

using InventoryPlus.DataSet;
using InventoryPlus.Library;
using InventoryPlus.ViewModel;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;

#endregion

namespace InventoryPlus.Views.Sales
{
    /// <summary>
    /// Interaction logic for BatchStock.xaml
    /// </summary>
    public partial class BatchStock : Window
    {
        #region Public Declare

        /// <summary>
        /// Must be assigned by the caller before the window loads, because Loaded binds it to the
        /// grid.
        /// </summary>
        public List<Stock_List> stockItems;
        /// <summary>
        /// Stays null until a choice is made, and the caller reads it after ShowDialog returns
        /// true.
        /// </summary>
        public Stock_List SelectedItem;

        #endregion

        #region Constructor

        public BatchStock()
        {
            this.InitializeComponent();
            this.Loaded += new RoutedEventHandler(BatchStock_Loaded);
        }

        #endregion

        #region Events

        private void BatchStock_Loaded(object sender, RoutedEventArgs e)
        {
            this.Language = XmlLanguage.GetLanguage(System.Threading.Thread.CurrentThread.CurrentCulture.IetfLanguageTag);
            grdBatchDetails.ItemsSource = stockItems;
            // When barcodes are enabled, the second column's header is relabelled as barcode.
            if (Vm.DefaultSettings.barcode_enabled == true) { grdBatchDetails.Columns[1].Header = LocalResources.LabelResources.Barcode; }
            // The Escape handler is attached only once the window has loaded.
            this.KeyDown += new KeyEventHandler(BatchStock_KeyDown);
        }

        /// <summary>
        /// Need to Call this function manually, If you want to select Batch from Sales Ledger
        /// </summary>
        public void DisplaySalesBatchList()
        {
            // Swaps which grid is visible. stockItems must already be set, because the
            // sales-ledger grid is bound here rather than in Loaded.
            grdPickBatchFromSalesLedger.Visibility = Visibility.Visible;
            grdBatchDetails.Visibility = Visibility.Hidden;
            grdPickBatchFromSalesLedger.ItemsSource = stockItems;
            pnlBatchDetails.Visibility = Visibility.Visible;
        }

        void BatchStock_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                this.DialogResult = false;
                this.Close();
            }
        }

        #endregion

        #region Context

        public SalesViewModel Vm
        {
            get { return (SalesViewModel)this.DataContext; }
        }

        #endregion

        #region GridBind

        private void C1HyperlinkButton_Click(object sender, RoutedEventArgs e)
        {
            // The row travels in the button's Tag. The as cast gives null if the Tag is not a
            // Stock_List, and the dialog still closes with DialogResult true.
            SelectedItem = ((Button)sender).Tag as Stock_List;
            this.DialogResult = true;
            this.Close();
        }

        private void linkSelectFromSalesLedger_Click(object sender, RoutedEventArgs e)
        {
            SelectedItem = ((Button)sender).Tag as Stock_List;
            this.DialogResult = true;
            this.Close();
        }

        #endregion

        #region controlEvents

        private void btnAddBatch_Click(object sender, RoutedEventArgs e)
        {
            // Only an empty batch number is rejected; the length is checked without trimming, so a
            // number of spaces passes.
            if (txtBatchNo.Text.Length == 0)
            {
                MessageBox.Show(LocalResources.MessageResources.Enter_Valid_batch_number, LocalResources.MessageResources.Message, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            // The new entry carries only the batch number and date, and every other Stock_List
            // field keeps its default.
            SelectedItem = new Stock_List()
            {
                batch_no = txtBatchNo.Text,
                batch_dt = txtBatchDate.DateTime
            };
            this.DialogResult = true;
            this.Close();
        }

        #endregion
    }
}
