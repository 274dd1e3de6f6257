namespace WCClient.Code.Models
{
    /// <summary>
    /// 快捷回复分类（本地库 replytype 表的一行）
    /// </summary>
    public class ReplyTypeItem
    {
        public long id { get; set; }
        public string name { get; set; }
        public string remark { get; set; }
        public long pid { get; set; }
        public int seq { get; set; }
        public long ownerid { get; set; }
        public long newid { get; set; }
        public long ticks { get; set; }
        public int isdel { get; set; }
    }
}
