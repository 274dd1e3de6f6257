namespace WCClient.Code.Models
{
    using System.Collections.Generic;

    /// <summary>
    /// 操作员分组（Data 为组内操作员）
    /// </summary>
    public class OperatorGroupItem
    {
        public long groupid { get; set; }
        public string groupname { get; set; }
        public List<SimpleOperatorItem> Data { get; set; }
    }
}
