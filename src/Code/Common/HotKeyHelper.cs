using System.Windows.Forms;

namespace WCClient.Code.Common
{
    /// <summary>
    /// 开发者工具热键(F12)：按下时窗体收到 WM_HOTKEY(VK_DEVTOOLS)
    /// </summary>
    public static class HotKeyHelper
    {
        public const int WM_HOTKEY = WinAPI.DevToolsMessage;
        public const int WM_KEYDOWN = 0x0100;
        public const int VK_DEVTOOLS = (int)Keys.F12;

        public static void Register(Form form)
        {
            WinAPI.RegisterDevToolsHotKey(form);
        }
    }
}
