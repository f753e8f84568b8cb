/*
 * Drives a WPF sales entry page. It builds a SalesViewModel on load, applies the user's access
 * rights, and turns a typed item name, alias, barcode or batch number into invoice rows. Keyboard
 * shortcuts and button command parameters open search, customer, transaction, detail and batch
 * dialogs, and each of these is given the same view model as its DataContext. Adding an item runs
 * addItemToSalesRegister, then ItemStockValidate in sale mode or ItemSalesReturnValidate
 * otherwise, then addItem, and finally recalculates amounts. Grid edit handlers cap quantity and
 * discount and recompute totals. Vm is only usable after Sales_Loaded has assigned the
 * DataContext.
 */
namespace InventoryPlus.Views
{
    using System;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Controls;
    using System.Threading;
    using LocalResources;
    using System.Diagnostics;
    using System.Linq;
    using System.Globalization;
    using InventoryPlus.Library;
    using C1.WPF.DataGrid.Summaries;
    using Libra = InventoryPlus.Library;
    using Helpers = InventoryPlus.Helpers;
    using System.Windows.Markup;
    using C1.WPF.DataGrid;
    using InventoryPlus.DataSet;
    using System.Collections.Generic;
    using AutoComplete.core;
    using AutoComplete.provider;
    using Business.Entities.Entities;
    
	public partial class SalesEntry : Page
	{

        /// <summary>
        /// Set once in Sales_Loaded from GrantAccess. Together with accessRightAddNew it decides
        /// whether rate and discount are editable and whether SaveSalesTransaction may save or
        /// update a bill.
        /// </summary>
        bool accessRightContributor;
        bool accessRightAddNew;
        /// <summary>
        /// Created in ConfigAutoSearchItem and held here for as long as the page exists.
        /// </summary>
        private AutoCompleteManager _acmItemsSuggestion;
        /// <summary>
        /// OpenNewSalesWindow sets this to true when the page is hosted in a SalesDlg, so that
        /// SaveSalesTransaction closes that window after a successful save.
        /// </summary>
        public bool IsPopupWindow = false;
        public SalesEntry()
        {
            InitializeComponent();
            // All setup, including creating the view model, runs in Sales_Loaded. Until then
            // DataContext is unset and Vm returns null.
            this.Loaded += new System.Windows.RoutedEventHandler(this.Sales_Loaded);
        }

        /// <summary>
        /// Casts DataContext on every access. It yields null before Sales_Loaded runs and throws if
        /// DataContext holds any other type.
        /// </summary>
        public InventoryPlus.ViewModel.SalesViewModel Vm { get { return (InventoryPlus.ViewModel.SalesViewModel)this.DataContext; } }

        private void Sales_Loaded(object sender, RoutedEventArgs e)
        {
            // WPF formats bound numbers and dates by the element's Language, so copying the
            // current culture makes grid values follow the user's locale.
            this.Language = System.Windows.Markup.XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag);
            
            // The footer of the Item_Name column shows a row count. The count replaces {0} after
            // the localized Total_Items label.
            var itemNameColumn = grdSales.Columns["Item_Name"];
            itemNameColumn.SetAggregateFunctions(new DataGridAggregatesCollection
                                        {
                                            new DataGridAggregateCount()
                                            {
                                                ResultFormat = LabelResources.Total_Items + " {0}"
                                            },
                                        });

            // The footer of the qty column shows the sum of all quantities. Three rows with
            // quantities 2, 1 and 4 would show the Total_Qty label followed by 7.
            var qtyColumn = grdSales.Columns["qty"];
            qtyColumn.SetAggregateFunctions(new DataGridAggregatesCollection
                                        {
                                            new DataGridAggregateSum()
                                            {
                                                ResultFormat = LabelResources.Total_Qty + " {0}"
                                            },
                                        });
            

            accessRightContributor = Libra.Utility.Instance.GrantAccess(Library.Utility.AccessRights.SalesContributor);
            accessRightAddNew = Libra.Utility.Instance.GrantAccess(Library.Utility.AccessRights.SalesAddNewUser);

            lblLoginUser.Text = LabelResources.User + " : " + Thread.CurrentPrincipal.Identity.Name;
            lblStatusBarDate.Text = "Login Date : " + System.DateTime.Now.ToString("D", Thread.CurrentThread.CurrentCulture) + " " + System.DateTime.Now.ToString("hh:mm:ss tt");

            // A user who may add sales but is not a contributor can only change quantities. Rate
            // and discount stay read-only in the grid.
            if (accessRightAddNew && !accessRightContributor)
            {
                grdSales.Columns["rate"].IsReadOnly = true;
                grdSales.Columns["discount"].IsReadOnly = true;
            }

