namespace LN8K0GDVoautjanoaK
{
    /// <summary>
    /// 隐藏文字取值类的替身：每个成员返回其自身名称作为中性标记，不含原文
    /// </summary>
    internal static class ut9Du2WVWKguLglrjN
    {
        public static string CUMJJdbimo()
        {
            return "CUMJJdbimo";
        }

        public static string HoM6G6wN0S()
        {
            return "HoM6G6wN0S";
        }

        public static string KshArHIhaI()
        {
            return "KshArHIhaI";
        }

        public static string MQJ6C9iUfv()
        {
            return "MQJ6C9iUfv";
        }

        public static string TTGJMBQpdy()
        {
            return "TTGJMBQpdy";
        }

        public static string YNbSp7Z7Dc()
        {
            return "YNbSp7Z7Dc";
        }

        public static string aYQJLogsEj()
        {
            return "aYQJLogsEj";
        }

        public static string bKG6DM7QKo()
        {
            return "bKG6DM7QKo";
        }

        public static string sp26HBaKm5()
        {
            return "sp26HBaKm5";
        }
    }
}
