namespace WCClient.Code.Models
{
    /// <summary>
    /// 转接统计（按操作员）
    /// </summary>
    public class StatisticsTransferItem
    {
        public int transferchat { get; set; }
        public int transferedchat { get; set; }
        public int transferoutsession { get; set; }
        public string transferoutrate { get; set; }
    }
}
