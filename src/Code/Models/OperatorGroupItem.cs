namespace WCClient.Code.Models
{
    /// <summary>
    /// 操作员分组
    /// </summary>
    public class OperatorGroupItem
    {
        public long groupid { get; set; }
        public string groupname { get; set; }
    }
}
