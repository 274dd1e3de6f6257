/*
 * Applies one batch of synchronised data to the local caches and then refreshes the UI with the
 * outcome. Sessions are merged first. Each message is then turned into a dictionary of session
 * fields or operator fields, which is written back to the session or operator cache, and tracks
 * are stored last. Along the way the method gathers changed session, message and track ids, a
 * per-session unread summary, reminder lists and sensitive-word hits. Only after every cache write
 * does it read back the changed sessions and operators and pass everything to ShowSyncChanges on
 * the form's UI thread.
 */
using System;
using System.Collections.Generic;
using Net.HtmlUI;
using Newtonsoft.Json;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.Models;

namespace WCClient.Forms
{
    public partial class frmMain : Formium
    {
        /// <summary>
        /// All cache writes happen before the single Invoke at the end, so the UI is refreshed once
        /// per batch rather than once per item. Every collection built here is local to this call
        /// and is handed to ShowSyncChanges by reference. An exception at any point stops the batch
        /// where it is. Cache writes already made stay in place, and the error is reported through
        /// HitMessageBox.
        /// </summary>
        private void MergeSyncData(SyncDataResult data)
        {
            try
            {
                // The four remind lists collect ids that should raise alerts: cookie ids for chat,
                // visitor and wait reminders, and visitor open ids for message reminders. Each
                // list is kept free of duplicates by a Contains check before every Add.
                List<string> chatremind = new List<string>();
                List<string> msgremind = new List<string>();
                List<string> visitorremind = new List<string>();
                List<string> waitremind = new List<string>();
                // Holds the cookie ids of sessions whose cached record changed. After all merging,
                // each id is read back from the session cache to build the update list for the UI.
                List<string> modifysessions = new List<string>();
                // Holds message ids touched by this batch, including the msgid of a session
                // whenever that session's fields are rewritten after a message.
                List<long> modifymsgs = new List<long>();
                List<long> modifytracks = new List<long>();
                // Holds the ids of operators, parsed from message senders, whose cached operator
                // record received field updates.
                List<long> updateoperatorids = new List<long>();
                List<SensWordsTipItem> senswordstips = new List<SensWordsTipItem>();
                // These are scratch variables reused across iterations, not state that carries
                // meaning between items.
                long operatorid = 0L;
                OperatorItem @operator = null;
                // Keeps one unread summary per cookie id for the whole batch. The first message
                // for a session fixes the summary's msgid, and later messages for that session
                // only update the counter, content, time and pending flag.
                Dictionary<string, UnreadMessage> unreads = new Dictionary<string, UnreadMessage>();
                // Holds the session matched to the message currently being processed. It is looked
                // up again for every message.
                SessionItem current;
                // A null or empty session list skips this step entirely.
                if ((data.sessions != null) && (data.sessions.Count > 0))
                {
                    SessionItem dummy = null;
                    foreach (SessionItem session in data.sessions)
                    {
                        // MergeSessionCacheModel receives the incoming session together with
                        // SessionFields.ISSELF. A non-null result skips the reminder check below,
                        // so only sessions for which it returns null can raise a visitor reminder.
                        dummy = SessionCacheManager.MergeSessionCacheModel<SessionItem>(session, SessionFields.ISSELF);
                        // Each incoming session is recorded as modified before the merge result is
                        // tested, whatever the merge returned.
                        if (!modifysessions.Contains(session.cookieid))
                            modifysessions.Add(session.cookieid);
                        if (dummy != null)
                            continue;
                        // A visitor reminder needs the session's cmd to equal 1 and the operator's
                        // permission list to lack k34.
                        if ((session.cmd == 1) && (!Config.Permission.Contains(EnumOperatorPermission.k34)) && (!visitorremind.Contains(session.cookieid)))
                            visitorremind.Add(session.cookieid);
                    }
                }
                // Reset here because the session pass above does not use this variable.
                current = null;
                if ((data.msgs != null) && (data.msgs.Count > 0))
                {
                    // Both dictionaries are reused and cleared at the top of every iteration. This
                    // keeps fields collected for one message from being written for the next.
                    Dictionary<string, object> dicsession = new Dictionary<string, object>();
                    Dictionary<string, object> dicopreator = new Dictionary<string, object>();
                    var mtype = EnumMsgType.unknown;
                    var content = string.Empty;
                    var isMine = false;
                    foreach (MessageItem msg in data.msgs)
                    {
                        dicsession.Clear();
                        dicopreator.Clear();
                        // Raw msgtype values that match no named enum member fall through to the
                        // default branch of the switch.
                        mtype = (EnumMsgType)msg.msgtype;
                        content = string.Empty;
                        isMine = false;
                        // The lookup key is the cookie id plus SESSIONMSG plus the message id. The
                        // key used to write field updates after the switch is the cookie id plus
                        // SESSION. When this lookup returns null, most message types end with
                        // continue and change nothing.
                        current = SessionCacheManager.GetCacheModel<SessionItem>(CacheKeys.ROOT + msg.cookieid + CacheKeys.SESSIONMSG + msg.msgid, "");
                        // A message is cached when its status is 0 or its type is 7 or 9. When a
                        // session was found, the message's cookie id is first replaced by the
                        // session's own, so the cached message is filed under that session.
                        if ((msg.status == 0) || (msg.msgtype == 7) || (msg.msgtype == 9))
                        {
                            if (current != null)
                                msg.cookieid = current.cookieid;
                            MessageCacheManager.AddCacheModel<MessageItem>(msg);
                        }
                        // Inside this switch, continue ends handling of the message without
                        // writing any collected fields. Break falls through to the session and
                        // operator cache writes after the switch.
                        switch (mtype)
                        {
                            case EnumMsgType.operatorinvitechat:
                                {
                                    if (current == null)
                                        continue;
                                    // Most branches stamp CONSULTTIME with the message time, which
                                    // marks the session as active at that moment.
                                    dicsession[SessionFields.CONSULTTIME] = msg.msgtime;
                                    if (!string.IsNullOrEmpty(msg.remark))
                                    {
                                        // The remark is parsed as JSON. A null result leaves the
                                        // invite fields unset, while malformed JSON throws into
                                        // the outer catch and stops the whole batch.
                                        InviteActMsg invite = JsonConvert.DeserializeObject<InviteActMsg>(msg.remark);
                                        if (invite != null)
                                        {
                                            dicsession[SessionFields.INVITETITLE] = invite.invtitle;
                                            dicsession[SessionFields.INVITEEXPLAIN] = invite.invexplain;
                                        }
                                    }
                                    if (!modifymsgs.Contains(msg.msgid))
                                        modifymsgs.Add(msg.msgid);
                                    break;
                                }
                            // Operator and robot messages share one branch. They update the
                            // session's last-message fields and fold the message into the
                            // per-session unread summary.
                            case EnumMsgType.robotmsg:
                            case EnumMsgType.operatormsg:
                                {
                                    if (current == null)
                                        continue;
                                    dicsession[SessionFields.CONSULTTIME] = msg.msgtime;
                                    content = GetMessageSummary(msg);
                                    dicsession[SessionFields.LASTMESSAGE] = content;
                                    dicsession[SessionFields.LASTMSGTIME] = msg.msgtime.ToTimestamp();
                                    // Here a message counts as unread for this operator only when
                                    // the session's cmd is 2, this operator is its owner or
                                    // transfer target, and the sender is someone else. For
                                    // example, with owner 1001, sender "1002" gives true and
                                    // sender "1001" gives false.
                                    isMine = (current.cmd == 2)
                                        && ((current.ownerid == Config.OperatorID) || (current.transferid == Config.OperatorID))
                                        && (string.Compare(msg.sender, Config.OperatorID.ToString()) != 0);
                                    // The first message for a session creates its summary with a
                                    // counter of 1 or 0. Later messages add 1 when they count as
                                    // unread, and always replace the content with the newest
                                    // summary.
                                    if (!unreads.ContainsKey(current.cookieid))
                                    {
                                        unreads.Add(current.cookieid, new UnreadMessage()
                                        {
                                            cookieid = current.cookieid,
                                            msgid = msg.msgid,
                                            counter = isMine ? 1 : 0,
                                            content = content
                                        });
                                    }
                                    else
                                    {
                                        if (isMine)
                                            unreads[current.cookieid].counter = unreads[current.cookieid].counter + 1;
                                        unreads[current.cookieid].content = content;
                                    }
                                    // The summary's time text and timestamp always follow the
                                    // latest message processed for that session.
                                    unreads[current.cookieid].from = msg.msgtime.ToString("yyyy-MM-dd HH:mm:ss");
                                    unreads[current.cookieid].timestamp = msg.msgtime.ToTimestamp();
                                    // Pending is 1 and WAITTIME is set when the message counts as
                                    // unread for this operator. Otherwise pending is 2 and
                                    // REPLYTIME is set.
                                    if (isMine)
                                    {
                                        unreads[current.cookieid].pending = 1;
                                        dicsession[SessionFields.WAITTIME] = msg.msgtime;
                                    }
                                    else
                                    {
                                        unreads[current.cookieid].pending = 2;
                                        dicsession[SessionFields.REPLYTIME] = msg.msgtime;
                                    }
                                    // The session's unread count is raised only when this session
                                    // is not the one currently selected. The new value is the
                                    // cached count read for this message plus one, so a cached 3
                                    // is written as 4.
                                    if (isMine && (string.IsNullOrEmpty(AppGlobal.CurrentSelected) || (string.Compare(AppGlobal.CurrentSelected, current.cookieid) != 0)))
                                        dicsession[SessionFields.UNREADCOUNT] = current.unreadcount + 1;
                                    break;
                                }
                            // Status changes are written to the operator dictionary, not the
                            // session dictionary. After the switch they are stored under the
                            // operator id parsed from the sender, and no session lookup is needed.
                            case EnumMsgType.operatorstatuschange:
                                {
                                    // Convert.ToInt32 throws on non-numeric text, which ends the
                                    // batch in the outer catch.
                                    dicopreator[SessionFields.STATUS] = Convert.ToInt32(msg.message);
                                    // ChangeOperatorStatus runs before the busy status from the
                                    // remark is added to the dictionary.
                                    ChangeOperatorStatus(msg);
                                    if (!string.IsNullOrEmpty(msg.remark))
                                        dicopreator[OperatorFields.BUSYSTATUS] = Convert.ToInt32(msg.remark);
                                    break;
                                }
                            // Visitor and collected messages set both CONSULTTIME and WAITTIME.
                            // They then update the unread summary and may trigger translation,
                            // robot assistance and sensitive-word checks.
                            case EnumMsgType.visitormsg:
                            case EnumMsgType.collectmsg:
                                {
                                    if (current == null)
                                        continue;
                                    dicsession[SessionFields.CONSULTTIME] = msg.msgtime;
                                    dicsession[SessionFields.WAITTIME] = msg.msgtime;
                                    content = GetMessageSummary(msg);
                                    dicsession[SessionFields.LASTMESSAGE] = content;
                                    dicsession[SessionFields.LASTMSGTIME] = msg.msgtime.ToTimestamp();
                                    // In this branch, isMine simply means the session is assigned
                                    // to this operator, regardless of sender.
                                    isMine = current.operatorid == Config.OperatorID;
                                    if (!unreads.ContainsKey(current.cookieid))
                                    {
                                        // The counter counts only messages whose isrobot is 0 in
                                        // sessions assigned to this operator. For example, two
                                        // such messages give 1 and then 2, while a robot message
                                        // leaves the counter unchanged but still replaces the
                                        // content.
                                        unreads.Add(current.cookieid, new UnreadMessage()
                                        {
                                            cookieid = current.cookieid,
                                            msgid = msg.msgid,
                                            counter = (msg.isrobot == 0 & isMine) ? 1 : 0,
                                            content = content
                                        });
                                    }
                                    else
                                    {
                                        if (msg.isrobot == 0 & isMine)
                                            unreads[current.cookieid].counter = unreads[current.cookieid].counter + 1;
                                        unreads[current.cookieid].content = content;
                                    }
                                    // Pending is always set to 1 here, whoever owns the session.
                                    unreads[current.cookieid].pending = 1;
                                    unreads[current.cookieid].from = msg.msgtime.ToString("yyyy-MM-dd HH:mm:ss");
                                    unreads[current.cookieid].timestamp = msg.msgtime.ToTimestamp();
                                    // A message reminder is keyed by the visitor's open id, not
                                    // the cookie id, and is raised only for sessions assigned to
                                    // this operator.
                                    if ((current.operatorid == Config.OperatorID) && (!msgremind.Contains(msg.openid)))
                                        msgremind.Add(msg.openid);
                                    // Translation requires all of the following: a session cmd
                                    // other than 2, a non-system message, the user setting
                                    // TranslateVMsg equal to 1, text that TranslateHelper reports
                                    // as needing translation, and account permission k32.
                                    if ((current.cmd != 2) && (msg.issystem == 0) && (Config.UserSetting.TranslateVMsg == 1) && TranslateHelper.NeedTranslate(msg.message) && Config.AccountPermission.Contains(EnumAccountPermission.k32))
                                        TranslateHelper.Translate(msg);
                                    // Robot assistance is offered only for a non-system message in
                                    // a session that is assigned to this operator and is currently
                                    // selected in the UI.
                                    if ((Config.UserSetting.RoboAssisted == 1) && (msg.issystem == 0) && (current.operatorid == Config.OperatorID) && (string.Compare(AppGlobal.CurrentSelected, current.cookieid) == 0))
                                        RobotAssist((string)msg.message);
                                    if (isMine && (string.IsNullOrEmpty(AppGlobal.CurrentSelected) || (string.Compare(AppGlobal.CurrentSelected, current.cookieid) != 0)))
                                        dicsession[SessionFields.UNREADCOUNT] = current.unreadcount + 1;
                                    // Sensitive-word checks run when they are enabled and a word
                                    // list is configured. The scope must then match one of three
                                    // cases: the configured group is this operator's group, the
                                    // configured operator is this operator, or the session is this
                                    // operator's and the current-session option is 1.
                                    if ((Config.SensAttEnable == 1) && (!string.IsNullOrEmpty(Config.SensAttWords))
                                        && ((Config.SensAttGroup == Config.GroupID) || (Config.SensAttOperator == Config.OperatorID) || (isMine && (Config.SensAttCurrent == 1))))
                                    {
                                        // The message text is matched against the trimmed
                                        // configured word list. Any hits are joined with commas
                                        // into a single tip for this session.
                                        List<string> keywords = CheckData.MatchKeyWords((string)msg.message, Config.SensAttWords.Trim());
                                        if ((keywords != null) && (keywords.Count > 0))
                                            senswordstips.Add(new SensWordsTipItem()
                                            {
                                                cookieid = current.cookieid,
                                                s_openid = msg.openid,
                                                s_operatorname = current.operatorname,
                                                s_words = string.Join(",", keywords)
                                            });
                                    }
                                    break;
                                }
                            // Undo is delegated to UndoMessage. The message id is still recorded,
                            // but no session fields are collected.
                            case EnumMsgType.undomsg:
                                {
                                    UndoMessage(msg);
                                    if (!modifymsgs.Contains(msg.msgid))
                                        modifymsgs.Add(msg.msgid);
                                    break;
                                }
                            // Transfer messages use the raw message text as the last message
                            // instead of GetMessageSummary. Otherwise they count unread messages
                            // and raise reminders just like visitor messages.
                            case EnumMsgType.operatortransferchat:
                                {
                                    if (current == null)
                                        continue;
                                    dicsession[SessionFields.CONSULTTIME] = msg.msgtime;
                                    content = (string)msg.message;
                                    dicsession[SessionFields.LASTMESSAGE] = content;
                                    dicsession[SessionFields.LASTMSGTIME] = msg.msgtime.ToTimestamp();
                                    isMine = current.operatorid == Config.OperatorID;
                                    if (!unreads.ContainsKey(current.cookieid))
                                    {
                                        unreads.Add(current.cookieid, new UnreadMessage()
                                        {
                                            cookieid = current.cookieid,
                                            msgid = msg.msgid,
                                            counter = (msg.isrobot == 0 & isMine) ? 1 : 0,
                                            content = content
                                        });
                                    }
                                    else
                                    {
                                        if (msg.isrobot == 0 & isMine)
                                            unreads[current.cookieid].counter = unreads[current.cookieid].counter + 1;
                                        unreads[current.cookieid].content = content;
                                    }
                                    unreads[current.cookieid].pending = 1;
                                    unreads[current.cookieid].from = msg.msgtime.ToString("yyyy-MM-dd HH:mm:ss");
                                    unreads[current.cookieid].timestamp = msg.msgtime.ToTimestamp();
                                    if ((current.operatorid == Config.OperatorID) && (!msgremind.Contains(msg.openid)))
                                        msgremind.Add(msg.openid);
                                    if (isMine && (string.IsNullOrEmpty(AppGlobal.CurrentSelected) || (string.Compare(AppGlobal.CurrentSelected, current.cookieid) != 0)))
                                        dicsession[SessionFields.UNREADCOUNT] = current.unreadcount + 1;
                                    break;
                                }
                            // Marks the session active and removes the cached message whose key
                            // embeds type code 9. Messages of that type are cached above
                            // regardless of their status.
                            case EnumMsgType.visitorininputting:
                                {
                                    if (current == null)
                                        continue;
                                    dicsession[SessionFields.CONSULTTIME] = msg.msgtime;
                                    if (!modifymsgs.Contains(msg.msgid))
                                        modifymsgs.Add(msg.msgid);
                                    MessageCacheManager.RemoveCacheModel<MessageItem>(CacheKeys.ROOT + msg.cookieid + CacheKeys.MESSAGE + 9 + CacheKeys.MESSAGEEND);
                                    break;
                                }
                            // Ending, closing and refusing a chat all remove the cached entry
                            // whose key combines codes 7 and 9. Only systemclosechat and
                            // visitorendchat also cancel the session's countdown.
                            case EnumMsgType.visitorendchat:
                            case EnumMsgType.operatorclosechat:
                            case EnumMsgType.systemclosechat:
                            case EnumMsgType.operatorefusechat:
                                {
                                    if (current == null)
                                        continue;
                                    dicsession[SessionFields.CONSULTTIME] = msg.msgtime;
                                    if (!modifymsgs.Contains(msg.msgid))
                                        modifymsgs.Add(msg.msgid);
                                    MessageCacheManager.RemoveCacheModel<MessageItem>(CacheKeys.ROOT + msg.cookieid + CacheKeys.MESSAGE + 7 + CacheKeys.MESSAGEAND + 9 + CacheKeys.MESSAGEEND);
                                    if ((mtype == EnumMsgType.systemclosechat) || (mtype == EnumMsgType.visitorendchat))
                                        CancelCountDown(current.cookieid);
                                    break;
                                }
                            // These message types are handled entirely by their helper methods and
                            // end with continue, so no session or operator fields are written
                            // afterwards.
                            case EnumMsgType.clearsession:
                                {
                                    ClearSession((string)msg.message);
                                    continue;
                                }
                            case EnumMsgType.modvisitor:
                                {
                                    ModifyVisitor(msg);
                                    continue;
                                }
                            case EnumMsgType.mpunsubscribe:
                            case EnumMsgType.mpsubscribe:
                                {
                                    if (current == null)
                                        continue;
                                    // SUBSCRIBE becomes 0 for msgtype 36 and 1 for the other
                                    // subscription type handled here. The session is then marked
                                    // as modified so the UI reloads it.
                                    dicsession[SessionFields.SUBSCRIBE] = msg.msgtype == 36 ? 0 : 1;
                                    if (!modifysessions.Contains(current.cookieid))
                                        modifysessions.Add(current.cookieid);
                                    break;
                                }
                            case EnumMsgType.visitorstatuschange:
                                {
                                    // A status change can create a session that is not yet cached.
                                    // It is fetched by message and cookie id, added to the cache
                                    // and read back with the SESSION key, and the message is
                                    // skipped if either step yields null.
                                    if (current == null)
                                    {
                                        SessionItem newsession = SynchCommonData.GetSession(msg.msgid, msg.cookieid);
                                        if (newsession == null)
                                            continue;
                                        SessionCacheManager.AddCacheModel<SessionItem>(newsession);
                                        current = SessionCacheManager.GetCacheModel<SessionItem>(CacheKeys.ROOT + msg.cookieid + CacheKeys.SESSION, "");
                                        if (current == null)
                                            continue;
                                    }
                                    dicsession[SessionFields.CONSULTTIME] = msg.msgtime;
                                    dicsession[SessionFields.WAITTIME] = msg.msgtime;
                                    dicsession[SessionFields.REPLYTIME] = msg.msgtime;
                                    // The message text is parsed as JSON carrying the new status
                                    // and the operator involved.
                                    VisitorStatusMsg statusmsg = JsonConvert.DeserializeObject<VisitorStatusMsg>((string)msg.message);
                                    // ISSELF is written only when the MarkOwnService setting is 1
                                    // and the new status is 3. It is 1 when the serving operator
                                    // is this operator.
                                    if ((Config.UserSetting.MarkOwnService == 1) && (statusmsg.status == 3))
                                        dicsession[SessionFields.ISSELF] = statusmsg.operatorid == Config.OperatorID ? 1 : 0;
                                    if (!modifysessions.Contains(current.cookieid))
                                        modifysessions.Add(current.cookieid);
                                    dicsession[SessionFields.STATUS] = statusmsg.status;
                                    // Status 3 assigns the session to the operator in the message.
                                    // It also appends that operator's name and id to the service
                                    // history lists through MergeString with SEPARATOR, and raises
                                    // a chat reminder when that operator is this one.
                                    if (statusmsg.status == 3)
                                    {
                                        dicsession[SessionFields.SERVEDBY] = statusmsg.operatorid;
                                        dicsession[SessionFields.OPERATORID] = statusmsg.operatorid;
                                        dicsession[SessionFields.OPERATORNAME] = statusmsg.operatorname;
                                        dicsession[SessionFields.SERVICESTART] = statusmsg.starttime;
                                        dicsession[SessionFields.SERVICENAMES] = StringHelper.MergeString(current.servicenames, statusmsg.operatorname, CacheKeys.SEPARATOR);
                                        dicsession[SessionFields.SERVICEIDS] = StringHelper.MergeString(current.serviceids, statusmsg.operatorid.ToString(), CacheKeys.SEPARATOR);
                                        if ((Config.OperatorID == statusmsg.operatorid) && (!chatremind.Contains(current.cookieid)))
                                            chatremind.Add(current.cookieid);
                                    }
                                    else if (statusmsg.status == 4)
                                    {
                                        // Status 4 assigns the session to the operator in the
                                        // message and appends that operator to the transfer
                                        // history lists instead of the service lists.
                                        dicsession[SessionFields.OPERATORID] = statusmsg.operatorid;
                                        dicsession[SessionFields.OPERATORNAME] = statusmsg.operatorname;
                                        dicsession[SessionFields.TRANSFERNAMES] = StringHelper.MergeString(current.transfernames, statusmsg.operatorname, CacheKeys.SEPARATOR);
                                        dicsession[SessionFields.TRANSFERIDS] = StringHelper.MergeString(current.transferids, statusmsg.operatorid.ToString(), CacheKeys.SEPARATOR);
                                    }
                                    else
                                    {
                                        // Any other status clears the assigned operator, storing 0
                                        // for the id and an empty name.
                                        dicsession[SessionFields.OPERATORID] = 0;
                                        dicsession[SessionFields.OPERATORNAME] = string.Empty;
                                        // A wait reminder for status 2 is raised when the operator
                                        // lacks permission k54, or when this operator's id text
                                        // appears anywhere within the session's serviceids string.
                                        if ((statusmsg.status == 2)
                                            && ((!Config.Permission.Contains(EnumOperatorPermission.k54)) || ((!string.IsNullOrEmpty(current.serviceids)) && (current.serviceids.IndexOf(Config.OperatorID.ToString()) > -1)))
                                            && (!waitremind.Contains(current.cookieid)))
                                            waitremind.Add(current.cookieid);
                                    }
                                    break;
                                }
                            case EnumMsgType.lmstatuschange:
                                {
                                    // A leave-message status change only triggers a refresh and
                                    // does not touch the session cache.
                                    RefreshLeaveMessageStatus();
                                    continue;
                                }
                            case EnumMsgType.visitorrefuseinvite:
                                {
                                    if (current == null)
                                        continue;
                                    dicsession[SessionFields.CONSULTTIME] = msg.msgtime;
                                    if (!string.IsNullOrEmpty(msg.remark))
                                    {
                                        // Parsed the same way as the invite remark, but the title
                                        // and explanation are stored in the refuse fields.
                                        InviteActMsg refuse = JsonConvert.DeserializeObject<InviteActMsg>(msg.remark);
                                        if (refuse != null)
                                        {
                                            dicsession[SessionFields.REFUSETITLE] = refuse.invtitle;
                                            dicsession[SessionFields.REFUSEEXPLAIN] = refuse.invexplain;
                                        }
                                    }
                                    if (!modifymsgs.Contains(msg.msgid))
                                        modifymsgs.Add(msg.msgid);
                                    break;
                                }
                            case EnumMsgType.wostatuschange:
                                {
                                    // Work-order changes are handled entirely by
                                    // ChangeWorkOrderStatus, with no session write.
                                    ChangeWorkOrderStatus(msg);
                                    continue;
                                }
                            case EnumMsgType.visitorininputend:
                                {
                                    if (current == null)
                                        continue;
                                    dicsession[SessionFields.CONSULTTIME] = msg.msgtime;
                                    if (!modifymsgs.Contains(msg.msgid))
                                        modifymsgs.Add(msg.msgid);
                                    // Removes the cached message whose key embeds code 7, which is
                                    // also cached regardless of status above.
                                    MessageCacheManager.RemoveCacheModel<MessageItem>(CacheKeys.ROOT + msg.cookieid + CacheKeys.MESSAGE + 7 + CacheKeys.MESSAGEEND);
                                    break;
                                }
                            case EnumMsgType.operatorevaluatechat:
                                {
                                    if (current == null)
                                        continue;
                                    // The score is parsed from the message text and throws on
                                    // non-numeric input. The remark is stored as given.
                                    dicsession[SessionFields.EVALUATESCORE] = Convert.ToInt32(msg.message);
                                    dicsession[SessionFields.EVALUATEREMARK] = msg.remark;
                                    break;
                                }
                            case EnumMsgType.modrefer:
                            case EnumMsgType.modtrackrefer:
                                {
                                    if (current == null)
                                        continue;
                                    // Only modrefer writes REFER into the session and marks it
                                    // modified. Both types store the message in the general cache
                                    // under a key built from the cookie id and the refer text.
                                    if (mtype == EnumMsgType.modrefer)
                                    {
                                        dicsession[SessionFields.REFER] = msg.message;
                                        if (!modifysessions.Contains(current.cookieid))
                                            modifysessions.Add(current.cookieid);
                                    }
                                    // Convert.ToString returns an empty string for null, so a null
                                    // message skips the cache write.
                                    string refer = Convert.ToString(msg.message);
                                    if (!string.IsNullOrEmpty(refer))
                                        CacheHelper.Set(CacheKeys.ROOT + current.cookieid + CacheKeys.REFER + refer + CacheKeys.REFEREND, msg.message);
                                    break;
                                }
                            case EnumMsgType.ctagchange:
                                {
                                    // The dictionaries stay empty in this branch, so the break
                                    // leads to no cache write after the switch.
                                    ChangeCardTags(msg);
                                    break;
                                }
                            case EnumMsgType.notification:
                                {
                                    ShowNotification(msg);
                                    continue;
                                }
                            case EnumMsgType.blockstatuschange:
                                {
                                    // This branch runs even when no session was found, and the
                                    // possibly null session is passed to ChangeBlockStatus as is.
                                    ChangeBlockStatus(msg, current);
                                    if (!modifymsgs.Contains(msg.msgid))
                                        modifymsgs.Add(msg.msgid);
                                    break;
                                }
                            case EnumMsgType.pushsuccess:
                            case EnumMsgType.pushfail:
                                {
                                    if (current == null)
                                        continue;
                                    // The push result is handled by PushResult, and continue skips
                                    // any session write.
                                    PushResult((string)msg.message, msg.msgtype, current);
                                    continue;
                                }
                            case EnumMsgType.modbaseinfo:
                                {
                                    if (current == null)
                                        continue;
                                    // Base info changes are applied by ModifyBaseInfo, and the
                                    // session is marked modified so the UI reloads it.
                                    ModifyBaseInfo(msg);
                                    if (!modifysessions.Contains(current.cookieid))
                                        modifysessions.Add(current.cookieid);
                                    break;
                                }
                            case EnumMsgType.chatexplain:
                            case EnumMsgType.systemmsg:
                            case EnumMsgType.scoremsg:
                            case EnumMsgType.autoreply:
                            case EnumMsgType.operatorinputting:
                            case EnumMsgType.operatorinputend:
                            case EnumMsgType.operatordirectchat:
                            case EnumMsgType.operatoracceptchat:
                            case EnumMsgType.operatorinvitescore:
                            case EnumMsgType.operatoraccepttransferchat:
                            case EnumMsgType.operatorrefuseransferchat:
                            case EnumMsgType.operatorstartinnerchat:
                            case EnumMsgType.visitoracceptinvite:
                            case EnumMsgType.promotemsg:
                            case EnumMsgType.operatorcancelinvite:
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
                            case EnumMsgType.annotatemsg:
                            case EnumMsgType.locationmsg:
                            case EnumMsgType.wifimsg:
                            case EnumMsgType.collectinvite:
                            case EnumMsgType.changeowner:
                            case EnumMsgType.modvisitortags:
                            case EnumMsgType.selfmenuclick:
                            // Every listed type, plus any msgtype with no named case, only marks
                            // the session active and records the message id.
                            default:
                                {
                                    if (current == null)
                                        continue;
                                    dicsession[SessionFields.CONSULTTIME] = msg.msgtime;
                                    if (!modifymsgs.Contains(msg.msgid))
                                        modifymsgs.Add(msg.msgid);
                                    break;
                                }
                        }
                        // Session fields are written back only when this message produced some and
                        // a session was found. The write uses the SESSION key even when the
                        // session was found through the SESSIONMSG key.
                        if ((dicsession.Count > 0) && (current != null))
                        {
                            // The session's own msgid is recorded as modified alongside the
                            // message ids.
                            if (!modifymsgs.Contains(current.msgid))
                                modifymsgs.Add(current.msgid);
                            SessionCacheManager.UpdateCacheModel<SessionItem>(dicsession, CacheKeys.ROOT + current.cookieid + CacheKeys.SESSION);
                        }
                        if (dicopreator.Count > 0)
                        {
                            // The sender must be numeric. Convert.ToInt64 throws otherwise, which
                            // ends the batch in the outer catch.
                            operatorid = Convert.ToInt64(msg.sender);
                            if (!updateoperatorids.Contains(operatorid))
                                updateoperatorids.Add(operatorid);
                            OperatorCacheManager.UpdateCacheModel<OperatorItem>(dicopreator, CacheKeys.OPERATOR + operatorid);
                        }
                    }
                }
                // Each track is cached and its id recorded once. Tracks do not affect the session
                // or operator caches.
                if ((data.tracks != null) && (data.tracks.Count > 0))
                {
                    foreach (TmpTrackItem track in data.tracks)
                    {
                        TrackCacheManager.AddCacheModel<TmpTrackItem>(track);
                        if (!modifytracks.Contains(track.trackid))
                            modifytracks.Add(track.trackid);
                    }
                }
                // The list stays null when no session changed. It is read back from the cache
                // after all merges, so the UI receives final state, and unlike the operator list
                // its entries are not filtered for null.
                List<SessionItem> updates = null;
                if (modifysessions.Count > 0)
                {
                    updates = new List<SessionItem>();
                    foreach (string cookieid in modifysessions)
                        updates.Add(SessionCacheManager.GetCacheModel<SessionItem>(CacheKeys.ROOT + cookieid + CacheKeys.SESSION, ""));
                }
                // Operators are read back from the cache by id, and ids with no cached record are
                // left out.
                List<OperatorItem> updateoperators = null;
                if (updateoperatorids.Count > 0)
                {
                    updateoperators = new List<OperatorItem>();
                    foreach (var opid in updateoperatorids)
                    {
                        @operator = OperatorCacheManager.GetCacheModel<OperatorItem>(CacheKeys.OPERATOR + opid, "");
                        if (@operator != null)
                            updateoperators.Add(@operator);
                    }
                }
                // When the form has no handle yet or has been disposed, the UI refresh is skipped,
                // but the caches keep all changes made above.
                if ((!IsHandleCreated) || (IsDisposed))
                    return;
                // Invoke runs ShowSyncChanges on the thread that owns the form and waits for it to
                // finish before this method returns.
                Invoke(new Action(() => ShowSyncChanges(chatremind, msgremind, visitorremind, waitremind, modifysessions, modifymsgs, modifytracks, senswordstips, unreads, updates, updateoperators)));
            }
            catch (Exception ex)
            {
                // The full exception text, including its stack trace, is appended to a fixed
                // message and shown to the user.
                HitMessageBox("libhttpClient扫描数据并推送事件失败" + ex.ToString());
            }
        }
    }
}
