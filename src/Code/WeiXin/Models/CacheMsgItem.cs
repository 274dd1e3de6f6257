using System;

namespace WCClient.Code.WeiXin.Models
{
    /// <summary>
    /// 待写入本地的消息
    /// </summary>
    public class CacheMsgItem
    {
        public string msgid { get; set; }
        public DateTime date { get; set; }
        public DateTime time { get; set; }
        public string content { get; set; }
        public int kind { get; set; }
        public int msgsubkind { get; set; }
        public string owner { get; set; }
        public string path { get; set; }
        public string nickname { get; set; }
        public string displayname { get; set; }
        public int islocalmsg { get; set; }
        public string coworker { get; set; }
        public string OperatorID { get; set; }
        public string OperatorName { get; set; }
    }
}
