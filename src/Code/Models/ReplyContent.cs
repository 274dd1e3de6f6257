/*
 * Groups reply types and reply items with two integer update values.
 */
namespace WCClient.Code.Models
{
    using System.Collections.Generic;

    public class ReplyContent
    {
        public List<ReplyTypeItem> ReplyTypeList;
        public List<ReplyItem> ReplyItemList;
        public int ReplyUpdate { get; set; }

        public int ReplyTypeUpdate { get; set; }

        public ReplyContent() 
        {
            // Both lists start empty, never null, so callers can add immediately.
            this.ReplyItemList = new List<ReplyItem>();
            this.ReplyTypeList = new List<ReplyTypeItem>();
        }
    }
}
