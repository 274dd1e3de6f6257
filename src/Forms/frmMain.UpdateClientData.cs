/*
 * Applies one batch of synchronisation data from the server to the local caches, then pushes the
 * changes to the embedded HTML page. The work runs on a background task in three passes: sessions
 * are merged into the session cache, messages are dispatched by type, and tracks are added to the
 * track cache. While it runs, the method builds lists of changed session, message, track and
 * operator ids, plus reminder lists and per-session unread summaries. Once all caches are written,
 * it marshals to the UI thread and hands the collected ids and the freshly read cache rows to a
 * script call in one go. Any exception in the passes abandons the whole batch, so nothing is
 * pushed for it.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Net.HtmlUI;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.Models;

namespace WCClient.Forms
{
    public partial class frmMain : Formium
    {
        /// <summary>
        /// Returns at once. All work runs on a thread-pool task that the caller never awaits, so
        /// failures are caught and logged inside rather than surfaced to the caller.
        /// </summary>
        public void UpdateClientData(SynchData data)
        {
            // The returned task is discarded. The outer try/catch is therefore the only place
            // errors from this batch are observed.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // The four reminder lists hold session or message ids the page should alert
                    // on. Each list is deduplicated with Contains checks before every Add, so an
                    // id appears once however many messages in the batch refer to it.
                    var chatremind = new List<string>();
                    var msgremind = new List<string>();
                    var visitorremind = new List<string>();
                    var waitremind = new List<string>();
                    var modifysessions = new List<string>();
                    // Message, track and operator ids are longs, while session ids are strings.
                    // These lists become the "oids" and "tis" payloads and drive the operator
                    // re-read near the end.
                    var modifymsgs = new List<long>();
                    var modifytracks = new List<long>();
                    var modifyoperators = new List<long>();
                    var senswordstips = new List<SensWordsTipItem>();
                    long operatorid = 0L;
                    OperatorItem operatoritem = null;
                    // Keyed by session id, so several messages for the same session in one batch
                    // fold into a single summary. The first message creates the entry and later
                    // ones update its count, text and time.
                    var unreads = new Dictionary<string, UnreadMessage>();
                    List<SessionItem> updates = null;
                    List<OperatorItem> updateoperators = null;
                    SessionItem visiens;

                    // A null or empty sessions list skips this pass. The loop still runs when only
                    // messages or tracks arrived.
                    if (data.sessions != null && data.sessions.Count > 0)
                    {
                        foreach (SessionItem sndt in data.sessions)
                        {
                            // Every session in the batch is merged into the cache and marked as
                            // modified, whatever the merge returns. Only the reminder decision
                            // below depends on the result.
                            var newmodel = SessionCacheManager.MergeSessionCacheModel<SessionItem>(sndt, "isself");
                            if (!modifysessions.Contains(sndt.ID))
                            {
                                modifysessions.Add(sndt.ID);
                            }
                            // A session is added to visitorremind only when all three hold: the
                            // merge returned null, SessionType is 1, and the operator lacks the
                            // VisitorSessionMgr permission. Any other combination skips to the
                            // next session.
                            if (newmodel != null || sndt.SessionType != 1 || Config.Permission.Contains(EnumOperatorPermission.VisitorSessionMgr)) continue;
                            if (!visitorremind.Contains(sndt.ID))
                            {
                                visitorremind.Add(sndt.ID);
                            }
                        }
                    }

                    visiens = null;
                    if (data.msgs != null && data.msgs.Count > 0)
                    {
                        // These two dictionaries collect field updates for the current message's
                        // session and operator. They are reused and cleared per message, and their
                        // non-empty state after the switch is what triggers the cache writes
                        // below.
                        var vcommdic = new Dictionary<string, object>();
                        var ocommdic = new Dictionary<string, object>();
                        var visitortype = EnumMsgType.unknown;
                        string clickstr = string.Empty;
                        var ismyselfvisitor = false;
                        foreach (MessageItem mdata in data.msgs)
                        {
                            vcommdic.Clear();
                            ocommdic.Clear();
                            visitortype = (EnumMsgType)mdata.MsgType;
                            clickstr = string.Empty;
                            ismyselfvisitor = false;
                            // Looks up the cached session this message belongs to, using a key
                            // built from the message's session id and message id. Many cases below
                            // bail out with continue when this returns null.
                            visiens = SessionCacheManager.GetCacheModel<SessionItem>("{{tb}}{\"sessionid\":\"" + mdata.Sessionid + "\",\"mid\":" + mdata.ID, "");
                            // Messages with Flag 0, or of type 7 or 9 regardless of flag, are
                            // added to the message cache. When the session is known, the message's
                            // Sid is first set to that session's ID.
                            if (mdata.Flag == 0 || mdata.MsgType == 7 || mdata.MsgType == 9)
                            {
                                if (visiens != null)
                                {
                                    mdata.Sid = visiens.ID;
                                }
                                MessageCacheManager.AddCacheModel<MessageItem>(mdata);
                            }

                            // Cases that end in continue skip the session and operator cache
                            // writes after the switch. Cases that end in break reach them, but a
                            // write only happens if the case put something into vcommdic or
                            // ocommdic.
                            switch (visitortype)
                            {
                                // Leaves vcommdic empty, so only the message id is reported as
                                // modified and the session row is not touched.
                                case EnumMsgType.undomsg:
                                    HandleUndoMessage(mdata);
                                    if (!modifymsgs.Contains(mdata.ID))
                                    {
                                        modifymsgs.Add(mdata.ID);
                                    }
                                    break;
                                case EnumMsgType.visitorstatuschange:
                                    // When the session isn't cached yet, one is fetched by message
                                    // id and session id, added to the cache, then re-read by
                                    // session id alone. If either step yields null, the message is
                                    // dropped.
                                    if (visiens == null)
                                    {
                                        var dummysession = SynchCommonData.GetSession(mdata.ID, mdata.Sessionid);
                                        if (dummysession == null) continue;
                                        SessionCacheManager.AddCacheModel<SessionItem>(dummysession);
                                        visiens = SessionCacheManager.GetCacheModel<SessionItem>("{{tb}}{\"sessionid\":\"" + mdata.Sessionid + "\"}", "");
                                        if (visiens == null) continue;
                                    }
                                    vcommdic["mtime"] = mdata.MTime;
                                    vcommdic["oprtime"] = mdata.MTime;
                                    vcommdic["othertime"] = mdata.MTime;
                                    // The status payload is JSON in Msg. All later branches read
                                    // Status, OperatorID and OperatorName from it.
                                    VisitorStatusMsg vsdata = Newtonsoft.Json.JsonConvert.DeserializeObject<VisitorStatusMsg>(mdata.Msg);
                                    // isself is written only when the MarkAccepted setting is 1
                                    // and the status is 3. It is 1 when the accepting operator is
                                    // the current one, otherwise 0.
                                    if (Config.UserSetting.MarkAccepted == 1 && vsdata.Status == 3)
                                    {
                                        vcommdic["isself"] = vsdata.OperatorID == Config.OperatorID ? 1 : 0;
                                    }
                                    if (!modifysessions.Contains(visiens.ID))
                                    {
                                        modifysessions.Add(visiens.ID);
                                    }
                                    vcommdic["status"] = vsdata.Status;
                                    // Status 3 records the accepting operator and appends their
                                    // name and id to the session's comma-joined lists. A chat
                                    // reminder is queued only if the current operator is the one
                                    // accepting.
                                    if (vsdata.Status == 3)
                                    {
                                        vcommdic["operatorid"] = vsdata.OperatorID;
                                        vcommdic["acceptoperatorid"] = vsdata.OperatorID;
                                        vcommdic["acceptoperatorname"] = vsdata.OperatorName;
                                        vcommdic["groupid"] = vsdata.GroupID;
                                        vcommdic["operatornames"] = StringHelper.MergeString(visiens.OperatorNames, vsdata.OperatorName, ",");
                                        vcommdic["operatorids"] = StringHelper.MergeString(visiens.OperatorIDs, vsdata.OperatorID.ToString(), ",");
                                        if (Config.OperatorID == vsdata.OperatorID && !chatremind.Contains(visiens.ID))
                                        {
                                            chatremind.Add(visiens.ID);
                                        }
                                    }
                                    else if (vsdata.Status == 4)
                                    {
                                        // Status 4 records the operator as acceptor and appends
                                        // them to the transfer name and id lists instead of the
                                        // operator lists.
                                        vcommdic["acceptoperatorid"] = vsdata.OperatorID;
                                        vcommdic["acceptoperatorname"] = vsdata.OperatorName;
                                        vcommdic["transfernames"] = StringHelper.MergeString(visiens.TransferNames, vsdata.OperatorName, ",");
                                        vcommdic["transferids"] = StringHelper.MergeString(visiens.TransferIDs, vsdata.OperatorID.ToString(), ",");
                                    }
                                    else
                                    {
                                        // Every other status clears the acceptor.
                                        vcommdic["acceptoperatorid"] = 0;
                                        vcommdic["acceptoperatorname"] = string.Empty;
                                        // For status 2, a wait reminder is raised when the
                                        // operator lacks OperatorMonitor permission, or when the
                                        // session's operator id list text contains the current
                                        // operator's id.
                                        if (vsdata.Status == 2
                                            && (!Config.Permission.Contains(EnumOperatorPermission.OperatorMonitor)
                                                || (!string.IsNullOrEmpty(visiens.OperatorIDs) && visiens.OperatorIDs.IndexOf(Config.OperatorID.ToString()) > -1))
                                            && !waitremind.Contains(visiens.ID))
                                        {
                                            waitremind.Add(visiens.ID);
                                        }
                                    }
                                    break;
                                case EnumMsgType.lmstatuschange:
                                    // Only triggers a refresh and skips all per-session
                                    // bookkeeping for this message.
                                    RefreshLeaveMessage();
                                    continue;
                                case EnumMsgType.visitorendchat:
                                case EnumMsgType.operatorclosechat:
                                case EnumMsgType.systemclosechat:
                                case EnumMsgType.operatorefusechat:
                                    // The four closing types share this branch. The message id is
                                    // marked modified, and cached entries of types 7 and 9 for the
                                    // session are removed.
                                    if (visiens == null) continue;
                                    vcommdic["mtime"] = mdata.MTime;
                                    if (!modifymsgs.Contains(mdata.ID))
                                    {
                                        modifymsgs.Add(mdata.ID);
                                    }
                                    MessageCacheManager.RemoveCacheModel<MessageItem>("{{tb}}{\"sessionid\":\"" + mdata.Sessionid + "\",\"msgtype\":7,9}");
                                    // The countdown is cancelled only for system-closed and
                                    // visitor-ended chats. Operator close and refusal keep it.
                                    if (visitortype == EnumMsgType.systemclosechat || visitortype == EnumMsgType.visitorendchat)
                                    {
                                        CancelCountDown(visiens.ID);
                                    }
                                    break;
                                // Visitor and collected messages update the session's last message
                                // text and timestamps. They also maintain the unread summary,
                                // where Cnts counts only messages with IsVisible 0 on sessions
                                // owned by the current operator.
                                case EnumMsgType.visitormsg:
                                case EnumMsgType.collectmsg:
                                    if (visiens == null) continue;
                                    vcommdic["mtime"] = mdata.MTime;
                                    vcommdic["oprtime"] = mdata.MTime;
                                    clickstr = GetMessageText(mdata);
                                    vcommdic["lastmsg"] = clickstr;
                                    vcommdic["lasttimestamp"] = AppUtility.GetTimeStamp(mdata.MTime);
                                    ismyselfvisitor = visiens.OperatorID == Config.OperatorID;
                                    // The first message for a session in this batch takes this
                                    // branch, which also runs translation, robot assist and
                                    // sensitive-word checks. Later messages for the same session
                                    // skip those checks and only update counts. For example, three
                                    // such messages with IsVisible 0 on a session owned by the
                                    // current operator give Cnts 1, 2 and then 3, with Msg and
                                    // Time taken from the last one.
                                    if (!unreads.ContainsKey(visiens.ID))
                                    {
                                        unreads.Add(visiens.ID, new UnreadMessage()
                                        {
                                            Sid = visiens.ID,
                                            MsgId = mdata.ID,
                                            Cnts = (mdata.IsVisible == 0 & ismyselfvisitor) ? 1 : 0,
                                            Msg = clickstr
                                        });
                                        // In this first-message path MyUnread is set to 1 whether
                                        // or not the session is the current operator's. The repeat
                                        // path below uses 2 for other operators' sessions.
                                        unreads[visiens.ID].MyUnread = 1;
                                        unreads[visiens.ID].Time = mdata.MTime.ToString("yyyy-MM-dd HH:mm:ss");
                                        unreads[visiens.ID].MTime = AppUtility.GetTimeStamp(mdata.MTime);
                                        if (visiens.OperatorID == Config.OperatorID && !msgremind.Contains(mdata.MsgID))
                                        {
                                            msgremind.Add(mdata.MsgID);
                                        }
                                        // Translation requires all of these: session status not 2,
                                        // Operator 0, the TranslateVMsg setting on, the helper
                                        // judging the text to need it, and the account Translate
                                        // permission.
                                        if (visiens.SessionStatus != 2
                                            && mdata.Operator == 0
                                            && Config.UserSetting.TranslateVMsg == 1
                                            && TranslateHelper.NeedTranslate(mdata.Msg)
                                            && Config.AccountPermission.Contains(EnumAccountPermission.Translate))
                                        {
                                            TranslateHelper.Translate(mdata);
                                        }
                                        // Robot assist runs only for a message with Operator 0, on
                                        // the current operator's session, while that session is
                                        // the selected one.
                                        if (Config.UserSetting.RoboAssisted == 1
                                            && mdata.Operator == 0
                                            && visiens.OperatorID == Config.OperatorID
                                            && string.Compare(AppGlobal.CurrentSelected, visiens.ID) == 0)
                                        {
                                            RoboAssist(mdata.Msg);
                                        }
                                        // The session's unread counter is raised by one from its
                                        // cached value only when the session is not the selected
                                        // one. An empty selection counts as not selected.
                                        if (ismyselfvisitor && (string.IsNullOrEmpty(AppGlobal.CurrentSelected) || string.Compare(AppGlobal.CurrentSelected, visiens.ID) != 0))
                                        {
                                            vcommdic["unread"] = visiens.Unread + 1;
                                        }
                                        // The sensitive-word check is active when enabled with a
                                        // non-empty word list, and the operator's group or id
                                        // matches the configured one, or the option for own
                                        // sessions is on and the session belongs to this operator.
                                        if (Config.SensAttEnable == 1 && !string.IsNullOrEmpty(Config.SensAttWords)
                                            && (Config.SensAttGroup == Config.GroupID
                                                || Config.SensAttOperator == Config.OperatorID
                                                || (ismyselfvisitor && Config.SensAttCurrent == 1)))
                                        {
                                            // The word list is lowercased before matching. Any
                                            // hits are joined into one keyword string for a tip
                                            // keyed by session and message id.
                                            List<string> sensAttMsts = CheckData.MatchKeyWords(mdata.Msg, Config.SensAttWords.ToLower());
                                            if (sensAttMsts != null && sensAttMsts.Count > 0)
                                            {
                                                senswordstips.Add(new SensWordsTipItem()
                                                {
                                                    sessionid = visiens.ID,
                                                    msgid = mdata.MsgID,
                                                    mtime = visiens.MTime,
                                                    keyword = string.Join(" 、 ", sensAttMsts)
                                                });
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (mdata.IsVisible == 0 & ismyselfvisitor)
                                        {
                                            unreads[visiens.ID].Cnts++;
                                        }
                                        unreads[visiens.ID].Msg = clickstr;
                                        unreads[visiens.ID].Time = mdata.MTime.ToString("yyyy-MM-dd HH:mm:ss");
                                        unreads[visiens.ID].MTime = AppUtility.GetTimeStamp(mdata.MTime);
                                        // Own sessions refresh oprtime and possibly the unread
                                        // counter. Other operators' sessions get MyUnread 2 and
                                        // refresh othertime instead.
                                        if (ismyselfvisitor)
                                        {
                                            unreads[visiens.ID].MyUnread = 1;
                                            vcommdic["oprtime"] = mdata.MTime;
                                            if (string.IsNullOrEmpty(AppGlobal.CurrentSelected) || string.Compare(AppGlobal.CurrentSelected, visiens.ID) != 0)
                                            {
                                                vcommdic["unread"] = visiens.Unread + 1;
                                            }
                                        }
                                        else
                                        {
                                            unreads[visiens.ID].MyUnread = 2;
                                            vcommdic["othertime"] = mdata.MTime;
                                        }
                                    }
                                    break;
                                case EnumMsgType.operatormsg:
                                case EnumMsgType.robotmsg:
                                    if (visiens == null) continue;
                                    vcommdic["mtime"] = mdata.MTime;
                                    clickstr = GetMessageText(mdata);
                                    vcommdic["lastmsg"] = clickstr;
                                    vcommdic["lasttimestamp"] = AppUtility.GetTimeStamp(mdata.MTime);
                                    // For operator and robot messages, the message counts as
                                    // unread for this operator only when the session status is 2,
                                    // this operator is the session's from or to operator, and the
                                    // message was sent by a different operator.
                                    ismyselfvisitor = visiens.SessionStatus == 2
                                        && (visiens.FromOperatorID == Config.OperatorID || visiens.ToOperatorID == Config.OperatorID)
                                        && string.Compare(mdata.OperatorID, Config.OperatorID.ToString()) != 0;
                                    // Unlike the visitor case, IsVisible is not consulted here.
                                    // Every qualifying message adds one to Cnts.
                                    if (!unreads.ContainsKey(visiens.ID))
                                    {
                                        unreads.Add(visiens.ID, new UnreadMessage()
                                        {
                                            Sid = visiens.ID,
                                            MsgId = mdata.ID,
                                            Cnts = ismyselfvisitor ? 1 : 0,
                                            Msg = clickstr
                                        });
                                    }
                                    else
                                    {
                                        if (ismyselfvisitor)
                                        {
                                            unreads[visiens.ID].Cnts++;
                                        }
                                        unreads[visiens.ID].Msg = clickstr;
                                    }
                                    unreads[visiens.ID].Time = mdata.MTime.ToString("yyyy-MM-dd HH:mm:ss");
                                    unreads[visiens.ID].MTime = AppUtility.GetTimeStamp(mdata.MTime);
                                    if (ismyselfvisitor)
                                    {
                                        unreads[visiens.ID].MyUnread = 1;
                                        vcommdic["oprtime"] = mdata.MTime;
                                        if (string.IsNullOrEmpty(AppGlobal.CurrentSelected) || string.Compare(AppGlobal.CurrentSelected, visiens.ID) != 0)
                                        {
                                            vcommdic["unread"] = visiens.Unread + 1;
                                        }
                                    }
                                    else
                                    {
                                        unreads[visiens.ID].MyUnread = 2;
                                        vcommdic["othertime"] = mdata.MTime;
                                    }
                                    break;
                                // Transfer messages use the raw Msg as the preview text instead of
                                // GetMessageText. MyUnread is set to 1 here in both the new and
                                // repeat paths.
                                case EnumMsgType.operatortransferchat:
                                    if (visiens == null) continue;
                                    vcommdic["mtime"] = mdata.MTime;
                                    clickstr = mdata.Msg;
                                    vcommdic["lastmsg"] = clickstr;
                                    vcommdic["lasttimestamp"] = AppUtility.GetTimeStamp(mdata.MTime);
                                    ismyselfvisitor = visiens.OperatorID == Config.OperatorID;
                                    if (!unreads.ContainsKey(visiens.ID))
                                    {
                                        unreads.Add(visiens.ID, new UnreadMessage()
                                        {
                                            Sid = visiens.ID,
                                            MsgId = mdata.ID,
                                            Cnts = (mdata.IsVisible == 0 & ismyselfvisitor) ? 1 : 0,
                                            Msg = clickstr
                                        });
                                    }
                                    else
                                    {
                                        if (mdata.IsVisible == 0 & ismyselfvisitor)
                                        {
                                            unreads[visiens.ID].Cnts++;
                                        }
                                        unreads[visiens.ID].Msg = clickstr;
                                    }
                                    unreads[visiens.ID].MyUnread = 1;
                                    unreads[visiens.ID].Time = mdata.MTime.ToString("yyyy-MM-dd HH:mm:ss");
                                    unreads[visiens.ID].MTime = AppUtility.GetTimeStamp(mdata.MTime);
                                    // A message reminder is queued when the session belongs to the
                                    // current operator, with message ids deduplicated.
                                    if (visiens.OperatorID == Config.OperatorID && !msgremind.Contains(mdata.MsgID))
                                    {
                                        msgremind.Add(mdata.MsgID);
                                    }
                                    if (ismyselfvisitor && (string.IsNullOrEmpty(AppGlobal.CurrentSelected) || string.Compare(AppGlobal.CurrentSelected, visiens.ID) != 0))
                                    {
                                        vcommdic["unread"] = visiens.Unread + 1;
                                    }
                                    break;
                                case EnumMsgType.visitorrefuseinvite:
                                    if (visiens == null) continue;
                                    vcommdic["mtime"] = mdata.MTime;
                                    // An invite refusal carries an optional JSON payload in
                                    // ExtMsg. Its status and text are copied to the session only
                                    // when the payload is present and parses to a non-null object.
                                    if (!string.IsNullOrEmpty(mdata.ExtMsg))
                                    {
                                        var refuseinvite = Newtonsoft.Json.JsonConvert.DeserializeObject<InviteActMsg>(mdata.ExtMsg);
                                        if (refuseinvite != null)
                                        {
                                            vcommdic["refusestatus"] = refuseinvite.Status;
                                            vcommdic["refusemsg"] = refuseinvite.Msg;
                                        }
                                    }
                                    if (!modifymsgs.Contains(mdata.ID))
                                    {
                                        modifymsgs.Add(mdata.ID);
                                    }
                                    break;
                                // Mirrors the refusal case above but writes the invite fields from
                                // the same payload type.
                                case EnumMsgType.operatorinvitechat:
                                    if (visiens == null) continue;
                                    vcommdic["mtime"] = mdata.MTime;
                                    if (!string.IsNullOrEmpty(mdata.ExtMsg))
                                    {
                                        var inviteact = Newtonsoft.Json.JsonConvert.DeserializeObject<InviteActMsg>(mdata.ExtMsg);
                                        if (inviteact != null)
                                        {
                                            vcommdic["invitestatus"] = inviteact.Status;
                                            vcommdic["invitemsg"] = inviteact.Msg;
                                        }
                                    }
                                    if (!modifymsgs.Contains(mdata.ID))
                                    {
                                        modifymsgs.Add(mdata.ID);
                                    }
                                    break;
                                case EnumMsgType.mpsubscribe:
                                case EnumMsgType.mpunsubscribe:
                                    if (visiens == null) continue;
                                    // A message of type 36 writes subscribe 0, and the other type
                                    // in this pair writes 1. The session is marked modified either
                                    // way.
                                    vcommdic["subscribe"] = mdata.MsgType == 36 ? 0 : 1;
                                    if (!modifysessions.Contains(visiens.ID))
                                    {
                                        modifysessions.Add(visiens.ID);
                                    }
                                    break;
                                // The following cases hand the message to a dedicated handler and
                                // continue. No session or operator cache write and no id tracking
                                // happens here for them.
                                case EnumMsgType.clearsession:
                                    ClearSession(mdata.Msg);
                                    continue;
                                case EnumMsgType.wostatuschange:
                                    UpdateWorkOrderStatus(mdata);
                                    continue;
                                case EnumMsgType.operatorstatuschange:
                                    // Msg holds the new status and ExtMsg the optional sub-status,
                                    // both converted to int. Filling ocommdic makes the operator
                                    // cache update after the switch run, keyed by the message's
                                    // OperatorID.
                                    ocommdic["status"] = Code.Serializer.ToInt(mdata.Msg);
                                    UpdateOperatorStatus(mdata);
                                    if (!string.IsNullOrEmpty(mdata.ExtMsg))
                                    {
                                        ocommdic["substatus"] = Code.Serializer.ToInt(mdata.ExtMsg);
                                    }
                                    break;
                                case EnumMsgType.operatorevaluatechat:
                                    if (visiens == null) continue;
                                    // Score fields go into vcommdic, so the session row is
                                    // updated. The session id is not added to modifysessions in
                                    // this case.
                                    vcommdic["score"] = Code.Serializer.ToInt(mdata.Msg);
                                    vcommdic["scoremsg"] = mdata.ExtMsg;
                                    break;
                                // Entries of type 9 cached for the session are removed, and the
                                // input-end case below removes type 7 entries.
                                case EnumMsgType.visitorininputting:
                                    if (visiens == null) continue;
                                    vcommdic["mtime"] = mdata.MTime;
                                    if (!modifymsgs.Contains(mdata.ID))
                                    {
                                        modifymsgs.Add(mdata.ID);
                                    }
                                    MessageCacheManager.RemoveCacheModel<MessageItem>("{{tb}}{\"sessionid\":\"" + mdata.Sessionid + "\",\"msgtype\":9}");
                                    break;
                                case EnumMsgType.visitorininputend:
                                    if (visiens == null) continue;
                                    vcommdic["mtime"] = mdata.MTime;
                                    if (!modifymsgs.Contains(mdata.ID))
                                    {
                                        modifymsgs.Add(mdata.ID);
                                    }
                                    MessageCacheManager.RemoveCacheModel<MessageItem>("{{tb}}{\"sessionid\":\"" + mdata.Sessionid + "\",\"msgtype\":7}");
                                    break;
                                case EnumMsgType.modvisitor:
                                    UpdateVisitor(mdata);
                                    continue;
                                case EnumMsgType.notification:
                                    ShowNotification(mdata);
                                    continue;
                                case EnumMsgType.pushfail:
                                case EnumMsgType.pushsuccess:
                                    // Push results are handled immediately and skip all cache
                                    // bookkeeping. They still need a known session, which is
                                    // passed to the handler.
                                    if (visiens == null) continue;
                                    ShowPushResult(mdata.Msg, mdata.MsgType, visiens);
                                    continue;
                                case EnumMsgType.blockstatuschange:
                                    // Runs even when the session lookup returned null, passing
                                    // that null on to the handler.
                                    UpdateBlockStatus(mdata, visiens);
                                    if (!modifymsgs.Contains(mdata.ID))
                                    {
                                        modifymsgs.Add(mdata.ID);
                                    }
                                    break;
                                case EnumMsgType.ctagchange:
                                    // Adds nothing to vcommdic, so after the handler no session
                                    // cache write occurs for this message.
                                    UpdateCustomerTags(mdata);
                                    break;
                                case EnumMsgType.modbaseinfo:
                                    if (visiens == null) continue;
                                    UpdateBaseInfo(mdata);
                                    if (!modifysessions.Contains(visiens.ID))
                                    {
                                        modifysessions.Add(visiens.ID);
                                    }
                                    break;
                                case EnumMsgType.modrefer:
                                    if (visiens == null) continue;
                                    // The full referrer is stored on the session. Its domain, when
                                    // one can be extracted, also becomes a separate cache key
                                    // built from session id and domain, holding the full referrer
                                    // as its value.
                                    vcommdic["refer"] = mdata.Msg;
                                    if (!modifysessions.Contains(visiens.ID))
                                    {
                                        modifysessions.Add(visiens.ID);
                                    }
                                    var referdomain = CheckData.GetDomain(mdata.Msg);
                                    if (!string.IsNullOrEmpty(referdomain))
                                    {
                                        CacheHelper.SetValue(string.Concat(new string[] { "{{tb}}{\"sessionid\":\"", visiens.ID, "\",\"domain\":\"", referdomain, "\"}" }), mdata.Msg);
                                    }
                                    break;
                                case EnumMsgType.modtrackrefer:
                                    if (visiens == null) continue;
                                    // Same domain-keyed caching as the referrer case, but without
                                    // changing the session row or marking it modified.
                                    var trackdomain = CheckData.GetDomain(mdata.Msg);
                                    if (!string.IsNullOrEmpty(trackdomain))
                                    {
                                        CacheHelper.SetValue(string.Concat(new string[] { "{{tb}}{\"sessionid\":\"", visiens.ID, "\",\"domain\":\"", trackdomain, "\"}" }), mdata.Msg);
                                    }
                                    break;
                                default:
                                    // Unlisted types only need a known session. They bump the
                                    // session's mtime and report the message id as modified.
                                    if (visiens == null) continue;
                                    vcommdic["mtime"] = mdata.MTime;
                                    if (!modifymsgs.Contains(mdata.ID))
                                    {
                                        modifymsgs.Add(mdata.ID);
                                    }
                                    break;
                            }

                            // Any collected session fields are written in one update. The
                            // session's LastMsgID is also reported as modified so the page can
                            // refresh that message too.
                            if (vcommdic.Count > 0 && visiens != null)
                            {
                                if (!modifymsgs.Contains(visiens.LastMsgID))
                                {
                                    modifymsgs.Add(visiens.LastMsgID);
                                }
                                SessionCacheManager.UpdateCacheModel<SessionItem>(vcommdic, "{{tb}}{\"sessionid\":\"" + visiens.ID + "\"}");
                            }
                            if (ocommdic.Count > 0)
                            {
                                // Convert.ToInt64 throws on a non-numeric OperatorID. That
                                // exception ends the whole batch through the outer catch.
                                operatorid = Convert.ToInt64(mdata.OperatorID);
                                if (!modifyoperators.Contains(operatorid))
                                {
                                    modifyoperators.Add(operatorid);
                                }
                                // The doubled braces in the format string are escapes. For
                                // example, operator id 42 yields a key of the same shape as the
                                // session keys, ending in {"id":42}.
                                OperatorCacheManager.UpdateCacheModel<OperatorItem>(ocommdic, string.Format("{{{{tb}}}}{{\"id\":{0}}}", operatorid));
                            }
                        }
                    }

                    if (data.tracks != null && data.tracks.Count > 0)
                    {
                        foreach (TmpTrackItem mdata in data.tracks)
                        {
                            // Each track is added to the track cache and its id reported once.
                            // Nothing else is derived from tracks.
                            TrackCacheManager.AddCacheModel<TmpTrackItem>(mdata);
                            if (!modifytracks.Contains(mdata.ID))
                            {
                                modifytracks.Add(mdata.ID);
                            }
                        }
                    }
                    updates = null;
                    if (modifysessions.Count > 0)
                    {
                        updates = new List<SessionItem>();
                        // Every modified session is re-read from the cache after all merges and
                        // updates, so the page gets the final state. A failed lookup adds a null
                        // entry to the list.
                        foreach (var mdy in modifysessions) updates.Add(SessionCacheManager.GetCacheModel<SessionItem>("{{tb}}{\"sessionid\":\"" + mdy + "\"}", ""));
                    }
                    updateoperators = null;
                    if (modifyoperators.Count > 0)
                    {
                        updateoperators = new List<OperatorItem>();
                        foreach (var mdy in modifyoperators)
                        {
                            // Operators are re-read the same way, but entries missing from the
                            // cache are skipped.
                            operatoritem = OperatorCacheManager.GetCacheModel<OperatorItem>(string.Format("{{{{tb}}}}{{\"id\":{0}}}", mdy), "");
                            if (operatoritem == null) continue;
                            updateoperators.Add(operatoritem);
                        }
                    }

                    // BeginInvoke needs a live window handle. Without this check a form that is
                    // not yet shown or already closed would cause an exception, which the outer
                    // catch would then log.
                    if (!IsHandleCreated || IsDisposed) return;
                    // The rest runs on the UI thread. The lists captured here are no longer
                    // written by the background task once this point is reached.
                    BeginInvoke(new Action(() =>
                    {
                        // Payload of modified ids: session ids under "sids", message ids under
                        // "oids", and track ids under "tis".
                        var signalredata = new Dictionary<string, object>();
                        signalredata["sids"] = modifysessions;
                        signalredata["oids"] = modifymsgs;
                        signalredata["tis"] = modifytracks;
                        // The chattings field is created on first use, so the script always
                        // receives a dictionary rather than null.
                        if (chattings == null)
                        {
                            chattings = new Dictionary<long, VisitorChatting>();
                        }

                        // The callback pushes the batch with getIndexData when the operator is set
                        // online, and otherwise shows the offline view. The order counter advances
                        // only after an online push.
                        var chtstatus = AppGlobal.UpdateTabState(order,
                            () =>
                            {

                                if (Config.SetOnline == true)
                                {
                                    ExecuteScript("ChromeBound", "common.getIndexData", signalredata, updates, updateoperators, unreads, chatremind, msgremind, visitorremind, waitremind, chattings, senswordstips);
                                    order++;
                                }
                                else
                                {
                                    ExecuteScript("ChromeBound", "common.ShowOffLine");
                                }
                                return true;
                            }
                            );
                        // A false or null result from UpdateTabState closes the form. The close is
                        // queued as another UI-thread call, and any exception from queuing it is
                        // ignored.
                        if(chtstatus == false || chtstatus == null)
                        {
                            try
                            {
                                BeginInvoke(new Action(() =>
                                {
                                    Close();
                                }
                                )
                                );
                            }
                            catch (Exception ex)
                            {

                            }
                        }
                    }));
                }
                catch (Exception ex)
                {
                    // Logs the full exception text. Because the try wraps all three passes, a
                    // failure in any message drops the remainder of the batch and skips the page
                    // update.
                    LogHelper.Error($"前端消息发送处理错误:{ex.ToString()}");
                }
            });
        }
    }
}
