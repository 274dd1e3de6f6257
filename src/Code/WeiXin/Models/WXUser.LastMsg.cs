/*
 * Gives conversation-list data for a user from its most recent message, and wraps a message queue
 * in locked helpers. ChatUser returns a new WXUser with copied profile fields plus LastMsg and
 * LastTicks, both taken from GetLastMsgFromAll. GetLastMsg and GetLastTicks work out those same
 * two values on demand. The three private helpers all lock _syncRoot, so enqueue, count and
 * dequeue never interleave.
 */
using System;
using System.Linq;

namespace WCClient.Code.WeiXin.Models
{
    public partial class WXUser
    {
        // 会话列表用：最后一条消息的文字与时间
        public string LastMsg { get; set; }
        public long LastTicks { get; set; }

        /// <summary>
        /// Each read builds a new object, so edits to the result don't reach this user; with no
        /// last message, LastMsg stays null and LastTicks stays 0.
        /// </summary>
        public WXUser ChatUser
        {
            get
            {
                WXUser chatUser = new WXUser();
                chatUser.Category = this.Category;
                chatUser.DisplayName = this.DisplayName;
                chatUser.Owner = this.Owner;
                chatUser.Province = this.Province;
                chatUser.PYQuanPin = this.PYQuanPin;
                chatUser.RemarkPYQuanPin = this.RemarkPYQuanPin;
                chatUser.Seq = this.Seq;
                chatUser.delflag = this.delflag;
                chatUser.IconStr = this.IconStr;
                chatUser.Sex = this.Sex;
                chatUser.City = this.City;
                chatUser.Alias = this.Alias;
                chatUser.Uin = this.Uin;
                chatUser.UserName = this.UserName;
                chatUser.NickName = this.NickName;
                chatUser.RemarkName = this.RemarkName;
                chatUser.Remark = this.Remark;
                chatUser.Signature = this.Signature;

                WXMsg lastMsg = this.GetLastMsgFromAll();
                bool hasMsg = lastMsg != null;
                if (hasMsg)
                {
                    chatUser.LastMsg = Convert.ToString(lastMsg.GetContent(60, this.UserName));
                    chatUser.LastTicks = lastMsg.Time.Ticks;
                }
                return chatUser;
            }
        }

        public string GetLastMsg()
        {
            var lastMsg = GetLastMsgFromAll();
            string lastMsgContent;
            if (lastMsg != null)
                lastMsgContent = (string)lastMsg.GetContent(60, this.UserName);
            else
                lastMsgContent = string.Empty;
            return lastMsgContent;
        }

        public long GetLastTicks()
        {
            WXMsg lastMsg = this.GetLastMsgFromAll();
            bool hasMsg = lastMsg != null;
            // The -1 is always replaced by one of the two branches below.
            long lastTicks = -1;
            if (hasMsg)
            {
                lastTicks = lastMsg.Time.Ticks;
            }
            else
            {
                // With no message the current time is returned, so such a user looks as if it were
                // active just now.
                lastTicks = DateTime.Now.Ticks;
            }
            return lastTicks;
        }

        private void _Enqueue(WXMsg msg)
        {
            lock (_syncRoot)
            {
                // Contains compares against each queued item, so a message already waiting is not
                // added twice.
                if (!_msgQueue.Contains(msg))
                {
                    _msgQueue.Enqueue(msg);
                }
            }
        }

        private int _GetCount()
        {
            lock (_syncRoot)
            {
                // The count can change as soon as the lock is released.
                return _msgQueue.Count;
            }
        }

        private WXMsg _Dequeue()
        {
            lock (_syncRoot)
            {
                // An empty queue gives null here instead of Queue.Dequeue throwing
                // InvalidOperationException.
                if (_msgQueue.Count <= 0)
                {
                    return null;
                }
                return _msgQueue.Dequeue();
            }
        }
    }
}
