/*
 * View model for a purchase-bill screen that holds one bill header and its editable line items,
 * and tells the bound view about each change. The constructor and ClearScreen start a blank bill,
 * and onLoad also reloads the trader list. Choosing a trader stamps its Id onto the header, and
 * loadPurchase then uses bill number, date, trader and PurchaseType to pull any stored bill and
 * its lines. The row-editing methods all act on the row at SelectedIndex, filling rates from the
 * shared item catalogue or from an earlier stored line with the same batch. Save rewrites or
 * removes the stored bill inside one transaction and then resets the screen.
 */
namespace InventoryPlus.ViewModel
{
    #region using directives





    using Business.Entities.Entities;

    using GalaSoft.MvvmLight;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Data;
    using System.Data.SQLite;
    using System.Linq;
    using Common.Utilities;
    using System;
    using Dapper;
    using InventoryPlus.Library;

    #endregion

    public class PurchaseViewModel : ViewModelBase
    {
        #region Fields 

        private List<Items> _Items;
        private List<Item_groups> _ItemsGroups;
        private List<unit_type> _UnitType;
        private Heads _SelectedTrader;
        private int _SelectedIndex;
        private Purchase_header _SelectedPurchase;
        private ObservableCollection<Purchase_invoice> _PurchaseInvoice;
        private int _Errors;
        private bool _isDeleteBtnEnable;
        private bool _isSaveBtnEnable;
        private bool _ShowExpireDate;
        private List<Heads> _TranderColl;
        #endregion

        /// <summary>
        /// In design mode it returns before ClearScreen, so Utility.Instance is not read.
        /// </summary>
        public PurchaseViewModel()
        {
            if (IsInDesignMode)
            {
                return;
            }
            ClearScreen();
        }
        #region Properties
        public bool IsNew { get; set; }
        /// <summary>
        /// These pass-throughs keep no copy, so each read returns whatever list or settings
        /// Utility.Instance holds at that moment.
        /// </summary>
        public defaults DefaultSettings { get { return Utility.Instance.DefaultSettings; } }
        public string PurchaseType { get; set; }
        public List<Items> ItemsColl { get { return Utility.Instance.ItemsColl; } }
        public List<Item_groups> ItemsGroups { get { return Utility.Instance.ItemsGroups; } }
        public List<unit_type> UnitType { get { return Utility.Instance.UnitType; } }
        public Heads SelectedTrader
        {
            get { return _SelectedTrader; }
            // A null value keeps the previous trader but still raises the notification. A non-null
            // value copies its Id into the header, which Save relies on to give inserted rows the
            // same Head_Id that its delete filter matches through SelectedTrader.Id.
            set
            {
                if (value != null)
                {
                    _SelectedTrader = value;
                    SelectedPurchaseHeader.Head_Id = value.Id;
                }
                RaisePropertyChanged("SelectedTrader");
            }
        }

        public int SelectedIndex
        {
            get { return _SelectedIndex; }
            // -1, which a list control reports when nothing is selected, is ignored and the last
            // index is kept. The check Count - SelectedIndex > 0 means the index is below Count:
            // with 3 rows, index 2 gives 1 and passes, while index 3 gives 0 and fails. This
            // setter only turns the delete button on, and only for a row whose Item_Id is above
            // zero.
            set
            {
                if (value != -1)
                {
                    _SelectedIndex = value;
                    if (PurchaseInvoice.Count > 0 && _SelectedIndex >= 0 && (PurchaseInvoice.Count - SelectedIndex) > 0 && PurchaseInvoice[_SelectedIndex].Item_Id > 0)
                    {
                        isDeleteBtnEnable = true;
                        RaisePropertyChanged("isDeleteBtnEnable");
                    }
                }
                RaisePropertyChanged("SelectedIndex");
            }
        }

