/*
 * Lets the user email support with the application's log files attached. When the window loads,
 * each .log file in the logs folder beside the executing assembly is read into a MailAttachment in
 * the shared AttachmentColl list, which backs lstAttachment. The message body and From field are
 * prefilled from the company settings. One click handler dispatches on the button's
 * CommandParameter to send, close or add a picked file. A separate handler removes an entry unless
 * the button's Tag is empty, which it treats as a log.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using InventoryPlus.Library;
using AutoComplete;
using System.Reflection;

namespace InventoryPlus.View
{
    /// <summary>
    /// Interaction logic for SendEmailDlg.xaml
    /// </summary>
    public partial class SendEmailDlg : Window
    {
        /// <summary>
        /// Created in the Loaded handler, so it is null until the window has loaded; every handler
        /// below reads it.
        /// </summary>
        public List<MailAttachment> AttachmentColl;
        public SendEmailDlg()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(SendEmailDlg_Loaded);
        }



        private void SendEmailDlg_Loaded(object sender, RoutedEventArgs e)
        {
            
            AttachmentColl = new List<MailAttachment>();
            loadAttachments();
            // A plain List does not tell the ListBox about changes, so later edits to it are
            // followed by Items.Refresh.
            lstAttachment.ItemsSource = AttachmentColl;
            this.UpdateLayout();

            if (Utility.Instance.CompanySettings != null)
            {
                // Prefilled only when company settings exist: a greeting, blank lines for the
                // user's text, then a sign-off with the company name and phone.
                txtMessage.Text = "InventoryPlus Support team," + Environment.NewLine + Environment.NewLine + Environment.NewLine + "Regards" + Environment.NewLine + Utility.Instance.CompanySettings.name + Environment.NewLine + "Phone:" + Utility.Instance.CompanySettings.phone;
                txtFromEmail.Text = Utility.Instance.CompanySettings.email;
            }
        }

        public void loadAttachments()
        {
            try
            {
                // The logs folder sits beside the running assembly, e.g. C:\App\bin\App.exe gives
                // C:\App\bin\logs; if it is missing, GetFiles throws and the list keeps whatever
                // was added before.
                string logspath = Directory.GetParent(Assembly.GetExecutingAssembly().Location).FullName + @"\logs";
                string[] files = Directory.GetFiles(logspath, "*.log");
                byte[] data;
                foreach (string path in files)
                {
                    // The logger keeps the current log open for writing, so it is read with that share.
                    using (var log = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    using (var copy = new MemoryStream()) { log.CopyTo(copy); data = copy.ToArray(); }
                    // Log entries store the folder as Path, which the delete step after sending
                    // joins with Filename to rebuild each file's full path.
                    AttachmentColl.Add(new MailAttachment(data, Path.GetFileName(path), logspath));
                }
            }
            catch (Exception ex)
            {

            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            UiServices.SetBusyState();
            var btn = sender as Button;
            // The checks run in turn; after a failed send, control falls through to the Exit and
            // AttachFile checks, which do not match, so the dialog stays open.
            if (btn.CommandParameter.ToString() == "Send")
            {
                string HOST = "smtp.live.com";
                int PORT = 587;
                bool IsSSL = true;
                string UserName = "sraXk1h0siZGLs5QdsO3IebwT9KIvx7DGVPYTi3QJ2SsX4qIlv7H20ek2P8BQzNf";
                string Pw = "oBEiE/6uFivBQKjWUsVO0N05jxbWrkw23Vd9+0KStRA=";

                // Only From and Subject are required; the message body may be empty.
                if (txtFromEmail.Text.Length == 0)
                {
                    MessageBox.Show("From Email is required", LocalResources.MessageResources.Message, MessageBoxButton.OK);
                    return;
                }

                if (txtSubject.Text.Length == 0)
                {
                    MessageBox.Show("Subject is required", LocalResources.MessageResources.Message);
                    return;
                }
                try
                {
                    EmailUtility.Email("support@mail.example", txtMessage.Text, txtSubject.Text, txtFromEmail.Text, Environment.UserName, HOST, PORT, IsSSL, UserName, Pw, AttachmentColl.ToArray());
                    MessageBox.Show("Email sent successfully!!", LocalResources.MessageResources.Message);
                    try
                    {
                        // After a successful send, each attachment's Path and Filename are joined
                        // and that file is deleted; for log entries this removes the sent logs. A
                        // failure stops the loop and the dialog still closes.
                        foreach (var attachment in AttachmentColl)
                        {
                            File.Delete(attachment.Path+@"\"+attachment.Filename);
                        }
                    }
                    catch (Exception ex){}
                    this.Close();
                }
                catch (Exception ex)
                {
                    MessageBox.Show("There was some issue while sending email " + Environment.NewLine + LocalResources.MessageResources.Message+ " - "+ex.Message, "Sending Email failed");
                }
            }

            if (btn.CommandParameter.ToString() == "Exit")
                this.Close();

            if (btn.CommandParameter.ToString() == "AttachFile")
            {
                System.Windows.Forms.OpenFileDialog ofd = new System.Windows.Forms.OpenFileDialog();
                ofd.Title = "Select A File";
                ofd.InitialDirectory = "";
                // The single filter entry lists image, text and Office extensions, so only those
                // types can be picked.
                ofd.Filter = "All Files |*.bmp;*.jpg;*.jpeg;*.png;*.tif;*.tiff;*.txt;*.doc;*.docx;*.xls;*.xlsx;*.ppt;*.pptx";

                if (ofd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    byte[] data = File.ReadAllBytes(ofd.FileName);
                    // User-picked files store the full file path as Path, unlike log entries,
                    // which store the folder.
                    AttachmentColl.Add(new MailAttachment(data, Path.GetFileName(ofd.FileName),ofd.FileName));
                    
                    lstAttachment.ItemsSource = AttachmentColl;
                    lstAttachment.Items.Refresh();
                    this.UpdateLayout();
                }

            }
        }

        private void Button_Click_Attachment_Delete(object sender, RoutedEventArgs e)
        {
            var btn = sender as Button;
            string path = btn.Tag.ToString();
            if (path == "")
            {
                MessageBox.Show("Logs can not be deleted..", "Message");
                return;
            }
            if (MessageBox.Show("Do you want to delete the Attachment?  : " + btn.CommandParameter.ToString(), "Warning", MessageBoxButton.YesNo, MessageBoxImage.Hand, MessageBoxResult.No) == MessageBoxResult.No)
                return;


            // An entry is matched on both Path (from Tag) and Filename (from CommandParameter); if
            // none matches, Remove receives null and the list is left unchanged.
            MailAttachment ma = AttachmentColl.FirstOrDefault(s => s.Path == path && s.Filename == btn.CommandParameter.ToString());
            AttachmentColl.Remove(ma);
            lstAttachment.ItemsSource = AttachmentColl;
            lstAttachment.Items.Refresh();
            this.UpdateLayout();
        }


    }
}
