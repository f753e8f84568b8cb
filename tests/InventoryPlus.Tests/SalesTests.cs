/*
 * Tests for the sales page, driven through SalesViewModel. Stock is bought first through
 * PurchaseViewModel and the item cache reloaded, then bills are built line by line as the page
 * builds them. Each test runs its body through Run on InlineScheduler, so the tasks the view
 * models start finish before each call returns. The tests check saved rows with direct SQL, along
 * with stock and the bill counters. One test uses HeldScheduler to delay the customer load until
 * after a bill has been opened. NewCompany must run before Buy, because it creates the only
 * supplier the purchase picks and sets customerId for the bills.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Business.Entities.Entities;
using Dapper;
using InventoryPlus.Helpers;
using InventoryPlus.Library;
using InventoryPlus.ViewModel;
using Xunit;

namespace InventoryPlus.Tests
{
    /// <summary>
    /// The sales page's jobs through SalesViewModel, on a company where the items were first
    /// bought through PurchaseViewModel as the purchase page saves them.
    /// </summary>
    public class SalesTests
    {
        /// <summary>
        /// Runs the tasks the view model starts (customers, quick links, balances) at once on the
        /// starting thread, so that each call has finished its work when it returns.
        /// </summary>
        private class InlineScheduler : TaskScheduler
        {
            /// <summary>
            /// A level of 1 matches running each task on the calling thread, one at a time.
            /// </summary>
            public override int MaximumConcurrencyLevel { get { return 1; } }
            protected override void QueueTask(Task task) { TryExecuteTask(task); }
            protected override bool TryExecuteTaskInline(Task task, bool queued) { return TryExecuteTask(task); }
            /// <summary>
            /// No queue is kept, so there is nothing to report to a debugger.
            /// </summary>
            protected override IEnumerable<Task> GetScheduledTasks() { return null; }
        }

        /// <summary>Holds the tasks until one is waited on or Release runs them, as a busy machine may.</summary>
        private class HeldScheduler : InlineScheduler
        {
            /// <summary>
            /// Queued tasks wait here. The inherited TryExecuteTaskInline still runs a task at once
            /// when it is waited on.
            /// </summary>
            private readonly List<Task> held = new List<Task>();
            protected override void QueueTask(Task task) { held.Add(task); }
            /// <summary>
            /// Count is read on each pass, so tasks queued while earlier ones run are also run. A
            /// task already run inline is skipped, because TryExecuteTask returns false for it.
            /// </summary>
            public void Release() { for (int i = 0; i < held.Count; i++) TryExecuteTask(held[i]); }
        }

        private static void Run(Action body)
        {
            // Inside the body TaskScheduler.Current is the inline scheduler, so tasks started with
            // Task.Factory.StartNew run at once. GetResult rethrows a failed assertion as itself,
            // not wrapped in an AggregateException.
            Task.Factory.StartNew(body, CancellationToken.None, TaskCreationOptions.None, new InlineScheduler()).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Set by each NewCompany call to the id of the customer it inserts.
        /// </summary>
        private static long customerId;

        private static void NewCompany()
        {
            TestCompany.Create();
            Utility.Instance.UpdateFinancialYear();
            Utility.Instance.LoadDefaults();
            var conn = DBHelper.Instance.DbConnection;
            conn.Execute("insert into Heads (head, name, Group_Id) values ('Supplier', 'Supplier', 44)");
            // last_insert_rowid returns the id SQLite just gave the customer row. "Old street" is
            // the address that the credit-bill test then changes.
            customerId = conn.ExecuteScalar<long>("insert into Heads (head, name, Group_Id, address1) values ('Customer', 'Customer', 43, 'Old street'); select last_insert_rowid();");
            // This group is what Buy is given for batch-tracked items such as Tablets.
            conn.Execute("insert into Item_groups (group_name, stock_type) values ('Batch', 2)");
        }

        private static Items Buy(string name, decimal qty, string group = "General", string batch = null)
        {
            // Every item sells at 20 with VAT 5, which gives the bill totals the tests expect: 3
            // units come to 63.
            long id = DBHelper.Instance.DbConnection.ExecuteScalar<long>("insert into Items (name, gpname, unit, selling_rate, vat) values (@name, @group, 'Nos', 20, 5); select last_insert_rowid();", new { name, group });
            // Defaults are reloaded so the purchase page and ItemsColl see the new item.
            Utility.Instance.LoadDefaults();
            var purchase = new PurchaseViewModel { PurchaseType = "P" };
            purchase.onLoad();
            // The supplier from NewCompany is expected to be the only trader.
            purchase.SelectedTrader = purchase.TranderColl.Single();
            purchase.SelectedPurchaseHeader.Head_Id = purchase.SelectedTrader.Id;
            purchase.SelectedPurchaseHeader.bill_no = "P-" + name;
            // One blank line is added, and it is then filled for the item.
            purchase.AddNewPurchaseInvoice("P");
            var line = purchase.PurchaseInvoice[0];
            line.Item_Id = id; line.qty = qty; line.rate = 15; line.mrp = 25; line.batch_no = batch;
            // Only a batch line gets a batch date, the login date.
            line.batch_dt = batch == null ? (DateTime?)null : Utility.Instance.LoginDate;
            // Save(1) stores the purchase. Save(2) is used in the sales tests to delete.
            purchase.Save(1);
            return Utility.Instance.ItemsColl.Single(s => s.Id == id);
        }

        private static SalesViewModel NewBill(string type = "S")
        {
            var vm = new SalesViewModel { SalesType = type };
            // onLoad gives the bill its next number and default customer, checked as bill 1 and
            // Cash in the first test.
            vm.onLoad();
            return vm;
        }

        /// <summary>A bill of 3 of the item to the customer, paid in cash and by cheque.</summary>
        private static SalesViewModel CreditBill(Items item, decimal cash, decimal cheque)
        {
            var vm = NewBill();
            // Picking the customer lets the bill be split between cash and cheque.
            // CreditBill(item, 20, 43) pays the 63 total as 20 cash and 43 cheque.
            vm.SelectedCustomer = vm.CustomerColl.Single(s => s.Id == customerId);
            AddLine(vm, item, 3);
            vm.SelectedSalesHeader.cash_amt = cash;
            vm.SelectedSalesHeader.cheque_amt = cheque;
            return vm;
        }

        /// <summary>Adds a line as the page's addItem does (and, for a batch, the picked stock).</summary>
        private static Sales_invoice AddLine(SalesViewModel vm, Items item, decimal qty, DataSet.Stock_List batch = null)
        {
            // The rate is the item's selling rate, or 0 when it has none.
            var line = new Sales_invoice { Item_Id = item.Id, Item_Name = item.name, qty = qty, mrp = item.mrp, rate = item.selling_rate ?? 0, vat_per = item.vat, IsNewEntry = true, type = vm.SalesType };
            if (batch != null)
            {
                // A batch line also takes its MRP and source purchase from the picked stock row.
                line.batch_no = batch.batch_no; line.batch_dt = batch.batch_dt; line.mrp = batch.mrp;
                line.purchase_no = batch.inv_no; line.purchase_dt = batch.inv_dt;
            }
            vm.SalesInvoice.Add(line);
            // The line amount must be worked out before the bill totals, which add up the lines.
            vm.CalculateItemAmount(line);
            vm.CalcualteTotalAmount();
            return line;
        }

        private static List<T> Rows<T>(string sql)
        {
            return DBHelper.Instance.DbConnection.Query<T>(sql).ToList();
        }

        [Fact]
        public void ACashSaleIsSavedWithItsLinesMovesTheCounterAndLowersTheStock()
        {
            Run(() =>
            {
                NewCompany();
                Items rice = Buy("Rice", 10);
                var vm = NewBill();
                Assert.Equal(1, vm.SelectedSalesHeader.bill_no);
                Assert.Equal("Cash", vm.SelectedCustomer.name);

                AddLine(vm, rice, 2.5m);
                // Discount 2 on a line of 2 gives a total discount of 4.
                AddLine(vm, rice, 2).discount = 2;
                vm.CalculateItemAmount(vm.SalesInvoice[1]);
                vm.CalcualteTotalAmount();
                // Lines of 2.5 × 20 = 50 and 2 × 20 = 40 make 90; less the discount of 4 gives 86.
                Assert.Equal(86m, vm.SubTotal);
                Assert.Equal(4m, vm.Discount);
                // Worked total: 86 plus 5% VAT is 90.3. The bill is rounded to 90, so rounded_amt
                // is −0.3 and the cash default follows the net amount.
                Assert.Equal(90m, vm.SelectedSalesHeader.net_amount);
                Assert.Equal(-0.3m, vm.SelectedSalesHeader.rounded_amt);
                Assert.Equal(90m, vm.SelectedSalesHeader.cash_amt);

                Assert.Equal(1, vm.Save(1));

                var header = DBHelper.Instance.DbConnection.GetList<Sales_header>().Single();
                // Head 1 is the Cash customer the new bill selected.
                Assert.Equal(new object[] { 1L, "S", 1L, 90m, 0m }, new object[] { header.bill_no, header.type, header.Head_Id, header.net_amount, header.cheque_amt });
                Assert.Equal(new[] { 2.5m, 2m }, Rows<decimal>("select qty from Sales_invoice where bill_no=1 order by Id"));
                Assert.Equal(1, Rows<long>("select salesbill_no from defaults").Single());
                // Stock falls from 10 by 2.5 + 2 = 4.5.
                Assert.Equal(5.5m, ValuePlusFunc.getStockByQty(rice));
                // After a save the page moves to a new empty bill with the next number.
                Assert.Equal(2, vm.SelectedSalesHeader.bill_no);
                Assert.Empty(vm.SalesInvoice);
            });
        }

        [Fact]
        public void ACreditBillKeepsItsAddressAndPostsTheChequePartToTheCashbook()
        {
            Run(() =>
            {
                NewCompany();
                Items rice = Buy("Rice", 10);
                // A bill of 3 at 20 plus VAT comes to 63, paid as 20 cash and 43 cheque.
                var vm = CreditBill(rice, 20, 43);
                Assert.Equal(LocalResources.TooltipResources.Cheque_Transaction, vm.PaymentType);
                // The address is changed after the customer is chosen. The bill must save this new
                // address, not the stored one.
                vm.SelectedCustomer.address1 = "New street";

                vm.Save(1);

                Assert.Equal("New street", Rows<string>("select Address1 from Sales_address where bill_no=1 and type='S'").Single());
                var posting = DBHelper.Instance.DbConnection.GetList<cashbook>().Single();
                // Only the cheque part of 43 is posted to the cashbook, with the bill number as
                // voucher number and "S" as voucher type.
                Assert.Equal(new object[] { 7L, 43m, "1", "S", "S. Bill No 1, Party: Customer" },
                    new object[] { posting.Head_Id, posting.debit, posting.vrano, posting.vratype, posting.particular });
            });
        }

        [Fact]
        public void ASavedBillIsFoundChangedAndDeletedAndAMissingOneIsNotFound()
        {
            Run(() =>
            {
                NewCompany();
                Items rice = Buy("Rice", 10);
                // The whole 63 is by cheque, so editing the bill must also rewrite the posting.
                var vm = CreditBill(rice, 0, 63);
                vm.Save(1);
                // The second save makes bill 2. The line added after it stays unsaved.
                AddLine(vm, rice, 1);
                vm.Save(1);
                AddLine(vm, rice, 1);

                // Bill 7 does not exist, so the page stays out of edit mode.
                vm.FindSale(7, Utility.Instance.LoginDate, "S");
                Assert.False(vm.IsEdit);

                var found = vm.SearchInvoice(" Head_Id=" + customerId + " ", "50", false).Single();
                vm.FindSale(found.bill_no, found.bill_dt, found.type);
                Assert.True(vm.IsEdit);
                Assert.Equal("Customer", vm.SelectedCustomer.name);
                // Loading the bill replaces the unsaved line with the single saved line of 3.
                Assert.Equal(3m, vm.SalesInvoice.Single().qty);
                Assert.Equal(63m, vm.SelectedSalesHeader.cheque_amt);

                vm.SalesInvoice.Single().qty = 2;
                vm.CalculateItemAmount(vm.SalesInvoice.Single());
                vm.CalcualteTotalAmount();
                // Two units come to 40 plus 5% = 42, and the cheque part follows.
                vm.SelectedSalesHeader.cheque_amt = 42;
                Assert.Equal(1, vm.Save(1));
                Assert.Equal(new[] { 2m, 1m }, Rows<decimal>("select qty from Sales_invoice order by bill_no"));
                Assert.Equal(42m, Rows<decimal>("select debit from cashbook").Single());
                // Editing leaves the counter at 2, and the single cashbook row now holds 42.
                Assert.Equal(2, Rows<long>("select salesbill_no from defaults").Single());

                vm.FindSale(1, found.bill_dt, "S");
                // Save(2) deletes the bill, its lines and its cashbook row, and leaves bill 2
                // alone.
                vm.Save(2);
                Assert.Equal(2, Rows<long>("select bill_no from Sales_header").Single());
                Assert.Equal(0, Rows<long>("select (select count(*) from Sales_invoice where bill_no=1)+(select count(*) from cashbook)").Single());
                Assert.False(vm.IsEdit);
            });
        }

        [Fact]
        public void AMissingBillLookedUpWhileABillIsOpenLeavesANewBill()
        {
            Run(() =>
            {
                NewCompany();
                var vm = CreditBill(Buy("Rice", 10), 0, 63);
                vm.Save(1);
                vm.FindSale(1, Utility.Instance.LoginDate, "S");
                vm.FindSale(7, Utility.Instance.LoginDate, "S");
                // After a failed lookup the page shows a new bill numbered after the saved one.
                Assert.Equal(2, vm.SelectedSalesHeader.bill_no);
                Assert.Empty(vm.SalesInvoice);
            });
        }

        [Fact]
        public void DeletingABillLeavesTheBillOfTheSameNumberOnAnotherDay()
        {
            Run(() =>
            {
                NewCompany();
                Items rice = Buy("Rice", 10);
                var vm = NewBill();
                AddLine(vm, rice, 1);
                vm.SelectedSalesHeader.bill_dt = Utility.Instance.LoginDate.AddDays(-1);
                vm.Save(1);
                // Resetting the counter makes today's bill reuse number 1, so two bills share a
                // number on different days.
                DBHelper.Instance.DbConnection.Execute("update defaults set salesbill_no=0");
                vm = NewBill();
                AddLine(vm, rice, 2);
                vm.Save(1);

                vm.FindSale(1, Utility.Instance.LoginDate, "S");
                // The delete must match the date as well as the number, so yesterday's line of 1
                // survives.
                vm.Save(2);
                Assert.Equal(new[] { 1m }, Rows<decimal>("select qty from Sales_invoice"));
                Assert.Equal(1, Rows<long>("select count(*) from Sales_header").Single());
            });
        }

        [Fact]
        public void ABillWithPaiseIsSavedUnderACultureWithADecimalComma()
        {
            Run(() =>
            {
                NewCompany();
                Items rice = Buy("Rice", 10);
                var culture = CultureInfo.CurrentCulture;
                try
                {
                    // Under de-DE, decimals print with a comma. The bill must still save
                    // fractional quantities and amounts exactly, and finally restores the culture.
                    CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                    var vm = CreditBill(rice, 20, 43.5m);
                    AddLine(vm, rice, 0.5m);
                    vm.Save(1);
                }
                finally
                {
                    CultureInfo.CurrentCulture = culture;
                }
                Assert.Equal(new[] { 3m, 0.5m }, Rows<decimal>("select qty from Sales_invoice order by Id"));
                // Worked total: 3.5 × 20 = 70, plus 5% is 73.5, which is rounded up to 74, so
                // rounded_amt is 0.5. The cheque part of 43.5 is posted unchanged.
                Assert.Equal(new[] { 0.5m, 43.5m }, Rows<decimal>("select rounded_amt from Sales_header union all select debit from cashbook"));
            });
        }

        [Fact]
        public void ABillOpenedFromAReportKeepsItsCustomerAndChequePartWhileTheCustomersStillLoad()
        {
            Run(() =>
            {
                NewCompany();
                // The bill is saved on the inline scheduler first, so it exists before the held
                // run starts.
                CreditBill(Buy("Rice", 10), 20, 43).Save(1);
            });
            var scheduler = new HeldScheduler();
            // Tasks started by NewBill, such as the customer load, are held. FindSale therefore
            // runs first, and Release then lets the load finish over the opened bill.
            Task.Factory.StartNew(() =>
            {
                var vm = NewBill();
                vm.FindSale(1, Utility.Instance.LoginDate, "S");
                scheduler.Release();

                Assert.Equal(customerId, vm.SelectedCustomer.Id);
                Assert.Equal(43m, vm.SelectedSalesHeader.cheque_amt);
                Assert.Equal(LocalResources.TooltipResources.Cheque_Transaction, vm.PaymentType);
            }, CancellationToken.None, TaskCreationOptions.None, scheduler).GetAwaiter().GetResult();
        }

        [Fact]
        public void ASoldBatchIsReturnedUnderTheReturnCounterAndGoesBackToItsBatch()
        {
            Run(() =>
            {
                NewCompany();
                Items tablets = Buy("Tablets", 10, "Batch", "B1");
                var batch = ValuePlusFunc.getStockByBatch(tablets).Single();
                // The batch keeps the purchase bill number as stored, "P-TABLETS".
                Assert.Equal(new object[] { "B1", 10m, "P-TABLETS" }, new object[] { batch.batch_no, batch.qty, batch.inv_no });
                var sale = NewBill();
                AddLine(sale, tablets, 4, batch);
                sale.Save(1);
                // Selling 4 from B1 leaves 6.
                Assert.Equal(6m, ValuePlusFunc.getStockByBatch(tablets).Single().qty);

                var ret = NewBill("C");
                // A return bill (type C) has its own counter, so it also starts at 1.
                Assert.Equal(1, ret.SelectedSalesHeader.bill_no);
                var sold = ValuePlusFunc.getBatchInSalesInvoice(tablets).Single();
                // The return can be picked from the batch as sold: B1 with 4 sold.
                Assert.Equal(new object[] { "B1", 4m }, new object[] { sold.batch_no, sold.qty });
                AddLine(ret, tablets, 1, sold);
                Assert.Equal(1, ret.Save(1));

                // Two headers now carry bill number 1. The newest, the return, has type C.
                Assert.Equal("C", Rows<string>("select type from Sales_header where bill_no=1 order by Id desc").First());
                Assert.Equal(new[] { 1L, 1L }, Rows<long>("select salesbill_no from defaults union all select creditbill_no from defaults"));
                // Returning 1 puts the batch back to 7, and the page switches back to ordinary
                // sales.
                Assert.Equal(7m, ValuePlusFunc.getStockByBatch(tablets).Single().qty);
                Assert.Equal("S", ret.SalesType);
            });
        }

        [Fact]
        public void QuickLinksAreSavedChangedDeletedAndShownOnTheSalesPage()
        {
            Run(() =>
            {
                NewCompany();
                Items rice = Buy("Rice", 10);
                var links = new SalesQuickLinkModel();
                // The link is saved with its item and picture, then fetched back and its text
                // changed, so the second Save(1) updates it.
                links.SelectedSalesQuicklink = new sales_quicklink { Item_Id = rice.Id, src = "/InventoryPlus;component/Images/NoImageQuicklink.png", text = "Rice" };
                links.Save(1);
                links.SelectedSalesQuicklink = links.SalesQuicklink.Single();
                links.SelectedSalesQuicklink.text = "Rice 1kg";
                links.Save(1);

                // A new bill shows the link with the item's name joined in.
                var link = NewBill().SalesQuicklink.Single();
                Assert.Equal(new object[] { rice.Id, "Rice", "Rice 1kg", "/InventoryPlus;component/Images/NoImageQuicklink.png" },
                    new object[] { link.Item_Id, link.Item_Name, link.text, link.src });

                // Save(2) deletes the selected link.
                links.Save(2);
                Assert.Empty(links.SalesQuicklink);
            });
        }

        [Fact]
        public void StockIsNilForAnItemWithNoneOrABatchAlreadyOnTheBill()
        {
            Run(() =>
            {
                NewCompany();
                Items tablets = Buy("Tablets", 2, "Batch", "B1");
                Items salt = Buy("Salt", 0);
                var vm = NewBill();
                var batch = ValuePlusFunc.getStockByBatch(tablets).Single();
                // The whole batch of 2 is put on the unsaved bill.
                AddLine(vm, tablets, 2, batch);

                Assert.Equal(0m, ValuePlusFunc.getStockByQty(salt));
                // Passing the bill's new lines takes their quantity off the batch, so nothing is
                // left to offer.
                Assert.Empty(ValuePlusFunc.getStockByBatch(tablets, vm.SalesInvoice.Where(s => s.IsNewEntry).ToList()));
            });
        }
    }
}
