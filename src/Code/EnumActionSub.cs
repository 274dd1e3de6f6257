namespace WCClient.Code
{
    /// <summary>
    /// 操作日志：子操作
    /// </summary>
    public enum EnumActionSub
    {
        add,
        update,
        delete,
        export,
        star,
        sessionnote,
        workneworder
    }
}
