// Stand-in for ComponentOne C1.WPF.DataGrid.4, written from InventoryPlus's callers: the C1 column types. They derive
// from the WPF DataGridBoundColumn, so the WPF DataGrid shows, edits, sorts and groups them. Name (which
// Columns["..."] looks up) is the binding path unless set; Index is the column's place in the grid's Columns.
// Text and number cells are edited in C1TextBoxBase boxes, so the program's focus checks treat them as C1 editors.
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using WpfCell = System.Windows.Controls.DataGridCell;

namespace C1.WPF.DataGrid
{
    /// <summary>
    /// The columns derive from WPF's DataGridBoundColumn here, so cells are WPF DataGridCell
    /// objects; ComponentOne's own columns are not WPF DataGrid columns and do not go through these
    /// GenerateElement and CommitCellEdit overrides.
    /// </summary>
    public abstract class DataGridColumn : DataGridBoundColumn
    {
        private string _name;

        public string Name
        {
            get { return _name ?? BindingPath; }
            set { _name = value; }
        }

        public int Index
        {
            get { return Owner == null ? -1 : ((System.Windows.Controls.DataGrid)Owner).Columns.IndexOf(this); }
        }

        internal C1DataGrid Owner { get; set; }

        internal string BindingPath
        {
            get
            {
                var binding = Binding as Binding;
                return binding != null && binding.Path != null ? binding.Path.Path : null;
            }
        }

        /// <summary>The property the grid sorts and groups this column by.</summary>
        internal string SortPath
        {
            get { return string.IsNullOrEmpty(SortMemberPath) ? BindingPath : SortMemberPath; }
        }

        /// <summary>The editor property that carries the column's Binding, or null.</summary>
        internal abstract DependencyProperty EditProperty { get; }

        internal object GetCellValue(object dataItem)
        {
            return BindingPath == null ? null : ReadPath(dataItem, BindingPath);
        }

        internal static object ReadPath(object item, string path)
        {
            if (string.IsNullOrEmpty(path) || path == ".")
                return item;
            foreach (string name in path.Split('.'))
            {
                if (item == null)
                    return null;
                var property = TypeDescriptor.GetProperties(item)[name];
                if (property == null)
                    return null;
                item = property.GetValue(item);
            }
            return item;
        }

        internal static void FocusEditor(FrameworkElement editor, RoutedEventArgs editingEventArgs)
        {
            var box = editor as TextBox ?? (editor is ContentControl ? ((ContentControl)editor).Content as TextBox : null);
            if (box == null)
            {
                editor.Focus();
                return;
            }
            box.Focus();
            var typed = editingEventArgs as TextCompositionEventArgs;
            if (typed != null)
            {
                box.Text = typed.Text;
                box.CaretIndex = box.Text.Length;
            }
            else
                box.SelectAll();
        }

        internal abstract FrameworkElement CreateElement();

        internal abstract FrameworkElement CreateEditor();

        internal void Bind(FrameworkElement element, DependencyProperty property)
        {
            if (Binding != null)
                BindingOperations.SetBinding(element, property, Binding);
        }

        protected override FrameworkElement GenerateElement(WpfCell cell, object dataItem)
        {
            var element = CreateElement();
            if (Owner != null)
                Owner.OnCellLoaded(cell, dataItem, this);
            return element;
        }

        protected override FrameworkElement GenerateEditingElement(WpfCell cell, object dataItem)
        {
            return CreateEditor();
        }

        protected override object PrepareCellForEdit(FrameworkElement editingElement, RoutedEventArgs editingEventArgs)
        {
            FocusEditor(editingElement, editingEventArgs);
            return null;
        }

        protected override bool CommitCellEdit(FrameworkElement editingElement)
        {
            if (EditProperty != null)
            {
                var expression = BindingOperations.GetBindingExpressionBase(editingElement, EditProperty);
                if (expression != null)
                    expression.UpdateSource();
                if (Validation.GetHasError(editingElement))
                    return false;
            }
            if (Owner != null)
                Owner.OnDataChanged();
            return base.CommitCellEdit(editingElement);
        }
    }

    public class DataGridTextColumn : DataGridColumn
    {
        internal override DependencyProperty EditProperty
        {
            get { return TextBox.TextProperty; }
        }

        internal override FrameworkElement CreateElement()
        {
            var text = new TextBlock { Margin = new Thickness(2, 0, 2, 0) };
            Bind(text, TextBlock.TextProperty);
            return text;
        }

        internal override FrameworkElement CreateEditor()
        {
            var box = new C1TextBoxBase { BorderThickness = new Thickness(0), Padding = new Thickness(0) };
            Bind(box, TextBox.TextProperty);
            return box;
        }
    }

    public class DataGridNumericColumn : DataGridColumn
    {
        public DataGridNumericColumn()
        {
            Maximum = double.MaxValue;
        }

        /// <summary>The largest number the cell editor accepts.</summary>
        public double Maximum { get; set; }

        internal override DependencyProperty EditProperty
        {
            get { return C1NumericBox.ValueProperty; }
        }

        internal override FrameworkElement CreateElement()
        {
            var text = new TextBlock { Margin = new Thickness(2, 0, 2, 0), TextAlignment = TextAlignment.Right };
            Bind(text, TextBlock.TextProperty);
            return text;
        }

