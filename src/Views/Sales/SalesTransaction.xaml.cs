/*
 * Invoice search window. It builds a filter expression from the checked criteria, passes it with a
 * row limit to Vm.SearchInvoice, and shows the returned sales headers in grdSales. Clicking a
 * result's hyperlink loads that sale into the view model through Vm.FindSale and closes the
 * window. A first search runs on load using whichever criteria boxes start checked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Business.Entities.Entities;
using C1.WPF.DataGrid;
using CommonServiceLocator;
using GalaSoft.MvvmLight.Threading;
using GalaSoft.MvvmLight.Messaging;
using Business.Entities.SearchCriteria;
using InventoryPlus.ViewModel;
using InventoryPlus.Library;

namespace InventoryPlus.Views.Sales
{
    /// <summary>
    /// Interaction logic for SalesTransaction.xaml
    /// </summary>
    public partial class SalesTransaction : Window
    {
        /// <summary>
        /// Holds the current result list, which the hyperlink handler searches; each search
        /// replaces it with a new list.
        /// </summary>
        public List<Business.Entities.Entities.Sales_header> SalesDetail;
        public SalesTransaction()
        {
            InitializeComponent();

            // Insert code required on object creation below this point.
            this.Loaded += new RoutedEventHandler(SalesTransaction_Loaded);
        }

        public SalesViewModel Vm
        {
            get
            {
                return this.DataContext as SalesViewModel;
            }
        }

        void SalesTransaction_Loaded(object sender, RoutedEventArgs e)
        {
            //set globalisation begin
            this.Language = System.Windows.Markup.XmlLanguage.GetLanguage(System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag);
            //set globalisation end

            txtFromDate.MinDate = Utility.Instance.FyearStart;
            // The from date is bounded on both sides by the financial year.
            txtFromDate.MaxDate = Utility.Instance.FyearEnd;
            // The to date is given only an upper bound.
            txtToDate.MaxDate = Utility.Instance.FyearEnd;

            this.KeyDown += new KeyEventHandler(SalesTransaction_KeyDown);

            SalesDetail = new List<Sales_header>();
            // The grid gets an empty source before the first search, so it is never left unbound.
            grdSales.ItemsSource = SalesDetail;
            // If no criteria box starts checked, this shows the select-criteria message instead of
            // searching.
            SearchInvoice();
        }

        void SalesTransaction_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                this.Close();
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            SearchInvoice();
        }

        private void SearchInvoice()
        {
            string SearchText = "";

            if (chkByDate.IsChecked ?? false)
            {
                // Both ends are inclusive, and dates are formatted as yyyy-MM-dd inside date() so
                // the time part of bill_dt is ignored.
                SearchText = string.Format(" date(bill_dt)>=date('{0}') and date(bill_dt)<=date('{1}') ", txtFromDate.DateTime.Value.ToString("yyyy-MM-dd"), txtToDate.DateTime.Value.ToString("yyyy-MM-dd"));
            }
            // A ticked customer box with no customer selected adds nothing to the filter.
            if ((chkByCustomer.IsChecked ?? false) && cmbCustomer.SelectedValue != null)
            {
                // " and " is added only when an earlier clause exists, so the text never starts
                // with a connector.
                if (SearchText.Length > 0)
                {
                    SearchText += " and ";
                }
                SearchText += string.Format(" Head_Id={0} ", cmbCustomer.SelectedValue);
            }
            if (chkByNo.IsChecked ?? false)
            {
                if (SearchText.Length > 0)
                {
                    SearchText += " and ";
                }
                SearchText += string.Format(" bill_no= {0} ", txtBillNO.Value.ToString());
            }
            // Empty when nothing is checked, or when only the customer box is checked and no
            // customer is selected.
            if (SearchText.Length == 0)
            {
                MessageBox.Show(LocalResources.MessageResources.Select_criteria_to_filter, LocalResources.MessageResources.Message, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            UiServices.SetBusyState();

            // The row limit defaults to 50; any positive value in txtTotalRecords replaces it, so
            // 0 keeps 50.
            var total = "50";
            if (txtTotalRecords.Value > 0)
            {
                total = txtTotalRecords.Value.ToString();
            }

            // The returned list replaces SalesDetail and is rebound, so the grid and the hyperlink
            // lookup stay in step.
            SalesDetail = Vm.SearchInvoice(SearchText, total, false);
            grdSales.ItemsSource = SalesDetail;
        }

        private void C1HyperlinkButton_Click(object sender, RoutedEventArgs e)
        {
            C1.WPF.C1HyperlinkButton btn = sender as C1.WPF.C1HyperlinkButton;
            // Tag carries the bill number, and the lookup below takes the first header whose
            // bill_no matches it.
            long selectedId = Convert.ToInt64(btn.Tag.ToString());
            UiServices.SetBusyState();
            var sale = SalesDetail.Where(s => s.bill_no== selectedId).FirstOrDefault();
            // Number, date and type are passed together to identify the sale, then the window
            // closes and returns to the caller.
            Vm.FindSale(sale.bill_no, sale.bill_dt, sale.type);
            this.Close();
        }
    }
}
