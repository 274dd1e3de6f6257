/*
 * Plain data holder for one group chat member, keyed by groupid and openid, whose join time is
 * filled when built.
 */
using System;

namespace WCClient.Code.Models
{
    public class GroupChatMemberItem
    {
        public GroupChatMemberItem()
        {
            // Local clock time at construction, so jointime is never left at DateTime.MinValue.
            jointime = DateTime.Now;
        }

        public long id { get; set; }
        public int groupid { get; set; }
        public string openid { get; set; }
        public string avatar { get; set; }
        public string nickname { get; set; }
        public string remark { get; set; }
        public DateTime jointime { get; set; }
        public int block { get; set; }
    }
}
