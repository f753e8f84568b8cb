// Stand-in for ComponentOne C1.WPF.DateTimeEditors.4, written from InventoryPlus's callers: the arguments of
// C1DateTimePicker.DateTimeChanged, holding the old and new (nullable) value.
using System;

namespace C1.WPF.DateTimeEditors
{
    public class NullablePropertyChangedEventArgs<T> : EventArgs where T : struct
    {
        public NullablePropertyChangedEventArgs(T? oldValue, T? newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public T? OldValue { get; private set; }

        public T? NewValue { get; private set; }
    }
}
