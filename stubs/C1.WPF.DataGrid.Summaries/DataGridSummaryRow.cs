// Stand-in for ComponentOne C1.WPF.DataGrid.Summaries.4, written from InventoryPlus's callers: the row placed in
// C1DataGrid.BottomRows. Under each column it shows that column's aggregate results over the rows the grid shows,
// and works them out again whenever the grid's rows, a committed cell or the aggregates change.
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace C1.WPF.DataGrid.Summaries
{
    public class DataGridSummaryRow : Border
    {
        private readonly StackPanel _cells = new StackPanel { Orientation = Orientation.Horizontal };
        private C1DataGrid _grid;

        public DataGridSummaryRow()
        {
            Child = _cells;
            BorderBrush = Brushes.Gray;
            BorderThickness = new Thickness(0, 1, 0, 0);
            Loaded += (s, e) => Attach();
            Unloaded += (s, e) => Detach();
        }

        private void Attach()
        {
            DependencyObject parent = this;
            while (parent != null && !(parent is C1DataGrid))
                parent = VisualTreeHelper.GetParent(parent);
            _grid = (C1DataGrid)parent;
            if (_grid == null)
                return;
            _grid.DataChanged += OnDataChanged;
            Show();
        }

        private void Detach()
        {
            if (_grid != null)
                _grid.DataChanged -= OnDataChanged;
            _grid = null;
        }

        private void OnDataChanged(object sender, EventArgs e)
        {
            Show();
        }

        private void Show()
        {
            _cells.Children.Clear();
            var rowHeader = new Border();
            rowHeader.SetBinding(WidthProperty, new Binding("RowHeaderActualWidth") { Source = _grid });
            _cells.Children.Add(rowHeader);
            var culture = _grid.Language.GetSpecificCulture();
            var items = _grid.Items.Cast<object>().Where(item => item != CollectionView.NewItemPlaceholder).ToList();
            foreach (var column in ((System.Windows.Controls.DataGrid)_grid).Columns.OrderBy(c => c.DisplayIndex))
            {
                var cell = new TextBlock { Padding = new Thickness(2, 0, 2, 0), FontWeight = FontWeights.Bold, TextTrimming = TextTrimming.CharacterEllipsis };
                cell.SetBinding(WidthProperty, new Binding("ActualWidth") { Source = column });
                cell.SetBinding(VisibilityProperty, new Binding("Visibility") { Source = column });
                var c1Column = column as DataGridColumn;
                var aggregates = c1Column != null ? DataGridAggregate.GetAggregateFunctions(c1Column) : null;
                if (aggregates != null)
                    cell.Text = string.Join(" ", aggregates.Select(a => a.Format(items.Select(c1Column.GetCellValue), culture)));
                _cells.Children.Add(cell);
            }
        }
    }
}
