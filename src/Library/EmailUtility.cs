/*
 * Sends an e-mail with attachments through an SMTP server, with the server and credentials the
 * caller gives.
 */
using System.IO;
using System.Net;
using System.Net.Mail;

namespace InventoryPlus.Library
{
    public class MailAttachment
    {
        public MailAttachment(byte[] data, string filename, string path)
        {
            Data = data;
            Filename = filename;
            Path = path;
        }

        public byte[] Data { get; set; }
        public string Filename { get; set; }
        public string Path { get; set; }
    }

    public static class EmailUtility
    {
        /// <summary>
        /// Throws when the server refuses the mail or cannot be reached.
        /// </summary>
        public static void Email(string to, string body, string subject, string from, string fromDisplayName, string host, int port, bool enableSsl, string userName, string password, MailAttachment[] attachments)
        {
            using (MailMessage message = new MailMessage(new MailAddress(from, fromDisplayName), new MailAddress(to)))
            using (SmtpClient client = new SmtpClient(host, port))
            {
                message.Subject = subject;
                message.Body = body;
                foreach (MailAttachment attachment in attachments)
                    message.Attachments.Add(new Attachment(new MemoryStream(attachment.Data), attachment.Filename));
                client.EnableSsl = enableSsl;
                client.Credentials = new NetworkCredential(userName, password);
                client.Send(message);
            }
        }
    }
}
