using System;

namespace WCClient.Code.WeiXin.Models
{
    /// <summary>
    /// 微信消息
    /// </summary>
    public class WXMsg
    {
        public string MsgId { get; set; }
        public string SvrMsgId { get; set; }
        public string LocalID { get; set; }
        public string LocalId { get; set; }
        public string FromUserName { get; set; }
        public string ToUserName { get; set; }
        public string GroupUser { get; set; }
        public string ChatroomName { get; set; }
        public int Type { get; set; }
        public int MsgType { get; set; }
        public int MType { get; set; }
        public int AppMsgType { get; set; }
        public int SubMsgType { get; set; }
        public int Kind { get; set; }
        public int Status { get; set; }
        public int Direction { get; set; }
        public int IsSend { get; set; }
        public int IsLocalMsg { get; set; }
        public string Content { get; set; }
        public string content { get; set; }
        public string Buffer { get; set; }
        public string Other { get; set; }
        public string ExtraInfo { get; set; }
        public string Coworker { get; set; }
        public string FileName { get; set; }
        public string FileSize { get; set; }
        public string MediaId { get; set; }
        public string Url { get; set; }
        public long PlayLength { get; set; }
        public long VoiceLength { get; set; }
        public long length { get; set; }
        public string from { get; set; }
        public string to { get; set; }
        public bool Readed { get; set; }
        public bool IsRead { get; set; }
        public bool IsProcessed { get; set; }
        public DateTime CreateTime { get; set; }
        public DateTime Time { get; set; }
        public DateTime Date { get; set; }
        public int StatusNotifyCode { get; set; }
        public string StatusNotifyUserName { get; set; }
        public RecommendMsg Recommend { get; set; }
        public RecommendMsg RecommendInfo { get; set; }
        /// <summary>
        /// 区分大小写比较的用户名
        /// </summary>
        public string CaseSensitive { get; set; }
        public int RobotType { get; set; }

        /// <summary>
        /// 消息的显示文字，最长 maxlength 个字
        /// </summary>
        public object GetContent(int maxlength, string self)
        {
            return GlobalHelper.GetMsgText(this, maxlength, self);
        }
    }
}
