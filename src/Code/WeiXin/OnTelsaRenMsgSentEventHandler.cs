using WCClient.Code.WeiXin.Models;

namespace WCClient.Code.WeiXin
{
    /// <summary>
    /// 发送消息
    /// </summary>
    public delegate void OnTelsaRenMsgSentEventHandler(WXMsg msg, string uin);
}
