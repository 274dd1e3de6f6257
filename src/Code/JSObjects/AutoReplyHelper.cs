using System.Collections.Generic;

namespace WCClient.Code.JSObjects
{
    /// <summary>
    /// 已开启的自动回复规则
    /// </summary>
    public static class AutoReplyHelper
    {
        /// <summary>
        /// 按规则 id 记录正在运行的规则
        /// </summary>
        public static readonly Dictionary<long, RuningData> Runing = new Dictionary<long, RuningData>();

        /// <summary>
        /// 开启自动回复
        /// </summary>
        public static void StartAutoReply(RuningData data)
        {
            lock (Runing)
            {
                Runing[data.issid] = data;
            }
        }
    }
}
