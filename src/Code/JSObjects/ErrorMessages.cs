namespace WCClient.Code.JSObjects
{
    /// <summary>
    /// 文字取值：原文不在源码中，每项返回其自身名称作为中性标记(不含原文)
    /// </summary>
    internal static class ErrorMessages
    {
        public static string CredentialInvalid()
        {
            return "CredentialInvalid";
        }

        public static string GetDefault()
        {
            return "GetDefault";
        }

        public static string GetLimited()
        {
            return "GetLimited";
        }

        public static string GetNotBound()
        {
            return "GetNotBound";
        }

        public static string GetTokenInvalid()
        {
            return "GetTokenInvalid";
        }

        public static string GetUnauthorized()
        {
            return "GetUnauthorized";
        }

        public static string IpNotWhitelisted()
        {
            return "IpNotWhitelisted";
        }

        public static string SecretInvalid()
        {
            return "SecretInvalid";
        }

        public static string Unknown()
        {
            return "Unknown";
        }

        public static string AccessDenied
        {
            get { return "AccessDenied"; }
        }

        public static string AppletError
        {
            get { return "AppletError"; }
        }

        public static string CloudError
        {
            get { return "CloudError"; }
        }

        public static string InvalidParameter
        {
            get { return "InvalidParameter"; }
        }

        public static string InvalidToken
        {
            get { return "InvalidToken"; }
        }

        public static string QuotaExceeded
        {
            get { return "QuotaExceeded"; }
        }

        public static string RequestFailed
        {
            get { return "RequestFailed"; }
        }

        public static string TokenExpired
        {
            get { return "TokenExpired"; }
        }
    }
}
