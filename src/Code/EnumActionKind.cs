namespace WCClient.Code
{
    /// <summary>
    /// 操作日志：操作类别
    /// </summary>
    public enum EnumActionKind
    {
        none,
        add,
        change,
        delete,
        szzx_kfyfz,
        szzx_feysz,
        szzx_qdjr,
        szzx_qyxx,
        szzx_jssz,
        szzx_zdhf,
        szzx_bq,
        szzx_kjhf,
        szzx_mgcgl,
        szzx_xqbd,
        szzx_dhzdfp,
        szzx_dhzdyq,
        hdpt_bd
    }
}
