/*
 * Data record for an IP blacklist entry, holding the range bounds both as strings and as long
 * values alongside operator, timestamps and expiry fields.
 */
using System;

namespace WCClient.Code.Models
{
    //IP黑名单
    public class IPBlackItem
    {
        public long id { get; set; }
        public int operatorid { get; set; }          //操作员
        public long ticks { get; set; }           //更新时间
        public DateTime createtime { get; set; }     //创建时间
        public string ipsstart { get; set; }            //ip开始字符串
        public string ipsend { get; set; }            //ip结束字符串
        public long iplstart { get; set; }            //ip起始ip
        public long iplend { get; set; }            //ip结束ip
        public DateTime expiretime { get; set; }
        public int expirekind { get; set; }
        public IPBlackItem()
        {
            // Each stamp reads DateTime.Now separately, so ticks, counted in 100-nanosecond units,
            // and createtime can differ slightly.
            ticks = DateTime.Now.Ticks;
            createtime = DateTime.Now;
        }
    }
}
