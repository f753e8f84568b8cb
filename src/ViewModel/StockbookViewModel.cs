/*
 * Backs a stock book report screen by filling bindable lists that the view displays. The
 * constructor starts a background load of parties, and the report methods fill the item stock,
 * invoice, expiry and summary lists. Item stock figures come from ValuePlusFunc, computed for the
 * whole range, per day, or per month or quarter. The invoice and expiry methods append a
 * caller-supplied condition to fixed SQL run over the shared DBHelper connection. The view is
 * notified when a list is reassigned; rows added to an existing list raise no notification.
 */
using Business.Entities.Entities;
using Common.Utilities;
using Dapper;
using InventoryPlus.DataSet;
using InventoryPlus.Helpers;
using InventoryPlus.Library;
using GalaSoft.MvvmLight.Messaging;
using System.Linq;
using System;
using Business.Entities.Enums;
using LocalResources;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Threading;
using System.Windows;

namespace InventoryPlus.ViewModel
{

    public class StockbookViewModel : GalaSoft.MvvmLight.ViewModelBase
    {

        /// <summary>
        /// Report rows. GetItemWiseStock replaces this list, GetMonthlyStock assigns an empty list
        /// and fills it in place, and GetAllItemsStock appends to whatever list is already
        /// assigned.
        /// </summary>
        List<Items_StockReports> _Items_StockReportsColl;
        List<Items> _ItemsColl;
        List<Item_groups> _ItemGroupsColl;
        List<Heads> _CustomerColl;
        List<Sales_invoice> _InvoiceColl;
        List<Purchase_invoice> _ExpiredItemColl;
        List<Stock_List> _StockSummaryColl;
        /// <summary>
        /// Only stored and notified here; no method in this class reads it.
        /// </summary>
        long? _SelectedItemId;
        bool _includeDetailedStock;


        public StockbookViewModel()
        {
            // In the designer, skip LoadContent so no database query or background task runs.
            if (IsInDesignMode)
                return;


            LoadContent();

        }

        /// <summary>
        /// Notification fires only on assignment, so callers that add rows in place must raise it
        /// themselves.
        /// </summary>
        public List<Items_StockReports> Items_StockReportsColl
        {
            get { return _Items_StockReportsColl; }
            set
            {
                _Items_StockReportsColl = value;
                RaisePropertyChanged("Items_StockReportsColl");
            }
        }

        public List<Items> ItemsColl
        {
            // ItemsColl and ItemGroupsColl have no setter and read straight from Utility.Instance,
            // so nothing here notifies the view when they change.
            get { return Utility.Instance.ItemsColl; }
        }

        public List<Item_groups> ItemGroupsColl
        {
            get { return Utility.Instance.ItemsGroups; }
        }

        public List<Heads> CustomerColl
        {
            get { return _CustomerColl; }
            set
            {
                _CustomerColl = value;
                RaisePropertyChanged("CustomerColl");
            }
        }

        public List<Sales_invoice> InvoiceColl
        {
            get
            {
                return _InvoiceColl;
            }
            set
            {
                _InvoiceColl = value;
                RaisePropertyChanged("InvoiceColl");
            }
        }

        public List<Purchase_invoice> ExpiredItemColl
        {
            get
            {
                return _ExpiredItemColl;
            }
            set
            {
                _ExpiredItemColl = value;
                RaisePropertyChanged("ExpiredItemColl");
            }
        }

        public List<Stock_List> StockSummaryColl
        {
            get { return _StockSummaryColl; }
            set
            {
                _StockSummaryColl = value;
                RaisePropertyChanged("StockSummaryColl");
            }
        }

        public long? SelectedItemId
        {
            get { return _SelectedItemId; }
            set
            {
                _SelectedItemId = value;
                RaisePropertyChanged("SelectedItemId");
            }
        }

