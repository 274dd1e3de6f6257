namespace WCClient.Code.WeiXin
{
    /// <summary>
    /// 退出账号
    /// </summary>
    public delegate void OnTelsaRenLogoutHandler(string reason);
}
