using System.Windows.Forms;

namespace WCClient.Code.Common
{
    /// <summary>
    /// 窗体消息
    /// </summary>
    public static class WindowMessages
    {
        /// <summary>
        /// 开发者工具热键(F12)：按下时窗体收到 KeyDownMessage(F12Key)
        /// </summary>
        public static class KeyCodes
        {
            public const int KeyDownMessage = WinAPI.DevToolsMessage;
            public const int F12Key = WinAPI.DevToolsKey;

            public static void RegisterDevToolsHotKey(Form form)
            {
                WinAPI.RegisterDevToolsHotKey(form);
            }
        }
    }
}
