namespace WCClient.Code
{
    /// <summary>
    /// 当前选中的会话类别
    /// </summary>
    public enum EnumSelectedKind
    {
        visitor,
        wchat,
        wfriend,
        wuser,
        colleague,
        cloud,
        warning,
        telephone,
        tele_callin,
        tele_callout,
        pc_shake,
        pelmelor_custom
    }
}
