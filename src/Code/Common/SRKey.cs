namespace WCClient.Code.Common
{
    /// <summary>
    /// 提示文字的键：原文不在源码中，每项返回其自身名称作为中性标记(不含原文)
    /// </summary>
    internal static class SRKey
    {
        public static string Propt_ConnectionError
        {
            get { return "Propt_ConnectionError"; }
        }

        public static string Propt_NetworkError
        {
            get { return "Propt_NetworkError"; }
        }
    }
}
