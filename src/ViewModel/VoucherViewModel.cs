/*
 * Holds the editing state for cash receipts (R), payments (P) and journal adjustments (J), all
 * stored as rows of the cashbook table, and writes them back and prints them. onLoad must run
 * first: it fills the head lists, reads the defaults row and creates Header, Voucher and
 * Adjustment, which every other method reads. loadVoucher fills this state from saved rows,
 * AddNewVoucher appends blank lines, and Save replaces a voucher's rows in one transaction, moving
 * the numbering counter in defaults forward for new vouchers. Save then prints and calls onLoad
 * again to start a fresh voucher. Receipts and payments keep only their line items in Voucher; the
 * balancing cash or bank row is built from Header when saving and removed when loading.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight;
using System.Collections.ObjectModel;
using System.Data;
using Business.Entities.Entities;
using Business.Entities.Repository;
using ModelBase;
using Dapper;
using Microsoft.Reporting.WinForms;
using DSoft;
using InventoryPlus.Library;
using InventoryPlus.Views;
using System.Windows;
using System.IO;
using System.Windows.Controls;
using System.Windows.Forms;

namespace InventoryPlus.ViewModel
{
    public class VoucherViewModel : ViewModelBase
    {
        /// <summary>
        /// The first defaults row, read in onLoad; it supplies the next receiptno, paymentno and
        /// adjno and the vraprintpreview flag that Print checks.
        /// </summary>
        public defaults DefaultSettings { get; set; }
        List<Heads> _HeadsColl;
        /// <summary>
        /// All heads ordered by name; Print turns every Head_Id into its name through this list.
        /// </summary>
        public List<Heads> HeadsColl
        {
            get { return _HeadsColl; }
            set
            {
                _HeadsColl = value;
                RaisePropertyChanged("HeadsColl");
            }
        }
        List<Heads> _HeadsBy;
        /// <summary>
        /// The heads of HeadsColl whose group is the bank or cash group held by Utility, which are
        /// the choices for the header side of a receipt or payment.
        /// </summary>
        public List<Heads> HeadsBy
        {
            get { return _HeadsBy; }
            set
            {
                _HeadsBy = value;
                RaisePropertyChanged("HeadsBy");
            }
        }

        ObservableCollection<cashbook> _Voucher;
        /// <summary>
        /// Line items of a receipt or payment; each line's amount is kept in balance, which Save
        /// copies into credit for a receipt or debit for a payment.
        /// </summary>
        public ObservableCollection<cashbook> Voucher
        {
            get { return _Voucher; }
            set
            {
                _Voucher = value;
                RaisePropertyChanged("Voucher");
            }
        }
        ObservableCollection<cashbook> _Adjustment;
        /// <summary>
        /// Rows of a journal voucher, each carrying its own debit and credit, saved as entered with
        /// no balancing row added.
        /// </summary>
        public ObservableCollection<cashbook> Adjustment
        {
            get { return _Adjustment; }
            set
            {
                _Adjustment = value;
                RaisePropertyChanged("Adjustment");
            }
        }

        cashbook _Header;
        /// <summary>
        /// Values shared by all lines of a voucher: the number (vrano, a string), date, particular
        /// and, for R and P, the cash or bank head that takes the balancing entry.
        /// </summary>
        public cashbook Header
        {
            get { return _Header; }
            set
            {
                _Header = value;
                RaisePropertyChanged("Header");
            }
        }

        int _Errors = 0;
        public int Errors
        {
            get { return _Errors; }
            set
            {
                _Errors = value;
                RaisePropertyChanged("Errors");
            }
        }

        bool _isDeleteBtnEnable;
        public bool isDeleteBtnEnable
        {
            get { return _isDeleteBtnEnable; }
            set
            {
                _isDeleteBtnEnable = value;
                RaisePropertyChanged("isDeleteBtnEnable");
            }
        }

        bool _isSaveBtnEnable;
        public bool isSaveBtnEnable
        {
            get { return _isSaveBtnEnable; }
            set
            {
                _isSaveBtnEnable = value;
                RaisePropertyChanged("isSaveBtnEnable");
            }
        }

        bool _isDeleteVoucherBtnVisible;
        public bool isDeleteVoucherBtnVisible
        {
            get { return _isDeleteVoucherBtnVisible; }
            set
            {
                _isDeleteVoucherBtnVisible = value;
                RaisePropertyChanged("isDeleteVoucherBtnVisible");
            }
        }
        public VoucherViewModel()
        {
        }

        /// <summary>
        /// Resets the view model for a new voucher of the given type. The number shown is the
        /// current counter in defaults, so receiptno 15 shows "15". Save reads the counter again
        /// inside its own transaction before using it. A type other than R, P or J leaves vrano
        /// unset.
        /// </summary>
        public void onLoad(string type)
        {
            HeadsColl = DBHelper.Instance.DbConnection.GetList<Heads>().OrderBy(s => s.head).ToList();
            DefaultSettings = DBHelper.Instance.DbConnection.GetList<defaults>().FirstOrDefault();

            HeadsBy = new List<Heads>();
            // Only bank and cash heads can be the counter side of a receipt or payment.
            HeadsBy.AddRange(HeadsColl.Where(s => s.Group_Id == Utility.Instance.BankAccount || s.Group_Id == Utility.Instance.CashAccount));
            Header = new cashbook() { date = Utility.Instance.LoginDate, Head_Id = 0 };

            Voucher = new ObservableCollection<cashbook>();
            Adjustment = new ObservableCollection<cashbook>();

            if (type == "R")
                Header.vrano = DefaultSettings.receiptno.ToString();
            if (type == "P")
                Header.vrano = DefaultSettings.paymentno.ToString();
            if (type == "J")
                Header.vrano = DefaultSettings.adjno.ToString();

            // Header.vrano was assigned after the Header setter had already run, so raising Header
            // again lets bindings pick up the number.
            RaisePropertyChanged("Voucher");
            RaisePropertyChanged("Adjustment");
            RaisePropertyChanged("Header");

            // Save stays disabled and the delete button hidden until loadVoucher opens a saved
            // voucher.
            isDeleteVoucherBtnVisible = false;
            isSaveBtnEnable = false;
        }

        /// <summary>
        /// Reads the defaults row from the database again instead of returning the copy cached in
        /// DefaultSettings.
        /// </summary>
        public defaults getDefault()
        {
            return DBHelper.Instance.DbConnection.GetList<defaults>().FirstOrDefault();
        }

        /// <summary>
        /// Returns true after loading the saved voucher with this number and type into Header and
        /// the collections. Returns false, leaving all state unchanged, when no cashbook row has
        /// that number and trimmed type.
        /// </summary>
        public bool loadVoucher(long Number, string type)
        {
            IDbConnection conn = DBHelper.Instance.DbConnection;
            var exist = conn.Query<long>("select count(*) from cashbook where vrano=@vrano and vratype=@vratype",
                                new { vrano = Number, vratype = type.Trim() }).ToArray()[0];
            if (exist > 0)
            {
                Header.vrano = Number.ToString();
                // A saved receipt holds its lines on the credit side plus one debit row for the
                // cash or bank head, and payments mirror this. That row's head becomes
                // Header.Head_Id, and the row is dropped so Voucher shows only the lines, each
                // with its amount copied into balance. For example, rows of debit 150 to Cash with
                // credits of 100 and 50 give Header.Head_Id for Cash and two lines with balance
                // 100 and 50.
                if (type == "R" || type == "P")
                {
                    Voucher = new ObservableCollection<cashbook>(conn.GetList<cashbook>(new { vrano = Number, vratype = type.Trim() }));
                    if (Voucher.Count > 0)
                    {
                        Header.date = Voucher[0].date;
                        Header.particular = Voucher[0].particular;
                        if (type == "R")
                        {
                            if (Voucher.Where(s => s.debit > 0).Count() > 0)
                                Header.Head_Id = Voucher.Where(s => s.debit > 0).FirstOrDefault().Head_Id;
                            Voucher.ToList().ForEach(s => { s.balance = s.credit; });
                            // Loops over a copy, because removing items from the
                            // ObservableCollection while enumerating it directly would throw.
                            foreach (cashbook item in Voucher.ToList())
                            {
                                if (item.debit > 0) Voucher.Remove(item);
                            }
                        }
                        if (type == "P")
                        {
                            if (Voucher.Where(s => s.credit > 0).Count() > 0)
                                Header.Head_Id = Voucher.Where(s => s.credit > 0).FirstOrDefault().Head_Id;
                            Voucher.ToList().ForEach(s => { s.balance = s.debit; });
                            foreach (cashbook item in Voucher.ToList())
                            {
                                if (item.credit > 0) Voucher.Remove(item);
                            }
                        }
                    }
                    RaisePropertyChanged("Voucher");
                    RaisePropertyChanged("Header");
                }
                if (type == "J")
                {
                    // Journal rows are loaded as stored; only the date is lifted into Header.
                    Adjustment = new ObservableCollection<cashbook>(conn.GetList<cashbook>(new { vrano = Number, vratype = type.Trim() }));
                    RaisePropertyChanged("Adjustment");
                    if (Adjustment.Count > 0)
                    {
                        Header.date = Adjustment[0].date;
                        RaisePropertyChanged("Header");
                    }
                }
                // Once a saved voucher is open, both saving over it and deleting it are allowed.
                isDeleteBtnEnable = true;
                isSaveBtnEnable = true;
                isDeleteVoucherBtnVisible = true;
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Appends a blank line dated with the login date to the collection for the type; any other
        /// type adds nothing.
        /// </summary>
        public void AddNewVoucher(string type)
        {
            if (type == "R" || type == "P")
            {
                Voucher.Add(new cashbook() { date = Utility.Instance.LoginDate, vratype = type, Head_Id = 0, balance = 0 });
                RaisePropertyChanged("Voucher");
            }
            if (type == "J")
            {
                Adjustment.Add(new cashbook() { date = Utility.Instance.LoginDate, vratype = type, Head_Id = 0, credit = 0, debit = 0 });
                RaisePropertyChanged("Adjustment");
            }
        }

        /// <summary>
        /// Writes the current voucher in one transaction. Any existing rows with the same number
        /// and type are deleted and all rows are inserted again, so editing replaces the voucher
        /// rather than updating rows in place. On an exception the transaction is rolled back and
        /// the exception rethrown, so neither Print nor onLoad runs.
        /// </summary>
        public void Save(string type)
        {
            IDbConnection conn = DBHelper.Instance.DbConnection;
            if (type == "R" || type == "P")
            {
                // This check runs before the transaction begins. It decides both whether the old
                // rows are deleted and whether a new number is taken from defaults.
                var exist = conn.Query<long>("select count(*) from cashbook where vrano=@vrano and vratype=@vratype",
                                new { vrano = Header.vrano, vratype = type.Trim() }).ToArray()[0];
                IDbTransaction dbTransaction = conn.BeginTransaction();
                cashbook summary = null;
                try
                {

                    if (exist > 0)
                    {
                        conn.Execute("delete from  cashbook where vrano=@vrano and vratype=@vratype",
                            new { vrano = Header.vrano, vratype = type }, dbTransaction);
                    }

                    if (type == "R")
                    {
                        // A new receipt takes its number from the stored counter inside the
                        // transaction, not from the number shown since onLoad. The counter is then
                        // set one higher: receiptno 15 gives vrano "15" and leaves receiptno 16.
                        if (exist == 0)
                        {
                            Header.vrano = (conn.Query<long?>("select max(receiptno) from defaults", null, dbTransaction, true, null, null)).ToArray()[0].ToString();
                        }
                        // Adds the balancing debit row for the header's cash or bank head, equal
                        // to the sum of the line balances; lines of 100 and 50 give a debit of
                        // 150. summary keeps a reference to it so the finally block can take it
                        // back out of Voucher.
                        Voucher.Add(summary = new cashbook()
                        {
                            Head_Id = Header.Head_Id,
                            vrano = Header.vrano,
                            vratype = type,
                            debit = Voucher.Sum(s => s.balance),
                            date = Header.date,
                            particular = Header.particular
                        });
                        // Stamps every row, the balancing row included, with the header values. Id
                        // is reset to 0 so each Insert creates a new row after the delete above.
                        Voucher.ToList().ForEach(s =>
                        {
                            s.vrano = Header.vrano;
                            s.vratype = type;
                            s.credit = s.balance;
                            s.date = Header.date;
                            s.particular = Header.particular;
                            s.modifiedBy = Utility.Instance.Identity.Id;
                            s.modifiedOn = DateTime.Now;
                            s.Id = 0;
                        });
                        if (exist == 0)
                        {
                            conn.Query("UPDATE [defaults] SET receiptno = @newVrano ", new { newVrano = Convert.ToInt32(Header.vrano) + 1 }, dbTransaction, true, null, null);
                        }
                    }
                    if (type == "P")
                    {
                        if (exist == 0)
                        {
                            // Payments mirror receipts: the counter is paymentno, the balancing
                            // row is a credit and the lines become debits.
                            Header.vrano = (conn.Query<long?>("select max(paymentno) from defaults", null, dbTransaction, true, null, null)).ToArray()[0].ToString();
                        }
                        Voucher.Add(summary = new cashbook()
                        {
                            Head_Id = Header.Head_Id,
                            vrano = Header.vrano,
                            vratype = type,
                            credit = Voucher.Sum(s => s.balance),
                            date = Header.date,
                            particular = Header.particular
                        });
                        Voucher.ToList().ForEach(s =>
                        {
                            s.vrano = Header.vrano;
                            s.vratype = type;
                            s.debit = s.balance;
                            s.date = Header.date;
                            s.particular = Header.particular;
                            s.modifiedBy = Utility.Instance.Identity.Id;
                            s.modifiedOn = DateTime.Now;
                            s.Id = 0;
                        });
                        if (exist == 0)
                        {
                            conn.Query("UPDATE [defaults] SET paymentno = @newVrano ", new { newVrano = Convert.ToInt32(Header.vrano) + 1 }, dbTransaction, true, null, null);
                        }
                    }
                    // The inserts go through the same transaction, so a failure here also undoes
                    // the earlier delete and the counter update.
                    foreach (cashbook item in Voucher)
                    {
                        conn.Insert(item, dbTransaction);
                    }
                    dbTransaction.Commit();
                }
                catch
                {
                    dbTransaction.Rollback();
                    throw;
                }
                finally
                {
                    if (dbTransaction != null) dbTransaction.Dispose();
                    // Removes the balancing row whether or not the save succeeded, so Voucher
                    // again holds only lines. If the exception came before summary was assigned,
                    // Remove receives null and finds nothing.
                    Voucher.Remove(summary);
                }
                // Printing must come before onLoad, because onLoad replaces Voucher, Adjustment
                // and Header with empty ones.
                Print(type);
                onLoad(type);
            }
            if (type == "J")
            {
                var exist = conn.Query<long>("select count(*) from cashbook where vrano=@vrano and vratype=@vratype",
                               new { vrano = Header.vrano, vratype = type.Trim() }).ToArray()[0];
                IDbTransaction dbTransaction = conn.BeginTransaction();
                try
                {
                    if (exist > 0)
                    {
                        conn.Execute("delete from  cashbook where vrano=@vrano and vratype=@vratype",
                            new { vrano = Header.vrano, vratype = type }, dbTransaction);
                    }
                    else
                    {
                        // A new journal takes its number from the adjno counter. No balancing row
                        // is added, so the entered debits and credits are saved exactly as they
                        // are.
                        Header.vrano = (conn.Query<long?>("select max(adjno) from defaults", null, dbTransaction, true, null, null)).ToArray()[0].ToString();
                    }
                    Adjustment.ToList().ForEach(s =>
                    {
                        s.vrano = Header.vrano;
                        s.vratype = type;
                        s.date = Header.date;
                        s.modifiedBy = Utility.Instance.Identity.Id;
                        s.modifiedOn = DateTime.Now;
                        s.Id = 0;
                    });
                    foreach (cashbook item in Adjustment)
                    {
                        conn.Insert(item, dbTransaction);
                    }
                    if (exist == 0)
                    {
                        conn.Query("UPDATE [defaults] SET adjno = @newVrano ", new { newVrano = Convert.ToInt32(Header.vrano) + 1 }, dbTransaction, true, null, null);
                    }
                    dbTransaction.Commit();
                }
                catch
                {
                    dbTransaction.Rollback();
                    throw;
                }
                finally
                {
                    if (dbTransaction != null) dbTransaction.Dispose();
                }
                Print(type);
                onLoad(type);
            }

        }

        /// <summary>
        /// Deletes, without a transaction, every row whose number matches Header.vrano for the
        /// given type, then resets for a new voucher.
        /// </summary>
        public void Delete(long Number, string type)
        {
            IDbConnection conn = DBHelper.Instance.DbConnection;
            conn.Execute("delete from  cashbook where vrano=@vrano and vratype=@vratype",
                new { vrano = Header.vrano, vratype = type });
            onLoad(type);
        }

        /// <summary>
        /// Builds the voucher report from the in-memory rows. It either shows a preview dialog or
        /// sends the report straight to a printer, depending on the vraprintpreview setting in
        /// DefaultSettings. Each row's particular is rewritten in place to start with its head
        /// name, which is harmless after Save because onLoad discards those rows right afterwards.
        /// </summary>
        public void Print(String type)
        {

            string rptName = "rptVoucher.rdlc";

            String Party = "";
            if (type == "J")
            {
                rptName = "rptJournal.rdlc";
                foreach (cashbook itm in Adjustment)
                {
                    // Every row's Head_Id must match a head in HeadsColl, since the name is read
                    // from the first match. A row for head Cash with particular "rent" prints as
                    // "Cash - rent"; one with no particular prints as just "Cash".
                    string head = HeadsColl.Where(s => s.Id == itm.Head_Id).FirstOrDefault().head;
                    itm.particular = head + (itm.particular != null && itm.particular.Length > 0 ? " - " + itm.particular : "");
                }
            }
            else
            {
                // Party is the name of the header's cash or bank head, passed to the report as a
                // parameter.
                Party = HeadsColl.Where(s => s.Id == Header.Head_Id).FirstOrDefault().head;
                foreach (cashbook itm in Voucher)
                {
                    string head = HeadsColl.Where(s => s.Id == itm.Head_Id).FirstOrDefault().head;
                    itm.particular = head + (itm.particular != null && itm.particular.Length > 0 ? " - " + itm.particular : "");
                    if (type == "R")
                        itm.type = LocalResources.LabelResources.Receipt;
                    else
                        itm.type = LocalResources.LabelResources.Payment;
                }
            }
            // A null vraprintpreview counts as false and leads to direct printing.
            if (DefaultSettings.vraprintpreview != null && DefaultSettings.vraprintpreview.Value)
            {
                PrintPreview pp = new PrintPreview();
                Stream rs;
                // A report file in the Reports folder beside the executable takes precedence over
                // the copy embedded in the assembly, so the layout can be replaced without
                // rebuilding.
                if (System.IO.File.Exists(System.Windows.Forms.Application.StartupPath + @"\Reports\" + rptName))
                {
                    rs = System.IO.File.OpenRead(System.Windows.Forms.Application.StartupPath + @"\Reports\" + rptName);
                }
                else
                {
                    System.Reflection.Assembly asm = System.Reflection.Assembly.GetExecutingAssembly();
                    rs = asm.GetManifestResourceStream("InventoryPlus.Reports." + rptName);
                }
                rs = RdlcReportHelper.TranslateReport(rs);
                pp.reportViewer.LocalReport.LoadReportDefinition(rs);
                ReportParameter pReportCulture = new ReportParameter("pReportCulture", System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag);

                pp.reportViewer.LocalReport.DataSources.Add(new ReportDataSource("dsCompany", new List<Business.Entities.Entities.company> { Utility.Instance.CompanySettings }));
                if (type == "J")
                {
                    // The amount in words is the total of journal credits. For R and P it is the
                    // total of line balances, and only lines with a positive balance are printed.
                    pp.reportViewer.LocalReport.SetParameters(new[] { pReportCulture,new ReportParameter("pinwords", Number2WordUtility.AmountToWords(Adjustment.Sum(s => s.credit).Value))});
                    pp.reportViewer.LocalReport.DataSources.Add(new ReportDataSource("dsVoucher", Adjustment));
                }
                else
                {
                    pp.reportViewer.LocalReport.SetParameters(new[] { pReportCulture,new ReportParameter("Party", Party), new ReportParameter("pinwords", Number2WordUtility.AmountToWords(Voucher.Sum(s => s.balance).Value)) });
                    pp.reportViewer.LocalReport.DataSources.Add(new ReportDataSource("dsVoucher", Voucher.Where(s => s.balance > 0)));
                }
                pp.reportViewer.RefreshReport();
                pp.ShowDialog();

            }
            else
            {
                Stream rs;
                if (System.IO.File.Exists(System.Windows.Forms.Application.StartupPath + @"\Reports\" + rptName))
                {
                    rs = System.IO.File.OpenRead(System.Windows.Forms.Application.StartupPath + @"\Reports\" + rptName);
                }
                else
                {
                    System.Reflection.Assembly asm = System.Reflection.Assembly.GetExecutingAssembly();
                    rs = asm.GetManifestResourceStream("InventoryPlus.Reports." + rptName);
                }

                rs = RdlcReportHelper.TranslateReport(rs);
                LocalReport report = new LocalReport();
                report.LoadReportDefinition(rs);
                ReportParameter pReportCulture = new ReportParameter("pReportCulture", System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag);
                report.DataSources.Clear();
                report.DataSources.Add(new ReportDataSource("dsCompany", new List<Business.Entities.Entities.company> { Utility.Instance.CompanySettings }));
                if (type == "J")
                {
                    report.SetParameters(new[] { pReportCulture,new ReportParameter("pinwords", Number2WordUtility.AmountToWords(Adjustment.Sum(s => s.credit).Value)) });
                    report.DataSources.Add(new ReportDataSource("dsVoucher", Adjustment));
                }
                else
                {
                    report.SetParameters(new[] { pReportCulture, new ReportParameter("Party", Party), new ReportParameter("pinwords", Number2WordUtility.AmountToWords(Voucher.Sum(s => s.balance).Value)) });
                    report.DataSources.Add(new ReportDataSource("dsVoucher", Voucher.Where(s => s.balance > 0)));
                }

                RDLCPrinter _rdlcPrinter = new RDLCPrinter(report);
                // Direct printing uses the bill printer named in Utility's default settings when
                // one is set, and otherwise keeps the printer already set on the print document.
                if (!string.IsNullOrEmpty(Utility.Instance.DefaultSettings.bill_printer_name))
                {
                    var pd = _rdlcPrinter.PrintDoc;
                    pd.PrinterSettings.PrinterName = Utility.Instance.DefaultSettings.bill_printer_name;
                    _rdlcPrinter.PrintDoc = pd;
                }

                _rdlcPrinter.Refresh();
                _rdlcPrinter.Print();
            }
        }
    }
}
