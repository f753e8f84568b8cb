/*
 * A WPF wizard window that does one of two jobs, chosen by IsNewFinancialyear: it rolls the open
 * company database into a new financial-year file, or it refreshes the open file's opening
 * balances from a previous-year file. Every button goes through Button_Click, which turns its
 * CommandParameter into a code of 1 (back), 2 (next) or 3 (finish) for NewFinancialyear or
 * UpdateFinancialyear. Back and next move StepCounter and call TogglePanel, which shows the
 * matching step panel and sets which buttons are enabled. Finish runs CreateNewFinancialYear or
 * UpdateFinancialYear. Both switch the shared DBHelper connection between files by closing it and
 * then setting SqliteDBPath, and both report progress to their own progress bar.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using System.IO;
using System.Data;
using Common.Utilities;
using Dapper;


namespace InventoryPlus.Views
{
    /// <summary>
    /// Interaction logic for FinancialYearWizard.xaml
    /// </summary>
    /// 
    public partial class FinancialYearWizard : Window
    {
        /// <summary>
        /// Current wizard page, starting at 1. The new-year path runs from 1 to 3 and the update
        /// path from 1 to 2, and TogglePanel changes nothing for any other value.
        /// </summary>
        public int StepCounter = 1;
        /// <summary>
        /// Chooses between the new-year path and the update path. The Loaded handler reads it, so
        /// the caller must set it before the window is shown.
        /// </summary>
        public bool IsNewFinancialyear = false;

        public FinancialYearWizard()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(FinancialYearWizard_Loaded);
        }

        void FinancialYearWizard_Loaded(object sender, RoutedEventArgs e)
        {         
            // WPF formats dates and numbers in bindings by the element's Language, not by the
            // thread culture, so this makes the window's fields follow the current culture.
            this.Language = XmlLanguage.GetLanguage(System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag);

            if (IsNewFinancialyear)
            {
                grdNewFinancialYear.Visibility = System.Windows.Visibility.Visible;
                // The new year starts the day after the current year end and finishes one year
                // after that end. A year ending 31 Mar 2024 gives 1 Apr 2024 to 31 Mar 2025.
                txtFyearFromDate.DateTime = Library.Utility.Instance.FyearEnd.AddDays(1);

                txtFyearToDate.DateTime = Library.Utility.Instance.FyearEnd.AddYears(1);
                
                // Dots, apostrophes, spaces and backslashes are stripped from the company name
                // before it is used in a file name.
                string newCompanyName = Library.Utility.Instance.CompanySettings.name.Replace(".", "").Replace("'", "").Replace(" ", "").Replace(@"\", "");
                // Suggested target path: "A.B Ltd" with the dates above gives
                // data\ABLtd_2024-2025.ims under the application folder. NewFinancialyear rejects
                // the name on step 2 if that file already exists.
                txtFileName.Text = AppDomain.CurrentDomain.BaseDirectory + "data\\" + newCompanyName + "_" + txtFyearFromDate.DateTime.Value.Year.ToString() + "-" + txtFyearToDate.DateTime.Value.Year.ToString() + ".ims";
            }
            else
            {
                grdUpdateFinancialYear.Visibility = System.Windows.Visibility.Visible;
                // Next stays disabled until OpenCompanyFile gets a file, because the update path
                // has nothing to read without one.
                btnNext.IsEnabled = false;
            }

        }
        /// <summary>
        /// The parameter strings are tested one after another. Only one of them can match, so
        /// closing on Cancel does not also run another branch.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;

            if (btn.CommandParameter.ToString() == "Cancel")
            {
                this.Close();
            }

            if (btn.CommandParameter.ToString() == "Back")
            {
                if (IsNewFinancialyear)
                    NewFinancialyear(1);
                else
                    UpdateFinancialyear(1);
            }

            if (btn.CommandParameter.ToString() == "Next")
            {
                if (IsNewFinancialyear)
                    NewFinancialyear(2);
                else
                    UpdateFinancialyear(2);
            }

            if (btn.CommandParameter.ToString() == "Finish")
            {
                if (IsNewFinancialyear)
                    NewFinancialyear(3);
                else
                    UpdateFinancialyear(3);         
            }
            if (btn.CommandParameter.ToString() == "Browse")
            {
                OpenCompanyFile();
            }


        }

        /// <summary>
        /// Proposes the previous-year file name, built from the year before FyearEnd and FyearEnd's
        /// own year. A year ending in 2024 gives ABLtd_2023-2024.ims.
        /// </summary>
        private void OpenCompanyFile()
        {
            string newCompanyName = Library.Utility.Instance.CompanySettings.name.Replace(".", "").Replace("'", "").Replace(" ", "").Replace(@"\", "");
            string fName =  newCompanyName+ "_" + (Library.Utility.Instance.FyearEnd.Year - 1).ToString() + "-" +
                Library.Utility.Instance.FyearEnd.Year.ToString() + ".ims";

            System.Windows.Forms.OpenFileDialog dlg = new System.Windows.Forms.OpenFileDialog();
            dlg.FileName = fName;
            dlg.DefaultExt = ".ims";
            dlg.Filter = "InventoryPlus Files (*.ims)|*.ims|All Files (*.*)|*.*";
            dlg.InitialDirectory = AppDomain.CurrentDomain.BaseDirectory + "data";


            // If the dialog is cancelled, the label and the Next button stay as they were.
            System.Windows.Forms.DialogResult result = dlg.ShowDialog();

            if (result == System.Windows.Forms.DialogResult.OK)
            {
                // The label text is the path that UpdateFinancialYear later opens, so the label
                // also holds the user's choice.
                lblSelectedCompanyFileName.Text = dlg.FileName;
                btnNext.IsEnabled = true;
            }
        }

        /// <summary>
        /// The btn code is 1 for back, 2 for next and 3 for finish. Next is only held back on step
        /// 2, where the target file name is checked.
        /// </summary>
        private void NewFinancialyear(int btn)
        {
            if (btn == 1)//back
            {
                StepCounter--;
                TogglePanel();
            }
            if (btn == 2)//Next
            {
                // The name must not be blank and the file must not exist yet, because
                // CreateNewFinancialYear copies the database onto that path.
                if (StepCounter == 2)
                {
                    if (txtFileName.Text.Trim().Length == 0)
                    {
                        MessageBox.Show(LocalResources.MessageResources.Enter_Inventoryplus_file_name, LocalResources.MessageResources.Message, MessageBoxButton.OK, MessageBoxImage.Information);
                        return;
                    }
                    if (File.Exists(txtFileName.Text))
                    {
                        MessageBox.Show(LocalResources.MessageResources.File_Exist, LocalResources.MessageResources.Message, MessageBoxButton.OK, MessageBoxImage.Information);
                        return;
                    }
                }
                StepCounter++;
                TogglePanel();
            }
            if (btn == 3)//Finish
            {
                CreateNewFinancialYear();
            }
        }

        /// <summary>
        /// There is no validation on this path. Next becomes usable only after a file is picked,
        /// and Finish appears on step 2.
        /// </summary>
        private void UpdateFinancialyear(int btn)
        {
            if (btn == 1)
            {
                StepCounter--;
                TogglePanel();
            }
            if (btn == 2)
            {
                StepCounter++;
                TogglePanel();
            }
            if (btn == 3)
            {
                UpdateFinancialYear();
            }
        }

        /// <summary>
        /// Maps the mode and StepCounter to a visible panel and to button states. On the last step
        /// Next is disabled, which keeps StepCounter from going past 3 (new year) or 2 (update).
        /// </summary>
        private void TogglePanel()
        {
            if (IsNewFinancialyear)
            {
                if (StepCounter == 1)
                {
                    NewStep1.Visibility = System.Windows.Visibility.Visible;
                    NewStep2.Visibility = System.Windows.Visibility.Collapsed;
                    NewStep3.Visibility = System.Windows.Visibility.Collapsed;
                    btnNext.IsEnabled = true;
                    btnBack.IsEnabled = false;
                    btnFinish.IsEnabled = false;
                }
                if (StepCounter == 2)
                {
                    NewStep1.Visibility = System.Windows.Visibility.Collapsed;
                    NewStep2.Visibility = System.Windows.Visibility.Visible;
                    NewStep3.Visibility = System.Windows.Visibility.Collapsed;
                    btnNext.IsEnabled = true;
                    btnBack.IsEnabled = true;
                    btnFinish.IsEnabled = false;
                }

                if (StepCounter == 3)
                {
                    NewStep1.Visibility = System.Windows.Visibility.Collapsed;
                    NewStep2.Visibility = System.Windows.Visibility.Collapsed;
                    NewStep3.Visibility = System.Windows.Visibility.Visible;
                    btnNext.IsEnabled = false;
                    btnBack.IsEnabled = true;
                    btnFinish.IsEnabled = true;
                }
            }
            else
            {
                if (StepCounter == 1)
                {
                    updStep1.Visibility = System.Windows.Visibility.Visible;
                    updStep2.Visibility = System.Windows.Visibility.Collapsed;
                    btnNext.IsEnabled = true;
                    btnBack.IsEnabled = false;
                    btnFinish.IsEnabled = false;
                }
                if (StepCounter == 2)
                {
                    updStep1.Visibility = System.Windows.Visibility.Collapsed;
                    updStep2.Visibility = System.Windows.Visibility.Visible;
                    btnNext.IsEnabled = false;
                    btnBack.IsEnabled = true;
                    btnFinish.IsEnabled = true;
                }

            }
         

        }

        /// <summary>
        /// Builds the next year's file in several stages. It compacts and copies the current
        /// database, then switches the connection to the copy. It turns each ledger's positive
        /// closing balance into its opening balance and replaces all transactions with opening
        /// stock rows. Finally it registers the new file and shuts the application down.
        /// </summary>
        private void CreateNewFinancialYear()
        {

            if (MessageBox.Show(LocalResources.MessageResources.Do_you_want_to_create_new_financial_year, LocalResources.MessageResources.Message, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                return;
            lblWaitNewFinancialyear.Visibility = System.Windows.Visibility.Visible;

            NewCompanyProgress(1);
            
            UiServices.SetBusyState();
            try
            {

                InventoryPlus.DBHelper.Instance.VACUUMdb();
                // File.Copy does not overwrite an existing file, so a target created after the
                // step-2 check makes this throw into the catch below.
                System.IO.File.Copy( InventoryPlus.DBHelper.Instance.SqliteDBPath,txtFileName.Text);
                // Owner must be a SettingsDlg. The current company stops being the startup company
                // before the connection moves to the copy.
                SettingsDlg frm = Owner as SettingsDlg;
                frm.Vm.Company.IsStartupCompany = false;
                frm.Vm.SaveCompany();

                InventoryPlus.DBHelper.Instance.Close();

                // From here on, every DbConnection use reads and writes the new file, and the
                // source file is left as it was.
                InventoryPlus.DBHelper.Instance.SqliteDBPath = txtFileName.Text;

                var cn = InventoryPlus.DBHelper.Instance.DbConnection;

                // Heads in groups 5, 6 and 42 are not carried forward, but the clearing update
                // below still resets their OB.
                var heads = InventoryPlus.DBHelper.Instance.DbConnection.GetList<Business.Entities.Entities.Heads>("where Group_Id not in (5,6,42) ").ToList();

                var HeadsOB = new List<Business.Entities.Entities.cashbook>();
                
                // The step per ledger is count/3000 rounded to one decimal. For example, 300 heads
                // give 0.1 each and the loop ends at 30, while fewer than 150 heads round to 0 and
                // the bar waits for the fixed mark.
                var incrementValue = Math.Round(heads.Count() / 3000.0, 1);
                
                var progress = 0.0;
                
                foreach (var s in heads)
                {

                    progress += incrementValue;
                    NewCompanyProgress(progress);

                    
                    var cb = InventoryPlus.Helpers.ValuePlusFunc.getLedgerBalance(s);
                    // Only positive balances are kept, with the debit or credit side carried in
                    // cb.type. Any head not kept ends with an OB of 0 CR after the clearing
                    // update.
                    if (cb.balance > 0 && cb.balance!=null)
                        HeadsOB.Add(cb);

                }
                
                NewCompanyProgress(30);

                // This must run before the kept balances are written, because it resets every row,
                // including the excluded groups.
                cn.Execute("update Heads set ob= 0,obtype= 'CR'"); //Clear all OB

                if (HeadsOB.Count > 0)
                {
                    incrementValue = Math.Round(HeadsOB.Count() / 1000.0, 1);
                    
                    progress = 0.0;
                    foreach (var ob in HeadsOB)
                    {
                        progress += incrementValue;
                        NewCompanyProgress(progress);
                        // Each kept balance becomes that head's OB and obtype, matched on Head_Id.
                        cn.Execute("update Heads set ob= @ob,obtype= @obtype where Id=@id", new { ob = ob.balance, obtype = ob.type, id = ob.Head_Id });
                    }
                }

                NewCompanyProgress(40);
                
                var stockbook = new ViewModel.StockbookViewModel();
                var OpItemSummary = new List<DataSet.Stock_List>();
                
                // Item groups are summarised one at a time, and the batch flag comes from each
                // group's stock type. StockSummaryColl is reset on each pass so that only that
                // group's rows are appended.
                foreach (var itmGrp in Library.Utility.Instance.ItemsGroups)
                {
                    stockbook.StockSummaryColl = new List<DataSet.Stock_List>();
                    stockbook.GetStockSummaryReportAllItems(Library.Utility.Instance.ItemsColl.Where(s => s.gpname == itmGrp.group_name).ToList(), itmGrp.stock_type == (int)Library.Utility.StockType.Batch);
                    OpItemSummary.AddRange(stockbook.StockSummaryColl);
                }

              
                NewCompanyProgress(60);

                
                // ConvertToInvoice turns the combined closing-stock summary into the rows that are
                // inserted below as opening stock.
                var items = stockbook.ConvertToInvoice(OpItemSummary);
                
                NewCompanyProgress(70);
                var bills = items.Where(s => s.bill_dt != null).ToList();

                // Rows that have a bill date take their expiry date and supplier head from the
                // matching purchase line. This lookup must happen before Purchase_invoice is
                // emptied inside the transaction.
                foreach (var s in bills)
                {
                    // Apostrophes are doubled because the bill number is placed inside a quoted
                    // SQL literal.
                    string billNo = s.bill_no == null ? null : s.bill_no.Replace("'", "''");
                    var purchase = InventoryPlus.DBHelper.Instance.DbConnection.GetList<Business.Entities.Entities.Purchase_invoice>("where Item_Id=@Item_Id and bill_no='" + billNo + "' and date(bill_dt) = date('" + s.bill_dt.Value.ConvertToDbStringDateOnly() + "') ", new { s.Item_Id }).FirstOrDefault();
                    if (purchase != null)//supllier available in customer table
                    {
                        s.expire_dt = purchase.expire_dt != null ? purchase.expire_dt.Value : (DateTime?)null;
                        s.Head_Id = purchase.Head_Id;
                    }
                }
                
                var cnn = InventoryPlus.DBHelper.Instance.DbConnection;

                // The company dates, counter resets, deletions and stock inserts commit together.
                // The Heads balance updates above are not part of this transaction.
                using (var transaction = cnn.BeginTransaction())
                {
                    
                    // Both the last entry date and the period are set to the first day of the new
                    // year.
                    cnn.Execute("update company set last_date_of_entry= date('" + txtFyearFromDate.DateTime.Value.ConvertToDbStringDateOnly() + "'), period = date('" + txtFyearFromDate.DateTime.Value.ConvertToDbStringDateOnly() + "')");

                    // Voucher counters restart at 1 and bill numbers at 0. capitalob and stock_ob
                    // take that row's pandlamount and stock_cb values.
                    cnn.Execute("update defaults set receiptno= 1,paymentno= 1,adjno= 1,salesbill_no=0,creditbill_no=0,capitalob=pandlamount,stock_ob=stock_cb");

                    cnn.Execute("delete from cashbook");
                    cnn.Execute("delete from Purchase_header");
                    cnn.Execute("delete from Purchase_invoice");
                    cnn.Execute("delete from Sales_header");
                    cnn.Execute("delete from Sales_invoice");
                    cnn.Execute("delete from Sales_address");

                    NewCompanyProgress(75);

                    // Each converted stock row is inserted, and these become the new year's only
                    // invoice rows.
                    foreach (var e in items)
                    {
                        cnn.Insert(e);
                    }
                    transaction.Commit();
                }

                NewCompanyProgress(75);
                InventoryPlus.DBHelper.Instance.VACUUMdb();

                // The new file becomes the startup company, since the old company's flag was
                // cleared before the switch.
                Library.Utility.Instance.CompanySettings.IsStartupCompany = true;

                // Owner's Owner must be the MainWindow, which receives the new file's path.
                MainWindow mainFrm = Owner.Owner as MainWindow;
                mainFrm.Vm.AddCompany(InventoryPlus.DBHelper.Instance.SqliteDBPath);

                NewCompanyProgress(100);
                MessageBox.Show("New financial year successfully created" + Environment.NewLine + "Open Created file and login to new financial year", "Closing Application",MessageBoxButton.OK);
                // The whole application exits here, so the user must open the created file to work
                // in the new year.
                App.Current.Shutdown();


            }
            catch (Exception ex)
            {
                // The error is shown and then rethrown to the click handler's caller.
                MessageBox.Show(ex.Message, LocalResources.MessageResources.Warning, MessageBoxButton.OK);
                throw ex;
            }
        }

        /// <summary>
        /// Reads each ledger's closing balance from the chosen previous-year file and writes it as
        /// OB into the currently open file. The connection moves to the old file and back, and the
        /// same two Utility calls follow each path change.
        /// </summary>
        private void UpdateFinancialYear()
        {
            if (MessageBox.Show(LocalResources.MessageResources.Do_you_want_to_update_the_OB_with_previous_year_CB,
                LocalResources.MessageResources.Message, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No) return;

            // This stays null until the path is switched, so the catch can tell whether it must
            // switch back.
            string oldFile = null;
            try
            {
                lblWaitUpdatingFyear.Visibility = System.Windows.Visibility.Visible;
                UpdateCompanyProgress(0);


                InventoryPlus.DBHelper.Instance.Close();
                oldFile = InventoryPlus.DBHelper.Instance.SqliteDBPath;
                InventoryPlus.DBHelper.Instance.SqliteDBPath = lblSelectedCompanyFileName.Text;
                var cn = InventoryPlus.DBHelper.Instance.DbConnection;
                Library.Utility.Instance.LoadDefaults();
                Library.Utility.Instance.UpdateFinancialYear();

                UpdateCompanyProgress(5);

                var heads = InventoryPlus.DBHelper.Instance.DbConnection.GetList<Business.Entities.Entities.Heads>("where Group_Id not in (5,6,42) ").ToList();
                var HeadsOB = new List<Business.Entities.Entities.cashbook>();
                // The step is count/5000 rounded to one decimal. For example, 500 heads give 0.1
                // each and the loop ends at 50.
                var incrementValue = Math.Round(heads.Count() / 5000.0, 1);
                var progress = 0.0;
                foreach (var s in heads)
                {
                    progress += incrementValue;
                    UpdateCompanyProgress(progress);
                    var cb = InventoryPlus.Helpers.ValuePlusFunc.getLedgerBalance(s);

                    // Unlike CreateNewFinancialYear, every balance is kept, including zero, so
                    // every listed head's OB is overwritten.
                    HeadsOB.Add(cb);

                }
                UpdateCompanyProgress(50);
                InventoryPlus.DBHelper.Instance.Close();
                // The connection switches back to the current file before any balance is written.
                InventoryPlus.DBHelper.Instance.SqliteDBPath = oldFile;
                Library.Utility.Instance.LoadDefaults();
                Library.Utility.Instance.UpdateFinancialYear();
                UpdateCompanyProgress(55);
                cn = InventoryPlus.DBHelper.Instance.DbConnection;
                // Balances are matched only by Head_Id, so the same Id must name the same ledger
                // in both files. That holds when the current file was made as a copy of the
                // previous one. Heads not in the list keep their existing OB.
                if (HeadsOB.Count > 0)
                {
                    incrementValue = Math.Round(HeadsOB.Count() / 4500.0, 1);

                    foreach (var ob in HeadsOB)
                    {
                        // Here the bar is changed directly rather than through
                        // UpdateCompanyProgress, using a step of count/4500 rounded to one
                        // decimal.
                        ProgressBarUpdate.Value += incrementValue;
                        cn.Execute("update Heads set ob= @ob,obtype= @obtype where Id=@id", new { ob = ob.balance, obtype = ob.type, id = ob.Head_Id });
                    }
                }


                ProgressBarUpdate.Value = 100;
                MessageBox.Show("Financial year Opening Balance successfully Updated", "Message", MessageBoxButton.OK);
                this.Close();
            }
            catch (Exception ex)
            {
                // Back to the open company when the failure came while the previous year file was open.
                if (oldFile != null && InventoryPlus.DBHelper.Instance.SqliteDBPath != oldFile)
                {
                    InventoryPlus.DBHelper.Instance.SqliteDBPath = oldFile;
                    Library.Utility.Instance.LoadDefaults();
                    Library.Utility.Instance.UpdateFinancialYear();
                }
                MessageBox.Show(ex.Message, LocalResources.MessageResources.Warning, MessageBoxButton.OK);
                throw ex;
            }

        }

        /// <summary>
        /// BeginInvoke queues the value on the bar's dispatcher instead of setting it at once, so
        /// the value is applied when that dispatcher next processes its queue.
        /// </summary>
        private void NewCompanyProgress(double i)
        {
            Action setProgress = () => SetProgressNewCompany(i);
            ProgressBarNew.Dispatcher.BeginInvoke(setProgress);
        }

        /// <summary>
        /// Works like NewCompanyProgress, but for the bar on the update path.
        /// </summary>
        private void UpdateCompanyProgress(double i)
        {
            Action setProgress = () => SetProgressUpdateCompany(i);
            ProgressBarUpdate.Dispatcher.BeginInvoke(setProgress);
        }

        private void SetProgressNewCompany(double i)
        {
            ProgressBarNew.Value = i;
        }

        private void SetProgressUpdateCompany(double i)
        {
            ProgressBarUpdate.Value = i;
        }

        

    }

}
