using System;

namespace WCClient.Code.Common.API
{
    /// <summary>
    /// user32 热键相关定义
    /// </summary>
    public static class User32
    {
        /// <summary>
        /// 热键修饰键（RegisterHotKey 的 fsModifiers）
        /// </summary>
        [Flags]
        public enum Modifiers
        {
            None = 0,
            MOD_ALT = 1,
            MOD_CONTROL = 2,
            MOD_SHIFT = 4
        }
    }
}
