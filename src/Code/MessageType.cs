namespace WCClient.Code
{
    /// <summary>
    /// 消息内容类型
    /// </summary>
    public enum MessageType
    {
        Text,
        Image,
        Sys,
        Member,
        MM_DATA_TEXT,
        MM_DATA_FORM,
        MM_DATA_IMG,
        MM_DATA_VOICEMSG,
        MM_DATA_VIDEO,
        MM_DATA_FILE,
        MM_DATA_BUSINESSCARD,
        MM_DATA_WX_FRIEND,
        MM_DATA_WX_MSGLINK,
        MM_DATA_WX_PUBLIC_WEBLINK,
        MM_DATA_XML_TFBANK,
        MM_DATA_APP_CHAT,
        MM_DATA_MONEY_PAY
    }
}
