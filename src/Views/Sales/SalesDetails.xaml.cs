/*
 * Sales or sales-return entry window that works on the SalesViewModel in its DataContext. On load
 * it applies the current culture, limits the bill date picker to the financial year held by
 * Utility.Instance, hooks Escape to close, and ticks the radio button that matches the view
 * model's current SalesType. Radio clicks switch SalesType and then call Vm.Refresh, but first ask
 * for confirmation when invoice lines would be lost. Bill date edits are written into the shared
 * Utility.Instance.LoginDate.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using InventoryPlus.ViewModel;
using InventoryPlus.Library;

namespace InventoryPlus.Views.Sales
{
    /// <summary>
    /// Interaction logic for SalesDetails.xaml
    /// </summary>
    public partial class SalesDetails : Window
    {
        public SalesDetails()
        {
            InitializeComponent();

            // Insert code required on object creation below this point.
            this.Loaded += new RoutedEventHandler(SalesDetails_Loaded);
        }

        /// <summary>
        /// Runs when the window is shown, so Vm here reads whatever DataContext was assigned before
        /// display.
        /// </summary>
        void SalesDetails_Loaded(object sender, RoutedEventArgs e)
        {
            //set globalisation begin
            this.Language = System.Windows.Markup.XmlLanguage.GetLanguage(System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag);
            //set globalisation end

            txtBillDate.MinDate = Utility.Instance.FyearStart;
            // The picker accepts only dates inside the financial year from FyearStart to FyearEnd.
            txtBillDate.MaxDate = Utility.Instance.FyearEnd;

            this.KeyDown += new KeyEventHandler(SalesDetails_KeyDown);

            // These are two independent checks, so if SalesType matches neither value, no radio
            // button starts checked.
            if (Vm.SalesType == Utility.Instance.SaleType)
            {
                rbtnSales.IsChecked = true;
            }
            if (Vm.SalesType == Utility.Instance.SaleReturnType)
            {
                rbtnSalesReturn.IsChecked = true;
            }
        }

        void SalesDetails_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                this.Close();
            }
        }

        /// <summary>
        /// Yields null when DataContext is not a SalesViewModel, and every handler below
        /// dereferences it directly.
        /// </summary>
        public SalesViewModel Vm
        {
            get
            {
                return this.DataContext as SalesViewModel;
            }
        }

        private void rbtn_Click(object sender, RoutedEventArgs e)
        {

            RadioButton rbtn = sender as RadioButton;
            // CommandParameter is compared as text, so it must be exactly "Sales" or
            // "Sales_Return". The prompt appears only when switching away from the other type with
            // at least one invoice line; for example, in return mode with 2 lines, clicking Sales
            // and answering No returns before SalesType or Refresh is touched.
            if (rbtn.CommandParameter.ToString() == "Sales")
            {
                if (Vm.SalesType == Utility.Instance.SaleReturnType && Vm.SalesInvoice.Count > 0 && MessageBox.Show(LocalResources.MessageResources.Refresh_Screen, LocalResources.MessageResources.Message, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                {
                    return;
                }
                Vm.SalesType = Utility.Instance.SaleType;
            }
            if (rbtn.CommandParameter.ToString() == "Sales_Return")
            {
                if (Vm.SalesType == Utility.Instance.SaleType && Vm.SalesInvoice.Count > 0 && MessageBox.Show(LocalResources.MessageResources.Refresh_Screen, LocalResources.MessageResources.Message, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                {
                    return;
                }
                Vm.SalesType = Utility.Instance.SaleReturnType;
            }

            // Also reached when the same type is clicked again, which gives no prompt because
            // SalesType already matches, so the screen is refreshed anyway.
            Vm.Refresh();
        }

        private void C1NumericBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // Totals are recomputed whenever a numeric box loses focus, not on each keystroke.
            Vm.CalcualteTotalAmount();
        }

        private void txtBillDate_DateTimeChanged(object sender, C1.WPF.DateTimeEditors.NullablePropertyChangedEventArgs<DateTime> e)
        {
            // A cleared date leaves LoginDate unchanged, and .Date drops any time part before it
            // is stored.
            if (txtBillDate.DateTime.HasValue)
                Utility.Instance.LoginDate = txtBillDate.DateTime.Value.Date;
        }
    }
}
