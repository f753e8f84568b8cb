// Stand-in for ComponentOne C1.WPF.DataGrid.4, written from InventoryPlus's callers: maps the namespace to the XML
// namespace that the program's XAML uses for ComponentOne controls, and lets the summaries stand-in read cell values.
using System.Runtime.CompilerServices;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.componentone.com/winfx/2006/xaml", "C1.WPF.DataGrid")]
[assembly: InternalsVisibleTo("C1.WPF.DataGrid.Summaries.4")]
