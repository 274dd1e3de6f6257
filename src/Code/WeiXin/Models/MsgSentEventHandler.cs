namespace WCClient.Code.WeiXin.Models
{
    /// <summary>
    /// 消息已发送
    /// </summary>
    public delegate void MsgSentEventHandler(WXMsg msg);
}