        public bool IncludeDetailedStock
        {
            get { return _includeDetailedStock; }
            set
            {
                _includeDetailedStock = value;
                RaisePropertyChanged("IncludeDetailedStock");
            }
        }

        /// <summary>
        /// Init all the collections
        /// </summary>
        public void LoadContent()
        {
            // GetAllItemsStock locks on and appends to this list, so it must be assigned before
            // that method runs.
            Items_StockReportsColl = new List<Items_StockReports>();
            LoadAllParty();
        }

        public void LoadAllParty()
        {
            // Runs on a thread-pool task. One TradersViewModel is reused: UserType is switched and
            // onLoad is called again, and TranderColl is read after each load.
            Action<object> loadTheCollection = (obj) =>
            {
                List<Heads> customers = new List<Heads>();
                TradersViewModel tvm = new TradersViewModel();
                tvm.UserType = Utility.UserTypes.Trader;
                tvm.onLoad();

                // Traders are copied into the local list before the second onLoad, so traders come
                // first and customers follow.
                customers.AddRange(tvm.TranderColl);

                tvm.UserType = Utility.UserTypes.Customer;
                tvm.onLoad();

                customers.AddRange(tvm.TranderColl);

                if (customers.Count > 0)
                {
                    customers.ForEach(s =>
                    {
                        // A null or whitespace-only name falls back to head; for example, a name
                        // of "  " with head "CASH" shows as "CASH".
                        s.name = (s.name == null || s.name.Trim().Length == 0) ? s.head : s.name;
                    });
                }

                // Assigned from the background thread, so PropertyChanged is raised on that
                // thread.
                CustomerColl = customers;
            };

            // The string is passed as the task state object; the lambda ignores it. LoadAllParty
            // returns before CustomerColl is set.
            Task task1 = new Task(loadTheCollection, "LoadCustomerAsync");
            task1.Start();
        }

