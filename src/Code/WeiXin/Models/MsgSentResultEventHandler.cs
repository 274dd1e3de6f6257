namespace WCClient.Code.WeiXin.Models
{
    /// <summary>
    /// 消息发送结果
    /// </summary>
    public delegate void MsgSentResultEventHandler(WXMsg msg, int status);
}
