namespace WCClient.Code.WeiXin.Services
{
    /// <summary>
    /// 联系人资料更新
    /// </summary>
    public delegate void WXContactUpdateHandler();
}
