namespace WCClient.Code.Models
{
    using System;

    /// <summary>
    /// 客户（本地 CRM 库 custom 表的一行，也是 CRM 缓存的模型）
    /// </summary>
    public class CustomItem
    {
        public string customid { get; set; }
        public int channel { get; set; }
        public string channelnote { get; set; }
        public string webid { get; set; }
        public string oaid { get; set; }
        public string oamark { get; set; }
        public string appid { get; set; }
        public string appmark { get; set; }
        public string wxid { get; set; }
        public string wxuin { get; set; }
        public string name { get; set; }
        public int age { get; set; }
        public int sex { get; set; }
        public string tel { get; set; }
        public string qq { get; set; }
        public string weixin { get; set; }
        public string weibo { get; set; }
        public string address { get; set; }
        public string email { get; set; }
        public string remark { get; set; }
        public string company { get; set; }
        public string os { get; set; }
        public string browser { get; set; }
        public string pageurl { get; set; }
        public string pagetitle { get; set; }
        public string pagerefer { get; set; }
        public string searchkey { get; set; }
        public string country { get; set; }
        public string province { get; set; }
        public string city { get; set; }
        public DateTime createtime { get; set; }
        public DateTime updatetime { get; set; }
        public long modifier { get; set; }
        public long owner { get; set; }
        public string shares { get; set; }
        public long groupid { get; set; }
        public string tags { get; set; }
        public long ticks { get; set; }
        public int isdel { get; set; }
        public string contact { get; set; }
        public string field1 { get; set; }
        public string field2 { get; set; }
        public string field3 { get; set; }
        public string field4 { get; set; }
        public string field5 { get; set; }
        public string field6 { get; set; }
        public string field7 { get; set; }
        public string field8 { get; set; }
        public string field9 { get; set; }
    }
}
