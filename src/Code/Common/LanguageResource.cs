namespace WCClient.Code.Common
{
    /// <summary>
    /// 文字取值：原文不在源码中，每项返回其自身名称作为中性标记(不含原文)
    /// </summary>
    internal static class LanguageResource
    {
        public static string connectmessage
        {
            get { return "connectmessage"; }
        }

        public static string exitmessage
        {
            get { return "exitmessage"; }
        }

        public static string externalphonelogin
        {
            get { return "externalphonelogin"; }
        }

        public static string loginoutmessage
        {
            get { return "loginoutmessage"; }
        }

        public static string multilogin
        {
            get { return "multilogin"; }
        }

        public static string pchange_password
        {
            get { return "pchange_password"; }
        }

        public static string verificationcodeerror
        {
            get { return "verificationcodeerror"; }
        }
    }
}
