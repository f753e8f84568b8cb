// Stand-in for ComponentOne's C1ComboBox (C1.WPF.4), written from InventoryPlus's callers: a WPF ComboBox that
// accepts typed text by default (SendEmailDlg reads a typed subject from its Text) and also reports selection
// changes through SelectedIndexChanged and SelectedItemChanged with the old and new value.
using System;
using System.Windows;
using System.Windows.Controls;

namespace C1.WPF
{
    public class C1ComboBox : ComboBox
    {
        private int _lastIndex = -1;
        private object _lastItem;

        static C1ComboBox()
        {
            IsEditableProperty.OverrideMetadata(typeof(C1ComboBox), new FrameworkPropertyMetadata(true));
        }

        public event EventHandler<PropertyChangedEventArgs<int>> SelectedIndexChanged;

        public event EventHandler<PropertyChangedEventArgs<object>> SelectedItemChanged;

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            int oldIndex = _lastIndex;
            object oldItem = _lastItem;
            _lastIndex = SelectedIndex;
            _lastItem = SelectedItem;
            if (oldIndex != _lastIndex && SelectedIndexChanged != null)
                SelectedIndexChanged(this, new PropertyChangedEventArgs<int>(oldIndex, _lastIndex));
            if (!Equals(oldItem, _lastItem) && SelectedItemChanged != null)
                SelectedItemChanged(this, new PropertyChangedEventArgs<object>(oldItem, _lastItem));
        }
    }
}
