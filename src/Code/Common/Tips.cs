namespace WCClient.Code.Common
{
    /// <summary>
    /// 文字取值：原文不在源码中，每项返回其自身名称作为中性标记(不含原文)
    /// </summary>
    internal static class Tips
    {
        public static string ErrorTip1()
        {
            return "ErrorTip1";
        }

        public static string ErrorTip2()
        {
            return "ErrorTip2";
        }

        public static string ErrorTip3()
        {
            return "ErrorTip3";
        }

        public static string RequestFailed()
        {
            return "RequestFailed";
        }

        public static string TokenExpired()
        {
            return "TokenExpired";
        }
    }
}
