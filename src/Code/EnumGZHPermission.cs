using System;

namespace WCClient.Code
{
    /// <summary>
    /// 公众号权限（位标志；all 为全部）
    /// </summary>
    [Flags]
    public enum EnumGZHPermission : long
    {
        all = -1L
    }
}
