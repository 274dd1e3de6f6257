namespace WCClient.Code.Models
{
    /// <summary>
    /// 知识库学习记录
    /// </summary>
    public class KnowledageStudyItem
    {
        public long kw_id { get; set; }
    }
}
