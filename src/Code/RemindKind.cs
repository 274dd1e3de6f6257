namespace WCClient.Code
{
    /// <summary>
    /// 提醒（提示音）类别
    /// </summary>
    public enum RemindKind
    {
        NewChat,
        NewMsg,
        NewVisitor,
        NewWait
    }
}
