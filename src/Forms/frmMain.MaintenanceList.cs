/*
 * Builds detail payloads for the entry currently selected in the chat list, sends them to the
 * embedded browser page, and prunes visitor sessions that have timed out. The two detail builders
 * read the shared AppGlobal.CurrentSelected and CurrentSelectedKind, gather data from caches and
 * the chat service into a JObject, and post it to the page with BeginInvoke and
 * SendMessageToBrowser. The first sends contact details and, for a chat, its message history; the
 * second adds visitor dictionaries, custom data, work orders and cloud tasks. The maintenance
 * routine clears sessions older than a server-time cutoff and reports the cleared ids to the page.
 * Each routine writes any exception to a log file instead of rethrowing it.
 */
using System;
using System.Net.Sockets;
using Net.HtmlUI;
using Chromium;
using System.Security.Permissions;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Data.SQLite;
using System.Linq;
using Newtonsoft.Json.Linq;
using Chromium.Remote.Event;
using Chromium.WebBrowser;
using WCClient.Code;
using WCClient.Code.WeiXin.Models;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using WCClient.Code.Models;
using System.Media;
using WCClient.Code.WeiXin.Services;

namespace WCClient.Forms
{
    public partial class frmMain : Formium
    {
        /// <summary>
        /// Sends the selected entry's contact details, and for a chat its prepared message list, to
        /// the page. Results go out through BeginInvoke, so the method can run off the UI thread.
        /// </summary>
        private void asyncGeValue()
        {
            try
            {
                JObject data = new JObject();
                // Both the selection value and its kind are echoed back so the page can match the
                // reply to what it asked for.
                data["_currentchat"] = AppGlobal.CurrentSelected;
                data["_currentkind"] = (int)AppGlobal.CurrentSelectedKind;

                if (AppGlobal.CurrentSelectedKind == EnumSelectedKind.colleague)
                {
                    OperatorItem model = OperatorCacheManager.GetCacheModel<OperatorItem>(AppGlobal.CurrentSelected, ""); 
                    // A missing cache entry still sends the key with a null value, so the page
                    // always receives the field.
                    data["_wcontactdetail"] = model == null ? null : JsonConvert.SerializeObject(model);

                    // BeginInvoke on a disposed form throws, so the form's state is checked before
                    // queuing the send.
                    if (this.IsDisposed || this._isDisposed)
                        return;

                    this.BeginInvoke(new Action(() =>
                    {
                        this.SendMessageToBrowser("executeddmonreturndata", data);
                    }));
                }
                else if (AppGlobal.CurrentSelectedKind == EnumSelectedKind.wuser)
                {
                    // For this kind, CurrentSelected holds the WXUser object itself rather than a
                    // key string.
                    WXUser model = (WXUser)AppGlobal.CurrentSelected;
                    data["_wcontactdetail"] = model == null ? null : JsonConvert.SerializeObject(model.WxContact);

                    this.BeginInvoke(new Action(() =>
                    {
                        this.SendMessageToBrowser("executeddmonreturndata", data);
                    }));
                }
                else if (AppGlobal.CurrentSelectedKind == EnumSelectedKind.wfriend)
                {
                    // The selection is a "chatKey|userKey" string, so "abc|def" splits into "abc"
                    // and "def"; with no '|' the lookup is skipped and the detail is sent as null.
                    string[] keys = ((string)AppGlobal.CurrentSelected).Split('|');

                    WXUser wxUser = null;

                    if (keys.Length > 1)
                    {
                        var chat = WeixinService.GetChatContext(keys[0]);

                        if (chat != null)
                        {
                            wxUser = chat.GetWxmegFromCache(keys[1]) as WXUser;
                        }
                    }

                    data["_wcontactdetail"] = wxUser == null ? null : JsonConvert.SerializeObject(wxUser.WxContact);

                    this.BeginInvoke(new Action(() =>
                    {
                        this.SendMessageToBrowser("executeddmonreturndata", data);
                    }));
                }
                else if (AppGlobal.CurrentSelectedKind == EnumSelectedKind.wchat)
                {
                    // Unlike the friend branch, this branch indexes keys[1] without checking the
                    // length, so the selection must contain a '|'.
                    string[] keys = ((string)AppGlobal.CurrentSelected).Split('|');
                    string chatKey = keys[0];
                    string wKey = keys[1];

                    var chat = WeixinService.GetChatContext(chatKey);

                    // Without a chat context or a cached user, the method returns and nothing is
                    // sent to the page.
                    if (chat == null)
                    {
                        return;
                    }

                    WXUser wxUser = chat.GetWxmegFromCache(wKey) as WXUser;

                    if (wxUser == null)
                    {
                        return;
                    }

                    data["_wcontactdetail"] = JsonConvert.SerializeObject(wxUser.WxContact);
                    // The logged-in account's own contact is sent alongside, so the page can tell
                    // outgoing messages from incoming ones.
                    data["_wlogincontact"] = JsonConvert.SerializeObject(chat.me.WxContact);

                    var msgs = wxUser.GetMsgFromAll();

                    var svc = WeixinService.GetChatService(chatKey);
                    if (svc == null) return;

                    // Collects every message in order: unchanged originals for one-to-one chats,
                    // and edited copies for group messages.
                    var msgs2RemoveUrl = new List<WXMsg>();

                    if (msgs != null && msgs.Count > 0)
                    {
                        var count = 0;
                        foreach (var msg in msgs)
                        {
                            // Unread messages flagged with fNotProccess == 1 are marked read here,
                            // and the count decides whether the service is told afterwards.
                            if (msg.fNotProccess == 1 && !msg.IsRead)
                            {
                                msg.IsRead = true;

                                count++;
                            }

                            // Messages from a non-group sender, or from a group whose member list
                            // is empty, cannot be matched to a member, so they are added
                            // unchanged.
                            if (!msg.WxFromUserName.Contains("@chatroom") || wxUser.GroupMembers.Count == 0)
                            {
                                msgs2RemoveUrl.Add(msg);
                                continue;
                            }

                            // The edits below are made on the result of Clone rather than on msg,
                            // which is the object held in the user's message list.
                            var copy = (WXMsg)msg.Clone();

                            // When the text holds an iframe tag, its first capture group is taken
                            // as the sender's nickname, then the tag is removed and one host
                            // prefix in the text is replaced with another.
                            var m = Regex.Match(copy.txtMessage, @"<iframe ([^(></iframe>)]*[^><]*)></iframe>", RegexOptions.IgnoreCase);

                            if (m.Success)
                            {
                                copy.WxFromNickName = m.Groups[1].Value;

                                copy.txtMessage = Regex.Replace(copy.txtMessage, @"<iframe [^(></iframe>)]*[^><]*></iframe>", "", RegexOptions.IgnoreCase);

                                copy.txtMessage = copy.txtMessage.Replace("http://srv.chatservice.example", "http://srv.chatmirror.example");
                            }

                            if (!string.IsNullOrEmpty(copy.WxFromNickName))
                            {
                                // The nickname is used as the lookup key in the group member list;
                                // when a member is found, that member's icon becomes the message's
                                // localurl for display.
                                var user = (WXUser)wxUser.GroupMembers.Get(copy.WxFromNickName);

                                if (user != null)
                                {
                                    copy.localurl = user.WxContact.cIco;
                                }
                            }

                            msgs2RemoveUrl.Add(copy);
                        }

                        // The read state is reported once per call and only when at least one
                        // message changed, keyed by the logged-in user and the chat partner.
                        if (count > 0) svc.UpdateReadInfo(chat.me.WxContact.WxUserName, wxUser.WxContact.WxUserName);
                    }

                    data["_webchatrecord"] = JsonConvert.SerializeObject(msgs2RemoveUrl);

                    this.BeginInvoke(new Action(() =>
                    {
                        this.SendMessageToBrowser("executeddmonreturndata", data);
                    }));
                }
                else
                {
                    //游客
                    var currentsession = SessionCacheManager.GetCacheModel<SessionItem>("usersession:" + AppGlobal.CurrentSelected, "");

                    if (this.IsDisposed || this._isDisposed)
                        return;

                    this.BeginInvoke(new Action(() =>
                    {
                        // Visitors use a different page message and send the session object
                        // directly instead of a JObject.
                        this.SendMessageToBrowser("executeddmonvisitordetail", currentsession);
                    }));
                }
            }
            catch (Exception ex)
            {
                // The log text is prefixed with a label saying the visitor-detail step failed.
                File.WriteAllText(ConstValue.GetLogFilename(), "游客详情:" + ex.ToString());
            }
        }


