namespace WCClient.Code.Common
{
    /// <summary>
    /// 文字取值：原文不在源码中，每项返回其自身名称作为中性标记(不含原文)
    /// </summary>
    internal static class TipText
    {
        public static string GetDownloadFailed()
        {
            return "GetDownloadFailed";
        }

        public static string KnowledgeFailure()
        {
            return "KnowledgeFailure";
        }

        public static string KnowledgeSpecialFailure()
        {
            return "KnowledgeSpecialFailure";
        }

        public static string KnowledgeSuccess()
        {
            return "KnowledgeSuccess";
        }

        public static string LoadFailed()
        {
            return "LoadFailed";
        }

        public static string LoginExpired()
        {
            return "LoginExpired";
        }

        public static string NameExists()
        {
            return "NameExists";
        }

        public static string QuestionnaireFailure()
        {
            return "QuestionnaireFailure";
        }

        public static string SaveFailed()
        {
            return "SaveFailed";
        }

        public static string SaveSuccess()
        {
            return "SaveSuccess";
        }

        public static string SendFailed()
        {
            return "SendFailed";
        }

        public static string SendLimited()
        {
            return "SendLimited";
        }

        public static string SendSucceeded()
        {
            return "SendSucceeded";
        }

        public static string KfSizeOverLimit
        {
            get { return "KfSizeOverLimit"; }
        }

        public static string PicSizeOverLimit
        {
            get { return "PicSizeOverLimit"; }
        }
    }
}
