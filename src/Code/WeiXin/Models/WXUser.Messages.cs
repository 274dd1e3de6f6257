/*
 * Keeps a per-contact message history for WXUser, and derives display names and a contact type.
 * Messages live in _messages, guarded by the reader-writer lock _msgLock, and _msgIds records the
 * MsgIds already seen so duplicates are rejected. AddMsgToALL appends a message and caps the list
 * at 80 entries. It also evicts the images of dropped messages from GlobalHelper.MsgImages and
 * forwards a reduced copy to GlobalContext.AddToCacheMsgs. Readers take the read lock, and
 * GetMsgFromAll hands out a copy so callers can iterate without holding it.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading;
using WCClient.Code.Common;
using WCClient.Code.WeiXin.Services;

namespace WCClient.Code.WeiXin.Models
{
    public partial class WXUser
    {
        #region 属性
        /// <summary>
        /// 用于需要UIN的地方，例如 [@@] 回复消息
        /// </summary>
        public string UinUserName
        {
            get
            {
                // Prefers NickName, then Alias, and falls back to a fixed placeholder text when
                // both are null, empty or whitespace.
                string res;
                if (string.IsNullOrWhiteSpace(this.NickName) == false)
                {
                    res = this.NickName;
                }
                else if (string.IsNullOrWhiteSpace(this.Alias) == false)
                {
                    res = this.Alias;
                }
                else
                {
                    res = "{名字与微信号都不存在！}";
                }
                return res;
            }
        }
        /// <summary>
        /// 可用于 [@@] 符号回复消息时，在界面上区分相同的 [@@] ，例如：
        /// 两个人名字微信号都相同，可用序号加以区分他们：
        ///     [@@] 小明1 
        ///     [@@] 小明2 
        ///     [@@] 小明3
        /// </summary>
        public string UinUserNameSeq
        {
            get
            {
                // Uses the same fallback order as UinUserName with Seq appended directly, so a
                // contact named 小明 with Seq 2 yields 小明2. The empty-string concatenation adds
                // nothing.
                string res;
                if (string.IsNullOrWhiteSpace(this.NickName) == false)
                {
                    res = NickName + "" + Seq.ToString();
                }
                else if (string.IsNullOrWhiteSpace(this.Alias) == false)
                {
                    res = Alias + "" + Seq.ToString();
                }
                else
                {
                    res = "{名字与微信号都不存在！}" + "" + Seq.ToString();
                }
                return res;
            }
        }

        private string category;
        private string remark;
        private string tags;
        private bool isChecked;

        public string Category
        {
            get
            {
                return category;
            }
            set
            {
                category = value;
            }
        }
        public string Remark
        {
            get
            {
                return remark;
            }
            set
            {
                // Setting Remark notifies selfUpdateHandler with this user, unlike Category and
                // IsChecked, which only store the value.
                remark = value;
                if (selfUpdateHandler != null)
                    selfUpdateHandler(this);
            }
        }

        public string Tags
        {
            get
            {
                return tags;
            }
            set
            {
                // Tags notifies the same handler as Remark whenever it is assigned, even if the
                // value is unchanged.
                tags = value;
                if (selfUpdateHandler != null)
                    selfUpdateHandler(this);
            }
        }

        /// <summary>
        /// 0 -普通人
        /// 1 -群
        /// 2 -公众号
        /// </summary>
        public int UserTag
        {
            get
            {
                // The group test comes first. A UserName containing "@chatroom", or any loaded
                // group member, gives 1 even if isBrandContact is set, and only after that does
                // isBrandContact give 2.
                int r = 0;
                if (UserName.Contains("@chatroom") == true || GroupMembers.Count > 0)
                {
                    r = 1;
                }
                else if (isBrandContact)
                {
                    r = 2;
                }
                else
                {
                    r = 0;
                }
                return r;
            }
        }
        #endregion

        #region 字段
        public bool IsChecked
        {
            get
            {
                return isChecked;
            }
            set
            {
                isChecked = value;
            }
        }
        #endregion

        /// <summary>
        /// 获取消息总个数
        /// </summary>
        /// <returns></returns>
        public int GetAllMsgCount()
        {
            try
            {
                // The try/finally releases the read lock on every return path.
                _msgLock.EnterReadLock();
                return _messages.Count;
            }
            finally
            {
                this._msgLock.ExitReadLock();
            }
        }

        /// <summary>
        /// 删除一条消息
        /// </summary>
        /// <param name="svrmsgId"></param>
        /// <returns></returns>
        public bool RemoveMsgFromAll(string svrmsgId)
        {
            bool res = false;
            try
            {
                // Holds the MsgId of the removed message so _msgIds can be updated after the write
                // lock is released.
                string msgContent = string.Empty;
                this._msgLock.TryEnterWriteLock(-1);
                try
                {
                    if (this._messages.Count != 0)
                    {
                        for (int i = 0; i < this._messages.Count; i++)
                        {
                            // Only the first message whose SvrMsgId compares equal is removed, and
                            // the loop stops there.
                            if (this._messages[i].SvrMsgId.CompareTo(svrmsgId) == 0)
                            {
                                msgContent = this._messages[i].MsgId;
                                this._messages.RemoveAt(i);
                                break;
                            }
                        }
                    }
                }
                finally
                {
                    this._msgLock.ExitWriteLock();
                }
                // Returns true only when a matching message with a non-blank MsgId was found; a
                // miss, or a logged exception, leaves the result false. Dropping the id from
                // _msgIds lets a message with that MsgId be added again later.
                if (!string.IsNullOrWhiteSpace(msgContent))
                {
                    _msgIds.Remove(msgContent);
                    res = true;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("RemoveMsgFromAll:" + ex.ToString());
            }
            return res;
        }

        /// <summary>
        /// 将一条消息添加到个人消息中
        /// </summary>
        /// <param name="msg"></param>
        public void AddMsgToALL(WXMsg msg)
        {
            try
            {
                this._msgLock.TryEnterWriteLock(-1);
                // A MsgId already in _msgIds is ignored, so repeated delivery neither grows the
                // list nor reaches the cache.
                if (!_msgIds.Contains(msg.MsgId))
                {
                    this._msgIds.Add(msg.MsgId);
                    this._messages.Add(msg);
                    // The list is capped at 80 entries by dropping the oldest. For example, adding
                    // the 81st message gives count 1 and removes index 0.
                    int count = this._messages.Count - 80;
                    if (count > 0)
                    {
                        while (count > 0)
                        {
                            count--;
                            string imgFileId = this._messages[0].MsgId;
                            int kind = this._messages[0].Kind;
                            this._messages.RemoveAt(0);
                            // For these kinds, the dropped message's MsgId is also removed from
                            // the shared GlobalHelper.MsgImages, which is locked on itself while
                            // it is changed.
                            if (kind == 3 || kind == 34 || kind == 43 || kind == 47 || kind == 49 || kind == 62)
                            {
                                lock (GlobalHelper.MsgImages)
                                {
                                    if (GlobalHelper.MsgImages.ContainsKey(imgFileId))
                                    {
                                        GlobalHelper.MsgImages.Remove(imgFileId);
                                    }
                                }
                            }
                        }
                    }
                    // The cache item copies the message fields plus the owner, this user's names
                    // and the operator from WeiXinApp; path is left empty.
                    CacheMsgItem cacheMsgItem = new CacheMsgItem();
                    cacheMsgItem.msgid = msg.MsgId;
                    cacheMsgItem.date = msg.Date;
                    cacheMsgItem.content = msg.Content;
                    cacheMsgItem.kind = msg.Kind;
                    cacheMsgItem.msgsubkind = msg.AppMsgType;
                    cacheMsgItem.owner = Owner;
                    cacheMsgItem.path = "";
                    cacheMsgItem.nickname = this.NickName;
                    cacheMsgItem.displayname = this.DisplayName;
                    cacheMsgItem.islocalmsg = msg.IsLocalMsg;
                    cacheMsgItem.OperatorID = WeiXinApp.OperatorID;
                    cacheMsgItem.OperatorName = WeiXinApp.UserName;
                    cacheMsgItem.coworker = msg.Coworker;
                    cacheMsgItem.time = msg.Time;
                    // For local messages with a coworker, [CQ:at,qq=...] markers holding 5 to 14
                    // digits are stripped and doubled carriage returns are collapsed. The loop
                    // only acts as an any-match test, since its first pass replaces every marker
                    // and breaks.
                    if (cacheMsgItem.islocalmsg == 1 && string.IsNullOrWhiteSpace(msg.Coworker) == false)
                    {
                        var matches = Regex.Matches(cacheMsgItem.content, @"\[CQ:at,qq=\d{5,14}\]", RegexOptions.IgnoreCase);
                        foreach (Match item in matches)
                        {
                            cacheMsgItem.content = Regex.Replace(msg.Content, @"\[CQ:at,qq=\d{5,14}\]", "", RegexOptions.IgnoreCase);
                            cacheMsgItem.content = cacheMsgItem.content.Replace("\r\r", "\r");
                            break;
                        }
                    }
                    // What content is kept depends on kind. Kind 1 keeps it, and kinds 10000 and
                    // 10002 lose img tags followed by CRLF. Kind 3 keeps it only when
                    // util.IsStaffAssist accepts the original content, kind 49 with AppMsgType
                    // 2000 keeps it, and all other kinds are blanked.
                    if (cacheMsgItem.kind == 1)
                    {
                    }
                    else if (cacheMsgItem.kind == 10000 || cacheMsgItem.kind == 10002)
                    {
                        cacheMsgItem.content = Regex.Replace(cacheMsgItem.content, "<img.*?>\r\n", "", RegexOptions.IgnoreCase);
                    }
                    else if (cacheMsgItem.kind == 3)
                    {
                        if (!util.IsStaffAssist(msg.Content))
                        {
                            cacheMsgItem.content = "";
                        }
                    }
                    else if (cacheMsgItem.kind != 49 || cacheMsgItem.msgsubkind != 2000)
                    {
                        cacheMsgItem.content = "";
                    }
                    GlobalContext.AddToCacheMsgs(cacheMsgItem);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed, and the finally exits the write lock either
                // way.
                LogHelper.Log("AddMsgToALL:" + ex.ToString());
            }
            finally
            {
                this._msgLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// 获取所有消息
        /// </summary>
        /// <returns></returns>
        public List<WXMsg> GetMsgFromAll()
        {
            try
            {
                _msgLock.EnterReadLock();
                // Returns a new list, so callers can enumerate it after the lock is released while
                // writers keep changing _messages.
                return new List<WXMsg>(_messages);
            }
            finally
            {
                this._msgLock.ExitReadLock();
            }
        }

        /// <summary>
        /// 获取最后一条消息
        /// </summary>
        /// <returns></returns>
        public WXMsg GetLastMsgFromAll()
        {
            WXMsg wxMsg;
            try
            {
                _msgLock.EnterReadLock();
                // Yields null when the history is empty.
                wxMsg = ((_messages.Count > 0) ? _messages[_messages.Count - 1] : null);
            }
            finally
            {
                this._msgLock.ExitReadLock();
            }
            return wxMsg;
        }
        /// <summary>
        /// 获取用户发出的最后一条消息，并且不能是 群成员变更消息
        /// </summary>
        /// <returns></returns>
        public WXMsg GetLastSendMsgFromAll()
        {
            WXMsg wxMsg = null;
            try
            {
                _msgLock.EnterReadLock();
                // Walks from newest to oldest, skipping local messages (IsLocalMsg == 1) and kind
                // 10000 as noted below. Returns null if nothing qualifies.
                int index = _messages.Count - 1;
                while (index >= 0)
                {
                    var msg = _messages[index];
                    if (msg.IsLocalMsg != 1)
                    {
                        //群成员变动（邀请进群，移除）
                        //群内修改群名称”（您修改群名为“）
                        //修改群公告“修改群名称”
                        if (_messages[index].Kind != 10000)
                        {
                            wxMsg = _messages[index];
                            break;
                        }
                    }
                    index--;
                }
            }
            finally
            {
                this._msgLock.ExitReadLock();
            }
            return wxMsg;
        }

        /// <summary>
        /// 获取所有的未读消息
        /// </summary>
        /// <returns></returns>
        public List<WXMsg> GetUnReadMsgs()
        {
            List<WXMsg> lstUnRead = new List<WXMsg>();

            try
            {
                _msgLock.EnterReadLock();
                foreach (WXMsg wxMsg in _messages)
                {
                    // Only kind 1 messages count as unread, and GetUnReadMsgsCount applies the
                    // same test so the list and the count agree.
                    if (wxMsg.Kind == 1 && !wxMsg.Readed)
                    {
                        lstUnRead.Add(wxMsg);
                    }
                }
            }
            finally
            {
                this._msgLock.ExitReadLock();
            }

            return lstUnRead;
        }
        /// <summary>
        /// 获取未读的消息的数量
        /// </summary>
        /// <returns></returns>
        public int GetUnReadMsgsCount()
        {
            int res = 0;

            try
            {
                _msgLock.EnterReadLock();
                foreach (WXMsg item in _messages)
                {
                    if (item.Kind == 1 && !item.Readed)
                    {
                        res++;
                    }
                }
            }
            finally
            {
                this._msgLock.ExitReadLock();
            }

            return res;
        }
        /// <summary>
        /// 获取某一条消息
        /// </summary>
        /// <param name="msgid"></param>
        /// <returns></returns>
        public WXMsg GetMsg(string msgid)
        {
            try
            {
                _msgLock.EnterReadLock();
                // Returns the first message whose MsgId compares equal, or null; the finally still
                // releases the lock on these early returns.
                if (_messages.Count == 0)
                {
                    return null;
                }
                foreach (WXMsg wxMsg2 in _messages)
                {
                    if (wxMsg2.MsgId.CompareTo(msgid) == 0)
                    {
                        return wxMsg2;
                    }
                }
            }
            finally
            {
                this._msgLock.ExitReadLock();
            }
            return null;
        }

        /// <summary>
        /// Backing delegate for MsgSent, changed only through the accessors below.
        /// </summary>
        private MsgSentEventHandler msgSentHandler;

        public event MsgSentEventHandler MsgSent
        {
            add
            {
                // Lock-free add: the new list is combined from a snapshot and published only if
                // msgSentHandler still holds that snapshot. If another thread changed it first,
                // CompareExchange returns the newer value and the loop retries with it.
                MsgSentEventHandler current = msgSentHandler;
                MsgSentEventHandler previous;
                do
                {
                    previous = current;
                    MsgSentEventHandler combined = (MsgSentEventHandler)Delegate.Combine(previous, value);
                    current = Interlocked.CompareExchange(ref msgSentHandler, combined, previous);
                }
                while ((object)current != (object)previous);
            }
            remove
            {
                // Remove uses the same retry loop, and Delegate.Remove returns the list unchanged
                // when value is not subscribed.
                MsgSentEventHandler current = msgSentHandler;
                MsgSentEventHandler previous;
                do
                {
                    previous = current;
                    MsgSentEventHandler reduced = (MsgSentEventHandler)Delegate.Remove(previous, value);
                    current = Interlocked.CompareExchange(ref msgSentHandler, reduced, previous);
                }
                while ((object)current != (object)previous);
            }
        }
    }
}
