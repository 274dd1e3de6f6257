namespace WCClient.Code.WeiXin
{
    /// <summary>
    /// 有群聊天内容更新
    /// </summary>
    public delegate void OnTelsaRenChatUpdateEventHandler();
}
