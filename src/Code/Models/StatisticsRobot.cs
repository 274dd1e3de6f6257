namespace WCClient.Code.Models
{
    /// <summary>
    /// 机器人接待统计（按时间段）
    /// </summary>
    public class StatisticsRobot
    {
        public string time { get; set; }
        public int visitorcount { get; set; }
        public int chatcount { get; set; }
        public int validcustom { get; set; }
        public int newdialogue { get; set; }
        public int olddialogue { get; set; }
    }
}
