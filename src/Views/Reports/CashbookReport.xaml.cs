/*
 * A WPF page for the cash book report; its code only loads the page's markup components.
 */
using System.Windows.Controls;

namespace InventoryPlus.Views.Reports
{
    /// <summary>
    /// Interaction logic for CashbookReport.xaml
    /// </summary>
    public partial class CashbookReport : Page
    {
        public CashbookReport()
        {
            InitializeComponent();
        }
    }



}
