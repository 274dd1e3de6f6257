namespace WCClient.Code.WeiXin.Models
{
    /// <summary>
    /// 本地聊天记录
    /// </summary>
    public class MsgItem
    {
        public int id { get; set; }
        public string MsgId { get; set; }
        public string Owner { get; set; }
        public int FromUserID { get; set; }
        public int ToUserID { get; set; }
        public string GroupUser { get; set; }
        public int Type { get; set; }
        public int AppMsgType { get; set; }
        public int Kind { get; set; }
        public string Content { get; set; }
        public long CreateTime { get; set; }
        public int OperatorID { get; set; }
        public string OperatorName { get; set; }
    }
}
