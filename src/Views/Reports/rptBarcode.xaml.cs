/*
 * Window for barcode output whose code-behind only loads its XAML, so any layout or data binding
 * comes from the markup.
 */
using System.Windows;
using Business.Entities.Entities;
using Microsoft.Reporting.WinForms;
using LocalResources;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using InventoryPlus.ViewModel;

namespace InventoryPlus.Views.Reports
{
    /// <summary>
    /// Interaction logic for rptBarcode.xaml
    /// </summary>
    public partial class rptBarcode : Window
    {
        public rptBarcode()
        {
            InitializeComponent();
        }
    }
}
