/*
 * Backs the settings screens: company and default settings, backup details, ledger head lists,
 * sales quick links and user accounts with their roles, all read from and written to the shared
 * SQLite connection in DBHelper.Instance through Dapper and SimpleCRUD. Each view model loads its
 * data into properties that raise change notifications for binding, and its save methods write
 * back the objects the view has edited. Most writes run inside a transaction on that one
 * connection: they commit on success, or roll back and rethrow so the caller sees the error.
 * UsersViewModel loads nothing until onLoad or GetCurrentLoggedInUser is called.
 */
using Business.Entities;
using Business.Entities.Entities;
using Common.Utilities;
using Dapper;
using GalaSoft.MvvmLight;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Data.SQLite;
using System.Linq;

namespace InventoryPlus.ViewModel
{
    public class SettingsViewModel : ViewModelBase
    {
        #region declaration
        company _Company;        
        defaults _Defaults;
        Backup_details _BackupDetails;        
        List<Heads> _BankAccountLedger;
        List<Heads> _ExpenseLedger;
        List<Heads> _IncomeLedger;
        List<Heads> _CashAccountLedger;
        List<String> _printerColl;
        #endregion

        #region ctor
        /// <summary>
        /// In the designer the constructor returns before LoadContent, so no database or printer
        /// access happens at design time.
        /// </summary>
        public SettingsViewModel()
        {
            if (IsInDesignMode) { return; }
            LoadContent();
        }
        #endregion

        #region properties
        public company Company
        {
            get { return _Company; }
            set { _Company = value; RaisePropertyChanged("Company"); }
        }                
        public defaults Defaults
        {
            get { return _Defaults; }
            set { _Defaults = value; RaisePropertyChanged("Defaults"); }
        }
        public Backup_details BackupDetails
        {
            get { return _BackupDetails; }
            set { _BackupDetails = value; RaisePropertyChanged("BackupDetails"); }
        }        
        public List<Heads> BankAccountLedger
        {
            get { return _BankAccountLedger; }
            set { _BankAccountLedger = value; RaisePropertyChanged("BankAccountLedger"); }
        }
        public List<Heads> ExpenseLedger
        {
            get { return _ExpenseLedger; }
            set { _ExpenseLedger = value; RaisePropertyChanged("ExpenseLedger"); }
        }
        public List<Heads> IncomeLedger
        {
            get { return _IncomeLedger; }
            set { _IncomeLedger = value; RaisePropertyChanged("IncomeLedger"); }
        }
        public List<Heads> CashAccountLedger
        {
            get { return _CashAccountLedger; }
            set { _CashAccountLedger = value; RaisePropertyChanged("CashAccountLedger"); }
        }
        public List<String> PrinterColl
        {
            get { return _printerColl;}
            set { _printerColl = value;RaisePropertyChanged("PrinterColl"); }
        }
        #endregion

        #region methods
        /// <summary>
        /// Reloads every settings property, replacing each list with a new one, so calling it again
        /// discards edits that were not saved.
        /// </summary>
        public void LoadContent()
        {
            // Runs before CompanySettings and DefaultSettings are read from the same instance, so
            // those reads come after it.
            Library.Utility.Instance.LoadDefaults();
            Company = Library.Utility.Instance.CompanySettings;
            Defaults = Library.Utility.Instance.DefaultSettings;
            // Takes only the first Backup_details row, which is null when the table has no rows.
            BackupDetails = DBHelper.Instance.DbConnection.GetList<Backup_details>().FirstOrDefault();
            // Heads are queried once and sorted by head, so each ledger list filtered from them
            // below keeps that order; heads whose Group_Id matches none of the four filters appear
            // in no list.
            var headsColl = DBHelper.Instance.DbConnection.GetList<Heads>().OrderBy(s => s.head).ToList();            
            BankAccountLedger = new List<Heads>();
            // Bank and cash ledgers filter on group ids kept in Utility, while the expense and
            // income ledgers filter on the fixed ids 11 and 14.
            BankAccountLedger.AddRange(headsColl.Where(s => s.Group_Id == Library.Utility.Instance.BankAccount));
            ExpenseLedger = new List<Heads>();
            ExpenseLedger.AddRange(headsColl.Where(s => s.Group_Id == 11));
            IncomeLedger = new List<Heads>();
            IncomeLedger.AddRange(headsColl.Where(s => s.Group_Id == 14));
            CashAccountLedger = new List<Heads>();
            CashAccountLedger.AddRange(headsColl.Where(s => s.Group_Id == Library.Utility.Instance.CashAccount));
            PrinterColl = new List<string>();
            // Fills PrinterColl with the names of the printers installed on this machine, in the
            // order InstalledPrinters yields them.
            foreach (string printer in System.Drawing.Printing.PrinterSettings.InstalledPrinters)
            {
                PrinterColl.Add(printer);
            }            
        }
                
