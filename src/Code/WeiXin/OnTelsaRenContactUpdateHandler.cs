namespace WCClient.Code.WeiXin
{
    /// <summary>
    /// 好友列表更新
    /// </summary>
    public delegate void OnTelsaRenContactUpdateHandler();
}
