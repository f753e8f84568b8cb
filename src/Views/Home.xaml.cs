/*
 * Start page that shows the company, a login-date picker limited to the financial year, the
 * current user and the app version. It reads the MainViewModel from its host window's DataContext
 * and shows the login group only when a company name is present. Picked dates outside FyearStart
 * to FyearEnd are reverted to the previous selection or to the nearest year boundary. Valid dates
 * are written to Utility.Instance.LoginDate, which App.OnExit later stores.
 */
using System;
using InventoryPlus.ViewModel;
using System.Windows;
using System.Windows.Controls;
using InventoryPlus.Library;
using ModelBase.Bases;
using Business.Entities;
using System.Security.Principal;
using System.Threading;

namespace InventoryPlus.Views
{
    public partial class Home : Page
    {
        public Home()
        {
            InitializeComponent();

            this.Loaded += new RoutedEventHandler(Home_Loaded);
        }

        /// <summary>
        /// Window.GetWindow works only once the page is inside a window, so this can be used from
        /// Loaded onward but not in the constructor.
        /// </summary>
        public MainViewModel Vm
        {
            get
            {
                return (MainViewModel)Window.GetWindow(this).DataContext;
            }
        }

        void Home_Loaded(object sender, RoutedEventArgs e)
        {
            this.Language = System.Windows.Markup.XmlLanguage.GetLanguage(System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag);

            if (Vm.CompanyName.Length > 0)
            {
                grpLogin.Visibility = Visibility.Visible;

                txtLoginDate.DisplayDateStart = Utility.Instance.FyearStart;
                txtLoginDate.DisplayDateEnd = Utility.Instance.FyearEnd;

                // If today is past the year end, the year end is preselected; otherwise the stored
                // login date is used. Setting SelectedDate raises SelectedDateChanged, which
                // checks the date and stores it.
                if(DateTime.Now.CompareTo(Utility.Instance.FyearEnd)>0)
                {
                    txtLoginDate.DisplayDate = Utility.Instance.FyearEnd;
                    txtLoginDate.SelectedDate = Utility.Instance.FyearEnd;
                }
                else
                {
                    txtLoginDate.DisplayDate = Utility.Instance.LoginDate;
                    txtLoginDate.SelectedDate = Utility.Instance.LoginDate;
                }

                
                lblLoginUser.Text = Thread.CurrentPrincipal.Identity.Name;
                lblStatusBarDate.Text = "Login Date : " + DateTime.Now.ToString("D", System.Threading.Thread.CurrentThread.CurrentCulture) + " " + DateTime.Now.ToString("hh:mm:ss tt");
                // When the login date equals the year end exactly, the status bar suggests
                // starting a new financial year.
                if (Utility.Instance.LoginDate.CompareTo(Utility.Instance.FyearEnd) == 0)
                {
                    lblStatusDescription.Text = LocalResources.LabelResources.StatusBarDescriptionStartNewFinancialYear;
                }


                var version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
                lblCompanyName.Content = Vm.CompanyName;
                AppVersion.Content = string.Format("Ver {0}.{1}", version.Build, version.Revision);
            }
            else
            {
                grpLogin.Visibility = Visibility.Hidden;
            }
        }

        private void txtLoginDate_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            // A date after the year end is replaced by the previously selected date, or by
            // FyearEnd when none was selected. Setting SelectedDate runs this handler again with a
            // valid date, and that call stores it.
            if (txtLoginDate.SelectedDate != null && txtLoginDate.SelectedDate.Value.CompareTo(Utility.Instance.FyearEnd)>0)
            {
                if (e.RemovedItems.Count > 0)
                {
                    txtLoginDate.SelectedDate = Convert.ToDateTime(e.RemovedItems[0]);
                }
                else
                {
                    txtLoginDate.SelectedDate = Utility.Instance.FyearEnd;
                }
                e.Handled = true;
                return;

            }
            // A cleared picker (null) is handled like a date before the year start, so LoginDate
            // is never set to null; the fallback with no previous date is FyearStart.
            if ((txtLoginDate.SelectedDate == null) || (txtLoginDate.SelectedDate != null && txtLoginDate.SelectedDate.Value.CompareTo(Utility.Instance.FyearStart) < 0))
            {
                if (e.RemovedItems.Count > 0)
                {
                    txtLoginDate.SelectedDate = Convert.ToDateTime(e.RemovedItems[0]);
                }
                else
                {
                    txtLoginDate.SelectedDate = Utility.Instance.FyearStart;
                }
                e.Handled = true;
                return;
            }
            Utility.Instance.LoginDate = txtLoginDate.SelectedDate.Value;
        }

    }

}
