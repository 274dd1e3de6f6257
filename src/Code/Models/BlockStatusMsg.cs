using System;

namespace WCClient.Code.Models
{
    /// <summary>
    /// 屏蔽状态
    /// </summary>
    public class BlockStatusMsg
    {
        /// <summary>
        /// 屏蔽状态
        /// </summary>
        public int block { get; set; }

        /// <summary>
        /// 到期类型
        /// </summary>
        public int expirekind { get; set; }

        /// <summary>
        /// 到期时间
        /// </summary>
        public DateTime expiretime { get; set; }
    }
}
