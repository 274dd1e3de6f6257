using System;

namespace WCClient.Code
{
    /// <summary>
    /// 帐号权限（位标志：kN 为第 N 位；all 为全部）
    /// </summary>
    [Flags]
    public enum EnumAccountPermission : long
    {
        all = -1L,
        k1 = 1L << 1,
        k19 = 1L << 19,
        k21 = 1L << 21,
        k25 = 1L << 25,
        k32 = 1L << 32,
        k37 = 1L << 37
    }
}
