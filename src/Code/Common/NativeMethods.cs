using System.Windows.Forms;

namespace WCClient.Code.Common
{
    /// <summary>
    /// 窗体消息与开发者工具入口(系统菜单项、F12热键)
    /// </summary>
    public static class NativeMethods
    {
        public const int WM_SYSCOMMAND = SystemMenuHelper.WM_SYSCOMMAND;
        public const int IDM_DEVTOOLS = SystemMenuHelper.IDM_DEVTOOLS;
        public const int WM_KEYDOWN = 0x0100;
        public const int VK_F12 = (int)Keys.F12;
        public const int WM_LBUTTONDBLCLK = 0x0203;
        public const int HTCAPTION = 2;

        public static void AddDevToolsMenu(Form form)
        {
            SystemMenuHelper.AddDevToolsMenu(form);
        }

        public static void EnableDevTools(Form form)
        {
            SystemMenuHelper.AddDevToolsMenu(form);
        }
    }
}
