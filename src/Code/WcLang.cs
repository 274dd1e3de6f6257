namespace WCClient.Code
{
    /// <summary>
    /// 文字取值：原文不在源码中，每项返回其自身名称作为中性标记(不含原文)
    /// </summary>
    internal static class WcLang
    {
        public static string OpData_Success
        {
            get { return "OpData_Success"; }
        }

        public static string ReqData_Content
        {
            get { return "ReqData_Content"; }
        }

        public static string ReqData_Success
        {
            get { return "ReqData_Success"; }
        }
    }
}
