/*
 * Dialog showing registration state. The registration controls appear only when company settings
 * are loaded, and the text depends on Utility.IsRegistered. Apply either saves an entered code
 * through the MainViewModel in DataContext and checks again, or, once registered, starts
 * AutoUpdater with the UpgradeURL app setting.
 */
using System;
using System.Windows;
using InventoryPlus.Library;
using Dapper;
using System.Windows.Controls;
using LocalResources;
using InventoryPlus.ViewModel;
using System.Reflection;
using System.Configuration;
using AutoUpdaterDotNET;

namespace InventoryPlus.Views
{
    public partial class AboutUSDlg : Window
    {
        public AboutUSDlg()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(AboutUSDlg_Loaded);
        }

        /// <summary>
        /// Visibility is set before the registration branch, which may hide the code box again.
        /// </summary>
        private void AboutUSDlg_Loaded(object sender, RoutedEventArgs e)
        {
            if (Utility.Instance.CompanySettings == null)
            {
                lblCodeRegister.Visibility = Visibility.Hidden;
                txtCode.Visibility = Visibility.Hidden;
                btnApply.Visibility = Visibility.Hidden;
            }
            else
            {
                lblCodeRegister.Visibility = Visibility.Visible;
                txtCode.Visibility = Visibility.Visible;
                btnApply.Visibility = Visibility.Visible;
            }

            if (Utility.Instance.IsRegistered())
            {
                Assembly assembly = Assembly.GetEntryAssembly();
                // Shows the entry assembly's version in place of the code prompt.
                Version ver = assembly.GetName().Version;
                btnApply.Content = "Upgrade";
                lblCodeRegister.Content = "Ver " + ver.ToString();
                txtCode.Visibility = Visibility.Hidden;
                lblRegisteredName.Text = Utility.Instance.CompanySettings.name;
            }
            else
            {
                lblRegisterType.Content = "Trial Software";
                lblRegisteredName.Text = "Contact registration@software-vendor.example for register code";
            }
        }

        /// <summary>
        /// DataContext must be a MainViewModel, otherwise the cast throws.
        /// </summary>
        public MainViewModel Vm
        {
            get
            {
                return (MainViewModel)DataContext;
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void btnApply_Click(object sender, RoutedEventArgs e)
        {
            if (!Utility.Instance.IsRegistered())
            {
                // A blank code returns without any message.
                if (txtCode.Text.Trim().Length == 0)
                    return;
                Vm.RegisterApp(txtCode.Text.Trim());
                // Success is judged by checking again after the write, because RegisterApp returns
                // nothing.
                if (Utility.Instance.IsRegistered())
                {
                    MessageBox.Show(MessageResources.Registered_successfully, MessageResources.Message, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    this.Close();
                }
                else
                {
                    MessageBox.Show(MessageResources.InvalidRegistrationCode, MessageResources.Message, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    txtCode.Focus();
                }
            }
            else
            {
                UiServices.SetBusyState();
                // If the UpgradeURL key is missing, the indexer returns null and ToString throws.
                var UpgradeURL = ConfigurationManager.AppSettings["UpgradeURL"].ToString();
                AutoUpdater.Start(UpgradeURL, "InventoryPlus");
            }
        }
    }
}
