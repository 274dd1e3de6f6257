namespace WCClient.Code.WeiXin.Models
{
    /// <summary>
    /// 上传到服务器的微信消息
    /// </summary>
    public class SyncWXMsg
    {
        public string MsgId { get; set; }
        public int Type { get; set; }
        public int Kind { get; set; }
        public int AppMsgType { get; set; }
        public int ContentType { get; set; }
        public string Content { get; set; }
        public string Message { get; set; }
        public long CreateTime { get; set; }
        public string Owner { get; set; }
        public string SourceUserName { get; set; }
        public UserItem FromUser { get; set; }
        public UserItem UserInfo { get; set; }
    }
}
