namespace WCClient.Code.Common
{
    /// <summary>
    /// 知识库导入的提示文字：原文不在源码中，每项返回其自身名称作为中性标记(不含原文)
    /// </summary>
    internal static class PromptTexts
    {
        public static string KnowledgeImportSucceeded()
        {
            return "KnowledgeImportSucceeded";
        }

        public static string KnowledgeImportFailed()
        {
            return "KnowledgeImportFailed";
        }

        public static string KnowledgeImportNoData()
        {
            return "KnowledgeImportNoData";
        }

        public static string KnowledgeImportColumnError()
        {
            return "KnowledgeImportColumnError";
        }
    }
}
