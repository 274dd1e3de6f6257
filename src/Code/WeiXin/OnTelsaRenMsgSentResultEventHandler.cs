using WCClient.Code.WeiXin.Models;

namespace WCClient.Code.WeiXin
{
    /// <summary>
    /// 服务器发送回来的消息发送结果
    /// </summary>
    public delegate void OnTelsaRenMsgSentResultEventHandler(WXMsg msg, int status, string uin);
}