        public Purchase_header SelectedPurchaseHeader
        {
            get { return _SelectedPurchase; }
            // As with SelectedTrader, null is ignored, so once the constructor has run the header
            // stays non-null.
            set
            {
                if (value != null)
                {
                    _SelectedPurchase = value;
                }
                RaisePropertyChanged("SelectedPurchaseHeader");
            }
        }
        public ObservableCollection<Purchase_invoice> PurchaseInvoice
        {
            get { return _PurchaseInvoice; }
            set
            {
                _PurchaseInvoice = value;
                RaisePropertyChanged("PurchaseInvoice");
            }
        }
        public int Errors { get { return _Errors; } set { _Errors = value; RaisePropertyChanged("Errors"); } }
        public bool isDeleteBtnEnable { get { return _isDeleteBtnEnable; } set { _isDeleteBtnEnable = value; RaisePropertyChanged("isDeleteBtnEnable"); } }
        public bool isSaveBtnEnable { get { return _isSaveBtnEnable; } set { _isSaveBtnEnable = value; RaisePropertyChanged("isSaveBtnEnable"); } }

        public bool ShowExpireDate { get { return _ShowExpireDate; } set { _ShowExpireDate = value; RaisePropertyChanged("ShowExpireDate"); } }
        public List<Heads> TranderColl
        {
            get
            {
                return _TranderColl;
            }
            set
            {
                _TranderColl = value;
                RaisePropertyChanged("TranderColl");
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Starts a new bill dated at the login date, with an empty bill number and the current
        /// user as modifier. It then fills TranderColl from a TradersViewModel loaded with UserType
        /// Trader.
        /// </summary>
        public void onLoad()
        {
            SelectedPurchaseHeader = new Purchase_header { bill_dt=Utility.Instance.LoginDate,  bill_no = "", modifiedBy = Utility.Instance.Identity.Id };
            PurchaseInvoice = new ObservableCollection<Purchase_invoice>();
            PurchaseInvoice.Clear();

            TradersViewModel t = new TradersViewModel();
            t.UserType = Utility.UserTypes.Trader;
            t.onLoad();
            TranderColl = t.TranderColl;
            RaisePropertyChanged("TranderColl");
        }


        /// <summary>
        /// SelectedTrader and bill_no must be non-null, since both are dereferenced here. bill_no
        /// is uppercased because Save stores it that way, and date() on both sides ignores any time
        /// of day. When a match exists, the header is replaced and the lines are fetched with the
        /// same filter, because Save stamps each line with the header's bill_no, bill_dt, Head_Id
        /// and type. When none exists, only the lines are cleared and the typed header stays for a
        /// new entry.
        /// </summary>
        public void loadPurchase()
        {
            var _conn = DBHelper.Instance.DbConnection;
            const string billFilter = "where bill_no = @bill_no and date(bill_dt)=date(@bill_dt) and Head_Id=@Head_Id and type=@type";
            var retVal = _conn.RecordCount<Purchase_header>(billFilter,
                new { bill_no = SelectedPurchaseHeader.bill_no.ToUpper(), bill_dt = SelectedPurchaseHeader.bill_dt.ConvertToDbStringDateOnly(), Head_Id = SelectedTrader.Id, type = PurchaseType });
            if (retVal > 0)
            {
                SelectedPurchaseHeader = _conn.GetList<Purchase_header>(billFilter,
                    new { bill_no = SelectedPurchaseHeader.bill_no.ToUpper(), bill_dt = SelectedPurchaseHeader.bill_dt.ConvertToDbStringDateOnly(), Head_Id = SelectedTrader.Id, type = PurchaseType }).FirstOrDefault();
                // The line query uses the stored bill_no as is, since it was saved already
                // uppercased.
                if (SelectedPurchaseHeader.bill_no != null)
                {
                    PurchaseInvoice = new ObservableCollection<Purchase_invoice>(_conn.GetList<Purchase_invoice>(billFilter,
                        new { bill_no = SelectedPurchaseHeader.bill_no, bill_dt = SelectedPurchaseHeader.bill_dt.ConvertToDbStringDateOnly(), Head_Id = SelectedTrader.Id, type = PurchaseType }));
                    RaisePropertyChanged("PurchaseInvoice");
                }
                return;
            }
            PurchaseInvoice.Clear();
            
        }

    
        /// <summary>
        /// Unlike onLoad, this leaves the trader list alone, resets Head_Id to 0 and particular to
        /// empty, and leaves bill_no unset.
        /// </summary>
        public void ClearScreen()
        {
            PurchaseInvoice = new ObservableCollection<Purchase_invoice>();
            SelectedPurchaseHeader = new Purchase_header { bill_dt = Utility.Instance.LoginDate, Head_Id = 0, particular = "" };
            RaisePropertyChanged("PurchaseInvoice");
            RaisePropertyChanged("SelectedPurchaseHeader");
        }

        public void Refresh()
        {
            onLoad();
        }

        /// <summary>
        /// Inserting at index 0 puts the newest blank row on top. The parameter, not the
        /// PurchaseType property, goes onto the row and the header type. Save deletes by the
        /// property but stamps lines with the header type, so the two are expected to match.
        /// </summary>
        public void AddNewPurchaseInvoice(string PurchaseType)
        {
            _PurchaseInvoice.Insert(0, new Purchase_invoice
            {
                Item_Id = 0,
                type = PurchaseType,
                qty = 0
            });
            RaisePropertyChanged("PurchaseInvoice");
            SelectedPurchaseHeader.type = PurchaseType;
            SelectedPurchaseHeader.modifiedBy = Utility.Instance.Identity.Id;
        }
        /// <summary>
        /// ShowExpireDate is reset first, so an unknown Id leaves it false and the row unchanged.
        /// For a known item, lc and rate both take the selling rate and qty defaults to the item's
        /// purchase unit. The expiry column shows only when the item's group, matched by name, has
        /// show_expiredt true. A missing group yields null, which compares as false.
        /// </summary>
        public void RefreshPurchaseInvoiceItem(long Id)
        {
            ShowExpireDate = false;
            var selectedItm = ItemsColl.Where(s => s.Id == Id).FirstOrDefault();
            if (selectedItm != null)
            {
                var invItm = PurchaseInvoice[SelectedIndex];
                if (invItm != null)
                {
                    invItm.lc = selectedItm.selling_rate;
                    invItm.mrp = selectedItm.mrp;
                    invItm.rate = selectedItm.selling_rate;
                    invItm.qty = selectedItm.purchase_unit;
                    invItm.vat_per = selectedItm.vat;
                    ShowExpireDate = ItemsGroups.Where(s=>s.group_name ==selectedItm.gpname).FirstOrDefault()?.show_expiredt == true;
                }
                RaisePropertyChanged("PurchaseInvoice");
            }
        }

        /// <summary>
        /// Copies lc, mrp, rate, qty and VAT from the first stored line with the same Item_Id and
        /// batch_no, then recomputes the totals. For example, qty 10 and lc 25 give amount 250, and
        /// vat_per 5 then gives vat_amt 12.5. It returns false and leaves the row untouched when no
        /// stored line matches.
        /// </summary>
        public bool ValidateBatchNumberItem()
        {
            var invItm = PurchaseInvoice[SelectedIndex];
            Purchase_invoice pInv = DBHelper.Instance.DbConnection.GetList<Purchase_invoice>(new { Item_Id = invItm.Item_Id, batch_no = invItm.batch_no }).FirstOrDefault();
            if (pInv != null)
            {
                invItm.lc = pInv.lc;
                invItm.mrp = pInv.mrp;
                invItm.rate = pInv.rate;
                invItm.qty = pInv.qty;
                invItm.vat_per = pInv.vat_per;
                invItm.amount = invItm.qty * invItm.lc;
                invItm.vat_amt = (invItm.amount * invItm.vat_per) / 100;
                RaisePropertyChanged("PurchaseInvoice");
            }
            else
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Unlike ValidateBatchNumberItem, this counts the trimmed batch number across all items.
        /// If any stored line already uses it, the row's batch_no is blanked and true is returned.
        /// batch_no must be non-null for Trim.
        /// </summary>
        public bool ValidateBatchNumberExists()
        {
            var invItm = PurchaseInvoice[SelectedIndex];
            var retVal =DBHelper.Instance.DbConnection.Query<long>("select count(*) from Purchase_invoice where batch_no=@batch_no", new { batch_no = invItm.batch_no.Trim() }).ToArray();
            if (retVal[0] > 0)
            {
                invItm.batch_no = "";
                RaisePropertyChanged("PurchaseInvoice");
                return true;
            }
            else
            {
                return false; 
            }
        }
        /// <summary>
        /// saveType 1 replaces the stored bill and saveType 2 deletes it, while any other value
        /// does nothing. Both paths delete by bill number, date, SelectedTrader.Id and
        /// PurchaseType, roll back and rethrow on any exception so the caller sees it, and call
        /// onLoad after commit to start a blank bill.
        /// </summary>
        public void Save(int saveType)
        {
            var conn = DBHelper.Instance.DbConnection;
            if (saveType == 1 && _SelectedPurchase != null)
            {
                using (var trans = conn.BeginTransaction())
                {
                    try
                    {
                        SelectedPurchaseHeader.modifiedBy = Utility.Instance.Identity.Id;
                        SelectedPurchaseHeader.modifiedOn = System.DateTime.Now;
                        conn.Execute("delete from  Purchase_header where bill_no = @bill_no and date(bill_dt)=date(@bill_dt) and Head_Id=@Head_Id and type=@type",
                            new { bill_no = SelectedPurchaseHeader.bill_no.ToUpper(), bill_dt = SelectedPurchaseHeader.bill_dt.ConvertToDbStringDateOnly(), Head_Id = SelectedTrader.Id, type = PurchaseType });

                        conn.Execute("delete from  Purchase_invoice where bill_no = @bill_no and date(bill_dt)=date(@bill_dt) and Head_Id=@Head_Id and type=@type",
                            new { bill_no = SelectedPurchaseHeader.bill_no.ToUpper(), bill_dt = SelectedPurchaseHeader.bill_dt.ConvertToDbStringDateOnly(), Head_Id = SelectedTrader.Id, type = PurchaseType });
                        // Header and line Ids are zeroed so every row is inserted afresh after the
                        // delete, rather than matched to its old key.
                        SelectedPurchaseHeader.Id = 0;
                        SelectedPurchaseHeader.bill_no = SelectedPurchaseHeader.bill_no.ToUpper();
                        PurchaseInvoice.ToList().ForEach(s =>
                        {
                            // Each line takes the header's trader, uppercased bill number, date
                            // without time and type, so loadPurchase's filter finds it again. The
                            // batch date is set to the bill date.
                            s.Head_Id = SelectedPurchaseHeader.Head_Id;
                            s.bill_no = SelectedPurchaseHeader.bill_no.ToUpper();
                            s.bill_dt = SelectedPurchaseHeader.bill_dt.Date;
                            s.batch_dt = SelectedPurchaseHeader.bill_dt.Date;
                            s.type = SelectedPurchaseHeader.type;
                            s.Id = 0;
                        });
                        conn.Insert(SelectedPurchaseHeader);
                        foreach (var lineItm in PurchaseInvoice)
                        {
                            conn.Insert(lineItm);
                        }
                        trans.Commit();
                        onLoad();
                    }
                    catch (Exception)
                    {
                        trans.Rollback();
                        throw;
                    }
                }
            }
            if (saveType == 2 && _SelectedPurchase != null)
            {
                using(var trans = conn.BeginTransaction())
                {
                    try
                    {
                        conn.Execute("delete from  Purchase_header where bill_no = @bill_no and date(bill_dt)=date(@bill_dt) and Head_Id=@Head_Id and type=@type",
                            new { bill_no = SelectedPurchaseHeader.bill_no.ToUpper(), bill_dt = SelectedPurchaseHeader.bill_dt.ConvertToDbStringDateOnly(), Head_Id = SelectedTrader.Id, type = PurchaseType });

                        conn.Execute("delete from  Purchase_invoice where bill_no = @bill_no and date(bill_dt)=date(@bill_dt) and Head_Id=@Head_Id and type=@type",
                            new { bill_no = SelectedPurchaseHeader.bill_no.ToUpper(), bill_dt = SelectedPurchaseHeader.bill_dt.ConvertToDbStringDateOnly(), Head_Id = SelectedTrader.Id, type = PurchaseType });
                        trans.Commit();
                        onLoad();
                    }
                    catch (Exception)
                    {
                        trans.Rollback();
                        throw;
                    }
                }

            }



        }


        #endregion

    }
}
