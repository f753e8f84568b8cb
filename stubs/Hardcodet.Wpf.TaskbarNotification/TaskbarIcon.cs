/*
 * Stand-in for Hardcodet.Wpf.TaskbarNotification, written from the program's callers in src/
 * (no published build or source used). TaskbarIcon puts an icon with a tooltip in the notification
 * area and shows a balloon on it, handing both on to Windows Forms' NotifyIcon; a click on the
 * balloon raises TrayBalloonTipClicked.
 */
using System.Drawing;
using System.Windows;
using System.Windows.Forms;

namespace Hardcodet.Wpf.TaskbarNotification
{
    public enum BalloonIcon
    {
        None,
        Info,
        Warning,
        Error
    }

    public class TaskbarIcon
    {
        private readonly NotifyIcon notifyIcon = new NotifyIcon();

        public TaskbarIcon()
        {
            notifyIcon.BalloonTipClicked += (s, e) => TrayBalloonTipClicked?.Invoke(this, new RoutedEventArgs());
        }

        public event RoutedEventHandler TrayBalloonTipClicked;

        public Icon Icon
        {
            get { return notifyIcon.Icon; }
            set { notifyIcon.Icon = value; }
        }

        public string ToolTipText { get; set; }

        /// <summary>Shows the icon (with ToolTipText, cut to the 63 characters NotifyIcon takes) and a balloon on it.</summary>
        public void ShowBalloonTip(string title, string message, BalloonIcon symbol)
        {
            var tip = ToolTipText ?? "";
            notifyIcon.Text = tip.Length > 63 ? tip.Substring(0, 63) : tip;
            notifyIcon.Visible = true;
            notifyIcon.ShowBalloonTip(10000, title, message, (ToolTipIcon)symbol);
        }
    }
}
