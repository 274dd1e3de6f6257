namespace WCClient.Code.JSObjects
{
    /// <summary>
    /// 自动回复规则的查询条件
    /// </summary>
    public class SearchParam
    {
        public long id { get; set; }
    }
}
