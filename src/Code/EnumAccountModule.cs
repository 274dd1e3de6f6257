using System;

namespace WCClient.Code
{
    /// <summary>
    /// 帐号模块（位标志；all 为全部）
    /// </summary>
    [Flags]
    public enum EnumAccountModule : long
    {
        all = -1L
    }
}
