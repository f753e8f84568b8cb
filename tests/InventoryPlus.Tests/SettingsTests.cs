/*
 * Checks the settings screens and financial-year tools against a fresh copy of the company
 * template. Each test runs through view models and the Utility and DBHelper singletons as the
 * windows would, then reads the database back or reopens it to check what was stored. The shared
 * DBHelper path and signed-in principal are reset by TestCompany.Create at the start of every
 * test. Tests that switch DBHelper to a second file close the connection first, so that the next
 * DbConnection access opens the new path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Business.Entities.Entities;
using Common.Utilities;
using Dapper;
using InventoryPlus.DataSet;
using InventoryPlus.Helpers;
using InventoryPlus.Library;
using InventoryPlus.ViewModel;
using ModelBase.Bases;
using Xunit;

namespace InventoryPlus.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void SettingsSaveTheCompanyDefaultsBackupAndFinancialYear()
        {
            TestCompany.Create();
            // Loads the financial year from the new file before the view model is built, so the
            // settings screen reads the current company.
            Utility.Instance.UpdateFinancialYear();
            var vm = new SettingsViewModel();
            // The template ships with exactly one cash account ledger, whose Id is 1.
            Assert.Equal(1, vm.CashAccountLedger.Single().Id);

            vm.Company.phone = "555";
            vm.SaveCompany();
            vm.Defaults.cashaccount_head = 7;
            vm.SaveDefaults();
            vm.BackupDetails.Frequency = 2F;
            vm.BackupDetails.compresebackup = true;
            vm.SaveBackupDetails();
            vm.Company.Period = new DateTime(2027, 1, 1);
            vm.SaveFinancialYear();

            // Reloading both the view model and the Utility year from the database shows the
            // values were persisted, not only held in memory.
            vm.LoadContent();
            Utility.Instance.UpdateFinancialYear();
            Assert.Equal("555", Utility.Instance.CompanySettings.phone);
            // A period of 1 Jan 2027 gives a year ending 31 Dec 2027, one year on less a day.
            Assert.Equal(new DateTime(2027, 12, 31), Utility.Instance.FyearEnd);
            Assert.Equal(7, vm.Defaults.cashaccount_head);
            Assert.Equal(2F, vm.BackupDetails.Frequency);
            Assert.True(vm.BackupDetails.compresebackup);
        }

        [Fact]
        public void BackupNowCopiesOrZipsAndTheAutomaticBackupWaitsUntilDue()
        {
            string file = TestCompany.Create();
            // A unique temporary folder keeps backups from separate runs apart.
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "ip-bkp-" + Guid.NewGuid().ToString("N"))).FullName;
            var con = DBHelper.Instance.DbConnection;
            con.Execute("update Backup_details set backupdir=@dir", new { dir });
            // Utility.Backup joins folder and name with a backslash, as on Windows.
            string name = dir + "\\" + DateTime.Now.ToString("dd-MMMM-yyyy");

            // With compression off, the test expects a backup made now to be a plain .bkp copy
            // named after today's date.
            Assert.True(Utility.Instance.Backup(true));
            Assert.True(File.Exists(name + ".bkp"));
            // After a backup, both the last-backup and last-compact dates are expected to be
            // filled in.
            var stamped = con.GetList<Backup_details>().Single();
            Assert.NotNull(stamped.lst_bkp_date);
            Assert.NotNull(stamped.lst_compac_date);

            con.Execute("update Backup_details set autobackup=1, compresebackup=1");
            // Straight after a backup, an automatic run is not yet due, so it returns false and
            // writes no zip.
            Assert.False(Utility.Instance.Backup(false));
            Assert.False(File.Exists(name + ".zip"));

            // Moving the last backup date eight days back makes the automatic backup due.
            con.Execute("update Backup_details set lst_bkp_date=datetime(@date)", new { date = DateTime.Now.AddDays(-8).ConvertToDbString() });
            Assert.True(Utility.Instance.Backup(false));
            using (var zip = Ionic.Zip.ZipFile.Read(name + ".zip"))
                Assert.True(zip[Path.GetFileName(file)].UsesEncryption);
            // The automatic backup leaves the last-compact date as the earlier backup set it.
            Assert.Equal(stamped.lst_compac_date, con.GetList<Backup_details>().Single().lst_compac_date);
            Directory.Delete(dir, true);
        }

        [Fact]
        public void BackupNowWithoutBackupDetailsCopiesToTheProgramFolder()
        {
            TestCompany.Create();
            // With no Backup_details row, the test expects the backup to go to the program's
            // startup folder.
            DBHelper.Instance.DbConnection.Execute("delete from Backup_details");
            string name = System.Windows.Forms.Application.StartupPath + "\\" + DateTime.Now.ToString("dd-MMMM-yyyy") + ".bkp";

            Assert.True(Utility.Instance.Backup(true));
            Assert.True(File.Exists(name));
            File.Delete(name);
        }

        [Fact]
        public void ANewFinancialYearCarriesBalancesAndStockIntoANewFile()
        {
            string oldFile = TestCompany.Create();
            var con = DBHelper.Instance.DbConnection;
            // Starts the first year on 1 Apr 2025; the new file is later moved to 1 Apr 2026.
            new MainViewModel().UpdateNewCompanyDetails(new DateTime(2025, 4, 1), "1.0.0.0");
            // Head 9 is a party in group 43; the 250 receipt below is credited to it, which the
            // test expects to become a 250 CR opening balance.
            con.Execute("insert into Heads(Id, head, name, Group_Id, ob, obtype) values (9, 'Party', 'Party', 43, 0, 'CR')");
            con.Execute("insert into cashbook(date, particular, credit, debit, Head_Id, vrano, vratype) values ('2025-05-01', 'Receipt', 250, 0, 9, '1', 'R')");
            // Stock type 2 marks the Batch group, so Syrup is summarised per batch and keeps its
            // batch and expiry details.
            con.Execute("insert into Item_groups(group_name, stock_type) values ('Batch', 2)");
            con.Execute("insert into Items(Id, name, gpname, selling_rate, mrp) values (1, 'Soap', 'General', 10, 12), (2, 'Syrup', 'Batch', 20, 25)");
            con.Execute("insert into Purchase_invoice(Item_Id, Head_Id, bill_no, bill_dt, type, qty, rate, mrp, batch_no, batch_dt, expire_dt) values " +
                "(1, 9, 'P1', '2025-05-01', 'P', 5, 8, 12, null, null, null), (2, 9, 'P1', '2025-05-01', 'P', 3, 15, 25, 'B7', '2025-04-01', '2027-04-01')");
            Utility.Instance.UpdateFinancialYear();
            Utility.Instance.LoadDefaults();
            var settings = new SettingsViewModel();
            string newFile = oldFile + ".next.ims";

            // The steps of FinancialYearWizard.CreateNewFinancialYear, without its window.
            DBHelper.Instance.VACUUMdb();
            File.Copy(oldFile, newFile);
            // The copy was taken before this save, so only the old file loses its startup flag;
            // the check near the end of the test confirms it.
            settings.Company.IsStartupCompany = false;
            settings.SaveCompany();
            // Closing before changing the path makes the next DbConnection open the new file.
            DBHelper.Instance.Close();
            DBHelper.Instance.SqliteDBPath = newFile;
            var cn = DBHelper.Instance.DbConnection;
            // Groups 5, 6 and 42 are left out, and only positive balances are carried forward.
            var balances = cn.GetList<Heads>("where Group_Id not in (5,6,42) ").Select(ValuePlusFunc.getLedgerBalance).Where(s => s.balance > 0).ToList();
            // Every head is first reset to 0 CR, so a head with no positive balance does not keep
            // last year's opening figure.
            cn.Execute("update Heads set ob= 0,obtype= 'CR'");
            foreach (var ob in balances)
                cn.Execute("update Heads set ob= @ob,obtype= @obtype where Id=@id", new { ob = ob.balance, obtype = ob.type, id = ob.Head_Id });
            var stock = new StockbookViewModel();
            var summary = new List<Stock_List>();
            foreach (var itmGrp in Utility.Instance.ItemsGroups)
            {
                // Each group starts with a fresh list, and its rows are then copied into summary.
                stock.StockSummaryColl = new List<Stock_List>();
                stock.GetStockSummaryReportAllItems(Utility.Instance.ItemsColl.Where(s => s.gpname == itmGrp.group_name).ToList(), itmGrp.stock_type == 2);
                summary.AddRange(stock.StockSummaryColl);
            }
            var items = stock.ConvertToInvoice(summary);
            // Rows with a bill date are matched to the original purchase by item, bill number and
            // date. This carries over the expiry date and supplier head, giving Syrup the
            // 2027-04-01 expiry and head 9.
            foreach (var s in items.Where(s => s.bill_dt != null))
            {
                var xs = cn.GetList<Purchase_invoice>("where Item_Id=" + s.Item_Id + " and bill_no='" + s.bill_no + "' and date(bill_dt) = date('" + s.bill_dt.Value.ConvertToDbStringDateOnly() + "') ").FirstOrDefault();
                s.expire_dt = xs.expire_dt;
                s.Head_Id = xs.Head_Id;
            }
            // Inside one transaction, the new year's dates are set and voucher numbers reset.
            // Capital and stock openings are taken from pandlamount and stock_cb, transaction
            // tables are emptied, and the stock rows are inserted as opening entries.
            using (var transaction = cn.BeginTransaction())
            {
                cn.Execute("update company set last_date_of_entry= date('2026-04-01'), period = date('2026-04-01')");
                cn.Execute("update defaults set receiptno= 1,paymentno= 1,adjno= 1,salesbill_no=0,creditbill_no=0,capitalob=pandlamount,stock_ob=stock_cb");
                foreach (var table in new[] { "cashbook", "Purchase_header", "Purchase_invoice", "Sales_header", "Sales_invoice", "Sales_address" })
                    cn.Execute("delete from " + table);
                foreach (var e in items)
                    cn.Insert(e);
                transaction.Commit();
            }
            DBHelper.Instance.VACUUMdb();

            // Head 9's 250 credit receipt has become its opening balance.
            var party = cn.Get<Heads>(9L);
            Assert.Equal(250, party.ob);
            Assert.Equal("CR", party.obtype);
            Assert.Equal(0, cn.RecordCount<cashbook>());
            var opening = cn.GetList<Purchase_invoice>().OrderBy(s => s.Item_Id).ToList();
            // Soap's 5 and Syrup's 3 purchased units come back as two opening (type O) rows.
            Assert.Equal(new[] { "O", "O" }, opening.Select(s => s.type));
            Assert.Equal(new decimal?[] { 5, 3 }, opening.Select(s => s.qty));
            Assert.Equal(new DateTime(2027, 4, 1), opening[1].expire_dt);
            Assert.Equal(9, opening[1].Head_Id);
            Utility.Instance.UpdateFinancialYear();
            Assert.Equal(new DateTime(2026, 4, 1), Utility.Instance.FyearStart);

            // The old file keeps its year's cashbook entry and now has the startup flag off.
            DBHelper.Instance.SqliteDBPath = oldFile;
            Assert.False(DBHelper.Instance.DbConnection.GetList<company>().Single().IsStartupCompany);
            Assert.Equal(1, DBHelper.Instance.DbConnection.RecordCount<cashbook>());
        }

        [Fact]
        public void OpeningBalancesAreUpdatedFromThePreviousYearsFile()
        {
            string previous = TestCompany.Create();
            new MainViewModel().UpdateNewCompanyDetails(new DateTime(2025, 4, 1), "1.0.0.0");
            // A payment of 80 debited to head 7 in the previous year's file.
            DBHelper.Instance.DbConnection.Execute("insert into cashbook(date, particular, credit, debit, Head_Id, vrano, vratype) values ('2025-05-01', 'Payment', 0, 80, 7, '1', 'P')");
            string current = TestCompany.Create();
            new MainViewModel().UpdateNewCompanyDetails(new DateTime(2026, 4, 1), "1.0.0.0");
            // Head 8's opening of 40 CR in the current file is expected to be replaced.
            DBHelper.Instance.DbConnection.Execute("update Heads set ob=40, obtype='CR' where Id=8");

            // The steps of FinancialYearWizard.UpdateFinancialYear, without its window.
            DBHelper.Instance.Close();
            // The previous file's defaults and financial year are loaded before its balances are
            // read.
            DBHelper.Instance.SqliteDBPath = previous;
            Utility.Instance.LoadDefaults();
            Utility.Instance.UpdateFinancialYear();
            // Unlike the new-year wizard, every balance is copied here, zeros included; head 8
            // therefore ends at 0.
            var balances = DBHelper.Instance.DbConnection.GetList<Heads>("where Group_Id not in (5,6,42) ").Select(ValuePlusFunc.getLedgerBalance).ToList();
            DBHelper.Instance.Close();
            DBHelper.Instance.SqliteDBPath = current;
            Utility.Instance.LoadDefaults();
            Utility.Instance.UpdateFinancialYear();
            var cn = DBHelper.Instance.DbConnection;
            // Writes each previous-year balance into the current file's heads by Id.
            foreach (var ob in balances)
                cn.Execute("update Heads set ob= @ob,obtype= @obtype where Id=@id", new { ob = ob.balance, obtype = ob.type, id = ob.Head_Id });

            Assert.Equal(new DateTime(2026, 4, 1), Utility.Instance.FyearStart);
            var bank = cn.Get<Heads>(7L);
            Assert.Equal(80, bank.ob);
            // An 80 debit payment becomes an 80 DB opening balance.
            Assert.Equal("DB", bank.obtype);
            Assert.Equal(0, cn.Get<Heads>(8L).ob);
        }

        [Fact]
        public void UsersAreAddedWithRolesChangedAndDeleted()
        {
            TestCompany.Create();
            var vm = new UsersViewModel();
            // A selected user with a culture must exist before onLoad builds the role list.
            vm.SelectedItem = new Users { LocalCulture = "en-US" };
            vm.onLoad();
            Assert.Equal("admin", vm.UsersColl.Single().Username);

            vm.SelectedItem.Username = "clerk";
            vm.SelectedItem.Password = "pw";
            vm.RoleColl.Single(s => s.Role == "SalesView").IsSelected = true;
            // In these tests, 1 adds a user, 2 updates the selected one and 3 deletes it.
            vm.SaveUser(1);
            vm.onLoad();
            var clerk = vm.UsersColl.Single(s => s.Username == "clerk");
            Assert.Equal("SalesView", clerk.Roles.Single().Role);
            // The window refuses a new user whose name this list already holds, in any case.
            Assert.Contains(vm.UsersColl, s => s.Username.Trim().ToUpper() == " Clerk".Trim().ToUpper());

            vm.SelectedItem = clerk;
            // Selecting a saved user marks the roles it already holds.
            Assert.True(vm.RoleColl.Single(s => s.Role == "SalesView").IsSelected);
            vm.RoleColl.Single(s => s.Role == "SalesContributor").IsSelected = true;
            vm.SaveUser(2);
            // The update leaves the user with both roles when signing in.
            Assert.Equal(new[] { "SalesContributor", "SalesView" }, new AuthenticationService().AuthenticateUser("clerk", "pw").Roles.OrderBy(s => s));

            vm.SaveUser(3);
            vm.onLoad();
            Assert.DoesNotContain(vm.UsersColl, s => s.Username == "clerk");
            // Once the user is deleted, signing in with the old credentials throws.
            Assert.Throws<UnauthorizedAccessException>(() => new AuthenticationService().AuthenticateUser("clerk", "pw"));
        }

        [Fact]
        public void APasswordChangeIsStored()
        {
            TestCompany.Create();
            var vm = new UsersViewModel();
            // Id 1 is the administrator that TestCompany.Create signs in.
            vm.GetCurrentLoggedInUser(Utility.Instance.Identity.Id);
            // The window compares the old password typed with this one.
            Assert.Equal("admin", vm.SelectedItem.Password.Trim());
            Assert.True(vm.RoleColl.Single(s => s.Role == "Administrator").IsSelected);

            Assert.True(vm.UpdatePassword(vm.SelectedItem.Id, "secret"));

            var service = new AuthenticationService();
            Assert.Equal(1, service.AuthenticateUser("admin", "secret").Id);
            // After the change, the old password no longer signs in.
            Assert.Throws<UnauthorizedAccessException>(() => service.AuthenticateUser("admin", "admin"));
        }

        [Fact]
        public void APasswordChangeGoesToTheUserGivenWithNoneSelected()
        {
            TestCompany.Create();
            // The password change works by Id alone, with no user selected in the view model.
            Assert.True(new UsersViewModel().UpdatePassword(1, "secret"));
            Assert.Equal(1, new AuthenticationService().AuthenticateUser("admin", "secret").Id);
        }
    }
}
