namespace WCClient.Code.Models
{
    /// <summary>
    /// 系统通知(消息中心 message.aspx 返回的 msg 列表项)
    /// </summary>
    public class NotificationItem
    {
        /// <summary>
        /// 通知编号
        /// </summary>
        public string id { get; set; }

        /// <summary>
        /// 是否已读：0 未读，1 已读
        /// </summary>
        public int read { get; set; }
    }
}
