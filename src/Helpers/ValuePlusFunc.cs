/*
 * Reads item stock and ledger figures from the SQLite database through Dapper, building each query
 * by formatting an item or head Id and dates into SQL templates from SQLHelper. Stock methods
 * return single scalars, per-batch lists, or a period report whose opening quantity is either read
 * directly at the financial-year start or rebuilt from movements since the year start. Ledger
 * methods combine trader transactions with rows from getSpecialLedgerExtract when the head's group
 * is listed in Utility.Instance.LedgerExtractonFromTransactions. They then hand the totals or rows
 * to Utility.Instance for balance calculation. Every query uses the connection held by
 * DBHelper.Instance except the period report, which uses the connection passed in, and the
 * financial-year bounds come from Utility.Instance.
 */
using Business.Entities.Entities;
using Common.Utilities;
using Dapper;
using InventoryPlus.DataSet;
using InventoryPlus.Library;
using LocalResources;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace InventoryPlus.Helpers
{
    /// <summary>
    /// Stock values and quantities of items, and balances and transactions of ledgers
    /// </summary>
    public class ValuePlusFunc
    {
        #region Stock Value
        /// <summary>
        /// Returns the single value produced by the SQL_Item_Stockvalue template for the item's Id,
        /// converted to decimal by Dapper's ExecuteScalar.
        /// </summary>
        public static decimal getStockValueByItem(Items selectedItem)
        {
            return DBHelper.Instance.DbConnection.ExecuteScalar<decimal>(string.Format(SQLHelper.SQL_Item_Stockvalue, selectedItem.Id));
        }

        /// <summary>
        /// Same pattern as getStockValueByItem, using the SQL_Stock_by_QTY template.
        /// </summary>
        public static decimal getStockByQty(Items selectedItem)
        {
            return DBHelper.Instance.DbConnection.ExecuteScalar<decimal>(string.Format(SQLHelper.SQL_Stock_by_QTY, selectedItem.Id));
        }

        /// <summary>
        /// Get Item Stock by Batch 
        /// </summary>
        /// <param name="selectedItem"></param>
        /// <returns>List of Stock_List</returns>
        public static List<Stock_List> getStockByBatch(Items selectedItem, List<Sales_invoice> selectedSalesItems = null)
        {
            // The list is filled from several threads, so each Add runs under a lock on this list,
            // and the final order does not follow the query's row order.
            List<Stock_List> stockItems = new List<Stock_List>();

            var result = DBHelper.Instance.DbConnection.Query<Items_BatchDetails>(string.Format(SQLHelper.SQL_Stock_by_QTY_AllBatch,
                selectedItem.Id)).ToList();
            // Each batch row is handled on its own, and only batches with a positive remaining
            // quantity produce an entry.
            Parallel.ForEach(result, (batchItems) =>
               {
                   var stockItem = new Stock_List();
                   decimal? stockQty = batchItems.qty;
                   decimal? StockPrice = batchItems.rate;
                   // When sales lines are supplied, the quantities on those lines are taken off
                   // the batch. A line matches only if the item Id, batch number and date, mrp,
                   // and purchase number and date all equal the batch's values. Example: batch qty
                   // 10 with matching lines of 3 and 4 leaves 3, which is listed, while lines
                   // totalling 10 leave 0 and the batch is dropped.
                   if (selectedSalesItems != null)
                   {
                       stockQty -= selectedSalesItems.Where(s => s.Item_Id == selectedItem.Id && s.batch_no == batchItems.batch_no && s.batch_dt == batchItems.batch_dt
                           && s.mrp == batchItems.mrp && s.purchase_no == batchItems.inv_no && s.purchase_dt == batchItems.inv_dt).Sum(s => s.qty);
                   }
                   // A null batch quantity stays null after the subtraction, so such batches are
                   // skipped.
                   if (stockQty.HasValue)
                   {
                       if (stockQty > 0)
                       {
                           stockItem.Id = selectedItem.Id;
                           stockItem.item_name = selectedItem.name;
                           stockItem.batch_no = batchItems.batch_no;
                           stockItem.batch_dt = batchItems.batch_dt;
                           stockItem.mrp = batchItems.mrp;
                           stockItem.qty = (decimal)stockQty;
                           stockItem.min_qty = selectedItem.reorder_level;
                           // The batch rate is used first, and the item's own selling rate only
                           // when the batch rate is null.
                           stockItem.selling_rate = StockPrice ?? selectedItem.selling_rate;
                           stockItem.mrp_discount = selectedItem.mrp_discount;
                           stockItem.rack_no = selectedItem.rack_no ?? "";
                           stockItem.inv_no = batchItems.inv_no;
                           stockItem.inv_dt = batchItems.inv_dt;
                           lock (stockItems)
                           {
                               stockItems.Add(stockItem);
                           }
                       }
                   }


               });


            return stockItems;
        }

        public static long? getItemByBatchNo(string batchNo)
        {
            // The batch number is embedded as text in the formatted SQL, so its quotes are doubled
            // first. The result is the first value returned, or null when no row matches.
            var Id = DBHelper.Instance.DbConnection.Query<long?>(string.Format(SQLHelper.SQL_GetBarcodeByBatchNo, EscapeSqlLiteral(batchNo))).FirstOrDefault();
            if (Id.HasValue)
            {
                return Id.Value;
            }
            return null;
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL string literal, e.g.
        /// A'1 becomes A''1; null stays null.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Unlike getStockByBatch, this keeps every row returned by SQL_GetBatchInSalesInvoice
        /// whatever its quantity, and adds them in query order.
        /// </summary>
        public static List<Stock_List> getBatchInSalesInvoice(Items selectedItem)
        {
            List<Stock_List> stockItems = new List<Stock_List>();

            var result = DBHelper.Instance.DbConnection.Query<Items_BatchDetails>(string.Format(SQLHelper.SQL_GetBatchInSalesInvoice,
                selectedItem.Id)).ToList();
            if (result != null)
            {
                foreach (var item in result)
                {
                    var stockItem = new Stock_List();
                    stockItem.Id = selectedItem.Id;
                    stockItem.item_name = selectedItem.name;
                    stockItem.batch_no = item.batch_no;
                    stockItem.batch_dt = item.batch_dt;
                    stockItem.mrp = item.mrp;
                    // Null quantities and a null item selling rate become 0 here, while rack_no is
                    // copied as it is.
                    stockItem.qty = item.qty ?? 0;
                    stockItem.min_qty = selectedItem.reorder_level;
                    stockItem.selling_rate = selectedItem.selling_rate ?? 0;
                    stockItem.mrp_discount = selectedItem.mrp_discount;
                    stockItem.rack_no = selectedItem.rack_no;

                    stockItem.inv_no = item.inv_no;
                    stockItem.inv_dt = item.inv_dt;
                    stockItems.Add(stockItem);
                }
            }


            return stockItems;
        }

        /// <summary>
        /// Get Stock Value of selected item for given date range
        /// </summary>
        /// <param name="cn">SqLiteConnection</param>
        /// <param name="selectedItem">selected Item</param>
        /// <param name="fromDate">From Date</param>
        /// <param name="toDate">To Date</param>
        /// <returns>Items_StockReports</returns>
        public static Items_StockReports getStockValueByItem(SQLiteConnection cn, Items selectedItem, DateTime fromDate, DateTime toDate)
        {
            Items_StockReports stockQuantites = new Items_StockReports();
            StringBuilder sql = new StringBuilder();

            // At the financial-year start, one query tagged CB covers the whole range. A later
            // start date adds a second query tagged OB, covering the year start to the day before
            // fromDate and joined with union all, so that the opening can be rebuilt from
            // movements.
            if (fromDate.CompareTo(Utility.Instance.FyearStart) == 0)
            {
                sql.AppendLine(string.Format(SQLHelper.SQL_Stock_by_QTY_Amount, selectedItem.Id, fromDate.ConvertToDbStringDateOnly(),
               toDate.ConvertToDbStringDateOnly(), "CB"));
            }
            else
            {
                sql.AppendLine(string.Format(SQLHelper.SQL_Stock_by_QTY_Amount, selectedItem.Id, Utility.Instance.FyearStart.ConvertToDbStringDateOnly(),
               fromDate.AddDays(-1).ConvertToDbStringDateOnly(), "OB"));
                sql.AppendLine(" union all ");
                sql.AppendLine(string.Format(SQLHelper.SQL_Stock_by_QTY_Amount, selectedItem.Id, fromDate.ConvertToDbStringDateOnly(),
                toDate.ConvertToDbStringDateOnly(), "CB"));
            }

            // Rows are told apart by type and by batch_no, which is compared below against the
            // same OB and CB tags passed into the queries.
            var result = cn.Query<Items_BatchDetails>(sql.ToString()).ToList();
            decimal? OB = 0;

            // From the year start, the opening is just the type O quantity among the CB rows.
            if (fromDate.CompareTo(Utility.Instance.FyearStart) == 0)
            {
                OB = result.Where(s => s.type == "O" && s.batch_no == "CB").Sum(s => s.qty);
            }
            else
            {
                // Otherwise the opening is the O quantity plus P, minus R, minus S, plus C, all
                // taken from the OB rows. Example: 10 + 5 − 1 − 4 + 2 = 12.
                decimal? IB = result.Where(s => s.type == "O" && s.batch_no == "OB").Sum(s => s.qty);
                decimal? P = result.Where(s => s.type == "P" && s.batch_no == "OB").Sum(s => s.qty);
                decimal? PR = result.Where(s => s.type == "R" && s.batch_no == "OB").Sum(s => s.qty);
                decimal? S = result.Where(s => s.type == "S" && s.batch_no == "OB").Sum(s => s.qty);
                decimal? SR = result.Where(s => s.type == "C" && s.batch_no == "OB").Sum(s => s.qty);


                OB = IB + P - PR - S + SR;
            }
            // LINQ Sum over decimal? skips nulls and returns 0 for no rows, so each total here is
            // a number even when the query returns nothing.
            decimal? P1 = result.Where(s => s.type == "P" && s.batch_no == "CB").Sum(s => s.qty);
            decimal? PR1 = result.Where(s => s.type == "R" && s.batch_no == "CB").Sum(s => s.qty);
            decimal? S1 = result.Where(s => s.type == "S" && s.batch_no == "CB").Sum(s => s.qty);
            decimal? SR1 = result.Where(s => s.type == "C" && s.batch_no == "CB").Sum(s => s.qty);



            // The closing applies the in-range movements to the opening in the same way: with an
            // opening of 12, P1 3, PR1 0, S1 6 and SR1 1, the closing is 12 + 3 − 0 − 6 + 1 = 10.
            decimal? net_Quantity = OB + P1 - PR1 - S1 + SR1;


            // The item's group must be present in ItemsGroups, because stock_type is read directly
            // from the match below.
            var stockType = Utility.Instance.ItemsGroups.Where(s => s.group_name == selectedItem.gpname).FirstOrDefault();

            stockQuantites.Id = selectedItem.Id;
            stockQuantites.fromDate = fromDate;
            stockQuantites.toDate = toDate;
            stockQuantites.Item = selectedItem.name;
            stockQuantites.Group = selectedItem.gpname;

            // Groups whose stock_type equals StockType.None report zero opening and closing
            // quantities, while the movement quantities and amounts below are still filled in.
            if (stockType.stock_type != (int)Utility.StockType.None)
                stockQuantites.qty_OB = OB;
            else
                stockQuantites.qty_OB = 0;

            stockQuantites.qty_Purchase = P1;
            stockQuantites.qty_PurchaseReturn = PR1;
            stockQuantites.qty_Sales = S1;
            stockQuantites.qty_SalesReturn = SR1;

            if (stockType.stock_type != (int)Utility.StockType.None)
                stockQuantites.qty_CB = net_Quantity;
            else
                stockQuantites.qty_CB = 0;

            // Each movement amount is the sum of the rate column of the in-range rows of one type.
            stockQuantites.amount_Purchase = result.Where(s => s.type == "P" && s.batch_no == "CB").Sum(s => s.rate);
            stockQuantites.amount_PurchaseReturn = result.Where(s => s.type == "R" && s.batch_no == "CB").Sum(s => s.rate);
            stockQuantites.amount_Sales = result.Where(s => s.type == "S" && s.batch_no == "CB").Sum(s => s.rate);
            stockQuantites.amount_SalesReturn = result.Where(s => s.type == "C" && s.batch_no == "CB").Sum(s => s.rate);

            // The opening and closing amounts are valued at the item's mrp rather than summed from
            // rows, e.g. 12 units at an mrp of 50 gives 600.
            stockQuantites.amount_OB = OB * selectedItem.mrp;
            stockQuantites.amount_CB = net_Quantity * selectedItem.mrp;

            return stockQuantites;
        }

        #endregion

        /// <summary>
        /// Totals credit and debit for the head over the whole financial year, adding the opening
        /// entries to the year's transactions in one SQL query whose ifnull makes empty totals 0.
        /// </summary>
        public static cashbook getLedgerBalance(Heads head)
        {
            StringBuilder sql = new StringBuilder();
            sql.AppendLine(" select ifnull(sum(credit),0) as credit, ifnull(sum(debit),0) as debit from ( ");
            sql.AppendLine(string.Format(SQLHelper.SQLTraderTransactionOB, head.Id));
            sql.AppendLine("   union all ");
            sql.AppendLine(string.Format(SQLHelper.SQLTraderTransaction, head.Id, Utility.Instance.FyearStart.ConvertToDbStringDateOnly(),
                Utility.Instance.FyearEnd.ConvertToDbStringDateOnly(), "CB"));
            sql.AppendLine("  ) ");
            cashbook result = new cashbook() { credit = 0, debit = 0 };

            // The trader query and the special extract run as two tasks, and WaitAll makes sure
            // both have written result and resultSpl before they are added together.
            Task firstTask = Task.Factory.StartNew(() =>
            {
                result = DBHelper.Instance.DbConnection.Query<cashbook>(sql.ToString()).FirstOrDefault();
            });
            // This stays at zero when the head's group is not in LedgerExtractonFromTransactions.
            cashbook resultSpl = new cashbook() { credit = 0, debit = 0 };
            Task secondTask = Task.Factory.StartNew(() =>
            {
                if (Utility.Instance.LedgerExtractonFromTransactions.Contains(head.Group_Id.ToString()))
                {
                    var loadItems = getSpecialLedgerExtract(head.Id, Utility.Instance.FyearStart, Utility.Instance.FyearEnd);
                    resultSpl.credit = loadItems.Sum(s => s.credit);
                    resultSpl.debit = loadItems.Sum(s => s.debit);
                }
            });

            Task.WaitAll(firstTask, secondTask);
            result.credit = result.credit + resultSpl.credit;
            result.debit = result.debit + resultSpl.debit;
            // The combined totals go through Utility.Instance.GetBalance, and Head_Id is set on
            // the object it returns.
            result = Utility.Instance.GetBalance(result);
            result.Head_Id = head.Id;
            return result;
        }

        /// <summary>
        /// Builds the head's statement rows from fromDate to toDate, in the form
        /// Utility.Instance.GetRunningBalance takes at the end.
        /// </summary>
        public static List<cashbook> getLedgerTransactions(Heads head, DateTime fromDate, DateTime toDate)
        {
            StringBuilder sql = new StringBuilder();

            List<cashbook> result = new List<cashbook>();

            // From the year start, the opening rows from SQLTraderTransactionOB are returned as
            // they are, followed by the period rows.
            if (fromDate.CompareTo(Utility.Instance.FyearStart) == 0)
            {
                sql.AppendLine(string.Format(SQLHelper.SQLTraderTransactionOB, head.Id));
                sql.AppendLine("   union all ");
                sql.AppendLine(string.Format(SQLHelper.SQLTraderTransaction, head.Id, fromDate.ConvertToDbStringDateOnly(),
                 toDate.ConvertToDbStringDateOnly()));
                result = DBHelper.Instance.DbConnection.Query<cashbook>(sql.ToString()).ToList();


                if (Utility.Instance.LedgerExtractonFromTransactions.Contains(head.Group_Id.ToString()))
                {
                    var specialResult = getSpecialLedgerExtract(head.Id, fromDate, toDate);
                    if (specialResult != null && specialResult.Count > 0)
                    {
                        result.AddRange(specialResult);
                    }
                    // Rows are sorted by date only when the special extract applies; otherwise
                    // query order is kept.
                    result = result.OrderBy(s => s.date).ToList();
                }
                // The loop after this branch sets Head again from head.head on every path, so that
                // is the value callers see.
                if (head != null)
                {
                    result.ForEach((s) =>
                    {
                        s.Head = head.name;
                        s.Group_Id = head.Group_Id;
                    });
                }
            }
            else
            {
                // For a later start, everything before fromDate is collapsed into one row. It
                // holds the opening entries plus the transactions from the year start to the day
                // before, summed, marked particular 'OB' and dated fromDate so that it sorts at
                // the start of the period.
                sql.AppendLine(" select sum(credit) as credit, sum(debit) as debit, 'OB' as particular from ( ");
                sql.AppendLine(string.Format(SQLHelper.SQLTraderTransactionOB, head.Id));
                sql.AppendLine("   union all ");
                sql.AppendLine(string.Format(SQLHelper.SQLTraderTransaction, head.Id, Utility.Instance.FyearStart.ConvertToDbStringDateOnly(),
                    fromDate.Date.AddDays(-1).ConvertToDbStringDateOnly()));
                sql.AppendLine("  ) ");
                var OB = DBHelper.Instance.DbConnection.Query<cashbook>(sql.ToString()).FirstOrDefault();
                OB.date = fromDate.Date;
                OB.Head_Id = head.Id;

                sql = new StringBuilder();
                sql.AppendLine(string.Format(SQLHelper.SQLTraderTransaction, head.Id, fromDate.ConvertToDbStringDateOnly(),
                 toDate.ConvertToDbStringDateOnly()));
                var trans = DBHelper.Instance.DbConnection.Query<cashbook>(sql.ToString()).ToList();

                // The opening row is always first, which the result[0] updates below rely on.
                result.Add(OB);
                if (trans != null && trans.Count > 0)
                {
                    result.AddRange(trans);
                }

                if (Utility.Instance.LedgerExtractonFromTransactions.Contains(head.Group_Id.ToString()))
                {
                    List<cashbook> specialResult = getSpecialLedgerExtract(head.Id, fromDate, toDate);
                    if (specialResult != null && specialResult.Count > 0)
                    {
                        // The special extract's own opening row, tagged vratype OB, is added into
                        // the trader opening row instead of being listed separately. Example: a
                        // trader opening credit of 100 plus a special opening credit of 40 gives
                        // 140 on the single opening row.
                        var OB_spl = specialResult.Where(s => s.vratype == "OB").FirstOrDefault();
                        if (OB_spl != null)
                        {
                            result[0].credit += OB_spl.credit;
                            result[0].debit += OB_spl.debit;
                            specialResult.Remove(OB_spl);
                        }
                        result.AddRange(specialResult);
                    }
                    // LINQ OrderBy is stable, so the opening row dated fromDate stays ahead of the
                    // other rows with that date.
                    result = result.OrderBy(s => s.date).ToList();
                }
            }
            if (head != null)
            {
                result.ForEach((s) =>
                {
                    s.Head = head.head;
                    s.Group_Id = head.Group_Id;
                });
                // vratype codes are mapped to localized transaction labels, and rows whose
                // particular is OB then get the opening labels.
                result.Where(s => s.vratype == "IP").ForEach((s) => s.transactionType = LabelResources.Purchase);
                result.Where(s => s.vratype == "IR").ForEach((s) => s.transactionType = LabelResources.Purchase_Return);
                result.Where(s => s.vratype == "S").ForEach((s) => s.transactionType = LabelResources.Sales);
                result.Where(s => s.vratype == "C").ForEach((s) => s.transactionType = LabelResources.Sales_Return);
                result.Where(s => s.vratype == "P").ForEach((s) => s.transactionType = LabelResources.Payment);
                result.Where(s => s.vratype == "R").ForEach((s) => s.transactionType = LabelResources.Receipt);
                result.Where(s => s.vratype == "J").ForEach((s) => s.transactionType = LabelResources.Journal);
                result.Where(s => s.particular == "OB").ForEach((s) =>
                {
                    s.transactionType = LabelResources.OB;
                    s.particular = LabelResources.Opening_Balance;
                });
            }
            // The running balance is computed only after all rows are merged and ordered.
            result = Utility.Instance.GetRunningBalance(result);
            return result;
        }

        /// <summary>
        /// Reads rows from SQLInvoiceSplTransaction for head Id. From the year start they are taken
        /// as they are; otherwise an aggregated opening row comes before the period rows.
        /// </summary>
        public static List<cashbook> getSpecialLedgerExtract(Int64 Id, DateTime fromDate, DateTime toDate)
        {
            StringBuilder sql = new StringBuilder();
            List<cashbook> resultSpl = new List<cashbook>();

            if (fromDate.CompareTo(Utility.Instance.FyearStart) == 0)
            {
                sql.AppendLine(string.Format(SQLHelper.SQLInvoiceSplTransaction, Id, fromDate.ConvertToDbStringDateOnly(),
                  toDate.ConvertToDbStringDateOnly()));
                resultSpl = DBHelper.Instance.DbConnection.Query<cashbook>(sql.ToString()).ToList();
            }
            else
            {
                // In the opening totals, sides swap by vratype: R rows count their debit as
                // credit, C rows count their credit as debit, and other rows keep their sides.
                // Example: an R row with debit 30 adds 30 to credit.
                sql.AppendLine(string.Format("select sum(case vratype when 'R' then debit when 'C' then 0 else credit end) as credit, sum(case vratype when 'R' then 0 when 'C' then credit else debit end) as debit from ( " + SQLHelper.SQLInvoiceSplTransaction + " ) ", Id, Utility.Instance.FyearStart.ConvertToDbStringDateOnly(),
                   fromDate.Date.AddDays(-1).ConvertToDbStringDateOnly()));
                var OB = DBHelper.Instance.DbConnection.Query<cashbook>(sql.ToString()).FirstOrDefault();
                OB.date = fromDate.Date;
                // Tagged OB so that getLedgerTransactions can find this row and merge it.
                OB.vratype = "OB";

                sql = new StringBuilder();
                sql.AppendLine(string.Format(SQLHelper.SQLInvoiceSplTransaction, Id, fromDate.ConvertToDbStringDateOnly(),
                 toDate.ConvertToDbStringDateOnly()));
                var trans = DBHelper.Instance.DbConnection.Query<cashbook>(sql.ToString()).ToList();

                resultSpl.Add(OB);
                if (trans != null && trans.Count > 0)
                {
                    resultSpl.AddRange(trans);
                }
            }

            // Heads in group 11 are left out of the side swaps for C and IR rows below.
            var expenseLedgers = DBHelper.Instance.DbConnection.Query<UInt64>("select Id from Heads where Group_Id=@Group_Id",
                     new { Group_Id = 11 }).ToList();

            // P and R become IP and IR, so that getLedgerTransactions gives them the purchase
            // labels rather than the payment and receipt ones. This must run before the IR swap,
            // which selects on the new code.
            resultSpl.Where(s => s.vratype == "P").ForEach((s) => { s.vratype = "IP"; });
            resultSpl.Where(s => s.vratype == "R").ForEach((s) => { s.vratype = "IR"; });
            // For C rows outside the excluded heads, the credit amount moves to debit and credit
            // becomes 0, and IR rows below do the reverse. The aggregated opening row has vratype
            // OB, so neither swap touches it.
            resultSpl.Where(s => s.vratype == "C" && !expenseLedgers.Any(nos => nos == s.Id)).ForEach((s) =>
            {
                s.debit = s.credit;
                s.credit = 0;
            });

            resultSpl.Where(s => s.vratype == "IR" && !expenseLedgers.Any(nos => nos == s.Id)).ForEach((s) =>
            {
                s.credit = s.debit;
                s.debit = 0;
            });
            // Rows with neither a positive credit nor a positive debit are dropped, including an
            // opening row whose totals are both zero.
            return resultSpl.Where(s => s.credit > 0 || s.debit > 0).ToList();
        }
    }
}
