/*
 * Keeps ChatContext's recent-contacts list (Contact_Latest) and full contact list (Contact_All),
 * matching entries by UserName and skipping any entry that is not a WXUser. The three methods that
 * add to the recent list share one filter: room contacts are rejected when WeChatShieldGroupMsg is
 * 1, and brand contacts when WeChatShieldBrandMsg is 1. AddToLatest appends only unseen users,
 * InsertToLatest moves a user to the front, and AddToLatestUpdateLastMsgTime either appends the
 * user or refreshes the stored entry's time. Remove clears a user from Contact_Latest, Contact_All
 * and contact_all_group, taking the Contact_All lock before the Contact_Latest lock.
 */
using System;
using System.Linq;

using Newtonsoft.Json;
using WCClient.Code.Common;

namespace WCClient.Code.WeiXin.Services
{
    public partial class ChatContext
    {
        /// <summary>
        /// 添加到最近列表
        /// </summary>
        /// <param name="user"></param>
        /// <remarks>是个独立方法，并没有和AddToAll在一起维护，以后会考虑重新设计</remarks>
        public bool AddToLatest( Models.WXUser user )
        {
            bool isAdded = false;
            lock ( Contact_Latest )
            {
                // A false return here means the user was filtered out, so callers cannot tell a
                // shielded user from one already in the list.
                if ( user.isRoomContact() && Config.UserSetting.WeChatShieldGroupMsg == 1 )
                {
                    return false;
                }
                if ( user.isBrandContact && Config.UserSetting.WeChatShieldBrandMsg == 1 )
                {
                    return false;
                }
                // On the first entry with the same UserName the method returns false and leaves
                // the list unchanged, so the list never gets a second entry for that name.
                for ( int i = Contact_Latest.Count - 1; i >= 0; i-- )
                {
                    Models.WXUser familiar = Contact_Latest[i] as Models.WXUser;
                    if ( familiar == null ) continue;
                    // 如果已经在最近列表里，忽略之
                    if ( familiar.UserName.CompareTo( user.UserName ) == 0 ) return false;
                }
                // New users go to the end, so this method never changes the order of existing
                // entries.
                Contact_Latest.Add( user );
                isAdded = true;
            }
            return isAdded;
        }

        public bool InsertToLatest( int index, Models.WXUser user )
        {
            var isInsert = false;
            lock ( Contact_Latest )
            {
                if ( user.isRoomContact() && Config.UserSetting.WeChatShieldGroupMsg == 1 )
                {
                    return false;
                }
                if ( user.isBrandContact && Config.UserSetting.WeChatShieldBrandMsg == 1 )
                {
                    return false;
                }
                // The loop runs backwards so RemoveAt(i) only shifts entries already visited.
                // Every match is removed: for [A, B, A] and user A, it removes i=2 and then i=0,
                // and the insert below gives [A', B].
                for ( int i = Contact_Latest.Count - 1; i >= 0; i-- )
                {
                    Models.WXUser familiar = Contact_Latest[i] as Models.WXUser;
                    if ( familiar == null ) continue;
                    // 如果已经在最近列表里，先移除，再放到最前面
                    if ( familiar.UserName.CompareTo( user.UserName ) == 0 ) Contact_Latest.RemoveAt( i );
                }
                // The user always goes to position 0 and true is returned, even if the user was
                // only moved from further down the list.
                Contact_Latest.Insert( 0, user );
                isInsert = true;
            }
            return isInsert;
        }

        /// <summary>
        /// 把新消息来源添加到最近列表，如果已在列表中则更新LastTime
        /// </summary>
        /// <param name="user">新消息的来源</param>
        /// <remarks>是个独立方法，并没有和AddToAll在一起维护，以后会考虑重新设计</remarks>
        public bool AddToLatestUpdateLastMsgTime( Models.WXUser user )
        {
            bool isInserted = false;
            lock ( Contact_Latest )
            {
                if ( user.isRoomContact() && Config.UserSetting.WeChatShieldGroupMsg == 1 )
                {
                    return false;
                }
                if ( user.isBrandContact && Config.UserSetting.WeChatShieldBrandMsg == 1 )
                {
                    return false;
                }
                for ( int i = Contact_Latest.Count - 1; i >= 0; i-- )
                {
                    Models.WXUser familiar = Contact_Latest[i] as Models.WXUser;
                    if ( familiar == null ) continue;
                    // 如果是刚刚发消息的人，告诉对话窗口，收到了消息
                    if ( familiar.UserName.CompareTo( user.UserName ) == 0 )
                    {
                        // The existing object stays in place and only takes the new object's
                        // LastMsgTime. The method then returns false because nothing was added.
                        familiar.LastMsgTime = GetOpenIM_LastTimeWithFix( user );
                        return false;
                    }
                }
                Contact_Latest.Add( user );
                isInserted = true;
            }
            return isInserted;
        }
        /// <summary>
        /// 保存新添加的用户
        /// </summary>
        /// <param name="user"></param>
        /// <remarks>是Contact_All的维护函数</remarks>
        /// <summary>
        /// 最近联系人里已有的联系人，用新对象的最后消息时间
        /// </summary>
        private DateTime GetOpenIM_LastTimeWithFix( Models.WXUser user )
        {
            // Returns the incoming user's LastMsgTime unchanged, which the matching entry in
            // Contact_Latest then adopts.
            return user.LastMsgTime;
        }

