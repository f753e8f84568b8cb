/*
 * Loads account ledgers (Heads) and ledger groups from the shared DBHelper connection and exposes
 * them as bindable lists, and writes the selected ledger back. onLoad fills LedgerColl and
 * GroupColl. Save writes SelectedItem through Dapper's SimpleCRUD insert, update or delete, then
 * calls onLoad so both lists are read again from the database. IsLedgerExistInTransaction counts
 * the rows that refer to a ledger in purchase headers, sales headers and the cashbook, so a caller
 * can decide whether a ledger is in use before deleting it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight;
using Business.Entities.Entities;
using InventoryPlus.Library;
using Dapper;

namespace InventoryPlus.ViewModel
{
    /// <summary>
    /// The account ledgers (Heads) of the ledger dialog, with the groups a ledger is put in.
    /// </summary>
    public class AccountInfoViewModel : ViewModelBase
    {
        private List<Heads> _LedgerColl = null;
        private List<Heads_groups> _GroupColl = null;
        private Heads _SelectedItem = null;

        public List<Heads> LedgerColl
        {
            get
            {
                return _LedgerColl;
            }
            set
            {
                _LedgerColl = value;
                RaisePropertyChanged("LedgerColl");
            }
        }

        public List<Heads_groups> GroupColl
        {
            get
            {
                return _GroupColl;
            }
            set
            {
                _GroupColl = value;
                RaisePropertyChanged("GroupColl");
            }
        }

        public Heads SelectedItem
        {
            get
            {
                return _SelectedItem;
            }
            set
            {
                _SelectedItem = value;
                RaisePropertyChanged("SelectedItem");
            }
        }

        public void onLoad()
        {
            var Connection = DBHelper.Instance.DbConnection;
            // Ledgers are sorted by head in ascending order, while groups keep the order the
            // database returns.
            LedgerColl = Connection.GetList<Heads>().OrderBy(s => s.head).ToList();
            GroupColl = Connection.GetList<Heads_groups>().ToList();
        }

        public void IsLedgerExistInTransaction(long Id, out long purchase, out long sales, out long general)
        {
            var Connection = DBHelper.Instance.DbConnection;
            // Each count is a separate query on Head_Id, so a ledger with no rows in a table gets
            // 0 for that table.
            purchase = Connection.ExecuteScalar<long>("select count(*) from Purchase_header where Head_Id=@Head_Id", new { Head_Id = Id });
            sales = Connection.ExecuteScalar<long>("select count(*) from Sales_header where Head_Id=@Head_Id", new { Head_Id = Id });
            general = Connection.ExecuteScalar<long>("select count(*) from cashbook where Head_Id=@Head_Id", new { Head_Id = Id });
        }

        /// <summary>
        /// 1 adds, 2 changes and 3 deletes the selected ledger, then reloads the list.
        /// </summary>
        public void Save(int saveType)
        {
            if (_SelectedItem == null)
                return;
            var Connection = DBHelper.Instance.DbConnection;
            // When a name was entered it is copied over head, so the column that onLoad sorts on
            // follows the entered name; a null name leaves head unchanged.
            if (_SelectedItem.name != null)
                _SelectedItem.head = _SelectedItem.name;
            _SelectedItem.modifiedBy = Utility.Instance.Identity.Id;
            _SelectedItem.modifiedOn = DateTime.Now;
            // A saveType other than 1, 2 or 3 writes nothing to the database but still stamps
            // modifiedBy and modifiedOn on the in-memory item and reloads the lists.
            if (saveType == 1)
                _SelectedItem.Id = Convert.ToInt64(Connection.Insert(_SelectedItem));
            if (saveType == 2)
                SimpleCRUD.Update(Connection, _SelectedItem);
            if (saveType == 3)
                Connection.Delete(_SelectedItem);
            // Rebuilds LedgerColl and GroupColl as new lists, which raises their change
            // notifications so bound controls refresh.
            onLoad();
        }
    }
}
