namespace WCClient.Code.WeiXin.Models
{
    /// <summary>
    /// 发送的消息
    /// </summary>
    public class RequestMsg
    {
        public int Type;
        public string Content;
        public string FromUserName;
        public string ToUserName;
        public string LocalID;
        public string ClientMsgId;
    }
}