        /// <summary>
        /// Builds the side-panel data for the selected entry and sends it as the reply message.
        /// Colleagues get only a null detail; chats, friends and visitors get dictionaries, custom
        /// data and work orders.
        /// </summary>
        private void asyncGeValue2()
        {
            try
            {
                int kind = (int)AppGlobal.CurrentSelectedKind;

                JObject data = new JObject();
                data["_currentchat"] = AppGlobal.CurrentSelected;
                data["_currentkind"] = (int)AppGlobal.CurrentSelectedKind;

                if (AppGlobal.CurrentSelectedKind == EnumSelectedKind.colleague)
                {
                    data["_wcontactdetail"] = null;
                }
                else if (AppGlobal.CurrentSelectedKind == EnumSelectedKind.wchat
                    || AppGlobal.CurrentSelectedKind == EnumSelectedKind.wfriend)
                {
                    string[] keys = ((string)AppGlobal.CurrentSelected).Split('|');
                    WXUser wxUser = null;
                    
                    // Needs the "chatKey|userKey" form; a shorter selection ends the method before
                    // anything is sent.
                    if (keys.Length < 2) return;

                    string chatKey = keys[0];
                    string wKey = keys[1];

                    var chat = WeixinService.GetChatContext(chatKey);

                    if (chat == null)
                    {
                        return;
                    }

                    wxUser = chat.GetWxmegFromCache(wKey) as WXUser;

                    if (wxUser == null) return;

                    //visitor type
                    var type_data = SettingCacheManager.GetCacheList<DictionaryItem>("DataDicByCatalog:" + 1, "");
                    // Catalog 1 supplies the visitor-type options and catalog 2 the visitor-source
                    // options, both serialized for drop-downs on the page.
                    data["_visitortype"] = type_data == null ? null : JsonConvert.SerializeObject(type_data);

                    var source_data = SettingCacheManager.GetCacheList<DictionaryItem>("DataDicByCatalog:" + 2, "");
                    data["_visitorsource"] = source_data == null ? null : JsonConvert.SerializeObject(source_data);

                    // The custom-data list key joins the owner and the contact's current visitor
                    // value with '_', for example owner "A" and visitor 7 give "A_7".
                    var customlist = wxUser.Owner + "_" + wxUser.WxContact.wCurrentVisitor.ToString();

                    var customitem = (CustomItem)OperatorCacheManager.GetCustomItem(customlist, wKey);

                    if (customitem != null)
                    {
                        data["_customdata"] = JsonConvert.SerializeObject(customitem);
                    }

                    data["_wcontactdetail"] = JsonConvert.SerializeObject(wxUser.WxContact);

                    // The work-order visitor id is built as chatKey + "_" + the current visitor,
                    // and the query is called with arguments 0 and 50.
                    var workorders = new WCClient.Code.Data.WorkOrderData().GetWorkOrderListByVisitorID(chatKey + "_" + wxUser.WxContact.wCurrentVisitor, 0, 50);
                    data["_workorderlist"] = workorders == null ? null : JsonConvert.SerializeObject(workorders);
                }
                else
                {
                    //游客
                    var currentsession = SessionCacheManager.GetCacheModel<SessionItem>("usersession:" + AppGlobal.CurrentSelected, "");

                    if (currentsession != null)
                    {
                        //visitor type
                        var type_data = SettingCacheManager.GetCacheList<DictionaryItem>("DataDicByCatalog:" + 1, "");
                        data["_visitortype"] = type_data == null ? null : JsonConvert.SerializeObject(type_data);

                        var source_data = SettingCacheManager.GetCacheList<DictionaryItem>("DataDicByCatalog:" + 2, "");
                        data["_visitorsource"] = source_data == null ? null : JsonConvert.SerializeObject(source_data);

                        // A visitor's custom data is keyed by the session's wxorder_id, and is
                        // looked up only when that id is non-empty.
                        var customlist = (string)currentsession.wxorder_id;

                        if (!string.IsNullOrEmpty(customlist))
                        {
                            var customitem = (CustomItem)OperatorCacheManager.GetCustomItem(customlist, AppGlobal.CurrentSelected);

                            if (customitem != null)
                            {
                                data["_customdata"] = JsonConvert.SerializeObject(customitem);
                            }
                        }

                        // Cloud tasks are loaded only for sessions whose source is 3 or 4.
                        if (currentsession.source == 3 || currentsession.source == 4)
                        {
                            List<DummyCloudTaskItem> cachedata = null;

                            // A session synced more than one day ago is refreshed from the remote
                            // service; otherwise the cached task list is used.
                            if (currentsession.LastSynchTime < AppGlobal.Now.AddDays(-1))
                            {
                                var token = SettingCacheManager.GetMPAccessToken(true);

                                if (token != null)
                                {
                                    var isSynched = false;

                                    // The access token comes from a forced-refresh call, and
                                    // isSynched reports whether the remote call succeeded.
                                    cachedata = SynchCommonData.GetCloudTask((string)token.access_token, (string)currentsession.WxorderID, (string)currentsession.wCompanyID, 0, 2, out isSynched);

                                    // The tasks are cached and LastSynchTime is stamped only when
                                    // the sync succeeds with data; otherwise the next call tries
                                    // again, and this call sends a null task list.
                                    if (isSynched)
                                    {
                                        if (cachedata != null)
                                        {
                                            foreach (var item in cachedata)
                                            {
                                                SessionCacheManager.AddCacheModel<DummyCloudTaskItem>(item);
                                            }

                                            SessionCacheManager.UpdateCacheModel<SessionItem>(new Dictionary<string, object>() { { "LastSynchTime", AppGlobal.Now } }, "usersession:" + currentsession.wxorder_id);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // The cache key is "cloudtask:" + WxorderID + ":" + wCompanyID,
                                // for example "cloudtask:o1:c9".
                                cachedata = SessionCacheManager.GetCacheList<DummyCloudTaskItem>(String.Join("", new string[] { "cloudtask:", currentsession.WxorderID, ":", currentsession.wCompanyID }), "");
                            }

                            data["_cloudtasklist"] = cachedata == null ? null : JsonConvert.SerializeObject(cachedata);

                            // data is passed by ref, so AsyncLoadCloudTask can add to or replace
                            // the payload before it is sent.
                            AsyncLoadCloudTask(currentsession, ref data);
                        }
                    }

                    // For visitors, the contact-detail field carries the whole session object.
                    data["_wcontactdetail"] = currentsession == null ? null : JsonConvert.SerializeObject(currentsession);

                    List<WorkOrderItem> workorderlist = null;
                    if (currentsession != null)
                    {
                        workorderlist = new WCClient.Code.Data.WorkOrderData().GetWorkOrderListByVisitorID(currentsession.wxorder_id, 0, 50);
                    }

                    data["_workorderlist"] = workorderlist == null ? null : JsonConvert.SerializeObject(workorderlist);
                }

                if (this.IsDisposed || this._isDisposed)
                    return;

                this.BeginInvoke(new Action(() =>
                {
                    this.SendMessageToBrowser("executeddmonreturndatareply", data);
                }));
            }
            catch (Exception ex)
            {
                // The log text is prefixed with a label saying the session-detail step failed.
                File.WriteAllText(ConstValue.GetLogFilename(), "会话详情:" + ex.ToString());
            }
        }

        #region 维护列表
        /// <summary>
        /// Clears timed-out visitor sessions and tells the page which visitor ids were removed.
        /// </summary>
        private void AsyncMaintenanceList()
        {
            try
            {
                // A configured timeout below 15 minutes is replaced by 30: 10 becomes 30, while 20
                // stays 20.
                int timeout = Properties.Settings.Default.SessionTimeout >= 15 ? Properties.Settings.Default.SessionTimeout : 30;

                int len = SessionCacheManager.GetCacheCount<SessionItem>("");

                // With more than 6000 cached sessions, the 30-minute limit is forced and clearing
                // runs even when auto-clear is turned off.
                if (len > 6000)
                {
                    timeout = 30;
                }
                else if (Properties.Settings.Default.AutoClearTimeoutSession != 1)
                {
                    return;
                }

                // Server time is used instead of local time; when ServerTicks is 0 the value
                // equals DateTime.MinValue and nothing is cleared.
                DateTime timestamp = new DateTime(SynchData.ServerTicks);

                if (timestamp == DateTime.MinValue)
                    return;

                // Sessions older than server time minus the timeout are removed; at a server time
                // of 12:00 with a 30-minute timeout, the cutoff is 11:30.
                string[] vids = SessionCacheManager.ClearTimeoutSessions(timestamp.AddMinutes(-timeout));

                if (vids.Length == 0)
                    return;

                if (this.IsDisposed || this._isDisposed)
                    return;

                this.BeginInvoke(new Action(() =>
                {
                    // The cleared ids go to the page in one message, so it can drop those entries
                    // from its list.
                    this.SendMessageToBrowser("setassignedms", vids);
                }));
            }
            catch (Exception ex)
            {
                File.WriteAllText(ConstValue.GetLogFilename(), "UI维护列表:" + ex.ToString());
            }
        }
        #endregion
    }
}