        /// <summary>
        /// Writes the whole Company object back through SimpleCRUD.Update; the using block disposes
        /// the transaction after commit or rollback.
        /// </summary>
        public void SaveCompany()
        {
            var con = DBHelper.Instance.DbConnection;            
            using (var tran = con.BeginTransaction())
            {
                try
                {
                    SimpleCRUD.Update(con, Company);
                    tran.Commit();
                }
                catch (Exception)
                {
                    tran.Rollback();
                    throw;
                }
            };
        }
        
        public void SaveDefaults()
        {
            var con = DBHelper.Instance.DbConnection;
            using (var tran = con.BeginTransaction())
            {
                try
                {
                    SimpleCRUD.Update(con, Defaults);
                    tran.Commit();
                }
                catch (Exception)
                {
                    tran.Rollback();
                    throw;
                }
            };
        }
        public void SaveBackupDetails()
        {
            var con = DBHelper.Instance.DbConnection;
            using (var tran = con.BeginTransaction())
            {
                try
                {
                    SimpleCRUD.Update(con, BackupDetails);
                    tran.Commit();
                }
                catch (Exception)
                {
                    tran.Rollback();
                    throw;
                }
            };
        }
        /// <summary>
        /// Writes only the Period column and leaves the other company fields as they are in the
        /// database.
        /// </summary>
        public void SaveFinancialYear()
        {
            var con = DBHelper.Instance.DbConnection;            
            using (var tran = con.BeginTransaction())
            {
                try
                {
                    // The statement has no WHERE clause, so every company row gets the new Period;
                    // SQLite's date() is given the string from ConvertToDbStringDateOnly.
                    con.Execute("update company set Period = date(@Period)", new { Period = Company.Period.ConvertToDbStringDateOnly() });
                    tran.Commit();
                }
                catch (Exception)
                {
                    tran.Rollback();
                    throw;
                }
            };
        }
        #endregion
    }

    /// <summary>
    /// Lists sales quick links joined to their items and saves or deletes the selected one.
    /// </summary>
    public class SalesQuickLinkModel : ViewModelBase
    {
        #region declaration
        ObservableCollection<sales_quicklink> _salesQuicklink;
        sales_quicklink _SelectedSalesQuicklink;
        List<Items> _ItemsColl;
        #endregion

        #region ctor
        public SalesQuickLinkModel()
        {
            if (IsInDesignMode) { return; }
            LoadContent();
        }
        #endregion

        #region properties
        public ObservableCollection<sales_quicklink> SalesQuicklink
        {
            get { return _salesQuicklink; }
            set { _salesQuicklink = value; RaisePropertyChanged("SalesQuicklink"); }
        }
        public sales_quicklink SelectedSalesQuicklink
        {
            get { return _SelectedSalesQuicklink; }
            set
            {
                // A selection with a null or empty src gets the placeholder image URI so the view
                // has something to show; this changes the selected object itself, not a copy.
                if (value != null && value.src == null || value != null && value.src == "") { value.src = "/InventoryPlus;component/Images/NoImageQuicklink.png"; }
                _SelectedSalesQuicklink = value; RaisePropertyChanged("SelectedSalesQuicklink");
            }
        }
        public List<Items> ItemsColl
        {
            get { return _ItemsColl; }
            set { _ItemsColl = value; RaisePropertyChanged("ItemsColl"); }
        }
        #endregion

