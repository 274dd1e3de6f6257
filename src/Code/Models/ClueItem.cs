namespace WCClient.Code.Models
{
    using System;

    /// <summary>
    /// 线索（SCRM 线索列表的一行，服务器 listMember 中的项）
    /// </summary>
    public class ClueItem
    {
        public string name { get; set; }
        public string phone { get; set; }
        public string pageurl { get; set; }
        public DateTime createtime { get; set; }
        public string country { get; set; }
        public string province { get; set; }
        public string city { get; set; }
        public long operatorid { get; set; }
        public int channel { get; set; }
        public int state { get; set; }
    }
}
