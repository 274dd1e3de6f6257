namespace WCClient.Code.WeiXin.Services
{
    /// <summary>
    /// 聊天状态
    /// </summary>
    public enum ChatStatus
    {
        unknown,
        Instance,
        offline,
        Chatting,
        WechatChating,
        Overtime
    }
}
