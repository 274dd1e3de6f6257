namespace WCClient.Code.Common
{
    /// <summary>
    /// 文字取值：原文不在源码中，每项返回其自身名称作为中性标记(不含原文)
    /// </summary>
    internal static class MessageText
    {
        public static string AddSucceeded()
        {
            return "AddSucceeded";
        }

        public static string AlreadyExists()
        {
            return "AlreadyExists";
        }

        public static string DeleteSucceeded()
        {
            return "DeleteSucceeded";
        }

        public static string Failed()
        {
            return "Failed";
        }

        public static string LoadFailed()
        {
            return "LoadFailed";
        }

        public static string MaterialLoadFailed()
        {
            return "MaterialLoadFailed";
        }

        public static string OperationFailed()
        {
            return "OperationFailed";
        }

        public static string QueryRangeExceeded()
        {
            return "QueryRangeExceeded";
        }

        public static string SaveFailed()
        {
            return "SaveFailed";
        }

        public static string SaveSucceeded()
        {
            return "SaveSucceeded";
        }

        public static string UpdateSucceeded()
        {
            return "UpdateSucceeded";
        }

        public static string WeChatKFNoLoadFailed()
        {
            return "WeChatKFNoLoadFailed";
        }

        public static string WeChatKFNoLoaded()
        {
            return "WeChatKFNoLoaded";
        }

        public static string ExportFailed
        {
            get { return "ExportFailed"; }
        }

        public static string ExportSucceeded
        {
            get { return "ExportSucceeded"; }
        }
    }
}
