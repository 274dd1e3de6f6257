namespace WCClient.Code.Common
{
    /// <summary>
    /// 文字取值：原文不在源码中，每项返回其自身名称作为中性标记(不含原文)
    /// </summary>
    internal static class Messages
    {
        public static string CreateSuccess()
        {
            return "CreateSuccess";
        }

        public static string CustomerInUse()
        {
            return "CustomerInUse";
        }

        public static string DeleteSuccess()
        {
            return "DeleteSuccess";
        }

        public static string LoadFailed()
        {
            return "LoadFailed";
        }

        public static string OperationFailed()
        {
            return "OperationFailed";
        }

        public static string QuerySuccess()
        {
            return "QuerySuccess";
        }

        public static string SaveSuccess()
        {
            return "SaveSuccess";
        }

        public static string UpdateSuccess()
        {
            return "UpdateSuccess";
        }

        public static string OperationSucceeded
        {
            get { return "OperationSucceeded"; }
        }
    }
}
