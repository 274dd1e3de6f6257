namespace WCClient.Code.Models
{
    using System;

    /// <summary>
    /// 操作员登录/状态日志（本地历史库 operatorlog 表的一行）
    /// </summary>
    public class HOperatorStatusItem
    {
        public string operatorname { get; set; }
        public string ip { get; set; }
        public string iplocation { get; set; }
        public DateTime acttime { get; set; }
        public int status { get; set; }
        public int device { get; set; }
        public int trigger { get; set; }
        public string mac { get; set; }
        public string wxnickname { get; set; }
        public string qqnickname { get; set; }
    }
}
