// Stand-in for ComponentOne C1.WPF.DataGrid.Summaries.4, written from InventoryPlus's callers: the aggregate functions
// set on a column (DataGridAggregate.SetAggregateFunctions(column, ...) or column.SetAggregateFunctions(...)).
// Sum adds up the column's values, Count counts the rows that have one; ResultFormat places the result at "{0}".
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;

namespace C1.WPF.DataGrid.Summaries
{
    public abstract class DataGridAggregate
    {
        public static readonly DependencyProperty AggregateFunctionsProperty = DependencyProperty.RegisterAttached(
            "AggregateFunctions", typeof(DataGridAggregatesCollection), typeof(DataGridAggregate), new PropertyMetadata(null, OnAggregateFunctionsChanged));

        public string ResultFormat { get; set; }

        public static void SetAggregateFunctions(DataGridColumn column, DataGridAggregatesCollection value)
        {
            column.SetValue(AggregateFunctionsProperty, value);
        }

        public static DataGridAggregatesCollection GetAggregateFunctions(DataGridColumn column)
        {
            return (DataGridAggregatesCollection)column.GetValue(AggregateFunctionsProperty);
        }

        internal string Format(IEnumerable<object> values, CultureInfo culture)
        {
            return string.Format(culture, string.IsNullOrEmpty(ResultFormat) ? "{0}" : ResultFormat, Compute(values.Where(value => value != null)));
        }

        internal abstract object Compute(IEnumerable<object> values);

        private static void OnAggregateFunctionsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var column = (DataGridColumn)d;
            if (column.Owner != null)
                column.Owner.OnDataChanged();
        }
    }

    public class DataGridAggregateSum : DataGridAggregate
    {
        internal override object Compute(IEnumerable<object> values)
        {
            return values.Sum(value => Convert.ToDecimal(value, CultureInfo.InvariantCulture));
        }
    }

    public class DataGridAggregateCount : DataGridAggregate
    {
        internal override object Compute(IEnumerable<object> values)
        {
            return values.Count();
        }
    }

    public class DataGridAggregatesCollection : Collection<DataGridAggregate>
    {
    }

    public static class DataGridAggregateExtensions
    {
        public static void SetAggregateFunctions(this DataGridColumn column, DataGridAggregatesCollection value)
        {
            DataGridAggregate.SetAggregateFunctions(column, value);
        }
    }
}
