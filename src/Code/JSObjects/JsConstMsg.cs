namespace WCClient.Code.JSObjects
{
    /// <summary>
    /// 文字取值：原文不在源码中，每项返回其自身名称作为中性标记(不含原文)
    /// </summary>
    internal static class JsConstMsg
    {
        public static string GetRequestFailedMessage()
        {
            return "GetRequestFailedMessage";
        }
    }
}
