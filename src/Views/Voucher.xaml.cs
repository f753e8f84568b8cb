/*
 * Code-behind for a page where the user enters receipt, payment and journal vouchers. It hands
 * loading, saving, deleting and printing to the VoucherViewModel held in DataContext. Three radio
 * buttons pick the mode, and GetVoucherType turns that choice into the codes "R", "P" or "J" that
 * most handlers pass to the view model. Receipt and payment rows are kept in Vm.Voucher and shown
 * in grdVoucher. Journal rows are kept in Vm.Adjustment and shown in grdJournal. The number box is
 * reset from the view model's DefaultSettings counters after each load, save, delete or print.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Business.Entities.Entities;
using InventoryPlus.Library;
using InventoryPlus.ViewModel;
using LocalResources;

namespace InventoryPlus.Views
{
    /// <summary>
    /// Interaction logic for Voucher.xaml
    /// </summary>
    public partial class Voucher : Page
    {
        public Voucher()
        {
            InitializeComponent();
            Loaded += new RoutedEventHandler(Voucher_Loaded);
        }

        void Voucher_Loaded(object sender, RoutedEventArgs e)
        {
            // Sets the page language from the current culture so that bound dates and numbers use
            // local formats rather than WPF's default of en-US.
            Language = System.Windows.Markup.XmlLanguage.GetLanguage(System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag);
            // Limits the date picker to the financial year held by Utility.
            txtDate.MinDate = Utility.Instance.FyearStart;
            txtDate.MaxDate = Utility.Instance.FyearEnd;
            // The region comes from the UI culture and supplies the currency code that prefixes
            // the grid footer totals, for example "USD 1250" under en-US.
            System.Globalization.RegionInfo region = new System.Globalization.RegionInfo(System.Threading.Thread.CurrentThread.CurrentUICulture.LCID);

            C1.WPF.DataGrid.Summaries.DataGridAggregate.SetAggregateFunctions(grdVoucher.Columns["balance"],

                    new C1.WPF.DataGrid.Summaries.DataGridAggregatesCollection()
                        {
                            new C1.WPF.DataGrid.Summaries.DataGridAggregateSum(){ ResultFormat= region.ISOCurrencySymbol + " {0}"}
                        }
                );
            C1.WPF.DataGrid.Summaries.DataGridAggregate.SetAggregateFunctions(grdJournal.Columns["credit"],

                    new C1.WPF.DataGrid.Summaries.DataGridAggregatesCollection()
                        {
                            new C1.WPF.DataGrid.Summaries.DataGridAggregateSum(){ ResultFormat= region.ISOCurrencySymbol + " {0}"}
                        }
                );
            C1.WPF.DataGrid.Summaries.DataGridAggregate.SetAggregateFunctions(grdJournal.Columns["debit"],
                new C1.WPF.DataGrid.Summaries.DataGridAggregatesCollection()
                        {
                            new C1.WPF.DataGrid.Summaries.DataGridAggregateSum(){ ResultFormat= region.ISOCurrencySymbol + " {0}"}
                        }
                );
            // Starts in receipt mode, which matches the "R" that GetVoucherType returns by
            // default.
            Vm.onLoad("R");
            // The numeric box holds a double, so the stored receipt counter is cast before it is
            // shown.
            txtNumber.Value = (double)Vm.DefaultSettings.receiptno;
            cmbHeadsBy.Focus();
            CmbVHeads.ItemsSource = Vm.HeadsColl;
            CmbJHeads.ItemsSource = Vm.HeadsColl;
            // Marks receipt mode so the radio state agrees with the "R" data just loaded.
            rbtnReceipt.IsChecked = true;
        }

        /// <summary>
        /// Reads DataContext on every access. The cast throws if DataContext holds some other type
        /// and yields null if DataContext is empty.
        /// </summary>
        public VoucherViewModel Vm
        {
            get { return (VoucherViewModel)DataContext; }
        }

        private void btnNew_Click(object sender, RoutedEventArgs e)
        {
            AddNewItem();
        }

        /// <summary>
        /// Appends a blank row to the active grid only when the last row already has a head, so at
        /// most one unfinished row trails the list. Otherwise it puts the grid back into edit mode.
        /// </summary>
        private void AddNewItem()
        {
            string Type = GetVoucherType();

            // Receipts and payments need a header account before any row is added, and a Head_Id
            // of 0 means none has been chosen. Journals have no header account and skip this
            // check.
            if (Vm.Header.Head_Id == 0 && rbtnJournal.IsChecked == false)
            {
                cmbHeadsBy.Focus();
                return;
            }
            if (rbtnReceipt.IsChecked == true || rbtnPayment.IsChecked == true)
            {
                // Example: with two rows where the last has Head_Id 0, no row is added and editing
                // resumes on the grid.
                if (Vm.Voucher.Count == 0 || Vm.Voucher[Vm.Voucher.Count - 1].Head_Id != 0)
                {
                    Vm.AddNewVoucher(Type);
                    grdVoucher.SelectedIndex = Vm.Voucher.Count - 1;
                    // The new row is at index Count-1, and editing starts in its first column.
                    grdVoucher.CurrentCell = this.grdVoucher[Vm.Voucher.Count - 1, 0];
                    grdVoucher.BeginEdit();
                    grdVoucher.Focus();
                    // Save and delete become available once at least one row exists.
                    // btnDelete_Click switches them off again when the list empties.
                    Vm.isSaveBtnEnable = true;
                    Vm.isDeleteBtnEnable = true;
                }
                else
                {
                    grdVoucher.BeginEdit();
                    grdVoucher.Focus();
                }
            }
            if (rbtnJournal.IsChecked == true)
            {
                if (Vm.Adjustment.Count == 0 || Vm.Adjustment[Vm.Adjustment.Count - 1].Head_Id != 0)
                {
                    Vm.AddNewVoucher(Type);
                    grdJournal.SelectedIndex = Vm.Adjustment.Count - 1;
                    grdJournal.CurrentCell = this.grdJournal[Vm.Adjustment.Count - 1, 0];
                    grdJournal.BeginEdit();
                    grdJournal.Focus();
                    Vm.isSaveBtnEnable = true;
                    Vm.isDeleteBtnEnable = true;
                }
                else
                {
                    grdJournal.BeginEdit();
                    grdJournal.Focus();

                }
            }
        }

        /// <summary>
        /// Removes only the selected in-memory row, after the user confirms. btnDeleteVoucher_Click
        /// is what deletes a stored voucher.
        /// </summary>
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            if (rbtnReceipt.IsChecked == true || rbtnPayment.IsChecked == true)
            {
                if (grdVoucher.SelectedIndex >= 0)
                {
                    if (MessageBox.Show(MessageResources.Do_you_want_to_Delete, MessageResources.Message, MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No)
                        return;
                    // The grid's SelectedIndex is used as an index into the collection, so grid
                    // rows must stay in collection order.
                    Vm.Voucher.RemoveAt(grdVoucher.SelectedIndex);
                    grdVoucher.Refresh();
                    if (Vm.Voucher.Count == 0)
                    {
                        Vm.isDeleteBtnEnable = false;
                        Vm.isSaveBtnEnable = false;
                    }

                }
            }
            if (rbtnJournal.IsChecked == true)
            {
                if (grdJournal.SelectedIndex >= 0)
                {
                    if (MessageBox.Show(MessageResources.Do_you_want_to_Delete, MessageResources.Message, MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No)
                        return;
                    Vm.Adjustment.RemoveAt(grdJournal.SelectedIndex);
                    grdJournal.Refresh();
                    if (Vm.Adjustment.Count == 0)
                    {
                        Vm.isDeleteBtnEnable = false;
                        Vm.isSaveBtnEnable = false;
                    }
                }
            }
        }

        /// <summary>
        /// Runs in order: access check, validation for the current type, confirmation, then save
        /// and renumber. Any failed step shows a message and returns without saving.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            if (!Utility.Instance.GrantAccess(Utility.AccessRights.VoucherContributor))
            {
                MessageBox.Show(MessageResources.User_access_Denied, MessageResources.Access_denied, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            string VoucherType = GetVoucherType();
            if (VoucherType == "R" || VoucherType == "P")
            {
                if (Vm.Voucher.Count == 0)
                {
                    MessageBox.Show(MessageResources.NotSaved, MessageResources.NotSaved, MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                // Counts rows with a zero balance or no head, and a single such row blocks the
                // save.
                int count = Vm.Voucher.Count(s => s.balance == 0 || s.Head_Id == 0);
                if (count > 0)
                {
                    MessageBox.Show(MessageResources.Enter_Valid_Voucher_Details_to_Save, MessageResources.NotSaved, MessageBoxButton.OK, MessageBoxImage.Error);
                    grdVoucher.Focus();
                    return;
                }
            }
            if (VoucherType == "J")
            {
                if (Vm.Adjustment.Count == 0)
                {
                    MessageBox.Show(MessageResources.NotSaved, MessageResources.NotSaved, MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                // A journal row needs a head and some amount on either side. For example, credit
                // 100 with debit 0 passes.
                int count = Vm.Adjustment.Count(s => (s.credit + s.debit) == 0 || s.Head_Id == 0);
                if (count > 0)
                {
                    MessageBox.Show(MessageResources.Enter_Valid_Journal_Detail_to_Save, MessageResources.NotSaved, MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                // Sum skips null values. Example: credits of 500 against debits of 300 and 200
                // tally and the save goes ahead; debits of 300 and 150 give 450 and the save is
                // rejected.
                decimal? crSum = Vm.Adjustment.Sum(s => s.credit);
                decimal? drSum = Vm.Adjustment.Sum(s => s.debit);
                if (crSum != drSum)
                {
                    MessageBox.Show(MessageResources.Journal_Entry_Not_Tallyed, MessageResources.NotSaved, MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
            }
            // The title is added to the confirmation prompt so the user sees which kind of voucher
            // is being saved.
            string title = "";
            if (VoucherType == "R") title = TitleResources.Receipt;
            if (VoucherType == "P") title = TitleResources.Payment;
            if (VoucherType == "J") title = TitleResources.Journal;

            if (MessageBox.Show(MessageResources.Do_you_want_to_Save + " " + title, MessageResources.Message, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No) return;
            // Shows the busy indicator before the view model call, which may take a while.
            UiServices.SetBusyState();
            Vm.Save(VoucherType);
            // Reads the counter for the current type again so the box shows the number
            // DefaultSettings holds after saving.
            refreshNumber();
            cmbHeadsBy.Focus();
        }

        /// <summary>
        /// Deletes the stored voucher whose number is in txtNumber, for the current type, after an
        /// access check and a confirmation.
        /// </summary>
        private void btnDeleteVoucher_Click(object sender, RoutedEventArgs e)
        {
            if (!Utility.Instance.GrantAccess(Utility.AccessRights.VoucherContributor))
            {
                MessageBox.Show(MessageResources.User_access_Denied, MessageResources.Access_denied, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            string Type = GetVoucherType();
            string title = "";
            if (Type == "R") title = TitleResources.Receipt;
            if (Type == "P") title = TitleResources.Payment;
            if (Type == "J") title = TitleResources.Journal;

            if (MessageBox.Show(MessageResources.Do_you_want_to_Delete + " " + title, MessageResources.Message, MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No) return;
            UiServices.SetBusyState();
            // Convert.ToInt64 rounds the double to the nearest whole number, so 12.0 becomes 12.
            Vm.Delete(Convert.ToInt64(txtNumber.Value), Type);
            refreshNumber();
        }

        /// <summary>
        /// Falls back to "R" when neither payment nor journal is checked. Journal is tested last,
        /// so it wins if both were ever checked.
        /// </summary>
        private string GetVoucherType()
        {
            string Type = "R";
            if (rbtnPayment.IsChecked == true)
                Type = "P";
            if (rbtnJournal.IsChecked == true)
                Type = "J";
            return Type;
        }

        private void btnRefresh_Click(object sender, RoutedEventArgs e)
        {
            refreshScreen();
        }

        /// <summary>
        /// Asks for confirmation only when the active list has rows, then reloads empty data for
        /// the current type. Resetting Head_Id to 0 makes AddNewItem ask for a header account
        /// again.
        /// </summary>
        private void refreshScreen()
        {
            // Receipt and payment share Vm.Voucher. When called from RadioButton_Checked, the new
            // mode is already checked, so switching from receipt to payment with rows still
            // entered triggers the prompt.
            if (rbtnReceipt.IsChecked == true || rbtnPayment.IsChecked == true)
                if (Vm.Voucher.Count > 0)
                    if (MessageBox.Show(MessageResources.Do_you_want_to_refresh_the_screen, MessageResources.Message, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                        return;
            if (rbtnJournal.IsChecked == true)
                if (Vm.Adjustment.Count > 0)
                    if (MessageBox.Show(MessageResources.Do_you_want_to_refresh_the_screen, MessageResources.Message, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                        return;
            UiServices.SetBusyState();
            Vm.onLoad(GetVoucherType());
            refreshNumber();
            Vm.Header.Head_Id = 0;
            cmbHeadsBy.Focus();
        }

        /// <summary>
        /// Each voucher type has its own counter in DefaultSettings, and only the counter for the
        /// checked mode is shown.
        /// </summary>
        private void refreshNumber()
        {
            if (rbtnReceipt.IsChecked == true)
            {
                txtNumber.Value = (double)Vm.DefaultSettings.receiptno;
            }
            if (rbtnPayment.IsChecked == true)
            {
                txtNumber.Value = (double)Vm.DefaultSettings.paymentno;
            }
            if (rbtnJournal.IsChecked == true)
            {
                txtNumber.Value = (double)Vm.DefaultSettings.adjno;
            }
        }

        /// <summary>
        /// The string in CommandParameter picks the mode. For the mode just checked, this reloads
        /// the data and then changes the layout: background colour, group header, visible grid and
        /// account label.
        /// </summary>
        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton rb = sender as RadioButton;
            if (rb.CommandParameter != null && rb.CommandParameter.ToString() == "Receipt")
            {
                if (rb.IsChecked == true)
                {
                    refreshScreen();
                    grdDetails.Background = Brushes.Transparent;
                    grpName.Header = TitleResources.Receipt + " " + LabelResources.Details;
                    // Receipt and payment use the same grid and layout rows and differ only in
                    // colour and in the To or From label.
                    rowTo.Height = new GridLength(30);
                    rowParticular.Height = new GridLength(50);
                    grdJournal.Visibility = System.Windows.Visibility.Hidden;
                    grdVoucher.Visibility = System.Windows.Visibility.Visible;
                    lblFromLedger.Content = LabelResources.To;
                }
            }
            if (rb.CommandParameter != null && rb.CommandParameter.ToString() == "Payment")
            {
                if (rb.IsChecked == true)
                {
                    refreshScreen();
                    grdDetails.Background = Brushes.LightPink;
                    grpName.Header = TitleResources.Payment + " " + LabelResources.Details;
                    rowTo.Height = new GridLength(30);
                    rowParticular.Height = new GridLength(50);
                    grdJournal.Visibility = System.Windows.Visibility.Hidden;
                    grdVoucher.Visibility = System.Windows.Visibility.Visible;
                    lblFromLedger.Content = LabelResources.From;
                }
            }
            if (rb.CommandParameter != null && rb.CommandParameter.ToString() == "Journal")
            {
                if (rb.IsChecked == true)
                {
                    refreshScreen();
                    grdDetails.Background = Brushes.LightBlue;
                    grpName.Header = TitleResources.Journal + " " + LabelResources.Details;
                    // Journal mode hides the To and Particular rows by giving them zero height and
                    // shows the journal grid in place of the voucher grid.
                    rowTo.Height = new GridLength(0);
                    rowParticular.Height = new GridLength(0);
                    grdJournal.Visibility = System.Windows.Visibility.Visible;
                    grdVoucher.Visibility = System.Windows.Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// Needs view rights. It loads the voucher with the entered number, and when loadVoucher
        /// returns false it reloads the empty state for the current type.
        /// </summary>
        private void txtNumber_LostFocus(object sender, RoutedEventArgs e)
        {
            if (!Utility.Instance.GrantAccess(Utility.AccessRights.VoucherView))
            {
                MessageBox.Show(MessageResources.User_access_Denied, MessageResources.Access_denied, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            string Type = GetVoucherType();
            if (!Vm.loadVoucher(Convert.ToInt64(txtNumber.Value), Type))
            {
                e.Handled = true;
                Vm.onLoad(GetVoucherType());
            }
            cmbHeadsBy.Focus();
        }

        /// <summary>
        /// After printing, the screen is reloaded empty for the same type and the number is reset.
        /// </summary>
        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            Vm.Print(GetVoucherType());
            Vm.onLoad(GetVoucherType());
            refreshNumber();
        }

        /// <summary>
        /// Makes Enter and Tab move through a row's cells and add a new row at the end. It works on
        /// whichever grid raised the event and takes the mode from the radio buttons.
        /// </summary>
        private void grdVoucher_KeyDown(object sender, KeyEventArgs e)
        {

            if (e.Key == Key.Enter || e.Key == Key.Tab)
            {
                // Marking the key as handled stops the grid's own navigation. EndEdit commits the
                // cell being typed in, so the row's values are current before the checks below.
                e.Handled = true;
                var mygrid = sender as C1.WPF.DataGrid.C1DataGrid;
                mygrid.EndEdit();
                int rowIndex = mygrid.CurrentRow.Index;
                int colIndex = mygrid.CurrentColumn.Index;
                string Type = GetVoucherType();
                if (Type == "R" || Type == "P")
                {
                    var vou = Vm.Voucher[mygrid.SelectedIndex];
                    // A row with no head keeps the user in the same cell.
                    if (vou != null && vou.Head_Id == 0)
                    {
                        mygrid.BeginEdit(rowIndex, colIndex);
                        return;
                    }
                    // A row with a head but a null or zero balance sends editing to column 1.
                    if (vou != null && (vou.balance == null || vou.balance == 0))
                    {
                        mygrid.BeginEdit(rowIndex, 1);
                        return;
                    }
                }
                if (Type == "J")
                {
                    var adj = Vm.Adjustment[mygrid.SelectedIndex];
                    // Only column 1 holds the user on a headless journal row. From column 0 the
                    // cursor still moves right.
                    if (adj != null && adj.Head_Id == 0 && colIndex == 1)
                    {
                        mygrid.BeginEdit(rowIndex, colIndex);
                        return;
                    }
                    // Columns 0 and 1, and column 2 when a row exists, move one column to the
                    // right. For example, Tab in column 1 of a row with a head moves to column 2.
                    if (colIndex == 0 || colIndex == 1 || (colIndex == 2 && adj != null))
                    {
                        mygrid.CurrentColumn = mygrid.Columns[colIndex + 1];
                        mygrid.BeginEdit(rowIndex, mygrid.CurrentColumn.Index);
                        return;
                    }
                    // In column 3 the cursor stays while credit and debit add up to zero.
                    if (colIndex == 3 && adj != null && ((adj.credit + adj.debit) == 0))
                    {
                        mygrid.BeginEdit(rowIndex, mygrid.CurrentColumn.Index);
                        return;
                    }
                }
                // When no rule above keeps the cursor in place, such as in column 3 after an
                // amount is entered, a new row is started.
                AddNewItem();
            }
        }

    }

}