        /// <summary>
        /// Opens one SQLite connection for the whole loop and computes each item's stock over
        /// fromDate..toDate. With IncludeDetailedStock set, it also attaches detail rows, then
        /// appends every result to the existing Items_StockReportsColl.
        /// </summary>
        public void GetAllItemsStock(IEnumerable<Items> ItemsColl, DateTime fromDate, DateTime toDate)
        {
            try
            {
                using (var cn = new System.Data.SQLite.SQLiteConnection(DBHelper.Instance.ConnectionString))
                {
                    foreach (var itm in ItemsColl)
                    {
                        Items_StockReports item_stock = ValuePlusFunc.getStockValueByItem(cn, itm, fromDate, toDate);
                        if (IncludeDetailedStock)
                        {
                            // Group names are compared upper-cased and trimmed, so "Tablets "
                            // matches "TABLETS".
                            var stockType = Utility.Instance.ItemsGroups
                                .Where(s => s.group_name.ToUpper().Trim() == itm.gpname.ToUpper().Trim()).FirstOrDefault().stock_type;

                            // Batchwise groups get one detail row per batch; any other stock
                            // method gets a single summary row built from the item.
                            if (stockType == (int)StockMethod.WeightedAverageBatchwise)
                            {
                                item_stock.Item_Details = ValuePlusFunc.getStockByBatch(itm);
                            }
                            else
                            {
                                item_stock.Item_Details = new List<Stock_List>() { getStockListFromItem(itm) };
                            }
                        }
                        // Each append locks on the list instance itself.
                        lock (Items_StockReportsColl) Items_StockReportsColl.Add(item_stock);
                    }


                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Builds one stock row per calendar day from fromDate to toDate inclusive, each queried
        /// with the same day as both bounds. For example, 1st to 3rd gives three queries. If
        /// fromDate is after toDate, the loop does not run.
        /// </summary>
        public void GetItemWiseStock(Business.Entities.Entities.Items Itm, DateTime fromDate, DateTime toDate)
        {
            // Shows the busy state while the per-day queries run.
            UiServices.SetBusyState();
            var tmpItems_StockReportsColl = new List<Items_StockReports>();

            // CompareTo includes the time of day, so the last day is covered only when its time is
            // not earlier than fromDate's time.
            for (DateTime currentDate = fromDate; currentDate.CompareTo(toDate) <= 0; currentDate = currentDate.AddDays(1))
            {
                Items_StockReports item_stock = ValuePlusFunc.getStockValueByItem(DBHelper.Instance.DbConnection, Itm, currentDate, currentDate);
                if (IncludeDetailedStock)
                {
                    var stockType = Utility.Instance.ItemsGroups
                        .Where(s => s.group_name.ToUpper().Trim() == Itm.gpname.ToUpper().Trim()).FirstOrDefault().stock_type;
                    if (stockType == (int)StockMethod.WeightedAverageBatchwise)
                    {
                        item_stock.Item_Details = ValuePlusFunc.getStockByBatch(Itm);
                    }
                    else
                    {
                        item_stock.Item_Details = new List<Stock_List>() { getStockListFromItem(Itm) };
                    }
                }
                tmpItems_StockReportsColl.Add(item_stock);
            }

            //remove all record where all item row are zero
            tmpItems_StockReportsColl.RemoveAll(s => s.qty_OB == s.qty_CB &&
                s.qty_Purchase == 0 &&
                s.qty_PurchaseReturn == 0 &&
                s.qty_Sales == 0 &&
                s.qty_SalesReturn == 0);

            //when all the above records are empty add the record for the whole period
            if (tmpItems_StockReportsColl.Count == 0)
            {
                // Only days with no movement are removed; a day with purchase 5 and sale 5 stays
                // because its movements are nonzero. If every day is removed, for example ten idle
                // days, one row for the whole range replaces them.
                var item_stock_calculated = ValuePlusFunc.getStockValueByItem(DBHelper.Instance.DbConnection, Itm, fromDate, toDate);
                tmpItems_StockReportsColl.Add(item_stock_calculated);
            }

            // Assigning a new list raises the notification once, with the rows already filtered.
            Items_StockReportsColl = new List<Items_StockReports>(tmpItems_StockReportsColl);
        }

        /// <summary>
        /// Steps from FyearStart to FyearEnd by one month, or by three when MonthlyStock is false.
        /// Each period ends the day before the next starts, so a quarter starting on 1 April covers
        /// 1 April to 30 June.
        /// </summary>
        public void GetMonthlyStock(Business.Entities.Entities.Items Itm, bool MonthlyStock)
        {
            UiServices.SetBusyState();

            int months = 1;
            if (!MonthlyStock) months = 3;//mean quaterly

            // The view is notified of this empty list; the rows added in the loop raise no further
            // notification.
            Items_StockReportsColl = new List<Items_StockReports>();
            for (var month = Utility.Instance.FyearStart; month.CompareTo(Utility.Instance.FyearEnd) <= 0; month = month.AddMonths(months))
            {
                Items_StockReports item_stock = ValuePlusFunc.getStockValueByItem(DBHelper.Instance.DbConnection, Itm, month, month.AddMonths(months).AddDays(-1));
                Items_StockReportsColl.Add(item_stock);
            }
        }


        /// <summary>
        /// condition is a format string whose {0} becomes the table prefix: "" for Purchase_invoice
        /// and "si." for the sales join. For example, "{0}Item_Id=5" becomes "si.Item_Id=5".
        /// Purchase rows carry bill_no 0 with their real bill number in purchase_no.
        /// </summary>
        public void GetAllInvoice(string condition, string ReportType)
        {
            InvoiceColl = new List<Sales_invoice>();

            // "All" loads purchase rows first, then appends sales rows joined to their header on
            // bill_no and bill_dt.
            if (ReportType == "All")
            {
                InvoiceColl = DBHelper.Instance.DbConnection.Query<Sales_invoice>("select Item_Id,0 as bill_no, bill_no as purchase_no, date(bill_dt) as bill_dt, batch_no, batch_dt,qty, rate, (qty*rate) as totalAmount, type, (select name from Items where Id=pi.Item_Id limit 1) as Item_Name from  Purchase_invoice pi where " + string.Format(condition, "")).ToList();

                List<Sales_invoice> temp = DBHelper.Instance.DbConnection.Query<Sales_invoice>("select Item_Id, si.bill_no, si.bill_dt, batch_no, batch_dt,qty, rate, (qty*rate) as totalAmount, si.type, (select name from Items where Id=si.Item_Id limit 1) as Item_Name from Sales_header sh inner join Sales_invoice si on  (sh.bill_no=si.bill_no and  sh.bill_dt=si.bill_dt)  where " + string.Format(condition, "si.")).ToList();
                if (temp != null && temp.Count > 0)
                {
                    InvoiceColl.AddRange(temp);
                }
            }
            else if (ReportType == "P" || ReportType == "R")
            {
                InvoiceColl = DBHelper.Instance.DbConnection.Query<Sales_invoice>("select Item_Id,0 as bill_no, bill_no as purchase_no, date(bill_dt) as bill_dt, batch_no, batch_dt,qty, rate, (qty*rate) as totalAmount, type, (select name from Items where Id=pi.Item_Id limit 1) as Item_Name from  Purchase_invoice pi where " + string.Format(condition, "")).ToList();
            }
            else if (ReportType == "S" || ReportType == "C")
            {
                // This query selects no Item_Id, so sales rows loaded here keep the default value
                // for that field.
                InvoiceColl = DBHelper.Instance.DbConnection.Query<Sales_invoice>("select si.bill_no, si.bill_dt, batch_no, batch_dt,qty, rate, (qty*rate) as totalAmount, si.type, (select name from Items where Id=si.Item_Id limit 1) as Item_Name from Sales_header sh inner join Sales_invoice si on  (sh.bill_no=si.bill_no and  sh.bill_dt=si.bill_dt)  where " + string.Format(condition, "si.")).ToList();
            }

            // Type codes are replaced in place by localized labels. Sales and sales-return rows
            // copy bill_no into purchase_no, so one column shows the document number for every
            // row. A ReportType other than those listed leaves the list empty.
            InvoiceColl.Where(s => s.type == "O").ToList().ForEach(s => s.type = LabelResources.OB);
            InvoiceColl.Where(s => s.type == "P").ToList().ForEach(s => s.type = LabelResources.Purchase);
            InvoiceColl.Where(s => s.type == "R").ToList().ForEach(s => s.type = LabelResources.Purchase_Return);
            InvoiceColl.Where(s => s.type == "S").ToList().ForEach(s => { s.type = LabelResources.Sales; s.purchase_no = s.bill_no.ToString(); });
            InvoiceColl.Where(s => s.type == "C").ToList().ForEach(s => { s.type = LabelResources.Sales_Return; s.purchase_no = s.bill_no.ToString(); });

            // Raised again because the rows were changed in place after assignment.
            RaisePropertyChanged("InvoiceColl");
        }

        /// <summary>
        /// Returns Head_Id from the first purchase row that matches item, bill number, quantity and
        /// the date part of the bill date, or null when no row matches. Values are bound as Dapper
        /// parameters.
        /// </summary>
        public long? getHeadFromPurchase(string BillNo, DateTime BillDate, long Item, decimal qty)
        {

            var cn = DBHelper.Instance.DbConnection;

            string query = "select Head_Id  from  Purchase_invoice where Item_Id=@Item and bill_no = @BillNo"
                + " and date(bill_dt)=date(@BillDate) and qty=@qty  limit 1";

            return cn.ExecuteScalar<long?>(query, new { Item, BillNo, BillDate = BillDate.ConvertToDbStringDateOnly(), qty });
        }

        /// <summary>
        /// Appends to StockSummaryColl without creating it or notifying the view, so the caller
        /// must assign the list first and refresh the view afterwards.
        /// </summary>
        public void GetStockSummaryReport(Business.Entities.Entities.Items Itm, bool IsBatchwise)
        {
            if (IsBatchwise)
            {
                StockSummaryColl.AddRange(ValuePlusFunc.getStockByBatch(Itm));
            }
            else
            {
                var tmp = new Stock_List()
                {
                    Id = Itm.Id,
                    item_name = Itm.name,
                    mrp = Itm.mrp,
                    qty = ValuePlusFunc.getStockByQty(Itm),
                    min_qty = Itm.reorder_level,
                    selling_rate = Itm.selling_rate ?? 0,
                    rack_no = Itm.rack_no
                };
                StockSummaryColl.Add(tmp);
            }
        }

        /// <summary>
        /// Rows accumulate across items and across calls until the caller replaces the list.
        /// </summary>
        public void GetStockSummaryReportAllItems(List<Business.Entities.Entities.Items> Itms, bool IsBatchwise)
        {
            foreach (Items itm in Itms)
            {
                GetStockSummaryReport(itm, IsBatchwise);
            }
        }

        /// <summary>
        /// The condition is appended verbatim; unlike GetAllInvoice, no prefix is substituted.
        /// </summary>
        public void GetExpiredItemStock(string condition)
        {
            ExpiredItemColl = new List<Purchase_invoice>();
            // Replaces the empty list assigned just above with the query result.
            ExpiredItemColl = DBHelper.Instance.DbConnection.Query<Purchase_invoice>("select expire_dt,bill_no, date(bill_dt) as bill_dt, batch_no, batch_dt, qty, mrp, rate, (qty*rate) as totalAmount, type, (select name from Items where Id=pi.Item_Id limit 1) as Item_Name from  Purchase_invoice pi where " + condition).ToList();

            RaisePropertyChanged("ExpiredItemColl");
        }

        /// <summary>
        /// Turns stock rows with positive quantity into opening-balance ("O") purchase rows; rows
        /// with zero or negative quantity are skipped. A null selling_rate becomes a rate of 0.
        /// Batch and bill fields are copied only when set, so the invoice defaults remain
        /// otherwise.
        /// </summary>
        public List<Purchase_invoice> ConvertToInvoice(List<Stock_List> lst)
        {

            List<Business.Entities.Entities.Purchase_invoice> retVal = new List<Purchase_invoice>();
            foreach (var item in lst)
            {
                if (item.qty > 0)
                {
                    Business.Entities.Entities.Purchase_invoice inv = new Purchase_invoice();
                    inv.type = "O";
                    inv.Item_Id = item.Id;
                    inv.qty = item.qty;
                    inv.mrp = item.mrp;
                    inv.rate = (item.selling_rate == null) ? 0 : item.selling_rate;
                    if (item.batch_no != null)
                        inv.batch_no = item.batch_no;
                    if (item.batch_dt != null)
                        inv.batch_dt = item.batch_dt;
                    if (item.inv_no != null)
                        inv.bill_no = item.inv_no;
                    if (item.inv_dt != null)
                        inv.bill_dt = item.inv_dt;

                    retVal.Add(inv);
                }
            }
            return retVal;
        }

        /// <summary>
        /// Builds a single summary row holding the item's current stock quantity, with a null
        /// selling_rate shown as 0. GetAllItemsStock and GetItemWiseStock use it as the detail row
        /// for non-batchwise groups.
        /// </summary>
        public Stock_List getStockListFromItem(Items Itm)
        {
            Stock_List tmp = new Stock_List()
            {
                Id = Itm.Id,
                item_name = Itm.name,
                mrp = Itm.mrp,
                qty = ValuePlusFunc.getStockByQty(Itm),
                min_qty = Itm.reorder_level,
                selling_rate = Itm.selling_rate ?? 0,
                rack_no = Itm.rack_no
            };
            return tmp;
        }
    }
}
