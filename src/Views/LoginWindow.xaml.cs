/*
 * Signs users in and out by replacing the Identity on the thread's CustomPrincipal, which other
 * code reads through Thread.CurrentPrincipal. Login authenticates the typed credentials, installs
 * a CustomIdentity, clears the view model locator and applies the user's culture. For unregistered
 * copies it ends the process once the trial sales count passes 500; on success it sets LoggedIn
 * and closes the window. Failures keep the window open and show a message in a row that otherwise
 * has zero height. Logout installs an AnonymousIdentity and asks the owning MainWindow to update
 * its menu, so startup must set a CustomPrincipal and the window must have a MainWindow owner.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using ModelBase.Bases;
using InventoryPlus.Library;
using InventoryPlus.ViewModel;
using LocalResources;

namespace InventoryPlus.Views
{
    /// <summary>
    /// Interaction logic for LoginWindow.xaml
    /// </summary>
    public partial class LoginWindow : Window
    {
        #region Private Variable(s)

        readonly IAuthenticationService _authenticationService;

        #endregion

        #region Constructor

        public LoginWindow()
        {
            InitializeComponent();
            // The message and header rows start hidden at zero height and open to 30 units only
            // when there is a status or a signed-in user to show.
            rowMessage.Height = new GridLength(0);
            rowHeader.Height = new GridLength(0);



            _authenticationService = new AuthenticationService();
            Loaded += LoginWindow_Loaded;
            txtUserName.Focus();
        }
        #endregion

        #region Properties

        public bool LoggedIn { get; set; }

        #endregion

        #region Event Handler(s)

        void LoginWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The window can be opened while a user is still signed in; in that case it shows that
            // user's name in upper case and offers Logout.
            if (IsAuthenticated)
            {
                txtAuthenticatedUser.Text = string.Format("Signed in as - {0}", Thread.CurrentPrincipal.Identity.Name.ToUpper());
                btnLogout.Visibility = Visibility.Visible;
                rowHeader.Height = new GridLength(30);

            }
            else
            {
                btnLogout.Visibility = Visibility.Collapsed;
            }
            txtUserName.Focus();

        }

        #endregion

        #region Method(s)

        public bool IsAuthenticated
        {
            get { return Thread.CurrentPrincipal.Identity.IsAuthenticated; }
        }

        private void btnLogin_Click(object sender, RoutedEventArgs e)
        {
            Login();
        }

        private void btnLogout_Click(object sender, RoutedEventArgs e)
        {
            // If the thread principal is not a CustomPrincipal, the click does nothing.
            CustomPrincipal customPrincipal = Thread.CurrentPrincipal as CustomPrincipal;
            if (customPrincipal != null)
            {
                customPrincipal.Identity = new AnonymousIdentity();
                txtStatus.Text = string.Empty;
                this.txtUserName.Focus();
                btnLogout.Visibility = Visibility.Collapsed;
                txtAuthenticatedUser.Text = "";
                rowMessage.Height = new GridLength(0);
                rowHeader.Height = new GridLength(0);
                ((MainWindow)Owner).ValidateMenu();


            }
        }

        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            // if not login exit the application but when logingout the authetication can be empty so use the  !customPrincipal.Identity.IsAuthenticated to exit
            CustomPrincipal customPrincipal = Thread.CurrentPrincipal as CustomPrincipal;

            // Closes the whole process only when nobody is signed in; for a signed-in user this
            // handler does nothing.
            if (!customPrincipal.Identity.IsAuthenticated)
            {
                Environment.Exit(0);

            }
        }


        private void Login()
        {
            try
            {
                // Bad credentials are expected as UnauthorizedAccessException and get a fixed
                // message below; any other exception shows its own message.
                User userAccount = _authenticationService.AuthenticateUser(txtUserName.Text, txtPassword.Password);

                CustomPrincipal customPrincipal = Thread.CurrentPrincipal as CustomPrincipal;

                // This throw is caught by the general catch below, so it appears as an ERROR
                // status and does not crash the window.
                if (customPrincipal == null)
                    throw new ArgumentException("The application's default thread principal must be set to a CustomPrincipal object on startup.");

                //Authenticated the custom principal                
                customPrincipal.Identity = new CustomIdentity(userAccount.Id, userAccount.Username, userAccount.Email, DateTime.Now, userAccount.Roles);

                // Reset the view model to nulll for tiel/caption

                ViewModelLocator.Cleanup();//for updating a caption when it is lunch first time

                //
                // Setting Culture for Language Resource
                //
                UiServices.SetCulture(userAccount.LocalCulture);



                // The trial check runs after the identity and culture are set, so the expiry
                // message appears in the user's language.
                if (!Utility.Instance.IsRegistered())
                {
                    TrialRun();// checks the sales count of the trial period
                }

                // LoggedIn is set only on this success path, so the caller can check it after the
                // window closes.
                LoggedIn = true;
                Close();

            }
            catch (UnauthorizedAccessException)
            {
                txtStatus.Text = "Login failed! Please provide valid credentials.";
                rowMessage.Height = new GridLength(30);
            }
            catch (Exception ex)
            {
                txtStatus.Text = String.Format("ERROR: {0}", ex.Message);
                rowMessage.Height = new GridLength(30);
            }
            txtUserName.SelectAll();
            txtPassword.SelectAll();
            txtUserName.Focus();
        }

        public void TrialRun()
        {

            // A count of 500 still passes, and 501 or more ends the process after the about dialog
            // closes.
            if (Utility.Instance.SalesCountForTrialPeriod() > 500)
            {


                MessageBox.Show(MessageResources.TrialPeriodExpired, MessageResources.Message);
                AboutUSDlg dlg = new AboutUSDlg();
                dlg.Owner = (Window)this;
                dlg.ShowDialog();
                Environment.Exit(0);

            }
        }
        #endregion

        #region Event for PasswordBox

        private void txtPassword_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Return with both fields filled logs in. When a field is empty, focus goes to it
                // instead, and the user name is checked last, so it gets focus when both are
                // empty.
                if (txtPassword.Password.Length > 0 && txtUserName.Text.Length > 0)
                {
                    e.Handled = true;
                    Login();
                    txtUserName.Focus();
                }

                if (txtPassword.Password.Length == 0)
                {
                    e.Handled = true;
                    txtPassword.Focus();

                }
                if (txtUserName.Text.Length == 0)
                {
                    e.Handled = true;
                    txtUserName.Focus();

                }
            }
        }
        #endregion

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            this.Activate();
            txtUserName.Focus();

        }




    }
}
