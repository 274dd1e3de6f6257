namespace WCClient.Code.WeiXin.Services
{
    /// <summary>
    /// 本地数据同步完成
    /// </summary>
    public delegate void WXSyncLocalDataEventHandler(string uin);
}
