using System;

namespace WCClient.Code
{
    /// <summary>
    /// 操作员权限（位标志：kN 为第 N 位；all 为全部）
    /// </summary>
    [Flags]
    public enum EnumOperatorPermission : long
    {
        all = -1L,
        k4 = 1L << 4,
        k7 = 1L << 7,
        k8 = 1L << 8,
        k10 = 1L << 10,
        k11 = 1L << 11,
        k12 = 1L << 12,
        k13 = 1L << 13,
        k14 = 1L << 14,
        k15 = 1L << 15,
        k17 = 1L << 17,
        k18 = 1L << 18,
        k19 = 1L << 19,
        k20 = 1L << 20,
        k21 = 1L << 21,
        k22 = 1L << 22,
        k24 = 1L << 24,
        k29 = 1L << 29,
        k30 = 1L << 30,
        k32 = 1L << 32,
        k33 = 1L << 33,
        k34 = 1L << 34,
        k35 = 1L << 35,
        k36 = 1L << 36,
        k37 = 1L << 37,
        k38 = 1L << 38,
        k39 = 1L << 39,
        k40 = 1L << 40,
        k41 = 1L << 41,
        k42 = 1L << 42,
        k43 = 1L << 43,
        k46 = 1L << 46,
        k47 = 1L << 47,
        k48 = 1L << 48,
        k51 = 1L << 51,
        k52 = 1L << 52,
        k53 = 1L << 53,
        k54 = 1L << 54,
        k55 = 1L << 55,
        k56 = 1L << 56,
        k59 = 1L << 59,
        APIDEBUG = 1L << 60,
        留言板v1 = 1L << 61
    }
}
