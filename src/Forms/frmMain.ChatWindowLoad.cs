/*
 * Builds JSON payloads that describe the currently selected chat target and pushes them to the
 * embedded browser page, and clears timed-out sessions from that page. LoadChatWindow and
 * LoadCustomerInfo both read AppGlobal.CurrentSelected and AppGlobal.CurrentSelectedKind and
 * branch on the kind. They fill a JObject from the cache managers or from WeiXin chat contexts,
 * then call the page function Client.callChatWindow through Invoke. ClearExpiredSessions works out
 * an age limit in minutes from settings, drops older sessions relative to the server clock, and
 * sends the removed IDs to Client.delChatWindow. Each method catches and logs its own exceptions,
 * so no failure reaches the caller.
 */
using System;
using System.Windows.Forms;
using NPOI.XSSF.UserModel;
using WCClient.Code;
using WCClient.Code.Data;
using Net.HtmlUI;
using Newtonsoft.Json;
using Chromium.WebBrowser;
using Chromium.Event;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using WCClient.Code.WeiXin.Models;
using WCClient.Code.WeiXin.Services;
using WCClient.Code.Models;
using System.Text.RegularExpressions;

namespace WCClient.Forms
{
    public partial class frmMain : Formium
    {
        /// <summary>
        /// Sends the chat-window payload for the current selection. Only the wchat branch adds
        /// message history, marks messages read and signals Client.chatwindowEnd afterwards.
        /// </summary>
        private void LoadChatWindow()
        {
            try
            {
                var data = new JObject();
                // The keys at offsets -5 and -7 hold the section ID and the numeric selection
                // kind. They are set before branching, so every branch that reaches the page
                // includes them.
                data[Strings.VK+(-5)] = GetSectionID(AppGlobal.CurrentSelected);
                data[Strings.VK+(-7)] = (int)AppGlobal.CurrentSelectedKind;

                if (AppGlobal.CurrentSelectedKind == EnumSelectedKind.colleague)
                {
                    // Operator entries are cached under the language setting plus the selection,
                    // e.g. language "en" and selection "42" give the key "en:42". A miss sends
                    // null under the -3 key.
                    var op = OperatorCacheManager.GetCacheModel<OperatorItem>(Properties.Settings.Default.Language+":"+AppGlobal.CurrentSelected, "");
                    data[Strings.VK+(-3)] = op == null ? null : JsonConvert.SerializeObject(op);

                    // Invoke on a disposed form would throw, so the page is only called while the
                    // form is alive.
                    if (!IsDisposed && !Disposing)
                        this.Invoke(new Action(() =>
                        {
                            WebBrowser.ExecuteScriptAsync("Client.callChatWindow", data.ToString(Formatting.None));
                        }));
                }
                else if (AppGlobal.CurrentSelectedKind == EnumSelectedKind.wuser)
                {
                    var user = WeiXinCacheManager.GetCacheModel<WXUser>(AppGlobal.CurrentSelected);
                    data[Strings.VK+(-3)] = user == null ? null : JsonConvert.SerializeObject(user.ToJoinUser());

                    this.Invoke(new Action(() =>
                    {
                        WebBrowser.ExecuteScriptAsync("Client.callChatWindow", data.ToString(Formatting.None));
                    }));
                }
                else if (AppGlobal.CurrentSelectedKind == EnumSelectedKind.wfriend)
                {
                    // For friends, CurrentSelected holds "uin|userName". With fewer than two
                    // parts, or with an unknown context or contact, user stays null and the page
                    // still receives the payload with a null user.
                    var parts = AppGlobal.CurrentSelected.Split('|');
                    WXUser user = null;
                    if (parts.Length > 1)
                    {
                        ChatContext ctx = WeiXinServices.GetChatContext2(parts[0]);
                        if (ctx != null)
                        {
                            user = ctx.GetRawContactByUserName(parts[1]) as WXUser;
                        }
                    }

                    data[Strings.VK+(-3)] = user == null ? null : JsonConvert.SerializeObject(user.ToJoinUser());

                    this.Invoke(new Action(() =>
                    {
                        WebBrowser.ExecuteScriptAsync("Client.callChatWindow", data.ToString(Formatting.None));
                    }));
                }
                else if (AppGlobal.CurrentSelectedKind == EnumSelectedKind.wchat)//恢复未读
                {
                    // Same "uin|userName" format as wfriend. Here a missing context or contact
                    // returns early, and nothing is sent to the page.
                    var parts = AppGlobal.CurrentSelected.Split('|');
                    string uin = parts[0];
                    string name = parts[1];

                    //复原群聊天
                    ChatContext currentAppuin = WeiXinServices.GetChatContext2(uin);
                    if (currentAppuin == null)
                    {
                        return;
                    }
                    WXUser currentcahtuser = currentAppuin.GetRawContactByUserName(name) as WXUser;
                    if (currentcahtuser == null)
                    {
                        return;
                    }

                    data[Strings.VK+(-3)] = JsonConvert.SerializeObject(currentcahtuser.ToJoinUser());
                    // The offset 5 key carries the logged-in account taken from the context's me,
                    // next to the chat partner under -3.
                    data[Strings.VK+(5)] = JsonConvert.SerializeObject(currentAppuin.me.ToJoinUser());//我的数据

                    var msgs = currentcahtuser.GetMsgFromAll();
                    var chatService = WeiXinServices.GetChatService(uin);
                    // Without a chat service the method returns before any message is marked read
                    // or any payload is sent.
                    if (chatService == null) return;
                    List<WXMsg> buf = new List<WXMsg>();
                    if (msgs != null && msgs.Count > 0)
                    {
                        // c counts only the messages whose IsRead flag changes here. It decides
                        // whether the read state must be saved.
                        int c = 0;
                        foreach (var a in msgs)
                        {
                            if (a.Status == WXMsgStatus.Read && !a.IsRead)
                            {
                                a.IsRead = true;
                                c++;
                            }
                            // Messages from the sender value at offset 7 in a chat with group
                            // members get their real sender pulled out of the content. All other
                            // messages are passed through unchanged.
                            if (a.From == Strings.VK+(7) && currentcahtuser.GroupMembers.Count > 0)
                            {
                                // The edits are made on the result of Clone, not on a itself, and
                                // only that result goes into buf.
                                var msg = (WXMsg)a.Clone();
                                // The lazy pattern matches the first anchor tag with a data
                                // attribute. Groups[1] is the named json group because the pattern
                                // has no unnamed groups. For example, content `<a href="#"
                                // data="abc">x</a>hi` yields UserName "abc", and the whole tag is
                                // then removed, leaving "hi" before the string replacement.
                                Match match = Regex.Match(msg.Content, @"<a .+?data[\s]?=[\s]?""(?<json>.+?)"".+?</a>", RegexOptions.IgnoreCase);
                                if (match.Success)
                                {
                                    msg.UserName = match.Groups[1].Value;
                                    msg.Content = Regex.Replace(msg.Content, @"<a .+?data[\s]?=[\s]?""(?<json>.+?)"".+?</a>", "", RegexOptions.IgnoreCase);
                                    msg.Content = msg.Content.Replace(Strings.VK+(9), Strings.VK+(15));
                                }
                                // DisplayName is only set when the extracted name is a known group
                                // member. Otherwise it keeps the clone's value.
                                if (!string.IsNullOrEmpty(msg.UserName))
                                {
                                    WXUser u = currentcahtuser.GetMember(msg.UserName) as WXUser;
                                    if (u != null)
                                    {
                                        msg.DisplayName = u.NickName;
                                    }
                                }
                                buf.Add(msg);
                            }
                            else
                            {
                                buf.Add(a);
                            }
                        }
                        // Read flags are persisted only when at least one message changed, so
                        // opening an already-read chat does not save again.
                        if (c > 0) chatService.SaveChatMsg(currentAppuin.me.UserName, currentcahtuser.UserName); //存在消息存储
                    }

                    // buf keeps the order of msgs. It is empty, and serialised as an empty array,
                    // when there are no messages.
                    data[Strings.VK+(13)] = JsonConvert.SerializeObject(buf);


                    this.Invoke(new Action(() =>
                    {
                        WebBrowser.ExecuteScriptAsync("Client.callChatWindow", data.ToString(Formatting.None));
                        // Both script calls run in the same delegate, so chatwindowEnd is queued
                        // after callChatWindow.
                        WebBrowser.ExecuteScriptAsync("Client.chatwindowEnd");
                    }));
                }
                else
                {
                    // Sessions of other kinds send only the section ID and kind. The looked-up
                    // session is not added to this payload.
                    var currentsession = SessionCacheManager.GetCacheModel<SessionItem>(Consts.UserPersonChatSession + AppGlobal.CurrentSelected + ":", "");

                    if (!IsDisposed && !Disposing)
                        this.Invoke(new Action(() =>
                        {
                            WebBrowser.ExecuteScriptAsync("Client.callChatWindow", data.ToString(Formatting.None));
                        }));
                }
            }
            catch (Exception ex)
            {
                WCClient.Code.LogHelper.WriteDebug("[错误]" + ex.ToString());
            }
        }

