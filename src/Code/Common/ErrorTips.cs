namespace WCClient.Code.Common
{
    /// <summary>
    /// 文字取值：原文不在源码中，每项返回其自身名称作为中性标记(不含原文)
    /// </summary>
    internal static class ErrorTips
    {
        public static string DataError()
        {
            return "DataError";
        }

        public static string LoginError1()
        {
            return "LoginError1";
        }

        public static string LoginError2()
        {
            return "LoginError2";
        }

        public static string LoginError3()
        {
            return "LoginError3";
        }

        public static string LoginError4()
        {
            return "LoginError4";
        }

        public static string LoginError5()
        {
            return "LoginError5";
        }

        public static string LoginError6()
        {
            return "LoginError6";
        }

        public static string LoginError7()
        {
            return "LoginError7";
        }

        public static string LoginError8()
        {
            return "LoginError8";
        }

        public static string LoginError9()
        {
            return "LoginError9";
        }

        public static string LoginException()
        {
            return "LoginException";
        }

        public static string NetworkError()
        {
            return "NetworkError";
        }

        public static string RequestFailed()
        {
            return "RequestFailed";
        }

        public static string ServerError()
        {
            return "ServerError";
        }

        public static string UnknownError()
        {
            return "UnknownError";
        }
    }
}
