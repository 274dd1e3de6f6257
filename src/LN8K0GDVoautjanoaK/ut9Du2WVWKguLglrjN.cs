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

        public static string Q9uJ8VRVfl()
        {
            return "Q9uJ8VRVfl";
        }

        public static string TTGJMBQpdy()
        {
            return "TTGJMBQpdy";
        }

        public static string TfA6LobDrp()
        {
            return "TfA6LobDrp";
        }

        public static string TumJ0fsBDN()
        {
            return "TumJ0fsBDN";
        }

        public static string UoPABbvbAW()
        {
            return "UoPABbvbAW";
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

        public static string p0tSBTGZBY()
        {
            return "p0tSBTGZBY";
        }

        public static string sHZJRRdhtO()
        {
            return "sHZJRRdhtO";
        }

        public static string sp26HBaKm5()
        {
            return "sp26HBaKm5";
        }

        public static string zNtJK8jiJJ()
        {
            return "zNtJK8jiJJ";
        }
    }
}
