/*
 * Drives the purchase side through its view models, one new test company per test: item groups,
 * units, items with opening stock, purchase bills and returns. Results are checked through
 * ValuePlusFunc's stock figures and direct queries. Supplier, Group and Item create the masters a
 * bill needs and return them re-read from their collections, so the Ids are the saved ones. Bill
 * fills the page in the user's order and ends with loadPurchase. That call brings back the saved
 * bill for this supplier, number, date and type, or leaves the lines empty. AddLine adds a line
 * and has it filled from the item.
 */
using System;
using System.Linq;
using Business.Entities.Entities;
using Dapper;
using InventoryPlus.Helpers;
using InventoryPlus.Library;
using InventoryPlus.ViewModel;
using Xunit;

namespace InventoryPlus.Tests
{
    public class PurchaseTests
    {
        /// <summary>
        /// Every bill and opening batch shares one date, so a bill looked up again matches the
        /// saved one on date.
        /// </summary>
        static readonly DateTime BillDate = new DateTime(2025, 5, 10);

        static Heads Supplier(string name)
        {
            // SaveTraders(1) adds the supplier under the trade-creditor group, and it is found
            // again by name.
            var traders = new TradersViewModel { UserType = Utility.UserTypes.Trader };
            traders.SelectedItem = new Heads { name = name, Group_Id = Utility.Instance.TradeCreditor };
            traders.SaveTraders(1);
            return traders.TranderColl.Single(h => h.name == name);
        }

        static Item_groups Group(string name, int stockType)
        {
            var vm = new ItemsGroupsViewModel();
            vm.onLoadItemsGroups();
            // Purchases post to ledger 2 (Purchase) and sales to ledger 3 (Sales). In these tests,
            // items of stock-type-2 groups carry batches.
            vm.SelectedGroupItem = new Item_groups { group_name = name, stock_type = stockType, show_expiredt = false, purchase_Head_Id = 2, sales_Head_Id = 3 };
            vm.SaveGroup(ItemsGroupsViewModel.DBOperation.Create);
            return vm.ItemsGroups.Single(g => g.group_name == name);
        }

        static Items Item(string name, string group, decimal openingQty = 0)
        {
            var vm = new ItemDetailsViewModel();
            // qty is set after construction as the item's opening stock. The tests expect a line
            // cost (lc) of 10 for items made here.
            vm.SelectedItem = new Items { name = name, gpname = group, mrp = 12, selling_rate = 10, purchase_unit = 1, vat = 5 };
            vm.SelectedItem.qty = openingQty;
            vm.Save(ItemDetailsViewModel.DBOperation.Create);
            return vm.Items.Single(i => i.name == name);
        }

        /// <summary>The page as the user fills it: supplier, bill no and date, then (after the bill is looked up) lines.</summary>
        static PurchaseViewModel Bill(Heads supplier, string billNo, string type)
        {
            var vm = new PurchaseViewModel();
            vm.onLoad();
            vm.SelectedTrader = vm.TranderColl.Single(h => h.Id == supplier.Id);
            vm.SelectedPurchaseHeader.bill_no = billNo;
            vm.SelectedPurchaseHeader.bill_dt = BillDate;
            vm.PurchaseType = type;
            vm.loadPurchase();
            return vm;
        }

        static Purchase_invoice AddLine(PurchaseViewModel vm, Items item, decimal qty, string batch = null)
        {
            // The line at position 0 is taken as the one just added and selected, so
            // RefreshPurchaseInvoiceItem fills it from the item.
            vm.AddNewPurchaseInvoice(vm.PurchaseType);
            vm.SelectedIndex = 0;
            var line = vm.PurchaseInvoice[0];
            line.Item_Id = item.Id;
            vm.RefreshPurchaseInvoiceItem(item.Id);
            line.batch_no = batch;
            line.qty = qty;
            // Amount and VAT follow the line: 10 units at an lc of 10 give 100, and 5% VAT gives
            // 5, as asserted in APurchaseBillIsSavedLoadedAndDeleted.
            line.amount = line.qty * line.lc;
            line.vat_amt = line.amount * line.vat_per / 100;
            return line;
        }

