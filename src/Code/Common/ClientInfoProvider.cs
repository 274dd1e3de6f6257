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

        public static string MainForm_Card
        {
            get { return "MainForm_Card"; }
        }

        public static string MainForm_ConversationCount
        {
            get { return "MainForm_ConversationCount"; }
        }

        public static string MainForm_Image
        {
            get { return "MainForm_Image"; }
        }

        public static string MainForm_Location
        {
            get { return "MainForm_Location"; }
        }

        public static string MainForm_MessageCount
        {
            get { return "MainForm_MessageCount"; }
        }

        public static string MainForm_MsgCode1
        {
            get { return "MainForm_MsgCode1"; }
        }

        public static string MainForm_MsgCode14
        {
            get { return "MainForm_MsgCode14"; }
        }

        public static string MainForm_MsgCode16
        {
            get { return "MainForm_MsgCode16"; }
        }

        public static string MainForm_MsgCode2
        {
            get { return "MainForm_MsgCode2"; }
        }

        public static string MainForm_MsgCode4
        {
            get { return "MainForm_MsgCode4"; }
        }

        public static string MainForm_MsgCode6
        {
            get { return "MainForm_MsgCode6"; }
        }

        public static string MainForm_MsgCode8
        {
            get { return "MainForm_MsgCode8"; }
        }

        public static string MainForm_VisitorCount
        {
            get { return "MainForm_VisitorCount"; }
        }

        public static string MainForm_Voice
        {
            get { return "MainForm_Voice"; }
        }

        public static string MainForm_WaitCount
        {
            get { return "MainForm_WaitCount"; }
        }
    }
}
