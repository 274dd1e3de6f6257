/*
 * Background loaders for the main form read unread notices, server sessions, messages, tracks and
 * transfers, fill the local cache managers, and hand the results to the UI. The synch method pages
 * through each server feed 1000 rows at a time. It then records the highest cached ticks in
 * SynchData and can seed sessions from the recent chat list. Results reach the form through
 * InvokeMethod, or as JSON emitted to the page script. InvokeMethod is skipped when the form has
 * no handle or is disposed.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using WCClient.Code.Models;
using WCClient.Code;
using Newtonsoft.Json;
using System.Data.SQLite;
using System.Web;
using Newtonsoft.Json.Linq;

namespace WCClient.Forms
{
    public partial class frmMain : Net.HtmlUI.Formium
    {
        /// <summary>
        /// Fetches unread transfer notices plus their total count (filled through the ref argument)
        /// and passes both to OnFormDataTransfer; any failure is only logged.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void LoadUnreadNotices()
        {
            try
            {
                int all = 0;
                List<TransferItem> list = frmUnreadNotice.RefreshList(ref all);
                // The form may have closed while the list loaded; in that case the UI callback is
                // skipped.
                if (!this.IsHandleCreated || this.IsDisposed)
                    return;
                this.InvokeMethod(() => OnFormDataTransfer(list, all));
            }
            catch (Exception ex)
            {
                AddLog("获取未读消息错误：" + ex.ToString());
            }
        }

        /// <summary>
        /// Fills the session, message and track caches from the server, then passes every cached
        /// session to OnSynchSessionToPC; any exception ends the whole run and is logged.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void SynchSessionsToPC()
        {
            try
            {
                // Page size; a page holding exactly this many rows means more may follow.
                int take = 1000;
                long skipmax = 0;
                var STicks = Config.LoginTicks;
                var STime = new DateTime(STicks);
                var ssc = SynchCommonData.SynchSessions(skipmax, STicks, take);
                while (ssc != null && ssc.Count > 0)
                {
                    foreach (var s in ssc)
                    {
                        // Marks a session for reminding only in remind mode 1 when the current
                        // operator owns it and it passes the type, count and direction filters.
                        // E.g. SCnt=1, SDir=0 is not reminded; SCnt=3, SDir=0 is.
                        if (Config.CurrentSetting.RemindMode == 1 && s.SOwn == Config.OperatorID && s.STp != 6 && s.SCnt != 2
                            && s.SDir != 2 && (s.SCnt > 2 || s.SDir != 0))
                            s.IsRemind = 1;
                        SessionCacheManager.AddCacheModel(s);
                    }
                    // A full page continues from the last row's LastTicks; a short page ends the
                    // loop.
                    if (ssc.Count == take)
                    {
                        skipmax = ssc[ssc.Count - 1].LastTicks;
                        ssc = SynchCommonData.SynchSessions(skipmax, STicks, take);
                    }
                    else
                    {
                        break;
                    }
                }
                skipmax = 0;
                // Messages resume from the saved message ticks, falling back to the login ticks
                // when none is saved.
                var MTicks = Config.MsgTicks > 0 ? Config.MsgTicks : Config.LoginTicks;
                var msgc = SynchCommonData.SynchMsgs(skipmax, MTicks, take);
                while (msgc != null && msgc.Count > 0)
                {
                    // Per page, holds the newest preview text and server ticks per session; later
                    // messages in the page overwrite earlier ones for the same session.
                    Dictionary<long, Tuple<long, string>> dicRecentMatch = new Dictionary<long, Tuple<long, string>>();
                    EnumMsgType lastMsgType = EnumMsgType.unknown;
                    string newMsgContent = string.Empty;
                    long svLastTicks = 0, sessionid = 0;
                    SessionItem s = null;
                    foreach (var m in msgc)
                    {
                        sessionid = m.SessionID;
                        lastMsgType = (EnumMsgType)m.MsgType;
                        newMsgContent = string.Empty;
                        svLastTicks = 0;
                        m.IsNeedSynch = 1;

                        // The session is matched by SSID or numeric SessionID; SqlText escapes
                        // quotes in the SSID.
                        s = SessionCacheManager.GetCacheModel<SessionItem>("SSID='" + SqlText(m.SSID) + "' or SessionID=" + sessionid, "");
                        if (s != null)
                        {
                            m.Nickname = s.Un;//设置发送者昵称，用于通知发件箱
                        }
                        MessageCacheManager.AddCacheModel(m);

                        // Only visitor, operator and robot messages that carry a Linkid update the
                        // session preview. A SrvTicks value that cannot convert throws and aborts
                        // the synch.
                        if (lastMsgType == EnumMsgType.visitormsg || lastMsgType == EnumMsgType.operatormsg || lastMsgType == EnumMsgType.robotmsg)
                        {
                            if (string.IsNullOrEmpty(m.Linkid) == false)
                            {
                                newMsgContent = GetMessageItemText(m);
                                svLastTicks = Convert.ToInt64(m.SrvTicks);
                            }
                        }
                        if (string.IsNullOrEmpty(newMsgContent) == false)
                            dicRecentMatch[sessionid] = Tuple.Create<long, string>(svLastTicks, newMsgContent);
                    }
                    if (dicRecentMatch.Count > 0)
                    {
                        foreach (var d in dicRecentMatch)
                        {
                            // Writes the preview and its ticks back onto each affected cached
                            // session.
                            SessionCacheManager.UpdateCacheModel<SessionItem>(new Dictionary<string, object>() { { "SvLastTicks", d.Value.Item1 }, { "NewMsg", d.Value.Item2 } }, "SessionID=" + d.Key);
                        }
                    }
                    if (msgc.Count == take)
                    {
                        // Messages page on ST rather than LastTicks.
                        skipmax = msgc[msgc.Count - 1].ST;
                        msgc = SynchCommonData.SynchMsgs(skipmax, MTicks, take);

                    }
                    else
                    {
                        break;
                    }
                }
                skipmax = 0;
                var TTicks = Config.TrackTicks > 0 ? Config.TrackTicks : Config.LoginTicks;
                var trackall = SynchCommonData.SynchTracks(skipmax, TTicks, take);
                while (trackall != null && trackall.Count > 0)
                {
                    foreach (var t in trackall)
                    {
                        TrackCacheManager.AddCacheModel(t);
                    }
                    if (trackall.Count == take)
                    {
                        skipmax = trackall[trackall.Count - 1].ST;
                        trackall = SynchCommonData.SynchTracks(skipmax, TTicks, take);
                    }
                    else
                    {
                        break;
                    }
                }
                // Stores the highest cached ticks per kind. Message and track ticks never drop
                // below the configured values; session ticks have no such floor.
                SynchData.STicks = SessionCacheManager.GetMaxTicks<SessionItem>();
                SynchData.MTicks = MessageCacheManager.GetMaxTicks<MessageItem>();
                SynchData.TTicks = TrackCacheManager.GetMaxTicks<TmpTrackItem>();
                if (SynchData.MTicks < Config.MsgTicks)
                    SynchData.MTicks = Config.MsgTicks;
                if (SynchData.TTicks < Config.TrackTicks)
                    SynchData.TTicks = Config.TrackTicks;
                if (Config.CurrentSetting.LoadRecent == 1)
                {
                    // Adds sessions from the recent chat list that are not cached yet, matched by
                    // SSID.
                    var recentsall = SynchCommonData.LoadRecentChatList(48);
                    if (recentsall != null && recentsall.Count > 0)
                    {
                        DateTime mintime = SessionCacheManager.GetSessionMinLastAccesstime();
                        DateTime mintime0 = DateTime.MinValue;
                        // When the cache returns DateTime.MinValue, the login time serves as the
                        // base access time.
                        if (mintime == mintime0)
                            mintime = STime;
                        SessionItem thiss = null;
                        int ic = 0;
                        foreach (var r in recentsall)
                        {
                            thiss = SessionCacheManager.GetCacheModel<SessionItem>("SSID='" + SqlText(r.SessionID) + "'", "");
                            if (thiss != null)
                                continue;
                            ic++;
                            thiss = new SessionItem();
                            // Seeded sessions start with IsNeedSynch 0, unlike synched messages,
                            // which get 1.
                            thiss.IsNeedSynch = 0;
                            thiss.STime = STime;
                            thiss.SLocalTicks = STime.Ticks;
                            thiss.SSiteID = Config.CurrentSite.SiteID;
                            thiss.SDir = r.Direction;
                            thiss.NewMsg = r.MsgContent;
                            thiss.UPhoto = r.HeadPhoto;
                            thiss.SSID = r.SessionID;
                            thiss.Un = r.UserName;
                            thiss.STag = r.SessionRemark;
                            thiss.STp = r.SessionType;
                            thiss.SCustID = r.Uid;
                            thiss.SSrvID = r.Uid2;
                            thiss.SOwn = r.OwnOpereatorID;
                            thiss.SPra = r.ParentID;
                            thiss.SCity = r.City;
                            thiss.SArea = r.Area;
                            thiss.SIp = r.IP;
                            thiss.SSource = r.Source;
                            thiss.SKeyword = r.Keyword;
                            thiss.SClient = GetClientText(r.ClientOS, r.Browser);
                            thiss.SMsgCount = Convert.ToInt64(r.MsgCount);
                            thiss.LastTicks = r.SrvTicks;
                            thiss.SSrvTicks = r.SrvTicks > 0 ? r.SrvTicks.ToString() : string.Empty;
                            // SUids joins both ids with a comma when both exist; otherwise it
                            // takes whichever one is set.
                            if (string.IsNullOrEmpty(r.Uid))
                                thiss.SUids = r.Uid2;
                            else if (string.IsNullOrEmpty(r.Uid2))
                                thiss.SUids = r.Uid;
                            else
                                thiss.SUids = r.Uid + "," + r.Uid2;
                            // A missing name becomes the prefix plus the login time as HHmmss,
                            // e.g. 093015.
                            if (string.IsNullOrEmpty(thiss.Un))
                                thiss.Un = "访客" + thiss.STime.ToString("HHmmss");
                            thiss.SCnt = r.MsgCount;
                            thiss.SEmail = r.Email;
                            thiss.SPhone = r.Phone;
                            thiss.SBeginTime = STime;
                            thiss.SEndTime = STime;
                            thiss.SUpdateTime = STime;
                            thiss.SName = r.RealName;
                            // Each new session sits ic minutes before the base time. With a base
                            // of 10:00, the first gets 9:59 and the second 9:58, so they order
                            // below existing sessions and keep the list's order.
                            thiss.LastAccessTime = mintime.AddMinutes(-ic);
                            // Unlike the synched rule, this reminder check also requires STp > 0
                            // and ignores count and direction.
                            if (Config.CurrentSetting.RemindMode == 1 && thiss.STp > 0 && thiss.STp != 6 && thiss.SOwn == Config.OperatorID)
                                thiss.IsRemind = 1;
                            SessionCacheManager.AddCacheModel(thiss);
                        }
                    }
                }

                List<SessionItem> allsessions = SessionCacheManager.GetCacheList<SessionItem>(null, "");
                if (!this.IsHandleCreated || this.IsDisposed)
                    return;
                this.InvokeMethod(() => OnSynchSessionToPC(allsessions));
            }
            catch (Exception ex)
            {
                AddLog("分机获取列表出错：" + ex.ToString());
            }

        }

        /// <summary>
        /// Refreshes the transfer count, emits every cached transfer as JSON to the page's
        /// onLinkTransfersReady event, then shows the alert. With no try/catch here, exceptions
        /// reach the caller.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void LoadTransfers()
        {
            UpdateTransferCount();
            List<TransferItem> allTranfers = SessionCacheManager.GetCacheList<TransferItem>(null, "");
            this.ExecEventScript(string.Format("EventBridge.emit('onLinkTransfersReady',{0});", JsonConvert.SerializeObject(allTranfers, Formatting.None)));
            ShowTransferAlert();
        }

        /// <summary>
        /// Makes text fit inside a single-quoted SQL literal by doubling each quote; null gives an
        /// empty string.
        /// </summary>
        private static string SqlText(object value)
        {
            return value == null ? string.Empty : value.ToString().Replace("'", "''");
        }
    }
}