        /// <summary>
        /// Adds the user to Contact_All unless it is the logged-in account (me) or an entry with
        /// the same UserName already exists.
        /// </summary>
        public void AddToAll( Models.WXUser user )
        {
            if ( user == null ) return;
            var contact = Contact_All;
            lock ( contact )
            {
                // 不把自己加入联系人列表
                bool isMe = user.UserName.CompareTo( me.UserName ) == 0;
                if ( isMe ) return;
                // A linear scan counts the entries with this UserName, and the user is added only
                // when the count is zero.
                int count = Contact_All.Where( item =>
                {
                    var familiar = item as Models.WXUser;
                    return familiar != null && familiar.UserName.CompareTo( user.UserName ) == 0;
                } ).Count();
                if ( count == 0 ) Contact_All.Add( user );
            }
            // 网页版可能返回空值，过滤出来
            if ( user == null || !Code.WeiXin.Utility.IsUsername( user.UserName ) ) return;
            // 把搜索字符串添加到详细结构里，用于搜索，并且此版本排序不能只靠nickname，而是应按word排序。
            user.AutoComplete();
        }
        /// <summary>
        ///  从最近联系人列表中移除指定对象
        /// </summary>
        /// <param name="user"></param>
        public void RemoveFromLatest( Models.WXUser user )
        {
            lock ( Contact_Latest )
            {
                // Removes every entry whose UserName matches, walking backwards so the indexes
                // stay valid after each RemoveAt.
                for ( int i = Contact_Latest.Count() - 1; i >= 0; i-- )
                {
                    var familiar = Contact_Latest[i] as Models.WXUser;
                    if ( familiar == null ) continue;
                    bool isMatch = familiar.UserName.CompareTo( user.UserName ) == 0;
                    if ( !isMatch ) continue;
                    Contact_Latest.RemoveAt( i );
                }
            }
        }
        /// <summary>
        ///  从最近联系人列表中移除指定对象
        /// </summary>
        /// <param name="username"></param>
        public void RemoveFromLatest( string username )
        {
            lock ( Contact_Latest )
            {
                for ( int i = Contact_Latest.Count() - 1; i >= 0; i-- )
                {
                    var familiar = Contact_Latest[i] as Models.WXUser;
                    if ( familiar == null ) continue;
                    // The static string.Compare accepts null on either side, so a null username or
                    // a null stored UserName does not throw here.
                    bool isMatch = string.Compare( familiar.UserName, username ) == 0;
                    if ( isMatch )
                    {
                        Contact_Latest.RemoveAt( i );
                    }
                }
            }
        }
        public void Remove( Models.WXUser user )
        {
            try
            {
                if ( user == null ) return;
                // Contact_Latest is edited under its own lock, the other two under the Contact_All lock.
                lock ( Contact_All )
                {
                    //从最近联系人列表中移除指定对象
                    lock ( Contact_Latest )
                    {
                        for ( int i = Contact_Latest.Count - 1; i >= 0; i-- )
                        {
                            var familiar = Contact_Latest[i] as Models.WXUser;
                            if ( familiar == null ) continue;
                            bool isMatch = familiar.UserName.CompareTo( user.UserName ) == 0;
                            if ( isMatch )
                            {
                                Contact_Latest.RemoveAt( i );
                            }
                        }
                    }
                    // Every Contact_All entry with the matching UserName is removed, not just the
                    // first one.
                    for ( int i = Contact_All.Count - 1; i >= 0; i-- )
                    {
                        var familiar = Contact_All[i] as Models.WXUser;
                        if ( familiar == null ) continue;
                        bool isMatch = familiar.UserName.CompareTo( user.UserName ) == 0;
                        if ( !isMatch ) continue;
                        Contact_All.RemoveAt( i );
                    }
                    // contact_all_group may be null and is then skipped. It is edited under the
                    // Contact_All lock, not under its own.
                    if ( contact_all_group != null )
                        for ( int i = contact_all_group.Count - 1; i >= 0; i-- )
                        {
                            var talker = contact_all_group[i] as Models.WXUser;
                            if ( talker == null ) continue;
                            bool isMatch = talker.UserName.CompareTo( user.UserName ) == 0;
                            if ( isMatch )
                            {
                                contact_all_group.RemoveAt( i );
                            }
                        }
                }
            }
            catch ( Exception ex )
            {
                // The exception is logged and swallowed, so the caller gets no sign of failure,
                // and any removals made before it stay in effect.
                LogHelper.Log( "该方法中begin ,end部分" + ex.ToString() );
            }
        }
    }
}
