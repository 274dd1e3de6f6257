namespace AppContextHolder
{
    /// <summary>
    /// 隐藏文字取值类的替身：每个成员返回其自身名称作为中性标记，不含原文
    /// </summary>
    internal static class ckoHg1SnKbxCSY1XYd
    {
        public static string Bl2cVssC2A()
        {
            return "Bl2cVssC2A";
        }

        public static string EouJGWsxd7()
        {
            return "EouJGWsxd7";
        }

        public static string GQZHtrUmrW()
        {
            return "GQZHtrUmrW";
        }

        public static string OO9CYaYHNw()
        {
            return "OO9CYaYHNw";
        }

        public static string P0kc6gmTlK()
        {
            return "P0kc6gmTlK";
        }

        public static string Y02ctBpUjX()
        {
            return "Y02ctBpUjX";
        }

        public static string btqcqtFPC9()
        {
            return "btqcqtFPC9";
        }

        public static string ivyc3WlfM5()
        {
            return "ivyc3WlfM5";
        }

        public static string jyccUPMkJN()
        {
            return "jyccUPMkJN";
        }

        public static string yeVHGfL7kZ()
        {
            return "yeVHGfL7kZ";
        }
    }
}
