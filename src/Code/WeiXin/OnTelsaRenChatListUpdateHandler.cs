namespace WCClient.Code.WeiXin
{
    /// <summary>
    /// 会话列表更新
    /// </summary>
    public delegate void OnTelsaRenChatListUpdateHandler();
}
