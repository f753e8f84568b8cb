/*
 * Keeps the main window's state: the recent-companies list, the page chosen from the menu and the
 * language list. The recent list is saved as RecentCompannies.xml in a "data" folder next to the
 * running assembly. AddCompany, SetDefaultCompany and DeleteCompanyFromRecentList each change the
 * in-memory list and then rewrite that whole file. AddCompany also points the shared DBHelper at
 * the chosen SQLite file, and later calls that use DBHelper.Instance.DbConnection work on that
 * database. LoadDefaultData and AutoBackgroundBackup start Utility work on background tasks and
 * return at once.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using InventoryPlus.DataSet;
using Business.Entities.Entities;
using System.IO;
using InventoryPlus.Library;
using Common.Utilities;
using System.Threading.Tasks;
using Dapper;
namespace InventoryPlus.ViewModel
{
    public class MainViewModel : ViewModelBase
    {
        #region Constructor
        /// <summary>
        /// In design mode the constructor returns before LoadContent, so no file, language or
        /// company data is read.
        /// </summary>
        public MainViewModel()
        {
            if (IsInDesignMode)
            {
                return;
            }

            LoadContent();
        }
        #endregion

        #region Fields
        private string _CompanyName;
        public const string CurrentSelectedPagePropertyName = "CurrentSelectedPage";
        /// <summary>
        /// Null only until LoadAllCompany runs, which always leaves a collection; the other list
        /// methods call Where or ForEach on it without a null check.
        /// </summary>
        private ObservableCollection<RecentCompannies> _RecentCompanniesColl;
        private RelayCommand<Object> menuItemClickCommand;
        /// <summary>
        /// The menu starts on Home.xaml; change events for this value are raised under
        /// CurrentSelectedPagePropertyName.
        /// </summary>
        private string currentSelectedPage = "Home.xaml";
        private Dictionary<string, string> _LangColl;

        #endregion
        #region Properties
        public string CompanyName
        {
            get
            {
                return _CompanyName;
            }
            set
            {
                _CompanyName = value;
                RaisePropertyChanged("CompanyName");
            }
        }

        public ObservableCollection<RecentCompannies> RecentCompanniesColl
        {
            get
            {
                return _RecentCompanniesColl;
            }
            set
            {
                _RecentCompanniesColl = value;
                RaisePropertyChanged("RecentCompanniesColl");
            }
        }

        public string CurrentSelectedPage
        {
            get { return currentSelectedPage; }
            set
            {
                currentSelectedPage = value;
                RaisePropertyChanged(CurrentSelectedPagePropertyName);
            }
        }

        public ICommand MenuItemClick
        {
            get
            {
                // The command is built on the first read and the same instance is returned after
                // that.
                if (menuItemClickCommand == null)
                {
                    menuItemClickCommand = new RelayCommand<Object>(o =>
                    {
                        HandleMenuItemClick(o);
                    });
                }
                return menuItemClickCommand;
            }
        }

        public Dictionary<string, string> LangColl
        {
            get
            {
                return _LangColl;
            }
            set
            {
                _LangColl = value;
                RaisePropertyChanged("LangColl");
            }
        }

        #endregion
        #region Private 
        /// <summary>
        /// The command parameter's ToString() becomes the page name, so the parameter must not be
        /// null.
        /// </summary>
        void HandleMenuItemClick(Object e)
        {
            CurrentSelectedPage = e.ToString();
        }
        #endregion
        #region Public Methods

        /// <summary>
        /// LoadLocalLang must run before LangColl is read, because it fills languageCodsList.
        /// </summary>
        public void LoadContent()
        {
            CompanyName = "";
            LoadAllCompany();
            Utility.Instance.LoadLocalLang();
            LangColl = Utility.Instance.languageCodsList;
        }

        public void LoadAllCompany()
        {
            RecentCompanniesColl = new ObservableCollection<RecentCompannies>();
            // If the assembly is at C:\App\InventoryPlus.exe, the list is read from
            // C:\App\data\RecentCompannies.xml.
            RecentCompanniesColl = Serializer.DeserializeFromFile<ObservableCollection<RecentCompannies>>("RecentCompannies.xml", Directory.GetParent(Assembly.GetExecutingAssembly().Location).FullName + "\\data", Common.Utilities.SerializationFormat.Xml);
            // When deserialization gives null, an empty list is used instead.
            if (RecentCompanniesColl == null)
                RecentCompanniesColl = new ObservableCollection<RecentCompannies>();
        }

        public bool AddCompany(string file)
        {
            // This is set before the try block, so the database path stays changed even when the
            // method returns false.
            DBHelper.Instance.SqliteDBPath = file;
            try
            {
                // Path matches ignore leading and trailing spaces. An existing entry for this file
                // is removed first, which also rewrites the file, so the company appears only
                // once.
                if (RecentCompanniesColl.Where(s => s.Path.Trim() == file.Trim()).Count() > 0)
                    DeleteCompanyFromRecentList(file);

                // Update all companies is default company as false
                RecentCompanniesColl.ForEach(s => s.IsDefaultCompany = false);

                //Pick the company from sqlite
                var companyRow = Dapper.SimpleCRUD.GetList<company>(DBHelper.Instance.DbConnection).FirstOrDefault();

                // Hidden companies are not added to the recent list
                if (companyRow.hide_Company == null || !companyRow.hide_Company.Value)
                {
                    RecentCompannies recentCompany = new RecentCompannies();
                    recentCompany.CompanyName = companyRow.name;
                    recentCompany.Path = file;
                    // A null IsStartupCompany counts as not default.
                    recentCompany.IsDefaultCompany = companyRow.IsStartupCompany.HasValue ? companyRow.IsStartupCompany.Value : false;
                    recentCompany.LastAccessed = companyRow.last_date_of_entry.Value;
                    // If Period falls on 1 April of year Y, the year ends on 31 March of Y+1,
                    // giving "Y-(Y+1)". If Period falls on 1 January, the result is "Y-Y".
                    recentCompany.FinancialYear = companyRow.Period.Year.ToString() + "-" + companyRow.Period.AddYears(1).AddDays(-1).Year.ToString();
                    RecentCompanniesColl.Add(recentCompany);

                    // Update the collection to sort the company recently accessed
                    RecentCompanniesColl = RecentCompanniesColl.OrderByDescending(s => s.LastAccessed).ToList().ToObservableCollection();
                    // Saves the newest-first list. The assignment above replaces the collection,
                    // so a change event is raised for the new instance.
                    Serializer.SerializeToFile(RecentCompanniesColl.ToArray(), "RecentCompannies.xml", Directory.GetParent(Assembly.GetExecutingAssembly().Location).FullName + "\\data");
                }
                
                // Also returns true for a hidden company, even though nothing was added or saved.
                return true;
            }
            catch (Exception ex)
            {
                // Any exception, including a database or file error, is reported only as false.
                return false;
            }
        }

        public bool SetDefaultCompany(string file)
        {
            // All flags are cleared first, so at most one entry is default. If no path matches,
            // the flags stay cleared in memory, nothing is saved, and the method still returns
            // true.
            RecentCompanniesColl.ForEach(s => s.IsDefaultCompany = false);
            RecentCompannies f = RecentCompanniesColl.Where(s => s.Path.Trim() == file.Trim()).FirstOrDefault();
            if (f != null)
            {
                try
                {
                    f.IsDefaultCompany = true;
                    Serializer.SerializeToFile(RecentCompanniesColl.ToArray(), "RecentCompannies.xml", Directory.GetParent(Assembly.GetExecutingAssembly().Location).FullName + "\\data");
                }
                catch (Exception ex)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Saves the file even when no entry matched. It returns false only when an exception
        /// occurs.
        /// </summary>
        public bool DeleteCompanyFromRecentList(string file)
        {
            try
            {
                
                RecentCompannies rc = RecentCompanniesColl.Where(s => s.Path.Trim() == file.Trim()).FirstOrDefault();
                if(rc!=null)
                    RecentCompanniesColl.Remove(rc);
                Serializer.SerializeToFile(RecentCompanniesColl.ToArray(), "RecentCompannies.xml", Directory.GetParent(Assembly.GetExecutingAssembly().Location).FullName + "\\data");
            }
            catch (Exception ex)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The statement has no WHERE clause, so it applies to every row in the company table.
        /// SQLite's date() stores period and last_date_of_entry as the same date-only value.
        /// </summary>
        public void UpdateNewCompanyDetails(DateTime fyear,string AppVersion)
        {

            var con = DBHelper.Instance.DbConnection;
           
                string sql = "update company set IsStartupCompany=1, period= date(@period)";
                sql += ", application_vershion = @AppVersion";
                sql += ", last_date_of_entry= date(@period)";
               
                con.Execute(sql, new { period = fyear.ConvertToDbStringDateOnly(), AppVersion = AppVersion });
            
        }

        /// <summary>
        /// The task is started but not awaited or kept, so the caller cannot observe completion or
        /// exceptions. The state string only labels the task.
        /// </summary>
        public void LoadDefaultData()
        {
            Action<object> action = (obj) =>
            {
                Utility.Instance.LoadDefaults();
            };
            Task task = new Task(action, "StartLoadInProgress");
            task.Start();
        }

        /// <summary>
        /// Runs Backup(false) the same way: started, not awaited, and labeled only by its state
        /// string.
        /// </summary>
        public void AutoBackgroundBackup()
        {
            Action<object> action = (obj) =>
            {
                Utility.Instance.Backup(false);
            };
            Task task = new Task(action, "StartAutoBackup");
            task.Start();
        }
        
        /// <summary>
        /// Stores the serial in company_meta for every company row. Callers then ask
        /// Utility.IsRegistered whether the serial was accepted.
        /// </summary>
        public void RegisterApp(string serial)
        {
            DBHelper.Instance.DbConnection.Execute("update company set company_meta=@serial", new { serial = serial });
        }
        #endregion
    }
}
