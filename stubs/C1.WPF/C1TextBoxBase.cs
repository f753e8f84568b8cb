// Stand-in for ComponentOne C1.WPF.4, written from InventoryPlus's callers: the text box that C1 editors type into.
// SalesEntry and ItemsSearch compare the focused element's type name with "C1.WPF.C1TextBoxBase" so that keys typed
// into a C1NumericBox or a grid cell editor stay there, so those editors use exactly this type.
using System.Windows.Controls;

namespace C1.WPF
{
    public class C1TextBoxBase : TextBox
    {
    }
}
