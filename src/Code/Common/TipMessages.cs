namespace WCClient.Code.Common
{
    /// <summary>
    /// 文字取值：原文不在源码中，每项返回其自身名称作为中性标记(不含原文)
    /// </summary>
    internal static class TipMessages
    {
        public static string GetArticleTip()
        {
            return "GetArticleTip";
        }

        public static string GetChangeSuccessTip()
        {
            return "GetChangeSuccessTip";
        }

        public static string GetFailedTip()
        {
            return "GetFailedTip";
        }

        public static string GetSubSuccessTip()
        {
            return "GetSubSuccessTip";
        }

        public static string GetTokenExpiredTip()
        {
            return "GetTokenExpiredTip";
        }
    }
}
