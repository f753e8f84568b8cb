/*
 * Keeps one shared instance that caches shop-wide state read through Dapper.SimpleCRUD from the
 * SQLite connection: default settings, items with a sorted name-and-alias search list, item
 * groups, units, company settings, and the financial year window that fixes the login date. Call
 * LoadDefaults and UpdateFinancialYear before reading those properties; only ItemsColl loads
 * itself on first access. The ledger helpers turn credit minus debit into an absolute balance with
 * a DB or CR tag. GrantAccess checks a requested right against the roles of the thread's
 * CustomPrincipal, and Backup reads the Backup_details row to decide whether a plain or zipped
 * copy of the database file is due, stamping dates and vacuuming at most weekly.
 */
using Business.Entities;
using Business.Entities.Entities;
using C1.C1Zip;
using Common.Utilities;

using Dapper;
using LocalResources;
using ModelBase.Bases;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace InventoryPlus.Library
{
    /// <summary>
    /// Reached only through Instance, because the constructor is private, so every caller shares
    /// the same cached settings and lists.
    /// </summary>
    public class Utility
    {
        /// <summary>
        /// Created on the first read of Instance and kept for the life of the process.
        /// </summary>
        private static Utility instance;
        /// <summary>
        /// Backing field for ItemsColl; null means the items are not loaded yet, and the next get
        /// reads them from the database.
        /// </summary>
        private List<Items> _ItemsColl;

        private Utility()
        {
        }
        #region public property

        public static Utility Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new Utility();
                }
                return instance;
            }
        }

        /// <summary>
        /// Maps a display name to a culture code; it stays null until LoadDefaults or LoadLocalLang
        /// runs.
        /// </summary>
        public Dictionary<string, string> languageCodsList { get; set; }

        #region groundwork account

        /// <summary>
        /// Fixed ids of account groups (Heads_groups.Id, compared with Heads.Group_Id) returned as
        /// constants, so code can refer to these groups by id without a lookup.
        /// </summary>
        public long TradeCreditor { get { return 44; } }

        public long TradeDebtor { get { return 43; } }

        public long CashAccount { get { return 20; } }

        public long AccountPurchase { get { return 6; } }
        public long AccountSales { get { return 5; } }
        public long BankAccount { get { return 19; } }

        #endregion groundwork account

        #region transaction types

        /// <summary>
        /// Single-letter codes that tell transaction kinds apart; note that purchase return is "R"
        /// and sale return is "C".
        /// </summary>
        public string PurchaseType { get { return "P"; } }

        public string PurchaseReturnType { get { return "R"; } }

        public string SaleType { get { return "S"; } }

        public string SaleReturnType { get { return "C"; } }

        #endregion transaction types

        /// <summary>
        /// Splits the string again on every read, so each caller gets a fresh array of six ids held
        /// as strings, not longs.
        /// </summary>
        public string[] LedgerExtractonFromTransactions { get { return "5,6,14,19,20,42".Split(','); } }

        /// <summary>
        /// Set only by UpdateFinancialYear among the shown code, always to a date with no time part
        /// that lies within FyearStart..FyearEnd.
        /// </summary>
        public DateTime LoginDate { get; set; }

        /// <summary>
        /// Start date of the financial year
        /// </summary>
        public DateTime FyearStart { get; set; }

        /// <summary>
        /// End date of the financial year
        /// </summary>
        public DateTime FyearEnd { get; set; }

        /// <summary>
        /// First row of the defaults table, or null when that table has no rows.
        /// </summary>
        public Business.Entities.Entities.defaults DefaultSettings { get; set; }

        public Business.Entities.Entities.company CompanySettings { get; set; }

        public List<Business.Entities.Entities.Item_groups> ItemsGroups { get; set; }

        public List<Business.Entities.Entities.unit_type> UnitType { get; set; }

        /// <summary>
        /// The getter runs a full table read the first time it is called after the field is null;
        /// later reads return the cached list until something assigns a new one.
        /// </summary>
        public List<Items> ItemsColl
        {
            get
            {
                if (_ItemsColl == null)
                {
                    // Assigns through the property and not the field, so that the setter also
                    // builds ItemsNameColl.
                    ItemsColl = new List<Items>(Dapper.SimpleCRUD.GetList<Items>(DBHelper.Instance.DbConnection));
                }
                return _ItemsColl;
            }
            set
            {
                // Every assignment rebuilds ItemsNameColl; a null list gives an empty name list
                // instead of a null one.
                _ItemsColl = value;
                if (_ItemsColl != null)
                {
                    // Names are taken first, non-empty aliases are appended, and the whole list is
                    // then sorted again so that names and aliases interleave; for example, names
                    // Bolt and Nut with the alias Anchor give Anchor, Bolt, Nut. Duplicates are
                    // kept.
                    ItemsNameColl = _ItemsColl.Select(s => s.name).OrderBy(s => s).ToList();
                    ItemsNameColl.AddRange(_ItemsColl.Where(s => s.alias != null && s.alias.Length > 0).Select(s => s.alias).OrderBy(s => s).ToList());
                    ItemsNameColl = ItemsNameColl.OrderBy(s => s).ToList();
                }
                else
                    ItemsNameColl = new List<string>();
            }
        }

        /// <summary>
        /// Only rebuilt when ItemsColl is assigned, so adding to or editing the cached item list in
        /// place leaves this list out of date.
        /// </summary>
        public List<string> ItemsNameColl { get; set; }

        #region identity

        /// <summary>
        /// Returns the identity of the principal on the current thread; login must already have set
        /// Thread.CurrentPrincipal to a CustomPrincipal.
        /// </summary>
        public CustomIdentity Identity
        {
            get
            {
                CustomPrincipal principal = Thread.CurrentPrincipal as CustomPrincipal;
                return principal.Identity;
            }
        }

        #endregion identity

        /// <summary>
        /// Reads the four tables one after another and replaces each cached value; groups are
        /// ordered by group_name and units by type, and ItemsColl is reassigned so that the search
        /// list is rebuilt too.
        /// </summary>
        public void LoadDefaults()
        {
            DefaultSettings = Dapper.SimpleCRUD.GetList<Business.Entities.Entities.defaults>(DBHelper.Instance.DbConnection).FirstOrDefault();
            ItemsColl = new List<Items>(Dapper.SimpleCRUD.GetList<Items>(DBHelper.Instance.DbConnection));
            ItemsGroups = Dapper.SimpleCRUD.GetList<Business.Entities.Entities.Item_groups>(DBHelper.Instance.DbConnection).OrderBy(s => s.group_name).ToList();
            UnitType = Dapper.SimpleCRUD.GetList<Business.Entities.Entities.unit_type>(DBHelper.Instance.DbConnection).OrderBy(s => s.type).ToList();
            LoadLocalLang();
        }

        /// <summary>
        /// Sets the year start to the company Period and the year end to one day short of a year
        /// later, so a Period on the first of a month ends on the last day of the previous month a
        /// year on.
        /// </summary>
        public void UpdateFinancialYear()
        {
            CompanySettings = Dapper.SimpleCRUD.GetList<Business.Entities.Entities.company>(DBHelper.Instance.DbConnection).FirstOrDefault();
            FyearStart = CompanySettings.Period;
            FyearEnd = CompanySettings.Period.AddYears(1).AddDays(-1);//for eg: 31-Mar-2018
            // When today is inside the year, the login date is today. Otherwise the last entry
            // date is clamped into the year: for example, with today past the year end and the
            // last entry in mid-year, the login date is that last entry date.
            if (DateTime.Now.Date < Instance.FyearStart.Date || DateTime.Now.Date > Instance.FyearEnd.Date)
            {
                // In this branch last_date_of_entry must have a value, because .Value is read
                // directly.
                if (CompanySettings.last_date_of_entry.Value.Date < Instance.FyearStart.Date)
                {
                    Instance.LoginDate = Instance.FyearStart.Date;
                }
                else if (CompanySettings.last_date_of_entry.Value.Date > Instance.FyearEnd.Date)
                {
                    Instance.LoginDate = Instance.FyearEnd.Date;
                }
                else
                    Instance.LoginDate = CompanySettings.last_date_of_entry.Value.Date;
            }
            else
                Instance.LoginDate = DateTime.Now.Date;
        }

        /// <summary>
        /// Walks the rows in list order and keeps a running credit minus debit, treating a missing
        /// amount as zero. Each row gets the absolute running total, DB when it is negative and CR
        /// otherwise (zero gives CR), and an Id numbered from 1. For example, credit 100 and then
        /// debit 150 give 100 CR and then 50 DB. The passed rows themselves are changed.
        /// </summary>
        public List<Business.Entities.Entities.cashbook> GetRunningBalance(List<Business.Entities.Entities.cashbook> lstLedger)
        {
            ulong cnt = 0;
            decimal balance = 0;

            // The lambda updates cnt and balance, which it captures, and ToList runs it once per
            // row in order, so each row sees the total of the rows before it.
            lstLedger = lstLedger.Select(i =>
            {
                cnt++;
                balance += (i.credit.HasValue ? i.credit.Value : 0) - (i.debit.HasValue ? i.debit.Value : 0);
                i.balance = Math.Abs(balance);
                i.type = balance < 0 ? "DB" : "CR";
                i.Id = cnt;
                return i;
            }).ToList();

            return lstLedger;
        }

        /// <summary>
        /// Balance of one row on its own: credit 20 and debit 50 give a balance of 30 with type DB,
        /// and any earlier balance on the row is discarded.
        /// </summary>
        public Business.Entities.Entities.cashbook GetBalance(Business.Entities.Entities.cashbook ledger)
        {
            ledger.balance = 0;
            ledger.balance += (ledger.credit.HasValue ? ledger.credit.Value : 0) - (ledger.debit.HasValue ? ledger.debit.Value : 0);
            ledger.type = ledger.balance < 0 && ledger.balance.HasValue ? "DB" : "CR";
            ledger.balance = Math.Abs(ledger.balance.Value);
            return ledger;
        }

        /// <summary>
        /// Creates a new dictionary on each call, so calling it again does not make Add throw on
        /// keys already present.
        /// </summary>
        public void LoadLocalLang()
        {
            languageCodsList = new Dictionary<string, string>();
            languageCodsList.Add("English - India", "en-IN");
            languageCodsList.Add("ಕನ್ನಡ - India", "kn-IN");
            languageCodsList.Add("English - United States", "en-US");
            languageCodsList.Add("हिन्दी - India", "hi-IN");
            languageCodsList.Add("తెలుగు - India", "te-IN");
            languageCodsList.Add("தமிழ் - India", "ta-IN");
        }

        /// <summary>
        /// GrantAccess passes the member names to IsInRole as role strings, so renaming a member
        /// changes the role name that is checked. Each attribute names a resource key for the
        /// member's localized label.
        /// </summary>
        public enum AccessRights
        {
            [LocalizedDescriptionAttribute("RoleAdministrator", typeof(LocalResources.LabelResources))]
            Administrator,

            [LocalizedDescriptionAttribute("RoleContributor", typeof(LocalResources.LabelResources))]
            Contributor,

            [LocalizedDescriptionAttribute("RoleViewer", typeof(LocalResources.LabelResources))]
            Viewer,

            [LocalizedDescriptionAttribute("RolePurchaseContributor", typeof(LocalResources.LabelResources))]
            PurchaseContributor,

            [LocalizedDescriptionAttribute("RolePurchaseView", typeof(LocalResources.LabelResources))]
            PurchaseView,

            [LocalizedDescriptionAttribute("RoleVoucherContributor", typeof(LocalResources.LabelResources))]
            VoucherContributor,

            [LocalizedDescriptionAttribute("RoleVoucherView", typeof(LocalResources.LabelResources))]
            VoucherView,

            [LocalizedDescriptionAttribute("RoleSalesContributor", typeof(LocalResources.LabelResources))]
            SalesContributor,

            [LocalizedDescriptionAttribute("RoleSalesAddNewUser", typeof(LocalResources.LabelResources))]
            SalesAddNewUser,

            [LocalizedDescriptionAttribute("RoleSalesView", typeof(LocalResources.LabelResources))]
            SalesView,

            [LocalizedDescriptionAttribute("RoleMasterEntryContributor", typeof(LocalResources.LabelResources))]
            MasterEntryContributor,

            [LocalizedDescriptionAttribute("RoleMasterEntryView", typeof(LocalResources.LabelResources))]
            MasterEntryView,

            [LocalizedDescriptionAttribute("RoleReportsView", typeof(LocalResources.LabelResources))]
            ReportsView
        }

        /// <summary>
        /// Returns false when the thread has no CustomPrincipal. Each block below handles one
        /// requested right, and only the block that matches the request can set the result.
        /// Administrator and Contributor pass every check except an Administrator request. A
        /// request for Contributor or Viewer matches no block and is refused. For example, a Viewer
        /// asking for SalesContributor is refused, while a SalesContributor asking for
        /// SalesAddNewUser is granted.
        /// </summary>
        public bool GrantAccess(AccessRights requestType)
        {
            bool canAccess = false;
            CustomPrincipal principal = Thread.CurrentPrincipal as CustomPrincipal;
            if (principal != null)
            {
                if (requestType == AccessRights.Administrator && principal.IsInRole(AccessRights.Administrator.ToString()))
                    canAccess = true;

                if (requestType == AccessRights.PurchaseView &&
                    (principal.IsInRole(AccessRights.Administrator.ToString()) //Admin
                    || principal.IsInRole(AccessRights.Contributor.ToString()) //Contributor
                    || principal.IsInRole(AccessRights.Viewer.ToString()) //can view everything
                    || principal.IsInRole(AccessRights.PurchaseContributor.ToString()) //Purchase Contributor
                    || principal.IsInRole(AccessRights.PurchaseView.ToString()) //Purchase view
                    ))
                    canAccess = true;

                if (requestType == AccessRights.PurchaseContributor &&
                    (principal.IsInRole(AccessRights.Administrator.ToString()) //Admin
                    || principal.IsInRole(AccessRights.Contributor.ToString()) //Contributor
                    || principal.IsInRole(AccessRights.PurchaseContributor.ToString()) //Purchase Contributor
                    ))
                    canAccess = true;

                if (requestType == AccessRights.VoucherView &&
                    (principal.IsInRole(AccessRights.Administrator.ToString()) //Admin
                    || principal.IsInRole(AccessRights.Contributor.ToString()) //Contributor
                    || principal.IsInRole(AccessRights.Viewer.ToString()) //can view everything
                    || principal.IsInRole(AccessRights.VoucherContributor.ToString()) //Voucher Contributor
                    || principal.IsInRole(AccessRights.VoucherView.ToString()) //Voucher view
                    ))
                    canAccess = true;

                if (requestType == AccessRights.VoucherContributor &&
                    (principal.IsInRole(AccessRights.Administrator.ToString()) //Admin
                    || principal.IsInRole(AccessRights.Contributor.ToString()) //Contributor
                    || principal.IsInRole(AccessRights.VoucherContributor.ToString()) //Voucher Contributor
                    ))
                    canAccess = true;

                if (requestType == AccessRights.SalesView &&
                    (principal.IsInRole(AccessRights.Administrator.ToString()) //Admin
                    || principal.IsInRole(AccessRights.Contributor.ToString()) //Contributor
                    || principal.IsInRole(AccessRights.Viewer.ToString()) //can view everything
                    || principal.IsInRole(AccessRights.SalesContributor.ToString()) //Sales Contributor
                    || principal.IsInRole(AccessRights.SalesAddNewUser.ToString()) //Sales add new user
                    || principal.IsInRole(AccessRights.SalesView.ToString()) //Sales view
                    ))
                    canAccess = true;

                if (requestType == AccessRights.SalesContributor &&
                    (principal.IsInRole(AccessRights.Administrator.ToString()) //Admin
                    || principal.IsInRole(AccessRights.Contributor.ToString()) //Contributor
                    || principal.IsInRole(AccessRights.SalesContributor.ToString()) //Sales Contributor
                    ))
                    canAccess = true;

                // SalesContributor is accepted here as well, so anyone who can contribute to sales
                // can also add a new user there.
                if (requestType == AccessRights.SalesAddNewUser &&
                    (principal.IsInRole(AccessRights.Administrator.ToString()) //Admin
                    || principal.IsInRole(AccessRights.Contributor.ToString()) //Contributor
                    || principal.IsInRole(AccessRights.SalesContributor.ToString()) //Sales Contributor
                    || principal.IsInRole(AccessRights.SalesAddNewUser.ToString()) //Sales add new user
                    ))
                    canAccess = true;

                if (requestType == AccessRights.MasterEntryView &&
                    (principal.IsInRole(AccessRights.Administrator.ToString()) //Admin
                    || principal.IsInRole(AccessRights.Contributor.ToString()) //Contributor
                    || principal.IsInRole(AccessRights.Viewer.ToString()) //can view everything
                    || principal.IsInRole(AccessRights.MasterEntryContributor.ToString()) //Master entry Contributor
                    || principal.IsInRole(AccessRights.MasterEntryView.ToString()) //Master entry view
                    ))
                    canAccess = true;

                if (requestType == AccessRights.MasterEntryContributor &&
                    (principal.IsInRole(AccessRights.Administrator.ToString()) //Admin
                    || principal.IsInRole(AccessRights.Contributor.ToString()) //Contributor
                    || principal.IsInRole(AccessRights.MasterEntryContributor.ToString()) //Master entry Contributor
                    ))
                    canAccess = true;

                // Unlike the other view rights, the general Viewer role is not accepted for
                // reports.
                if (requestType == AccessRights.ReportsView &&
                    (principal.IsInRole(AccessRights.Administrator.ToString()) //Admin
                    || principal.IsInRole(AccessRights.Contributor.ToString()) //Contributor
                    || principal.IsInRole(AccessRights.ReportsView.ToString()) //Reports viewing
                    ))
                    canAccess = true;
            }
            return canAccess;
        }

        /// <summary>
        /// The explicit values start at 1, so zero is not a member; changing these numbers changes
        /// how existing stored values map.
        /// </summary>
        public enum StockType
        {
            [LocalizedDescriptionAttribute("Manage_Stock_by_Quantity", typeof(LabelResources))]
            Quantity = 1,

            [LocalizedDescriptionAttribute("Manage_Stock_by_Batch", typeof(LabelResources))]
            Batch = 2,

            [LocalizedDescriptionAttribute("Manage_Stock_Is_Not_Required", typeof(LabelResources))]
            None = 3
        }

        /// <summary>
        /// Has no explicit values, so the members are numbered from 0 in declaration order, and
        /// reordering them changes their numbers.
        /// </summary>
        public enum UserTypes
        {
            Trader,
            Customer,
            Case_In_Hand,
            CreditCard,
            GiftCard
        }

        /// <summary>
        /// Appends the salt to the password, encodes the result as UTF-8, hashes it with SHA-256
        /// and returns the 32-byte digest as a 44-character Base64 string. The same inputs always
        /// give the same string, so a password is checked by hashing it again and comparing.
        /// </summary>
        public string CalculateHash(string clearTextPassword, string salt)
        {
            byte[] valueToHash = Encoding.UTF8.GetBytes(clearTextPassword + salt);
            HashAlgorithm algorithm = new SHA256Managed();
            byte[] hashResult = algorithm.ComputeHash(valueToHash);
            return Convert.ToBase64String(hashResult);
        }

        #endregion public property

        /// <summary>
        /// Returns false only when the next backup is not yet due and the call is not forced. It
        /// returns true otherwise, including when auto backup is off and nothing is done.
        /// </summary>
        public bool Backup(bool IsForcedBackup)
        {
            DateTime CmpDate = DateTime.Now;
            string sFileName = "";
            string sFilePath = "";

            //backup will not start if autobackup set to false
            Business.Entities.Entities.Backup_details ObjBkp = Dapper.SimpleCRUD.GetList<Business.Entities.Entities.Backup_details>(DBHelper.Instance.DbConnection).FirstOrDefault();
            // A forced backup with no details row uses the template's settings.
            if (ObjBkp == null && IsForcedBackup)
                ObjBkp = new Business.Entities.Entities.Backup_details { autobackup = false, backupfile = "Long Date with .bkp extension" };
            if ((ObjBkp != null && ObjBkp.autobackup.Value) || IsForcedBackup)
            {
                // Frequency 0, 1 and 2 add 1, 7 and 14 days to the last backup date. Any other
                // value, or no last backup date, leaves CmpDate at now, so the backup is due. For
                // example, a weekly backup last taken three days ago is due four days later, so
                // the call returns false.
                if (ObjBkp.Frequency == 0 && ObjBkp.lst_bkp_date != null)
                    CmpDate = ObjBkp.lst_bkp_date.Value.AddDays(1);
                if (ObjBkp.Frequency == 1 && ObjBkp.lst_bkp_date != null)
                    CmpDate = ObjBkp.lst_bkp_date.Value.AddDays(7);
                if (ObjBkp.Frequency == 2 && ObjBkp.lst_bkp_date != null)
                    CmpDate = ObjBkp.lst_bkp_date.Value.AddDays(14);
                if (DateTime.Now < CmpDate && !IsForcedBackup)
                    return false;

                // This exact setting text selects a name built from the day, the full month name
                // and the year; any other text is trimmed and used as the file name.
                if (ObjBkp.backupfile == "Long Date with .bkp extension")
                    sFileName = (DateTime.Now).ToString("dd-MMMM-yyyy");
                else
                    sFileName = ObjBkp.backupfile.Trim();
                // Check: Compact the database and shrink database file size
                if (ObjBkp.lst_compac_date == null || DateTime.Now >= ObjBkp.lst_compac_date.Value.AddDays(7))
                {
                    // The database is compacted when it has never been compacted or was last
                    // compacted seven or more days ago; the date is stamped before the VACUUM
                    // runs.
                    DBHelper.Instance.DbConnection.Execute("update Backup_details set lst_compac_date=datetime(@date)", new { date = DateTime.Now.ConvertToDbString() });
                    DBHelper.Instance.VACUUMdb();
                }
                // A backup directory that does not exist makes the backup go to the application's
                // startup folder instead.
                if (!System.IO.Directory.Exists(ObjBkp.backupdir))
                    sFilePath = Application.StartupPath + "\\";
                else
                {
                    sFilePath = ObjBkp.backupdir;
                    // Adds a trailing backslash when one is missing, so that the file name can
                    // simply be appended.
                    if (sFilePath != null && sFilePath.Length > 0 && sFilePath.Substring(sFilePath.Length - 1, 1) != "\\")
                        sFilePath += "\\";
                }
                // A null compresebackup counts as false here and in the branch below, so the plain
                // .bkp copy is made.
                if (ObjBkp.compresebackup.HasValue && ObjBkp.compresebackup.Value)
                    sFileName = sFilePath + sFileName + ".zip";
                else
                    sFileName = sFilePath + sFileName + ".bkp";
                try
                {
                    // The last backup date is stored before the copy is made, so a copy that fails
                    // still moves the next due date forward.
                    DBHelper.Instance.DbConnection.Execute("update Backup_details set lst_bkp_date=datetime(@date)", new { date = DateTime.Now.ConvertToDbString() });

                    if (ObjBkp.compresebackup == true)
                    {
                        //Zip and copy
                        C1ZipFile ObjZip = new C1ZipFile();
                        // Creates the archive, opens it, sets the password, then adds the database
                        // file as an entry; Close finishes the archive.
                        ObjZip.Create(sFileName);
                        ObjZip.Open(sFileName);
                        ObjZip.Password = "BACKUP_ZIP_PASSWORD";
                        ObjZip.Entries.Add(DBHelper.Instance.SqliteDBPath);
                        ObjZip.Close();
                    }
                    else
                        System.IO.File.Copy(DBHelper.Instance.SqliteDBPath, sFileName, true);
                }
                catch (Exception)
                {
                    // Rethrows with the original stack, so the caller sees the failure while the
                    // stamped backup date stays.
                    throw;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns true only when the decrypted company_meta equals the company name. Any
        /// exception, including the one thrown when there is no company row, gives false. The call
        /// also refreshes CompanySettings.
        /// </summary>
        public bool IsRegistered()
        {
            bool RetValue = false;
            try
            {
                CompanySettings = Dapper.SimpleCRUD.GetList<Business.Entities.Entities.company>(DBHelper.Instance.DbConnection).FirstOrDefault();
                string strKey = CompanySettings.company_meta == null ? "" : CompanySettings.company_meta; ;
                if (EncryptionHelper.Decrypt(strKey) == CompanySettings.name)
                {
                    return true;
                }
            }
            catch (Exception Ex)
            {
                return false;
            }
            return RetValue;
        }

        /// <summary>
        /// Counts every Sales_header row, with no filter by date or financial year.
        /// </summary>
        public long SalesCountForTrialPeriod()
        {
            long recordCnt = 0;
            recordCnt = Dapper.SimpleCRUD.RecordCount<Business.Entities.Entities.Sales_header>(DBHelper.Instance.DbConnection);
            return recordCnt;
        }
    }
}
