using WCClient.Code.WeiXin.Models;

namespace WCClient.Code.WeiXin.Services
{
    /// <summary>
    /// 同步到新消息
    /// </summary>
    public delegate void WXSyncEventHandler(string userName, WXMsg msg);
}
