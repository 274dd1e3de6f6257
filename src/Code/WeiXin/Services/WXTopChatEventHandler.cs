namespace WCClient.Code.WeiXin.Services
{
    /// <summary>
    /// 置顶会话
    /// </summary>
    public delegate void WXTopChatEventHandler();
}
