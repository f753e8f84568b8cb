// Stand-in for ComponentOne's C1DataGrid (C1.WPF.DataGrid.4), written from InventoryPlus's callers: a WPF DataGrid
// (which shows, edits, sorts and groups the rows) with the C1 members the program calls: Columns by position or name,
// grid[row, column] cells, CurrentCell/CurrentRow/CurrentColumn, BeginEdit(row, column), EndEdit, EndEditRow,
// Refresh/Reload, GroupBy/SortBy, BottomRows (shown under the rows), and the BeginningEdit, LoadedCellPresenter and
// SelectionChanged events with C1 arguments. Enter and Tab reach the page's KeyDown handlers before the grid moves.
// Once it has rows the grid has a current cell (the first row's unless another is set), as the program expects.
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using WpfCell = System.Windows.Controls.DataGridCell;

namespace C1.WPF.DataGrid
{
    public class C1DataGrid : System.Windows.Controls.DataGrid
    {
        private bool _afterKeyDownAdded;

        static C1DataGrid()
        {
            // The program adds and removes rows itself (its New and Delete buttons, with their own checks), so the
            // grid shows no new-item row and leaves the Delete key alone.
            CanUserAddRowsProperty.OverrideMetadata(typeof(C1DataGrid), new FrameworkPropertyMetadata(false));
            CanUserDeleteRowsProperty.OverrideMetadata(typeof(C1DataGrid), new FrameworkPropertyMetadata(false));
        }

        public C1DataGrid()
        {
            Columns = new DataGridColumnCollection(base.Columns);
            base.Columns.CollectionChanged += OnColumnsChanged;
            BottomRows = new Collection<FrameworkElement>();
            GroupStyle.Add(new GroupStyle { HeaderTemplate = GroupHeader() });
            // Added once loaded, so it runs after the KeyDown handlers the page's XAML attached.
            Loaded += (s, e) =>
            {
                if (_afterKeyDownAdded)
                    return;
                AddHandler(KeyDownEvent, new KeyEventHandler(AfterKeyDown), true);
                _afterKeyDownAdded = true;
            };
        }

        public new event EventHandler<DataGridBeginningEditEventArgs> BeginningEdit;

        public event EventHandler<DataGridCellEventArgs> LoadedCellPresenter;

        public new event EventHandler<DataGridSelectionChangedEventArgs> SelectionChanged;

        /// <summary>Raised when rows, cell values or aggregates may have changed (read by the summary row).</summary>
        internal event EventHandler DataChanged;

        public new DataGridColumnCollection Columns { get; }

        /// <summary>Elements shown under the rows, such as a DataGridSummaryRow.</summary>
        public Collection<FrameworkElement> BottomRows { get; }

        /// <summary>Kept for the program's setting; the stand-in has no filter row, rows are filtered by C1FullTextSearchBehavior.</summary>
        public bool CanUserFilter { get; set; }

        public DataGridCell this[int row, int column]
        {
            get { return new DataGridCell(this, Items[row], Columns[column]); }
        }

        public new DataGridCell CurrentCell
        {
            get
            {
                var cell = base.CurrentCell;
                var column = cell.Column as DataGridColumn;
                return cell.IsValid && column != null ? new DataGridCell(this, cell.Item, column) : null;
            }
            set
            {
                ScrollIntoView(value.Row.DataItem, value.Column);
                UpdateLayout();
                base.CurrentCell = new DataGridCellInfo(value.Row.DataItem, value.Column);
            }
        }

        public DataGridRow CurrentRow
        {
            get { return CurrentItem != null ? new DataGridRow(this, CurrentItem) : null; }
        }

        public new DataGridColumn CurrentColumn
        {
            get { return base.CurrentColumn as DataGridColumn; }
            set { base.CurrentColumn = value; }
        }

        public bool BeginEdit(int row, int column)
        {
            CurrentCell = this[row, column];
            return BeginEdit();
        }

        public bool EndEdit()
        {
            return CommitEdit(DataGridEditingUnit.Cell, true);
        }

