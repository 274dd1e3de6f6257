/*
 * Builds the contact views that the chat UI shows, all from the shared Contact_All list and, for
 * the recent-chat group, from Contact_Latest. Every method holds the lock on Contact_All while it
 * reads, sorts each contact into named buckets in a local dictionary, and then turns the buckets
 * into group items. Contact_All holds both WXUser entries and other objects; anything that is not
 * a WXUser is skipped. The category names come from WeiXinApp.GetCategoryList on every call. Any
 * exception is logged through LogHelper, and the method returns whatever it had built by then.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using WCClient.Code.Common;
using System.ComponentModel;
using WCClient.Code.WeiXin.Models;
using System.Web;
using ThoughtWorks.QRCode.Codec;

namespace WCClient.Code.WeiXin.Services
{
    public partial class ChatContext
    {
        public string uin;
        public int seq;
        public WXUser me = null;
        /// <summary>
        /// Every method in this file uses this list instance as its lock object, so code that
        /// changes the list should lock the same instance to avoid changing it during a read.
        /// </summary>
        public List<object> Contact_All = new List<object>(); // USER, GROUP
        /// <summary>
        /// Cache of the grouped view built by Get_Contact_All_Format. Callers get this list itself,
        /// not a copy, so a later rebuild changes what an earlier caller holds.
        /// </summary>
        private List<object> contact_all_group = null;
        public List<object> Contact_Latest = new List<object>(); // USER, GROUP (按weixin 原始次序)

        public bool RestoreChatList = false;
        private bool isSyncing = false;
        public event WXSyncEventHandler OnSync;
        public event WXChatListSyncEventHandler OnChatListSync;
        

        public event WXSyncStopEventHandler OnSyncStop;
        public event WXSyncUpdateEventHandler OnSyncContactUpdate;
        public event WXSyncUpdateEventHandler OnSyncRoomUpdate;
        public event WXSyncUpdateEventHandler OnSyncRoomMemberUpdate;
        public event WXSyncLocalDataEventHandler OnSyncLocalData;
        public event WXContactUpdateHandler ContactUpdate;
        public event WXTopChatEventHandler OnTopChatEvent;
        

        private ChatStatus chatStatus = ChatStatus.Instance;
        private Thread syncThread = null;        
        private Thread InitThread = null;
        private bool EndInit = false;

        public List<string> Recommends = new List<string>();
        public List<string> BatchGetContacts = new List<string>();
        public List<string> NotifiedUsers = new List<string>();
        private bool isRuning = false;
        private Thread RequestContactThread = null;
        private bool isRequestingContact = false;

        /// <summary>
        /// Returns the contacts as ListGroupItem entries, one per bucket, each collapsed. With
        /// rebuild false and a cache already present, nothing is recomputed.
        /// </summary>
        public List<object> Get_Contact_All_Format(bool rebuild)
        {
            try
            {
                lock (Contact_All)
                {
                    if (!rebuild && contact_all_group != null)
                        return contact_all_group;

                    if (contact_all_group != null)
                        contact_all_group.Clear();
                    else
                        contact_all_group = new List<object>();

                    contact_all_group = new List<object>();
                    // Groups are collected here and added to the cache in one AddRange at the end,
                    // so a failure while grouping leaves the cache empty rather than half filled.
                    List<object> group_list = new List<object>();

                    List<string> Categorylist = WeiXinApp.GetCategoryList();
                    Dictionary<string, List<WXUser>> all = new Dictionary<string, List<WXUser>>();
                    
                    // Buckets are created in this order: "群聊", "公众号", then each configured
                    // category, then "特别关心". The ContainsKey guards mean a configured category
                    // with the same name as a fixed bucket, or a repeated category, shares one
                    // bucket instead of throwing.
                    if (!all.ContainsKey("群聊"))
                    {
                        all.Add("群聊", new List<WXUser>());
                    }
                    if (!all.ContainsKey("公众号"))
                    {
                        all.Add("公众号", new List<WXUser>());
                    }

                    foreach (string Category in Categorylist)
                    {
                        if (!all.ContainsKey(Category))
                        {
                            all.Add(Category, new List<WXUser>());
                        }
                    }
                    
                    if (!all.ContainsKey("特别关心"))
                    {
                        all.Add("特别关心", new List<WXUser>());
                    }
                    // Each contact goes into exactly one bucket, checked in this priority: room
                    // contact, then brand contact, then a known non-empty Category, and otherwise
                    // the "特别关心" bucket. For example, a brand contact whose Category is a
                    // configured name still lands in "公众号".
                    foreach (object item in Contact_All)
                    {
                        WXUser user = item as WXUser;
                        if (user == null)
                            continue;

                        if (user.isRoomContact() && all.ContainsKey("群聊"))
                        {
                            all["群聊"].Add(user);
                        }
                        else if (user.isBrandContact && all.ContainsKey("公众号"))
                        {
                            all["公众号"].Add(user);
                        }
                        else if (!String.IsNullOrEmpty(user.Category) && all.ContainsKey(user.Category))
                        {
                            all[user.Category].Add(user);
                        }
                        else
                        {
                            // Catch-all for contacts whose Category is empty or not in the
                            // configured list, so no WXUser from Contact_All is dropped.
                            all["特别关心"].Add(user);
                        }

                    }

                    // Every bucket becomes a group, including empty ones, so the UI always shows
                    // the same set of headers.
                    foreach (KeyValuePair<string, List<WXUser>> KV in all)
                    {
                        ListGroupItem item = new ListGroupItem();
                        item.GroupName = KV.Key;
                        item.Items.AddRange(KV.Value);
                        item.Collapsed = true;
                        group_list.Add(item);
                    }

                    contact_all_group.AddRange(group_list.ToArray());
                }
            }
            catch (Exception e)
            {
                LogHelper.Log("Get_Contact_All_Format:\r\n" + e.ToString());
            }
            return contact_all_group;
        }

        /// <summary>
        /// Same bucketing as Get_Contact_All_Format, but it builds FriendGroupItem entries, uses no
        /// cache and stores each contact's TmpUser value rather than the WXUser object held in
        /// Contact_All.
        /// </summary>
        public List<FriendGroupItem> Get_GroupContacts()
        {
            List<FriendGroupItem> ok_list = new List<FriendGroupItem>();
            try
            {
                lock (Contact_All)
                {
                    Dictionary<string, List<WXUser>> all = new Dictionary<string, List<WXUser>>();
                    List<string> Categorylist = WeiXinApp.GetCategoryList();
                    if (!all.ContainsKey("群聊"))
                    {
                        all.Add("群聊", new List<WXUser>());
                    }
                    if (!all.ContainsKey("公众号"))
                    {
                        all.Add("公众号", new List<WXUser>());
                    }

                    foreach (string Category in Categorylist)
                    {
                        if (!all.ContainsKey(Category))
                        {
                            all.Add(Category, new List<WXUser>());
                        }
                    }

                    if (!all.ContainsKey("特别关心"))
                    {
                        all.Add("特别关心", new List<WXUser>());
                    }
                    foreach (object item in Contact_All)
                    {
                        WXUser user = item as WXUser;
                        if (user == null)
                            continue;

                        if (user.isRoomContact() && all.ContainsKey("群聊"))
                        {
                            // TmpUser is read for each bucket, so the returned groups hold
                            // whatever TmpUser returns, not the Contact_All entries that
                            // Get_Contact_All_Format returns.
                            all["群聊"].Add(user.TmpUser);
                        }
                        else if (user.isBrandContact && all.ContainsKey("公众号"))
                        {
                            all["公众号"].Add(user.TmpUser);
                        }
                        else if (!String.IsNullOrEmpty(user.Category) && all.ContainsKey(user.Category))
                        {
                            all[user.Category].Add(user.TmpUser);
                        }
                        else
                        {
                            all["特别关心"].Add(user.TmpUser);
                        }
                    }

                    // Empty buckets are kept here too; only the search methods drop them.
                    foreach (KeyValuePair<string, List<WXUser>> item in all)
                    {
                        FriendGroupItem gitem = new FriendGroupItem();
                        gitem.GroupName = item.Key;
                        gitem.Items.AddRange(item.Value);
                        ok_list.Add(gitem);
                    }
                }
            }
            catch (Exception e)
            {
                LogHelper.Log("Get_GroupContacts:\r\n" + e.ToString());
            }
            return ok_list;
        }

        /// <summary>
        /// Returns search hits in up to three groups: "搜索结果" for ordinary contacts, "群聊" for rooms
        /// and "公众号" for brands. Configured categories play no part. String.IndexOf(string) is
        /// used, so the match is case-sensitive and an empty key matches every contact that has a
        /// non-empty searched field. A null key throws inside the try, which logs it and returns an
        /// empty list.
        /// </summary>
        public List<FriendGroupItem> Search_Contacts(string key)
        {
            List<FriendGroupItem> ok_list = new List<FriendGroupItem>();
            try
            {
                lock (Contact_All)
                {
                    Dictionary<string, List<WXUser>> all = new Dictionary<string, List<WXUser>>();
                    all.Add("搜索结果", new List<WXUser>());
                    all.Add("群聊", new List<WXUser>());
                    all.Add("公众号", new List<WXUser>());

                    foreach (object item in Contact_All)
                    {
                        WXUser user = item as WXUser;
                        if (user == null)
                            continue;

                        // A room matches on its HTML-stripped ShowName or when
                        // SearchGroupMemberByKeyword finds a member. Other contacts match on any
                        // of ShowName, RemarkName, Remark or Tags. For example, key "an" matches
                        // ShowName "Dan" because IndexOf returns 1.
                        if (user.isRoomContact())
                        {
                            if (CheckData.HtmlToText(user.ShowName).IndexOf(key) > -1 || user.SearchGroupMemberByKeyword(key) != null)
                            {
                                all["群聊"].Add(user.TmpUser);
                            }
                        }
                        else if (
                            (!String.IsNullOrEmpty(user.ShowName) && CheckData.HtmlToText(user.ShowName).IndexOf(key) > -1 ) ||
                            (!String.IsNullOrEmpty(user.RemarkName) && user.RemarkName.IndexOf(key) > -1) ||
                            (!String.IsNullOrEmpty(user.Remark) && user.Remark.IndexOf(key) > -1) ||
                             (!String.IsNullOrEmpty(user.Tags) && user.Tags.IndexOf(key) > -1)            
                            )
                        {
                            // The brand check runs only after a match, so it decides only which
                            // group a matching contact lands in.
                            if (user.isBrandContact)
                            {
                                all["公众号"].Add(user.TmpUser);
                            }
                            else
                            {
                                all["搜索结果"].Add(user.TmpUser);                            
                            }
                        }
                    }

                    foreach (KeyValuePair<string, List<WXUser>> item in all)
                    {
                        // Groups with no hits are left out, so a search that finds only rooms
                        // returns a single "群聊" group.
                        if (item.Value.Count == 0)
                        {
                            continue;
                        }

                        FriendGroupItem gitem = new FriendGroupItem();
                        gitem.GroupName = item.Key;
                        gitem.Items.AddRange(item.Value);
                        ok_list.Add(gitem);
                    }
                }
            }
            catch (Exception e)
            {
                LogHelper.Log("Search_Contacts:\r\n" + e.ToString());
            }
            return ok_list;
        }

        //1：返回用于搜索的群和好友包括聊天、我关注的公众号
        public List<object> Search_Contact_All_Format(string key)
        {
            // Uses the same matching rules as Search_Contacts but adds the WXUser objects
            // themselves and returns one flat list. Each non-empty group contributes a
            // SearchListGroupItem header followed by its users, for example [header "搜索结果", u1,
            // u2, header "群聊", g1].
            List<object> item_list = new List<object>();
            try
            {
                lock (Contact_All)
                {
                    Dictionary<string, List<WXUser>> all = new Dictionary<string, List<WXUser>>();
                    all.Add("搜索结果", new List<WXUser>());
                    all.Add("群聊", new List<WXUser>());
                    all.Add("公众号", new List<WXUser>());
                    //3:遍历我的所有聊天记录，然后按照分组整理信息
                    foreach (object item in Contact_All)
                    {
                        WXUser user = item as WXUser;
                        if (user == null)
                            continue;

                        if (user.isRoomContact())
                        {
                            if (CheckData.HtmlToText(user.ShowName).IndexOf(key) > -1 || user.SearchGroupMemberByKeyword(key) != null)
                            {
                                all["群聊"].Add(user);
                            }
                        }
                        else if (
                            (!String.IsNullOrEmpty(user.ShowName) && CheckData.HtmlToText(user.ShowName).IndexOf(key) > -1) ||
                            (!String.IsNullOrEmpty(user.RemarkName) && user.RemarkName.IndexOf(key) > -1) ||
                            (!String.IsNullOrEmpty(user.Remark) && user.Remark.IndexOf(key) > -1) ||
                             (!String.IsNullOrEmpty(user.Tags) && user.Tags.IndexOf(key) > -1)
                            )
                        {
                            if (user.isBrandContact)
                            {
                                all["公众号"].Add(user);
                            }
                            else
                            {
                                all["搜索结果"].Add(user);
                            }
                        }
                    }

                    foreach (KeyValuePair<string, List<WXUser>> item in all)
                    {
                        if (item.Value.Count == 0)
                        {
                            continue;
                        }
                        SearchListGroupItem g_item = new SearchListGroupItem();
                        g_item.GroupName = item.Key;
                        item_list.Add(g_item);
                        item_list.AddRange(item.Value.ToArray());
                    }
                }
            }
            catch (Exception e)
            {
                LogHelper.Log("Search_Contact_All_Format:\r\n" + e.ToString());
            }
            return item_list;
        }

        /// <summary>
        /// Counts rooms and friends, ignoring the user's own entry and all brand contacts.
        /// </summary>
        public FriendCountItem GetFriendCount()
        {
            FriendCountItem cnt = new FriendCountItem();
            cnt.Uin = 0L;
            // me is read here, outside the try block, so it must be set before this is called, or
            // the exception reaches the caller.
            cnt.NickName = me.NickName;
            try
            {
                lock (Contact_All)
                {
                    foreach (var item in Contact_All)
                    {
                        WXUser user = item as WXUser;
                        if (user == null)
                            continue;

                        // The user's own entry can appear in Contact_All and is matched by
                        // UserName, so it is never counted.
                        if (string.Compare(user.UserName, me.UserName) == 0)
                            continue;

                        if (user.isRoomContact())
                        {
                            cnt.GroupCount += 1;
                            continue;
                        }

                        if (user.isBrandContact)
                            continue;

                        // Sex 1 counts as male and 2 as female. Any other value adds to
                        // FriendCount only. If Sex cannot be converted to an int, the exception is
                        // logged and the counts gathered so far are returned.
                        bool isMale = Convert.ToInt32(user.Sex) == 1;
                        if (isMale)
                        {
                            cnt.MaleCount += 1;
                        }
                        else
                        {
                            bool isFemale = Convert.ToInt32(user.Sex) == 2;
                            if (isFemale)
                            {
                                cnt.FemaleCount += 1;
                            }
                        }

                        // Worked example: the user's own entry, one room, one brand, one contact
                        // with Sex 1, one with Sex 2 and one with Sex 0 give GroupCount 1,
                        // MaleCount 1, FemaleCount 1 and FriendCount 3.
                        cnt.FriendCount += 1;
                    }
                }
            }
            catch (Exception e)
            {
                LogHelper.Log("GetFriendCount:\r\n" + e.ToString());
            }
            return cnt;
        }

        /// <summary>
        /// Returns (UserName, ShowName) pairs for every room contact, in Contact_All order.
        /// </summary>
        public List<KeyValuePair<string, string>> GetGroupList()
        {
            List<KeyValuePair<string, string>> group_list = new List<KeyValuePair<string, string>>();
            try
            {
                lock (Contact_All)
                {
                    foreach (object item in Contact_All)
                    {
                        WXUser user = item as WXUser;
                        if (user == null)
                            continue;

                        if (user.isRoomContact())
                        {
                            group_list.Add(new KeyValuePair<string, string>(user.UserName, user.ShowName));
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LogHelper.Log("SearchGroupList:\r\n" + e.ToString());
            }
            return group_list;
        }

        //0:返回用于聊天的列表:我的最近显示所有人， 前面将正好的置顶
        public List<object> Get_Contact_List()
        {
            // Builds the list for the chat panel. The ConstantHelper.RecentCategory group comes
            // first and holds Contact_Latest by newest LastMsgTime. The groups after it are "群聊",
            // the configured categories and "特别关心". A contact can appear both in the recent group
            // and in its own group, as the same object.
            List<object> item_list = new List<object>();
            try
            {
                lock (Contact_All)
                {
                    Dictionary<string, List<WXUser>> all = new Dictionary<string, List<WXUser>>();
                
                    List<string> Categorylist = WeiXinApp.GetCategoryList();
                    if (!all.ContainsKey(ConstantHelper.RecentCategory))
                    {
                        all.Add(ConstantHelper.RecentCategory, new List<WXUser>());
                    }
                    if (!all.ContainsKey("群聊"))
                    {
                        all.Add("群聊", new List<WXUser>());
                    }

                    foreach (string Category in Categorylist)
                    {
                        if (!all.ContainsKey(Category))
                        {
                            all.Add(Category, new List<WXUser>());
                        }
                    }

                    if (!all.ContainsKey("特别关心"))
                    {
                        all.Add("特别关心", new List<WXUser>());
                    }
                    
                    // OrderByDescending is a stable sort, so chats with equal LastMsgTime keep
                    // their Contact_Latest order. The sort is deferred and runs inside the foreach
                    // below, while Contact_All is locked.
                    var orderlist = Contact_Latest.OrderByDescending(X => (X as WXUser).LastMsgTime);

                    // The sort key casts each entry to WXUser, so Contact_Latest is expected to
                    // hold only WXUser objects. The null check below does not protect the sort
                    // itself.
                    foreach (object item in orderlist)
                    {
                        WXUser user = item as WXUser;
                        if (user == null)
                            continue;

                       
                        // IsChecked is cleared on every listed contact, so any checked state from
                        // an earlier selection does not carry over into the new list.
                        user.IsChecked = false;

                        all[ConstantHelper.RecentCategory].Add(user);
                    }


                    // The second pass fills the ordinary groups from Contact_All, reading
                    // me.UserName. If me is null, the exception is logged and only the groups
                    // added before it are returned.
                    foreach (object item in Contact_All)
                    {
                        WXUser user = item as WXUser;
                        if (user == null)
                            continue;
                        if (string.Compare(user.UserName, me.UserName) == 0)
                        {
                            continue;
                        }
                        user.IsChecked = false;
                        if (user.isRoomContact() && all.ContainsKey("群聊"))
                        {
                            all["群聊"].Add(user);
                        }
                        else if (user.isBrandContact)
                        {
                            // Unlike the other grouping methods, this one has no "公众号" bucket, and
                            // brand contacts appear only if they are in Contact_Latest.
                            continue;
                        }
                        else if (!String.IsNullOrEmpty(user.Category) && all.ContainsKey(user.Category))
                        {
                            all[user.Category].Add(user);
                        }
                        else
                        {
                            all["特别关心"].Add(user);
                        }
                         
                    }

                    // Groups are emitted even when empty and are all collapsed. If an exception is
                    // thrown partway, item_list stays empty, because groups are added only in this
                    // final loop.
                    foreach (KeyValuePair<string, List<WXUser>> item in all)
                    {
                        ListGroupItem gitem = new ListGroupItem();
                        gitem.GroupName = item.Key;
                        gitem.Items.AddRange(item.Value);
                        gitem.Collapsed = true;
                        item_list.Add(gitem);
                    }
                }

            }
            catch (Exception e)
            {
                LogHelper.Log("Get_Contact_List:\r\n" + e.ToString());
            }

            return item_list;
        }
    }




}