        [Fact]
        public void ItemGroupsAreAddedChangedAndDeletedUnlessItemsUseThem()
        {
            TestCompany.Create();
            var vm = new ItemsGroupsViewModel();
            vm.onLoadItemsGroups();
            // A template company offers three stock types with Ids 1, 2 and 3, one Purchase ledger
            // and one Sales ledger.
            Assert.Equal(new[] { 1, 2, 3 }, vm.StockType.Select(s => s.Id));
            Assert.Equal("Purchase", vm.PurchaseLedgerColl.Single().name);
            Assert.Equal("Sales", vm.SalesLedgerColl.Single().name);

            vm.SelectedGroupItem = new Item_groups { group_name = "Tablets", stock_type = 2, show_expiredt = true, purchase_Head_Id = 2, sales_Head_Id = 3 };
            vm.SaveGroup(ItemsGroupsViewModel.DBOperation.Create);
            var group = vm.ItemsGroups.Single(g => g.group_name == "Tablets");
            group.group_name = "Capsules";
            vm.SelectedGroupItem = group;
            vm.SaveGroup(ItemsGroupsViewModel.DBOperation.Edit);
            vm.onLoadItemsGroups();
            // The reload shows that the edit kept the purchase ledger.
            Assert.Equal(2, vm.ItemsGroups.Single(g => g.group_name == "Capsules").purchase_Head_Id);

            Item("Soap", "General");
            // Soap now uses General, so only an unused group is deleted, which leaves General
            // alone.
            Assert.True(vm.GroupNameExistInItem("General"));
            Assert.False(vm.GroupNameExistInItem("Capsules"));
            vm.SelectedGroupItem = vm.ItemsGroups.Single(g => g.group_name == "Capsules");
            vm.SaveGroup(ItemsGroupsViewModel.DBOperation.Delete);
            Assert.Equal(new[] { "General" }, vm.ItemsGroups.Select(g => g.group_name));
        }

        [Fact]
        public void DeleteIsOffForANewGroup()
        {
            TestCompany.Create();
            var vm = new ItemsGroupsViewModel();
            vm.onLoadItemsGroups();
            vm.SelectedGroupItem = vm.ItemsGroups.Single();
            // A saved group enables Delete; a new, unsaved group does not.
            Assert.True(vm.IsDeleteBtnEnable);
            vm.SelectedGroupItem = new Item_groups();
            Assert.False(vm.IsDeleteBtnEnable);
        }

        [Fact]
        public void ARenamedGroupKeepsItsItems()
        {
            TestCompany.Create();
            var group = Group("Liquids", 1);
            var syrup = Item("Syrup", "Liquids");
            var vm = new ItemsGroupsViewModel();
            vm.onLoadItemsGroups();
            vm.SelectedGroupItem = vm.ItemsGroups.Single(g => g.Id == group.Id);
            vm.SelectedGroupItem.group_name = "Syrups";
            vm.SaveGroup(ItemsGroupsViewModel.DBOperation.Edit);
            // After the rename the item is still found under the new group name, and a bill line
            // for it still fills with an lc of 10.
            Assert.True(vm.GroupNameExistInItem("Syrups"));

            var bill = new PurchaseViewModel();
            bill.onLoad();
            AddLine(bill, syrup, 1);
            Assert.Equal(10, bill.PurchaseInvoice[0].lc);
        }

        [Fact]
        public void AnItemOfAGroupWithNoExpiryFlagFillsItsLine()
        {
            TestCompany.Create();
            var groups = new ItemsGroupsViewModel();
            groups.onLoadItemsGroups();
            // The group is saved without an expiry flag or ledgers, and its item's line still
            // fills with the expiry date hidden.
            groups.SelectedGroupItem = new Item_groups { group_name = "Loose", stock_type = 1 };
            groups.SaveGroup(ItemsGroupsViewModel.DBOperation.Create);
            var bill = new PurchaseViewModel();
            bill.onLoad();
            AddLine(bill, Item("Rice", "Loose"), 1);
            Assert.False(bill.ShowExpireDate);
        }

