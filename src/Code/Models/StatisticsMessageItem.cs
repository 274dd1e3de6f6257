namespace WCClient.Code.Models
{
    /// <summary>
    /// 消息统计（按时间段）
    /// </summary>
    public class StatisticsMessageItem
    {
        public string time { get; set; }
        public int validchat { get; set; }
        public int msgcount { get; set; }
        public int vcount { get; set; }
        public int ocount { get; set; }
        public double avgmsgcount { get; set; }
        public double avgcustomcount { get; set; }
        public double avgoperatoridcount { get; set; }
    }
}
