/*
 * A plain data holder with settable properties for identifiers, operator details, note text,
 * contact fields and integer type flags; it has no behavior beyond stamping its creation time on
 * construction.
 */
using System;
namespace WCClient.Code.Models
{
    public class LeaveMessageNoteItem
    {
        public LeaveMessageNoteItem()
        {
            // Uses local time, not UTC.
            createtime = DateTime.Now;
            // Ticks is copied once from createtime, so both start equal; assigning createtime
            // later does not update ticks.
            ticks = createtime.Ticks;
        }
        public long id { get; set; }
        public long messageid { get; set; }
        public DateTime createtime { get; set; }
        public long operatorid { get; set; }
        public string operatorname { get; set; }
        public string notes { get; set; }
        public long ticks { get; set; }
        public int isdel { get; set; }
        public string tel { get; set; }
        public string mobile { get; set; }
        public string email { get; set; }
        public string message { get; set; }
        public string remark { get; set; }
        public string subject { get; set; }
        public string contact { get; set; }
        public string address { get; set; }
        public string qq { get; set; }
        public string weixin { get; set; }
        public string other { get; set; }
        public int contenttype { get; set; }
        public int msgtype { get; set; }
    }
}
