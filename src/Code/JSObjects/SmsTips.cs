namespace WCClient.Code.JSObjects
{
    /// <summary>
    /// 文字取值：原文不在源码中，每项返回其自身名称作为中性标记(不含原文)
    /// </summary>
    internal static class SmsTips
    {
        public static string FailedTip()
        {
            return "FailedTip";
        }

        public static string FirstCodeTip()
        {
            return "FirstCodeTip";
        }

        public static string SecondCodeTip()
        {
            return "SecondCodeTip";
        }

        public static string SendSuccessTip()
        {
            return "SendSuccessTip";
        }

        public static string SubmitSuccessTip()
        {
            return "SubmitSuccessTip";
        }

        public static string ThirdCodeTip()
        {
            return "ThirdCodeTip";
        }
    }
}
