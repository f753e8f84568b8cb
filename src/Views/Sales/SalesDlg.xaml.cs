/*
 * Host window whose content is a SalesEntry control, and whose SalesViewModel is taken from that
 * control's DataContext. On closing it checks the invoice for lines flagged IsNewEntry and, if any
 * exist, asks whether to close anyway, cancelling the close when the answer is No.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using CommonServiceLocator;
using GalaSoft.MvvmLight.Threading;
using GalaSoft.MvvmLight.Messaging;
using Business.Entities.SearchCriteria;
using InventoryPlus.ViewModel;
using Business.Entities.Entities;
using InventoryPlus.Library;
using System.ComponentModel;

namespace InventoryPlus.Views.Sales
{
    /// <summary>
    /// Interaction logic for SalesDlg.xaml
    /// </summary>
    public partial class SalesDlg : Window
    {
        public SalesDlg()
        {
            InitializeComponent();

            // Insert code required on object creation below this point.
            this.Closing += new CancelEventHandler(SalesDlg_Closing);
            // Closing is hooked so unsaved lines can veto the close.
            this.Loaded += new RoutedEventHandler(SalesDlg_Loaded);
        }

        void SalesDlg_Loaded(object sender, RoutedEventArgs e)
        {
            //set globalisation begin
            this.Language = System.Windows.Markup.XmlLanguage.GetLanguage(System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag);
            //set globalisation end
        }

        void SalesDlg_Closing(object sender, CancelEventArgs e)
        {
            if (Vm.SalesInvoice != null)
            {
                // The dialog defaults to No, so pressing Enter keeps the window open. With zero
                // new lines it closes without asking.
                if (Vm.SalesInvoice.Where(s => s.IsNewEntry).Count() > 0 && MessageBox.Show(LocalResources.MessageResources.sale_entry_not_saved_Do_you_want_to_close_the_window, LocalResources.MessageResources.Message, MessageBoxButton.YesNo, MessageBoxImage.Asterisk, MessageBoxResult.No) == MessageBoxResult.No)
                {
                    e.Cancel = true;
                }
            }
        }


        public SalesViewModel Vm
        {
            get
            {
                // Assumes Content is a SalesEntry; the view model lives on that child rather than
                // on the window itself.
                return (this.Content as SalesEntry).DataContext as SalesViewModel;
            }
        }


    }
}
