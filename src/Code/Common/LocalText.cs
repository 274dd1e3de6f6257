namespace WCClient.Code.Common
{
    /// <summary>
    /// 文字取值：原文不在源码中，每项返回其自身名称作为中性标记(不含原文)
    /// </summary>
    internal static class LocalText
    {
        public static string Text01()
        {
            return "Text01";
        }

        public static string Text02()
        {
            return "Text02";
        }

        public static string Text03()
        {
            return "Text03";
        }

        public static string Text04()
        {
            return "Text04";
        }

        public static string Text05()
        {
            return "Text05";
        }

        public static string Text06()
        {
            return "Text06";
        }

        public static string Text07()
        {
            return "Text07";
        }
    }
}
