// Stand-in for ComponentOne C1.WPF.DataGrid.4, written from InventoryPlus's callers: C1DataGrid.Columns, a live view
// of the WPF grid's columns that hands them out as C1 columns by position (Columns[2]) or by Name (Columns["qty"]).
// It is an IList so that XAML can add columns under <C1DataGrid.Columns>.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using WpfColumn = System.Windows.Controls.DataGridColumn;

namespace C1.WPF.DataGrid
{
    public class DataGridColumnCollection : IList, IEnumerable<DataGridColumn>
    {
        private readonly ObservableCollection<WpfColumn> _columns;

        internal DataGridColumnCollection(ObservableCollection<WpfColumn> columns)
        {
            _columns = columns;
        }

        public int Count
        {
            get { return _columns.Count; }
        }

        public DataGridColumn this[int index]
        {
            get { return _columns[index] as DataGridColumn; }
        }

        public DataGridColumn this[string name]
        {
            get { return this.FirstOrDefault(column => column != null && column.Name == name); }
        }

        public IEnumerator<DataGridColumn> GetEnumerator()
        {
            return _columns.Select(column => column as DataGridColumn).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private IList Items
        {
            get { return _columns; }
        }

        object IList.this[int index]
        {
            get { return Items[index]; }
            set { Items[index] = value; }
        }

        bool IList.IsReadOnly
        {
            get { return false; }
        }

        bool IList.IsFixedSize
        {
            get { return false; }
        }

        bool ICollection.IsSynchronized
        {
            get { return false; }
        }

        object ICollection.SyncRoot
        {
            get { return Items.SyncRoot; }
        }

        int IList.Add(object value)
        {
            return Items.Add(value);
        }

        void IList.Clear()
        {
            Items.Clear();
        }

        bool IList.Contains(object value)
        {
            return Items.Contains(value);
        }

        int IList.IndexOf(object value)
        {
            return Items.IndexOf(value);
        }

        void IList.Insert(int index, object value)
        {
            Items.Insert(index, value);
        }

        void IList.Remove(object value)
        {
            Items.Remove(value);
        }

        void IList.RemoveAt(int index)
        {
            Items.RemoveAt(index);
        }

        void ICollection.CopyTo(Array array, int index)
        {
            Items.CopyTo(array, index);
        }
    }
}
