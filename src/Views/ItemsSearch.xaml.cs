/*
 * A modal item picker that lets the user filter the shared item list as they type and then pick
 * one item. Refresh clears any earlier pick, binds a full-text filter on the grid to the search
 * box text, loads the rows and returns focus to the search box. Return or Down moves focus from
 * the box into the grid, and Return or a double-click in the grid stores the chosen item's Id in
 * SelectedItemId and closes the window. Callers read SelectedItemId once the window has closed. In the
 * code shown, the grid gets its rows and filter only inside Refresh.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using InventoryPlus.Library;

namespace InventoryPlus.Views
{
    /// <summary>
    /// Interaction logic for ItemsSearch.xaml
    /// </summary>
    public partial class ItemsSearch : Window
    {
        #region Properties

        public List<Business.Entities.Entities.Items> Items
        {
            // Returns the shared collection from Utility.Instance on every read, so the grid shows
            // whatever that collection holds at the moment Refresh assigns it.
            get { return Utility.Instance.ItemsColl; }
        }
        /// <summary>
        /// Id of the picked item; 0 means nothing was picked, because Refresh resets it and Escape
        /// closes without setting it.
        /// </summary>
        public long SelectedItemId { get; set; }
        #endregion

        #region Constructor

        public ItemsSearch()
        {
            InitializeComponent();
            this.Loaded += ItemsSearch_Loaded;
            this.KeyDown += ItemsSearch_KeyDown;
        }
        #endregion

        #region Load

        private void ItemsSearch_KeyDown(object sender, KeyEventArgs e)
        {

            if (e.Key == Key.Escape) this.Close();

            var focusedControl = Keyboard.FocusedElement as FrameworkElement;

            // Any key pressed while focus is outside a C1 text box sends focus back to the search
            // box, so typing anywhere in the window goes into the filter. Keys already marked
            // handled, such as the search box's Return and Down, are skipped.
            if (focusedControl != null && focusedControl.GetType().ToString() != "C1.WPF.C1TextBoxBase" && e.Handled == false)
                txtSearch.Focus();

        }

        private void ItemsSearch_Loaded(object sender, RoutedEventArgs e)
        {
            // WPF bindings format numbers and dates as en-US unless Language is set, so this makes
            // the grid follow the user's culture.
            this.Language = System.Windows.Markup.XmlLanguage.GetLanguage(System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag);
        }

        public void Refresh()
        {
            // Clears the previous pick so a reused window does not hand back an old Id.
            SelectedItemId = 0;
            txtSearch.Text = "";
            // A new behaviour is created on each call, and its Filter is bound to the search box
            // text, so every keystroke re-filters the grid across its columns.
            var fullTextSearchBehavior = new C1.WPF.DataGrid.Filters.C1FullTextSearchBehavior();
            BindingOperations.SetBinding(fullTextSearchBehavior, C1.WPF.DataGrid.Filters.C1FullTextSearchBehavior.FilterProperty, new Binding("Text") { Source = txtSearch });
            C1.WPF.DataGrid.Filters.C1FullTextSearchBehavior.SetFullTextSearchBehavior(grdItems, fullTextSearchBehavior);
            grdItems.CanUserFilter = true;

            grdItems.ItemsSource = Items;
            grdItems.SelectedIndex = -1;// Just to disbale the selected cell.
            txtSearch.Focus();// back to global Search box




        }
        #endregion

        #region Set Events

        #region Grid

        private void grdItems_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // The first Return with no row selected only selects the first row, and a second
                // Return picks it and closes.
                if (grdItems.SelectedIndex == -1)
                    MoveNext();
                else
                    SelectandClose();

            }

            if (e.Key == Key.Down && grdItems.SelectedIndex == -1)
            {

                MoveNext();


            }

        }

        private void grdItems_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            SelectandClose();

        }

        #endregion
        /// <summary>
        /// Takes the selected item's id and closes the window
        /// </summary>
        public void SelectandClose()
        {

            if (grdItems.SelectedIndex >= 0)
            {
                SelectedItemId = (grdItems.SelectedItem as Business.Entities.Entities.Items).Id;
                this.Close();
            }


        }
        /// <summary>
        /// Selects first item
        /// </summary>
        public void MoveNext()
        {
            // Selects the first row only when the current cell holds a non-empty value, and ends
            // any edit before the grid takes focus.
            if (grdItems.CurrentCell.Value != null && grdItems.CurrentCell.Value.ToString().Length > 0)
            {
                grdItems.SelectedIndex = 0;
                grdItems.EndEdit();
                grdItems.Focus();
            }

        }
        #endregion

        #region TextBox

        private void txtSearch_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                if (txtSearch.Text.Length > 0)
                {
                    // Marking the key handled stops the window's KeyDown handler from pulling
                    // focus back to the search box.
                    grdItems.SelectedIndex = 0;
                    grdItems.Focus();
                    e.Handled = true;

                }

            if (e.Key == Key.Down)
            {
                grdItems.Focus();
                e.Handled = true;

            }

        }

        #endregion
        #region IDispose Members

        public void Dispose()
        {
        }

        #endregion
    }
}