        #region methods
        /// <summary>
        /// Name is aliased as Item_Name so Dapper can fill that property, and the inner join drops
        /// quick links whose Item_Id has no row in Items.
        /// </summary>
        public void LoadContent()
        {
            const string SELECT_QUICKLINK = "select Item_Id, src, Name as Item_Name, text from Sales_QuickLink a inner join Items b on a.Item_Id==b.Id";
            SalesQuicklink = new ObservableCollection<sales_quicklink>(DBHelper.Instance.DbConnection.Query<sales_quicklink>(SELECT_QUICKLINK).ToList());
            // ItemsColl holds the list kept in Utility rather than a new query result.
            ItemsColl = Library.Utility.Instance.ItemsColl;
        }
        /// <summary>
        /// SaveType 1 saves the selected link and 2 deletes it; any other value does nothing.
        /// </summary>
        public void Save(int SaveType)
        {
            const string DELETE_QUICKLINK = "delete from  sales_quicklink where Item_Id=@Item_Id";
            var con = DBHelper.Instance.DbConnection;
            //INSERT
            if (SaveType == 1)
            {
                using (var tran = con.BeginTransaction())
                {
                    try
                    {
                        // Deleting any row with the same Item_Id before the insert makes the save
                        // replace an existing link rather than add a second one for that item.
                        con.Execute(DELETE_QUICKLINK, new { Item_Id = SelectedSalesQuicklink.Item_Id });
                        // Turns the placeholder set by the SelectedSalesQuicklink setter back into
                        // an empty string, so the placeholder URI is never stored.
                        if (SelectedSalesQuicklink.src != null && SelectedSalesQuicklink.src == "/InventoryPlus;component/Images/NoImageQuicklink.png") { SelectedSalesQuicklink.src = ""; } 
                        con.Insert(SelectedSalesQuicklink);
                        tran.Commit();
                        // Rebuilds SalesQuicklink from the database, so the list holds new objects
                        // and SelectedSalesQuicklink still refers to the object that was saved.
                        LoadContent();
                    }
                    catch (Exception)
                    {
                        tran.Rollback();
                        throw;
                    }
                }
            }

            //DELETE
            if (SaveType == 2)
            {
                // The delete runs without a transaction; the catch only rethrows the exception
                // unchanged.
                try
                {
                    con.Execute(DELETE_QUICKLINK, new { Item_Id = SelectedSalesQuicklink.Item_Id });
                    LoadContent();
                }
                catch (Exception)
                {
                    throw;
                }                
            }
        }
        #endregion
    }
    public class UsersViewModel : ViewModelBase
    {
        #region declaration
        int _Errors;
        int _SelectedUserId;
        bool _isDeleteBtnEnable;
        List<Users> _UsersColl;
        Users _SelectedItem;        
        List<UsersRole> _RoleColl;
        Dictionary<string, string> _LangColl;
        #endregion
        #region ctor
        /// <summary>
        /// Loads nothing here, so onLoad or GetCurrentLoggedInUser must be called before the lists
        /// and selection hold data.
        /// </summary>
        public UsersViewModel()
        {
            if (IsInDesignMode) { return; }
        }
        #endregion
        #region properties
        public int Errors { get { return _Errors; } set { _Errors = value; RaisePropertyChanged("Errors"); } }
        public int SelectedUserId { get { return _SelectedUserId; } set { _SelectedUserId = value; RaisePropertyChanged("SelectedUserId"); } }
        public bool isDeleteBtnEnable { get { return _isDeleteBtnEnable; } set { _isDeleteBtnEnable = value; RaisePropertyChanged("isDeleteBtnEnable"); } }
        public List<Users> UsersColl { get { return _UsersColl; } set { _UsersColl = value; RaisePropertyChanged("UsersColl"); } }
        public Users SelectedItem
        {
            get
            {
                return _SelectedItem;
            }

            // A null value leaves the current selection unchanged but still raises SelectedItem;
            // only users with an Id above zero enable delete and have their roles marked in
            // RoleColl, and for other users isDeleteBtnEnable keeps its previous value.
            set
            {
                if (value != null)
                {
                    _SelectedItem = value;
                    if (_SelectedItem.Id > 0)
                    {
                        isDeleteBtnEnable = true;
                        SelectRole();
                        RaisePropertyChanged("isDeleteBtnEnable");
                        RaisePropertyChanged("RoleColl");
                    }
                }
                RaisePropertyChanged("SelectedItem");
            }
        }
        public List<UsersRole> RoleColl
        {
            get { return _RoleColl; }
            set { _RoleColl = value; RaisePropertyChanged("RoleColl"); }
        }
        public Dictionary<string, string> LangColl { get { return _LangColl; } set { _LangColl = value; RaisePropertyChanged("LangColl"); } }
        #endregion

