using System;

namespace WCClient.Code.Models
{
    /// <summary>
    /// 邀请活动
    /// </summary>
    public class InviteActMsg
    {
        /// <summary>
        /// 活动时间
        /// </summary>
        public DateTime acttime { get; set; }

        /// <summary>
        /// 活动人数
        /// </summary>
        public int actcount { get; set; }
    }
}
