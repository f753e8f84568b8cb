/*
 * Maintains ledger heads for one kind of party, chosen by UserType: traders, customers or cash
 * accounts, each tied to an account group id held by Utility. onLoad lists the heads of that group
 * sorted by name, and SaveTraders inserts, updates or deletes the selected head inside a
 * transaction and then reloads. IsTraderExistInInvoice counts the purchase, sales and cashbook
 * rows that reference a head. UserType must be set before onLoad.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight;
using Business.Entities.Entities;
using static InventoryPlus.Library.Utility;
using Dapper;
using InventoryPlus.Library;
using System.Windows;
using GalaSoft.MvvmLight.Messaging;
using System.Windows.Controls;

namespace InventoryPlus.ViewModel
{
    public class TradersViewModel : ViewModelBase
    {
        private int _Errors;
        private bool _isDeleteBtnEnable;
        private List<Heads> _TranderColl = null;
        private Heads _SelectedItem = null;
        /// <summary>
        /// Decides which account group onLoad reads; a value with no branch there leaves
        /// TranderColl unchanged.
        /// </summary>
        public UserTypes UserType { get; set; }
        #region Constructor

        public TradersViewModel()
        {
            if (IsInDesignMode)
            {
            }
        }

        #endregion // Constructor



        #region UI Properties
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
        /// <summary>
        /// Unlike IsDeleteBtnEnable in ItemsGroupsViewModel, this setter applies no access-rights
        /// check.
        /// </summary>
        public bool isDeleteBtnEnable
        {
            get
            {
                return _isDeleteBtnEnable;
            }
            set
            {
                _isDeleteBtnEnable = value;
                RaisePropertyChanged("isDeleteBtnEnable");
            }

        }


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
        /// <summary>
        /// Assigning null keeps the previous selection; delete is enabled only for a head with Id
        /// &gt; 0, one already stored.
        /// </summary>
        public Heads SelectedItem
        {
            get
            {
                return _SelectedItem;
            }
            set
            {
                if (value != null)
                {
                    _SelectedItem = value;
                    if (_SelectedItem.Id > 0)
                    {
                        isDeleteBtnEnable = true;
                    }
                    else
                        isDeleteBtnEnable = false;
                    RaisePropertyChanged("isDeleteBtnEnable");
                }

                RaisePropertyChanged("SelectedItem");
            }
        }
        #endregion // UI Properties

        public void onLoad()
        {
            var Connection = DBHelper.Instance.DbConnection;
                // Trader maps to TradeCreditor, Customer to TradeDebtor and Case_In_Hand to
                // CashAccount, and each list is sorted by name.
                if (UserType == UserTypes.Trader)
                    TranderColl = Connection.GetList<Heads>(new { Group_Id = Utility.Instance.TradeCreditor }).OrderBy(s => s.name).ToList();
                else if (UserType == UserTypes.Customer)
                    TranderColl = Connection.GetList<Heads>(new { Group_Id = Utility.Instance.TradeDebtor }).OrderBy(s => s.name).ToList();
                else if (UserType == UserTypes.Case_In_Hand)
                    TranderColl = Connection.GetList<Heads>(new { Group_Id = Utility.Instance.CashAccount }).OrderBy(s => s.name).ToList();
            // After every load, delete stays disabled until a stored head is selected.
            isDeleteBtnEnable = false;
        }

        /// <summary>
        /// Each out value is a count(*) result, which always yields exactly one row. The purchase
        /// count leaves out rows whose type is 'O', and Ledger counts cashbook rows. All three
        /// being zero means no such rows reference the head.
        /// </summary>
        public void IsTraderExistInInvoice(long Id, out long purchase, out long sales,out long Ledger)
        {
            var Connection = DBHelper.Instance.DbConnection;
            purchase = Connection.Query<long>("select count(*) from Purchase_header where Head_Id=@Head_Id and type!='O'", new { Head_Id = Id }).ToArray()[0];
            sales = Connection.Query<long>("select count(*) from Sales_header where Head_Id=@Head_Id", new { Head_Id = Id }).ToArray()[0];
            Ledger = Connection.Query<long>("select count(*) from cashbook where Head_Id=@Head_Id", new { Head_Id = Id }).ToArray()[0];
        }
        public void SaveTraders(int saveType)
            {
                var Connection = DBHelper.Instance.DbConnection;
            // Before any branch runs, head is copied from name so both columns hold the same text
            // on save; this is skipped when name is null.
            if(_SelectedItem!=null && _SelectedItem.name != null)
            {
                _SelectedItem.head = _SelectedItem.name;
            }
                //Save
                if (saveType == 1 && _SelectedItem != null)
                {
                    using (var transaction = Connection.BeginTransaction())
                    {
                        try
                        {
                            // Create and edit stamp the current identity and local time; delete
                            // does not.
                            _SelectedItem.modifiedBy = Utility.Instance.Identity.Id;
                            _SelectedItem.modifiedOn = DateTime.Now;
                            // The new key is written back onto the selection before onLoad
                            // refreshes the list.
                            _SelectedItem.Id = Convert.ToInt64(Connection.Insert(_SelectedItem));
                            transaction.Commit();
                            onLoad();
                        }
                        catch (Exception)
                        {
                            // Rolls back and rethrows; onLoad runs only after a successful commit.
                            transaction.Rollback();
                            throw;
                        }

                    }

                }
                //Update
                if (saveType == 2 && _SelectedItem != null)
                {
                    using (var transaction = Connection.BeginTransaction())
                    {
                        try
                        {
                            _SelectedItem.modifiedBy = Utility.Instance.Identity.Id;
                            _SelectedItem.modifiedOn = DateTime.Now;
                            SimpleCRUD.Update(Connection, _SelectedItem);
                            transaction.Commit();
                            onLoad();
                        }
                        catch (Exception)
                        {
                            transaction.Rollback();
                            throw;
                        }

                    }
                }
                //Delete
                if (saveType == 3 && _SelectedItem != null)
                {
                    using (var transaction = Connection.BeginTransaction())
                    {
                        try
                        {
                            // Deletes by passing the whole entity, then reloads the list, which
                            // also disables delete again.
                            Connection.Delete(_SelectedItem);
                            transaction.Commit();
                            onLoad();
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