        public bool EndEditRow(bool commit)
        {
            return commit ? CommitEdit(DataGridEditingUnit.Row, true) : CancelEdit(DataGridEditingUnit.Row);
        }

        public void Refresh()
        {
            Refresh(false, true, true, true, true);
        }

        /// <summary>Commits the row being edited and redraws the rows from the items; the stand-in always redraws
        /// every part, whatever the flags ask for.</summary>
        public void Refresh(bool recycle, bool rows, bool cells, bool columnHeaders, bool rowHeaders)
        {
            if (!CommitEdit(DataGridEditingUnit.Row, true))
                return;
            var current = base.CurrentCell;
            Items.Refresh();
            if (current.IsValid && Items.Contains(current.Item))
                base.CurrentCell = current;
        }

        /// <summary>Reads the rows again from the items source (the flag is not used by the stand-in).</summary>
        public void Reload(bool keepState)
        {
            Refresh();
        }

        public void GroupBy(params DataGridColumn[] columns)
        {
            Group(columns, ListSortDirection.Ascending);
        }

        public void GroupBy(DataGridColumn column, DataGridSortDirection direction)
        {
            Group(new[] { column }, ToListSortDirection(direction));
        }

        public void SortBy(params DataGridColumn[] columns)
        {
            Sort(columns, ListSortDirection.Ascending);
        }

        public void SortBy(DataGridColumn column, DataGridSortDirection direction)
        {
            Sort(new[] { column }, ToListSortDirection(direction));
        }

        internal void OnCellLoaded(WpfCell cell, object dataItem, DataGridColumn column)
        {
            if (LoadedCellPresenter != null)
                LoadedCellPresenter(this, new DataGridCellEventArgs(new DataGridCell(this, dataItem, column, cell)));
        }

        internal void OnDataChanged()
        {
            if (DataChanged != null)
                DataChanged(this, EventArgs.Empty);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            var viewer = GetTemplateChild("DG_ScrollViewer") as ScrollViewer;
            var host = viewer != null ? viewer.Parent as Decorator : null;
            if (host == null || BottomRows.Count == 0)
                return;
            var panel = new DockPanel();
            host.Child = panel;
            foreach (var row in BottomRows.Reverse())
            {
                var oldPanel = VisualTreeHelper.GetParent(row) as Panel;
                if (oldPanel != null)
                    oldPanel.Children.Remove(row);
                DockPanel.SetDock(row, Dock.Bottom);
                panel.Children.Add(row);
            }
            panel.Children.Add(viewer);
        }

        protected override void OnBeginningEdit(System.Windows.Controls.DataGridBeginningEditEventArgs e)
        {
            base.OnBeginningEdit(e);
            if (e.Cancel || BeginningEdit == null)
                return;
            var args = new DataGridBeginningEditEventArgs(new DataGridRow(this, e.Row.Item), e.Column as DataGridColumn);
            BeginningEdit(this, args);
            e.Cancel = args.Cancel;
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            // A row selected from code becomes the current row too: the program reads CurrentRow after SelectedIndex.
            var item = SelectedItem;
            if (item != null && item != CurrentItem && base.Columns.Count > 0)
                base.CurrentCell = new DataGridCellInfo(item, base.CurrentColumn ?? ColumnFromDisplayIndex(0));
            if (SelectionChanged != null)
                SelectionChanged(this, new DataGridSelectionChangedEventArgs());
        }

        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            // A grid with rows always has a current cell, the first row's until another is made current:
            // ItemsSearch reads CurrentCell.Value before any row is selected.
            if (Items.Count > 0 && base.Columns.Count > 0 && (!base.CurrentCell.IsValid || !Items.Contains(CurrentItem)))
                base.CurrentCell = new DataGridCellInfo(Items[0], base.CurrentColumn ?? ColumnFromDisplayIndex(0));
            OnDataChanged();
        }