        [Fact]
        public void UnitsAreAddedChangedAndDeleted()
        {
            TestCompany.Create();
            var vm = new ItemsGroupsViewModel();
            vm.onLoadUnitType();
            vm.SelectedUnitItem = new unit_type { type = "Kg", decimal_part = 3 };
            // SaveUnit takes 1 to add, 2 to change and 3 to delete. The list is kept in order with
            // the template's Nos.
            vm.SaveUnit(1);
            Assert.Equal(new[] { "Kg", "Nos" }, vm.UnitType.Select(u => u.type));

            vm.SelectedUnitItem = vm.UnitType.Single(u => u.type == "Kg");
            Assert.Equal("Kg", vm.SelectedUnitType);
            vm.SelectedUnitItem.type = "Kgs";
            vm.SaveUnit(2);
            // The rename keeps decimal_part at 3.
            Assert.Equal(3, vm.UnitType.Single(u => u.type == "Kgs").decimal_part);

            vm.SelectedUnitItem = vm.UnitType.Single(u => u.type == "Kgs");
            vm.SaveUnit(3);
            Assert.Equal(new[] { "Nos" }, vm.UnitType.Select(u => u.type));
        }

        [Fact]
        public void AnItemKeepsItsOpeningStockByQuantityOrByBatch()
        {
            TestCompany.Create();
            Group("Tablets", 2);
            var soap = Item("Soap", "General", 5);
            var vm = new ItemDetailsViewModel();
            vm.SelectedItem = vm.Items.Single(i => i.Id == soap.Id);
            Assert.Equal(5, vm.SelectedItem.qty);

            vm.SelectedItem.qty = 8;
            vm.SelectedItem.mrp = 15;
            vm.Save(ItemDetailsViewModel.DBOperation.Edit);
            // Editing the opening quantity from 5 to 8 changes the quantity stock to 8.
            Assert.Equal(8, ValuePlusFunc.getStockByQty(soap));

            vm.onLoad();
            vm.SelectedItem = new Items { name = "Aspirin", gpname = "Tablets", mrp = 2 };
            // A batch item's opening stock is entered as a batch row (bill "OB") before Create,
            // and it comes back both as BatchWiseStock and as batch stock of 100.
            vm.BatchWiseStock.Add(new Purchase_invoice { batch_no = "A1", batch_dt = BillDate, bill_no = "OB", bill_dt = BillDate, mrp = 2, rate = 1, qty = 100 });
            vm.Save(ItemDetailsViewModel.DBOperation.Create);
            vm.SelectedItem = vm.Items.Single(i => i.name == "Aspirin");
            Assert.Equal(100, vm.BatchWiseStock.Single().qty);
            Assert.Equal(100, ValuePlusFunc.getStockByBatch(vm.SelectedItem).Single().qty);

            long purchases, sales;
            vm.SelectedItem = vm.Items.Single(i => i.Id == soap.Id);
            vm.IsItemExistInInvoice(soap.Id, out purchases, out sales);
            Assert.Equal(0, purchases + sales);
            vm.Save(ItemDetailsViewModel.DBOperation.Delete);
            Assert.DoesNotContain(vm.Items, i => i.name == "Soap");
            // The unused item is deleted, and no Purchase_invoice row of it remains.
            Assert.Equal(0, DBHelper.Instance.DbConnection.ExecuteScalar<long>("select count(*) from Purchase_invoice where Item_Id=@Id", new { soap.Id }));
        }

        [Fact]
        public void TheStockValueOfAnItemKeepsItsFraction()
        {
            TestCompany.Create();
            var soap = Item("Soap", "General", 1.1m);
            // The value keeps the fraction: an opening stock of 1.1 times the mrp of 12 gives
            // 13.2.
            Assert.Equal(1.1m * 12, ValuePlusFunc.getStockValueByItem(soap));
        }

