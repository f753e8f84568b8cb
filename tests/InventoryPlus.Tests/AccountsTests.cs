/*
 * Exercises the voucher, ledger and party pages against a new test company in each test, and
 * checks the outcome in the database rather than in the view models. OpenVoucherPage creates the
 * company and loads its financial year and defaults before the page's onLoad. AddLine then fills
 * lines and Save commits them. Rows and Defaults read the posted cashbook rows and the voucher
 * counters back through Dapper. Ledgers are named by the template Ids in the class comment.
 */
using System;
using System.IO;
using System.Linq;
using Business.Entities.Entities;
using Dapper;
using InventoryPlus.Library;
using InventoryPlus.ViewModel;
using Xunit;

namespace InventoryPlus.Tests
{
    public class AccountsTests
    {
        // Template ledgers: 1 Cash (group 20), 2 Purchase, 3 Sales, 7 Bank.
        private static VoucherViewModel OpenVoucherPage(string type)
        {
            // A fresh company per call restarts every voucher counter, which is why the tests look
            // for voucher "1" and expect the next number to be 2.
            TestCompany.Create();
            Utility.Instance.UpdateFinancialYear();
            Utility.Instance.LoadDefaults();
            var vm = new VoucherViewModel();
            vm.onLoad(type);
            return vm;
        }

        /// <summary>
        /// AddNewVoucher appends a blank line and the last line is filled. A journal keeps its
        /// lines in Adjustment, each with its own debit and credit. Receipts and payments keep
        /// theirs in Voucher with only an amount in balance, and the voucher type decides the side.
        /// </summary>
        private static void AddLine(VoucherViewModel vm, string type, long head, decimal amount, decimal debit = 0, decimal credit = 0)
        {
            vm.AddNewVoucher(type);
            var line = type == "J" ? vm.Adjustment.Last() : vm.Voucher.Last();
            line.Head_Id = head;
            line.balance = amount;
            if (type == "J")
            {
                line.debit = debit;
                line.credit = credit;
            }
        }

        /// <summary>Save commits, then prints; printing needs WPF (PrintPreview), which Mono lacks.</summary>
        private static void Save(VoucherViewModel vm, string type)
        {
            // Only TypeLoadException is caught, so any other exception from Save still fails the
            // test.
            try { vm.Save(type); }
            catch (TypeLoadException) { }
        }

        /// <summary>
        /// vrano is matched as text, and ordering by Id returns the rows in the order they were
        /// inserted.
        /// </summary>
        private static cashbook[] Rows(string vrano, string vratype)
        {
            return DBHelper.Instance.DbConnection.Query<cashbook>("select * from cashbook where vrano=@vrano and vratype=@vratype order by Id",
                new { vrano, vratype }).ToArray();
        }

        private static defaults Defaults()
        {
            // Single() also asserts that the company has exactly one defaults row; its receiptno,
            // paymentno and adjno hold the next number to be used.
            return DBHelper.Instance.DbConnection.GetList<defaults>().Single();
        }

        /// <summary>
        /// Lines of 100 and 50 against Cash (1) post three rows: one header row of 150 plus the two
        /// line rows. In a receipt the header is debited and the lines credited; a payment is the
        /// reverse. Every row takes the header's date and particulars.
        /// </summary>
        [Theory]
        [InlineData("R")]
        [InlineData("P")]
        public void AReceiptOrPaymentIsSavedAsDoubleEntriesUnderTheNextNumber(string type)
        {
            var vm = OpenVoucherPage(type);
            vm.Header.Head_Id = 1;
            vm.Header.date = Utility.Instance.FyearStart.AddDays(3);
            vm.Header.particular = "rent";
            AddLine(vm, type, 3, 100);
            AddLine(vm, type, 2, 50);

            Save(vm, type);

            var rows = Rows("1", type);
            Assert.Equal(3, rows.Length);
            Assert.All(rows, s => Assert.Equal("rent", s.particular));
            Assert.All(rows, s => Assert.Equal(Utility.Instance.FyearStart.AddDays(3), s.date));
            var header = rows.Single(s => s.Head_Id == 1);
            var lines = rows.Where(s => s.Head_Id != 1);
            Assert.Equal(150, type == "R" ? header.debit : header.credit);
            Assert.Equal(150, lines.Sum(s => type == "R" ? s.credit : s.debit));
            Assert.Equal(2, type == "R" ? Defaults().receiptno : Defaults().paymentno);
        }

