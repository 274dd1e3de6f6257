namespace WCClient.Code.Common
{
    /// <summary>
    /// 文字取值：原文不在源码中，每项返回其自身名称作为中性标记(不含原文)
    /// </summary>
    internal static class ClientInfoProvider
    {
        public static string TReenT53n2()
        {
            return "TReenT53n2";
        }

        public static string gP6e7Kl9Pt()
        {
            return "gP6e7Kl9Pt";
        }
    }
}
