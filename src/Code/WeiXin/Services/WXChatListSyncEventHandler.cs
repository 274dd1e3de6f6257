namespace WCClient.Code.WeiXin.Services
{
    /// <summary>
    /// 会话列表同步
    /// </summary>
    public delegate void WXChatListSyncEventHandler();
}
