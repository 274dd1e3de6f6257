using System.Drawing;
using System.Windows.Forms;

namespace WCClient
{
    /// <summary>
    /// 托盘提示
    /// </summary>
    public static class WinFormUIHelper
    {
        public static void ShowNotifyIcon(string text, int timeout, Keys keys, object tag)
        {
            NotifyIcon icon = new NotifyIcon();
            icon.Icon = SystemIcons.Information;
            icon.Visible = true;
            icon.BalloonTipClosed += (s, e) => icon.Dispose();
            icon.ShowBalloonTip(timeout, string.Empty, text, ToolTipIcon.Info);
        }
    }
}
