namespace WCClient.Code.Common
{
    /// <summary>
    /// 文字取值：原文不在源码中，每项返回其自身名称作为中性标记(不含原文)
    /// </summary>
    internal static class MessageTexts
    {
        public static string GetDefaultErrorText()
        {
            return "GetDefaultErrorText";
        }

        public static string GetErrorTextA()
        {
            return "GetErrorTextA";
        }

        public static string GetErrorTextB()
        {
            return "GetErrorTextB";
        }

        public static string GetErrorTextC()
        {
            return "GetErrorTextC";
        }

        public static string GetSuccessText()
        {
            return "GetSuccessText";
        }

        public static string Default
        {
            get { return "Default"; }
        }
    }
}
