/*
 * Code-behind for a WPF page where the user enters a purchase or purchase-return invoice for a
 * trader, one line at a time, in a C1 data grid bound to the PurchaseViewModel held in
 * DataContext. The grid's KeyDown handler moves Enter and Tab through the columns. Along the way
 * it resolves each line's item from a barcode or an item id, checks batch numbers and computes the
 * line amount and VAT, and the totals panel is then recomputed from the view model's rows. The
 * header comes first: a trader and an invoice number must be set, and leaving the invoice number
 * box loads any matching existing invoice. Saving and deleting pass access checks and
 * confirmations, then reset the page through refreshScreen.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Globalization;
using System.Windows.Markup;
using InventoryPlus.ViewModel;
using Business.Entities.Entities;
using Business.Entities;
using InventoryPlus.Library;
using C1.WPF.DataGrid.Summaries;

namespace InventoryPlus.Views
{
    public partial class Purchase : Page
    {
        /// <summary>
        /// Work that reads Vm waits for Purchase_Loaded, so only component setup and the event hook
        /// happen at construction.
        /// </summary>
        public Purchase()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(Purchase_Loaded);
        }

        /// <summary>
        /// Vm.onLoad runs first because the barcode setting and the item collection read just after
        /// it come from the view model.
        /// </summary>
        void Purchase_Loaded(object sender, RoutedEventArgs e)
        {
            // WPF bindings format dates and numbers using the element's Language, not the thread
            // culture, so it is set here from the current culture.
            Language = XmlLanguage.GetLanguage(System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag);
            Vm.onLoad();
            // Column 0 is the barcode column. This code only ever makes it visible, so when the
            // setting is off its visibility is whatever the markup gives it.
            if (Vm.DefaultSettings.barcode_enabled == true)
            {
                grdPurchase.Columns[0].Visibility = System.Windows.Visibility.Visible;
            }
            
            cmbItem.ItemsSource = Vm.ItemsColl;

            // The invoice date defaults to Utility.Instance.LoginDate and cannot be set later than
            // Utility.Instance.FyearEnd.
            txtInvDate.DateTime = Utility.Instance.LoginDate;
            txtInvDate.MaxDate = Utility.Instance.FyearEnd;

            // A handler added with += only receives key presses that no inner control has already
            // marked handled.
            this.KeyDown += new KeyEventHandler(Purchase_KeyDown);

            // display the aggregate value (count of items) in the Column
            C1.WPF.DataGrid.DataGridColumn dataGridColumn = grdPurchase.Columns["Item_Id"];
            // The count aggregate on the Item_Id column shows the number of grid rows after the
            // Total_Items label; three rows, for example, show the label followed by " 3".
            DataGridAggregatesCollection aggregatesCollection = new DataGridAggregatesCollection()
            {
                new DataGridAggregateCount() { ResultFormat= LocalResources.LabelResources.Total_Items + " {0}" }
            };
            DataGridAggregate.SetAggregateFunctions(dataGridColumn, aggregatesCollection);
            // The first trader is preselected and focused, so header entry starts in the trader
            // box.
            cmbTrader.SelectedIndex = 0;
            cmbTrader.Focus();
        }

        /// <summary>
        /// Ctrl+Q opens the editor in column 7 of the current row, but only while the view model
        /// reports a selected row (SelectedIndex of 0 or more).
        /// </summary>
        private void Purchase_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Q && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
            {
                e.Handled = true;
                if (Vm.SelectedIndex >= 0)
                {
                    grdPurchase.BeginEdit(grdPurchase.CurrentRow.Index, 7);
                }                
            }
        }

        /// <summary>
        /// DataContext is cast directly, so a DataContext of any other type throws
        /// InvalidCastException, and a null one makes every member access through Vm throw.
        /// </summary>
        public InventoryPlus.ViewModel.PurchaseViewModel Vm
        {
            get
            {
                return (InventoryPlus.ViewModel.PurchaseViewModel)this.DataContext;
            }
        }

        /// <summary>
        /// The checks run in header order and each failure focuses the field to fix. Head_Id is 0
        /// when no header is selected, and refreshScreen resets it to 0, so after a refresh a
        /// header has to be chosen again before lines can be added.
        /// </summary>
        private void btnNew_Click(object sender, RoutedEventArgs e)
        {
            if (Vm.SelectedPurchaseHeader.Head_Id == 0)
            {
                cmbTrader.Focus();
                return;
            }

            // The header's bill_no and the text box must both be non-blank. If either one is
            // blank, focus goes back to the invoice number.
            if (Vm.SelectedPurchaseHeader.bill_no == null || Vm.SelectedPurchaseHeader.bill_no.Trim().Length==0)
            {
                txtInvNo.Focus();
                return;
            }

            if (txtInvNo.Text.Trim().Length == 0)
            {
                txtInvNo.Focus();
                return;
            }

            // A line is added only when the list is empty or its first row already has an item, so
            // pressing New while the first row is still blank reuses that row instead of adding
            // another.
            if (Vm.PurchaseInvoice.Count == 0 || (Vm.PurchaseInvoice[0].Item_Id != 0))
            {                
                    string type = Utility.Instance.PurchaseType;

                    if ((bool)(rbtnPurchaseReturn.IsChecked))
                    {
                        type = Utility.Instance.PurchaseReturnType;
                    }

                    Vm.AddNewPurchaseInvoice(type);                       
            }

            // Editing starts in the first row: in the barcode column when barcode entry is on,
            // otherwise in the item column. A null setting counts as off.
            grdPurchase.SelectedIndex = 0;
            if (Vm.DefaultSettings.barcode_enabled ?? false)
            {
                grdPurchase.CurrentCell = grdPurchase[0, 0];
            }
            else
            {
                grdPurchase.CurrentCell = grdPurchase[0, 1];
            }
            grdPurchase.BeginEdit();
            grdPurchase.Focus();

            Vm.isSaveBtnEnable = true;
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            // The confirmation names the item of the view model's selected row, or no name when
            // its id matches no item. The row actually removed is the one at the grid's
            // SelectedIndex.
            if (grdPurchase.SelectedIndex >= 0)
            {
                Items item = Utility.Instance.ItemsColl.Where(s => s.Id == Vm.PurchaseInvoice[Vm.SelectedIndex].Item_Id).FirstOrDefault();

                if (System.Windows.MessageBox.Show(LocalResources.MessageResources.Do_you_want_to_Delete + " : " + (item != null ? item.name : ""), LocalResources.MessageResources.Message, MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.No)
                {
                    return;
                }
                Vm.PurchaseInvoice.RemoveAt(grdPurchase.SelectedIndex);
                grdPurchase.Refresh(false, true, true, true, true);
                // Once no rows are left, delete and save are both disabled until btnNew_Click
                // turns save back on.
                if (Vm.PurchaseInvoice.Count == 0)
                {
                    Vm.isDeleteBtnEnable = false;
                    Vm.isSaveBtnEnable = false;
                }
                TotalPurchaseDetailsControlUpdate();
            }
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // Each kind of missing value shows its own message box, so blank items, quantities and
            // rates together give three boxes before the save stops. A null qty or rate is not
            // counted, because comparing null with 0 is false.
            int missingItemCount = Vm.PurchaseInvoice.Where(s => s.Item_Id == 0).Count();

            int missingQtyCount = Vm.PurchaseInvoice.Where(s => s.qty == 0).Count();

            int missingRateCount = Vm.PurchaseInvoice.Where(s => s.rate == 0).Count();

            if (missingQtyCount > 0 || missingRateCount > 0 || missingItemCount > 0)
            {
                if (missingItemCount > 0)
                {
                    MessageBox.Show(LocalResources.MessageResources.Item_Name_can_not_be_blank, LocalResources.MessageResources.Message, MessageBoxButton.OK, MessageBoxImage.Stop);
                }
                if (missingQtyCount > 0)
                {
                    MessageBox.Show(LocalResources.MessageResources.Quantity_can_not_be_blank, LocalResources.MessageResources.Message, MessageBoxButton.OK, MessageBoxImage.Stop);
                }

                if (missingRateCount > 0)
                {
                    MessageBox.Show(LocalResources.MessageResources.Rate_can_not_be_blank, LocalResources.MessageResources.Message, MessageBoxButton.OK, MessageBoxImage.Stop);
                }
                
                return;
            }

            // From here the remaining checks return silently, with no message.
            if (txtInvNo.Text.Trim().Length == 0)
            {                
                return;
            }
          
            if (cmbTrader.SelectedIndex==-1)
            {
                return;
            }

            if (Vm.PurchaseInvoice.Count == 0)
            {
                return;
            }

            // The access right is checked before the confirmation question, and both happen before
            // the busy cursor is set.
            if (!(Utility.Instance.GrantAccess(Utility.AccessRights.PurchaseContributor)))
            {
                MessageBox.Show(LocalResources.MessageResources.User_access_Denied, LocalResources.MessageResources.Access_denied, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            if (System.Windows.MessageBox.Show(LocalResources.MessageResources.Do_you_want_to_Save, LocalResources.MessageResources.Message, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
            {
                return;
            }

            UiServices.SetBusyState();
            // btnDeletePurchase_Click calls this same method with 2 instead of 1.
            Vm.Save(1);            
            // refreshScreen asks for confirmation again only if PurchaseInvoice still holds rows
            // after the save.
            refreshScreen();
            cmbTrader.Focus();
        }

        private void btnRefresh_Click(object sender, RoutedEventArgs e)
        {
            refreshScreen();
        }

        /// <summary>
        /// The user is asked only when lines exist; an empty list resets without a prompt.
        /// </summary>
        private void refreshScreen()
        {            
            if (Vm.PurchaseInvoice.Count>0)
            {
                if (System.Windows.MessageBox.Show(LocalResources.MessageResources.Do_you_want_to_refresh_the_screen, LocalResources.MessageResources.Message, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                {
                    return;
                }
            }

            Vm.Refresh();
            Vm.ClearScreen();
            // Setting Head_Id to 0 makes btnNew_Click refuse to add lines until a header is chosen
            // again.
            Vm.SelectedPurchaseHeader.Head_Id = 0;
            cmbTrader.Text = "";           
            // Besides zeroing the totals, this also disables Save and hides the delete-invoice
            // button.
            TotalPurchaseDetailsControlClear();
            cmbTrader.Focus();
        }

        public void TotalPurchaseDetailsControlUpdate()
        {
            try
            {
                // Enumerable.Sum over nullable decimals skips null values. Convert.ToInt64 then
                // rounds to the nearest whole number, with halves going to the even neighbour:
                // 150.70 gives 151, and 12.5 gives 12.
                decimal? totalAmount = Vm.PurchaseInvoice.Sum(s => s.amount);
                decimal? totalVat = Vm.PurchaseInvoice.Sum(s => s.vat_amt);

                txtTotalAmount.Value = totalAmount.HasValue ? Convert.ToInt64(totalAmount.Value) : 0;
                txtVatAmt.Value = totalVat.HasValue ? Convert.ToInt64(totalVat.Value) : 0;
                
                // Net is total plus VAT plus additions minus deductions, so 151 + 8 + 10 - 5 gives
                // 164. Any exception in this block is caught and ignored, which leaves each field
                // with whatever was assigned to it before the failure.
                txtNetAmount.Value = txtTotalAmount.Value + txtVatAmt.Value + txtAddOthers.Value - txtLessOthers.Value;               
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Only total and VAT are zeroed. The add and less fields keep their values, so the net
        /// becomes, for example, 10 - 5 = 5.
        /// </summary>
        public void TotalPurchaseDetailsControlClear()
        {
            txtTotalAmount.Value = 0;
            txtVatAmt.Value = 0;

            txtNetAmount.Value = txtTotalAmount.Value + txtVatAmt.Value + txtAddOthers.Value - txtLessOthers.Value;
            btnSave.IsEnabled = false;
            btnDeletePurchase.Visibility = System.Windows.Visibility.Collapsed;
        }

        private void grdPurchase_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Tab)
            {
                // Enter and Tab only advance when the current column is not the last one. With 9
                // columns, for example, columns 0 to 7 advance, while column 8 or an empty list
                // sends focus to btnNew.
                if ((grdPurchase.Columns.Count - 2 >= grdPurchase.CurrentColumn.Index) && (Vm.PurchaseInvoice.Count > 0))
                {
                    e.Handled = true;
                    // Row and column are captured before EndEdit and before later steps move
                    // CurrentColumn. colIndex is compared at the end to tell whether anything has
                    // already moved the cursor.
                    int rowIndex = grdPurchase.CurrentRow.Index;
                    int colIndex = grdPurchase.CurrentColumn.Index;
                    grdPurchase.EndEdit();
                    
                    var selectedPurchaseItm = Vm.PurchaseInvoice[Vm.SelectedIndex];

                    // In column 0 the Item_Id is cleared, so refreshGridRow looks the item up
                    // again by its barcode.
                    if (grdPurchase.CurrentColumn.Index == 0)
                    {
                        selectedPurchaseItm.Item_Id = 0;
                        refreshGridRow(selectedPurchaseItm);
                    }

                    if (grdPurchase.CurrentColumn.Index == 1)
                    {
                        if (selectedPurchaseItm.Item_Id>0)
                        {
                            refreshGridRow(selectedPurchaseItm);                            
                        }                        
                    }

                    // Pressing Enter in column 0 or 1 while the row has neither an item nor a
                    // barcode reopens the same cell, so the user cannot leave it empty with Enter.
                    // Tab skips this check.
                    if (e.Key == Key.Return)
                    {
                        if (((colIndex == 0) || (colIndex == 1)) & (selectedPurchaseItm == null || (selectedPurchaseItm.Item_Id == 0 && (selectedPurchaseItm.barcode == null || selectedPurchaseItm.barcode.Trim().Length == 0))))
                        {
                            grdPurchase.BeginEdit(rowIndex, colIndex);
                            return;
                        }
                    }

                    if (grdPurchase.CurrentColumn.Index == 2)
                    {
                        // In return mode, a batch number that ValidateBatchNumberItem rejects
                        // prompts the user to continue. Answering No sends editing back to the
                        // barcode or item column.
                        if ((bool)(rbtnPurchaseReturn.IsChecked) && (selectedPurchaseItm.batch_no != null && selectedPurchaseItm.batch_no.Length > 0))
                        {
                            
                            if (!(Vm.ValidateBatchNumberItem()))
                            {
                                if (MessageBox.Show(LocalResources.MessageResources.Batch_No_Not_found_in_Purchase_Ledger + "\n" + LocalResources.MessageResources.Do_you_want_to_Continue, LocalResources.MessageResources.Message, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                                {
                                    if (Vm.DefaultSettings.barcode_enabled ?? false)
                                    {
                                        grdPurchase.BeginEdit(rowIndex, 0);
                                        return;
                                    }
                                    else
                                    {
                                        grdPurchase.BeginEdit(rowIndex, 1);
                                        return;
                                    }                                    
                                }
                            }
                            
                        }
                        
                        // In purchase mode with barcode entry on, a batch number that already
                        // exists prompts with that number shown. Answering No sends editing back
                        // to column 0.
                        if ((bool)(rbtnPurchase.IsChecked) && ((selectedPurchaseItm.batch_no != null && selectedPurchaseItm.batch_no.Length > 0)) && Vm.DefaultSettings.barcode_enabled == true)
                        {
                            string barCode = selectedPurchaseItm.batch_no;
                            if (Vm.ValidateBatchNumberExists())
                            {
                                if (System.Windows.MessageBox.Show(barCode + " - " + LocalResources.MessageResources.Batch_No_found_in_Purchase_Ledger, LocalResources.MessageResources.Message, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                                {
                                    if (Vm.DefaultSettings.barcode_enabled ?? false)
                                    {
                                        grdPurchase.BeginEdit(rowIndex, 0);
                                        return;
                                    }
                                    else
                                    {
                                        grdPurchase.BeginEdit(rowIndex, 1);
                                        return;
                                    }                                                                       
                                }
                            }
                        }                                                
                    }
                    // When ShowExpireDate is false, column 3 is skipped and the cursor goes to
                    // column 5.
                    if ((grdPurchase.CurrentColumn.Index == 3) && (Vm.ShowExpireDate == false))
                    {
                        grdPurchase.CurrentColumn = grdPurchase.Columns[5];
                    }

                    // At column 5, a rate or lc that is zero (not null) takes the mrp value, and
                    // the cursor then jumps to column 7.
                    if (grdPurchase.CurrentColumn.Index == 5)
                    {
                        if ((selectedPurchaseItm.rate == 0) && (selectedPurchaseItm.rate != null))
                        {
                            selectedPurchaseItm.rate = selectedPurchaseItm.mrp;
                        }
                        if ((selectedPurchaseItm.lc == 0) && (selectedPurchaseItm.lc != null))
                        {
                            selectedPurchaseItm.lc = selectedPurchaseItm.mrp;
                        }
                        grdPurchase.CurrentColumn = grdPurchase.Columns[7];
                    }

                    // If nothing above moved the cursor, it steps one column to the right.
                    if (grdPurchase.CurrentColumn.Index == colIndex)
                    {
                        grdPurchase.CurrentColumn = grdPurchase.Columns[colIndex + 1];
                    }
                    // At column 7 or 8, once qty is positive, the line is finished: amount = qty ×
                    // lc and vat_amt = amount × vat_per / 100. For example, 4 × 25 gives 100, and
                    // 5 percent of that gives 5.
                    if ((grdPurchase.CurrentColumn.Index == 7) || (grdPurchase.CurrentColumn.Index == 8))
                    {
                        if (selectedPurchaseItm != null)
                        {
                            if (selectedPurchaseItm.qty > 0 && selectedPurchaseItm.qty != null)
                            {
                                selectedPurchaseItm.amount = selectedPurchaseItm.qty * selectedPurchaseItm.lc;
                                selectedPurchaseItm.vat_amt = selectedPurchaseItm.amount * selectedPurchaseItm.vat_per / 100;
                                grdPurchase.Refresh(false, true, true, true, true);
                                TotalPurchaseDetailsControlUpdate();
                                btnNew.Focus();
                                return;
                            }
                        }
                    }

                    // Otherwise the editor reopens at whichever column is now current.
                    grdPurchase.BeginEdit(rowIndex, grdPurchase.CurrentColumn.Index);
                }
                else
                {
                    e.Handled = true;
                    btnNew.Focus();
                }
            }

            // Alt-modified keys arrive as Key.System. Marking them handled stops them from
            // travelling further up the element tree.
            if (e.Key == Key.System)
            {
                e.Handled = true;
            }

            // Ctrl+Q inside the grid jumps to column 7 of the current row, the same as the
            // page-level shortcut.
            if (e.Key == Key.Q && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
            {
                e.Handled = true;
                if (grdPurchase.CurrentRow != null)
                {
                    grdPurchase.BeginEdit(grdPurchase.CurrentRow.Index, 7);
                }
            }
            
            // F2 opens a modal item search. A picked item id is written into the view model's
            // selected row, and the item column is reopened so that Enter there runs
            // refreshGridRow.
            if (e.Key == Key.F2)
            {
                e.Handled = true;
                ItemsSearch itemSearch = new ItemsSearch();
                itemSearch.Refresh();
                itemSearch.ShowDialog();
                if ((itemSearch.SelectedItemId > 0) && (Vm.SelectedIndex >= 0))
                {
                    Vm.PurchaseInvoice[Vm.SelectedIndex].Item_Id = itemSearch.SelectedItemId;
                    grdPurchase.BeginEdit(grdPurchase.CurrentRow.Index, 1);
                    itemSearch = null;
                }
            }
        }

        /// <summary>
        /// Resolves the row's item from Utility.Instance.ItemsColl, by barcode when one is typed
        /// and by Item_Id otherwise. It then fills in defaults and chooses the next column to edit.
        /// </summary>
        private void refreshGridRow(Purchase_invoice selectedPurchaseItm)
        {
            Items selectedItem = null;
            // Column 4 is hidden first and shown again only for a batch-stocked group whose
            // show_expiredt is true.
            grdPurchase.Columns[4].Visibility = System.Windows.Visibility.Hidden;

            if (selectedPurchaseItm.barcode != null && selectedPurchaseItm.barcode.Length > 0)
            {
                selectedItem = Utility.Instance.ItemsColl.Where(s => s.barcode == selectedPurchaseItm.barcode).FirstOrDefault();
            }
            else
            {
                selectedItem = Utility.Instance.ItemsColl.Where(s => s.Id == selectedPurchaseItm.Item_Id).FirstOrDefault();
            }         

            if (selectedItem!=null)
            {
                selectedPurchaseItm.Item_Id = selectedItem.Id;
                
                // The quantity defaults to the item's purchase_unit only when it is zero; a null
                // quantity or a typed value is left as it is.
                if (selectedPurchaseItm.qty == 0 && selectedPurchaseItm.qty != null)
                {
                    selectedPurchaseItm.qty = selectedItem.purchase_unit;
                }
                // The group is matched by name against the item's gpname. Batch-stocked groups go
                // to column 2 for the batch number, and all others go straight to column 7.
                Item_groups selectedItemGroup = Utility.Instance.ItemsGroups.Where(s => s.group_name == selectedItem.gpname).FirstOrDefault();
                if ((selectedItemGroup != null && (selectedItemGroup.stock_type == (int)Utility.StockType.Batch)))
                {
                    grdPurchase.CurrentColumn = grdPurchase.Columns[2];
                    if (selectedItemGroup.show_expiredt==true)
                    {
                        grdPurchase.Columns[4].Visibility = System.Windows.Visibility.Visible;
                    }
                }
                else
                {
                    grdPurchase.CurrentColumn = grdPurchase.Columns[7];                    
                }
            }
            else
            {
                // When no item matches, the cursor goes back to the item column.
                grdPurchase.CurrentColumn = grdPurchase.Columns[1];
            }

           // RefreshPurchaseInvoiceItem runs for any positive Item_Id, and it runs before the row
           // is cleared further down for an unmatched lookup.
           if(selectedPurchaseItm.Item_Id>0)
            {
                Vm.RefreshPurchaseInvoiceItem(selectedPurchaseItm.Item_Id);
            }

            TotalPurchaseDetailsControlUpdate();
            
            grdPurchase.Refresh(false,true,true,true,true);
            if (selectedItem!=null)
            {
                // The editor is reopened here only for a matched item whose purchase_unit is
                // positive.
                if (selectedItem.purchase_unit > 0)
                {
                    grdPurchase.BeginEdit(grdPurchase.CurrentRow.Index, grdPurchase.CurrentColumn.Index);
                }
            }
            
            // For an unmatched lookup, clearing the barcode and item id makes the Enter check in
            // grdPurchase_KeyDown keep the user in column 0 or 1.
            if (selectedItem==null)
            {
                selectedPurchaseItm.barcode = "";
                selectedPurchaseItm.Item_Id = 0;
            }
            selectedItem = null;
        }

        /// <summary>
        /// Every numeric box wired to this handler triggers a full recomputation of the totals
        /// whenever its value changes.
        /// </summary>
        private void txtValueChanged(object sender, C1.WPF.PropertyChangedEventArgs<double> e)
        {
            TotalPurchaseDetailsControlUpdate();
        }

        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            // CommandParameter tells the two modes apart. Purchase clears the background and
            // Purchase_Return tints it light pink, and both then go through refreshScreen. Only
            // the checked state acts.
            RadioButton selectedRad = sender as RadioButton;
            if (selectedRad.CommandParameter != null && selectedRad.CommandParameter.ToString() == "Purchase")
            {
                if ((bool)selectedRad.IsChecked)
                {
                    grdDetails.Background = System.Windows.Media.Brushes.Transparent;
                    refreshScreen();
                }
            }
            if (selectedRad.CommandParameter != null && selectedRad.CommandParameter.ToString() == "Purchase_Return")
            {
                if ((bool)selectedRad.IsChecked)
                {
                    grdDetails.Background = System.Windows.Media.Brushes.LightPink;
                    refreshScreen();
                }
            }
        }

        /// <summary>
        /// Vm.Errors counts the binding validation errors currently active. Any positive count
        /// disables save, but falling back to zero does not re-enable it here.
        /// </summary>
        private void Validation_Error(object sender, ValidationErrorEventArgs e)
        {
            if (e.Action == ValidationErrorEventAction.Added)
                Vm.Errors += 1;
            if (e.Action == ValidationErrorEventAction.Removed)
                Vm.Errors -= 1;

            if (Vm.Errors > 0)
            {
                Vm.isSaveBtnEnable = false;
            }
        }

        private void btnDeletePurchase_Click(object sender, RoutedEventArgs e)
        {
            // Deleting the whole invoice requires rows, the PurchaseContributor right and a
            // confirmation that names the invoice number. It then calls Vm.Save(2) and resets the
            // screen.
            if (Vm.PurchaseInvoice == null || Vm.PurchaseInvoice.Count() == 0)
            {
                return;
            }

            if (!(Utility.Instance.GrantAccess(Utility.AccessRights.PurchaseContributor)))
            {
                MessageBox.Show(LocalResources.MessageResources.User_access_Denied, LocalResources.MessageResources.Access_denied, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            if (System.Windows.MessageBox.Show(LocalResources.MessageResources.Do_you_want_to_Delete + " : " + txtInvNo.Text, LocalResources.MessageResources.Message, MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.No)
            {
                return;
            }

                UiServices.SetBusyState();
                Vm.Save(2);                
                refreshScreen();          

        }

        private void txtInvNo_LostFocus(object sender, RoutedEventArgs e)
        {
            // An existing invoice is loaded only when a number is typed and a trader with a
            // positive Id is selected; otherwise the totals are cleared.
            if (txtInvNo.Text.Length > 0 && Vm.SelectedTrader != null && Vm.SelectedTrader.Id > 0)
            {
                LoadPurchase();
            }
            else
            {
                TotalPurchaseDetailsControlClear();
            }
            // Save is enabled either way, which overrides the disable done by
            // TotalPurchaseDetailsControlClear.
            btnSave.IsEnabled = true;
        }

        public void LoadPurchase()
        {
            // Loading requires the PurchaseView right. PurchaseType is taken from the radio
            // buttons before Vm.loadPurchase runs.
            if (!(Utility.Instance.GrantAccess(Utility.AccessRights.PurchaseView)))
            {
                MessageBox.Show(LocalResources.MessageResources.User_access_Denied, LocalResources.MessageResources.Access_denied, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            Vm.PurchaseType = Utility.Instance.PurchaseType;
            if ((bool)(rbtnPurchaseReturn.IsChecked))
            {
                Vm.PurchaseType = Utility.Instance.PurchaseReturnType;
            }            
            UiServices.SetBusyState();
            Vm.loadPurchase();
            // When rows are found, the delete-invoice button is shown, the totals are filled and
            // save is enabled. With no rows, the clear hides that button and disables save.
            if (Vm.PurchaseInvoice.Count > 0)
            {
                btnDeletePurchase.Visibility = System.Windows.Visibility.Visible;
                TotalPurchaseDetailsControlUpdate();
                btnSave.IsEnabled = true;
            }
            else
            {
                TotalPurchaseDetailsControlClear();
            }
        }       
    }
}
