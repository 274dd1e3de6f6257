namespace WCClient.Code.Models
{
    using System;

    /// <summary>
    /// 历史访问轨迹（本地历史库 htrack 表的一行）
    /// </summary>
    public class HTrackItem
    {
        public string trackid { get; set; }
        public long sessionid { get; set; }
        public string visitorid { get; set; }
        public DateTime createtime { get; set; }
        public string pagerefer { get; set; }
        public string pagetitle { get; set; }
        public string pageurl { get; set; }
        public int accessway { get; set; }
        public string ip { get; set; }
        public string iplocation { get; set; }
        public int visitway { get; set; }
        public string searchkey { get; set; }
        public string searchengine { get; set; }
        public int sessiontype { get; set; }
    }
}