        /// <summary>
        /// Sends customer details for the current selection. The payload goes to the same page
        /// function as LoadChatWindow but carries colors, custom fields, tasks and work orders.
        /// </summary>
        private void LoadCustomerInfo()
        {
            try
            {
                var data = new JObject();
                var sectionKind = (int)AppGlobal.CurrentSelectedKind;
                data[Strings.VK+(-5)] = GetSectionID(AppGlobal.CurrentSelected);
                data[Strings.VK+(-7)] = (int)sectionKind;

                if (AppGlobal.CurrentSelectedKind == EnumSelectedKind.colleague)
                {
                    // Colleagues get an explicit null user and no further details.
                    data[Strings.VK+(-3)] = null;
                }
                else if (AppGlobal.CurrentSelectedKind == EnumSelectedKind.wchat || AppGlobal.CurrentSelectedKind == EnumSelectedKind.wfriend)
                {
                    var parts = AppGlobal.CurrentSelected.Split('|');
                    WXUser user = null;
                    // Too few parts, an unknown context or an unknown contact all return without
                    // calling the page.
                    if (parts.Length < 2) return;
                    string uin = parts[0];
                    string name = parts[1];
                    ChatContext ctx = WeiXinServices.GetChatContext2(uin);
                    if (ctx == null)
                    {
                        return;
                    }
                    user = ctx.GetRawContactByUserName(name) as WXUser;
                    if (user == null) return;

                    // The two message background color lists are cached under SysMessageBgColors
                    // with ":1" and ":2". They go to the keys at offsets -19 and -17.
                    var messagebgcolors = SettingCacheManager.GetCacheList<DictionaryItem>(Consts.SysMessageBgColors+":"+1, "");
                    data[Strings.VK+(-19)] = messagebgcolors == null ? null : JsonConvert.SerializeObject(messagebgcolors);
                    var messagebgcolors2 = SettingCacheManager.GetCacheList<DictionaryItem>(Consts.SysMessageBgColors+":"+2, "");
                    data[Strings.VK+(-17)] = messagebgcolors2 == null ? null : JsonConvert.SerializeObject(messagebgcolors2);


                    // Custom fields are looked up by "owner:UniqueID" plus the contact name. When
                    // found they overwrite the kind value that was placed under -7 at the top.
                    string owner = user.Owner+":"+user.ToJoinUser().UniqueID;
                    var ccc = SettingCacheManager.GetCacheModel<CustomItem>(owner,name);
                    if(ccc!=null){
                        data[Strings.VK+(-7)]=JsonConvert.SerializeObject(ccc);
                    }

                    data[Strings.VK+(-3)] = JsonConvert.SerializeObject(user.ToJoinUser());

                    // Work orders for the contact are requested with the visitor ID
                    // "uin:UniqueID".
                    var works = new WorkOrderData().GetWorkOrderListByVisitorID(uin+":"+user.UniqueID,0,50);
                    data[Strings.VK + (-1)] = works == null ? null : JsonConvert.SerializeObject(works);
                }
                else
                {
                    // Other sessions are cached under UserPersonChatSession + selection + ":".
                    // Without a session, only nulls are sent for the user and work orders.
                    var currentsession = SessionCacheManager.GetCacheModel<SessionItem>(Consts.UserPersonChatSession + AppGlobal.CurrentSelected + ":", "");
                    if (currentsession != null)
                    {
                        var messagebgcolors = SettingCacheManager.GetCacheList<DictionaryItem>(Consts.SysMessageBgColors+":"+1, "");
                        data[Strings.VK+(-19)] = messagebgcolors == null ? null : JsonConvert.SerializeObject(messagebgcolors);
                        var messagebgcolors2 = SettingCacheManager.GetCacheList<DictionaryItem>(Consts.SysMessageBgColors+":"+2, "");
                        data[Strings.VK+(-17)] = messagebgcolors2 == null ? null : JsonConvert.SerializeObject(messagebgcolors2);

                        var owner = currentsession.SuperID+ ":"+ currentsession.UniqueID;
                        // The custom item is only looked up when the session has a UniqueID, so an
                        // empty ID never produces the key "SuperID:".
                        if (!string.IsNullOrEmpty(currentsession.UniqueID))
                        {
                            var customItem = SettingCacheManager.GetCacheModel<CustomItem>(owner);
                            if (customItem != null) {
                                data[Strings.VK + (-7)] = JsonConvert.SerializeObject(customItem);//客户自定义信息
                            }                   
                        }

                        // Only session kinds 3 and 4 get cloud tasks and website client data.
                        if (currentsession.Kind == 3 || currentsession.Kind == 4)
                        {
                            List<DummyCloudTaskItem> cloudtasks = null;
                            // A session created more than 24 hours ago refreshes its tasks from
                            // the server. On success, CreatedTime is reset to now, so calls within
                            // the next day read the cached tasks instead.
                            if (currentsession.CreatedTime < DateTime.Now.AddDays(-1))
                            {
                                var token = SettingCacheManager.GetMPAccessToken(true);
                                if (token != null)
                                {
                                    bool success = false;
                                    // Whatever this call returns is sent under -2 even when
                                    // success is false. Tasks are stored and CreatedTime is
                                    // updated only on success with a non-null list.
                                    cloudtasks = SynchCommonData.GetCloudTask(token.AccessToken, currentsession.SuperID, currentsession.UniqueID, 0, 2, ref success);
                                    if (success)
                                    {
                                        if (cloudtasks != null)
                                        {
                                            foreach (var cloudtask in cloudtasks)
                                            {
                                                SessionCacheManager.AddCacheModel<DummyCloudTaskItem>(cloudtask);//存储下来
                                            }
                                            SessionCacheManager.UpdateCacheModel<SessionItem>(new Dictionary<string, object> {
                                                {"CreatedTime",DateTime.Now }
                                            }, Consts.UserPersonChatSession + currentsession.UniqueID + ":");
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // The cached task list is found by a key concatenated from the
                                // UniqueID, Owner and SessionKind prefixes, with the session's
                                // SuperID and UniqueID filled in.
                                cloudtasks = SessionCacheManager.GetCacheList<DummyCloudTaskItem>(string.Concat(new string[]{ Consts.UniqueID +Strings.HW+':', currentsession.SuperID, Consts.Owner +Strings.HW+':', currentsession.UniqueID, Consts.SessionKind+Strings.HW +':' }), "");
                            }
                            data[Strings.VK+(-2)] = cloudtasks == null ? null : JsonConvert.SerializeObject(cloudtasks);
                            // FillWebSiteClient receives data by ref and can add to the payload
                            // before it is sent.
                            FillWebSiteClient(currentsession,ref data);
                        }
                    }
                    data[Strings.VK+(-3)] = currentsession == null ? null : JsonConvert.SerializeObject(currentsession);
                    List<WorkOrderItem> works = null;
                    if(currentsession!=null)
                    {
                        works = new WorkOrderData().GetWorkOrderListByVisitorID(currentsession.UniqueID,0,50);
                    }
                    data[Strings.VK + (-1)] = works == null ? null : JsonConvert.SerializeObject(works);
                }

                // The payload is sent from one place for all branches, except those that returned
                // early.
                if (!IsDisposed && !Disposing)
                    this.Invoke(new Action(() =>
                    {
                        WebBrowser.ExecuteScriptAsync("Client.callChatWindow", data.ToString(Formatting.None));
                    }));

            }
            catch (Exception ex)
            {
                WCClient.Code.LogHelper.WriteDebug("[错误]" + ex.ToString());
            }
        }

        //定时清理过期的会话
        private void ClearExpiredSessions()
        {
            try
            {
                // Limits under 15 minutes fall back to 30. A setting of 10 becomes 30, while 20
                // stays 20.
                int expired = Properties.Settings.Default.SessionExpired < 15 ? 30 : Properties.Settings.Default.SessionExpired;

                int count = SessionCacheManager.GetCacheCount<SessionItem>("");
                // With more than 6000 cached sessions, clearing runs with a 30-minute limit even
                // if AutoClearSession is off. Otherwise it runs only when AutoClearSession is 1.
                if (count > 6000)
                {
                    expired = 30;
                }
                else
                {
                    if (Properties.Settings.Default.AutoClearSession != 1) return;
                    expired = Properties.Settings.Default.SessionExpired < 15 ? 30 : Properties.Settings.Default.SessionExpired;
                }

                // ServerTicks of zero gives DateTime.MinValue, which means no server time is known
                // yet, so nothing is cleared.
                DateTime lastcheck = new DateTime(SynchData.ServerTicks);
                if (lastcheck == DateTime.MinValue) return;

                // The cutoff is server time minus the limit, e.g. server time 10:00 with a
                // 30-minute limit removes sessions older than 09:30. The removed visitor IDs are
                // returned.
                var vids = SessionCacheManager.ClearTimeoutSessions(lastcheck.AddMinutes(-expired));
                // The page is only told about removals when at least one session was cleared.
                if (vids.Count == 0) return;

                if (!IsDisposed && !Disposing)
                    this.Invoke(new Action(() =>
                    {
                        WebBrowser.ExecuteScriptAsync("Client.delChatWindow", vids == null ? null : JsonConvert.SerializeObject(vids));
                    }));
            }
            catch (Exception ex)
            {
                WCClient.Code.LogHelper.WriteDebug("[错误]" + ex.ToString());
            }
        }
    }
}