        [Fact]
        public void AJournalIsSavedAsEnteredUnderTheNextJournalNumber()
        {
            // A journal has no header ledger: 80 debited to Bank (7) and 80 credited to Cash (1)
            // are posted just as entered.
            var vm = OpenVoucherPage("J");
            AddLine(vm, "J", 7, 0, debit: 80);
            AddLine(vm, "J", 1, 0, credit: 80);

            Save(vm, "J");

            var rows = Rows("1", "J");
            Assert.Equal(80, rows.Single(s => s.Head_Id == 7).debit);
            Assert.Equal(80, rows.Single(s => s.Head_Id == 1).credit);
            Assert.Equal(2, Defaults().adjno);
        }

        [Fact]
        public void AnOpenedVoucherIsSavedUnderItsOwnNumberAndCanBeDeleted()
        {
            var vm = OpenVoucherPage("R");
            vm.Header.Head_Id = 1;
            AddLine(vm, "R", 3, 100);
            Save(vm, "R");
            // onLoad resets the page, and loadVoucher(1) returns true and brings the saved receipt
            // back with its header and single line.
            vm.onLoad("R");

            Assert.True(vm.loadVoucher(1, "R"));
            Assert.Equal(1, vm.Header.Head_Id);
            Assert.Equal(100, vm.Voucher.Single().balance);
            vm.Voucher.Single().balance = 120;
            // Saving the reloaded voucher with 120 overwrites receipt 1, posts no receipt 2 and
            // leaves receiptno at 2.
            Save(vm, "R");

            Assert.Equal(120, Rows("1", "R").Single(s => s.Head_Id == 1).debit);
            Assert.Empty(Rows("2", "R"));
            Assert.Equal(2, Defaults().receiptno);

            vm.onLoad("R");
            vm.loadVoucher(1, "R");
            // After Delete no row of receipt 1 remains, and loadVoucher reports false for it.
            vm.Delete(1, "R");
            Assert.Empty(Rows("1", "R"));
            Assert.False(vm.loadVoucher(1, "R"));
        }

        [Fact]
        public void AVoucherSavedAgainAfterItsPrintFailedIsPostedOnce()
        {
            var vm = OpenVoucherPage("R");
            vm.Header.Head_Id = 1;
            AddLine(vm, "R", 3, 100);
            Save(vm, "R");
            // The second Save runs on the same page without a reload, and the debits of receipt 1
            // must still sum to 100, not 200.
            Save(vm, "R");

            Assert.Equal(100, Rows("1", "R").Sum(s => s.debit));
        }

