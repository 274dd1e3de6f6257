namespace WCClient.Code.Models
{
    /// <summary>
    /// 接待统计（按时间段）
    /// </summary>
    public class StatisticsReceptionItem
    {
        public string time { get; set; }
        public int visitorcount { get; set; }
        public int chatcount { get; set; }
        public int msgcount { get; set; }
    }
}
