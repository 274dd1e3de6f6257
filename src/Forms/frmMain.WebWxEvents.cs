/*
 * Relays chat-session events into the embedded browser page by building JavaScript calls and
 * running them in the main frame. Handlers that touch the page either post the script to the
 * form's UI thread with the form's BeginInvoke or run it directly through ExecuteJavaScript, and
 * state changes are handed to UpdateState and UpdateUser the same way. Longer work such as syncing
 * friends or messages and filling the chat list runs on a delegate's BeginInvoke. The ChatContext
 * held by the main frame's V8 handler is the shared state that message and friend-list handlers
 * read. GetChatListOwners builds the id-to-name map that LoadChatList and RefreshChatList pass on.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Net.HtmlUI;
using WCClient.Code.WeiXin;
using WCClient.Code.WeiXin.Models;
using WCClient.Code.WeiXin.Services;
using WCClient.Code.Common;
using WCClient.Code;
using Newtonsoft.Json.Linq;
using WCClient.Code.Models;
using ICSharpCode.SharpZipLib.Zip;

namespace WCClient.Forms
{
    public partial class frmMain : Formium
    {
        /// <summary>
        /// 收到消息处理
        /// </summary>
        void webWx_MessageReceived(WXMsg msg, string friendlyObjects)
        {
            try
            {
                // If the frame's handler object is not a ChatContext, user stays null and the
                // method returns without pushing anything.
                ChatContext context = MyBrowser.GetMainFrame().V8Handler.Object as ChatContext;
                WXUser user = null;
                bool chatting = false;
                if (context != null)
                {
                    user = msg.FromContext(context).FriendUser as WXUser;
                    if (user != null)
                    {
                        // chatting is true only when the selected conversation's UserName compares
                        // equal to the sender, so the page can treat the message as part of the
                        // open chat.
                        if (AppGlobal.CurrentSelected != null && AppGlobal.CurrentSelected.UserName.CompareTo(msg.FromUserName) == 0)
                            chatting = true;
                    }
                }
                if (user == null) return;
                // The script runs later on the UI thread, so the surrounding catch covers only the
                // code before the post, not the script call itself.
                BeginInvoke(new Action(() =>
               {
                   this.MyBrowser.GetMainFrame().ExecuteJavaScript(WebModel.js_MessageReceived(msg, user, chatting), WebModel.js_No_ShowError_File, 0);
               }));
            }
            catch (Exception ex)
            {
                LogManager.CreateLog(string.Format("WebView推送收到的消息出错：{0}", ex.ToString()));
            }
        }
        /// <summary>
        /// 上传文件
        /// </summary>
        void webWx_AddMsgFileEvent(string filePath)
        {
            try
            {
                // The argument must be JSON text; parsing and re-serialising embeds it into the
                // script as a JSON literal, and invalid input throws and is logged.
                JToken fileArg = JToken.Parse(filePath);
                ExecuteJavaScript(WebModel.js_No_ShowError_File, @"webWx_AddMsgFileEvent(" + fileArg.ToString() + @");");
            }
            catch (Exception ex)
            {
                LogManager.CreateLog(string.Format("WebView通知上传文件出错：{0}", ex.ToString()));
            }
        }
        void webWx_FriendsLoaded(string friendlyObjects)
        {
            try
            {
                // Only the wuser and wfriend selection kinds refresh the page; for any other kind
                // the event does nothing.
                if (AppGlobal.CurrentSelectedKind == EnumSelectedKind.wuser || AppGlobal.CurrentSelectedKind == EnumSelectedKind.wfriend)//好友
                {
                    ChatContext context = MyBrowser.GetMainFrame().V8Handler.Object as ChatContext;
                    List<FriendGroupItem> groups = null;
                    if (context != null) groups = context.Get_GroupContacts();
                    if (groups == null) return;
                    JObject data = new JObject();
                    // friendlyObjects must parse as a JSON object, and it is sent together with
                    // the group contacts in one payload.
                    data.Add("friends", JObject.Parse(friendlyObjects));
                    data.Add("groups", JToken.FromObject(groups));
                    BeginInvoke(new Action(() =>
                    {
                        this.MyBrowser.GetMainFrame().ExecuteJavaScript(@"webWx_FriendsLoaded(" + data.ToString() + @");", WebModel.js_No_ShowError_File, 0);
                    }));
                }
            }
            catch (Exception ex)
            {
                LogManager.CreateLog(string.Format("WebView刷新好友列表出错：{0}", ex.ToString()));
            }
        }

        void sysn_FriendsLoaded(string friendlyObjects)
        {
            // Only when the chat-list sync setting equals 1; the prompt is then built off the
            // calling thread.
            if (WCClient.Code.Config.UserSetting.WeChatSyncChatlist != 1) return;
            new Action(() => ShowNewMsgPrompt(null, null)).BeginInvoke(null, null);
        }
        /// <summary>
        /// 同步微信好友
        /// </summary>
        /// <param name="json_friend"></param>
        void sysn_Friend(string json_friend, WCClient.Code.WeiXin.Models.WXUser user, int local_user_id = 0)
        {
            try
            {
                ChatContext context = MyBrowser.GetMainFrame().V8Handler.Object as ChatContext;
                if (user == null) return;
                if (context == null) return;
                // A nonzero local_user_id selects sync_Friend_Finish, and zero selects
                // sync_Friend, both with the same user JSON.
                if (local_user_id != 0) ExecuteJavaScript(WebModel.js_No_ShowError_File, @"sync_Friend_Finish(" + user.GetModelJsonFromType() + @");");
                else ExecuteJavaScript(WebModel.js_No_ShowError_File, @"sync_Friend(" + user.GetModelJsonFromType() + @");");
            }
            catch (Exception ex)
            {

                LogManager.CreateLog(string.Format("WebView同步微信好友出错：{0}", ex.ToString()));
            }
        }

        void webWx_StateChanged()
        {
            try
            {
                BeginInvoke(new Action(UpdateState));
            }
            catch (Exception ex)
            {
                LogManager.CreateLog(string.Format("WebView刷新状态出错：{0}", ex.ToString()));
            }
        }

        void webWx_UserChanged(string friendlyObjects)
        {
            try
            {
                BeginInvoke(new Action(UpdateUser));
            }
            catch (Exception ex)
            {
                LogManager.CreateLog(string.Format("WebView刷新用户出错：{0}", ex.ToString()));
            }
        }

        void BeginSyncFriends()
        {
            new Action(SyncFriends).BeginInvoke(null, null);
        }

        void BeginSyncMessages()
        {
            new Action(SyncMessages).BeginInvoke(null, null);
        }

        void LoadChatList()
        {
            // The owner map is built on the calling thread and captured by the lambda before
            // ShowChatList runs in the background.
            Dictionary<long, string> dics = GetChatListOwners();
            new Action(() => ShowChatList(dics)).BeginInvoke(null, null);
        }

        /// <summary>
        /// 获取聊天列表可显示的客服
        /// </summary>
        Dictionary<long, string> GetChatListOwners()
        {
            Dictionary<long, string> dics = null;
            string friendlyObjects = WCClient.Code.Config.UserSetting.FriendlyObjects;
            // Extra owners require both a nonempty FriendlyObjects list and permission k29.
            bool allowed = !string.IsNullOrEmpty(friendlyObjects) && PermissionHelper.CheckPermission(WCClient.Code.Config.Permission, EnumOperatorPermission.k29);
            // Style 0 lists only the operator's own entry plus resolved friendly operators. For
            // example, "7|7" with operator 7 cached gives {own, 7}, while a lone uncached "7"
            // leaves one entry and returns null.
            if (WCClient.Properties.Settings.Default.ChatListStyle == 0)
            {
                if (!allowed) return null;
                string[] ids = friendlyObjects.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                if (ids.Length == 0) return null;
                dics = new Dictionary<long, string>();
                dics.Add(WCClient.Code.Config.OperatorID, ChatListText.Mine());
                foreach (string item in ids)
                {
                    int id = CheckData.Check_Int(item);
                    // Ids that convert to zero or less, and repeats, including the operator's own
                    // id, are skipped.
                    if (id <= 0 || dics.ContainsKey(id)) continue;
                    // The robot is matched by string against its configured id and named from
                    // config, not from the operator cache.
                    if (string.Compare(id.ToString(), WCClient.Code.Config.RobotID) == 0)
                    {
                        dics.Add(id, WCClient.Code.Config.RobotName);
                        continue;
                    }
                    // Operators missing from the cache under "operator_" plus the id are left out.
                    OperatorItem op = OperatorCacheManager.GetCacheModel<OperatorItem>("operator_" + id, "");
                    if (op != null) dics.Add(id, op.operatorname);
                }
                // A map holding only the operator's own entry gives nothing to choose from, so
                // null is returned.
                if (dics.Count <= 1) dics = null;
            }
            else
            {
                // The other style always returns a map that starts with 0 for All and the
                // operator's own id for Mine.
                dics = new Dictionary<long, string>();
                dics.Add(0L, ChatListText.All());
                dics.Add(WCClient.Code.Config.OperatorID, ChatListText.Mine());
                if (allowed)
                {
                    string[] ids = friendlyObjects.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (string item in ids)
                    {
                        int id = CheckData.Check_Int(item);
                        if (id <= 0 || dics.ContainsKey(id)) continue;
                        if (string.Compare(id.ToString(), WCClient.Code.Config.RobotID) == 0)
                        {
                            dics.Add(id, WCClient.Code.Config.RobotName);
                            continue;
                        }
                        OperatorItem op = OperatorCacheManager.GetCacheModel<OperatorItem>("operator_" + id, "");
                        if (op != null) dics.Add(id, op.operatorname);
                    }
                }
                // Keys 1 and 2 are set by indexer after the loop, so they replace any operator
                // entry already using those ids.
                dics[1L] = ChatListText.Others();
                dics[2L] = ChatListText.Unassigned();
            }
            return dics;
        }

        public void RefreshChatList()
        {
            // Same owner map as LoadChatList, but it updates the existing list through
            // UpdateChatList.
            Dictionary<long, string> dics = GetChatListOwners();
            new Action(() => UpdateChatList(dics)).BeginInvoke(null, null);
        }
    }
}
