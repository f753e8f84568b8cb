// Stand-in for ComponentOne's C1FullTextSearchBehavior (namespace C1.WPF.DataGrid.Filters), written from
// InventoryPlus's callers (ItemsSearch): attached to a C1DataGrid, it shows only the rows in which every word of
// Filter occurs (ignoring case) in some column's value; an empty Filter shows all rows.
using System;
using System.Linq;
using System.Windows;

namespace C1.WPF.DataGrid.Filters
{
    /// <summary>
    /// Matching rows are only filtered here; the matched words are not highlighted in the cells, as
    /// ComponentOne's search behavior does.
    /// </summary>
    public class C1FullTextSearchBehavior : DependencyObject
    {
        public static readonly DependencyProperty FilterProperty = DependencyProperty.Register(
            "Filter", typeof(string), typeof(C1FullTextSearchBehavior), new PropertyMetadata(null, (d, e) => ((C1FullTextSearchBehavior)d).Apply()));

        public static readonly DependencyProperty FullTextSearchBehaviorProperty = DependencyProperty.RegisterAttached(
            "FullTextSearchBehavior", typeof(C1FullTextSearchBehavior), typeof(C1FullTextSearchBehavior), new PropertyMetadata(null, OnAttached));

        private C1DataGrid _grid;

        public string Filter
        {
            get { return (string)GetValue(FilterProperty); }
            set { SetValue(FilterProperty, value); }
        }

        public static void SetFullTextSearchBehavior(C1DataGrid grid, C1FullTextSearchBehavior value)
        {
            grid.SetValue(FullTextSearchBehaviorProperty, value);
        }

        private static void OnAttached(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var grid = (C1DataGrid)d;
            var old = e.OldValue as C1FullTextSearchBehavior;
            if (old != null)
                old._grid = null;
            var behavior = e.NewValue as C1FullTextSearchBehavior;
            if (behavior != null)
            {
                behavior._grid = grid;
                behavior.Apply();
            }
            else
                grid.Items.Filter = null;
        }

        private void Apply()
        {
            if (_grid == null)
                return;
            var words = (Filter ?? "").Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            var columns = _grid.Columns.Where(column => column != null).ToList();
            _grid.Items.Filter = words.Length == 0 ? null : (Predicate<object>)(item => words.All(word => columns.Any(column =>
            {
                var value = column.GetCellValue(item);
                return value != null && value.ToString().IndexOf(word, StringComparison.CurrentCultureIgnoreCase) >= 0;
            })));
        }
    }
}
