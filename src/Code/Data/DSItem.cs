using System;

namespace WCClient.Code.Data
{
    /// <summary>
    /// 调度服务返回的账号服务器信息（本地缓存一份）
    /// </summary>
    public class DSItem
    {
        public int accountid { get; set; }
        public string host { get; set; }
        public string clienthost { get; set; }
        public string updateurl { get; set; }
        public string statichost { get; set; }
        public int ssl { get; set; }
        public int version { get; set; }
        public int owned { get; set; }
        /// <summary>
        /// 缓存时间
        /// </summary>
        public DateTime createtime { get; set; }
    }
}
