namespace WCClient.Code.Models
{
    /// <summary>
    /// 快捷回复（本地库 reply 表的一行）
    /// </summary>
    public class ReplyItem
    {
        public long id { get; set; }
        public long typeid { get; set; }
        public string title { get; set; }
        public string content { get; set; }
        public string shortcut { get; set; }
        public long ownerid { get; set; }
        public int seq { get; set; }
        public string keywords { get; set; }
        public int contenttype { get; set; }
        public string contenttitle { get; set; }
        public string contentlink { get; set; }
        public string coverimage { get; set; }
        public string summary { get; set; }
        public long ticks { get; set; }
        public int isdel { get; set; }
        public string buttons { get; set; }
    }
}