        internal override FrameworkElement CreateEditor()
        {
            var box = new C1NumericBox { Maximum = Maximum };
            Bind(box, C1NumericBox.ValueProperty);
            return box;
        }
    }

    /// <summary>
    /// Cells show only the date ("d" format) and are edited in a WPF DatePicker, so any time of day
    /// is not shown or edited here; ComponentOne's date column can also show and edit the time.
    /// </summary>
    public class DataGridDateTimeColumn : DataGridColumn
    {
        internal override DependencyProperty EditProperty
        {
            get { return DatePicker.SelectedDateProperty; }
        }

        internal override FrameworkElement CreateElement()
        {
            var text = new TextBlock { Margin = new Thickness(2, 0, 2, 0) };
            if (BindingPath != null)
                text.SetBinding(TextBlock.TextProperty, new Binding(BindingPath) { Mode = BindingMode.OneWay, StringFormat = "d" });
            return text;
        }

        internal override FrameworkElement CreateEditor()
        {
            var picker = new DatePicker();
            Bind(picker, DatePicker.SelectedDateProperty);
            return picker;
        }
    }

    public class DataGridComboBoxColumn : DataGridColumn
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            "ItemsSource", typeof(IEnumerable), typeof(DataGridComboBoxColumn),
            new PropertyMetadata(null, (d, e) => ((DataGridComboBoxColumn)d).NotifyPropertyChanged("ItemsSource")));

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public string DisplayMemberPath { get; set; }

        public string SelectedValuePath { get; set; }

        internal override DependencyProperty EditProperty
        {
            get { return Selector.SelectedValueProperty; }
        }

        internal override FrameworkElement CreateElement()
        {
            // Shows the DisplayMemberPath text of the item whose SelectedValuePath value is the cell's value.
            var text = new TextBlock { Margin = new Thickness(2, 0, 2, 0) };
            if (BindingPath != null)
                text.SetBinding(TextBlock.TextProperty, new Binding(BindingPath) { Mode = BindingMode.OneWay, Converter = new ItemText(this) });
            return text;
        }

        internal override FrameworkElement CreateEditor()
        {
            var combo = new ComboBox { ItemsSource = ItemsSource, DisplayMemberPath = DisplayMemberPath, SelectedValuePath = SelectedValuePath };
            Bind(combo, Selector.SelectedValueProperty);
            return combo;
        }

        protected override void RefreshCellContent(FrameworkElement element, string propertyName)
        {
            var cell = element as WpfCell;
            if (propertyName == "ItemsSource" && cell != null && cell.Content is TextBlock)
            {
                var expression = BindingOperations.GetBindingExpression((TextBlock)cell.Content, TextBlock.TextProperty);
                if (expression != null)
                    expression.UpdateTarget();
            }
            else
                base.RefreshCellContent(element, propertyName);
        }

        private sealed class ItemText : IValueConverter
        {
            private readonly DataGridComboBoxColumn _column;

            public ItemText(DataGridComboBoxColumn column)
            {
                _column = column;
            }

            public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
            {
                if (_column.ItemsSource != null)
                    foreach (object item in _column.ItemsSource)
                        if (Equals(ReadPath(item, _column.SelectedValuePath), value))
                            return ReadPath(item, _column.DisplayMemberPath);
                return null;
            }

            public object ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture)
            {
                throw new System.NotSupportedException();
            }
        }
    }

    public class DataGridCheckBoxColumn : DataGridColumn
    {
        internal override DependencyProperty EditProperty
        {
            get { return ToggleButton.IsCheckedProperty; }
        }

        internal override FrameworkElement CreateElement()
        {
            var box = new CheckBox { IsHitTestVisible = false, Focusable = false, HorizontalAlignment = HorizontalAlignment.Center };
            Bind(box, ToggleButton.IsCheckedProperty);
            return box;
        }

        internal override FrameworkElement CreateEditor()
        {
            var box = new CheckBox { HorizontalAlignment = HorizontalAlignment.Center };
            Bind(box, ToggleButton.IsCheckedProperty);
            return box;
        }

        protected override object PrepareCellForEdit(FrameworkElement editingElement, RoutedEventArgs editingEventArgs)
        {
            // A click that starts editing also ticks or clears the box.
            var box = (CheckBox)editingElement;
            box.Focus();
            if (editingEventArgs is MouseButtonEventArgs)
                box.IsChecked = box.IsChecked != true;
            return null;
        }
    }

    public class DataGridTemplateColumn : DataGridColumn
    {
        public DataTemplate CellTemplate { get; set; }

        public DataTemplate CellEditingTemplate { get; set; }

        internal override DependencyProperty EditProperty
        {
            get { return null; }
        }

        internal override FrameworkElement CreateElement()
        {
            return Present(CellTemplate);
        }

        internal override FrameworkElement CreateEditor()
        {
            return Present(CellEditingTemplate ?? CellTemplate);
        }

        private static FrameworkElement Present(DataTemplate template)
        {
            var presenter = new ContentPresenter { ContentTemplate = template };
            presenter.SetBinding(ContentPresenter.ContentProperty, new Binding());
            return presenter;
        }
    }
}
