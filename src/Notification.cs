/*
 * Shows a one-off Windows tray balloon with a title, text and one of three system icons, creating
 * a new tray icon on each call.
 */
using System.Windows.Forms;
using System.Drawing;

namespace alnoNia.SBR2Client
{
    internal class Notification
    {
        public enum DisplayIcon { Info, Warning, Error };
        public static void Display(string Title, string Text, DisplayIcon IconType)
        {
            NotifyIcon notifier = new NotifyIcon();

            notifier.BalloonTipTitle = Title;
            notifier.BalloonTipText = Text;
            switch (IconType)
            {
                case DisplayIcon.Info:
                    notifier.Icon = SystemIcons.Information;
                    break;
                case DisplayIcon.Warning:
                    notifier.Icon = SystemIcons.Warning;
                    break;
                case DisplayIcon.Error:
                    notifier.Icon = SystemIcons.Error;
                    break;
            }
            // Each call adds its own handler, so every icon shown stays in the tray until the
            // application exits and is hidden then; nothing here hides or disposes it sooner.
            Application.ApplicationExit += (sender, e) => notifier.Visible = false;
            notifier.Visible = true;
            notifier.ShowBalloonTip(3000);
        }
    }
}
