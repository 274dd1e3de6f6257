/*
 * LoadData takes one LoadDataMsg batch of sessions, messages and tracks and merges each part into
 * its cache. Sessions are merged first, so the message loop can read cached session state.
 * Messages are then filtered by type: some are dropped, some call side handlers such as
 * ctagchange, undomsg or clearsession, and the rest write their fields into the cached session.
 * After tracks are cached, the session marks collected along the way are reread from the cache
 * into the updates field, and updateoperators is rebuilt the same way. The browser step runs only
 * once the browser object exists and has been created, and any exception is logged instead of
 * being thrown.
 */
#pragma warning disable CS0165
#pragma warning disable RCS1036
#pragma warning disable RCS1118
#pragma warning disable RCS1090
#pragma warning disable RCS1192

using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Linq;
using System.Web;
using Net.HtmlUI;
using System.Collections.Concurrent;
using System.Media;
using System.Data.SQLite;
using System.Web.Routing;
using ThoughtWorks.QRCode.Codec;

using Newtonsoft.Json;

using WCClient.Forms;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.Models;

namespace WCClient.Forms
{
    public partial class frmMain : Formium
    {
        /// <summary>
        /// Returns nothing. Its results are the cache writes plus the unreads, updates and
        /// updateoperators fields, which are replaced rather than added to on each call that
        /// reaches them.
        /// </summary>
        private void LoadData(LoadDataMsg data)
        {
            // An exception, such as a malformed JSON payload in one message, abandons the rest of
            // the batch. Cache writes already made by earlier items stay in place.
            try
            {
                List<string> chatremind = new List<string>();
                List<string> msgremind = new List<string>();
                List<string> visitorremind = new List<string>();
                List<string> waitremind = new List<string>();

                //用于缓存需要检测的那部分会话
                List<string> modifysessions = new List<string>();
                // Each list below stays free of duplicates because every Add is guarded by a
                // Contains check.
                List<long> modifymsgs = new List<long>();
                List<long> modifytracks = new List<long>();
                List<long> modifyoperators = new List<long>();
                // Holds the last session fetched by SynchCommonData.GetSession for kefurefer and
                // systemclosechat messages. A later message in the batch overwrites an earlier
                // one.
                SessionItem switchsession = null;
                // Gets one entry per message whose content matched a sensitive keyword.
                List<SensWordsTipItem> senswordstips = new List<SensWordsTipItem>();

                // Replaced by an empty dictionary on every call, so nothing carries over from
                // earlier batches.
                unreads = new Dictionary<string, UnreadMessage>();

                if (data.sessions != null && data.sessions.Count > 0)
                {
                    SessionItem dummysession = null;

                    foreach (var session in data.sessions)
                    {
                        // Merges the incoming session into the session cache. A non-null return
                        // means this session gets no visitor reminder.
                        dummysession = SessionCacheManager.MergeSessionCacheModel(session, ".js-amsg");

                        // The mark is recorded before any of the continues below, so every
                        // incoming session is reread later, whether or not it earns a reminder.
                        if (!modifysessions.Contains(session.sessionmark)) modifysessions.Add(session.sessionmark);

                        if (dummysession != null)
                        {
                            continue;
                        }

                        // Only sessions whose sessionstateid equals 1 can get a visitor reminder.
                        if (session.sessionstateid != 1)
                        {
                            continue;
                        }

                        // Operators holding permission k34 get no visitor reminder.
                        if (Config.Permission.HasPermission(EnumOperatorPermission.k34))
                        {
                            continue;
                        }

                        if (!visitorremind.Contains(session.sessionmark)) visitorremind.Add(session.sessionmark);
                    }
                }

                if (data.msgs != null && data.msgs.Count > 0)
                {
                    //UI Updates

                    Dictionary<string, dynamic> updatesessionfields = new Dictionary<string, dynamic>();
                    // Both dictionaries are reused and cleared at the top of each iteration, so
                    // fields from one message never leak into the next.
                    Dictionary<string, dynamic> updatemessagefields = new Dictionary<string, dynamic>();

                    EnumMsgType msgtype = EnumMsgType.unknown;
                    string chatremindMessage = String.Empty;
                    bool isoperatorself = false;

                    foreach (var msg in data.msgs)
                    {
                        updatesessionfields.Clear();
                        updatemessagefields.Clear();

                        // The cache key is built from the message's session mark. For example,
                        // mark "abc" gives ".js-ses.abc.p3".
                        SessionItem session = SessionCacheManager.GetCacheModel<SessionItem>(String.Concat(".js-ses.", msg.sessionmark, ".p3"));

                        // Keyword checking needs the feature on, a non-empty word list, and one of
                        // three cases: the configured group is ours, the configured operator is
                        // us, or SensAttCurrent is 1 and the cached session is ours. The last case
                        // needs a cached session, so uncached sessions are checked only under the
                        // first two.
                        if (Config.SensAttEnable == 1 && !String.IsNullOrEmpty(Config.SensAttWords)
                            && (Config.SensAttGroup == Config.GroupID || Config.SensAttOperator == Config.OperatorID || (Config.SensAttCurrent == 1 && session != null && session.operatorid == Config.OperatorID)))
                        {
                            // A null or empty result means no keyword matched, and no tip is
                            // added.
                            List<string> senskeywords = CheckData.MatchKeyWords(msg.msgcontent, Config.SensAttWords);
                            if (senskeywords != null && senskeywords.Count > 0)
                            {
                                // The tip keeps the whole message as JSON and joins the matched
                                // words with "</br>". Matches "a" and "b" give "a</br>b".
                                senswordstips.Add(new SensWordsTipItem()
                                {
                                    msgmark = msg.msgmark,
                                    message = JsonConvert.SerializeObject(msg),
                                    session = session,
                                    keywords = string.Join("</br>", senskeywords)
                                });
                            }
                        }

                        // A msgtypeid with no named case in the switch falls to its default branch
                        // and is skipped after caching.
                        msgtype = (EnumMsgType)msg.msgtypeid;
                        chatremindMessage = msg.msgcontent;

                        bool discardkefurefer = true;//按照前端给的意见 永远不加这个额外的坐席接入会话的消息
                        //丢弃 触发邀请触发的主动邀请成功的消息（因为这条消息是tips消息 没有实际发出去过 也就没意义）
                        if (msgtype == EnumMsgType.kefurefer)
                        {
                            // An eid that can't convert to a number throws, which ends the batch
                            // in the outer catch.
                            if (Convert.ToInt64(msg.actmsg["eid"]) == 15)
                            {
                                switchsession = SynchCommonData.GetSession(msg.sessionmark, msg.receiverid.ToString());
                                continue;
                            }

                            // A kefurefer message for an uncached session gets an empty visitor
                            // name here.
                            chatremindMessage = $"{session?.visitor}请求了接入";
                        }

                        // The flag is set to true above, so every kefurefer message reaching this
                        // point is dropped as well. The reminder text built above goes no further,
                        // and kefurefer messages are never cached.
                        if (discardkefurefer && msgtype == EnumMsgType.kefurefer)
                        {
                            //丢弃 自己接入会话的消息
                            {
                                switchsession = SynchCommonData.GetSession(msg.sessionmark, msg.receiverid.ToString());
                                continue;
                            }
                        }

                        // Invitation-created messages are dropped before caching.
                        if (msgtype == EnumMsgType.invitecreated)
                        {
                            continue;
                        }

                        // Every message that gets past the filters above is cached here, including
                        // types the switch then skips with continue. The switch only decides
                        // whether the cached session is updated.
                        MessageCacheManager.AddCacheModel<MessageItem>(msg);

                        // A break goes on to the session field update below. A continue leaves the
                        // session untouched, but the message stays cached.
                        switch (msgtype)
                        {
                            case EnumMsgType.visitormsg:
                            case EnumMsgType.visitorendchat:
                            case EnumMsgType.visitoracceptinvite:
                            case EnumMsgType.visitorrefuseinvite:
                                // With no cached session, a visitor-side message counts as
                                // belonging to this operator.
                                isoperatorself = session == null ? true : session.operatorid == Config.OperatorID;
                                break;
                            case EnumMsgType.ctagchange:
                                ctagchange(msg);
                                break;
                            case EnumMsgType.systemclosechat:
                                // For this and several later types, a session missing from the
                                // cache is fetched with SynchCommonData.GetSession so the field
                                // update below can still apply.
                                if (session == null) session = SynchCommonData.GetSession(msg.sessionmark, msg.receiverid.ToString());
                                break;
                            case EnumMsgType.clearsession:
                                clearsession(msg.msgcontent);
                                break;
                            case EnumMsgType.undomsg:
                                undomsg(msg);
                                break;
                            case EnumMsgType.mpunsubscribe:
                            case EnumMsgType.mpsubscribe:
                                if (session == null) session = SynchCommonData.GetSession(msg.sessionmark, msg.receiverid.ToString());
                                break;
                            case EnumMsgType.lmstatuschange:
                                lmstatuschange();
                                break;
                            case EnumMsgType.wifimsg:
                            case EnumMsgType.locationmsg:
                                break;
                            case EnumMsgType.pushsuccess:
                            case EnumMsgType.pushfail:
                                break;
                            case EnumMsgType.operatorstatuschange:
                                // An operator's own status changes are ignored. Other operators'
                                // changes reach operatorstatusMsg only when this operator is the
                                // configured SensAttOperator.
                                VisitorStatusMsg ostatus = JsonConvert.DeserializeObject<VisitorStatusMsg>(msg.msgcontent);
                                if (ostatus.operatorid == Config.OperatorID) break;
                                if (Config.SensAttOperator != Config.OperatorID) break;
                                operatorstatusMsg(ostatus);
                                break;
                            case EnumMsgType.modvisitortags:
                                continue;
                            case EnumMsgType.operatorinputting:
                            case EnumMsgType.operatorinputend:
                            case EnumMsgType.scoremsg:
                            case EnumMsgType.autoreply:
                                continue;
                            case EnumMsgType.robotmsg:
                                continue;
                            case EnumMsgType.operatordirectchat:
                            case EnumMsgType.operatoracceptchat:
                            case EnumMsgType.operatoraccepttransferchat:
                            case EnumMsgType.operatorstartinnerchat:
                            case EnumMsgType.modtrackrefer:
                                if (session == null) session = SynchCommonData.GetSession(msg.sessionmark, msg.receiverid.ToString());
                                break;
                            case EnumMsgType.operatorinvitechat:
                                if (session == null) session = SynchCommonData.GetSession(msg.sessionmark, msg.receiverid.ToString());
                                // When SensAttGroup matches this group, the invite id goes into
                                // modifymsgs and the session is not updated. Otherwise the message
                                // falls through to the update.
                                InviteActMsg invite = JsonConvert.DeserializeObject<InviteActMsg>(msg.msgcontent);
                                if (Config.SensAttGroup == Config.GroupID)
                                {
                                    if (!modifymsgs.Contains(invite.inviteid)) modifymsgs.Add(invite.inviteid);
                                    continue;
                                }
                                break;
                            case EnumMsgType.operatorinvitescore:
                            case EnumMsgType.operatorcancelinvite:
                                break;
                            case EnumMsgType.subscribemsg:
                            case EnumMsgType.keywordmsg:
                            case EnumMsgType.mpscan:
                            case EnumMsgType.mpmenuclick:
                            case EnumMsgType.mpapptrack:
                            case EnumMsgType.receivereply:
                            case EnumMsgType.mpcodereply:
                            case EnumMsgType.mpscanreply:
                            case EnumMsgType.mpscanposter:
                            case EnumMsgType.mpscanposterreply:
                                break;
                            case EnumMsgType.annotatemsg:
                                break;
                            case EnumMsgType.operatorrefuseransferchat:
                                // The handler runs before the session lookup, with the message
                                // alone.
                                operatorrefuseransferchat(msg);
                                if (session == null) session = SynchCommonData.GetSession(msg.sessionmark, msg.receiverid.ToString());
                                break;
                            case EnumMsgType.selfmenuclick:
                                break;
                            case EnumMsgType.operatortransferchat:
                                if (session == null) session = SynchCommonData.GetSession(msg.sessionmark, msg.receiverid.ToString());
                                break;
                            case EnumMsgType.operatorevaluatechat:
                                if (session == null) session = SynchCommonData.GetSession(msg.sessionmark, msg.receiverid.ToString());
                                break;
                            case EnumMsgType.visitorstatuschange:
                                if (session == null) continue;//session 有时候出去后会是null,客户端不用考虑 服务端处理
                                VisitorStatusMsg vstatus = JsonConvert.DeserializeObject<VisitorStatusMsg>(msg.msgcontent);
                                // Only a visitorstatus of 2 goes on to update the session.
                                if (vstatus.visitorstatus != 2) continue;//过滤掉客户端无关的消息
                                break;
                            case EnumMsgType.visitorininputting:
                                // Typing notices apply only when they come from the session's own
                                // visitor, and they never update session fields.
                                if (session != null && session.visitorid == msg.senderid)
                                {
                                    visitorInputtingMsg(session);
                                }
                                continue;
                            case EnumMsgType.visitorininputend:
                                continue;
                            case EnumMsgType.modbaseinfo:
                                if (session == null) session = SynchCommonData.GetSession(msg.sessionmark, msg.receiverid.ToString());
                                break;
                            case EnumMsgType.chatexplain:
                            case EnumMsgType.systemmsg:
                                break;
                            case EnumMsgType.collectmsg:
                                break;
                            default:
                                continue;
                        }

                        // These five fields are written into the cached session at the end of the
                        // iteration. For several messages in one session, the last one in batch
                        // order wins.
                        updatesessionfields[".hide"] = 0;
                        updatesessionfields[".p1"] = msg.msgid;
                        updatesessionfields[".p2"] = msg.msgmark;
                        updatesessionfields[".p3"] = msg.msgtime;
                        updatesessionfields[".js-lam"] = msg.msgcontent;

                        updatemessagefields[".msg .c"] = EmojiHelper.DecodeHtml(msg.msgcontent);

                        if (msgtype == EnumMsgType.visitorendchat)
                        {
                            // Builds the end-of-chat text from the visitor name, or the
                            // placeholder text when the session isn't cached, a space, and one of
                            // two alert keywords. Alertkeyword is used when msgremind holds the
                            // mark, otherwise Alertkeywordfloor. For visitor "Ann" with no pending
                            // reminder, the text is "Ann " plus Alertkeywordfloor.
                            updatesessionfields[".js-amsg"] = StringHelper.MergeString(session == null ? "[旧系统数据]" : session.visitor, " ", msgremind.Contains(msg.sessionmark) ? WCClient.Code.Config.UserSetting.Alertkeyword : WCClient.Code.Config.UserSetting.Alertkeywordfloor);
                        }

                        // The mark is removed, so only the first such message per session clears
                        // the reminder, marks the message read and sets the visitor's message
                        // status to 2.
                        if (msgremind.Contains(msg.sessionmark))
                        {
                            updatesessionfields[".remind"] = 0;
                            msgremind.Remove(msg.sessionmark);

                            updatemessagefields[".js-read"] = 1;

                            SynchCommonData.UpdateVisitorMsgStatus(msg.visitorid, 2);
                        }

                        // A system close records the session in switchsession and skips the
                        // tracking and the cache update below. The message itself was already
                        // cached above.
                        if (msgtype == EnumMsgType.systemclosechat)
                        {
                            switchsession = SynchCommonData.GetSession(msg.sessionmark, msg.receiverid.ToString());
                            continue;
                        }

                        //发送心跳 - 让其他未在线的客服知道此会话在客户端负责 以免发送信息流失
                        if (session != null && !modifysessions.Contains(session.sessionmark))
                        {
                            // Sessions that are touched only by messages, and were not in
                            // data.sessions, are added here so they are reread below too.
                            modifysessions.Add(session.sessionmark);
                        }

                        // A session that is neither cached nor fetched above gets no field update.
                        if (session != null && updatesessionfields.Count > 0)
                        {
                            SessionCacheManager.UpdateCacheModel<SessionItem>(updatesessionfields, String.Concat(".js-ses.", session.sessionmark, ".p3"));
                        }
                    }
                }

                if (data.tracks != null && data.tracks.Count > 0)
                {
                    foreach (var track in data.tracks)
                    {
                        // Every track is cached, including repeats, while modifytracks lists each
                        // trackid once.
                        TrackCacheManager.AddCacheModel<TmpTrackItem>(track);

                        if (modifytracks.Contains(track.trackid)) continue;
                        modifytracks.Add(track.trackid);
                    }
                }

                // Reset first, so a batch with no touched sessions leaves updates null rather than
                // holding the previous batch's list.
                this.updates = null;

                //更新当前操作员负责的会话   
                if (modifysessions.Count > 0)
                {
                    this.updates = new List<SessionItem>();
                    foreach (var ses in modifysessions)
                    {
                        // Each session is reread after all merges and field updates, so the list
                        // shows the final cached state. The order is the order marks were first
                        // recorded: sessions from data.sessions first, then those touched only by
                        // messages.
                        updates.Add(SessionCacheManager.GetCacheModel<SessionItem>(string.Concat(".js-ses.", ses, ".p3")));
                    }
                }

                this.updateoperators = null;

                if (modifyoperators.Count > 0)
                {
                    this.updateoperators = new List<OperatorItem>();

                    foreach (long operatorid in modifyoperators)
                    {
                        // The key is ".js-op." plus the id. For example, id 42 gives ".js-op.42".
                        // Ids with no cached operator are left out of the list.
                        OperatorItem item = OperatorCacheManager.GetCacheModel<OperatorItem>(String.Concat(".js-op.", operatorid));
                        if (item == null)
                        {
                            continue;
                        }
                        this.updateoperators.Add(item);
                    }

                }


                // Returning here skips only the browser step. The caches and the updates and
                // updateoperators fields are already set.
                if (this.BrowserObject == null || this.IsBrowseCreated == false)
                {
                    return;
                }

                this.BrowseDelayInvokeAction(new Action((Action)delegate
                {
                }));
            }
            catch (Exception ex)
            {
                // The exception is logged under the "LoadData" tag and is not thrown again.
                LogHelper.ErrorLog("LoadData", ex);
            }

        }
    }
}

#pragma warning restore CS0169
#pragma warning restore CS0108
