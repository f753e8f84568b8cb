/*
 * Tests for the report pages: the general ledger, stock book, invoice list, stock summary and
 * expiry views, and the RDLC report definitions. Most tests first call CompanyWithMovements, which
 * writes one fixed set of purchase, return, sale and cash rows with SQL and then reloads the
 * cached defaults. Each test then calls a view model method with a date range or a SQL condition
 * and checks the totals it gets against that data. The last test reads the embedded report files
 * and checks that every field a report binds is a property of the entity type its page supplies.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using Business.Entities.Entities;
using Dapper;
using InventoryPlus.DataSet;
using InventoryPlus.Library;
using InventoryPlus.ViewModel;
using LocalResources;
using Xunit;

namespace InventoryPlus.Tests
{
    public class ReportsTests
    {
        /// <summary>
        /// A company of the year from 1 Apr 2026 with item 1 (10 in opening stock), supplier 9 and customer 10;
        /// in May: a purchase of 20 at 10 (batch B1, expiring 30 Jun), a return of 3, a sale of 5 at 12 and a
        /// payment of 100 to the supplier. The rows are written with SQL, as the report pages only read them.
        /// </summary>
        private static Items CompanyWithMovements()
        {
            // The rows below are added only after the test company exists. The heads, item and
            // headers they refer to use fixed ids, so the tests depend on these ids.
            TestCompany.Create();
            var cn = DBHelper.Instance.DbConnection;
            // Head 9 is the supplier and head 10 the customer. GeneralLedger expects head 9 under
            // the group named Sundry Creditors.
            cn.Execute("insert into Heads(Id, head, name, Group_Id, ob, obtype) values (9, 'Supplier', 'Supplier', 44, 0, 'CR'), (10, 'Customer', 'Customer', 43, 0, 'DB')");
            // The reorder level of 25 is what the stock summary later reports as min_qty.
            cn.Execute("insert into Items(Id, name, gpname, mrp, selling_rate, reorder_level) values (1, 'Soap', 'General', 12, 12, 25)");
            DateTime may10 = new DateTime(2026, 5, 10), may15 = new DateTime(2026, 5, 15), may20 = new DateTime(2026, 5, 20);
            // Header amounts match their lines: P1 is 20 × 10 = 200 and the return R1 is 3 × 10 =
            // 30.
            cn.Execute("insert into Purchase_header(Head_Id, bill_no, bill_dt, type, net_amount, cash) values (@Head_Id, @bill_no, @bill_dt, @type, @net_amount, 0)", new[] {
                new { Head_Id = 9, bill_no = "P1", bill_dt = may10, type = "P", net_amount = 200m },
                new { Head_Id = 9, bill_no = "R1", bill_dt = may15, type = "R", net_amount = 30m } });
            // The "O" row is the opening stock of 10 at 5, dated on the first day of the year. It
            // has no batch, so only B1 appears in batch-wise views. The return row has no expiry
            // date, so the expiry query can only match P1.
            cn.Execute("insert into Purchase_invoice(Item_Id, Head_Id, bill_no, bill_dt, type, batch_no, batch_dt, expire_dt, mrp, rate, qty) values (1, @Head_Id, @bill_no, @bill_dt, @type, @batch_no, @batch_dt, @expire_dt, 12, @rate, @qty)", new[] {
                new { Head_Id = 0, bill_no = "OB", bill_dt = new DateTime(2026, 4, 1), type = "O", batch_no = (string)null, batch_dt = (DateTime?)null, expire_dt = (DateTime?)null, rate = 5m, qty = 10m },
                new { Head_Id = 9, bill_no = "P1", bill_dt = may10, type = "P", batch_no = "B1", batch_dt = (DateTime?)new DateTime(2026, 5, 1), expire_dt = (DateTime?)new DateTime(2026, 6, 30), rate = 10m, qty = 20m },
                new { Head_Id = 9, bill_no = "R1", bill_dt = may15, type = "R", batch_no = "B1", batch_dt = (DateTime?)new DateTime(2026, 5, 1), expire_dt = (DateTime?)null, rate = 10m, qty = 3m } });
            cn.Execute("insert into Sales_header(bill_no, bill_dt, Head_Id, type, net_amount, cash_amt, cheque_amt, creditcard_amt) values (1, @d, 10, 'S', 60, 0, 0, 0)", new { d = may20 });
            // The sale draws 5 from batch B1 and names P1 as its source purchase.
            cn.Execute("insert into Sales_invoice(Item_Id, bill_no, bill_dt, mrp, qty, rate, type, batch_no, batch_dt, purchase_no, purchase_dt) values (1, 1, @d, 12, 5, 12, 'S', 'B1', @b, 'P1', @p)",
                new { d = may20, b = new DateTime(2026, 5, 1), p = may10 });
            // The payment is written as a pair: a debit of 100 on the supplier and an equal credit
            // on head 1.
            cn.Execute("insert into cashbook(date, particular, credit, debit, Head_Id, vrano, vratype) values (@d, 'Paid', 0, 100, 9, '1', 'P'), (@d, 'Paid', 100, 0, 1, '1', 'P')", new { d = new DateTime(2026, 5, 25) });
            // The financial year and defaults are reloaded after the inserts, so ItemsColl holds
            // item 1 and Single succeeds.
            Utility.Instance.UpdateFinancialYear();
            Utility.Instance.LoadDefaults();
            return Utility.Instance.ItemsColl.Single();
        }

        [Fact]
        public void GeneralLedgerGivesRunningBalanceOverAPeriodAndBalancesOnly()
        {
            CompanyWithMovements();
            var vm = new GeneralLedgerViewModel();

            // The period starts on 12 May, after the purchase of 10 May, so that purchase goes
            // into the opening balance.
            vm.GetAllLedgersDetails(new long[] { 9 }, new DateTime(2026, 5, 12), new DateTime(2026, 5, 31));

            var rows = vm.TransactionsColl;
            // The expected rows are the opening row (no voucher type), the return of 15 May (IR)
            // and the payment of 25 May (P).
            Assert.Equal(new[] { null, "IR", "P" }, rows.Select(s => s.vratype).ToArray());
            Assert.Equal(LabelResources.Opening_Balance, rows[0].particular);
            // Trace of the balances: opening 200, less the return of 30 gives 170, less the
            // payment of 100 gives 70.
            Assert.Equal(new decimal?[] { 200, 170, 70 }, rows.Select(s => s.balance).ToArray());
            Assert.All(rows, s => Assert.Equal("CR", s.type));
            // The debit total is 30 + 100 from the return and the payment, so the opening row adds
            // no debit.
            Assert.Equal(130, rows.Sum(s => s.debit));

            vm.ShowOnlyBalance = true;
            // Head 5 has no entries. In balance-only mode it is dropped, and only the supplier's
            // closing 70 remains.
            vm.GetAllLedgersDetails(new long[] { 9, 5 }, new DateTime(2026, 5, 12), new DateTime(2026, 5, 31));
            var balance = Assert.Single(vm.TransactionsColl);
            Assert.Equal("Supplier", balance.Head);
            Assert.Equal("Sundry Creditors", balance.Group_Name);
            Assert.Equal(70, balance.balance);

            // A ledger without entries shows only when zero ledgers are asked for.
            vm.IncludeAllZeroLedger = true;
            vm.GetAllLedgersDetails(new long[] { 9, 5 }, new DateTime(2026, 5, 12), new DateTime(2026, 5, 31));
            Assert.Equal(2, vm.TransactionsColl.Count);
        }

        [Fact]
        public void APurchaseHeadLedgerOpensWithEarlierReturnsAsCredits()
        {
            CompanyWithMovements();
            var vm = new GeneralLedgerViewModel();

            // Every purchase-side movement falls before 20 May, so the period holds only one row.
            vm.GetAllLedgersDetails(new long[] { 2 }, new DateTime(2026, 5, 20), new DateTime(2026, 5, 31));

            // The expected 220 is 50 (the opening stock of 10 at 5) plus the 200 purchase less the
            // 30 return.
            Assert.Equal(50 + 200 - 30, Assert.Single(vm.TransactionsColl).balance);
        }

        [Fact]
        public void StockBookGivesOpeningMovementsAndClosingWithBatchDetails()
        {
            var item = CompanyWithMovements();
            var vm = new StockbookViewModel { IncludeDetailedStock = true };

            // May covers every movement except the opening stock. That stock is dated April, so it
            // counts as opening.
            vm.GetAllItemsStock(new[] { item }, new DateTime(2026, 5, 1), new DateTime(2026, 5, 31));

            var row = Assert.Single(vm.Items_StockReportsColl);
            // The closing figure follows from the others: 10 + 20 − 3 − 5 + 0 = 22.
            Assert.Equal(new decimal?[] { 10, 20, 3, 5, 0, 22 },
                new[] { row.qty_OB, row.qty_Purchase, row.qty_PurchaseReturn, row.qty_Sales, row.qty_SalesReturn, row.qty_CB });
            Assert.Equal(200, row.amount_Purchase);
            Assert.Equal(60, row.amount_Sales);
            // With IncludeDetailedStock set, the row carries a single detail line holding the same
            // 22.
            Assert.Equal(22, Assert.Single(row.Item_Details).qty);
        }

        [Fact]
        public void DailyAndMonthlyStockOfAnItem()
        {
            var item = CompanyWithMovements();
            var vm = new StockbookViewModel();
            // The wait cursor needs WPF, which the tests lack: mark it as already shown.
            typeof(UiServices).GetField("IsBusy", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, true);

            vm.GetItemWiseStock(item, new DateTime(2026, 5, 1), new DateTime(2026, 5, 31));
            // One row is given per day with a movement: the purchase on the 10th, the return on
            // the 15th and the sale on the 20th.
            Assert.Equal(new[] { 10, 15, 20 }, vm.Items_StockReportsColl.Select(s => s.fromDate.Value.Day).ToArray());
            // Running closing stock is 10 + 20 = 30, then 30 − 3 = 27, then 27 − 5 = 22.
            Assert.Equal(new decimal?[] { 30, 27, 22 }, vm.Items_StockReportsColl.Select(s => s.qty_CB).ToArray());

            // A period without movement gives one row for the whole period.
            vm.GetItemWiseStock(item, new DateTime(2026, 6, 1), new DateTime(2026, 6, 30));
            Assert.Equal(22, Assert.Single(vm.Items_StockReportsColl).qty_OB);

            vm.GetMonthlyStock(item, true);
            // With true, one row is returned per month of the year, April first. Index 1 is
            // therefore May, which holds the purchase of 20.
            Assert.Equal(12, vm.Items_StockReportsColl.Count);
            Assert.Equal(20, vm.Items_StockReportsColl[1].qty_Purchase);
            vm.GetMonthlyStock(item, false);
            // With false, the rows start at the month ending 30 June, and the four expected rows
            // all close at 22.
            Assert.Equal(new DateTime(2026, 6, 30), vm.Items_StockReportsColl[0].toDate);
            Assert.Equal(new decimal?[] { 22, 22, 22, 22 }, vm.Items_StockReportsColl.Select(s => s.qty_CB).ToArray());
        }

        [Fact]
        public void InvoiceDetailsListTheLinesOfAnItemAndFindThePurchaseParty()
        {
            CompanyWithMovements();
            var vm = new StockbookViewModel();
            // {0} is a table-alias slot. The "All" call is given the string unformatted, and the
            // "P" call fills the slot with an empty string.
            string period = " date({0}bill_dt)>=date('2026-05-01') and date({0}bill_dt)<=date('2026-05-31')  and  Item_Id=1 ";

            vm.GetAllInvoice(period, "All");
            Assert.Equal(new[] { LabelResources.Purchase, LabelResources.Purchase_Return, LabelResources.Sales },
                vm.InvoiceColl.Select(s => s.type).ToArray());
            // On a sales line purchase_no holds the sale's own bill number "1", not the source
            // purchase.
            Assert.Equal(new[] { "P1", "R1", "1" }, vm.InvoiceColl.Select(s => s.purchase_no).ToArray());

            vm.GetAllInvoice(string.Format(period, "") + " and type='P'", "P");
            var line = Assert.Single(vm.InvoiceColl);
            // The purchase line's bill number, date, item and quantity are enough to recover
            // supplier 9.
            Assert.Equal(9, vm.getHeadFromPurchase(line.purchase_no, line.bill_dt.Value, line.Item_Id, line.qty));
        }

        [Fact]
        public void ThePurchasePartyIsFoundForAFractionalQuantityUnderADecimalComma()
        {
            CompanyWithMovements();
            // R1's quantity is made fractional so that the lookup has to match 2.5 exactly.
            DBHelper.Instance.DbConnection.Execute("update Purchase_invoice set qty=2.5 where bill_no='R1'");
            var culture = CultureInfo.CurrentCulture;
            try
            {
                // Under de-DE a decimal prints as "2,5". The party must still be found, and the
                // culture is restored in finally so later tests keep their own.
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                Assert.Equal(9, new StockbookViewModel().getHeadFromPurchase("R1", new DateTime(2026, 5, 15), 1, 2.5m));
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void TheStockBookPartyListIsPublishedOnlyWhenFilled()
        {
            CompanyWithMovements();
            var vm = new StockbookViewModel();
            // The constructor fills CustomerColl in the background. The test waits up to 10
            // seconds for the two parties, so the later check starts from a loaded list.
            SpinWait.SpinUntil(() => vm.CustomerColl != null && vm.CustomerColl.Count == 2, 10000);
            var counts = new ConcurrentQueue<int>();
            // Every published CustomerColl is recorded with its count, so the test can tell if an
            // empty list was ever raised.
            vm.PropertyChanged += (s, e) => { if (e.PropertyName == "CustomerColl") counts.Enqueue(vm.CustomerColl.Count); };
            var before = vm.CustomerColl;

            vm.LoadAllParty();

            // The reload must swap in a new collection, not the same instance, and it must end
            // with both parties.
            Assert.True(SpinWait.SpinUntil(() => vm.CustomerColl != before && vm.CustomerColl.Count == 2, 10000));
            Assert.DoesNotContain(0, counts);
        }

        [Fact]
        public void StockSummaryAndExpiredLinesShowTheStockNow()
        {
            var item = CompanyWithMovements();
            // The list is set before each call, and each call is expected to leave one row in it.
            var vm = new StockbookViewModel { StockSummaryColl = new List<Stock_List>() };

            vm.GetStockSummaryReportAllItems(new List<Items> { item }, false);
            var stock = Assert.Single(vm.StockSummaryColl);
            Assert.Equal(22, stock.qty);
            Assert.Equal(25, stock.min_qty);

            vm.StockSummaryColl = new List<Stock_List>();
            // With the batch-wise flag, only batch B1 is listed, and the asserted 15 is its stock
            // now.
            vm.GetStockSummaryReportAllItems(new List<Items> { item }, true);
            var batch = Assert.Single(vm.StockSummaryColl);
            Assert.Equal("B1", batch.batch_no);
            Assert.Equal(15, batch.qty);

            // Only P1 has an expiry date, 30 June, so a June window finds it and a July window
            // finds nothing.
            vm.GetExpiredItemStock(" date(expire_dt) between date('2026-06-01') and date('2026-06-30') ");
            Assert.Equal("P1", Assert.Single(vm.ExpiredItemColl).bill_no);
            vm.GetExpiredItemStock(" date(expire_dt) between date('2026-07-01') and date('2026-07-31') ");
            Assert.Empty(vm.ExpiredItemColl);
        }

        [Fact]
        public void EachReportDeclaresTheParameterAndDataSetsItsPageHandsIt()
        {
            // Each report maps to the entity types behind its two data sets, in the order the page
            // passes them: company first, then the report rows.
            var reports = new Dictionary<string, Type[]>
            {
                { "rptGledger", new[] { typeof(company), typeof(cashbook) } },
                { "rptGledgerBalance", new[] { typeof(company), typeof(cashbook) } },
                { "rptInventory", new[] { typeof(company), typeof(Sales_invoice) } },
                { "rptStockBook", new[] { typeof(company), typeof(Items_StockReports) } },
                { "rptStockBookDetailed", new[] { typeof(company), typeof(Items_StockReports) } },
                { "rptStockBookDetailedBatch", new[] { typeof(company), typeof(Stock_List) } },
                { "rptMonthlyStockBook", new[] { typeof(company), typeof(Items_StockReports) } },
                { "rptStockBookSummary", new[] { typeof(company), typeof(Stock_List) } },
                { "rptItemExpireDateReport", new[] { typeof(company), typeof(Purchase_invoice) } },
            };
            // These are the data-set names for reports that differ from the default dsCompany and
            // dsItemStockReports.
            var names = new Dictionary<string, string[]>
            {
                { "rptInventory", new[] { "dsCompany", "dsTransactions" } }, { "rptGledger", new[] { "dsCompany", "dsTransactions" } },
                { "rptGledgerBalance", new[] { "dsCompany", "dsTransactions" } }, { "rptStockBookSummary", new[] { "dsCompany", "dsStock_List" } },
                { "rptStockBookDetailedBatch", new[] { "dsCompany", "Item_Details" } },
            };
            foreach (var report in reports)
            {
                var stream = typeof(UiServices).Assembly.GetManifestResourceStream("InventoryPlus.Reports." + report.Key + ".rdlc");
                // The test checks the definition after it has passed through TranslateReport,
                // which is what the pages load, not the raw resource.
                XDocument rdl = XDocument.Load(RdlcReportHelper.TranslateReport(stream));
                XNamespace ns = rdl.Root.Name.Namespace;
                // Every report must declare pReportCulture.
                Assert.Contains("pReportCulture", rdl.Descendants(ns + "ReportParameter").Select(p => (string)p.Attribute("Name")));
                string[] dataSets = names.ContainsKey(report.Key) ? names[report.Key] : new[] { "dsCompany", "dsItemStockReports" };
                for (int i = 0; i < 2; i++)
                {
                    var fields = rdl.Descendants(ns + "DataSet").Single(d => (string)d.Attribute("Name") == dataSets[i])
                        .Descendants(ns + "DataField").Select(f => f.Value);
                    // GetProperty returns null for a field with no matching public property, so
                    // any field the entity type cannot supply fails the test.
                    Assert.All(fields, f => Assert.NotNull(report.Value[i].GetProperty(f)));
                }
            }
            // The detailed stock book must refer to the batch report by name. The raw text is
            // searched, not the parsed XML.
            Assert.Contains("rptStockBookDetailedBatch", ReportText("rptStockBookDetailed"));
        }

        private static string ReportText(string name)
        {
            // The raw embedded definition is read untranslated, under the same resource naming as
            // the loop above.
            using (var reader = new System.IO.StreamReader(typeof(UiServices).Assembly.GetManifestResourceStream("InventoryPlus.Reports." + name + ".rdlc")))
                return reader.ReadToEnd();
        }
    }
}
