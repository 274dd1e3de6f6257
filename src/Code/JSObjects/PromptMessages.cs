namespace WCClient.Code.JSObjects
{
    /// <summary>
    /// 文字取值：原文不在源码中，每项返回其自身名称作为中性标记(不含原文)
    /// </summary>
    internal static class PromptMessages
    {
        public static string RequestFailed()
        {
            return "RequestFailed";
        }

        public static string TokenExpired()
        {
            return "TokenExpired";
        }

        /// <summary>带一个占位符 {0}(上限数)</summary>
        public static string AccountLimit()
        {
            return "AccountLimit {0}";
        }
    }
}