            // The page opens in sale mode because SalesType is set to the utility's SaleType.
            // Every later comparison against that same value chooses stock checks over return
            // handling.
            var vm = new InventoryPlus.ViewModel.SalesViewModel();
            this.DataContext = vm;
            Vm.SalesType = Libra.Utility.Instance.SaleType;
            vm.onLoad();


            // The page-level key handler is attached only after the view model exists, because
            // every shortcut it dispatches works through Vm.
            this.KeyDown += new KeyEventHandler(SalesEntry_KeyDown);

            ConfigAutoSearchItem();
            txtItemSearch.KeyDown += new KeyEventHandler(txtItemSearch_KeyDown);
            txtItemSearch.Focus();

            // When barcode entry is enabled in the defaults, the header of column 2 is relabelled
            // to Barcode.
            if (Vm.DefaultSettings.barcode_enabled == true)
            {
                grdSales.Columns[2].Header = LabelResources.Barcode;
            }

            UpdateStatusDescription();

        }

        /// <summary>
        /// Puts the quantity-edit hint in the status bar. It is restored after a refresh and after
        /// the transaction dialog closes without loading a bill for edit.
        /// </summary>
        private void UpdateStatusDescription()
        {
            lblStatusDescription.Text = "Ctrl+Q => edit material's quantity";
        }

        /// <summary>
        /// ItemSuggestionProvider supplies suggestions while the user types in txtItemSearch.
        /// Asynchronous lookup keeps typing from waiting on the provider.
        /// </summary>
        private void ConfigAutoSearchItem()
        {
            _acmItemsSuggestion = new AutoCompleteManager(txtItemSearch);
            _acmItemsSuggestion.DataProvider = new ItemSuggestionProvider();
            _acmItemsSuggestion.Asynchronous = true;
        }

