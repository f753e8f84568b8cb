/*
 * Runs the main ribbon window: it opens a company's data file, asks the user to log in, and turns
 * menus on or off by the current user's access rights. On load it sets the UI language from the
 * current culture and opens the recent company flagged as default. Opening a company from the
 * recent list, the open-file dialog or a newly created file points DBHelper at the file. From
 * there, OpenCompanyFromRecentList (directly or through LoadCompany) shows the login dialog. When
 * login closes with success, navigation history is cleared, a background backup starts and menus
 * are checked again. Pages appear in _mainFrame, and the view model is read from DataContext.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using C1.WPF.DataGrid;
using InventoryPlus.DataSet;
using System.Windows.Controls.Ribbon;
using InventoryPlus.Library;
using System.IO;
using InventoryPlus.Views;
using InventoryPlus.View;
using System.Windows.Navigation;
using InventoryPlus.ViewModel;
using ModelBase.Bases;
using System.Threading;
using System.Windows.Forms;
using System.Reflection;

namespace InventoryPlus
{
    public partial class MainWindow : RibbonWindow
    {
        #region Constructor
        /// <summary>
        /// Company loading waits for the Loaded event instead of running here; only handlers are
        /// wired after InitializeComponent.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            // To handle when the user change cluture in control panel or From Language Menu
            this.Loaded += new RoutedEventHandler(MainWindow_Loaded);
            this.KeyDown += new System.Windows.Input.KeyEventHandler(MainWindow_KeyDown);
        }
       
        /// <summary>
        /// Each shortcut needs Ctrl and Alt held with the letter, tested bit by bit, so an extra
        /// Shift does not block it. Checking the menu's IsEnabled ties each shortcut to the same
        /// access rights that ValidateMenu applied to the ribbon.
        /// </summary>
        private void MainWindow_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.P && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control && (Keyboard.Modifiers & ModifierKeys.Alt) == ModifierKeys.Alt && mnuPurchase.IsEnabled)
            {
                _mainFrame.NavigationService.Navigate(new Purchase());
            }
            if (e.Key == Key.S && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control && (Keyboard.Modifiers & ModifierKeys.Alt) == ModifierKeys.Alt && mnuSales.IsEnabled)
            {
                _mainFrame.NavigationService.Navigate(new SalesEntry());
            }
            if (e.Key == Key.V && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control && (Keyboard.Modifiers & ModifierKeys.Alt) == ModifierKeys.Alt && mnuPayment.IsEnabled)
            {
                _mainFrame.NavigationService.Navigate(new Voucher());
            }
        }
     
        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // WPF formats dates and numbers in bindings as en-US unless Language is set, so the
            // window takes the current culture's tag here.
            Language = System.Windows.Markup.XmlLanguage.GetLanguage(System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag);
            LoadCompany();
        }
        #endregion
        /// <summary>
        /// Casts DataContext on every read; a DataContext of another type throws
        /// InvalidCastException here.
        /// </summary>
        public MainViewModel Vm
        {
            get
            {
                return (MainViewModel)DataContext;
            }
        }

        /// <summary>
        /// Opens the first recent company flagged as default, but only if its file still exists on
        /// disk.
        /// </summary>
        private void LoadCompany()
        {
            var RecentCompanny = Vm.RecentCompanniesColl.Where(s => s.IsDefaultCompany == true).FirstOrDefault();
            if (RecentCompanny != null && RecentCompanny.IsDefaultCompany && System.IO.File.Exists(RecentCompanny.Path))
            {
                // The current connection is closed before the path changes, so later database
                // calls go to the new file.
                DBHelper.Instance.Close();
                DBHelper.Instance.SqliteDBPath = RecentCompanny.Path;
                OpenCompanyFromRecentList(RecentCompanny);
            }
            else
            {
                // With no usable company, ValidateMenu runs first and create-company is then
                // enabled anyway, even when the user lacks Administrator rights, so a first
                // company can always be created.
                ValidateMenu();
                mnuCreateNewCompany.IsEnabled = true;
            }

        }

        /// <summary>
        /// Sets the path again, because callers such as OpenCompanyDlg reach here without going
        /// through LoadCompany. The title joins name and financial year with a space, so "Acme" and
        /// "X" give "Acme X".
        /// </summary>
        public void OpenCompanyFromRecentList(RecentCompannies CompanytoOpen)
        {
            DBHelper.Instance.SqliteDBPath = CompanytoOpen.Path;
            Vm.CompanyName = CompanytoOpen.CompanyName + " " + CompanytoOpen.FinancialYear;
            ShowLoginDialog();
        }
      
        /// <summary>
        /// Does nothing while this window owns any window, so a second call while the login dialog
        /// is still open will not stack another one.
        /// </summary>
        public void ShowLoginDialog()
        {
            if (OwnedWindows.Count == 0)
            {
                // Financial year and default data are loaded before login, so they are ready when
                // the user signs in.
                Utility.Instance.UpdateFinancialYear();
                Vm.LoadDefaultData();
                LoginWindow dlg = new LoginWindow();
                dlg.Topmost = true;
                dlg.Closed += new EventHandler(loginWindow_Closed);
                dlg.Owner = this;
                // Show is not modal, so ValidateMenu below runs with the principal from before
                // login, and Home is shown behind the dialog; menus are checked again in
                // loginWindow_Closed.
                dlg.Show();
                ValidateMenu();
                _mainFrame.NavigationService.Navigate(new Home());
            }
        }

        void loginWindow_Closed(object sender, EventArgs e)
        {
            LoginWindow window = sender as LoginWindow; // Returns null if not loginWindow
            // A cancelled login leaves menus as ValidateMenu set them before the dialog.
            if (window.LoggedIn)
            {
                ClearNavigationHistory();
                Vm.AutoBackgroundBackup();
                ValidateMenu();
            }
        }
      
        /// <summary>
        /// Each menu is first enabled only if GrantAccess allows its right. Any authenticated user
        /// then also gets login, password change, settings and properties, whatever their rights.
        /// When not authenticated, only mnuLogin is changed, and mnuProperties keeps its earlier
        /// state.
        /// </summary>
        public void ValidateMenu()
        {
            mnuPayment.IsEnabled = Library.Utility.Instance.GrantAccess(Library.Utility.AccessRights.VoucherView);
            mnuPurchase.IsEnabled = Library.Utility.Instance.GrantAccess(Library.Utility.AccessRights.PurchaseView);
            mnuSales.IsEnabled = Library.Utility.Instance.GrantAccess(Library.Utility.AccessRights.SalesView);
            mnuItemDetails.IsEnabled = Library.Utility.Instance.GrantAccess(Library.Utility.AccessRights.MasterEntryView);
            mnuAccounts.IsEnabled = Library.Utility.Instance.GrantAccess(Library.Utility.AccessRights.MasterEntryView);
            mnuSettings.IsEnabled = Library.Utility.Instance.GrantAccess(Library.Utility.AccessRights.Viewer);
            mnuReportGroup.IsEnabled = Library.Utility.Instance.GrantAccess(Library.Utility.AccessRights.ReportsView);
            mnuUsers.IsEnabled = Library.Utility.Instance.GrantAccess(Library.Utility.AccessRights.MasterEntryView);
            mnuCreateNewCompany.IsEnabled = Library.Utility.Instance.GrantAccess(Library.Utility.AccessRights.Administrator);
            mnuPasswordChange.IsEnabled = Library.Utility.Instance.GrantAccess(Library.Utility.AccessRights.Viewer);
            CustomPrincipal principal = Thread.CurrentPrincipal as CustomPrincipal;
            if (principal.Identity.IsAuthenticated)
            {
                mnuLogin.IsEnabled = true;
                mnuPasswordChange.IsEnabled = true;
                mnuSettings.IsEnabled = true;
                mnuProperties.IsEnabled = true;
            }
            else
            {
                mnuLogin.IsEnabled = false;
            }

        }

        private void OpenCompanyDlg()
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.DefaultExt = ".ims";
            dlg.Filter = "InventoryPlus Files (*.ims)|*.ims|All Files (*.*)|*.*";
            // Starts browsing in the "data" folder beside the executable.
            dlg.InitialDirectory = Directory.GetParent(Assembly.GetExecutingAssembly().Location).FullName + @"\data";
            DialogResult result = dlg.ShowDialog();
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                string file = dlg.FileName;
                // The database path is switched before AddCompany runs.
                DBHelper.Instance.Close();
                DBHelper.Instance.SqliteDBPath = file;
                bool recentCompanyAdded = Vm.AddCompany(file);
                // The company opens only when AddCompany reports true; its entry is then found by
                // exact path.
                if (recentCompanyAdded)
                {
                    var RecentCompanny = Vm.RecentCompanniesColl.Where(s => s.Path == file).FirstOrDefault();
                    OpenCompanyFromRecentList(RecentCompanny);
                }
            }

        }

        private bool CreateCompany()
        {
            SaveFileDialog dlg = new SaveFileDialog();
            string currentDir = Directory.GetParent(Assembly.GetExecutingAssembly().Location).FullName;
            string templateCompanyFile = "InventoryPlus.ini";
            dlg.CheckPathExists = true;
            dlg.CreatePrompt = true;
            dlg.RestoreDirectory = true;
            dlg.DefaultExt = "Cap";
            dlg.Filter = "InventoryPlus Files (*.ims)|*.ims|All Files (*.*)|*.*";
            dlg.InitialDirectory = currentDir + @"\data";
            dlg.AddExtension = true;
            dlg.RestoreDirectory = true;
            dlg.Title = LocalResources.MessageResources.Enter_Inventoryplus_file_name;
            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                string fileName = Path.GetFileNameWithoutExtension(dlg.FileName);
                // Checks the name without its extension, so "my.shop.ims" gives "my.shop", which
                // holds a dot and is rejected, as is any name with an apostrophe.
                if (fileName.IndexOf("'") >= 0 || fileName.IndexOf(".") >= 0)
                {
                    System.Windows.MessageBox.Show(LocalResources.MessageResources.Do_not_enter_special_charector, LocalResources.MessageResources.Message, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    return false;
                }
                // Rebuilds the path with the .ims extension forced, so "C:\x\shop.txt" becomes
                // "C:\x\shop.ims"; the existence check below tests this rebuilt path.
                fileName = Path.GetDirectoryName(dlg.FileName) + @"\" + fileName + ".ims";
                if (System.IO.File.Exists(fileName))
                {
                    System.Windows.MessageBox.Show(LocalResources.MessageResources.File_Exist, LocalResources.MessageResources.Message, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    return false;
                }
                // The new company file is a copy of the template in the data folder, so creation
                // stops if that template is absent.
                if (!System.IO.File.Exists(currentDir + @"\data\" + templateCompanyFile))
                {
                    System.Windows.MessageBox.Show(LocalResources.MessageResources.InventoryPlus_initiation_file_does_not_exist_contact_vendor, LocalResources.MessageResources.Message, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    return false;
                }
                System.IO.File.Copy(currentDir + @"\data\" + templateCompanyFile, fileName);
                // Financial years start on April 1: from April onward the start is April 1 of this
                // year, and in January to March it is April 1 of the previous year.
                DateTime finYearStartDate = DateTime.Now.Month >= 4 ? new DateTime(DateTime.Now.Year, 4, 1) : new DateTime(DateTime.Now.Year - 1, 4, 1);
                var d = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
                string version = String.Format("{0}.{1}.{2}.{3}",d.Major,d.Minor,d.Build,d.Revision);
                DBHelper.Instance.Close();
                DBHelper.Instance.SqliteDBPath = fileName;
                Vm.UpdateNewCompanyDetails(finYearStartDate,version);
                Vm.AddCompany(fileName);
                // After the new file is registered, LoadCompany opens whichever recent company is
                // flagged as default.
                LoadCompany();
                return true;
            }
            return false;
        }

        #region Event Handling

        /// <summary>
        /// The guard keeps GoBack from being called when the journal has no back entry.
        /// </summary>
        private void btnNavigateBack_Click(object sender, RoutedEventArgs e)
        {
            if (_mainFrame.NavigationService.CanGoBack)
                _mainFrame.NavigationService.GoBack();
        }

        /// <summary>
        /// The guard keeps GoForward from being called when there is no forward entry.
        /// </summary>
        private void btnNavigateForward_Click(object sender, RoutedEventArgs e)
        {
            if (_mainFrame.NavigationService.CanGoForward)
                _mainFrame.NavigationService.GoForward();
        }

        private void btnItemGroupDetails_Click(object sender, RoutedEventArgs e)
        {
            ItemsGroups dlg = new ItemsGroups();
            dlg.ShowDialog();
        }

        private void btnUnitTypeDetails_Click(object sender, RoutedEventArgs e)
        {
            ItemsUnits dlg = new ItemsUnits();
            dlg.ShowDialog();
        }

        private void mnuTrader_Click(object sender, RoutedEventArgs e)
        {
            Traders dlg = new Traders();
            // Traders and customers share one dialog; UsersType picks which kind it shows and must
            // be set before ShowDialog.
            dlg.UsersType(Library.Utility.UserTypes.Trader);
            dlg.ShowDialog();
        }

        private void mnuCustomer_Click(object sender, RoutedEventArgs e)
        {
            Traders dlg = new Traders();
            // Same Traders dialog as above, set to customers before it is shown.
            dlg.UsersType(Library.Utility.UserTypes.Customer);
            dlg.ShowDialog();
        }

        private void mnuUsers_Click(object sender, RoutedEventArgs e)
        {
            frmUsers dlgUser = new frmUsers();
            dlgUser.ShowDialog();
        }

        private void mnuPasswordChange_Click(object sender, RoutedEventArgs e)
        {
            UsersPasswordChange UserPassChange = new UsersPasswordChange();
            UserPassChange.ShowDialog();
        }

        private void mnuLogin_Click(object sender, RoutedEventArgs e)
        {
            ShowLoginDialog();
        }

        private void mnuSettings_Click(object sender, RoutedEventArgs e)
        {
            SettingsDlg dlg = new SettingsDlg();
            dlg.Owner = this;
            dlg.ShowDialog();
        }

        private void mnuOpenCompany_Click(object sender, RoutedEventArgs e)
        {
            OpenCompanyDlg();
        }

        private void mnuCreateNewCompany_Click(object sender, RoutedEventArgs e)
        {
            // Choosing No returns at once; only Yes goes on to the save dialog.
            if (System.Windows.MessageBox.Show(LocalResources.MessageResources.Do_you_want_to_create_new_company, LocalResources.MessageResources.Message, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                return;
            CreateCompany();
        }

        private void lstRecentCompanies_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (lstRecentCompanies.SelectedValue == null) return; // cleared when the list is replaced
            // Every default flag is cleared first, so LoadCompany finds only the selected company
            // as default.
            Vm.RecentCompanniesColl.ToList().ForEach(s => s.IsDefaultCompany = false);
            // The list's SelectedValue is matched against each company's path as a string.
            var RecentCompanny = Vm.RecentCompanniesColl.Where(s => s.Path == lstRecentCompanies.SelectedValue.ToString()).FirstOrDefault();
            if (RecentCompanny != null && System.IO.File.Exists(RecentCompanny.Path))
            {
                RecentCompanny.IsDefaultCompany = true;
                LoadCompany();
            }
            else
            {
                System.Windows.MessageBox.Show(LocalResources.MessageResources.Selected_company_doest_not_exist + " : " + RecentCompanny.CompanyName + Environment.NewLine + "Path : " + RecentCompanny.Path, LocalResources.MessageResources.Message, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private void mnuAccountLedger_Click(object sender, RoutedEventArgs e)
        {
            HeadsDlg dlg = new HeadsDlg();
            dlg.Owner = this;
            dlg.ShowDialog();
        }

        private void mnuExit_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Application.Current.Shutdown();
        }

        /// <summary>
        /// Properties opens the same settings dialog as mnuSettings_Click.
        /// </summary>
        private void mnuProperties_Click(object sender, RoutedEventArgs e)
        {
            SettingsDlg dlg = new SettingsDlg();
            dlg.Owner = this;
            dlg.ShowDialog();
        }

        private void RibbonLangMenuItem_Click(object sender, RoutedEventArgs e)
        {
            RibbonMenuItem item = sender as RibbonMenuItem;
            // The culture name comes from the menu item's CommandParameter.
            var lang = item.CommandParameter.ToString();
            UiServices.SetCulture(lang);
            // Going to a new Home page rebuilds the visible page so it shows text for the new
            // culture.
            _mainFrame.NavigationService.Navigate(new Home());
        }

        private void mnuAboutUs_Click(object sender, RoutedEventArgs e)
        {
            AboutUSDlg dlg = new AboutUSDlg();
            dlg.Owner = this;
            dlg.ShowDialog();
        }

        /// <summary>
        /// RemoveBackEntry returns null once the back stack is empty, which ends the loop.
        /// Navigating to a new Home then drops any forward entries, leaving Home with no history.
        /// When there is no history at all, the current page stays as it is.
        /// </summary>
        public void ClearNavigationHistory() //Clear backward and forward history which is used to back and next references
        {
            if (_mainFrame.CanGoBack || _mainFrame.CanGoForward)
            {
                var entry = _mainFrame.RemoveBackEntry();
                while (entry != null)
                {
                    entry = _mainFrame.RemoveBackEntry();
                }
                _mainFrame.NavigationService.Navigate(new Views.Home());
            }
        }

        /// <summary>
        /// The email dialog is modal and owned by this window, so it stays above the main window
        /// until it closes.
        /// </summary>
        private void mnuSendEmail_Click(object sender, RoutedEventArgs e)
        {
            SendEmailDlg dlg = new SendEmailDlg();
            dlg.Owner = this;
            dlg.ShowDialog();
        }

        /// <summary>
        /// Help shows a fixed, untranslated message; only its title comes from resources.
        /// </summary>
        private void mnuHelp_Click(object sender, RoutedEventArgs e)
		{
			System.Windows.MessageBox.Show("Application help will be released in next version", LocalResources.MessageResources.Message);
		}

        #endregion
    }
}
