namespace WCClient.Code.WeiXin
{
    /// <summary>
    /// 登录失败
    /// </summary>
    public delegate void OnTelsaRenLoginFailHandler(string error);
}
