/*
 * Shows and edits company, default, backup and financial-year settings through a SettingsViewModel
 * taken from the DataContext, which must be set before the window loads. On load it applies the
 * current culture, loads the view model and fills in the database file details, then applies
 * access rights, which may mask the path just shown. Save handlers confirm with the user and call
 * the matching view-model save. For company and financial-year changes they also update the owning
 * MainWindow's recent-company list and title, so the owner must be a MainWindow. Backup frequency
 * is kept as 0, 1 or 2 and mapped to and from three radio buttons.
 */
using System;
using System.Windows;
using AutoComplete;
using InventoryPlus.Library;
using C1.WPF.DateTimeEditors;
using InventoryPlus.ViewModel;
using System.IO;
using System.Windows.Input;
using System.Globalization;
using System.Windows.Markup;
using System.Windows.Controls;

namespace InventoryPlus.Views
{
    /// <summary>
    /// Interaction logic for Settings.xaml
    /// </summary>
    public partial class SettingsDlg : Window
    {
        public SettingsDlg()
        {
            InitializeComponent();
            this.Loaded += SettingsDlg_Loaded;
        }

        void SettingsDlg_Loaded(object sender, RoutedEventArgs e)
        {
            // Setting Language from the current culture makes WPF bindings format dates and
            // numbers in that culture instead of the en-US default.
            this.Language = XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag);
            this.KeyDown += new KeyEventHandler(SettingsDlg_KeyDown);
            Vm.LoadContent();

            // LoadGeneralSettings must run before AccessRights, because AccessRights overwrites
            // the database location it writes for non-administrators.
            LoadGeneralSettings();
            AccessRights();
        }

