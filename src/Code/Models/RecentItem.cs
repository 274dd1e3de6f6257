/*
 * Holds one recent-entry record as plain settable properties covering a visitor, an app, a
 * location, the last message and visit times and counts. It has no behaviour apart from the
 * constructor, so callers fill every field themselves.
 */
namespace WCClient.Code.Models
{
    using System;

    public class RecentItem
    {
        public DateTime updatetime { get; set; }

        public string visitorid { get; set; }

        public int accessway { get; set; }

        public string visitorname { get; set; }

        public int vcount { get; set; }

        public int ocount { get; set; }

        public string other { get; set; }

        public int operatorid { get; set; }

        public int groupid { get; set; }

        public string avatar { get; set; }

        public string nickname { get; set; }

        public string appid { get; set; }

        public int apptype { get; set; }

        public int appkind { get; set; }

        public string appname { get; set; }

        public string openid { get; set; }

        public int sex { get; set; }

        public string country { get; set; }

        public string province { get; set; }

        public string city { get; set; }

        public DateTime lastmsgtime { get; set; }

        public string lastmsgcontent { get; set; }

        public int lastmsgcontenttype { get; set; }

        public string appdata { get; set; }

        public string appavatar { get; set; }

        public int visittimes { get; set; }

        public DateTime lastvisittime { get; set; }

        public DateTime firstvisittime { get; set; }

        public int oendchat { get; set; }

        public RecentItem() 
        {
            // Stamps the object with local time (DateTime.Now, not UTC) when it is created.
            // lastmsgtime, lastvisittime and firstvisittime are not set here, so until assigned
            // they read as DateTime.MinValue.
            this.updatetime = DateTime.Now;
        }
    }
}
