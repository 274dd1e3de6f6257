using System.Windows.Forms;

namespace WCClient.Code.Common
{
    /// <summary>
    /// 窗体消息与开发者工具入口(系统菜单项、F12热键)
    /// </summary>
    public static class NativeMethods
    {
        public const int WM_LBUTTONDBLCLK = 0x0203;
        public const int HTCAPTION = 2;

        public static void EnableDevTools(Form form)
        {
            SystemMenuHelper.AddDevToolsMenu(form);
        }
    }
}
