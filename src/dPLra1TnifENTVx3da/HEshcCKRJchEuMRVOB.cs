namespace dPLra1TnifENTVx3da
{
    /// <summary>
    /// 隐藏文字取值类的替身：每个成员返回其自身名称作为中性标记，不含原文
    /// </summary>
    internal static class HEshcCKRJchEuMRVOB
    {
        public static string DpU3TSIU5x()
        {
            return "DpU3TSIU5x";
        }

        public static string IiDqINbMEt()
        {
            return "IiDqINbMEt";
        }

        public static string NB2hQnQZ0I()
        {
            return "NB2hQnQZ0I";
        }

        public static string NXDhewWD3p()
        {
            return "NXDhewWD3p";
        }

        public static string Ntc3nrhSKc()
        {
            return "Ntc3nrhSKc";
        }

        public static string eGW3UJRBwb()
        {
            return "eGW3UJRBwb";
        }

        public static string vfN3ygb6IP()
        {
            return "vfN3ygb6IP";
        }
    }
}
