namespace WCClient.Code.Models
{
    /// <summary>
    /// 访客未读消息计数
    /// </summary>
    public class UnreadMessage
    {
        public string cookieid { get; set; }
        public long msgid { get; set; }
        public string content { get; set; }
        public int counter { get; set; }
        public int pending { get; set; }
    }
}
