namespace WCClient.Code.Common
{
    /// <summary>
    /// 文字取值：原文不在源码中，每项返回其自身名称作为中性标记(不含原文)
    /// </summary>
    internal static class ScriptText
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

        public static string Text08()
        {
            return "Text08";
        }

        public static string Text09()
        {
            return "Text09";
        }

        public static string Text10()
        {
            return "Text10";
        }

        public static string Text11()
        {
            return "Text11";
        }

        public static string Text12()
        {
            return "Text12";
        }

        public static string Text13()
        {
            return "Text13";
        }

        public static string Text14()
        {
            return "Text14";
        }

        public static string Text15()
        {
            return "Text15";
        }

        public static string Text16()
        {
            return "Text16";
        }
    }
}
