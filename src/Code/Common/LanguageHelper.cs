namespace WCClient.Code.Common
{
    /// <summary>
    /// 文字取值：原文不在源码中，每项返回其自身名称作为中性标记(不含原文)
    /// </summary>
    internal static class LanguageHelper
    {
        public static string GetLoadingText()
        {
            return "GetLoadingText";
        }

        public static string GetSearchingText()
        {
            return "GetSearchingText";
        }

        public static string GetSendFailedText()
        {
            return "GetSendFailedText";
        }

        public static string GetLanguageText(string key)
        {
            return key;
        }
    }
}
