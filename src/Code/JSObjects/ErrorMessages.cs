namespace WCClient.Code.JSObjects
{
    /// <summary>
    /// 文字取值：原文不在源码中，每项返回其自身名称作为中性标记(不含原文)
    /// </summary>
    internal static class ErrorMessages
    {
        public static string GetDefault()
        {
            return "GetDefault";
        }

        public static string GetLimited()
        {
            return "GetLimited";
        }

        public static string GetNotBound()
        {
            return "GetNotBound";
        }

        public static string GetTokenInvalid()
        {
            return "GetTokenInvalid";
        }

        public static string GetUnauthorized()
        {
            return "GetUnauthorized";
        }
    }
}
