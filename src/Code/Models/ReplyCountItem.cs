namespace WCClient.Code.Models
{
    /// <summary>
    /// 本地快捷回复的数量与最大时间戳（同步前比对用）
    /// </summary>
    public class ReplyCountItem
    {
        public long count { get; set; }
        public long maxticks { get; set; }
        public long typecount { get; set; }
        public long maxtypeticks { get; set; }
        public long MaxID { get; set; }
        public long Start { get; set; }
    }
}
