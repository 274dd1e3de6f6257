namespace WCClient.Code.Common
{
    /// <summary>
    /// 文字取值：原文不在源码中，每项返回其自身名称作为中性标记(不含原文)
    /// </summary>
    internal static class LoginLang
    {
        public static string AccountDisabled()
        {
            return "AccountDisabled";
        }

        public static string AccountExpired()
        {
            return "AccountExpired";
        }

        public static string AccountInvalid()
        {
            return "AccountInvalid";
        }

        public static string AccountLocked()
        {
            return "AccountLocked";
        }

        public static string ClientLimited()
        {
            return "ClientLimited";
        }

        public static string LoginInterrupted()
        {
            return "LoginInterrupted";
        }

        public static string NetworkError()
        {
            return "NetworkError";
        }

        public static string NoPermission()
        {
            return "NoPermission";
        }

        public static string OnlineElsewhere()
        {
            return "OnlineElsewhere";
        }

        public static string OperatorFull()
        {
            return "OperatorFull";
        }

        public static string PasswordError()
        {
            return "PasswordError";
        }

        public static string PasswordErrorCount()
        {
            return "PasswordErrorCount";
        }

        public static string ServerResponseError()
        {
            return "ServerResponseError";
        }

        public static string ServerUnavailable()
        {
            return "ServerUnavailable";
        }

        public static string ServiceStopped()
        {
            return "ServiceStopped";
        }

        public static string UnknownError()
        {
            return "UnknownError";
        }

        public static string VersionExpired()
        {
            return "VersionExpired";
        }
    }
}
