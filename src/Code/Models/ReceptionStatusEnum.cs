namespace WCClient.Code.Models
{
    /// <summary>
    /// 接待统计的会话状态筛选
    /// </summary>
    public enum ReceptionStatusEnum
    {
        ALL,
        RECEPTIONED,
        ALLENDED
    }
}