        [Theory]
        [InlineData("rptVoucher.rdlc", "Party")]
        [InlineData("rptJournal.rdlc", "pinwords")]
        public void TheVoucherReportsAreShippedWithTheDataSetsAndParametersThePrintHandsThem(string report, string parameter)
        {
            var stream = typeof(VoucherViewModel).Assembly.GetManifestResourceStream("InventoryPlus.Reports." + report);
            string definition = new StreamReader(RdlcReportHelper.TranslateReport(stream)).ReadToEnd();

            foreach (string name in new[] { "DataSet Name=\"dsCompany\"", "DataSet Name=\"dsVoucher\"", "ReportParameter Name=\"pReportCulture\"",
                "ReportParameter Name=\"pinwords\"", "ReportParameter Name=\"" + parameter + "\"" })
                Assert.Contains(name, definition);
            Assert.True(File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Reports", report)));
        }

        [Fact]
        public void TheLedgerBalanceFollowsAVoucher()
        {
            var vm = OpenVoucherPage("R");
            vm.Header.Head_Id = 1;
            AddLine(vm, "R", 3, 120);
            AddLine(vm, "R", 6, 50.25m);
            Save(vm, "R");

            // With ShowOnlyBalance each ledger gets one summary row. Cash is debited 120 + 50.25 =
            // 170.25, Sales shows a credit, and Bank (7) gets no row although it is asked for.
            var gl = new GeneralLedgerViewModel { ShowOnlyBalance = true };
            gl.GetAllLedgersDetails(new long[] { 1, 3, 7 }, Utility.Instance.FyearStart, Utility.Instance.FyearEnd);

            var cash = gl.TransactionsColl.Single(s => s.Head_Id == 1);
            Assert.Equal(170.25m, cash.balance);
            Assert.Equal("DB", cash.type);
            Assert.Equal("Cash-in-hand", cash.Group_Name);
            Assert.Equal("CR", gl.TransactionsColl.Single(s => s.Head_Id == 3).type);
            Assert.DoesNotContain(gl.TransactionsColl, s => s.Head_Id == 7);

            // The opening row is whole and the receipt has paise: the rows take both.
            gl.ShowOnlyBalance = false;
            // In detail mode the receipt appears as its own rows, and the last Cash row's running
            // balance equals the summary balance of 170.25.
            gl.GetAllLedgersDetails(new long[] { 1, 3 }, Utility.Instance.FyearStart, Utility.Instance.FyearEnd);
            Assert.Equal(170.25m, gl.TransactionsColl.Single(s => s.Head_Id == 1 && s.vratype == "R").debit);
            Assert.Equal(cash.balance, gl.TransactionsColl.Last(s => s.Head_Id == 1).balance);
            Assert.Equal(120, gl.TransactionsColl.Single(s => s.Head_Id == 3 && s.vratype == "R").credit);
        }

        [Fact]
        public void SuppliersAreAddedChangedAndKeptWhileAVoucherUsesThem()
        {
            OpenVoucherPage("P");
            var traders = new TradersViewModel { UserType = Utility.UserTypes.Trader };
            traders.onLoad();
            // The supplier goes under the company's trade-creditor group with an opening balance
            // of 25 on the credit side. SaveTraders takes 1 to add and 2 to change.
            traders.SelectedItem = new Heads { Group_Id = Utility.Instance.TradeCreditor, name = "Acme", ob = 25, obtype = "CR", interstate_party = false };
            traders.SaveTraders(1);

            var acme = traders.TranderColl.Single();
            Assert.Equal("Acme", acme.head);
            Assert.Equal(25, acme.ob);
            traders.SelectedItem = acme;
            acme.name = "Acme Ltd";
            traders.SaveTraders(2);
            Assert.Equal("Acme Ltd", traders.TranderColl.Single().head);

            long purchase, sales, general;
            // The general count goes from 0 to 1 once a payment line names the supplier.
            traders.IsTraderExistInInvoice(acme.Id, out purchase, out sales, out general);
            Assert.Equal(0, general);
            var vm = new VoucherViewModel();
            vm.onLoad("P");
            vm.Header.Head_Id = 1;
            AddLine(vm, "P", acme.Id, 10);
            Save(vm, "P");
            traders.IsTraderExistInInvoice(acme.Id, out purchase, out sales, out general);
            Assert.Equal(1, general);
        }

        [Fact]
        public void EachKindOfPartyLoadsItsList()
        {
            TestCompany.Create();
            // One head is added to group 20, beside the template Cash, and one to group 43.
            // Case_In_Hand lists both group-20 heads in the order shown, Customer lists only the
            // group-43 head, and Trader lists none.
            DBHelper.Instance.DbConnection.Execute("insert into Heads(head, name, Group_Id) values ('Petty Cash', 'Petty Cash', 20), ('Ravi', 'Ravi', 43)");
            var traders = new TradersViewModel();

            traders.UserType = Utility.UserTypes.Case_In_Hand;
            traders.onLoad();
            Assert.Equal(new[] { "Cash", "Petty Cash" }, traders.TranderColl.Select(s => s.name));
            traders.UserType = Utility.UserTypes.Customer;
            traders.onLoad();
            Assert.Equal("Ravi", traders.TranderColl.Single().name);
            traders.UserType = Utility.UserTypes.Trader;
            traders.onLoad();
            Assert.Empty(traders.TranderColl);
        }

        [Fact]
        public void LedgersAreAddedChangedDeletedAndCountedInTransactions()
        {
            OpenVoucherPage("R");
            var ledgers = new AccountInfoViewModel();
            ledgers.SelectedItem = new Heads { name = "Rent", Group_Id = 11, ob = 0, obtype = "CR", interstate_party = false };
            // Save takes 1 to add, 2 to change and 3 to delete. The rename shows in head, and the
            // group stays 11.
            ledgers.Save(1);
            var rent = ledgers.LedgerColl.Single(s => s.head == "Rent");
            rent.name = "Office Rent";
            ledgers.SelectedItem = rent;
            ledgers.Save(2);
            Assert.Contains(ledgers.LedgerColl, s => s.head == "Office Rent" && s.Group_Id == 11);

            long purchase, sales, general;
            // The usage check is run on Cash (1), not on the new ledger, and its general count
            // goes from 0 to 1 after one receipt headed by Cash.
            ledgers.IsLedgerExistInTransaction(1, out purchase, out sales, out general);
            Assert.Equal(0, general);
            var vm = new VoucherViewModel();
            vm.onLoad("R");
            vm.Header.Head_Id = 1;
            AddLine(vm, "R", 3, 10);
            Save(vm, "R");
            ledgers.IsLedgerExistInTransaction(1, out purchase, out sales, out general);
            Assert.Equal(1, general);

            ledgers.SelectedItem = ledgers.LedgerColl.Single(s => s.Id == rent.Id);
            // The unused ledger is deleted and leaves LedgerColl.
            ledgers.Save(3);
            Assert.DoesNotContain(ledgers.LedgerColl, s => s.Id == rent.Id);
        }
    }
}
