namespace WCClient.Code.Models
{
    using System;

    /// <summary>
    /// 历史数据同步标记（本地历史库 synmark 表的一行，每月一行）
    /// </summary>
    public class HistorySynMarkItem
    {
        public DateTime datamonth { get; set; }
        public int historynumber { get; set; }
        public int historyreadline { get; set; }
        public long historyticks { get; set; }
        public int editlogreadline { get; set; }
        public long editlogticks { get; set; }
        public int operatorlogreadline { get; set; }
        public long operatorlogticks { get; set; }
        public int replylogreadline { get; set; }
        public long replylogticks { get; set; }
    }
}
