namespace WCClient.Code.Models
{
    /// <summary>
    /// 知识库分类
    /// </summary>
    public class KnowledgeTypeItem
    {
        public long examtype_id { get; set; }
        public string examtype_name { get; set; }
    }
}
