namespace WCClient.Code.Common
{
    /// <summary>
    /// 文字取值：原文不在源码中，每项返回其自身名称作为中性标记(不含原文)
    /// </summary>
    internal static class LangText
    {
        public static string Loading()
        {
            return "Loading";
        }

        public static string Searching()
        {
            return "Searching";
        }
    }
}
