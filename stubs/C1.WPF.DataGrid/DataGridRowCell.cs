// Stand-in for ComponentOne C1.WPF.DataGrid.4, written from InventoryPlus's callers: the row and cell views that
// C1DataGrid hands out (CurrentRow, CurrentCell, grid[row, column]), the arguments of its BeginningEdit,
// LoadedCellPresenter and SelectionChanged events, and the sort direction of GroupBy/SortBy.
using System;
using System.ComponentModel;
using System.Windows;

namespace C1.WPF.DataGrid
{
    public enum DataGridSortDirection
    {
        Ascending,
        Descending
    }

    public class DataGridRow
    {
        private readonly C1DataGrid _grid;

        internal DataGridRow(C1DataGrid grid, object dataItem)
        {
            _grid = grid;
            DataItem = dataItem;
        }

        public object DataItem { get; private set; }

        public int Index
        {
            get { return _grid.Items.IndexOf(DataItem); }
        }
    }

    public class DataGridCell
    {
        private readonly FrameworkElement _presenter;

        internal DataGridCell(C1DataGrid grid, object dataItem, DataGridColumn column, FrameworkElement presenter = null)
        {
            Row = new DataGridRow(grid, dataItem);
            Column = column;
            _presenter = presenter;
        }

        public DataGridRow Row { get; private set; }

        public DataGridColumn Column { get; private set; }

        public object Value
        {
            get { return Column.GetCellValue(Row.DataItem); }
        }

        /// <summary>The WPF cell showing this cell, or null while it is not on screen.</summary>
        public FrameworkElement Presenter
        {
            get
            {
                if (_presenter != null)
                    return _presenter;
                var content = Column.GetCellContent(Row.DataItem);
                return content != null ? content.Parent as FrameworkElement : null;
            }
        }
    }

    public class DataGridBeginningEditEventArgs : CancelEventArgs
    {
        internal DataGridBeginningEditEventArgs(DataGridRow row, DataGridColumn column)
        {
            Row = row;
            Column = column;
        }

        public DataGridRow Row { get; private set; }

        public DataGridColumn Column { get; private set; }
    }

    public class DataGridCellEventArgs : EventArgs
    {
        internal DataGridCellEventArgs(DataGridCell cell)
        {
            Cell = cell;
        }

        public DataGridCell Cell { get; private set; }
    }

    public class DataGridSelectionChangedEventArgs : EventArgs
    {
    }
}
