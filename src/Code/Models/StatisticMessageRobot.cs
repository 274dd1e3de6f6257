namespace WCClient.Code.Models
{
    /// <summary>
    /// 机器人消息统计
    /// </summary>
    public class StatisticMessageRobot
    {
        public int directcount { get; set; }
        public int unknowncount { get; set; }
        public int answercount { get; set; }
    }
}