        #region methods
        /// <summary>
        /// Loads nothing unless the current identity has Administrator access, in which case the
        /// lists stay as they were.
        /// </summary>
        public void onLoad()
        {
            if (Library.Utility.Instance.GrantAccess(Library.Utility.AccessRights.Administrator))
            {
                LangColl = Library.Utility.Instance.languageCodsList;
                // Users flagged IsDeleted are left out, so users soft-deleted by DeleteUser do not
                // appear again.
                UsersColl = new List<Users>(DBHelper.Instance.DbConnection.GetList<Users>(new { IsDeleted = false }).OrderBy(o => o.Username));

                foreach (Users itm in UsersColl)
                {
                    // Roles are read with one query per user and attached to each user so that
                    // SelectRole can mark them when that user is selected.
                    itm.Roles = new List<UsersRole>(DBHelper.Instance.DbConnection.GetList<UsersRole>(new { UsersId = itm.Id }));
                }
                isDeleteBtnEnable = false;
                SelectedUserId = -1;
                LoadRoles();
            }
        }
        /// <summary>
        /// Roles are loaded before SelectedItem is set, because the setter calls SelectRole, which
        /// reads those roles; when no user has this Id, the setter leaves the selection unchanged.
        /// </summary>
        public void GetCurrentLoggedInUser(long Id)
        {
            var con = DBHelper.Instance.DbConnection;
            {
                var user = con.GetList<Users>(new { Id }).FirstOrDefault();
                if (user != null)
                    user.Roles = new List<UsersRole>(con.GetList<UsersRole>(new { UsersId = Id }));
                SelectedItem = user;
            };
        }
        /// <summary>
        /// Builds one UsersRole per AccessRights value, with Role set to the enum name and
        /// DisplayName taken from its description.
        /// </summary>
        private void LoadRoles()
        {
            RoleColl = Enum.GetValues(typeof(Library.Utility.AccessRights)).Cast<Library.Utility.AccessRights>()
                .Select(role => new UsersRole()
                {
                    Role = role.ToString(),
                    DisplayName = role.GetDescription()
                }).ToList();
            RaisePropertyChanged("RoleColl");
        }
        /// <summary>
        /// Rebuilds RoleColl with new objects so marks set on the previous user's list do not carry
        /// over, then marks each role of the selected user whose Role text matches an enum name.
        /// </summary>
        private void SelectRole()
        {            
            LoadRoles();            
            if (_SelectedItem.Roles != null && _SelectedItem.Roles.Count > 0)
            {
                foreach (var itm in _SelectedItem.Roles)
                {
                    // Null role entries are skipped, and stored roles whose name matches no
                    // AccessRights value are ignored.
                    if (itm == null) { continue; }
                    var tmp = RoleColl.Where(s => s.Role == itm.Role).FirstOrDefault();
                    if (tmp != null)
                    {
                        tmp.IsSelected = true;
                    }
                }
            }
            RaisePropertyChanged("RoleColl");
        }

