namespace WCClient.Code.Models
{
    using System;

    /// <summary>
    /// 会话（在线会话缓存 ChatSession 的模型，按 visitorid 存取）
    /// </summary>
    public class SessionItem
    {
        public long id { get; set; }
        public long sessionid { get; set; }
        public string visitorid { get; set; }
        public string visitorname { get; set; }
        public long talktime { get; set; }
        public int tstate { get; set; }
        public DateTime lastaccesstime { get; set; }
        public int accessway { get; set; }
        public string status { get; set; }
        public long operatorid { get; set; }
        public long currentoperatorid { get; set; }
        public long transferid { get; set; }
        public long istop { get; set; }
        public string appid { get; set; }
        public string appname { get; set; }
        public string openid { get; set; }
        public string nickname { get; set; }
        public int sex { get; set; }
        public string province { get; set; }
        public string city { get; set; }
        public int contacttype { get; set; }
        public int paytypeinit { get; set; }
        public int BindState { get; set; }
        public int ChatType { get; set; }
        public int ChannelType { get; set; }
        public int Kind { get; set; }
        public int SessionType { get; set; }
        public int SessionStatus { get; set; }
        public string UserName { get; set; }
        public string WXID { get; set; }
        public string CustomerName { get; set; }
        public string Phone { get; set; }
        public string Email { get; set; }
        public string QQ { get; set; }
        public string WeChat { get; set; }
        public string Remark { get; set; }
        public long from { get; set; }
        public long user { get; set; }
        public string userId { get; set; }
        public int platformId { get; set; }
        public string platformName { get; set; }
        public string srcData { get; set; }
        public long departmentId { get; set; }
    }
}
