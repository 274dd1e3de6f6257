namespace WCClient.Code.Common
{
    /// <summary>
    /// 文字取值：原文不在源码中，每项返回其自身名称作为中性标记(不含原文)
    /// </summary>
    internal static class ResourceText
    {
        public static string AddSuccess()
        {
            return "AddSuccess";
        }

        public static string DeleteRefused()
        {
            return "DeleteRefused";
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

        public static string UpdateSuccess()
        {
            return "UpdateSuccess";
        }

        public static string MessageType1
        {
            get { return "MessageType1"; }
        }

        public static string MessageType2
        {
            get { return "MessageType2"; }
        }

        public static string MessageType3
        {
            get { return "MessageType3"; }
        }

        public static string MessageType4
        {
            get { return "MessageType4"; }
        }

        public static string MessageType5
        {
            get { return "MessageType5"; }
        }

        public static string MessageType6
        {
            get { return "MessageType6"; }
        }

        public static string MessageType7
        {
            get { return "MessageType7"; }
        }

        public static string MessageType8
        {
            get { return "MessageType8"; }
        }

        public static string MessageType11
        {
            get { return "MessageType11"; }
        }

        public static string MessageType13
        {
            get { return "MessageType13"; }
        }

        public static string MessageType14
        {
            get { return "MessageType14"; }
        }

        public static string MessageType16
        {
            get { return "MessageType16"; }
        }
    }
}
