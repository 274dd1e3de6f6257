namespace WCClient.Code.WeiXin.Services
{
    /// <summary>
    /// 同步停止
    /// </summary>
    public delegate void WXSyncStopEventHandler();
}
