namespace WCClient.Code.Common
{
    /// <summary>
    /// 文字取值：原文不在源码中，每项返回其自身名称作为中性标记(不含原文)
    /// </summary>
    internal static class TipMessage
    {
        public static string GetFailTip()
        {
            return "GetFailTip";
        }

        public static string GetKnownErrorTip()
        {
            return "GetKnownErrorTip";
        }

        public static string GetSuccessTip()
        {
            return "GetSuccessTip";
        }

        public static string SaveFail()
        {
            return "SaveFail";
        }

        public static string SaveSuccess()
        {
            return "SaveSuccess";
        }
    }
}
