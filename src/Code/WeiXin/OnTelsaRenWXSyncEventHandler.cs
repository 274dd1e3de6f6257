namespace WCClient.Code.WeiXin
{
    /// <summary>
    /// 有新消息通知
    /// </summary>
    public delegate void OnTelsaRenWXSyncEventHandler();
}
