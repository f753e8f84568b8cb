/*
 * Covers the start-up paths of the program: the recent-companies list, the trial sale limit, the
 * UI culture and the support mail. The mail test runs ReceiveOneMail on a background task as a
 * minimal local SMTP server. It then sends one message through EmailUtility and checks the subject
 * and attachment name in what the server recorded.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Dapper;
using InventoryPlus.Library;
using InventoryPlus.ViewModel;
using Xunit;

namespace InventoryPlus.Tests
{
    public class StartTests
    {
        [Fact]
        public void OpeningACompanyAgainKeepsOneRecentEntryFirstInTheList()
        {
            string first = TestCompany.Create();
            var vm = new MainViewModel();
            vm.AddCompany(first);
            string second = TestCompany.Create();
            // The recent list is expected to show the company name and last-entry date read from
            // the file itself.
            DBHelper.Instance.DbConnection.Execute("update company set name='Second', last_date_of_entry=datetime('now')");
            vm.AddCompany(second);

            // Adding the same company again must not add a second entry, and it stays first in the
            // list.
            vm.AddCompany(second);

            Assert.Single(vm.RecentCompanniesColl, s => s.Path == second);
            Assert.Equal(second, vm.RecentCompanniesColl.First().Path);
            Assert.Equal("Second", vm.RecentCompanniesColl.First().CompanyName);
        }

        [Fact]
        public void TheTrialLimitCountsEverySale()
        {
            TestCompany.Create();
            // Dapper runs the insert once per element, giving 501 sales, one more than 500.
            DBHelper.Instance.DbConnection.Execute("insert into Sales_header(bill_no, bill_dt, type) values (@bill_no, date('now'), 'S')",
                Enumerable.Range(1, 501).Select(i => new { bill_no = i }));

            Assert.False(Utility.Instance.IsRegistered());
            Assert.True(Utility.Instance.SalesCountForTrialPeriod() > 500);
        }

        [Fact]
        public void AChosenLanguageIsApplied()
        {
            UiServices.SetCulture("en-US");
            Assert.Equal("en-US", Thread.CurrentThread.CurrentUICulture.Name);
            Assert.Equal("en-US", LocalResources.MessageResources.Culture.Name);
            // A second culture also changes the default culture for new threads.
            UiServices.SetCulture("en-IN");
            Assert.Equal("en-IN", CultureInfo.DefaultThreadCurrentCulture.Name);
        }

        [Fact]
        public void SupportMailGoesToTheServerWithItsAttachment()
        {
            // Port 0 lets the system choose a free loopback port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // The server must be listening on its own task before Email connects and blocks.
            var received = Task.Run(() => ReceiveOneMail(listener));

            EmailUtility.Email("support@mail.example", "It broke", "Issue", "shop@mail.example", "Shop", "localhost",
                ((IPEndPoint)listener.LocalEndpoint).Port, false, "user", "pw",
                new[] { new MailAttachment(Encoding.ASCII.GetBytes("log line"), "app.log", "logs") });

            // Result waits until the session has ended with QUIT.
            string mail = received.Result;
            listener.Stop();
            Assert.Contains("Subject: Issue", mail);
            Assert.Contains("app.log", mail);
        }

        /// <summary>
        /// Plays the server's side of one SMTP session and returns what the client sent.
        /// </summary>
        private static string ReceiveOneMail(TcpListener listener)
        {
            using (var client = listener.AcceptTcpClient())
            using (var stream = client.GetStream())
            {
                var reader = new StreamReader(stream, Encoding.ASCII);
                var writer = new StreamWriter(stream, Encoding.ASCII) { AutoFlush = true, NewLine = "\r\n" };
                var all = new StringBuilder();
                // SMTP starts with the server's 220 greeting, before the client says anything.
                writer.WriteLine("220 localhost");
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    all.AppendLine(line);
                    if (line.StartsWith("EHLO") || line.StartsWith("HELO"))
                        writer.WriteLine("250 localhost");
                    else if (line == "DATA")
                    {
                        writer.WriteLine("354 go on");
                        // Message lines are recorded until the lone "." that ends DATA.
                        while ((line = reader.ReadLine()) != ".")
                            all.AppendLine(line);
                        writer.WriteLine("250 queued");
                    }
                    else if (line == "QUIT")
                    {
                        writer.WriteLine("221 bye");
                        break;
                    }
                    else
                        writer.WriteLine("250 ok");
                }
                return all.ToString();
            }
        }
    }
}
