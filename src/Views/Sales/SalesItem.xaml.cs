/*
 * Item window that takes its SalesViewModel from its DataContext. Its only code behaviour is
 * closing on Escape, and that key handler is attached once the window has loaded.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CommonServiceLocator;
using GalaSoft.MvvmLight.Threading;
using GalaSoft.MvvmLight.Messaging;
using Business.Entities.SearchCriteria;
using Business.Entities.Entities.Views;
using InventoryPlus.Library;
using InventoryPlus.ViewModel;
using Microsoft.Reporting.WinForms;

namespace InventoryPlus.Views.Sales
{
    /// <summary>
    /// Interaction logic for SalesItem.xaml
    /// </summary>
    public partial class SalesItem : Window
    {
        public SalesItem()
        {
            InitializeComponent();

            // Insert code required on object creation below this point.
            this.Loaded += new RoutedEventHandler(SalesItem_Loaded);
        }

        /// <summary>
        /// Null when DataContext is not a SalesViewModel.
        /// </summary>
        public SalesViewModel Vm
        {
            get
            {
                return this.DataContext as SalesViewModel;
            }
        }

        void SalesItem_Loaded(object sender, RoutedEventArgs e)
        {
            // Attached on Loaded rather than in the constructor, so Escape works only after the
            // window is shown.
            this.KeyDown += new KeyEventHandler(SalesItem_KeyDown);
        }

        void SalesItem_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                this.Close();
            }
        }

    }
}
