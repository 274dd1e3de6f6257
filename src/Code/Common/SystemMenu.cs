using System.Windows.Forms;

namespace WCClient.Code.Common
{
    /// <summary>
    /// 窗体系统菜单的“开发者工具”菜单项(同 SystemMenuHelper)
    /// </summary>
    public static class SystemMenu
    {
        public const int WM_SYSCOMMAND = SystemMenuHelper.WM_SYSCOMMAND;
        public const int WindowMessage = SystemMenuHelper.WM_SYSCOMMAND;
        public const int IDM_DEVTOOLS = SystemMenuHelper.IDM_DEVTOOLS;
        public const int DevToolsCommand = SystemMenuHelper.IDM_DEVTOOLS;

        public static void AddDevToolsItem(Form form)
        {
            SystemMenuHelper.AddDevToolsMenu(form);
        }

        public static void AppendDevToolsItem(Form form)
        {
            SystemMenuHelper.AddDevToolsMenu(form);
        }
    }
}
