namespace WCClient.Code.WeiXin.Models
{
    /// <summary>
    /// 收到消息
    /// </summary>
    public delegate void MsgRecvedEventHandler(WXMsg msg);
}