        /// <summary>
        /// Each shortcut block marks the key handled and runs its action. The blocks are separate
        /// ifs, but they test distinct keys, so one key press triggers at most one action.
        /// </summary>
        void SalesEntry_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F2 || (e.Key == Key.F && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control))
            { e.Handled = true; DisplaySearchItem(); }

            if (e.Key == Key.Q && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
            { e.Handled = true; this.EditItem(); }

            if (e.Key == Key.F3)
            { e.Handled = true; DisplaySearchCustomer(); }

            if (e.Key == Key.F4 || (e.Key == Key.T && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control))
            {
                e.Handled = true; DisplaySalesTransaction();
            }

            if (e.Key == Key.F5)
            { e.Handled = true; RefreshScreen(); }

            if (e.Key == Key.F6)
            { e.Handled = true; DisplaySalesDetails(); }

            if (e.Key == Key.F7 || (e.Key == Key.S && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control))
            { e.Handled = true; SaveSalesTransaction(); }

      
            if (e.Key == System.Windows.Input.Key.F12)
            {
                e.Handled = true;
                DisplayCalc();
            }

            // The focused element's type name is compared as a string. Unhandled keys stay with a
            // C1 text box when one has focus; otherwise focus returns to the item search box so
            // typing lands there.
            FrameworkElement fc = Keyboard.FocusedElement as FrameworkElement;
            if (fc.GetType().ToString() != "C1.WPF.C1TextBoxBase" && e.Handled == false)
            {
                txtItemSearch.Focus();
            } 
        }
        /// <summary>
        /// Return or Tab on a non-empty box tries to add the item. Success clears the box, and
        /// failure selects the text so the next keystroke replaces it. Both outcomes mark the key
        /// handled, so Tab does not move focus away. An empty box lets the key through.
        /// </summary>
        void txtItemSearch_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Tab)
            {
                if (txtItemSearch.Text.Length > 0)
                {
                    bool addItems = addItemToSalesRegister(txtItemSearch.Text.Trim());

                    if (addItems == true)
                    {
                        e.Handled = true;
                        txtItemSearch.Text = "";
                        txtItemSearch.Focus();
                    }
                    else
                    {
                        e.Handled = true;
                        txtItemSearch.SelectAll();
                        txtItemSearch.Focus();
                    }
                }
            }
        }

        /// <summary>
        /// Looks the entry up in order: first an exact name or alias match, then a barcode match,
        /// then a batch number resolved through getItemByBatchNo to an item Id. A found item goes
        /// to the stock checks when Vm.SalesType equals the utility's SaleType, and to return
        /// handling otherwise. The batch step is the only one that shows its own not-found message,
        /// and the result is whatever the chosen validator returns.
        /// </summary>
        private bool addItemToSalesRegister(string ItemName)
        {
            UiServices.SetBusyState();

            // Matching is exact and case-sensitive. When names or aliases repeat, the first item
            // in ItemsColl wins.
            Items selectedItem = Libra.Utility.Instance.ItemsColl.Where(s => s.name == ItemName || s.alias == ItemName).FirstOrDefault();

            if (selectedItem != null)
            {
                if (Vm.SalesType == Libra.Utility.Instance.SaleType)
                    return ItemStockValidate(selectedItem);
                else
                    return ItemSalesReturnValidate(selectedItem);
            }

            // Second attempt: match the trimmed search box text against item barcodes.
            selectedItem = Libra.Utility.Instance.ItemsColl.Where(s => s.barcode == txtItemSearch.Text.Trim()).FirstOrDefault();

            if(selectedItem==null)
            {
                //Retrieve Item # from batch number
                long? Item_No = Helpers.ValuePlusFunc.getItemByBatchNo(ItemName);

                // A batch number that maps to an Id with no entry in ItemsColl is reported the
                // same way as an unknown batch number.
                if (Item_No == null || Libra.Utility.Instance.ItemsColl.Where(s => s.Id == Item_No).FirstOrDefault()==null)
                {
                    MessageBox.Show(MessageResources.Batch_No_Barcode_does_not_exist, MessageResources.Message, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    return false;
                }
                
                selectedItem = Libra.Utility.Instance.ItemsColl.Where(s => s.Id == Item_No).FirstOrDefault();

                if (Vm.SalesType == Libra.Utility.Instance.SaleType)
                    return ItemStockValidate(selectedItem);
                else
                    return ItemSalesReturnValidate(selectedItem);
            }

            

            if (Vm.SalesType == Libra.Utility.Instance.SaleType)
                return ItemStockValidate(selectedItem);
            else
                return ItemSalesReturnValidate(selectedItem);
        }

        /// <summary>
        /// Reloads the item through Vm.getItem and finds its group by a trimmed, case-insensitive
        /// group name, which requires gpname to match some ItemsGroups entry. It copies stock_type
        /// onto the item and then branches on it. Batch items need a batch chosen in a dialog,
        /// Quantity items need positive remaining stock, and None items are added without a check.
        /// It returns false only for nil stock or a cancelled batch dialog.
        /// </summary>
        private bool ItemStockValidate(Items selectedItem)
        {
            selectedItem = Vm.getItem(selectedItem.Id);
            var itemGroup=Libra.Utility.Instance.ItemsGroups.Where(s => s.group_name.ToUpper().Trim() == selectedItem.gpname.ToUpper().Trim()).FirstOrDefault();
            selectedItem.stock_type = itemGroup.stock_type;

            if (itemGroup.stock_type == (int)Libra.Utility.StockType.Batch)
            {
                //Open Stock in hand form
                List<Stock_List> stockItems = Helpers.ValuePlusFunc.getStockByBatch(selectedItem, Vm.SalesInvoice.Where(s => s.IsNewEntry).ToList());
                // getStockByBatch is given the rows added in this session (IsNewEntry). A null or
                // empty result means there is no batch stock to sell.
                if (stockItems == null || stockItems.Count==0)
                {
                    MessageBox.Show(MessageResources.Stock_is_NILL, selectedItem.name, MessageBoxButton.OK, MessageBoxImage.Warning);
                    txtItemSearch.Focus();
                    return false;
                }

                Sales.BatchStock batchStock = new Sales.BatchStock();
                batchStock.DataContext = Vm;
                // Only batches with a positive quantity are offered for selection.
                batchStock.stockItems = stockItems.Where(s => s.qty > 0).ToList();
                batchStock.Title = TitleResources.Select_Batch_from + " " + selectedItem.name;
                // ShowDialog returns false or null when the dialog is closed without confirming.
                // In that case the item is not added.
                bool? dResult = batchStock.ShowDialog();
                Stock_List stock = batchStock.SelectedItem;

                batchStock = null;

                if (dResult == null || dResult == false)
                    return false;

                // This warning compares the reloaded item's qty with its reorder level and appears
                // only when show_stock_warning is on. For example, a qty of 8 against a reorder
                // level of 10 shows both values.
                if (selectedItem.reorder_level != null)
                {
                    if (selectedItem.qty <= selectedItem.reorder_level)
                    {
                        if (Libra.Utility.Instance.DefaultSettings.show_stock_warning == true)
                        {
                            MessageBox.Show(MessageResources.Stock_is_less_than_Re_Order_Level
                                + Environment.NewLine + LabelResources.Re_Order_level + " : " + selectedItem.reorder_level.ToString()
                                + Environment.NewLine + LabelResources.Qty + " : " + selectedItem.qty.ToString()
                                , MessageResources.Message, MessageBoxButton.OK, MessageBoxImage.Warning);
                        }
                    }
                }

                // Each unsaved row already holding this item gets stock_qty equal to its own qty.
                // grdSales_BeginningEdit uses stock_qty as the quantity maximum, so a row holding
                // 3 can no longer be raised above 3.
                var existItemInCurrentInv = Vm.SalesInvoice.Where(s => s.IsNewEntry == true && s.Item_Id == selectedItem.Id);
                foreach (var item in existItemInCurrentInv)
                    item.stock_qty = item.qty;


                // addItem fills defaults from the item, and the chosen batch then overrides them.
                // stock_qty becomes the batch quantity, mrp comes from the batch, and the purchase
                // invoice fields are copied. The amounts are recalculated because these fields
                // changed after addItem computed them.
                Sales_invoice item1 = addItem(selectedItem);

                item1.batch_no = stock.batch_no;
                item1.batch_dt = stock.batch_dt;
                item1.stock_qty = stock.qty;
                item1.mrp = stock.mrp;
                item1.purchase_no = stock.inv_no;
                item1.purchase_dt = stock.inv_dt;
                item1.rate = selectedItem.selling_rate ?? 0;
                Vm.CalculateItemAmount(item1);
                Vm.CalcualteTotalAmount();
            }
            else if (itemGroup.stock_type == (int)Libra.Utility.StockType.Quantity)
            {
                // Stock still available equals stored stock minus the quantities already on
                // unsaved rows of this invoice. For example, stored stock of 10 with rows of 3 and
                // 2 leaves 5. That 5 becomes the item's qty, which addItem copies into stock_qty.
                decimal inHandStock = Helpers.ValuePlusFunc.getStockByQty(selectedItem);

                inHandStock = inHandStock - (from s in Vm.SalesInvoice where s.IsNewEntry == true && s.Item_Id == selectedItem.Id select s.qty).Sum();
                selectedItem.qty = inHandStock;

                // Zero or negative remaining stock blocks the sale and returns focus to the search
                // box.
                if (inHandStock <= 0)
                {
                    MessageBox.Show(MessageResources.Stock_is_NILL, selectedItem.name, MessageBoxButton.OK, MessageBoxImage.Warning);
                    txtItemSearch.Focus();
                    return false;
                }

                if (selectedItem.reorder_level != null)
                {
                    // The reorder check uses the reduced figure, so items already on the invoice
                    // count toward reaching the level.
                    if (inHandStock <= selectedItem.reorder_level)
                    {
                        if (Libra.Utility.Instance.DefaultSettings.show_stock_warning == true)
                        {
                            MessageBox.Show(MessageResources.Stock_is_less_than_Re_Order_Level + Environment.NewLine + LabelResources.Re_Order_level + " : " + selectedItem.reorder_level.ToString() + Environment.NewLine + LabelResources.Qty + " : " + inHandStock.ToString(), MessageResources.Message, MessageBoxButton.OK, MessageBoxImage.Warning);
                        }
                    }
                }


                var existItemInCurrentInv = Vm.SalesInvoice.Where(s => s.IsNewEntry == true && s.Item_Id == selectedItem.Id);
                foreach (var item in existItemInCurrentInv)
                    item.stock_qty = item.qty;

                
                
                Sales_invoice item1 = addItem(selectedItem);
                Vm.CalculateItemAmount(item1);
                Vm.CalcualteTotalAmount();
            }
            else if (itemGroup.stock_type == (int)Libra.Utility.StockType.None)
            {
                // Items that do not track stock start at quantity 1. A stock_qty of int.MaxValue
                // makes the grid's quantity maximum never apply.
                selectedItem.qty = 1;
                Sales_invoice item1 = addItem(selectedItem);
                item1.stock_qty = int.MaxValue;
                Vm.CalculateItemAmount(item1);
                Vm.CalcualteTotalAmount();
            }

            return true;
        }
        /// <summary>
        /// In return mode no stock is checked. The item comes straight from ItemsColl rather than
        /// from Vm.getItem, and its group decides the path, as for sales. Batch items are chosen
        /// from the batches offered by getBatchInSalesInvoice, and the method returns false only
        /// when no batch is selected.
        /// </summary>
        private bool ItemSalesReturnValidate(Items selectedItem)
        {
            var itemGroup = Libra.Utility.Instance.ItemsGroups.Where(s => s.group_name.ToUpper().Trim() == selectedItem.gpname.ToUpper().Trim()).FirstOrDefault();
            selectedItem.stock_type = itemGroup.stock_type;

            if (itemGroup.stock_type == (int)Libra.Utility.StockType.Batch)
            {
                //Open Stock in hand form
                List<Stock_List> stockItems = Helpers.ValuePlusFunc.getBatchInSalesInvoice(selectedItem);
                Sales.BatchStock batchStock = new Sales.BatchStock();
                batchStock.DataContext = Vm;
                batchStock.stockItems = stockItems;
                batchStock.Title = TitleResources.Select_Batch_from + " " + selectedItem.name;
                batchStock.DisplaySalesBatchList();
                // The dialog result is ignored here. Only whether SelectedItem is null decides if
                // the return line is added.
                batchStock.ShowDialog();
                Stock_List stock = batchStock.SelectedItem;

                batchStock = null;

                if (stock == null)
                {
                    MessageBox.Show(MessageResources.Batch_number_not_selected_or_entered, MessageResources.Message, MessageBoxButton.OK, MessageBoxImage.Stop);
                    txtItemSearch.Focus();
                    return false;
                }

                Sales_invoice item1 = addItem(selectedItem);
                item1.batch_no = stock.batch_no;
                item1.batch_dt = stock.batch_dt;
                // When the chosen batch has no mrp, the mrp that addItem copied from the item is
                // kept.
                item1.mrp = stock.mrp ?? item1.mrp;
                item1.purchase_no = stock.inv_no;
                item1.purchase_dt = stock.inv_dt;
                Vm.CalculateItemAmount(item1);
                Vm.CalcualteTotalAmount();
            }
            else if (itemGroup.stock_type == (int)Libra.Utility.StockType.Quantity)
            {
                // The grid applies its quantity maximum only in sale mode, so this stock_qty of 1
                // does not limit the returned quantity.
                selectedItem.qty = 1;
                Sales_invoice item1 = addItem(selectedItem);
                Vm.CalculateItemAmount(item1);
                Vm.CalcualteTotalAmount();
            }
            else if (itemGroup.stock_type == (int)Libra.Utility.StockType.None)
            {
                selectedItem.qty = 1;
                Sales_invoice item1 = addItem(selectedItem);
                item1.stock_qty = int.MaxValue;
                Vm.CalculateItemAmount(item1);
                Vm.CalcualteTotalAmount();
            }

            return true;
        }

        /// <summary>
        /// Builds an invoice row with quantity 1, the item's mrp, vat and rack, the selling rate
        /// and discount (0 when null), and stock_qty taken from the item's qty. IsNewEntry set to
        /// true is what lets grdSales_BeginningEdit allow editing and what the stock subtraction
        /// counts. The amount is computed before the row joins SalesInvoice, and totals are
        /// recomputed afterwards. Callers may override fields and recalculate.
        /// </summary>
        private Sales_invoice addItem(Items selectedItem)
        {
            //Add to Sales Invoice
            Sales_invoice salesInvoiceItem = new Sales_invoice();
            salesInvoiceItem.Item_Id = selectedItem.Id;
            salesInvoiceItem.Item_Name = selectedItem.name;
            salesInvoiceItem.qty = 1;
            salesInvoiceItem.mrp = selectedItem.mrp;
            salesInvoiceItem.rate = selectedItem.selling_rate ?? 0;
            salesInvoiceItem.vat_per = selectedItem.vat;
            salesInvoiceItem.mrp_discount = selectedItem.discount ?? 0;
            salesInvoiceItem.rack_no = selectedItem.rack_no;
            salesInvoiceItem.stock_qty = selectedItem.qty;
            salesInvoiceItem.IsNewEntry = true;
            salesInvoiceItem.type = Vm.SalesType;
            Vm.CalculateItemAmount(salesInvoiceItem);

            Vm.SalesInvoice.Add(salesInvoiceItem);

            Vm.CalcualteTotalAmount();

            return salesInvoiceItem;
        }

        /// <summary>
        /// Dispatches on the button's CommandParameter string through independent checks. Focus
        /// returns to the item search box before the new-window check, so opening another sales
        /// window happens last.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            var btnCmd = sender as Button;

            if (btnCmd.CommandParameter.ToString() == "SearchItem")
            { DisplaySearchItem(); }

            if (btnCmd.CommandParameter.ToString() == "SearchCustomer")
            { DisplaySearchCustomer(); }

            if (btnCmd.CommandParameter.ToString() == "SearchTransactions")
            {
                DisplaySalesTransaction();
            }

            if (btnCmd.CommandParameter.ToString() == "SaveSales")
            { SaveSalesTransaction(); }

            if (btnCmd.CommandParameter.ToString() == "salesDetails")
            { DisplaySalesDetails(); }

            if (btnCmd.CommandParameter.ToString() == "Calc")
            { DisplayCalc(); }

            if (btnCmd.CommandParameter.ToString() == "Refresh")
            { RefreshScreen(); }

            if (btnCmd.CommandParameter.ToString() == "Cash_Transaction")
            { Vm.SelectCashAccount(); }

            if (btnCmd.CommandParameter.ToString() == "Credit_Card_Transaction")
            { Vm.SelectCreditCardAccount(); }

            if (btnCmd.CommandParameter.ToString() == "Cheque_Transaction")
            { Vm.SelectChequeAccount(); }

            if (btnCmd.CommandParameter.ToString() == "DeleteInvoice")
            {
                DeleteInvoice();
            }

            if (btnCmd.CommandParameter.ToString() == "QuickLinkClick")
            {
                // A quick-link button's Tag holds an item Id. The Id is turned into the item's
                // name, which then goes through the same lookup as typed text.
                if (btnCmd.Tag != null)
                {
                    var ItemName = Libra.Utility.Instance.ItemsColl.Where(s => s.Id == Convert.ToInt64(btnCmd.Tag)).Select(s => s.name).FirstOrDefault();
                    if (ItemName != null)
                    {
                        addItemToSalesRegister(ItemName);
                    }
                }

            }
            txtItemSearch.Focus();

            if (btnCmd.CommandParameter.ToString() == "Open_New_Sales_Entry_Screen")
            {
                OpenNewSalesWindow();
            }
        }

        /// <summary>
        /// Creates a second SalesEntry flagged as a popup and hosts it in a SalesDlg the same size
        /// as this page. Show is modeless, so both pages stay usable, and the new page's own
        /// Sales_Loaded gives it a separate view model.
        /// </summary>
        private void OpenNewSalesWindow()
        {
            SalesEntry sales= new SalesEntry();
            sales.IsPopupWindow = true;
            Sales.SalesDlg dlgSSInvoice = new Sales.SalesDlg();
            dlgSSInvoice.Width = this.Width;
            dlgSSInvoice.Height = this.Height;
            dlgSSInvoice.Content = sales;
            dlgSSInvoice.Show();
            dlgSSInvoice.ShowActivated = true;
        }

        /// <summary>
        /// Checks run in order and each failure stops with a message. The user needs contributor or
        /// add-new rights, and add-new alone cannot update an existing bill (IsEdit). Cheque
        /// payments are refused while the selected customer has Id 1. The invoice must have rows,
        /// and no row may have zero qty or zero totalAmount. Only edits ask for confirmation before
        /// saving.
        /// </summary>
        private void SaveSalesTransaction()
        {
            if (accessRightContributor == true || accessRightAddNew == true)
            {
                if (accessRightAddNew == true && accessRightContributor == false && Vm.IsEdit == true)
                {
                    MessageBox.Show(MessageResources.User_does_not_have_privilege_to_modify_transaction, MessageResources.Access_denied, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    return;
                }
            }
            else
            {
                MessageBox.Show(MessageResources.User_access_Denied, MessageResources.Access_denied, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            // This blocks cheque payments while the customer with Id 1 is selected.
            if (Vm.PaymentType == TooltipResources.Cheque_Transaction && Vm.SelectedCustomer.Id == 1)
            {
                MessageBox.Show(MessageResources.select_the_Customer_for_credit_transaction, MessageResources.Message, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            if (Vm.SalesInvoice.Count == 0)
            {
                MessageBox.Show(MessageResources.Nothing_to_Save, MessageResources.Message, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            if (Vm.SalesInvoice.Where(s => s.qty == 0).Count() > 0)
            {
                MessageBox.Show(MessageResources.Quantity_can_not_be_blank + Environment.NewLine + MessageResources.Enter_valid_item_details, MessageResources.Message, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            if (Vm.SalesInvoice.Where(s => s.totalAmount == 0).Count() > 0)
            {
                MessageBox.Show(MessageResources.Amount_can_not_be_blank + Environment.NewLine + MessageResources.Enter_valid_item_details, MessageResources.Message, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            MessageBoxResult optionSelect = MessageBoxResult.Yes;

            if (Vm.IsEdit == true)
            {
                optionSelect = MessageBox.Show(MessageResources.Do_you_want_to_Update, MessageResources.Message, MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (optionSelect == MessageBoxResult.No)
                    return;
            }

            UiServices.SetBusyState();

          

            // Save is called with 1 here and with 2 in DeleteInvoice. The returned bill number is
            // shown in the status bar.
            long? bill_no = Vm.Save(1);
            lblStatusDescription.Text = LabelResources.Last_saved_bill_number + " : " + bill_no.ToString() + "  ";

            // A popup sales window closes itself once its bill is saved.
            if (IsPopupWindow == true)
            {
                var win = Window.GetWindow(this);
                win.Close();
            }
        }

        /// <summary>
        /// Ctrl+Q lands here. It selects the last row and opens column 3, the column that
        /// grdSales_BeginningEdit caps at stock_qty, for editing. With an empty invoice it does
        /// nothing.
        /// </summary>
        private void EditItem()
        {
            if (Vm.SalesInvoice.Count > 0)
            {
                grdSales.SelectedIndex = Vm.SalesInvoice.Count - 1;
                grdSales.CurrentCell = grdSales[Vm.SalesInvoice.Count - 1, 3];
                grdSales.BeginEdit();
                grdSales.Focus();
            }
        }
        private void DisplaySalesDetails()
        {
            Sales.SalesDetails details = new Sales.SalesDetails();
            details.DataContext = Vm;
            details.ShowDialog();
            txtItemSearch.Focus();
        }

        /// <summary>
        /// The transaction dialog can load an existing bill into Vm. When it does, the status hint
        /// is cleared; otherwise the quantity-edit hint is restored.
        /// </summary>
        private void DisplaySalesTransaction()
        {
            Sales.SalesTransaction transaction = new Sales.SalesTransaction();
            transaction.DataContext = Vm;
            transaction.ShowDialog();

            if (Vm.IsEdit)
                lblStatusDescription.Text = "";
            else
                UpdateStatusDescription();

            txtItemSearch.Focus();
        }
        private void DisplayBatchStock()
        {
            Sales.BatchStock batchStock = new Sales.BatchStock();
            batchStock.DataContext = Vm;
            batchStock.ShowDialog();
            txtItemSearch.Focus();
        }
        private void DisplaySearchCustomer()
        {
            Sales.SearchCustomer customer = new Sales.SearchCustomer();
            customer.DataContext = Vm;
            customer.ShowDialog();
            txtItemSearch.Focus();
        }
        /// <summary>
        /// A picked item only fills the box with the item's name, so the user still confirms with
        /// Return or Tab to add it. Selecting the text lets new typing replace it.
        /// </summary>
        private void DisplaySearchItem()
        {
            var frmItemsSearch = new ItemsSearch();
            frmItemsSearch.Refresh();
            frmItemsSearch.ShowDialog();
            if (frmItemsSearch.SelectedItemId > 0)
            {
                txtItemSearch.Text = Libra.Utility.Instance.ItemsColl.Where(s => s.Id == frmItemsSearch.SelectedItemId).FirstOrDefault().name;
                frmItemsSearch = null;
            }
            txtItemSearch.SelectAll();
            txtItemSearch.Focus();
        }
        /// <summary>
        /// Asks before discarding the screen. It then resets the view model and reloads the shared
        /// defaults, in that order.
        /// </summary>
        private void RefreshScreen()
        {
            if (MessageBox.Show(MessageResources.Do_you_want_to_refresh_the_screen, MessageResources.Message, MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No)
            {
                return;
            }
            UpdateStatusDescription();
            UiServices.SetBusyState();
            Vm.Refresh();
            Libra.Utility.Instance.LoadDefaults();
            txtItemSearch.Focus();
        }
        /// <summary>
        /// Re-reads the contributor right through GrantAccess rather than using the cached field.
        /// The confirmation defaults to No, and deletion goes through Save(2) for the currently
        /// selected bill.
        /// </summary>
        private void DeleteInvoice()
        {
            if (Libra.Utility.Instance.GrantAccess(Library.Utility.AccessRights.SalesContributor) == false)
            {
                MessageBox.Show(MessageResources.User_access_Denied, MessageResources.Access_denied, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                txtItemSearch.Focus();
                return;
            }

            if (MessageBox.Show(MessageResources.Do_you_want_to_Delete + " " + LabelResources.Bill_no + " : " + Vm.SelectedSalesHeader.bill_no, MessageResources.Warning, MessageBoxButton.YesNo, MessageBoxImage.Stop, MessageBoxResult.No) == MessageBoxResult.No)
            {
                txtItemSearch.Focus();
                return;
            }
            Vm.Save(2);
            txtItemSearch.Text = "";
            txtItemSearch.Focus();
        }
        /// <summary>
        /// Starts the Windows calculator. Any failure to start it is swallowed so the page carries
        /// on. Disposing the Process object releases only the handle, and the calculator keeps
        /// running.
        /// </summary>
        private void DisplayCalc()
        {
            try
            {
                Process _Cal = null;
                if (_Cal == null)
                {
                    _Cal = new Process();
                    _Cal.StartInfo.FileName = "Calc.exe";
                    _Cal.Start();
                    _Cal.Dispose();
                }
                else
                {
                    _Cal.Close();
                    _Cal.Dispose();
                }
            }
            catch (Exception) { }

            txtItemSearch.Focus();
        }

        /// <summary>
        /// Return or Tab in column 3, 4 or 5 commits the edit and recalculates that row and the
        /// totals. The row index is read before EndEdit and used to index Vm.SalesInvoice, which
        /// relies on the grid rows being in the collection's order. Marking the key handled keeps
        /// the grid from acting on it.
        /// </summary>
        private void grdSales_KeyDown(object sender, KeyEventArgs e)
        {

            if (e.Key == Key.Return || e.Key == Key.Tab)
            {
                if (grdSales.CurrentRow != null)
                {
                  
                    if (grdSales.CurrentColumn.Index == 3 || grdSales.CurrentColumn.Index == 4 || grdSales.CurrentColumn.Index == 5)
                    {
                      
                        int currentRowIndex = grdSales.CurrentRow.Index;
                        grdSales.EndEdit();
                        e.Handled = true;
                        var item = Vm.SalesInvoice[currentRowIndex];


                        // After an edit in column 5, a discount above the rate is lowered to the
                        // rate. For example, a rate of 50 with a discount of 60 becomes a discount
                        // of 50.
                        if (grdSales.CurrentColumn.Index == 5)
                        {
                            if (item.discount > item.rate)
                            {
                                item.discount = item.rate;
                            } 
                        }

                        Vm.CalculateItemAmount(item);
                        Vm.CalcualteTotalAmount();
                    }
                }
            }

        }

        /// <summary>
        /// Saved rows (IsNewEntry false) cannot be edited at all. In sale mode, quantity column 3
        /// is capped at the row's stock_qty: with a stock_qty of 5, the largest quantity allowed is
        /// 5, while items without stock tracking carry int.MaxValue.
        /// </summary>
        private void grdSales_BeginningEdit(object sender, C1.WPF.DataGrid.DataGridBeginningEditEventArgs e)
        {
            var row=e.Row.DataItem as Sales_invoice;
            if (row.IsNewEntry == false)
            {
                e.Cancel = true;
                return;
            }

            if (e.Column.Index == 3 && Vm.SalesType == Libra.Utility.Instance.SaleType)
            {
                ((C1.WPF.DataGrid.DataGridNumericColumn)(e.Column)).Maximum = Convert.ToDouble(row.stock_qty);    
            }
           
        }

        /// <summary>
        /// The button's CommandParameter carries its row. After a confirmation that defaults to No,
        /// the row is removed and the totals are recomputed.
        /// </summary>
        private void btnDeleteRow_Click(object sender, RoutedEventArgs e)
        {
            Sales_invoice dataItem = (Sales_invoice)((Button)sender).CommandParameter;

            if (dataItem != null)
            {
                if (MessageBox.Show(MessageResources.Do_you_want_to_Delete + " : " + dataItem.Item_Name, MessageResources.Warning, MessageBoxButton.YesNo, MessageBoxImage.Stop, MessageBoxResult.No) == MessageBoxResult.No)
                {
                    txtItemSearch.Focus();
                    return;
                }
                Vm.SalesInvoice.Remove(dataItem);
                Vm.CalculateItemAmount(dataItem);
                Vm.CalcualteTotalAmount();
            }
            txtItemSearch.Focus();
        }

        /// <summary>
        /// In sale mode on a new invoice, every cell shows the row's available stock (stock_qty) as
        /// its tooltip. While a bill is being edited, no tooltip is set.
        /// </summary>
        private void grdSales_LoadedCellPresenter(object sender, DataGridCellEventArgs e)
        {
            if (Vm.SalesType == Libra.Utility.Instance.SaleType && Vm.IsEdit==false)
            {
                Sales_invoice row = e.Cell.Row.DataItem as Sales_invoice;
                if (row != null)
                {
                    ToolTipService.SetToolTip(e.Cell.Presenter, LabelResources.Total_Available_Stock + " " + row.stock_qty.ToString());
                }
            }
         }

        /// <summary>
        /// Opens the SalesItem dialog filled from the selected row, with the rack number taken from
        /// the matching item in ItemsColl. Without a selected row it does nothing.
        /// </summary>
        private void menuMore_Click(object sender, RoutedEventArgs e)
        {
            if (grdSales.SelectedIndex != -1)
            {
                var dlgSalesItem = new Sales.SalesItem();
                dlgSalesItem.DataContext = this.Vm;

                var salesItem = grdSales.SelectedItem as Sales_invoice ;
                if (salesItem != null)
                {
                    var item = Libra.Utility.Instance.ItemsColl.Where(s => s.Id == salesItem.Item_Id).FirstOrDefault();
                    dlgSalesItem.txtMaterial.Text = salesItem.Item_Name;
                    dlgSalesItem.txtStockInHand.Text = salesItem.stock_qty.ToString();
                    dlgSalesItem.txtRackNo.Text = item.rack_no;
                    dlgSalesItem.txtBatchNo.Text = salesItem.batch_no;
                    dlgSalesItem.txtBatchDt.Text = salesItem.batch_dt.ToString();
                }

                dlgSalesItem.ShowDialog();
            }
        }
    }
}
