/*
 * Customer picker window that works on the SalesViewModel in its DataContext. On load it asks the
 * view model to load its customers with onLoadCustomer(false). After that, either selecting a grid
 * row or clicking a row's hyperlink sets Vm.SelectedCustomer. Escape closes the window.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Business.Entities.Entities;
using InventoryPlus.ViewModel;
using Business.Entities;
using InventoryPlus.Library;

namespace InventoryPlus.Views.Sales
{
    /// <summary>
    /// Interaction logic for SearchCustomer.xaml
    /// </summary>
    public partial class SearchCustomer : Window
    {
        public SearchCustomer()
        {
            InitializeComponent();

            // Insert code required on object creation below this point.
            this.Loaded += new RoutedEventHandler(SearchCustomer_Loaded);
        }

        public SalesViewModel Vm
        {
            get
            {
                return this.DataContext as SalesViewModel;
            }
        }

        void SearchCustomer_Loaded(object sender, RoutedEventArgs e)
        {
            //set globalisation begin
            this.Language = System.Windows.Markup.XmlLanguage.GetLanguage(System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag);
            //set globalisation end


            this.KeyDown+=new KeyEventHandler(SearchCustomer_KeyDown);
            // Customers are loaded only after the window is shown, so the grid fills from
            // Vm.CustomerColl at that point.
            Vm.onLoadCustomer(false);
        }

        void SearchCustomer_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                this.Close();
            }
        }

        private void textbox_LostFocus(object sender, RoutedEventArgs e)
        {
        }


        private void C1DataGrid_SelectionChanged(object sender, C1.WPF.DataGrid.DataGridSelectionChangedEventArgs e)
        {
            Heads head = grdCustomer.SelectedItem as Heads;
            if (head != null)
            {
                // Compared by Id, so reselecting the current customer leaves SelectedCustomer
                // untouched.
                if (head.Id != Vm.SelectedCustomer.Id)
                {
                    Vm.SelectedCustomer = head;
                }
            }
        }

        private void C1HyperlinkButton_Click(object sender, RoutedEventArgs e)
        {
            C1.WPF.C1HyperlinkButton btn = sender as C1.WPF.C1HyperlinkButton;
            long selectedId = Convert.ToInt64(btn.Tag.ToString());
            // Tag holds the customer Id. If it is not found in CustomerColl, FirstOrDefault makes
            // SelectedCustomer null.
            Vm.SelectedCustomer = Vm.CustomerColl.Where(s => s.Id == selectedId).FirstOrDefault();
        }
    }
}
