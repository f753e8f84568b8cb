/*
 * Stand-in for AutoUpdater.NET (namespace AutoUpdaterDotNET), written from the program's callers in
 * src/ (no published build or source used). AutoUpdater.Start(url, appName) reads, without blocking
 * the caller, an update description at the URL (http(s) or a file path) in this plain form:
 *
 *     <item>
 *       <version>1.2.3.4</version>
 *       <url>https://example.org/InventoryPlus-1.2.3.4.zip</url>
 *     </item>
 *
 * compares <version> with the running program's (entry assembly's) version and tells the user in a
 * message box: an update is there (offering to open <url>), or the program is up to date, or why
 * the check failed. It downloads and installs nothing itself.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Reflection;
using System.Windows;
using System.Xml.Linq;

namespace AutoUpdaterDotNET
{
    public static class AutoUpdater
    {
        public static async void Start(string appCastUrl, string appName)
        {
            try
            {
                var uri = Uri.TryCreate(appCastUrl, UriKind.Absolute, out var u) ? u : new Uri(System.IO.Path.GetFullPath(appCastUrl));
                string xml;
                using (var client = new WebClient())
                    xml = await client.DownloadStringTaskAsync(uri);
                var item = XDocument.Parse(xml).Root;
                var version = (string)item.Element("version") ?? throw new FormatException("The update description has no <version>.");
                var latest = new Version(version.Trim());
                var downloadUrl = ((string)item.Element("url") ?? "").Trim();
                var current = (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).GetName().Version;
                if (latest > current)
                {
                    var answer = MessageBox.Show(appName + " " + latest + " is available; you have version " + current + "."
                        + (downloadUrl.Length > 0 ? "\n\nOpen the download page?\n" + downloadUrl : ""),
                        "Update available", downloadUrl.Length > 0 ? MessageBoxButton.YesNo : MessageBoxButton.OK, MessageBoxImage.Information);
                    if (answer == MessageBoxResult.Yes)
                        Process.Start(downloadUrl);
                }
                else
                    MessageBox.Show(appName + " " + current + " is up to date.", "No update", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Could not check for updates at " + appCastUrl + ":\n" + ex.Message, "Update check failed", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }
    }
}