        [Fact]
        public void APurchaseBillIsSavedLoadedAndDeleted()
        {
            TestCompany.Create();
            var supplier = Supplier("Acme");
            var soap = Item("Soap", "General");

            var blank = new PurchaseViewModel();
            blank.onLoad();
            Assert.Equal(0, blank.SelectedPurchaseHeader.Head_Id); // the page adds no line to a bill without a supplier

            // With a supplier, number and date set, the lookup finds no saved bill and leaves the
            // lines empty.
            var vm = Bill(supplier, "inv-1", "P");
            Assert.Empty(vm.PurchaseInvoice);
            vm.SelectedPurchaseHeader.particular = "first order";
            vm.SelectedPurchaseHeader.net_amount = 105;
            vm.SelectedPurchaseHeader.cash = 50;
            AddLine(vm, soap, 10);
            Assert.Equal(10, vm.PurchaseInvoice[0].lc);
            vm.Save(1);

            // The bill saved as "inv-1" is found again when looked up as "INV-1". Its line shows
            // 10 × 10 = 100 with VAT of 5, and the header keeps particulars, net amount and cash.
            vm = Bill(supplier, "INV-1", "P");
            var line = vm.PurchaseInvoice.Single();
            Assert.Equal(new object[] { soap.Id, supplier.Id, "INV-1", BillDate, "P", 100m, 5m },
                new object[] { line.Item_Id, line.Head_Id, line.bill_no, line.bill_dt, line.type, line.amount, line.vat_amt });
            Assert.Equal(new object[] { supplier.Id, "first order", 105m, 50m },
                new object[] { vm.SelectedPurchaseHeader.Head_Id, vm.SelectedPurchaseHeader.particular, vm.SelectedPurchaseHeader.net_amount, vm.SelectedPurchaseHeader.cash });

            // saving again replaces the bill; an item on a bill can no longer be deleted
            AddLine(vm, soap, 2);
            vm.Save(1);
            // Saving again replaces the bill's lines, giving two lines rather than three, and the
            // item now counts two purchase lines.
            Assert.Equal(2, Bill(supplier, "INV-1", "P").PurchaseInvoice.Count);
            long purchases, sales;
            var items = new ItemDetailsViewModel { SelectedItem = soap };
            items.IsItemExistInInvoice(soap.Id, out purchases, out sales);
            Assert.Equal(2, purchases);

            vm = Bill(supplier, "INV-1", "P");
            // Save(2) deletes the bill, its lines and its header.
            vm.Save(2);
            Assert.Empty(Bill(supplier, "INV-1", "P").PurchaseInvoice);
            Assert.Equal(0, DBHelper.Instance.DbConnection.ExecuteScalar<long>("select count(*) from Purchase_header"));
        }

        [Fact]
        public void AReturnChecksItsBatchAndTheStockIsWhatWasBoughtLessWhatWasReturned()
        {
            TestCompany.Create();
            Group("Tablets", 2);
            var supplier = Supplier("Acme");
            var soap = Item("Soap", "General", 1);
            var aspirin = Item("Aspirin", "Tablets");

            var vm = Bill(supplier, "INV-1", "P");
            AddLine(vm, soap, 10);
            AddLine(vm, aspirin, 30, "B1");
            vm.Save(1);
            Assert.Equal(30, ValuePlusFunc.getStockByBatch(aspirin).Single().qty);
            vm = Bill(supplier, "INV-2", "P");
            AddLine(vm, aspirin, 5, "B1");
            // B1 already exists from INV-1, so the check reports it and clears the new line's
            // batch number.
            Assert.True(vm.ValidateBatchNumberExists());
            Assert.Equal("", vm.PurchaseInvoice[0].batch_no);

            // a return is entered against the bill it returns goods of
            vm = Bill(supplier, "INV-1", "R");
            // A return is typed R under the number of the bill it returns from.
            AddLine(vm, soap, 2.5m);
            var line = AddLine(vm, aspirin, 0, "B9");
            // B9 was never bought and fails the check. With B1 the check passes and sets the
            // line's quantity to the batch's 30, which is then lowered to 4.
            Assert.False(vm.ValidateBatchNumberItem());
            line.batch_no = "B1";
            Assert.True(vm.ValidateBatchNumberItem());
            Assert.Equal(30, line.qty);
            line.qty = 4;
            vm.Save(1);

            // Soap: opening 1 + bought 10 − returned 2.5 = 8.5. Aspirin: 30 − 4 = 26, by quantity
            // and within batch B1.
            Assert.Equal(1 + 10 - 2.5m, ValuePlusFunc.getStockByQty(soap));
            Assert.Equal(30 - 4, ValuePlusFunc.getStockByQty(aspirin));
            Assert.Equal(30 - 4, ValuePlusFunc.getStockByBatch(aspirin).Single().qty);
            // The return and the original purchase are kept apart, each with two lines.
            Assert.Equal(2, Bill(supplier, "INV-1", "R").PurchaseInvoice.Count);
            Assert.Equal(2, Bill(supplier, "INV-1", "P").PurchaseInvoice.Count);
        }
    }
}