        /// <summary>
        /// saveType 1 inserts, 2 updates and 3 deletes the selected user; any other value, or no
        /// selection, does nothing.
        /// </summary>
        public void SaveUser(int saveType)
        {
            if (saveType == 1 && _SelectedItem != null)
            {
                InsertUser();
            }
            if (saveType == 2 && _SelectedItem != null)
            {
                UpdateUser();
            }
            if (saveType == 3 && _SelectedItem != null)
            {
                DeleteUser();
            }
        }
        /// <summary>
        /// Copies only the username, password, email and culture from the selection into a new
        /// Users row and stamps it with the current identity and time.
        /// </summary>
        public void InsertUser()
        {
            var con = DBHelper.Instance.DbConnection;
            using (var tran = con.BeginTransaction())
            {
                try
                {
                    var User = new Users()
                    {
                        Username = _SelectedItem.Username,
                        Password = _SelectedItem.Password,
                        Email = _SelectedItem.Email,
                        LocalCulture = _SelectedItem.LocalCulture,
                        modifiedBy = Library.Utility.Instance.Identity.Id,
                        modifiedOn = DateTime.Now
                    };
                    var ID = con.Insert(User);
                    var UserRole = new List<UsersRole>(RoleColl.Where(s => s.IsSelected));
                    // The id returned by the insert links every checked role to the new user; for
                    // example, two checked roles and an id of 7 give two UsersRole rows with
                    // UsersId 7.
                    UserRole.ForEach(s => { s.UsersId = (long)ID; });
                    foreach (var itm in UserRole)
                    {
                        con.Insert(itm);
                    }
                    tran.Commit();
                }
                catch (Exception)
                {
                    tran.Rollback();
                    throw;
                }
            };
        }
        public void UpdateUser()
        {
            var con = DBHelper.Instance.DbConnection;
            using (var tran = con.BeginTransaction())
            {
                try
                {
                    _SelectedItem.modifiedBy = Library.Utility.Instance.Identity.Id;
                    _SelectedItem.modifiedOn = DateTime.Now;
                    SimpleCRUD.Update(con, _SelectedItem);

                    // All existing role rows for the user are deleted before the checked roles are
                    // inserted, so the stored roles end up matching exactly what is checked in
                    // RoleColl.
                    con.Query("DELETE FROM [UsersRole] WHERE UsersId=@ID", new { ID = SelectedItem.Id });
                    List<UsersRole> UserRole = new List<UsersRole>(RoleColl.Where(s => s.IsSelected));
                    UserRole.ForEach(s => { s.UsersId = SelectedItem.Id; });
                    foreach (var itm in UserRole)
                    {
                        con.Insert(itm);
                    }
                    tran.Commit();
                }
                catch (Exception)
                {
                    tran.Rollback();
                    throw;
                }
            };
        }
        /// <summary>
        /// Deleting sets IsDeleted rather than removing the row, so the user's UsersRole rows stay
        /// in the table.
        /// </summary>
        public void DeleteUser()
        {
            var con = DBHelper.Instance.DbConnection;
            using (var tran = con.BeginTransaction())
            {
                try
                {
                    con.Query("UPDATE [Users] SET IsDeleted=1 WHERE ID=@ID", new { ID = SelectedItem.Id });
                    tran.Commit();
                }
                catch (Exception)
                {
                    tran.Rollback();
                    throw;
                }

            };

        }
        public bool UpdatePassword(long Id, string newPsw)
        {
            var con = DBHelper.Instance.DbConnection;
            using (var tran = con.BeginTransaction())
            {
                try
                {
                    // Sets only the password and modifiedOn, with the time formatted by
                    // ConvertToDbString and passed through SQLite's datetime(); modifiedBy is not
                    // changed here, unlike in UpdateUser.
                    con.Query("UPDATE [Users] SET Password = @newPsw,modifiedOn=datetime(@modifiedOn) WHERE ID=@ID", new { ID = Id, newPsw, modifiedOn = DateTime.Now.ConvertToDbString() });
                    tran.Commit();
                }
                catch (Exception)
                {
                    tran.Rollback();
                    throw;
                }
            };
            // Reached only when the commit succeeds; a failed update rethrows instead of returning
            // false.
            return true;
        }
        #endregion
    }
}
