/*
 * Code-behind for a page that only loads its XAML content.
 */
using System.Windows.Controls;

namespace InventoryPlus.Views
{
    public partial class Account_info : Page
    {
        public Account_info()
        {
            InitializeComponent();
        }
    }
}
