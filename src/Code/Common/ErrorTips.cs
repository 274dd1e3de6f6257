namespace WCClient.Code.Common
{
    /// <summary>
    /// 文字取值：原文不在源码中，每项返回其自身名称作为中性标记(不含原文)
    /// </summary>
    internal static class ErrorTips
    {
        public static string RequestFailed()
        {
            return "RequestFailed";
        }
    }
}
