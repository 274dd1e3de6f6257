namespace WCClient.Code.Models
{
    /// <summary>
    /// 操作员简要信息
    /// </summary>
    public class SimpleOperatorItem
    {
        public long operatorid { get; set; }
        public string operatorname { get; set; }
        public long groupid { get; set; }
        public string oid { get; set; }
        public long gid { get; set; }
        public int roleid { get; set; }
        public int maxreception { get; set; }
    }
}
