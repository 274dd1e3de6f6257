/*
 * Data record linking a visitor id to an istop value and an operator; the constructor stamps
 * settime with the current local time.
 */
using System;

namespace WCClient.Code.Models
{
    //客户消息置顶
    public class ChatTopItem
    {
        public string visitorid { get; set; }                    //访客
        public long istop { get; set; }
        public DateTime settime { get; set; }
        public int operatorid { get; set; }            //操作员
        public ChatTopItem()
        {
            settime = DateTime.Now;
        }
    }
}
