/*
 * Loads item groups, unit types, stock-type choices and the purchase and sales ledger lists into
 * bindable properties, and saves creates, edits and deletes of the selected group or unit inside
 * transactions. The two load methods fill the lists only for users with MasterEntryContributor or
 * MasterEntryView rights, copy them into the shared Utility.Instance caches, and then reset the
 * selection to a new blank entity. The selection setters recompute IsDeleteBtnEnable, and that
 * setter forces false for users without contributor rights. SaveGroup and SaveUnit act on whatever
 * is currently selected, so the view must set the selection before calling them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight;
using Business.Entities.Entities;
using InventoryPlus.DataSet;
using Common.Utilities;
using static InventoryPlus.Library.Utility;
using Dapper;
using System.Data.SQLite;
using InventoryPlus.Library;
using System.Windows;
using GalaSoft.MvvmLight.Messaging;

namespace InventoryPlus.ViewModel
{
    public class ItemsGroupsViewModel : ViewModelBase
    {
        #region Private Memeber

        List<Item_groups> _ItemsGroups = null;
        private List<unit_type> _UnitType = null;
        private List<ChoiceList> _StockType = null;
        private Item_groups _SelectedGroupItem = null;
        private unit_type _SelectedUnitItem = null;
        private int _Errors;
        private int _UnitErrors;
        private List<Heads> _PurchaseLedgerColl = null;
        private List<Heads> _SalesLedgerColl = null;
        /// <summary>
        /// Backing field for IsDeleteBtnEnable; it is only written through that setter, so the
        /// access check always applies.
        /// </summary>
        private bool _isDeleteBtnEnable;
        #endregion
        #region Constructor

        public ItemsGroupsViewModel()
        {
            if (IsInDesignMode)
            {
            }
        }

        #endregion // Constructor
        #region UI Properties
        public List<Item_groups> ItemsGroups
        {
            get
            {
                return _ItemsGroups;
            }
            set
            {
                _ItemsGroups = value;
                RaisePropertyChanged("ItemsGroups");
            }
        }
        public List<unit_type> UnitType
        {
            get
            {
                return _UnitType;
            }
            set
            {
                _UnitType = value;
                RaisePropertyChanged("UnitType");
            }
        }
        public List<ChoiceList> StockType
        {
            get
            {
                return _StockType;
            }
            set
            {
                _StockType = value;
                RaisePropertyChanged("StockType");
            }
        }
        public List<Heads> PurchaseLedgerColl
        {
            get
            {
                return _PurchaseLedgerColl;
            }
            set
            {
                _PurchaseLedgerColl = value;
                RaisePropertyChanged("PurchaseLedgerColl");
            }
        }
        public List<Heads> SalesLedgerColl
        {
            get
            {
                return _SalesLedgerColl;
            }
            set
            {
                _SalesLedgerColl = value;
                RaisePropertyChanged("SalesLedgerColl");
            }
        }
        /// <summary>
        /// Assigning null keeps the previous selection but still raises the change notification.
        /// Delete is enabled only for a group with Id &gt; 0, a row already stored; a new blank
        /// group has Id 0, so delete stays disabled.
        /// </summary>
        public Item_groups SelectedGroupItem
        {
            get
            {
                return _SelectedGroupItem;
            }
            set
            {
                if (value != null)
                {
                    _SelectedGroupItem = value;
                    IsDeleteBtnEnable = false;
                    if (_SelectedGroupItem.Id > 0)
                    {
                        IsDeleteBtnEnable = true;
                        RaisePropertyChanged("IsDeleteBtnEnable");
                    }

                }
                RaisePropertyChanged("SelectedGroupItem");
            }
        }
        public unit_type SelectedUnitItem
        {
            get
            {
                return _SelectedUnitItem;
            }
            set
            {
                if (value != null)
                {
                    _SelectedUnitItem = value;

                    IsDeleteBtnEnable = false;
                    // A unit counts as deletable when its type text is non-empty, and that text is
                    // mirrored into SelectedUnitType. For example, type "kg" enables delete and
                    // sets SelectedUnitType to "kg"; the blank unit from onLoadUnitType has a null
                    // type, so delete stays off and SelectedUnitType becomes "".
                    if (_SelectedUnitItem.type != null && _SelectedUnitItem.type.Length > 0)
                    {
                        IsDeleteBtnEnable =true;
                        SelectedUnitType = _SelectedUnitItem.type;
                        RaisePropertyChanged("IsDeleteBtnEnable");
                    }
                    else
                        SelectedUnitType = "";

                }

                RaisePropertyChanged("SelectedUnitItem");
            }
        }
        /// <summary>
        /// Plain auto-property that raises no change notification; in this class only the
        /// SelectedUnitItem setter writes it.
        /// </summary>
        public string SelectedUnitType
        {
            get; set;
        }
        public int Errors
        {
            get
            {
                return _Errors;
            }
            set
            {
                _Errors = value;
                RaisePropertyChanged("Errors");
            }
        }
        public int UnitErrors
        {
            get
            {
                return _UnitErrors;
            }
            set
            {
                _UnitErrors = value;
                RaisePropertyChanged("UnitErrors");
            }
        }
        public bool IsDeleteBtnEnable
        {
            get
            {
                return _isDeleteBtnEnable;
            }
            set
            {
                // Without MasterEntryContributor rights any requested value becomes false, so
                // view-only users never get an enabled delete button.
                if (!Utility.Instance.GrantAccess(AccessRights.MasterEntryContributor))
                {
                    _isDeleteBtnEnable = false;
                }
                else
                {
                    _isDeleteBtnEnable = value;
                }
                RaisePropertyChanged("IsDeleteBtnEnable");
            }
        }
        #endregion // UI Properties

        /// <summary>
        /// Stock-type choices are rebuilt on every call, whatever the user's rights. The database
        /// lists are refreshed only for users with rights; for anyone else they keep their previous
        /// values, which are null on the first load.
        /// </summary>
        public void onLoadItemsGroups()
        {
            // Each StockType enum member becomes a ChoiceList whose Id is the member's integer
            // value and whose DisplayName is its description text.
            StockType = Enum.GetValues(typeof(StockType)).Cast<StockType>().Select(_stockType => new ChoiceList { Id = (int)_stockType, DisplayName = _stockType.GetDescription() }).ToList();
            RaisePropertyChanged("StockType");
            if (Utility.Instance.GrantAccess(AccessRights.MasterEntryContributor) || Utility.Instance.GrantAccess(AccessRights.MasterEntryView))
            {
                var Connection = DBHelper.Instance.DbConnection;
                // The shared cache is replaced with a new list, and ItemsGroups points to that
                // same list instance rather than a copy.
                Utility.Instance.ItemsGroups = new List<Item_groups>(DBHelper.Instance.DbConnection.GetList<Item_groups>());
                ItemsGroups = Utility.Instance.ItemsGroups;
                // Purchase and sales ledger heads are filtered by the account group ids that
                // Utility holds.
                PurchaseLedgerColl = Connection.GetList<Heads>(new { Group_Id = Utility.Instance.AccountPurchase }).ToList();
                SalesLedgerColl = Connection.GetList<Heads>(new { Group_Id = Utility.Instance.AccountSales }).ToList();

            }
            // Resets the form to an unsaved group with both show flags off; its default Id of 0
            // keeps delete disabled.
            SelectedGroupItem = new Item_groups
            {
                show_expiredt = false,
                show_batchno = false
            };
            IsDeleteBtnEnable = false;
        }
        /// <summary>
        /// Items refer to their group by name text, so this counts Items rows whose gpname equals
        /// the trimmed name and returns true for any count above zero. GpName must not be null
        /// because it is trimmed. The name " Tools " matches "Tools".
        /// </summary>
        public bool GroupNameExistInItem(string GpName)
        {
            var Connection = DBHelper.Instance.DbConnection;
            // count(*) always returns exactly one row, so element [0] always exists.
            long result = Connection.Query<long>("select count(*) from Items where gpname=@gpNm", new { gpNm = GpName.Trim() }).ToArray()[0];
            if (result != 0)
                return true;
            else
                return false;

        }
        /// <summary>
        /// Same access gate as onLoadItemsGroups; units are sorted by type text ascending before
        /// they are cached and bound.
        /// </summary>
        public void onLoadUnitType()
        {
            if (Utility.Instance.GrantAccess(AccessRights.MasterEntryContributor) || Utility.Instance.GrantAccess(AccessRights.MasterEntryView))
            {
                Utility.Instance.UnitType = new List<unit_type>(DBHelper.Instance.DbConnection.GetList<unit_type>().OrderBy(s => s.type));
                UnitType = Utility.Instance.UnitType;
            }
            // The blank unit has a null type, so the setter disables delete and clears
            // SelectedUnitType.
            SelectedUnitItem = new unit_type { decimal_part = 0 };
            IsDeleteBtnEnable = false;
        }

        /// <summary>
        /// The save types that SaveGroup and SaveUnit take.
        /// </summary>
        public static class DBOperation
        {
            /// <summary>
            /// Values accepted by the saveType parameter; any other value makes SaveGroup or
            /// SaveUnit do nothing.
            /// </summary>
            public const int Create = 1, Edit = 2, Delete = 3;
        }

        /// <summary>
        /// At most one branch runs because each compares saveType to a different constant, and a
        /// null selection makes every branch a no-op. Create and delete reload the group list and
        /// reset the selection; edit leaves the bound list as it is.
        /// </summary>
        public void SaveGroup(int saveType)
        {
            //Save
            if (saveType == DBOperation.Create && _SelectedGroupItem != null)
            {
                var Connection = DBHelper.Instance.DbConnection;
                using (var transaction = Connection.BeginTransaction())
                {
                    try
                    {
                        // The key returned by Insert is written back onto the inserted object
                        // before the reload replaces the selection with a blank group.
                        _SelectedGroupItem.Id = Convert.ToInt64(Connection.Insert(_SelectedGroupItem));
                        transaction.Commit();
                        onLoadItemsGroups();
                    }
                    catch (Exception)
                    {
                        // Rolls back and rethrows so the caller sees the failure; the reload runs
                        // only after a successful commit.
                        transaction.Rollback();
                        throw;
                    }
                }
            }
            //Update
            if (saveType == DBOperation.Edit && _SelectedGroupItem != null)
            {
                var Connection = DBHelper.Instance.DbConnection;
                using (var transaction = Connection.BeginTransaction())
                {
                    try
                    {
                        // Renames the matching items before the group row itself changes, because
                        // the subquery reads the group's stored old name. If Update ran first, the
                        // subquery would return the new name and no item would be renamed.
                        // Renaming group 5 from "Tool" to "Tools" sets gpname to "Tools" on every
                        // item that had "Tool". Both statements share the transaction, so either
                        // both apply or neither does.
                        Connection.Execute("update Items set gpname=@group_name where gpname=(select group_name from Item_groups where Id=@Id)", new { _SelectedGroupItem.group_name, _SelectedGroupItem.Id });
                        SimpleCRUD.Update(Connection, _SelectedGroupItem);
                        transaction.Commit();
                    }
                    catch (Exception)
                    {
                        transaction.Rollback();
                        throw;
                    }
                }
                // Runs only after a commit, since a failure rethrows before this point; it
                // refreshes the shared items cache because item group names may have changed.
                Utility.Instance.ItemsColl = new List<Items>(Connection.GetList<Items>());
            }
            //Delete
            if (saveType == DBOperation.Delete && _SelectedGroupItem != null)
            {
                var Connection = DBHelper.Instance.DbConnection;
                using (var transaction = Connection.BeginTransaction())
                {
                    try
                    {
                        // Deletes by Id without checking whether items still carry this group's
                        // name; GroupNameExistInItem answers that question.
                        Connection.Delete<Item_groups>(_SelectedGroupItem.Id);
                        transaction.Commit();
                        onLoadItemsGroups();
                    }
                    catch (Exception)
                    {
                        transaction.Rollback();
                        throw;
                    }
                }
            }
        }
        /// <summary>
        /// Uses the same pattern as SaveGroup, but every successful branch reloads the unit list,
        /// so the selection resets to a blank unit after each operation.
        /// </summary>
        public void SaveUnit(int saveType)
        {
            var Connection = DBHelper.Instance.DbConnection;
            //Save
            if (saveType == DBOperation.Create && _SelectedUnitItem != null)
            {
                using (var transaction = Connection.BeginTransaction())
                {
                    try
                    {
                        Connection.Insert(_SelectedUnitItem);
                        transaction.Commit();
                        onLoadUnitType();
                    }
                    catch (Exception)
                    {
                        transaction.Rollback();
                        throw;
                    }

                }

            }
            //Update
            if (saveType == DBOperation.Edit && _SelectedUnitItem != null)
            {
                using (var transaction = Connection.BeginTransaction())
                {
                    try
                    {
                        SimpleCRUD.Update(Connection, _SelectedUnitItem);
                        transaction.Commit();
                        onLoadUnitType();
                    }
                    catch (Exception)
                    {
                        transaction.Rollback();
                        throw;
                    }

                }
            }
            //Delete
            if (saveType == DBOperation.Delete && _SelectedUnitItem != null)
            {
                using (var transaction = Connection.BeginTransaction())
                {
                    try
                    {
                        // Deletes by passing the whole entity rather than an Id.
                        Connection.Delete(_SelectedUnitItem);
                        transaction.Commit();
                        onLoadUnitType();
                    }
                    catch (Exception)
                    {
                        transaction.Rollback();
                        throw;
                    }
                }
            }
        }


    }
}
