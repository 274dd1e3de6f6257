namespace WCClient.Code.WeiXin.Models
{
    /// <summary>
    /// 联系人自身资料更新
    /// </summary>
    public delegate void SelfUpdateEventHandler(WXUser user);
}
