/*
 * A WPF window for maintaining sales quick links. On load it asks the view model, taken from the
 * DataContext, to load its content, then starts a blank quick link with a placeholder image. Save
 * and delete both check the MasterEntryContributor right and ask for confirmation before calling
 * Vm.Save, and each then resets the form to a fresh blank link. An image picker writes the chosen
 * file path into the selected link and previews it, while a text box copies its text onto an
 * overlay.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Business.Entities.Entities;
using InventoryPlus.Library;
using InventoryPlus.ViewModel;

namespace InventoryPlus.Views
{
    /// <summary>
    /// Interaction logic for SalesQuickLink.xaml
    /// </summary>
    public partial class SalesQuickLink : Window
    {
        #region Constructor

        public SalesQuickLink()
        {
            this.InitializeComponent();
            this.Loaded += new RoutedEventHandler(SalesQuickLink_Loaded);
        }

        #endregion                     

        #region Events

        void SalesQuickLink_Loaded(object sender, RoutedEventArgs e)
        {
            // Content is loaded first, so the blank selection made next is set after loading and
            // is not replaced by it.
            Vm.LoadContent();
            CreateNewQuickLink();            
        }

        #endregion

        #region Context

        public SalesQuickLinkModel Vm
        {
            // A direct cast, so a DataContext of another type throws InvalidCastException, and a
            // null DataContext makes Vm null.
            get { return (SalesQuickLinkModel)this.DataContext; }
        }

        #endregion

        #region ControlBasedEvent

        /// <summary>
        /// New Btn Handling
        /// </summary>
        private void btnNew_Click(object sender, RoutedEventArgs e)
        {
            CreateNewQuickLink();
        }

        private void CreateNewQuickLink()
        {
            // Replacing the selection with a new object clears the form; its src is a pack URI to
            // an image bundled in the assembly.
            Vm.SelectedSalesQuicklink = new sales_quicklink()
            {
                src = "/InventoryPlus;component/Images/NoImageQuicklink.png"
            };
            cmbName.Focus();
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            // With no selection there is nothing to delete, so no prompt is shown.
            if (Vm.SelectedSalesQuicklink == null) { return; }
            if (Utility.Instance.GrantAccess(Utility.AccessRights.MasterEntryContributor) == false)
            {
                MessageBox.Show(LocalResources.MessageResources.User_access_Denied, LocalResources.MessageResources.Access_denied, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            // MessageBoxResult.No is the default button, so pressing Enter without choosing
            // cancels the delete.
            if (MessageBox.Show(LocalResources.MessageResources.Do_you_want_to_delete_Quicklink + " " + cmbName.Text, LocalResources.MessageResources.Warning, MessageBoxButton.YesNo, MessageBoxImage.Stop, MessageBoxResult.No) == MessageBoxResult.No)
            {
                return;
            }

            // Save takes an int: this handler passes 2 and the save handler passes 1.
            Vm.Save(2);
            MessageBox.Show(LocalResources.MessageResources.Deleted_Sucessfully, LocalResources.MessageResources.Saved);
            CreateNewQuickLink();
        }

        /// <summary>
        /// Save / update btn handling
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            if (Vm.SelectedSalesQuicklink == null) { return; }
            if (Utility.Instance.GrantAccess(Utility.AccessRights.MasterEntryContributor) == false)
            {
                MessageBox.Show(LocalResources.MessageResources.User_access_Denied, LocalResources.MessageResources.Access_denied, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            // Unlike the delete prompt, this one sets no default button.
            if (MessageBox.Show(LocalResources.MessageResources.Do_you_want_to_save_Quicklink + " " + cmbName.Text, LocalResources.MessageResources.Message, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
            {
                return;
            }

            Vm.Save(1);
            CreateNewQuickLink();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        #endregion

        #region ImageSelection

        private void btnSelectImage_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog dialog = new System.Windows.Forms.OpenFileDialog();
            dialog.DefaultExt = ".png";
            // The JPEG entry is listed first, so the dialog opens on that filter even though
            // DefaultExt is .png.
            dialog.Filter = "JPEG Files (*.jpeg)|*.jpeg|PNG Files (*.png)|*.png|JPG Files (*.jpg)|*.jpg";
            var result = dialog.ShowDialog();
            switch (result)
            {
                case System.Windows.Forms.DialogResult.OK:
                    string selectedFile = dialog.FileName;
                    // The link stores an absolute file path, unlike the pack URI of the
                    // placeholder.
                    Vm.SelectedSalesQuicklink.src = selectedFile;
                    imgItem.Source = new BitmapImage(new Uri(selectedFile, UriKind.Absolute));                    
                    break;
                case System.Windows.Forms.DialogResult.Cancel:
                // Cancel or any other result clears src, dropping any earlier choice, but leaves
                // the preview image as it was.
                default :                    
                    Vm.SelectedSalesQuicklink.src = "";                    
                    break;
            }
        }

        private void txtText_TextChanged(object sender, TextChangedEventArgs e)
        {
            // TextChanged can fire while the XAML is still loading, before the imageText field has
            // been assigned.
            if (imageText == null) {return;}
            imageText.Text = txtText.Text;
        }

        #endregion
    }
}
