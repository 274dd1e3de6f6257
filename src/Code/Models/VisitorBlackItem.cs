/*
 * Data record for a blacklisted visitor, keyed by visitor id with a name, operator, timestamps and
 * expiry fields; the constructor stamps both times from local now.
 */
using System;

namespace WCClient.Code.Models
{
    public class VisitorBlackItem
    {
        public long id { get; set; }
        public string visitorid { get; set; }
        public string name { get; set; }
        public int operatorid { get; set; }          //操作员
        public long ticks { get; set; }           //更新时间
        public DateTime createtime { get; set; }     //创建时间
        public DateTime expiretime { get; set; }
        public int expirekind { get; set; }
        public VisitorBlackItem()
        {
            ticks = DateTime.Now.Ticks;
            createtime = DateTime.Now;
        }
    }
}
