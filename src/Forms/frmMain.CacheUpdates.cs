/*
 * Rebuilds the form's local session, message and track caches from data pulled through
 * SynchCommonData in batches of up to 1000, then records the highest cached ticks in SynchData.
 * Sessions load first, so message processing can look up each message's cached session. Super
 * admins also merge a recent-chat list into the session cache. The cached sessions are then copied
 * to allsessions and a redraw is scheduled on the UI thread. The transfer and online methods
 * refresh their views from the cache, or by posting work through ctx.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Web;
using System.Windows.Forms;
using Microsoft.CSharp;
using Newtonsoft.Json;
using ThoughtWorks.QRCode.Codec;
using WCClient.Code;
using WCClient.Code.Models;

namespace WCClient.Forms
{
    /// <summary>
    /// 主界面
    /// </summary>
    public partial class frmMain : Net.HtmlUI.Formium
    {
        /// <summary>
        /// 更新会话缓存
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void UpdateSessionCache()
        {
            try
            {
                // Batch size; a batch of exactly this many rows is taken to mean more rows may
                // follow, so another batch is requested.
                int take = 1000;
                long ticks = 0;
                // LoginTicks bounds every session request and also provides loginTime, used later
                // as a default time for recent-chat sessions.
                long minTicks = Code.Config.LoginTicks;
                DateTime loginTime = new DateTime(minTicks);
                List<SessionItem> adds = SynchCommonData.SynchSessions(ticks, minTicks, take);
                while (adds != null && adds.Count() > 0)
                {
                    foreach (SessionItem si in adds)
                    {
                        // A session is skipped if it is a group, was handled by the current
                        // operator, belongs to another entity while the user is not an admin, ends
                        // in a transfer message or a message type from inmsg to invate, or has
                        // Hided equal to 6.
                        if (si.EntityType == (int)Code.EnumEntityType.group ||
                            si.Operator == Code.Config.OperatorID ||
                            (!Code.Config.IsAdmin && si.Entity != Code.Config.OperatorID) ||
                            si.LastMsgType == (int)Code.EnumMsgType.transfermsg ||
                            (si.LastMsgType >= (int)Code.EnumMsgType.inmsg && si.LastMsgType <= (int)Code.EnumMsgType.invate) || si.Hided == 6)
                            continue;

                        SessionCacheManager.AddCacheModel<SessionItem>(si);
                    }
                    if (adds.Count() == take)
                    {
                        // Paging cursor: the next request starts from the LastAcceptTicks of the
                        // last row in this batch.
                        ticks = adds[adds.Count() - 1].LastAcceptTicks;
                        adds = SynchCommonData.SynchSessions(ticks, minTicks, take);
                    }
                    else
                    {
                        break;
                    }
                }

                ticks = 0;
                // Message sync starts at MsgTicks when it is positive, otherwise at LoginTicks.
                minTicks = Code.Config.MsgTicks > 0 ? Code.Config.MsgTicks : Code.Config.LoginTicks;
                List<Code.Models.MessageItem> adds2 = SynchCommonData.SynchMsgs(ticks, minTicks, take);
                while (adds2 != null && adds2.Count() > 0)
                {
                    // Holds the last non-empty text message per session in this batch, as
                    // (MessageID, Content), so each session is updated once per batch.
                    Dictionary<long, Tuple<long, string>> sessionDict = new Dictionary<long, Tuple<long, string>>();

                    Code.EnumMsgType lastenum = Code.EnumMsgType.unknown, lastenum_chk = Code.EnumMsgType.unknown;
                    string lastcontent = string.Empty;
                    long lastid = 0;
                    long sessionId = 0;
                    var csi = null as SessionItem;
                    bool useall = false;
                    bool emptyContent = false, hasContent = false;
                    foreach (var mi in adds2)
                    {
                        sessionId = mi.SessionID;
                        // The received type is captured before it may be overwritten below, so the
                        // text check still uses the message's own type.
                        lastenum_chk = (Code.EnumMsgType)mi.MsgType;
                        lastcontent = string.Empty;
                        lastid = 0;
                        csi = SessionCacheManager.GetCacheModel<SessionItem>(" SessionID = " + mi.SessionID, "");
                        useall = csi == null;
                        if (!useall)
                        {
                            // When the session is cached, the message is stored with the session's
                            // LastMsgType instead of its own.
                            mi.MsgType = csi.LastMsgType;
                        }
                        MessageCacheManager.AddCacheModel<Code.Models.MessageItem>(mi);
                        lastenum = lastenum_chk;

                        // Only visitor, operator and robot messages with non-empty content can
                        // become a session's abstract.
                        if (lastenum == Code.EnumMsgType.visitormsg || lastenum == Code.EnumMsgType.operatormsg || lastenum == Code.EnumMsgType.robotmsg)
                        {
                            emptyContent = string.IsNullOrEmpty(mi.Content);
                            if (!emptyContent)
                            {
                                lastcontent = mi.Content;
                                lastid = mi.MessageID;
                            }
                        }

                        // lastcontent is reset for every message, so the dictionary changes only
                        // for qualifying messages; a later one in the batch overwrites an earlier
                        // one for the same session.
                        hasContent = !string.IsNullOrEmpty(lastcontent);
                        if (hasContent)
                            sessionDict[sessionId] = Tuple.Create(lastid, lastcontent);
                    }

                    if (sessionDict.Count() > 0)
                    {
                        foreach (var kv in sessionDict)
                        {
                            Dictionary<string, object> update = new Dictionary<string, object>();
                            update.Add("LastMsgAbstract", kv.Value.Item2);
                            update.Add("LastMessageID", kv.Value.Item1);
                            // Writes the collected abstract and message id into the cached session
                            // that matches the SessionID filter.
                            SessionCacheManager.UpdateCacheModel<SessionItem>(update, " SessionID = " + kv.Key);
                        }
                    }

                    if (adds2.Count() == take)
                    {
                        ticks = adds2[adds2.Count() - 1].CreateTicks;
                        adds2 = SynchCommonData.SynchMsgs(ticks, minTicks, take);
                    }
                    else
                    {
                        break;
                    }
                }

                ticks = 0;
                // Track sync starts at TrackTicks when it is positive, otherwise at LoginTicks.
                minTicks = Code.Config.TrackTicks > 0 ? Code.Config.TrackTicks : Code.Config.LoginTicks;
                List<Code.Models.TmpTrackItem> adds3 = SynchCommonData.SynchTracks(ticks, minTicks, take);
                while (adds3 != null && adds3.Count() > 0)
                {
                    foreach (var ti in adds3)
                    {
                        // Only tracks whose PageOperator is the current operator are cached.
                        if (Code.Config.OperatorID == ti.PageOperator)
                            TrackCacheManager.AddCacheModel<TmpTrackItem>(ti);
                    }
                    if (adds3.Count() == take)
                    {
                        ticks = adds3[adds3.Count() - 1].LastAcceptTicks;
                        adds3 = SynchCommonData.SynchTracks(ticks, minTicks, take);
                    }
                    else
                    {
                        break;
                    }
                }

                // Records the newest ticks now held in each cache for later sync calls.
                SynchData.STicks = SessionCacheManager.GetMaxTicks<SessionItem>();
                SynchData.MTicks = MessageCacheManager.GetMaxTicks<MessageItem>();
                SynchData.TTicks = TrackCacheManager.GetMaxTicks<TmpTrackItem>();

                // These ticks are never lowered below the configured start ticks. For example,
                // with MsgTicks 500 and a newest cached message at 300, MTicks becomes 500.
                if (SynchData.MTicks < Code.Config.MsgTicks)
                    SynchData.MTicks = Code.Config.MsgTicks;
                if (SynchData.TTicks < Code.Config.TrackTicks)
                    SynchData.TTicks = Code.Config.TrackTicks;

                if (Code.Config.IsSupperAdmin)
                {
                    // Recent chats are merged only for super admins.
                    List<RecentItem> recent = SynchCommonData.LoadRecentChatList(48);
                    if (recent != null && recent.Count() > 0)
                    {
                        DateTime minNoRead = Code.SessionCacheManager.GetSessionMinLastAccesstime();
                        // When GetSessionMinLastAccesstime returns DateTime.MinValue, the login
                        // time is used as the base time for unread entries.
                        if (minNoRead == DateTime.MinValue)
                            minNoRead = loginTime;
                        SessionItem csi = null;
                        int noReadChk = 0;
                        foreach (RecentItem ri in recent)
                        {
                            // The lookup filters on Session rather than SessionID and excludes
                            // sessions with Hided equal to 6.
                            csi = SessionCacheManager.GetCacheModel<SessionItem>(" Session = " + ri.SessionID + " AND Hided != 6", "");
                            if (csi == null)
                            {
                                // A session not in the cache is built from the recent item,
                                // stamped with the login time, marked Hided = 1 and added to the
                                // cache.
                                csi = new SessionItem();
                                csi.Session = ri.SessionID;
                                csi.SessionID = ri.SessionID;
                                csi.EntityType = ri.EntityType;
                                csi.Entity = ri.Entity;
                                csi.LastTalker = ri.LastTalker;
                                csi.LastAcceptTicks = loginTime.Ticks;
                                csi.Lastaccept = loginTime;
                                csi.LastMessageID = 0;
                                csi.LastMsgAbstract = string.Empty;
                                if (string.IsNullOrEmpty(ri.LastMessageContent))
                                    csi.LastMsgAbstract = ri.LastMsgType > 0 ? string.Empty : "[...]";
                                else
                                    csi.LastMsgAbstract = ri.LastMessageContent.IndexOf("<[cs:transfer]") == 0 ? ri.LastMsgType > 0 ? ri.LastTalkerName : ri.EntityName : (ri.EntityType == (int)Code.EnumEntityType.contact ? (ri.LastMsgType > 0 ? ri.LastTalkerName + ":" : string.Empty) + ri.LastMessageContent : ri.LastTalkerName + ":" + ri.LastMessageContent);
                                csi.noReadCount = (short)ri.NoReadCount;
                                // No unread time is set when the abstract is empty.
                                csi.noReadTime = string.IsNullOrEmpty(csi.LastMsgAbstract) ? DateTime.MinValue : ri.NoReadTime;
                                csi.Hided = 1;
                                csi.SessionPlus = "";
                                csi.GroupPath = "";
                                csi.Visitor = ri.VisitorID;
                                csi.EntityName = ri.EntityName;
                                csi.VisitorEnterprise = ri.VisitorEnterprise;
                                csi.VisitorName = ri.VisitorName;
                                csi.VisitorTrueName = ri.VisitorTrueName;
                                csi.LastVisitTime = DateTime.Now;
                                csi.StartTime = DateTime.Now;
                                csi.NoReadAvailbale = ri.NoReadAvailbale;
                                csi.LastTalkerActiveTicks = DateTime.MinValue;
                                csi.LastVisitorActiveTicks = DateTime.MinValue;
                                
                                SessionCacheManager.AddCacheModel<Code.Models.SessionItem>(csi);
                            }
                            else
                            {
                                csi.LastTalker = ri.LastTalker;
                                csi.noReadCount = (short)ri.NoReadCount;
                                // Cached sessions get unread times that step back one minute per
                                // recent item. The third item, with noReadChk 2, gets minNoRead
                                // minus two minutes.
                                csi.noReadTime = minNoRead.AddMinutes(-noReadChk);
                                csi.LastMsgAbstract = string.IsNullOrEmpty(ri.LastMessageContent) ? ri.LastMsgType > 0 ? string.Empty : "[...]" : ri.LastMessageContent.IndexOf("<[cs:transfer]") == 0 ? ri.LastMsgType > 0 ? ri.LastTalkerName : ri.EntityName : (ri.EntityType == (int)Code.EnumEntityType.contact ? (ri.LastMsgType > 0 ? ri.LastTalkerName + ":" : string.Empty) + ri.LastMessageContent : ri.LastTalkerName + ":" + ri.LastMessageContent);
                                csi.NoReadAvailbale = ri.NoReadAvailbale;
                                csi.ExpiredTime = ri.ExpiredTime;

                                csi.LastVisitTime = DateTime.Now;
                                csi.StartTime = DateTime.Now;
                            }
                            noReadChk++;
                        }
                    }
                }

                // Copies the whole session cache into the field that RedrawSessions presumably
                // reads.
                this.allsessions = SessionCacheManager.GetCacheList<SessionItem>();

                // A redraw is queued only when this runs off the UI thread and the form still
                // exists.
                if (InvokeRequired && !IsDisposed)
                    BeginInvoke(new Action(RedrawSessions));
            }
            catch (Exception ce)
            {
                // Any failure ends the whole refresh and is only written to the debug log.
                WriteDebug("UpdateSessionCache Error:" + ce.ToString());
            }
        }

        /// <summary>
        /// 更新转移缓存
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void UpdateTransferCache()
        {
            // Refreshes the transfer count first, then shows all cached TransferItem rows as
            // compact JSON.
            UpdateTransferCount();

            List<TransferItem> adds = Code.SessionCacheManager.GetCacheList<TransferItem>();

            string datas = adds.JsonSerializer(Formatting.None);

            // The tab title is chosen by whether the configured language contains zh-CN.
            NewSessionTabpage(Code.Config.LANG.Contains("zh-CN") ? "操作记录" : "Operation Track", datas, false, context: ctx, access_guid: guid);

            RefreshOnlineStatus();
        }

        /// <summary>
        /// Refreshes the online status through ctx, but only when called from a thread other than
        /// the form's own.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void UpdateOnlineCache()
        {
            try
            {
                if (InvokeRequired && !IsDisposed)
                {
                    // When ctx reports no access, the refresh is posted to ctx. Otherwise it runs
                    // directly on the current thread.
                    if (!ctx.CheckAccess())
                    {
                        ctx.Post((res) =>
                        {
                            RefreshOnlineStatus();
                        }, null);
                    }
                    else
                    {
                        RefreshOnlineStatus();
                    }
                }
            }
            catch (Exception ce)
            {
                // Errors are logged and not rethrown, so a failed refresh does not reach the
                // caller.
                WriteDebug("UpdateOnlineCache Error:" + ce.ToString());
            }
        }
    }
}
