namespace WCClient.Code.WeiXin
{
    /// <summary>
    /// 登录成功
    /// </summary>
    public delegate void OnTelsaRenLoginSuccessHandler();
}
