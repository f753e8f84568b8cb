/*
 * Stand-in for the AutoComplete library (namespaces AutoComplete.core and AutoComplete.provider),
 * written from the program's callers in src/ (no published build or source used).
 * AutoCompleteManager watches a WPF TextBox: as the user types (text not empty), it asks DataProvider.GetItems(text)
 * (on a worker thread when Asynchronous is true) and lists the suggestions in a Popup under the box.
 * Down/Up move through the list, Enter or a click puts the chosen suggestion into the box (Enter then
 * goes on to the box's own handlers), Escape or leaving the box closes the list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace AutoComplete.provider
{
    public interface IAutoCompleteDataProvider
    {
        IEnumerable<string> GetItems(string textPattern);
    }
}

namespace AutoComplete.core
{
    using AutoComplete.provider;

    public class AutoCompleteManager
    {
        private readonly TextBox textBox;
        private readonly ListBox listBox = new ListBox { MaxHeight = 240 };
        private readonly Popup popup;
        private bool picking;

        public AutoCompleteManager(TextBox textBox)
        {
            this.textBox = textBox;
            popup = new Popup { Child = listBox, PlacementTarget = textBox, Placement = PlacementMode.Bottom, StaysOpen = false };
            listBox.SetBinding(FrameworkElement.MinWidthProperty, new System.Windows.Data.Binding("ActualWidth") { Source = textBox });
            textBox.TextChanged += TextBox_TextChanged;
            textBox.PreviewKeyDown += TextBox_PreviewKeyDown;
            textBox.LostKeyboardFocus += (s, e) => { if (!listBox.IsKeyboardFocusWithin && !listBox.IsMouseOver) popup.IsOpen = false; };
            listBox.PreviewMouseLeftButtonUp += (s, e) =>
            {
                var item = ItemsControl.ContainerFromElement(listBox, (DependencyObject)e.OriginalSource) as ListBoxItem;
                if (item != null) Pick((string)item.Content);
            };
        }

        public IAutoCompleteDataProvider DataProvider { get; set; }

        public bool Asynchronous { get; set; }

        private async void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (picking || DataProvider == null || !textBox.IsKeyboardFocusWithin)
                return;
            var text = textBox.Text;
            if (text.Length == 0)
            {
                popup.IsOpen = false;
                return;
            }
            var provider = DataProvider;
            var items = Asynchronous
                ? await Task.Run(() => (provider.GetItems(text) ?? Enumerable.Empty<string>()).ToList())
                : (provider.GetItems(text) ?? Enumerable.Empty<string>()).ToList();
            if (text != textBox.Text)
                return; // the user typed on meanwhile; a later call shows the list for the new text
            listBox.ItemsSource = items;
            popup.IsOpen = items.Count > 0 && textBox.IsKeyboardFocusWithin;
        }

        private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (!popup.IsOpen)
                return;
            switch (e.Key)
            {
                case Key.Down:
                case Key.Up:
                    var i = listBox.SelectedIndex + (e.Key == Key.Down ? 1 : -1);
                    listBox.SelectedIndex = i < 0 ? listBox.Items.Count - 1 : i % listBox.Items.Count;
                    listBox.ScrollIntoView(listBox.SelectedItem);
                    e.Handled = true;
                    break;
                case Key.Enter:
                    if (listBox.SelectedItem != null)
                        Pick((string)listBox.SelectedItem);
                    popup.IsOpen = false;
                    break;
                case Key.Escape:
                    popup.IsOpen = false;
                    e.Handled = true;
                    break;
            }
        }

        private void Pick(string value)
        {
            picking = true;
            textBox.Text = value;
            textBox.CaretIndex = value.Length;
            picking = false;
            popup.IsOpen = false;
            textBox.Focus();
        }
    }
}
