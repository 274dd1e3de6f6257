namespace WCClient.Code.Models
{
    /// <summary>
    /// 知识库问答
    /// </summary>
    public class KnowledgeQuestionItem
    {
        public long kqitem_id { get; set; }
    }
}
