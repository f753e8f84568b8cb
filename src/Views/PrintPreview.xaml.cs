/*
 * Shows a report preview in the user's current culture. Escape closes it, and Ctrl+P opens the
 * report viewer's print dialog while the Windows Forms host is visible. Key handling is attached
 * only on Loaded.
 */
using System.Windows;
using System.Windows.Input;

namespace InventoryPlus.Views
{
    /// <summary>
    /// Interaction logic for PrintPreview.xaml
    /// </summary>
    public partial class PrintPreview : Window
    {
        public PrintPreview()
        {
            InitializeComponent();
            this.Loaded += PrintPreview_Loaded;
        }

        void PrintPreview_Loaded(object sender, RoutedEventArgs e)
        {
            this.Language = System.Windows.Markup.XmlLanguage.GetLanguage(System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag);
            this.KeyDown += PrintPreview_KeyDown;
        }

        void PrintPreview_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
                this.Close();
            // open print dialog
            if (e.Key == Key.P && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
                if (WinHost.Visibility == Visibility.Visible)
                    (this.reportViewer).PrintDialog();


        }
    }
}
