namespace sBQHnXKSIRSJgDrdhK
{
    /// <summary>
    /// 隐藏文字取值类的替身：每个成员返回其自身名称作为中性标记，不含原文
    /// </summary>
    internal static class dPbrJNHw8oggVHnSdp
    {
        public static string upyjD2MJH7()
        {
            return "upyjD2MJH7";
        }

        public static string kOgjtcXuU4()
        {
            return "kOgjtcXuU4";
        }

        public static string H3mjAlaSkX()
        {
            return "H3mjAlaSkX";
        }

        public static string M5tjwmMBDI()
        {
            return "M5tjwmMBDI";
        }

        public static string WWejN7qNka()
        {
            return "WWejN7qNka";
        }

        public static string WvvjGD8iye()
        {
            return "WvvjGD8iye";
        }

        public static string Dudjzwbh4v()
        {
            return "Dudjzwbh4v";
        }

        public static string dA7j14D4ja()
        {
            return "dA7j14D4ja";
        }

        public static string NtOm4hRsDL()
        {
            return "NtOm4hRsDL";
        }

        public static string buVj0Fwd0u()
        {
            return "buVj0Fwd0u";
        }

        public static string diSjrEgeCi()
        {
            return "diSjrEgeCi";
        }

        public static string DkdmeLo8vM()
        {
            return "DkdmeLo8vM";
        }

        public static string QKXjh1UCfQ()
        {
            return "QKXjh1UCfQ";
        }
    }
}
