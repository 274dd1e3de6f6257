using WCClient.Code.WeiXin.Models;

namespace WCClient.Code.WeiXin
{
    /// <summary>
    /// 收到消息
    /// </summary>
    public delegate void OnTelsaRenMsgRecvedEventHandler(WXMsg msg, string uin);
}
