/*
 * Part of WXUser covering group-member lookup and insertion, three events stored in private
 * delegate fields, and snapshot properties. The lookup methods and AddGroupMember share the
 * GroupMembers dictionary, which is keyed by UserName. AddGroupMember adds to it only for room
 * contacts. The nickname and keyword searches walk it in enumeration order and return the first
 * match.
 */
using System;
using System.Web;

namespace WCClient.Code.WeiXin.Models
{
    public partial class WXUser
    {
        /// <summary>
        /// Backing delegates for the three events below; the explicit add and remove accessors
        /// combine handlers into these fields and remove them.
        /// </summary>
        private MsgRecvedEventHandler msgRecvedHandler;
        private SelfUpdateEventHandler selfUpdateHandler;
        private MsgSentResultEventHandler msgSentResultHandler;

        public event MsgRecvedEventHandler MsgRecved
        {
            add { msgRecvedHandler += value; }
            remove { msgRecvedHandler -= value; }
        }

        public event SelfUpdateEventHandler SelfUpdate
        {
            add { selfUpdateHandler += value; }
            remove { selfUpdateHandler -= value; }
        }

        public event MsgSentResultEventHandler MsgSentResult
        {
            add { msgSentResultHandler += value; }
            remove { msgSentResultHandler -= value; }
        }

        public WXUser GetGroupMember(string username)
        {
            // Returns null for a null or empty key or an unknown key, so the dictionary indexer
            // never throws here.
            return (string.IsNullOrEmpty(username))
                ? null
                : (GroupMembers.ContainsKey(username))
                      ? GroupMembers[username]
                      : null;
        }

        public WXUser GetGroupMemberByNickName(string nickname)
        {
            if (string.IsNullOrEmpty(nickname)) return null;

            foreach (var user in GroupMembers)
            {
                // Matches on ShowName rather than NickName, using culture-sensitive CompareTo; the
                // first member whose ShowName compares equal wins.
                if (nickname.CompareTo(user.Value.ShowName) == 0)
                {
                    return user.Value;
                }
            }
            return null;
        }

        public WXUser SearchGroupMemberByKeyword(string kw)
        {
            foreach (var user in GroupMembers)
            {
                // Members without a ShowName are skipped. With an empty kw, IndexOf returns 0, so
                // the first member that has a ShowName is returned.
                if (string.IsNullOrEmpty(user.Value.ShowName)) continue;
                if (user.Value.ShowName.IndexOf(kw) > -1) return user.Value;
            }
            return null;
        }

        public void AddGroupMember(WXUser user)
        {
            // Members are added only when isRoomContact() returns true; for any other contact the
            // call does nothing.
            if (!isRoomContact()) return;
            if (user == null) return;
            if (string.IsNullOrEmpty(user.UserName)) return;
            // A duplicate UserName is ignored, so the first WXUser stored under that key is kept.
            if (!GroupMembers.ContainsKey(user.UserName)) GroupMembers.Add(user.UserName, user);
        }

        public UserItem SyncUser
        {
            get
            {
                // Builds a new UserItem on every read, copying profile fields but setting UserName
                // to an empty string.
                return new UserItem()
                           {
                               Owner = this.Owner,
                               Seq = this.Seq,
                               UserName = string.Empty,
                               NickName = this.NickName,
                               DisplayName = this.DisplayName,
                               Alias = this.Alias,
                               RemarkName = this.RemarkName,
                               Sex = this.Sex,
                               Signature = this.Signature,
                               City = this.City,
                               Province = this.Province,
                               PYQuanPin = this.PYQuanPin,
                               RemarkPYQuanPin = this.RemarkPYQuanPin,
                               UserTag = this.UserTag,
                               delflag = this.delflag,
                               Category=this.Category,
                           };
            }
        }

        public string SessionID
        {
            // Joins Owner with UserName after removing every "@chatroom". For example, Owner "a"
            // and UserName "@x@chatroom" give "a@x". A null UserName yields Owner alone.
            get { return this.Owner + (this.UserName ?? "").Replace("@chatroom", ""); }
        }

        public WXUser TmpUser
        {
            get
            {
                // Copies fields into a new WXUser, but GroupMembers is not among them.
                var tmpUser = new WXUser()
                           {
                               Owner = this.Owner,
                               CName = this.CName,
                               Uin = this.Uin,
                               UserName = this.UserName,
                               NickName = this.NickName,
                               Seq = this.Seq,
                               delflag = this.delflag,
                               DisplayName = this.DisplayName,
                               Alias = this.Alias,
                               RemarkName = this.RemarkName,
                               Sex = this.Sex,
                               Signature = this.Signature,
                               City = this.City,
                               Province = this.Province,
                               PYQuanPin = this.PYQuanPin,
                               RemarkPYQuanPin = this.RemarkPYQuanPin,
                               Status = this.Status,
                               IconStr = this.IconStr,
                               Category = this.Category,
                               Remark = this.Remark
                           };
                // Reading this property also calls GetLastMsgFromAll on the current instance after
                // the copy is built, so the getter is not free of side effects.
                this.GetLastMsgFromAll();
                return tmpUser;
            }
        }
    }
}
