// Stand-in for ComponentOne C1.WPF.4, written from InventoryPlus's callers: the arguments of the
// C1NumericBox.ValueChanged and C1ComboBox.SelectedIndexChanged/SelectedItemChanged events, holding the old and new value.
using System;

namespace C1.WPF
{
    public class PropertyChangedEventArgs<T> : EventArgs
    {
        public PropertyChangedEventArgs(T oldValue, T newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public T OldValue { get; private set; }

        public T NewValue { get; private set; }
    }
}
