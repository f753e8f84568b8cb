/*
 * A selection window that lists either account heads or account groups, depending on IsHead, and
 * keeps a header tick-all box in step with each row's IsSelected flag. Ticking the box copies its
 * state to every row of the active grid. When the box loads, it subscribes to each row's change
 * notifications, and any row that no longer matches the box turns the box indeterminate. Escape or
 * the button closes the window, leaving the flags on the items for the caller to read.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Business.Entities.Entities;
using InventoryPlus.ViewModel;
using C1.WPF.DataGrid;
using System.Windows.Threading;
using InventoryPlus.Library;

namespace InventoryPlus.Views
{
    /// <summary>
    /// Interaction logic for GLedgerSelect.xaml
    /// </summary>

    public partial class GLedgerSelect : Window
    {

        /// <summary>
        /// Chooses which grid the tick-all box acts on. It must be set before the box loads, since
        /// both handlers read it then and do not look at it again.
        /// </summary>
        public bool IsHead { get; set; }
        public GLedgerSelect()
        {
            InitializeComponent();

            this.Loaded += new RoutedEventHandler(GLedgerSelect_Loaded);
        }

        /// <summary>
        /// Escape handling is wired only once the window has loaded, so key presses before that do
        /// not close it.
        /// </summary>
        private void GLedgerSelect_Loaded(object sender, RoutedEventArgs e)
        {
            

            this.KeyDown += new KeyEventHandler(GLedgerSelect_KeyDown);
        }
        private void GLedgerSelect_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                this.Close();
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Writes the box's state into every row of the grid that IsHead picks; the other grid is
        /// left alone.
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            var chk = sender as CheckBox;

            if (IsHead)
            {
                // The cast in the loop requires the grid's ItemsSource to hold only Heads items.
                foreach (Heads h in grdHeads.ItemsSource)
                {
                    h.IsSelected = chk.IsChecked.Value;
                }
            }
            else
            {
                foreach (Heads_groups h in grdGroup.ItemsSource)
                { h.IsSelected = chk.IsChecked.Value; }

            }
        }

        /// <summary>
        /// Attaches a listener to each row that exists when the box loads. Rows added to
        /// ItemsSource later get no listener.
        /// </summary>
        private void CheckBox_Loaded(object sender, RoutedEventArgs e)
        {
            var chk = sender as CheckBox;
            if (IsHead)
            {
                foreach (Heads d in grdHeads.ItemsSource)
                {
                    d.PropertyChanged += (s, e2) =>
                    {
                        if (e2.PropertyName == "IsSelected")
                        {
                            // Rows changed by the tick-all box itself end up equal to the box, so
                            // they leave it as it is. Only a row toggled on its own, for example
                            // one unticked while the box is ticked, makes the box indeterminate
                            // (null).
                            if ((s as Heads).IsSelected != chk.IsChecked)
                            {
                                chk.IsChecked = null;
                            }
                        }
                    };
                }
            }
            else
            {
                foreach (Heads_groups g in grdGroup.ItemsSource)
                {
                    g.PropertyChanged += (s, e2) =>
                    {
                        if (e2.PropertyName == "IsSelected")
                        {
                            if ((s as Heads_groups).IsSelected != chk.IsChecked)
                            {
                                chk.IsChecked = null;
                            }
                        }
                    };
                }

            }
        }



    }
}