        protected override void OnAutoGeneratingColumn(DataGridAutoGeneratingColumnEventArgs e)
        {
            // Generated columns are C1 columns too, named after their property, so Columns["name"] finds them.
            var type = Nullable.GetUnderlyingType(e.PropertyType) ?? e.PropertyType;
            var code = Type.GetTypeCode(type);
            DataGridColumn column;
            if (code == TypeCode.Boolean)
                column = new DataGridCheckBoxColumn();
            else if (code == TypeCode.DateTime)
                column = new DataGridDateTimeColumn();
            else if (code >= TypeCode.SByte && code <= TypeCode.Decimal && !type.IsEnum)
                column = new DataGridNumericColumn();
            else
                column = new DataGridTextColumn();
            var generated = e.Column as DataGridBoundColumn;
            column.Binding = generated != null && generated.Binding != null ? generated.Binding : new Binding(e.PropertyName);
            column.Header = e.Column.Header;
            column.IsReadOnly = e.Column.IsReadOnly;
            e.Column = column;
            base.OnAutoGeneratingColumn(e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // The program moves between cells itself on Enter and Tab in its KeyDown handlers, so the grid's own
            // move for these keys waits until those handlers have run (AfterKeyDown).
            if (e.Key != Key.Enter && e.Key != Key.Tab)
                base.OnKeyDown(e);
        }

        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);
            // Focus() on the grid (called after BeginEdit) goes on to the current cell, or into its editor.
            var current = base.CurrentCell;
            if (e.NewFocus != this || !current.IsValid)
                return;
            var content = current.Column.GetCellContent(current.Item);
            var cell = content != null ? content.Parent as WpfCell : null;
            if (cell == null)
                return;
            if (cell.IsEditing)
                DataGridColumn.FocusEditor(content, null);
            else
                cell.Focus();
        }

        private void AfterKeyDown(object sender, KeyEventArgs e)
        {
            if (!e.Handled && (e.Key == Key.Enter || e.Key == Key.Tab))
                base.OnKeyDown(e);
        }

        private void OnColumnsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
                foreach (var column in e.NewItems.OfType<DataGridColumn>())
                    column.Owner = this;
            OnDataChanged();
        }

        private void Group(DataGridColumn[] columns, ListSortDirection direction)
        {
            using (Items.DeferRefresh())
            {
                Items.GroupDescriptions.Clear();
                Items.SortDescriptions.Clear();
                foreach (var column in columns)
                {
                    Items.GroupDescriptions.Add(new PropertyGroupDescription(column.SortPath));
                    Items.SortDescriptions.Add(new SortDescription(column.SortPath, direction));
                }
            }
        }

        private void Sort(DataGridColumn[] columns, ListSortDirection direction)
        {
            using (Items.DeferRefresh())
            {
                // The groups keep their own order ahead of the new sort.
                var grouped = Items.GroupDescriptions.OfType<PropertyGroupDescription>().Select(g => g.PropertyName).ToList();
                var groupSorts = Items.SortDescriptions.Where(s => grouped.Contains(s.PropertyName)).ToList();
                Items.SortDescriptions.Clear();
                foreach (var sort in groupSorts)
                    Items.SortDescriptions.Add(sort);
                foreach (var column in columns)
                    Items.SortDescriptions.Add(new SortDescription(column.SortPath, direction));
            }
        }

        private static ListSortDirection ToListSortDirection(DataGridSortDirection direction)
        {
            return direction == DataGridSortDirection.Descending ? ListSortDirection.Descending : ListSortDirection.Ascending;
        }

        private static DataTemplate GroupHeader()
        {
            var header = new MultiBinding { StringFormat = "{0} ({1})" };
            header.Bindings.Add(new Binding("Name"));
            header.Bindings.Add(new Binding("ItemCount"));
            var text = new FrameworkElementFactory(typeof(TextBlock));
            text.SetBinding(TextBlock.TextProperty, header);
            text.SetValue(TextBlock.FontWeightProperty, FontWeights.Bold);
            text.SetValue(FrameworkElement.MarginProperty, new Thickness(2));
            return new DataTemplate { VisualTree = text };
        }
    }
}
