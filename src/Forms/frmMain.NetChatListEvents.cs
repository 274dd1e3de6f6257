/*
 * Handles the main form's network events and forwards their data to the HTML chat UI. Most
 * handlers parse their string argument as a ChatContext JSON and look up cached data. They then
 * either call ChatControler's JsCaller or run a JavaScript function in the "MessageFrame" frame.
 * Work that touches the form is queued onto the UI thread with Control.BeginInvoke, while other
 * work, such as connect, disconnect and chat-list refreshes, runs on a thread-pool thread through
 * an async delegate call. GetChatListObjects builds the chat-list tab dictionary from user
 * settings and permissions, and both ReloadChatList and RefreshChatList send it to the page.
 */
using Net.HtmlUI;
using DalmeRia;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using WCClient;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.Controls;
using WCClient.Code.WeiXin.Models;
using WCClient.Code.WeiXin.Services;
using WCClient.Properties;
using System.Web.UI;
using WCClient.Code.Models;
using Newtonsoft.Json.Converters;
using WCClient.Forms;
using System.Runtime.CompilerServices;
using System.Security.Policy;
using System.Security.Authentication;
using System.Web;
using ICSharpCode.SharpZipLib.Zip;
using WCClient.Code.WeiXin;

namespace WCClient.Forms
{
    public partial class frmMain : Net.HtmlUI.Formium
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Net_ReceiveMessage(WXMsg msg, string cmd)
        {
            try
            {
                // If cmd does not parse to a ChatContext, or the sender key has no cached WXUser
                // in it, the message is dropped with no notification.
                var chatContext = (ChatContext)ObjectUtil.FromJson(cmd);
                if (chatContext == null)
                {
                    return;
                }
                var u = chatContext.Wcc_GetCachedWxUserInfo(msg.key) as WXUser;
                if (u == null)
                {
                    return;
                }
                bool chatting = false;
                // The conversation counts as open only when the current selection equals cmd
                // joined to msg.key with a slash, for example "abc/wxid1" for cmd "abc" and key
                // "wxid1".
                if (string.Compare(WCClient.Code.AppGlobal.CurrentSelected, string.Concat(cmd, "/", msg.key)) == 0)
                {
                    chatting = true;
                }
                // The open check and the user lookup run on the calling thread; only the display
                // work is queued to the UI thread, and this call returns without waiting for it.
                this.BeginInvoke(new Action(delegate
                {
                    if (chatting)
                    {
                        // For the open conversation the chat context's active time is refreshed
                        // before the message is shown and appended to the page; any other
                        // conversation only raises a global notification.
                        ChatControler.Instance.ChatCtx.ActiveTime = CommonHelper.DateTimeNow;
                        MessageDisplayControler.Instance.DisplayMessageItem(msg, true);
                        ChatControler.Instance.JsCaller.AddChatMessage(this, u, msg.data);
                    }
                    else
                    {
                        GlobalNotifyControl.Notify(this, msg.data);
                    }
                }));
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("frmMain.Net_ReceiveMessage error:" + ex.ToString());
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Net_TransferMessage(string s)
        {
            try
            {
                // The raw string is handed unchanged to the page's Debug function in the
                // MessageFrame frame.
                this.Browser.GetBrowser().GetFrame("MessageFrame").ExecuteJavaScript(JsHelper.CallJs("Debug", s));
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("frmMain.Net_TransferMessage error:" + ex.ToString());
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void Net_OnContactListGetHandler(string s)
        {
            try
            {
                bool result2;
                // Contact updates are pushed to the page only while a wuser or wfriend item is
                // selected; for any other selected kind the event is ignored.
                if (WCClient.Code.AppGlobal.CurrentSelectedKind == EnumSelectedKind.wuser
                    || WCClient.Code.AppGlobal.CurrentSelectedKind == EnumSelectedKind.wfriend)
                {
                    result2 = true;
                }
                else
                {
                    result2 = false;
                }
                if (result2)
                {
                    #region 联系人列表
                    List<FriendGroupItem> list = null;
                    {
                        // The same string is both parsed for its grouped contacts and, below,
                        // passed raw to the page under "contacts".
                        var context = (ChatContext)ObjectUtil.FromJson(s);
                        var result = context != null;
                        if (result)
                        {
                            list = context.Get_GroupContacts();
                        }
                    }

                    // A list is null when the string fails to parse or Get_GroupContacts returns
                    // null, and then the page is not refreshed.
                    if (list == null)
                    {
                        return;
                    }

                    var data = new JObject();
                    {
                        data.Add("contacts", s);
                        data.Add("GroupContacts", ObjectUtil.ToJson(list));

                    }
                    // The JObject is built on the calling thread and captured by the delegate that
                    // runs later on the UI thread.
                    this.BeginInvoke(new Action(delegate
                    {

                        var data2 = data;


                        ChatControler.Instance.JsCaller.RefreshContacts(this, data2);


                    }));
                    #endregion
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("frmMain.Net_OnContactListGetHandler error:" + ex.ToString());
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Net_OnSyncChatListRepsonseHandler(string s)
        {
            // Syncing starts only when the WeChatSyncChatlist setting is 1. SyncChatList then runs
            // on a thread-pool thread, so the caller does not wait for it.
            if (Config.UserSetting.WeChatSyncChatlist == 1)
            {
                new Action(SyncChatList).BeginInvoke(null, null);
            }
        }

        //好友列表打开
        [MethodImpl(MethodImplOptions.NoInlining)]
        void Net_OnContactUserGetHandler(string s, WXUser user, int mode = 0)
        {
            try
            {
                if (user == null)
                {
                    return;
                }
                ChatContext chatContext = (ChatContext)ObjectUtil.FromJson(s);
                if (chatContext == null)
                {
                    return;
                }
                // With mode 0 the page's ExFriend function receives the full web clone of the user
                // as compact JSON; any other mode sends only the UserName string to the same
                // function.
                if (mode == 0)
                {
                    this.Browser.GetBrowser().GetFrame("MessageFrame").ExecuteJavaScript(
                        JsHelper.CallJs("ExFriend", JsonConvert.SerializeObject(WXUser.CloneAsWeb(user), Formatting.None)));
                }
                else
                {
                    this.Browser.GetBrowser().GetFrame("MessageFrame").ExecuteJavaScript(
                        JsHelper.CallJs("ExFriend", user.UserName));
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("frmMain.Net_OnContactUserGetHandler error:" + ex.ToString());
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Net_OnChatListUpdated()
        {
            try
            {
                // This only queues ChatListUpdated onto the UI thread. The try block covers the
                // queuing itself, not the work that runs later.
                this.BeginInvoke(new Action(ChatListUpdated));
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("frmMain.Net_OnChatListUpdated error:" + ex.ToString());
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Net_OnContactListUpdated(string s)
        {
            try
            {
                this.BeginInvoke(new Action(ContactListUpdated));
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("frmMain.Net_OnContactListUpdated error:" + ex.ToString());
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void Net_OnConnected()
        {
            // Connect and disconnect handling run on thread-pool threads, so the raising code is
            // not held up by them.
            new Action(frmMain_Connect).BeginInvoke(null, null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void Net_OnDisconnected()
        {
            new Action(frmMain_DisConnect).BeginInvoke(null, null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReloadChatList()
        {
            // The dictionary is built on the calling thread and then sent from a thread-pool
            // thread; a null result is passed through to RefreshChatList as is.
            Dictionary<long, string> dics = GetChatListObjects();

            new Action(delegate
            {

                ChatControler.Instance.JsCaller.RefreshChatList(this, dics);

            }).BeginInvoke(null, null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private Dictionary<long, string> GetChatListObjects()
        {
            Dictionary<long, string> dics = null;

            // Style 0 yields a custom list only when FriendlyObjects is non-empty and the k29
            // permission is held; otherwise the method returns null.
            if (Settings.Default.ChatListStyle == 0)
            {

                //使用自定义固定选项
                if (
                !string.IsNullOrEmpty(Config.UserSetting.FriendlyObjects)
                && PermissionHelper.CheckPermission(Config.Permission, EnumOperatorPermission.k29/*具有此项权限表示允许员工查看工作台关联【微信好友】*/)
                )
                {
                    // FriendlyObjects is a '|' separated id list with empty segments dropped, so
                    // "12||7" gives "12" and "7".
                    var arr = Config.UserSetting.FriendlyObjects.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                    if (arr != null && arr.Length > 0)
                    {

                        dics = new Dictionary<long, string>();
                        var objectid = 0;
                        OperatorItem dummyOperator = null;

                        // The operator's own entry goes in first, so a FriendlyObjects id equal to
                        // OperatorID is skipped as a duplicate.
                        dics.Add(Config.OperatorID, AppGlobal.Wo);

                        foreach (var item in arr)
                        {
                            // Only ids above zero that are not already present are kept. The robot
                            // id, matched as text against Config.RobotID, takes RobotName; any
                            // other id needs a cached DummyOperatorInfo entry or it is skipped.
                            objectid = CheckData.Check_Int(item);

                            if (objectid > 0 && !dics.ContainsKey(objectid))
                            {
                                if (string.Compare(objectid.ToString(), Config.RobotID) == 0)
                                {
                                    dics.Add(objectid, Config.RobotName);
                                }
                                else
                                {
                                    dummyOperator = OperatorCacheManager.GetCacheModel<OperatorItem>(CacheKey.DummyOperatorInfo + objectid, "");
                                    if (dummyOperator == null) continue;

                                    dics.Add(objectid, dummyOperator.operatorname);
                                }
                            }


                        }

                        //只有“我”一项时，传null
                        if (dics.Count <= 1)
                        {
                            // For example "5|9" where neither id is the robot or cached leaves
                            // only the operator's entry, so null is returned.
                            dics = null;
                        }

                    }
                }



            }
            else//使用微相默认选项
            {
                // Keys 0, 1 and 2 are the fixed tabs. A fixed tab or the operator whose key is
                // already present keeps the entry added first under that key.
                dics = new Dictionary<long, string>();
                var objectid = 0;
                OperatorItem dummyOperator = null;

                // Key 0 always comes first, so an OperatorID of 0 leaves the operator without its
                // own entry.
                dics.Add(0, AppGlobal.Si);//"所有"
                if (!dics.ContainsKey(Config.OperatorID)) dics.Add(Config.OperatorID, AppGlobal.Wo);
                if (
                !string.IsNullOrEmpty(Config.UserSetting.FriendlyObjects)
                && PermissionHelper.CheckPermission(Config.Permission, EnumOperatorPermission.k29/*具有此项权限表示允许员工查看工作台关联【微信好友】*/)
                )
                {
                    // This loop applies the same filtering, robot matching and cache lookup as the
                    // style 0 branch, but here the result is never set to null.
                    var arr = Config.UserSetting.FriendlyObjects.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                    if (arr != null && arr.Length > 0)
                    {

                        foreach (var item in arr)
                        {
                            objectid = CheckData.Check_Int(item);

                            if (objectid > 0 && !dics.ContainsKey(objectid))
                            {
                                if (string.Compare(objectid.ToString(), Config.RobotID) == 0)
                                {
                                    dics.Add(objectid, Config.RobotName);
                                }
                                else
                                {
                                    dummyOperator = OperatorCacheManager.GetCacheModel<OperatorItem>(CacheKey.DummyOperatorInfo + objectid, "");
                                    if (dummyOperator == null) continue;

                                    dics.Add(objectid, dummyOperator.operatorname);
                                }
                            }


                        }

                    }
                }

                // Keys 1 and 2 are added last, so an operator or friendly id of 1 or 2 keeps that
                // key and the fixed tab is left out. For example, OperatorID 1 puts Wo under key
                // 1, and GongZhong is not added.
                if (!dics.ContainsKey(1)) dics.Add(1, AppGlobal.GongZhong);//"公众";
                if (!dics.ContainsKey(2)) dics.Add(2, AppGlobal.WeiXiao);//"微小";
            }

            return dics;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RefreshChatList()
        {
            // This works the same way as ReloadChatList, but it is public: the tab dictionary is
            // built on the calling thread and the page refresh runs on a thread-pool thread.
            Dictionary<long, string> dics = GetChatListObjects();

            new Action(delegate
            {

                ChatControler.Instance.JsCaller.RefreshChatList(this, dics);

            }).BeginInvoke(null, null);

        }
    }
}
