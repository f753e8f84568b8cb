/*
 * Handles application startup, shutdown and crash reporting. On startup it installs a custom
 * principal, keeps the app to one instance, clears the database path, hooks both
 * unhandled-exception events and applies the culture set in the config file. On exit, and only if
 * a database path has been set, it stores the last entry date and the user's last login time, then
 * closes the connection. An unhandled exception from the UI thread or from any other thread is
 * logged through NLog and shown as a tray balloon that opens the issue dialog when clicked.
 */
using InventoryPlus.ViewModel;
using Dapper;
using System;
using System.Configuration;
using System.Data.SQLite;
using System.Linq;
using System.Reflection;
using System.Windows;
using InventoryPlus.Converters;
using InventoryPlus.Library;
using Hardcodet.Wpf.TaskbarNotification;
using NLog;
using InventoryPlus.View;
using ModelBase.Helpers;
using System.Security.Principal;
using ModelBase.Bases;

namespace InventoryPlus
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {

        readonly Logger _logger = LogManager.GetLogger("App");

        protected override void OnStartup(StartupEventArgs e)
        {
            CustomPrincipal customPrincipal = new CustomPrincipal();
            // Sets the default principal for threads of this domain; the Home page shows its
            // identity name as the logged-in user.
            AppDomain.CurrentDomain.SetThreadPrincipal(customPrincipal);
            WpfSingleInstance.Make();

            // An empty path means no company database is open, so OnExit skips its updates unless
            // something sets the path later.
            DBHelper.Instance.SqliteDBPath = "";
            Application.Current.DispatcherUnhandledException += Current_DispatcherUnhandledException;
            AppDomain.CurrentDomain.UnhandledException += CurrentDomainOnUnhandledException;
            
            string culture = ConfigurationManager.AppSettings["Culture"];            
            UiServices.SetCulture(culture);
 
            base.OnStartup(e);
        }

        protected override void OnExit(ExitEventArgs e)
        {
            if (DBHelper.Instance.SqliteDBPath != null && DBHelper.Instance.SqliteDBPath.Count() > 0)
            {
                // Adds the current hour, minute and second to the chosen login day. If LoginDate
                // has no time of day, a close at 14:05:09 stores that day with 14:05:09 in
                // yyyy-MM-dd HH:mm:ss form.
                string sqlLastDateofEntry = Utility.Instance.LoginDate.AddHours(DateTime.Now.Hour).AddMinutes(DateTime.Now.Minute).AddSeconds(DateTime.Now.Second).ToString("yyyy-MM-dd HH:mm:ss");
                // The update has no WHERE clause, so it writes every row of the company table.
                DBHelper.Instance.DbConnection.Execute("update company set last_date_of_entry= @lastDateOfEntry", new { lastDateOfEntry = sqlLastDateofEntry });
                if(Utility.Instance.Identity!=null)
                {
                    DBHelper.Instance.DbConnection.Execute("update Users set Last_login_date = datetime(@lastLoginDate) where Id=@userId", new { lastLoginDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), userId = Utility.Instance.Identity.Id });
                }
                DBHelper.Instance.DbConnection.Close();
            }

            base.OnExit(e);

        }

        private void CurrentDomainOnUnhandledException(object sender, UnhandledExceptionEventArgs unhandledExceptionEventArgs)
        {
            HandleUnhandledException(unhandledExceptionEventArgs.ExceptionObject as Exception);

            if (unhandledExceptionEventArgs.IsTerminating)
            {
                _logger.Info("Application is terminating due to an unhandled exception in a secondary thread.");
            }
        }

        private void Current_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            // Marking the exception handled keeps the application running after a UI-thread error;
            // the domain-level handler above can only log, because that event cannot stop
            // termination.
            e.Handled = true;
            HandleUnhandledException(e.Exception);
        }

        /// <summary>
        /// The message gets the assembly name and version when they can be read. The finally block
        /// logs the original exception even if reading them failed. Each call creates a new tray
        /// icon with its own balloon.
        /// </summary>
        private void HandleUnhandledException(Exception exception)
        {
            string message = "Unhandled exception";

            try
            {
                AssemblyName assemblyName = Assembly.GetExecutingAssembly().GetName();
                message = string.Format("Unhandled exception in {0} v{1}", assemblyName.Name, assemblyName.Version);
            }
            catch (Exception handlerException)
            {
                _logger.Error(handlerException, "Exception in unhandled exception handler");
            }
            finally
            {
                _logger.Error(exception, message + "  " + exception.Message);
            }

    
            TaskbarIcon trayIcon = new TaskbarIcon();

            System.IO.Stream stream = Application.GetResourceStream(new Uri("pack://application:,,,/Images/InventoryPlus.ico")).Stream;

            trayIcon.Icon = new System.Drawing.Icon(stream);            
            trayIcon.ToolTipText = "There was an critical issue in InventoryPlus system, click here to report it";
            trayIcon.ShowBalloonTip("Submit Issue", trayIcon.ToolTipText, BalloonIcon.Error);
            // Clicking the balloon opens the email dialog modally so the user can send the report.
            trayIcon.TrayBalloonTipClicked += (senderTP, eTp) =>
            {
                SendEmailDlg aSendEmailDlg = new SendEmailDlg();
                aSendEmailDlg.ShowDialog();
            };

        }
    }
}
