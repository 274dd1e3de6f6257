/*
 * Plain data holder for one group chat: names, notice, member count, creation and update stamps,
 * owner, app fields, QR code, auth string and integer state.
 */
using System;

namespace WCClient.Code.Models
{
    public class GroupChatItem
    {
        public long id { get; set; }
        public string name { get; set; }
        public string remark { get; set; }
        public string avatar { get; set; }
        public string notice { get; set; }
        public int members { get; set; }
        public DateTime createtime { get; set; }
        public int creater { get; set; }
        public DateTime updatetime { get; set; }
        public int modifier { get; set; }
        public int owner { get; set; }
        public string appid { get; set; }
        public string appname { get; set; }
        public string qrcode { get; set; }
        public string auth { get; set; }
        public int state { get; set; }

        /// <summary>
        /// Nothing in this class sets temp or tempview; callers fill them as needed.
        /// </summary>
        public string temp { get; set; }
        public string tempview { get; set; }

    }
}
