using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace WCClient.Code.Common
{
    /// <summary>
    /// 窗体系统菜单：添加“开发者工具”菜单项，选中时窗体收到 WM_SYSCOMMAND(IDM_DEVTOOLS)。非Windows系统上不做处理
    /// </summary>
    public static class SystemMenuHelper
    {
        public const int WM_SYSCOMMAND = 0x0112;
        public const int IDM_DEVTOOLS = 0x1000;

        private const int MF_STRING = 0x0000;
        private const int MF_SEPARATOR = 0x0800;

        private static readonly bool native = Environment.OSVersion.Platform == PlatformID.Win32NT;

        [DllImport("user32.dll")]
        private static extern IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert);
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern bool AppendMenu(IntPtr hMenu, int uFlags, int uIDNewItem, string lpNewItem);

        /// <summary>
        /// 在窗体系统菜单末尾添加“开发者工具”菜单项
        /// </summary>
        public static void AddDevToolsMenu(Form form)
        {
            if (!native || form == null)
            {
                return;
            }
            IntPtr menu = GetSystemMenu(form.Handle, false);
            AppendMenu(menu, MF_SEPARATOR, 0, string.Empty);
            AppendMenu(menu, MF_STRING, IDM_DEVTOOLS, "DevTools");
        }
    }
}
