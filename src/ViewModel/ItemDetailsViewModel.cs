/*
 * Backs an item master screen. It exposes the shared item, group and unit lists, tracks the
 * selected item, and keeps that item's opening stock in Purchase_invoice rows of type "O".
 * Selecting an item loads its stock according to its group's stock type. For batch groups this is
 * a list of opening rows; for quantity groups it is a summed quantity. Save then creates, edits or
 * deletes the item and its opening rows inside one transaction, rolling back and rethrowing on any
 * failure. After a create or delete, onLoad resets the screen to a blank item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dapper;
using Business.Entities.Entities;
using GalaSoft.MvvmLight;
using System.Collections.ObjectModel;
using InventoryPlus.Library;
using Common.Utilities;
using System.Data.SQLite;
using Business.Repository.Repositories;
using Business.Entities.ViewModel;
namespace InventoryPlus.ViewModel
{
    /// <summary>
    /// Cache fields for the lists are declared but unused. The list properties below read and write
    /// the Utility singleton instead, so any other screen using it sees the same collections.
    /// </summary>
    public class ItemDetailsViewModel:ViewModelBase
    {
        private List<Items> _Items;
        private List<Item_groups> _ItemsGroups;
        private List<unit_type> _UnitType;
        private Items _SelectedItem;
        private ObservableCollection<Purchase_invoice> _BatchWiseStock;
        private int _Errors;
        private bool _isDeleteBtnEnable;
        private List<Heads> _VatLedgerColl;
        public ItemDetailsViewModel()
        {
            // The designer gets no database access or defaults, so loading stops here when running
            // in design mode.
            if (IsInDesignMode)
                return;

            onLoad();
        }
        #region System Defaults list

        public List<Items> Items
        {
            get { return Utility.Instance.ItemsColl; }
            // The setter replaces the shared singleton list, not a local copy, so every other
            // consumer of Utility.Instance.ItemsColl sees the new list.
            set { Utility.Instance.ItemsColl = value; RaisePropertyChanged("Items"); }
        }
        public List<Item_groups> ItemsGroups
        {
            get { return Utility.Instance.ItemsGroups; }
            set { Utility.Instance.ItemsGroups = value; RaisePropertyChanged("ItemsGroups"); }
        }       
        public List<unit_type> UnitType
        {
            get { return Utility.Instance.UnitType; }
            set { Utility.Instance.UnitType = value; RaisePropertyChanged("UnitType"); }
        }        
        #endregion

        #region properties
        public Items SelectedItem
        {
            get { return _SelectedItem; }
            // A null assignment is ignored but still raises the change event, so a cleared grid
            // selection leaves the previous item in place.
            set
            {
                if (value != null)
                {
                    // The field must be set before GetStockInfo, because that method reads
                    // _SelectedItem for its null check and writes the summed quantity back into
                    // it.
                    _SelectedItem = value;
                    GetStockInfo(_SelectedItem);
                    // The delete button starts disabled and is enabled only for a saved item (Id >
                    // 0) when the user holds MasterEntryContributor rights. A new item, Id 0, can
                    // never be deleted.
                    isDeleteBtnEnable = false;

                    if (_SelectedItem.Id > 0)
                    {
                        if (!Utility.Instance.GrantAccess(Utility.AccessRights.MasterEntryContributor))
                        {
                            isDeleteBtnEnable = false;
                        }
                        else
                        {
                            isDeleteBtnEnable = true;
                        }
                        RaisePropertyChanged("isDeleteBtnEnable");
                    }
                }

                RaisePropertyChanged("SelectedItem");
            }
        }

        public ObservableCollection<Purchase_invoice> BatchWiseStock
        {
            get { return _BatchWiseStock; }
            set { _BatchWiseStock = value; RaisePropertyChanged("BatchWiseStock"); }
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
        public bool isDeleteBtnEnable
        {
            get { return _isDeleteBtnEnable; }
            set
            {
                _isDeleteBtnEnable = value;
                RaisePropertyChanged("isDeleteBtnEnable");
            }
        }
        public List<Heads> VatLedgerColl
        {
            get
            {
                return _VatLedgerColl;
            }
            set
            {
                _VatLedgerColl = value;
                RaisePropertyChanged("VatLedgerColl");
            }
        }
        #endregion
        public void onLoad()
        {
            // LoadDefaults may refresh the shared lists, which is why change notifications for
            // Items, ItemsGroups and UnitType are raised at the end.
            Library.Utility.Instance.LoadDefaults();


            // The VAT ledger list is queried only for users with contributor or view rights;
            // otherwise VatLedgerColl keeps its previous value, null on first load.
            if (InventoryPlus.Library.Utility.Instance.GrantAccess(InventoryPlus.Library.Utility.AccessRights.MasterEntryContributor) ||
                InventoryPlus.Library.Utility.Instance.GrantAccess(InventoryPlus.Library.Utility.AccessRights.MasterEntryView) )
            {

                var conn = DBHelper.Instance.DbConnection;

                VatLedgerColl = conn.GetList<Heads>(new { COA_Type = 42 }).ToList();
            }

            BatchWiseStock = new ObservableCollection<Purchase_invoice>();
            // Assigning a new Items runs the SelectedItem setter, which calls GetStockInfo. A
            // fresh item normally has no group name, so the batch list stays empty and the delete
            // button is disabled.
            SelectedItem = new Items();
            RaisePropertyChanged("Items");
            RaisePropertyChanged("ItemsGroups");
            RaisePropertyChanged("UnitType");
        }

        public void GetStockInfo(Items SelectedItem)
        {
            // The batch list is cleared first, so an item with no group, or a group that matches
            // nothing, shows no batch stock.
            BatchWiseStock = new ObservableCollection<Purchase_invoice>();
            if (_SelectedItem.gpname != null)
            {
                // Groups are matched by name ignoring case and surrounding spaces, so a group
                // named " Tablets" matches an item group of "TABLETS".
                var _ItemGroup = ItemsGroups.Where(s => s.group_name.ToUpper().Trim() == SelectedItem.gpname.ToUpper().Trim()).FirstOrDefault();
                if (_ItemGroup != null)
                {
                    var conn = DBHelper.Instance.DbConnection;
                    // The Batch and Quantity checks are independent. A group with any other stock
                    // type loads neither a batch list nor a quantity.
                    if (_ItemGroup.stock_type == (int)Library.Utility.StockType.Batch)
                    {                        
                        BatchWiseStock = new ObservableCollection<Purchase_invoice>(conn.GetList<Purchase_invoice>(new { Item_Id = SelectedItem.Id, type = "O" }).ToList());
                    }
                    if (_ItemGroup.stock_type == (int)Library.Utility.StockType.Quantity)
                    {
                        // SQL SUM over no rows yields NULL, so an item with no opening rows gets
                        // qty null rather than 0. For example, opening rows of 3 and 4 give qty 7.
                        var queryResult = conn.Query<decimal?>("select sum(qty) from Purchase_invoice where Item_Id = @Item_Id and type=@type",
                            new { Item_Id = SelectedItem.Id, type = "O" }).ToArray();
                        _SelectedItem.qty = queryResult[0];
                    }
                }
            }
        }

        /// <summary>
        /// Counts the selected item's purchase rows other than opening stock ("O") and its sales
        /// rows, returning both through the out parameters.
        /// </summary>
        public void IsItemExistInInvoice(long Id, out long purchase, out long sales)
        {
            var conn = DBHelper.Instance.DbConnection;
            purchase = conn.Query<long>("select count(*) from Purchase_invoice where Item_Id=@Item_Id and type!='O'", new { Item_Id = SelectedItem.Id }).ToArray()[0];
            sales = conn.Query<long>("select count(*) from Sales_invoice where Item_Id=@Item_Id", new { Item_Id = SelectedItem.Id }).ToArray()[0];
        }
        /// <summary>
        /// The save types that Save takes.
        /// </summary>
        public static class DBOperation
        {
            public const int Create = 1, Edit = 2, Delete = 3;
        }

        public void Save(int saveType)
        {

            // At most one of the three branches runs, because each checks a different saveType
            // value. Any other value does nothing.
            var conn = DBHelper.Instance.DbConnection;
            if (saveType == DBOperation.Create && _SelectedItem != null)
            {
                using (var tran = conn.BeginTransaction())
                {
                    try
                    {
                        _SelectedItem.modifiedBy = Utility.Instance.Identity.Id;
                        _SelectedItem.modifiedOn = DateTime.Now;

                        // The key returned by Insert becomes the item's Id, and the batch and
                        // opening rows below are linked to it.
                        _SelectedItem.Id = Convert.ToInt64(conn.Insert(_SelectedItem));

                        // A null group name on the item throws here, which rolls back the inserted
                        // item through the catch below.
                        var _ItemGroup = ItemsGroups.Where(s => s.group_name.ToUpper().Trim() == SelectedItem.gpname.ToUpper().Trim()).FirstOrDefault();
                        if (_ItemGroup != null)
                        {
                            if (_ItemGroup.stock_type == (int)Library.Utility.StockType.Batch)
                            {
                                // Every batch row is stamped with the new item Id and type "O",
                                // but only rows with a positive quantity and a non-empty batch
                                // number are written.
                                BatchWiseStock.ToList().ForEach(s => { s.Item_Id = SelectedItem.Id; s.type = "O"; });
                                var lstbatch = BatchWiseStock.Where(s => s.qty != null && s.batch_no != null).Where(s => s.qty > 0 && s.qty != null && s.batch_no.Length > 0);
                                foreach (var itm in lstbatch)
                                {
                                    conn.Insert(itm);
                                }

                            }

                            // A positive item quantity adds one more opening row, using the
                            // barcode as its batch number and the MRP as lc, rate and mrp. For
                            // example, qty 5 with MRP 20 stores qty 5 at rate 20.
                            if (SelectedItem.qty != null && SelectedItem.qty > 0)
                            {
                                // stock values
                                conn.Insert(new Purchase_invoice()
                                {
                                    Item_Id = SelectedItem.Id,
                                    qty = SelectedItem.qty,
                                    type = "O",
                                    batch_no = SelectedItem.barcode,
                                    lc = SelectedItem.mrp,
                                    rate = SelectedItem.mrp,
                                    mrp = SelectedItem.mrp
                                });
                            }
                        }
                        tran.Commit();

                        // After commit the screen is reset to a blank item and reloaded defaults,
                        // ready for the next entry.
                        onLoad();
                    }
                    catch (Exception)
                    {
                        tran.Rollback();
                        throw;
                    }
                }
            }
            if (saveType == DBOperation.Edit && _SelectedItem != null)
            {
                using (var tran = conn.BeginTransaction())
                {
                    try
                    {
                        _SelectedItem.modifiedBy = Utility.Instance.Identity.Id;
                        _SelectedItem.modifiedOn = DateTime.Now;
                        SimpleCRUD.Update(conn, SelectedItem);

                        var _ItemGroup = ItemsGroups.Where(s => s.group_name.ToUpper().Trim() == SelectedItem.gpname.ToUpper().Trim()).FirstOrDefault();
                        if (_ItemGroup != null)
                        {
                            // The old opening batch rows must be read before the delete below
                            // removes them; they are kept in memory for the comparison in the
                            // loop.
                            var oldBatchStockcoll = new ObservableCollection<Purchase_invoice>();
                            if (_ItemGroup.stock_type == (int)Library.Utility.StockType.Batch)
                            {
                                // Fetch old Batch stocks
                                oldBatchStockcoll = new ObservableCollection<Purchase_invoice>(conn.GetList<Purchase_invoice>(new {Item_Id = SelectedItem.Id,type="O"}).ToList());
                            }

                            // All opening rows for the item are deleted and rewritten from the
                            // current screen data, for both batch and quantity groups.
                            conn.Execute("delete from Purchase_invoice where Item_Id=@Item_Id and type='O'", new{Item_Id = SelectedItem.Id});

                            if (_ItemGroup.stock_type == (int)Library.Utility.StockType.Batch)
                            {

                                // A null bill number becomes an empty string and others are
                                // upper-cased, so the comparison with stored values below uses the
                                // normalised text.
                                BatchWiseStock.ToList().ForEach(s => { s.Item_Id = SelectedItem.Id; s.type = "O"; s.bill_no = s.bill_no == null ? "" : s.bill_no.ToUpper(); });
                            
                                var lstbatch = BatchWiseStock.Where(s => s.qty != null && s.batch_no != null).Where(s => s.qty > 0 && s.qty != null && s.batch_no.Length > 0);
                                foreach (var itm in lstbatch)
                                {
                                    if (itm.Id > 0)
                                    {
                                        var OldBatch = oldBatchStockcoll.Where(s => s.Id == itm.Id).FirstOrDefault();
                                        if (OldBatch != null)
                                        {
                                            // Sales are relinked only when the row existed before
                                            // and all four of batch number, batch date, bill
                                            // number and bill date are set.
                                            if (OldBatch.Id == itm.Id && itm.batch_no != null & itm.batch_dt != null && itm.bill_no != null && itm.bill_dt != null)
                                            {
                                                // If any of the four values changed, sales rows that
                                                // carried the old values are moved to the new ones.
                                                // Dates are compared by date only, so the sales stay
                                                // tied to the renamed batch.
                                                if (!(OldBatch.batch_no == itm.batch_no && OldBatch.batch_dt == itm.batch_dt &&
                                                    OldBatch.bill_no == itm.bill_no && OldBatch.bill_dt == itm.bill_dt))
                                                {
                                                    conn.Execute("update Sales_invoice set batch_no=@batch_no,batch_dt=date(@batch_dt),purchase_no=@purchase_no, purchase_dt=date(@purchase_dt)" +
                                                     " where Item_Id=@Item_Id and batch_no=@old_batch_no and date(batch_dt)=date(@old_batch_dt)" +
                                                     " and purchase_no=@old_purchase_no and date(purchase_dt)=date(@old_purchase_dt)",
                                                     new
                                                     {
                                                         batch_no = itm.batch_no,
                                                         batch_dt = itm.batch_dt.Value.ConvertToDbStringDateOnly(),
                                                         purchase_no = itm.bill_no,
                                                         purchase_dt = itm.bill_dt.Value.ConvertToDbStringDateOnly(),
                                                         Item_Id = itm.Item_Id,
                                                         old_batch_no = OldBatch.batch_no,
                                                         old_batch_dt = OldBatch.batch_dt.Value.ConvertToDbStringDateOnly(),
                                                         old_purchase_no = OldBatch.bill_no,
                                                         old_purchase_dt = OldBatch.bill_dt.Value.ConvertToDbStringDateOnly()
                                                     });
                                                }
                                            }
                                        }
                                        // The old row was deleted above, so the Id is reset to 0
                                        // and Insert writes the batch as a new row.
                                        itm.Id=0;
                                    }
                                    conn.Insert(itm);
                                }
                            }
                            // insert new stock
                            if (SelectedItem.qty != null && SelectedItem.qty > 0)
                            {
                                //stock values
                                conn.Insert(new Purchase_invoice()
                                {
                                    Item_Id = SelectedItem.Id,
                                    qty = SelectedItem.qty,
                                    type = "O",
                                    batch_no = SelectedItem.barcode,
                                    lc = SelectedItem.mrp,
                                    rate = SelectedItem.mrp,
                                    mrp = SelectedItem.mrp
                                });
                            }

                        }
                        tran.Commit();
                        // Unlike create and delete, an edit keeps the item selected and only
                        // reloads its stock from the database.
                        GetStockInfo(SelectedItem);
                    }
                    catch (Exception)
                    {
                        tran.Rollback();
                        throw;
                    }
                }

            }
            if (saveType == DBOperation.Delete && _SelectedItem != null)
            {
                using (var tran = conn.BeginTransaction())
                {
                    try
                    {

                        // Opening stock rows go first, then the item row. A failure in either
                        // rolls both back.
                        conn.Execute("delete from Purchase_invoice where Item_Id=@Item_Id and type='O'", new { Item_Id = SelectedItem.Id });

                        conn.Delete(SelectedItem);
                        tran.Commit();

                        // Reset after deletion, since the deleted item can no longer stay
                        // selected.
                        onLoad();
                    }
                    catch (Exception)
                    {
                        tran.Rollback();
                        throw;
                    }
                }
            }
        }

    }
}
