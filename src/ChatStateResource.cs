namespace WCClient
{
    /// <summary>
    /// 文字取值：原文不在源码中，每项返回其自身名称作为中性标记(不含原文)
    /// </summary>
    internal static class ChatStateResource
    {
        public static string Flagged
        {
            get { return "Flagged"; }
        }

        public static string State0
        {
            get { return "State0"; }
        }

        public static string State1
        {
            get { return "State1"; }
        }

        public static string State2
        {
            get { return "State2"; }
        }

        public static string State3
        {
            get { return "State3"; }
        }

        public static string State4
        {
            get { return "State4"; }
        }

        public static string Unflagged
        {
            get { return "Unflagged"; }
        }
    }
}
