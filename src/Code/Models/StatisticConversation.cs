namespace WCClient.Code.Models
{
    /// <summary>
    /// 会话统计（按时间段）
    /// </summary>
    public class StatisticConversation
    {
        public string time { get; set; }
        public int vcount { get; set; }
        public int validchat { get; set; }
        public int invalidcount { get; set; }
        public int avgspan { get; set; }
    }
}