        void SettingsDlg_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
                this.Close();
        }

        public SettingsViewModel Vm
        {
            // A DataContext of another type makes this cast throw; a null DataContext yields null,
            // and the first use of Vm then fails.
            get { return (SettingsViewModel)DataContext; }
        }
        

       
        private void AccessRights()
        {
                // Each tab is enabled only when the user holds the matching right: Administrator
                // for the company tab, MasterEntryContributor for the others.
                tbDefaults.IsEnabled = Utility.Instance.GrantAccess(Utility.AccessRights.MasterEntryContributor);
                tbCompanyDefaults.IsEnabled = Utility.Instance.GrantAccess(Utility.AccessRights.Administrator);

                tbFinancialYear.IsEnabled = Utility.Instance.GrantAccess(Utility.AccessRights.MasterEntryContributor);

                if (!Utility.Instance.GrantAccess(Utility.AccessRights.Administrator))
                    lblLocation.Text = "--";

                if (!Utility.Instance.GrantAccess(Utility.AccessRights.MasterEntryContributor))
                {
                    btnSavebackupDetails.IsEnabled = false;
                    btnBrowseFolder.IsEnabled = false;
                }

        }

       

        private void LoadGeneralSettings()
        {
            // FileInfo.Length throws FileNotFoundException if no file exists at SqliteDBPath.
            FileInfo f = new FileInfo(DBHelper.Instance.SqliteDBPath);
            string size = GetSpaceInString(f.Length);
            lblLocation.Text = DBHelper.Instance.SqliteDBPath;
            // hh is 12-hour time, so tt is needed to tell morning from afternoon, e.g. 02:05:09
            // PM.
            lblCreated.Content = f.CreationTime.ToString("yyyy-MM-dd hh:mm:ss tt");
            lblModified.Content = f.LastWriteTime.ToString("yyyy-MM-dd hh:mm:ss tt");
            lblSize.Content = size;


            // Free and total space come from the drive that holds the database, found from the
            // root of its folder path.
            DriveInfo drive = new DriveInfo(Path.GetPathRoot(f.DirectoryName));
            lblAvailbleSpaceOnDisk.Content = GetSpaceInString(drive.AvailableFreeSpace) + " free of " + GetSpaceInString(drive.TotalSize);

            // The two financial-year buttons are enabled only when the login date equals the year
            // end or start exactly; this method never disables them.
            if(Utility.Instance.LoginDate == Utility.Instance.FyearEnd )
                StartNewFinancialYear.IsEnabled = true;

            if(Utility.Instance.LoginDate == Utility.Instance.FyearStart)
                UpdateFinancialYear.IsEnabled = true;

            txtFyearFromDate.DateTime = Utility.Instance.FyearStart;
            txtFyearToDate.DateTime = Utility.Instance.FyearEnd;

        }

        /// <summary> 
        /// Converts a long data unit value into a multiple of Kilobytes, Megabytes, or Gigabytes. Useful for file sizes. 
        /// </summary> 
        /// <param name="size">The size (in bytes) to convert.</param> 
        /// <returns>A string of the format x MB; if the size is less than 1024 bytes, 
        /// just the number of bytes.</returns> 
        private string GetSpaceInString(long size)
        {
            // The unit is the largest threshold reached, and shifting truncates: 1,610,612,736 >>
            // 30 gives "1 GB", 5,000 >> 10 gives "4 KB", and exactly 1024 gives "1 KB". Values
            // below 1024 carry no unit.
            string result = size.ToString();
            // If the file size is greater than 2^30 (1073741824, greater than 1GB). 
            if (size >= 1073741824)
            {
                result = string.Format("{0} GB", size >> 30);
            }
            // If the file size is greater than 2^20 (1048576, greater than 1MB). 
            else if (size >= 1048576)
            {
                result = string.Format("{0} MB", size >> 20);
            }
            // If the file size is greater than 2^10 (1024, greater than 1KB) 
            else if (size >= 1024)
            {
                result = string.Format("{0} KB", size >> 10);
            }
            return result;

        }

        private void btnCompanyDetailsSave_Click(object sender, RoutedEventArgs e)
        {

            if (MessageBox.Show(LocalResources.MessageResources.Do_you_want_to_Save+" - "+ Vm.Company.name, LocalResources.MessageResources.Message, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                return;

            Vm.SaveCompany();

            // Hidden companies are only removed from the owner's recent list. Visible ones are
            // removed and added back, set as default when IsStartupCompany is true, and the
            // owner's title is rebuilt.
            if (Vm.Company.hide_Company == true)
            {
                // Owner is cast with as; any owner that is not a MainWindow makes mm null, and the
                // next line throws.
                MainWindow mm = this.Owner as MainWindow;
                mm.Vm.DeleteCompanyFromRecentList(DBHelper.Instance.SqliteDBPath);
            }
            else
            {
                MainWindow mm = this.Owner as MainWindow;
                mm.Vm.DeleteCompanyFromRecentList(DBHelper.Instance.SqliteDBPath);
                mm.Vm.AddCompany(DBHelper.Instance.SqliteDBPath);
                if (Vm.Company.IsStartupCompany != null)
                    if (Vm.Company.IsStartupCompany == true)
                        mm.Vm.SetDefaultCompany(DBHelper.Instance.SqliteDBPath);

                // The title is the company name followed by the start and end years, e.g. company
                // Shop with a year from April of Y to March of Y+1 gives "Shop Y-Y+1".
                mm.Vm.CompanyName = Utility.Instance.CompanySettings.name + " " + 
                        Utility.Instance.FyearStart.Year.ToString() + "-" + Utility.Instance.FyearEnd.Year.ToString();
            }


            MessageBox.Show(LocalResources.MessageResources.Updated_Sucessfully, LocalResources.MessageResources.Message, MessageBoxButton.OK, MessageBoxImage.Question);
        }

        private void btnDefaultDetailsSave_Click(object sender, RoutedEventArgs e)
        {

            if (MessageBox.Show(LocalResources.MessageResources.Do_you_want_to_Save, LocalResources.MessageResources.Message, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                return;

            Vm.SaveDefaults();
            MessageBox.Show(LocalResources.MessageResources.Updated_Sucessfully, LocalResources.MessageResources.Message, MessageBoxButton.OK, MessageBoxImage.Question);
        }

        private void btnBackupNow_Click(object sender, RoutedEventArgs e)
        {
            UiServices.SetBusyState();
            // The view model is reloaded afterwards so the dialog shows the backup details as they
            // stand after the backup.
            Utility.Instance.Backup(true);
            Vm.LoadContent();

        }

        private void btnBrowseFolder_Click(object sender, RoutedEventArgs e)
        {

            using (System.Windows.Forms.FolderBrowserDialog fbd = new System.Windows.Forms.FolderBrowserDialog())
            {
                fbd.Description = "Select folder for backup";

                // The picker opens at the saved folder when one is set, otherwise at its own
                // default.
                if (Vm.BackupDetails.backupdir != null && Vm.BackupDetails.backupdir.Length > 0)
                {
                    fbd.SelectedPath = Vm.BackupDetails.backupdir;
                }

                fbd.ShowNewFolderButton = true;

                System.Windows.Forms.DialogResult result = fbd.ShowDialog();

                if (result == System.Windows.Forms.DialogResult.OK)
                {
                    Vm.BackupDetails.backupdir = fbd.SelectedPath;
                    // Only a member of BackupDetails changed, so change is raised for the whole
                    // property to make its bindings re-read the folder. The choice is only stored
                    // in the view model here.
                    Vm.RaisePropertyChanged("BackupDetails");
                }
            }
        }

        private void btnSavebackupDetails_Click(object sender, RoutedEventArgs e)
        {
            if (System.Windows.MessageBox.Show(LocalResources.MessageResources.Do_you_want_to_Save, LocalResources.MessageResources.Message, System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question) == System.Windows.MessageBoxResult.No)
                return;

            // Day, week and two weeks map to Frequency 0, 1 and 2; if no radio button is checked,
            // the previous Frequency is kept.
            if (rbtneveryDay.IsChecked == true && rbtneveryDay.IsChecked != null)
                Vm.BackupDetails.Frequency = 0F;
            if (rbtneveryWeek.IsChecked == true && rbtneveryWeek.IsChecked != null)
                Vm.BackupDetails.Frequency = 1F;
            if (rbtneveryTwoWeek.IsChecked == true && rbtneveryTwoWeek.IsChecked != null)
                Vm.BackupDetails.Frequency = 2F;

            Vm.SaveBackupDetails();
            MessageBox.Show(LocalResources.MessageResources.Updated_Sucessfully, LocalResources.MessageResources.Message, MessageBoxButton.OK, MessageBoxImage.Question);
        }

        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged also bubbles up from selectors inside the tabs, so this runs on any
            // selection change while the second tab is showing. It reverses the mapping in
            // btnSavebackupDetails_Click, and a Frequency outside 0 to 2 leaves the radios as they
            // were.
            if (tbSettings.SelectedIndex == 1)
            {
                if (Vm.BackupDetails.Frequency == 0)
                    rbtneveryDay.IsChecked = true;
                if (Vm.BackupDetails.Frequency == 1)
                    rbtneveryWeek.IsChecked = true;
                if (Vm.BackupDetails.Frequency == 2)
                    rbtneveryTwoWeek.IsChecked = true;

            }
        }

     

        private void txtFyearFromDate_DateTimeChanged(object sender, NullablePropertyChangedEventArgs<DateTime> e)
        {
            // The control can raise this while InitializeComponent is still building the window,
            // before the other controls exist, so such calls are ignored.
            if (!this.IsInitialized) return;
            // Only January and April starts are accepted. They are snapped to the first of the
            // month, and the end is set to one year less a day: picking day 17 of April in year Y
            // gives 1 April Y to 31 March Y+1. Any other month, or a cleared date, resets the
            // picker to the current year start.
            if (e.NewValue.HasValue && (e.NewValue.Value.Month == 4 || e.NewValue.Value.Month == 1))
            {
                DateTime newdate = new DateTime(e.NewValue.Value.Year, e.NewValue.Value.Month, 1);
                Vm.Company.Period = newdate;
                txtFyearToDate.DateTime = newdate.AddYears(1).AddDays(-1).Date;
            }
            else
            {
                txtFyearFromDate.DateTime = Utility.Instance.FyearStart;
            }

        }

        private void btnSaveFinancialyearDate_Click(object sender, RoutedEventArgs e)
        {

            if (MessageBox.Show(LocalResources.MessageResources.Do_you_want_to_Save, LocalResources.MessageResources.Message, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                return;
            // After the save, the global FyearStart and FyearEnd take the view model's Period and
            // the end picker's date; Value throws if the end picker is empty.
            Vm.SaveFinancialYear();
            Utility.Instance.FyearStart = Vm.Company.Period;
            Utility.Instance.FyearEnd = txtFyearToDate.DateTime.Value;

            MainWindow mm = this.Owner as MainWindow;
            // The company is added to the owner's recent list again, and the title is rebuilt with
            // the new years.
            mm.Vm.AddCompany(DBHelper.Instance.SqliteDBPath);
            mm.Vm.CompanyName = Utility.Instance.CompanySettings.name + " " +
                        Utility.Instance.FyearStart.Year.ToString() + "-" + Utility.Instance.FyearEnd.Year.ToString();

            MessageBox.Show(LocalResources.MessageResources.Updated_Sucessfully, LocalResources.MessageResources.Message, MessageBoxButton.OK, MessageBoxImage.Question);
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            var btn = sender as Button;
            // Both branches open the same wizard modally, owned by this dialog; IsNewFinancialyear
            // chooses between starting a new year and updating the current one.
            if (btn.CommandParameter.ToString() == "CreateNewFinancialYear")
            {
                FinancialYearWizard fw = new FinancialYearWizard();
                fw.IsNewFinancialyear = true;                                   //New Financial
                fw.Owner = this;
                fw.ShowDialog();

            }

            if (btn.CommandParameter.ToString() == "UpdateFinancialYear")
            {
                FinancialYearWizard fw = new FinancialYearWizard();
                fw.IsNewFinancialyear = false;                                  //Update Financial
                fw.Owner = this;
                fw.ShowDialog();

            }
        }



 


    }




}
