namespace WCClient.Code
{
    /// <summary>
    /// 操作员在线状态
    /// </summary>
    public enum EnumOperatorStatus
    {
        online,
        busy,
        leave,
        hide,
        offline
    }
}
