namespace WCClient.Code.Common
{
    /// <summary>
    /// 文字取值：原文不在源码中，每项返回其自身名称作为中性标记(不含原文)
    /// </summary>
    internal static class LangResource
    {
        public static string ImageUploadFailed()
        {
            return "ImageUploadFailed";
        }

        public static string KnowledgeAnswerAdded()
        {
            return "KnowledgeAnswerAdded";
        }

        public static string KnowledgeCreated()
        {
            return "KnowledgeCreated";
        }

        public static string KnowledgeRepeated()
        {
            return "KnowledgeRepeated";
        }

        public static string KnowledgeSaveFailed()
        {
            return "KnowledgeSaveFailed";
        }

        public static string MPAccessTokenLoaded
        {
            get { return "MPAccessTokenLoaded"; }
        }

        public static string MPTokenLoaded
        {
            get { return "MPTokenLoaded"; }
        }

        public static string SocialsAccessTokenSaved
        {
            get { return "SocialsAccessTokenSaved"; }
        }
    }
}
