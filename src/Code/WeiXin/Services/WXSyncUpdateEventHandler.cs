namespace WCClient.Code.WeiXin.Services
{
    /// <summary>
    /// 联系人同步更新
    /// </summary>
    public delegate void WXSyncUpdateEventHandler();
}
