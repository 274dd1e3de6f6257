namespace WCClient.Code
{
    /// <summary>
    /// 操作日志：模块
    /// </summary>
    public enum EnumActionModule
    {
        szzx,
        tjbb,
        lsdh,
        lsfw,
        gdgl,
        hdpt,
        khgl
    }
}
