using System;

namespace WCClient.Code
{
    /// <summary>
    /// 小程序权限（位标志；all 为全部）
    /// </summary>
    [Flags]
    public enum EnumXCXPermission : long
    {
        all = -1L
    }
}
