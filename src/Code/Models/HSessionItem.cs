namespace WCClient.Code.Models
{
    using System;

    /// <summary>
    /// 历史会话（本地历史库 hsession 表的一行）
    /// </summary>
    public class HSessionItem
    {
        public long sessionid { get; set; }
        public string visitorid { get; set; }
        public string visitorname { get; set; }
        public DateTime sessionstarttime { get; set; }
        public int accessway { get; set; }
        public DateTime leavetime { get; set; }
        public DateTime firstvisittime { get; set; }
        public DateTime lastvisittime { get; set; }
        public int visittimes { get; set; }
        public int visitpages { get; set; }
        public string os { get; set; }
        public string resolution { get; set; }
        public string screenbitdepth { get; set; }
        public string timezone { get; set; }
        public string lng { get; set; }
        public string browser { get; set; }
        public string useragent { get; set; }
        public string ip { get; set; }
        public string iplocation { get; set; }
        public string ipexplain { get; set; }
        public int invitetimes { get; set; }
        public int refusetimes { get; set; }
        public long initiator { get; set; }
        public long receiver { get; set; }
        public string sitename { get; set; }
        public string pageurl { get; set; }
        public string pagetitle { get; set; }
        public string pagerefer { get; set; }
        public string searchkey { get; set; }
        public string chatpage { get; set; }
        public string chatpagetitle { get; set; }
        public string inviteoperators { get; set; }
        public string firstinviteoperator { get; set; }
        public string chatoperators { get; set; }
        public string firstchatoperator { get; set; }
        public int chatbegintype { get; set; }
        public int chatendtype { get; set; }
        public string memberid { get; set; }
        public string membername { get; set; }
        public string memberinfo { get; set; }
        public string other { get; set; }
        public string geographic { get; set; }
        public string trackcontent { get; set; }
        public int currentvisitpages { get; set; }
        public string chatmsgs { get; set; }
        public string scoremsgs { get; set; }
        public string scoreremark { get; set; }
        public string explainmsgs { get; set; }
        public int chaspan { get; set; }
        public DateTime chatendtime { get; set; }
        public int accesstime { get; set; }
        public int responsetime { get; set; }
        public int avgtime { get; set; }
        public int vcount { get; set; }
        public int ocount { get; set; }
        public int sessiontype { get; set; }
        public int evaluateid { get; set; }
        public string evaluateremark { get; set; }
        public string remark { get; set; }
        public string tags { get; set; }
        public long lastgroupid { get; set; }
        public DateTime chatstarttime { get; set; }
        public string customid { get; set; }
        public string lastoperator { get; set; }
        public int robotchated { get; set; }
        public int isdelete { get; set; }
        public int stayspan { get; set; }
        public int visitway { get; set; }
        public string pageurldomain { get; set; }
        public string pagereferdomain { get; set; }
        public string chatpagedomain { get; set; }
        public string appid { get; set; }
        public int apptype { get; set; }
        public string appname { get; set; }
        public string openid { get; set; }
        public int sex { get; set; }
        public string country { get; set; }
        public string province { get; set; }
        public string city { get; set; }
        public string avatar { get; set; }
        public string nickname { get; set; }
        public int appkind { get; set; }
        public int scored { get; set; }
        public int oscored { get; set; }
        public int firstchatoid { get; set; }
        public int firstchatgid { get; set; }
        public int refertype { get; set; }
        public string chatoperatorids { get; set; }
        public string inviteoperatorids { get; set; }
        public int scene { get; set; }
        public string ipv6 { get; set; }
        public string winfoid { get; set; }
        public int awake { get; set; }
        public string xst { get; set; }
        public DateTime createtime { get; set; }
        public string agentid { get; set; }
        /// <summary>
        /// 数据来源（历史库或临时库）
        /// </summary>
        public int datasource { get; set; }
    }
}
