// Stand-in for ComponentOne C1.WPF.4, written from InventoryPlus's callers: a link-style button; the program only
// uses its Click and Tag (and casts it to Button), so it is a plain WPF Button.
using System.Windows.Controls;

namespace C1.WPF
{
    public class C1HyperlinkButton : Button
    {
    }
}
