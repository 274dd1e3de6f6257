namespace WCClient.Code.Common
{
    /// <summary>
    /// 知识库导出的文字：原文不在源码中，每项返回其自身名称作为中性标记(不含原文)
    /// </summary>
    internal static class KnowledgeText
    {
        /// <summary>
        /// 导出进度（第{0}/{1}页）
        /// </summary>
        public static string ExportProgress
        {
            get { return "ExportProgress"; }
        }
    }
}
