/*
 * Builds JSON snapshots of the current chat selection for the HTML UI and periodically purges
 * timed-out sessions. SendSelectedChatDetails and SendSelectionDetailsWithWorkOrders both read the
 * shared AppGlobal.CurrentSelected and CurrentSelectedKind and branch on the kind. Each fills a
 * JObject from caches, chat contexts and work-order data, then serializes it and posts it with
 * BeginInvoke to App.OnReceiveCurrentChatInfo or App.OnReceiveCurrentWorkOrderInfo. Most nested
 * values are serialized to JSON strings before being stored, so the receiver gets strings it must
 * parse again. MonitorSessionTimeouts picks a timeout in minutes, asks the session cache to clear
 * sessions older than a server-time cutoff, and reloads the session list on the UI thread when any
 * ids come back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using WCClient.Properties;
using WCClient.Code;
using WCClient.Code.Common;
using System.Security.Cryptography;
using Net.HtmlUI;
using Newtonsoft.Json;
using WCClient.Code.WeiXin.Models;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace WCClient.Forms
{
    public partial class frmMain : Formium
    {
        /// <summary>
        /// Posts the chat header payload for the current selection; "selected" and "chatstate" are
        /// always filled, other fields depend on the kind, and any early return before BeginInvoke
        /// means no message reaches the UI.
        /// </summary>
        private void SendSelectedChatDetails()
        {
            try
            {
                JObject data = new JObject();
                data["selected"] = AppGlobal.CurrentSelected;
                // The enum is sent as its integer value, so the UI matches kinds by number.
                data["chatstate"] = (int)AppGlobal.CurrentSelectedKind;
                if (AppGlobal.CurrentSelectedKind == EnumSelectedKind.colleague)
                {
                    // Colleague operators are cached under "OPERATORPAIR-" plus the selection,
                    // e.g. selection "abc" reads key "OPERATORPAIR-abc"; a cache miss sends
                    // showtask as null.
                    Code.Models.OperatorItem op = OperatorCacheManager.GetCacheModel<Code.Models.OperatorItem>("OPERATORPAIR-" + AppGlobal.CurrentSelected, "");
                    data["showtask"] = op == null ? null : JsonConvert.SerializeObject(op);
                    // BeginInvoke needs a live window handle, so nothing is posted once the form
                    // is being torn down.
                    if (this.IsDisposed || this.Disposing) return;
                    this.BeginInvoke(new Action(() =>
                    {
                        this.App.OnReceiveCurrentChatInfo(this, JsonConvert.SerializeObject(data));
                    }));
                }
                else if (AppGlobal.CurrentSelectedKind == EnumSelectedKind.wuser)
                {
                    // For this kind the selection holds the WXUser object itself; if it holds
                    // another type the cast throws and the catch below logs it, so no message is
                    // posted.
                    Code.WeiXin.Models.WXUser sect = (Code.WeiXin.Models.WXUser)AppGlobal.CurrentSelected;
                    data["showtask"] = sect == null ? null : JsonConvert.SerializeObject(sect.DefaultName);
                    this.BeginInvoke(new Action(() =>
                    {
                        this.App.OnReceiveCurrentChatInfo(this, JsonConvert.SerializeObject(data));
                    }));
                }
                else if (AppGlobal.CurrentSelectedKind == EnumSelectedKind.wfriend)
                {
                    // The selection is "owner|username", e.g. "acct1|wxid_9" looks up the context
                    // of "acct1" and then contact "wxid_9"; without a '|' showtask becomes null
                    // but the message is still sent.
                    string[] vv = ((string)AppGlobal.CurrentSelected).Split('|');
                    Code.WeiXin.Models.WXUser sect = null;
                    if (vv.Length > 1)
                    {
                        Code.WeiXin.Services.ChatContext context = Code.WeiXin.Services.GlobalContext.GetChatContext(vv[0]);
                        if (context != null)
                        {
                            sect = context.GetSectByUserName(vv[1]) as Code.WeiXin.Models.WXUser;
                        }
                    }

                    data["showtask"] = sect == null ? null : JsonConvert.SerializeObject(sect.DefaultName);
                    this.BeginInvoke(new Action(() =>
                    {
                        this.App.OnReceiveCurrentChatInfo(this, JsonConvert.SerializeObject(data));
                    }));
                }
                else if (AppGlobal.CurrentSelectedKind == EnumSelectedKind.wchat)
                {
                    // Same "owner|id" format, but with no length check, so a value without '|'
                    // throws on vv[1], is logged, and nothing is posted.
                    string[] vv = ((string)AppGlobal.CurrentSelected).Split('|');
                    string owner = vv[0];
                    string uniqueid = vv[1];

                    Code.WeiXin.Services.ChatContext context = Code.WeiXin.Services.GlobalContext.GetChatContext(owner);
                    if (context == null)
                    {
                        return; //session有问题
                    }

                    Code.WeiXin.Models.WXUser fromuser = context.GetSectByUserName(uniqueid) as Code.WeiXin.Models.WXUser;
                    if (fromuser == null)
                    {
                        return;
                    }

                    data["showtask"] = JsonConvert.SerializeObject(fromuser.DefaultName);
                    // ownername is the signed-in account's display name, taken from the context's
                    // own user.
                    data["ownername"] = JsonConvert.SerializeObject(context.me.DefaultName);

                    List<WXMsg> unreadmsgs = fromuser.GetMsgFromAll();
                    Code.WeiXin.Services.ChatService saveservice = Code.WeiXin.Services.GlobalContext.GetChatService(owner);
                    if (saveservice == null) return;
                    // Collects, in the original order, either each message unchanged or a
                    // rewritten clone of it.
                    List<WXMsg> unreadmsgsfixed = new List<WXMsg>();
                    if (unreadmsgs != null && unreadmsgs.Count > 0)
                    {
                        int imagecount = 0;
                        foreach (WXMsg wxMsg in unreadmsgs)
                        {
                            // Type 1 messages from the other side are flagged IsSendBySelf on the
                            // original object, so the change stays on the stored message, and each
                            // one is counted for the read update after the loop.
                            if (wxMsg.Type == 1 && !wxMsg.IsSendBySelf)
                            {
                                wxMsg.IsSendBySelf = true;
                                imagecount++;
                            }

                            // A message is only rewritten when its content contains localized
                            // string 20198 and the contact has at least one group member; all
                            // others pass through as they are.
                            if (!wxMsg.Content.Contains((string)GetLocalizedString(20198)) || fromuser.GroupMembers.Count <= 0)
                            {
                                //不修正类型
                                unreadmsgsfixed.Add(wxMsg);
                                continue;
                            }

                            //群聊修正类型
                            WXMsg fixedmsg = (WXMsg)wxMsg.Clone();
                            // When localized pattern 20206 matches, its first capture group
                            // becomes the sender, every match is stripped from the content, and
                            // localized text 20284 is replaced by 20290; without a match the clone
                            // is added with its content unchanged.
                            Match match = Regex.Match(fixedmsg.Content, (string)GetLocalizedString(20206), RegexOptions.IgnoreCase);
                            if (match.Success)
                            {
                                fixedmsg.FromUserName = match.Groups[1].Value;
                                fixedmsg.Content = Regex.Replace(fixedmsg.Content, (string)GetLocalizedString(20206), "", RegexOptions.IgnoreCase);
                                fixedmsg.Content = fixedmsg.Content.Replace((string)GetLocalizedString(20284), (string)GetLocalizedString(20290));
                            }

                            // Resolves the sender to a group member to fill AtSomeBody with their
                            // display name; an unknown sender leaves AtSomeBody unset.
                            if (!string.IsNullOrEmpty(fixedmsg.FromUserName))
                            {
                                Code.WeiXin.Models.WXUser member = (Code.WeiXin.Models.WXUser)fromuser.GetGroupMember(fixedmsg.FromUserName);
                                if (member != null)
                                {
                                    fixedmsg.AtSomeBody = member.DefaultName;
                                }
                            }

                            //添加
                            unreadmsgsfixed.Add(fixedmsg);
                        }
                        // Runs once per call after the loop, and only when at least one message
                        // was flagged above.
                        if (imagecount > 0) WCClient.Code.SynchData.UpdateChatMessageReaded(saveservice, context.me.DefaultName, fromuser.DefaultName);
                    }
                    // An empty list serializes to "[]", so chathistorys is present even when there
                    // are no messages.
                    data["chathistorys"] = JsonConvert.SerializeObject(unreadmsgsfixed);
                    this.BeginInvoke(new Action(() =>
                    {
                        this.App.OnReceiveCurrentChatInfo(this, JsonConvert.SerializeObject(data));
                    }));
                }
                else
                {
                    // For any other kind the payload carries only selected and chatstate.
                    Code.Models.SessionItem currentsession = SessionCacheManager.GetCacheModel<Code.Models.SessionItem>("SESSION-" + AppGlobal.CurrentSelected + "-conversation", "");
                    if (this.IsDisposed || this.Disposing) return;
                    this.BeginInvoke(new Action(() =>
                    {
                        this.App.OnReceiveCurrentChatInfo(this, JsonConvert.SerializeObject(data));
                    }));
                }
            }
            catch (Exception ex)
            {
                // On any failure the exception is logged and the UI gets no chat info for this
                // selection.
                LogHelper.Log("GetCompanyStateList_Error:" + ex.ToString());
            }
        }

        /// <summary>
        /// Posts the work-order panel payload for the current selection: state lists, custom
        /// record, cloud tasks and up to the work orders the data layer returns for arguments 0 and
        /// 50.
        /// </summary>
        private void SendSelectionDetailsWithWorkOrders()
        {
            try
            {
                JObject data = new JObject();
                int chatstate = (int)AppGlobal.CurrentSelectedKind;
                data["selected"] = AppGlobal.CurrentSelected;
                data["chatstate"] = chatstate;

                if (AppGlobal.CurrentSelectedKind == EnumSelectedKind.colleague)
                {
                    // Colleagues get an explicit null showtask and no work-order fields.
                    data["showtask"] = null;
                }
                else if (AppGlobal.CurrentSelectedKind == EnumSelectedKind.wchat || AppGlobal.CurrentSelectedKind == EnumSelectedKind.wfriend)
                {
                    // Both chat kinds need "owner|id"; a value with fewer parts returns without
                    // posting anything.
                    string[] vv = ((string)AppGlobal.CurrentSelected).Split('|');
                    Code.WeiXin.Models.WXUser fromuser = null;
                    if (vv.Length < 2)
                        return;
                    string owner = vv[0];
                    string uniqueid = vv[1];
                    Code.WeiXin.Services.ChatContext context = Code.WeiXin.Services.GlobalContext.GetChatContext(owner);
                    if (context == null)
                    {
                        return; //session有问题
                    }
                    fromuser = context.GetSectByUserName(uniqueid) as Code.WeiXin.Models.WXUser;
                    if (fromuser == null) return;

                    // The int concatenates into the keys "ORDERSTATE-1" and "ORDERSTATE-2", whose
                    // lists go to dictionaryitemstates and dictionaryitemstatesopen.
                    List<Code.Models.DictionaryItem> stateclosedworkorder = Code.SettingCacheManager.GetCacheList<Code.Models.DictionaryItem>("ORDERSTATE-" + 1, "");
                    data["dictionaryitemstates"] = stateclosedworkorder == null ? null : JsonConvert.SerializeObject(stateclosedworkorder);

                    List<Code.Models.DictionaryItem> stateopenworkorder = Code.SettingCacheManager.GetCacheList<Code.Models.DictionaryItem>("ORDERSTATE-" + 2, "");
                    data["dictionaryitemstatesopen"] = stateopenworkorder == null ? null : JsonConvert.SerializeObject(stateopenworkorder);

                    // The custom record key is the contact's Owner, a dash and the Md5Hash of its
                    // display name, so a contact whose DefaultName changes maps to a different
                    // record.
                    string factory = fromuser.Owner + "-" + QcellCore.UstcQcellCore.Md5Hash(fromuser.DefaultName);

                    Code.Models.CustomItem qcell = (Code.Models.CustomItem)CustomCacheManager.GetCacheModel(factory, uniqueid);
                    if (qcell != null)
                    {
                        data["cloudtaskrecords"] = JsonConvert.SerializeObject(qcell);
                    }

                    data["showtask"] = JsonConvert.SerializeObject(fromuser.DefaultName);
                    // Work orders are looked up by "owner-UniqueId", e.g. owner "acct1" and
                    // UniqueId "u7" give "acct1-u7".
                    List<Code.Models.WorkOrderItem> list2 = new Code.Data.WorkOrderData().GetWorkOrderListByVisitorID(owner + "-" + fromuser.UniqueId, 0, 50);
                    data["workorders"] = list2 == null ? null : JsonConvert.SerializeObject(list2);
                }
                else
                {
                    // Uses the same "SESSION-<selection>-conversation" key as the chat payload; on
                    // a miss showtask and workorders are sent as null and no state lists are
                    // added.
                    Code.Models.SessionItem sessionModel = SessionCacheManager.GetCacheModel<Code.Models.SessionItem>("SESSION-" + AppGlobal.CurrentSelected + "-conversation", "");
                    if (sessionModel != null)
                    {
                        List<Code.Models.DictionaryItem> stateclosedworkorder = Code.SettingCacheManager.GetCacheList<Code.Models.DictionaryItem>("ORDERSTATE-" + 1, "");
                        data["dictionaryitemstates"] = stateclosedworkorder == null ? null : JsonConvert.SerializeObject(stateclosedworkorder);

                        List<Code.Models.DictionaryItem> stateopenworkorder = Code.SettingCacheManager.GetCacheList<Code.Models.DictionaryItem>("ORDERSTATE-" + 2, "");
                        data["dictionaryitemstatesopen"] = stateopenworkorder == null ? null : JsonConvert.SerializeObject(stateopenworkorder);

                        // cloudtaskrecords is only set when the session has a non-empty Owner and
                        // a non-null CloudTaskRecords.
                        string factory = sessionModel.Owner;
                        if (!string.IsNullOrEmpty(factory))
                        {
                            Code.Models.CustomItem qcell = (Code.Models.CustomItem)sessionModel.CloudTaskRecords;
                            if (qcell != null)
                            {
                                data["cloudtaskrecords"] = JsonConvert.SerializeObject(qcell);
                            }
                        }
                        // Only session types 3 and 4 carry cloud tasks and the extra fields added
                        // below.
                        if (sessionModel.SessionType == 3 || sessionModel.SessionType == 4)
                        {
                            List<Code.Models.DummyCloudTaskItem> questions = null;

                            // Refetches when the last task update is over a day old, e.g. 25 hours
                            // ago fetches remotely while 23 hours ago reads the cached list; a
                            // null token leaves questions null, so cloudtasks is sent as null.
                            if (DateTime.Now - sessionModel.LastUpdateTaskTime > TimeSpan.FromDays(1))
                            {
                                Code.Models.TokenItem token = SettingCacheManager.GetMPAccessToken(true);
                                if (token != null)
                                {
                                    bool isfresh = false;
                                    questions = SynchCommonData.GetCloudTask(token.token, sessionModel.appid, sessionModel.openid, 0, 2, ref isfresh);
                                    // When isfresh is false the fetched tasks are still sent but
                                    // neither cached nor timestamped, so the next call fetches
                                    // again.
                                    if (isfresh)
                                    {
                                        if (questions != null)
                                        {
                                            foreach (Code.Models.DummyCloudTaskItem item in questions)
                                            {
                                                SessionCacheManager.AddCacheModel(item);
                                            }
                                            // The timestamp is only moved after the tasks are
                                            // cached, which keeps the one-day check tied to a
                                            // successful store.
                                            SessionCacheManager.UpdateCacheModel<Code.Models.SessionItem>(new Dictionary<string, object>()
                                        {
                                            {"LastUpdateTaskTime",DateTime.Now }
                                        }, "SESSION-" + sessionModel.Owner + "-conversation");
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Cached tasks live under "SHORTTASK-" plus appid, "-bw-wt-",
                                // openid and "-st".
                                questions = SessionCacheManager.GetCacheList<Code.Models.DummyCloudTaskItem>("SHORTTASK-" + sessionModel.appid + "-bw-wt-" + sessionModel.openid + "-st", "");
                            }
                            data["cloudtasks"] = questions == null ? null : JsonConvert.SerializeObject(questions);
                            // data is passed by ref, so the helper may add fields to it or replace
                            // it before it is posted.
                            WhenSessionIs3Or4ReturnExpandInfo(sessionModel, ref data);
                        }
                    }
                    data["showtask"] = sessionModel == null ? null : JsonConvert.SerializeObject(sessionModel);

                    List<Code.Models.WorkOrderItem> list2 = null;
                    if (sessionModel != null)
                        list2 = new Code.Data.WorkOrderData().GetWorkOrderListByVisitorID(sessionModel.Owner, 0, 50);
                    data["workorders"] = list2 == null ? null : JsonConvert.SerializeObject(list2);
                }
                // One disposal check covers every branch that reaches this point.
                if (this.IsDisposed || this.Disposing) return;
                this.BeginInvoke(new Action(() =>
                {
                    this.App.OnReceiveCurrentWorkOrderInfo(this, JsonConvert.SerializeObject(data));
                }));
            }
            catch (Exception ex)
            {
                LogHelper.Log("GetCompanyWorkOrderList_Error:" + ex.ToString());
            }
        }

        /// <summary>
        /// Purges idle sessions; it does nothing unless there are over 6000 cached sessions or
        /// Balance is 1.
        /// </summary>
        private void MonitorSessionTimeouts()
        {
            try
            {
                //查看session是否超时
                int iTimeout = Settings.Default.SessionTimeout < 15 ? 30 : Settings.Default.SessionTimeout;

                // Over 6000 cached sessions forces 30 minutes whatever Balance is; otherwise
                // Balance must be 1 or the method returns without purging.
                if (SessionCacheManager.GetCacheCount<WCClient.Code.Models.SessionItem>("") > 6000)
                {
                    iTimeout = 30;
                }
                else if (Settings.Default.Balance == 1)
                {
                    iTimeout = Settings.Default.SessionTimeout < 15 ? 30 : Settings.Default.SessionTimeout;
                }
                else
                {
                    return;
                }

                // Server ticks of zero give DateTime.MinValue, which means no server time is known
                // yet, so the purge waits.
                DateTime now = new DateTime(SynchData.ServerTicks);
                if (now == DateTime.MinValue) return;

                // The cutoff is server time minus the timeout, e.g. now 10:00 with 30 minutes
                // passes 09:30; the returned list holds the ids the cache reports.
                List<string> vids = SessionCacheManager.ClearTimeoutSessions(now.AddMinutes(0 - iTimeout));

                if (vids.Count == 0)
                {
                    return;
                }
                if (this.IsDisposed || this.Disposing) return;
                // Cache reset and list refresh run on the UI thread, and only when at least one id
                // came back.
                this.BeginInvoke(new Action(() =>
                {
                    SessionCacheManager.ClearData();
                    RefreshSessionItem();
                }));
            }
            catch (Exception ex)
            {
                // Failures are logged and the next call tries again from scratch.
                LogHelper.Log("ClearTimeOutSessions_Error:" + ex.ToString());
            }
        }

        /// <summary>
        /// Shared lookup of a resource string by numeric id; callers here cast the result to string
        /// before using it as text or a regex pattern.
        /// </summary>
        internal static string GetLocalizedString(int id)
        {
            return ResourceLookup.StringTable.kfkltptokUF(id);
        }
    }
}
