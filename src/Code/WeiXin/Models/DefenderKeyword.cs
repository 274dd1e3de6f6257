using System;

namespace WCClient.Code.WeiXin.Models
{
    /// <summary>
    /// 关键词防护计数
    /// </summary>
    public class DefenderKeyword
    {
        public int count { get; set; }
        public DateTime lasttime { get; set; }
    }
}
