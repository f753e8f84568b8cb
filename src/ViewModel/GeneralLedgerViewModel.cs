/*
 * Loads ledger heads and head groups from the database and builds a flat list of cashbook rows for
 * a chosen set of heads and a date range, exposing each list through change-notifying properties
 * for binding. GetAllLedgersDetails looks heads and groups up by id in HeadsColl and GroupColl, so
 * LoadContent must have filled them first. ShowOnlyBalance switches from per-transaction rows to
 * one balance row per head, and IncludeAllZeroLedger keeps rows that would otherwise be dropped as
 * zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using C1.WPF.DataGrid;
using InventoryPlus;
using InventoryPlus.Library;
using System.Windows;
using Business.Entities;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Drawing.Printing;
using InventoryPlus.Helpers;
using InventoryPlus.Views;
using MessageBox = System.Windows.MessageBox;
using PaymentModes = Business.Entities.PaymentModes;
using ComboBox = System.Windows.Controls.ComboBox;
using Dapper;
using Entities = Business.Entities.Entities;
using LocalResources;
using System.Data;
using Common.Utilities;
namespace InventoryPlus.ViewModel
{
    public class GeneralLedgerViewModel : ViewModelBase
    {
        private List<Entities.Heads> _HeadsColl;

        public List<Entities.Heads> HeadsColl
        {
            get { return _HeadsColl; }
            set { _HeadsColl = value; RaisePropertyChanged("HeadsColl"); }
        }
        private List<Entities.Heads_groups> _GroupColl;

        public List<Entities.Heads_groups> GroupColl
        {
            get { return _GroupColl; }
            set { _GroupColl = value; RaisePropertyChanged("GroupColl"); }
        }
        private List<Entities.cashbook> _TransactionsColl;

        public List<Entities.cashbook> TransactionsColl
        {
            get { return _TransactionsColl; }
            set { _TransactionsColl = value; RaisePropertyChanged("TransactionsColl"); }
        }
        private bool _IncludeAllZeroLedger;
        public bool IncludeAllZeroLedger
        {
            get { return _IncludeAllZeroLedger; }
            set { _IncludeAllZeroLedger = value; RaisePropertyChanged("IncludeAllZeroLedger"); }
        }
        private bool _ShowOnlyBalance;
        public bool ShowOnlyBalance
        {
            get { return _ShowOnlyBalance; }
            set { _ShowOnlyBalance = value; RaisePropertyChanged("ShowOnlyBalance"); }
        }
        /// <summary>
        /// Loading is skipped in the designer, so no database call runs there.
        /// </summary>
        public GeneralLedgerViewModel()
        {
            if (IsInDesignMode)
                return;
            LoadContent();
        }
        /// <summary>
        /// Each call replaces both lists with fresh database reads.
        /// </summary>
        public void LoadContent()
        {
            HeadsColl = DBHelper.Instance.DbConnection.GetList<Entities.Heads>().ToList();
            GroupColl = DBHelper.Instance.DbConnection.GetList<Entities.Heads_groups>().ToList();
        }
        public void GetAllLedgersDetails(IEnumerable<long> heads, DateTime fromDate, DateTime toDate)
        {
            // A new list replaces the previous result on every call; only this assignment raises a
            // change notification, while the later Add and AddRange calls do not.
            TransactionsColl = new List<Entities.cashbook>();
            foreach (long id in heads)
            {
                if (!ShowOnlyBalance)
                {
                    // The head is found by id in HeadsColl; an id missing from that list passes
                    // null to getLedgerTransactions.
                    var TransactionsCollFound = ValuePlusFunc.getLedgerTransactions(HeadsColl.Where(s => s.Id == id).FirstOrDefault(), fromDate, toDate);
                    if (TransactionsCollFound != null && TransactionsCollFound.Count > 0)
                    {
                        // Group_Id is matched by substring on its text, so group 12 matches an
                        // entry of "1" as well as "12"; matching rows get their particular
                        // rewritten with the voucher number and the head name of the row's
                        // Head_Id.
                        TransactionsCollFound.Where(s => s.vratype == "IP" && Library.Utility.Instance.LedgerExtractonFromTransactions.Any(val => s.Group_Id.Value.ToString().Contains(val))).ForEach(s => s.particular = "P. Inv No. " + s.vrano + ", Party: " + HeadsColl.Where(hds => hds.Id == s.Head_Id).FirstOrDefault().head);
                        TransactionsCollFound.Where(s => s.vratype == "IR" && Library.Utility.Instance.LedgerExtractonFromTransactions.Any(val => s.Group_Id.Value.ToString().Contains(val))).ForEach(s => s.particular = "P. R. Inv No. " + s.vrano + ", Party: " + HeadsColl.Where(hds => hds.Id == s.Head_Id).FirstOrDefault().head);
                       // S and C rows get a label only when particular is empty, so existing text
                       // is kept.
                       TransactionsCollFound.Where(s => s.vratype == "S" && string.IsNullOrEmpty(s.particular)).ForEach(s => s.particular = LabelResources.Sales_Bill_No + " " + s.vrano);
                        TransactionsCollFound.Where(s => s.vratype == "C" && string.IsNullOrEmpty(s.particular)).ForEach(s => s.particular = LabelResources.Sales_Return + " " + s.vrano);
                        // The zero filter runs only when the head has at most one row; a head with
                        // three rows keeps all three even if some are zero.
                        if (!IncludeAllZeroLedger && TransactionsCollFound.Count <= 1)
                        {
                            TransactionsCollFound = TransactionsCollFound.Where(s => s.debit != 0 || s.credit != 0 || s.balance != 0).ToList();
                        }
                        TransactionsColl.AddRange(TransactionsCollFound);
                    }
                }
                // This is a separate check, not an else, so the two branches are exclusive only
                // because both read the same flag.
                if (ShowOnlyBalance)
                {

                    Entities.Heads headLedger = HeadsColl.Where(s => s.Id == id).FirstOrDefault();
                    Entities.cashbook item = ValuePlusFunc.getLedgerBalance(headLedger);
                    item.Head = headLedger.head;
                    item.Head_Id = headLedger.Id;
                    item.Group_Id = headLedger.Group_Id;
                    item.Group_Name = GroupColl.Where(s => s.Id == headLedger.Group_Id).FirstOrDefault().Group_Name;
                    if (!IncludeAllZeroLedger)
                    {
                        // The row is kept only when credit plus debit plus balance is above zero;
                        // a balance of -50 with no movement sums to -50 and is skipped.
                        if (!(item.credit + item.debit + item.balance > 0))
                            continue;
                    }
                    TransactionsColl.Add(item);
                }
            }
        }
    }
}
