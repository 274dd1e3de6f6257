using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace WCClient.Code.Common
{
    /// <summary>
    /// Windows API。非Windows系统(无user32)上改用本程序窗口实现：查找/激活本程序的窗体，闪烁、热键与限制光标不做处理
    /// </summary>
    public static class WinAPI
    {
        /// <summary>
        /// 开发者工具热键(F12)的消息与编号
        /// </summary>
        public const int DevToolsMessage = 0x0312;
        public const int DevToolsKey = 0x7A;

        private static readonly bool native = Environment.OSVersion.Platform == PlatformID.Win32NT;

        [DllImport("user32.dll", EntryPoint = "FindWindow", CharSet = CharSet.Unicode)]
        private static extern int NativeFindWindow(string lpClassName, string lpWindowName);
        [DllImport("user32.dll", EntryPoint = "RegisterHotKey")]
        private static extern bool NativeRegisterHotKey(IntPtr hWnd, int id, uint fsModifiers, uint vk);
        [DllImport("user32.dll", EntryPoint = "UnregisterHotKey")]
        private static extern bool NativeUnregisterHotKey(IntPtr hWnd, int id);
        [DllImport("user32.dll", EntryPoint = "ClipCursor")]
        private static extern bool NativeClipCursor(ref RECT rect);

        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;

            public RECT(System.Drawing.Rectangle rect)
            {
                this.Left = rect.Left;
                this.Top = rect.Top;
                this.Right = rect.Right;
                this.Bottom = rect.Bottom;
            }
        }

        /// <summary>
        /// 把光标限制在矩形内(截图时)
        /// </summary>
        public static void ClipCursor(ref RECT rect)
        {
            if (native)
            {
                NativeClipCursor(ref rect);
            }
        }

        /// <summary>
        /// 按窗口标题查找窗口，返回窗口句柄，找不到返回0
        /// </summary>
        public static int FindWindow(string className, string windowName)
        {
            if (native)
            {
                return NativeFindWindow(className, windowName);
            }
            foreach (Form form in Application.OpenForms)
            {
                if (string.Compare(form.Text, windowName) == 0)
                {
                    return form.Handle.ToInt32();
                }
            }
            return 0;
        }

        /// <summary>
        /// 注册热键，按下时窗体收到 DevToolsMessage(WM_HOTKEY) 消息，WParam 为 id
        /// </summary>
        public static void RegisterHotKey(Form form, int id, uint modifiers, uint key)
        {
            if (native)
            {
                NativeRegisterHotKey(form.Handle, id, modifiers, key);
            }
        }

        public static void UnregisterHotKey(Form form, int id)
        {
            if (native)
            {
                NativeUnregisterHotKey(form.Handle, id);
            }
        }

        /// <summary>
        /// 注册开发者工具热键(F12)，按下时窗体收到 DevToolsMessage 消息
        /// </summary>
        public static void RegisterDevToolsHotKey(Form form)
        {
            if (native)
            {
                NativeRegisterHotKey(form.Handle, DevToolsKey, 0, (uint)Keys.F12);
            }
        }
    }
}
