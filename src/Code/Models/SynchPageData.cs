using System.Collections.Generic;

namespace WCClient.Code.Models
{
    /// <summary>
    /// Holds the pieces of one page synchronization result; any of the collections may be null, and
    /// IsEmpty treats a null list and an empty list alike.
    /// </summary>
    public class SynchPageData
    {
        public List<SessionItem> sessions { get; set; }

        public List<UnreadMessage> unreads { get; set; }

        public List<OperatorItem> operators { get; set; }
        public SessionItem CurrentSession { get; set; }
        public List<MessageItem> Messages { get; set; }

        public List<TmpTrackItem> Tracks { get; set; }
        /// <summary>
        /// True only when every list is null or has no items and CurrentSession is null; for
        /// example, a single unread entry with everything else null makes it false.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                if (this.sessions != null && this.sessions.Count > 0)
                {
                    return false;
                }

                if (this.unreads != null && this.unreads.Count > 0)
                {
                    return false;
                }

                if (this.operators != null && this.operators.Count > 0)
                {
                    return false;
                }

                // CurrentSession counts as content whenever it is set, with no check of its own
                // fields.
                if (this.CurrentSession != null)
                {
                    return false;
                }

                if (this.Messages != null && this.Messages.Count > 0)
                {
                    return false;
                }

                if (this.Tracks != null && this.Tracks.Count > 0)
                {
                    return false;
                }

                return true;
            }
        }
    }
}
