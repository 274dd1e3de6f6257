namespace WCClient.Code.Models
{
    /// <summary>
    /// 留言
    /// </summary>
    public class LeaveMessageItem
    {
        public long id { get; set; }
        public string customid { get; set; }
        public string visitorid { get; set; }
        public string visitorname { get; set; }
        public int accessway { get; set; }
        public string appid { get; set; }
        public string appname { get; set; }
        public string openid { get; set; }
        public string nickname { get; set; }
        public int sex { get; set; }
        public string province { get; set; }
        public string city { get; set; }
        public string notes { get; set; }
        public int status { get; set; }
    }
}
