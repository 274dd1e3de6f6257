namespace WCClient.Code.Models
{
    /// <summary>
    /// 会话分组信息。
    /// </summary>
    public class SessionGroup
    {
        /// <summary>
        /// ID。
        /// </summary>
        public string id { set; get; }

        /// <summary>
        /// 标签。
        /// </summary>
        public string tags { set; get; }

        /// <summary>
        /// 可添加标签。
        /// </summary>
        public string addtags { set; get; }

        /// <summary>
        /// No defaults are set here, so all three strings stay null until assigned.
        /// </summary>
        public SessionGroup()
        {
        }
    }
}
