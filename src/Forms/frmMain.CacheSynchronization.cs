/*
 * Copies sessions, messages and visit tracks from the server into local caches, page by page, and
 * then hands the session list to the "main" window's JavaScript. SynchronizationCache fills the
 * session cache first because the message pass reads cached sessions for customer names and writes
 * each session's latest message preview back into them. After the three passes it stores the
 * highest ticks of each cache in SynchData, and it can add placeholder sessions for recent chats.
 * The fetching runs on the calling thread; only the window updates go through Invoke.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using Newtonsoft.Json;
using Net.HtmlUI;
using WCClient.Code;
using WCClient.Code.Models;
using WCClient.Controls;

namespace WCClient.Forms
{
    public partial class frmMain : Formium
    {
        /// <summary>
        /// Gets the unread-notice list and its total (filled through the ref argument). Then, on
        /// the UI thread, it passes the total to WC.refreshunreadnoticeflag and hands the list to
        /// frmUnreadNotice. Any exception is logged through Error and not rethrown.
        /// </summary>
        private void RefreshUnreadNoticeFlag()
        {
            try
            {
                int all = 0;
                var list = frmUnreadNotice.RefreshList(ref all);
                // Invoke on a form that has been disposed would throw, so the UI step is skipped
                // once the form is closing or gone.
                if (!IsDisposed && !this.Disposing)
                {
                    Invoke(new Action(() =>
                    {
                        GetWindow("main").ExecuteJavascript($"WC.refreshunreadnoticeflag(" + all + ")");
                        frmUnreadNotice.SynchronizationCacheList(list);
                    }));
                }
            }
            catch (Exception ex)
            {
                Error("RefreshUnreadNoticeFlag异常：" + ex.ToString());
            }
        }

        /// <summary>
        /// Runs the session, message and track passes in that order, records the cursors, adds
        /// recent-chat placeholders and sends every cached session to the page; any exception is
        /// logged and ends the whole run.
        /// </summary>
        private void SynchronizationCache()
        {
            try
            {
                #region 同步会话
                // Page size shared by all three loops. A full page of 1000 rows triggers another
                // fetch from the last row's ticks, while 999 rows ends the loop; if the total is
                // an exact multiple, the extra fetch comes back empty and the while condition
                // stops.
                int limit = 1000;
                long lastTicks = 0;
                var loginTicks = Config.LoginTicks;
                DateTime minLoginTime = new DateTime(loginTicks);
                var sessionscache = SynchCommonData.SynchSessions(lastTicks, loginTicks, limit);
                while (sessionscache != null && sessionscache.Count > 0)
                {
                    foreach (var sitem in sessionscache)
                    {
                        // Remind applies only to sessions owned by this operator, with reminders
                        // on, lastoperator not 6 and unreadnum not 2. Examples: sessiontype 0 with
                        // unreadnum 3 is flagged, sessiontype 0 with unreadnum 1 is not,
                        // sessiontype 1 with unreadnum 0 is flagged, and sessiontype 2 never is.
                        if (Config.SessionRemind == 1 && sitem.operatorid == Config.OperatorID && sitem.lastoperator != 6 && sitem.unreadnum != 2)
                        {
                            if (sitem.sessiontype != 2 && (sitem.unreadnum > 2 || sitem.sessiontype != 0))
                            {
                                sitem.remind = 1;
                            }
                        }
                        SessionCacheManager.AddCacheModel<SessionItem>(sitem);
                    }
                    if (sessionscache.Count == limit)
                    {
                        lastTicks = sessionscache[sessionscache.Count - 1].maxmsgtime;
                        sessionscache = SynchCommonData.SynchSessions(lastTicks, loginTicks, limit);
                    }
                    else
                    {
                        break;
                    }
                }
                #endregion
                #region 最近访客
                lastTicks = 0;
                // Messages start from the stored message ticks when they are positive, and
                // otherwise from the login ticks.
                loginTicks = Config.MsgTicks > 0 ? Config.MsgTicks : Config.LoginTicks;
                var messagescache = SynchCommonData.SynchMsgs(lastTicks, loginTicks, limit);
                while (messagescache != null && messagescache.Count > 0)
                {
                    // Keyed by session id, so a later qualifying message in the same page
                    // overwrites an earlier one, and each session keeps only the last preview in
                    // page order.
                    Dictionary<long, Tuple<long, string>> cacheunlist = new Dictionary<long, Tuple<long, string>>();
                    var fromtype = EnumMsgType.unknown;
                    string visitormsg = string.Empty;
                    long lastTime = 0;
                    long sessionID = 0;
                    SessionItem des = null;
                    foreach (var mitem in messagescache)
                    {
                        sessionID = mitem.SessionID;
                        fromtype = (EnumMsgType)mitem.MsgType;
                        // Reset for every message, so a message of another type or with empty
                        // content does not carry the previous message's preview into cacheunlist.
                        visitormsg = string.Empty;
                        lastTime = 0;
                        mitem.FromType = 1;
                        // This lookup only finds sessions already loaded by the session pass
                        // above; when none matches, CustomerName is left as it came.
                        des = SessionCacheManager.GetCacheModel<SessionItem>("visitorid=" + mitem.VisitorID + " and sessionid=" + sessionID);
                        if (des != null)
                        {
                            mitem.CustomerName = des.customernames;
                        }

                        MessageCacheManager.AddCacheModel<MessageItem>(mitem);

                        // Only visitor, operator and robot messages with non-empty content give a
                        // preview and a time for their session.
                        if (fromtype == EnumMsgType.visitormsg || fromtype == EnumMsgType.operatormsg || fromtype == EnumMsgType.robotmsg)
                        {
                            if (!string.IsNullOrEmpty(mitem.Content))
                            {
                                visitormsg = GetMessageContent(mitem);
                                lastTime = mitem.SendTime.Ticks;
                            }
                        }
                        if (!string.IsNullOrEmpty(visitormsg))
                            cacheunlist[sessionID] = Tuple.Create<long, string>(lastTime, visitormsg);
                    }

                    if (cacheunlist.Count > 0)
                    {
                        foreach (var mitem1 in cacheunlist)
                        {
                            // Writes lastmsgtime as ticks and lastcontent onto every cached
                            // session whose id matches the key.
                            SessionCacheManager.UpdateCacheModel<SessionItem>(new Dictionary<string, object>()
                        {
                            {"lastmsgtime",mitem1.Value.Item1},{"lastcontent",mitem1.Value.Item2}
                        }, "sessionid=" + mitem1.Key);
                        }
                    }

                    if (messagescache.Count == limit)
                    {
                        // The next page starts from the Ticks of the last message in this page.
                        lastTicks = messagescache[messagescache.Count - 1].Ticks;
                        messagescache = SynchCommonData.SynchMsgs(lastTicks, loginTicks, limit);
                    }
                    else
                    {
                        break;
                    }
                }
                #endregion

                #region 访问轨迹
                lastTicks = 0;
                // Tracks use the same paging and the same fallback from their own stored ticks to
                // the login ticks.
                loginTicks = Config.TrackTicks > 0 ? Config.TrackTicks : Config.LoginTicks;
                var trackscache = SynchCommonData.SynchTracks(lastTicks, loginTicks, limit);
                while (trackscache != null && trackscache.Count > 0)
                {
                    foreach (var titem in trackscache)
                    {
                        TrackCacheManager.AddCacheModel<TmpTrackItem>(titem);
                    }
                    if (trackscache.Count == limit)
                    {
                        lastTicks = trackscache[trackscache.Count - 1].Ticks;
                        trackscache = SynchCommonData.SynchTracks(lastTicks, loginTicks, limit);
                    }
                    else
                    {
                        break;
                    }
                }
                #endregion

                // Cursors come from the highest ticks now cached. The message and track cursors
                // are then raised to at least their configured ticks, so they never fall below the
                // points the passes started from.
                SynchData.STicks = SessionCacheManager.GetMaxTicks<SessionItem>();
                SynchData.MTicks = MessageCacheManager.GetMaxTicks<MessageItem>();
                SynchData.TTicks = TrackCacheManager.GetMaxTicks<TmpTrackItem>();
                if (SynchData.MTicks < Config.MsgTicks) SynchData.MTicks = Config.MsgTicks;
                if (SynchData.TTicks < Config.TrackTicks) SynchData.TTicks = Config.TrackTicks;

                #region 同步最近访问会话
                ///近两天的数据都处理
                if (Config.AppVersionLastest == 1)
                {
                    // Entries that already have a cached sessiontype 0 session for their visitor
                    // are skipped; the rest become placeholder sessions dated at login time.
                    var recentlist = SynchCommonData.LoadRecentChatList(48);
                    if (recentlist != null && recentlist.Count > 0)
                    {
                        // Placeholders must sort after every cached session. Each one gets a
                        // lastaccesstime one minute earlier than the last: with an oldest cached
                        // time of 10:00, the first added gets 9:59 and the second 9:58. With an
                        // empty cache the login time is used as the base.
                        var minacctime = SessionCacheManager.GetSessionMinLastAccesstime();
                        if (minacctime == DateTime.MinValue) minacctime = minLoginTime;
                        SessionItem ditem = null;
                        int subMin = 0;
                        foreach (var item in recentlist)
                        {
                            ditem = SessionCacheManager.GetCacheModel<SessionItem>("visitorid=" + item.visitorid + " and sessiontype=0");
                            if (ditem != null) continue;
                            // Counts only the sessions actually added, so skipped visitors leave
                            // no gaps in the minute offsets.
                            subMin++;
                            ditem = new SessionItem();
                            ditem.sessiontype = 0;
                            ditem.createtime = minLoginTime;
                            ditem.maxmsgtime = minLoginTime.Ticks;//供下次同步使用
                            ditem.id = Convert.ToString(Guid.NewGuid());
                            ditem.sessionid = item.sessionid;
                            ditem.operatorid = item.operatorid;
                            ditem.applicationskin = item.applicationskin;
                            ditem.visitorid = item.visitorid;
                            ditem.visitorname = item.visitorname;
                            ditem.lastoperator = item.lastoperator;
                            ditem.lastcontent = item.lastcontent;
                            ditem.customname = item.customername;
                            ditem.visitorinformation = item.brief;
                            ditem.groupname = item.groupname;
                            ditem.groupid = item.groupid;
                            ditem.ip = item.ip;
                            ditem.area = item.area;
                            ditem.source = item.source;
                            ditem.keyword = item.keyword;
                            ditem.referrer = item.referrer;
                            ditem.headimg = GetHeadImage((string)item.headimg, item.sex);
                            ditem.timestamp = item.lastmsgtime.Ticks;
                            ditem.unreadnum = item.unreadnum;
                            ditem.maxseq = item.unreadnum > 0 ? item.unreadnum.ToString() : string.Empty;
                            // Uses the brief when there is no customer name, the name when there
                            // is no brief, and combines both when both are set.
                            ditem.customernames = string.IsNullOrEmpty(item.customername) ? item.brief : 
                                string.IsNullOrEmpty(item.brief) ? item.customername : item.customername + "(" + item.brief;
                            // The fallback name uses createtime, which is the login time; a login
                            // at 09:05:30 gives "访客090530".
                            if (string.IsNullOrEmpty(ditem.visitorname))
                                ditem.visitorname = "访客" + ditem.createtime.ToString("HHmmss");
                            ditem.lastmsgtime = item.lastmsgtime;
                            ditem.browser = item.browser;
                            ditem.os = item.os;
                            ditem.starttime = minLoginTime;
                            ditem.endtime = minLoginTime;
                            ditem.updatetime = minLoginTime;
                            ditem.visitcount = item.visitcount;
                            ditem.lastaccesstime = minacctime.AddMinutes(-subMin);//保证时间间隔
                            // This remind rule differs from the session pass: it needs
                            // lastoperator above 0 and not 6, and it ignores unreadnum and
                            // sessiontype.
                            if (Config.SessionRemind == 1 && ditem.lastoperator > 0 && ditem.lastoperator != 6 && ditem.operatorid == Config.OperatorID)
                            {
                                ditem.remind = 1;
                            }
                            SessionCacheManager.AddCacheModel<SessionItem>(ditem);
                        }
                    }
                }
                #endregion

                // Every cached session, newest access first, is sent as indented JSON to
                // WC.synchronizationcache; the placeholders' earlier access times put them at the
                // end.
                var allsessions = SessionCacheManager.GetCacheList<SessionItem>(null, "lastaccesstime desc");
                if(!IsDisposed && !this.Disposing)
                    Invoke(new Action(() => GetWindow("main").ExecuteJavascript($"WC.synchronizationcache(" + JsonConvert.SerializeObject(allsessions, Formatting.Indented) + ")")));
            }
            catch (Exception ex)
            {
                Error("SynchronizationCache异常：" + ex.ToString());
            }
        }

        /// <summary>
        /// Updates the transfer count, sends the cached TransferItem list as compact JSON to
        /// WC.synchronizationtransferseesion, then refreshes the transfer view. It has no try/catch
        /// and no Invoke of its own.
        /// </summary>
        private void SynchronizationTransferseesion()
        {
            UpdateTransferCount();
            var list = SessionCacheManager.GetCacheList<TransferItem>();
            ExecuteJavascript("WC.synchronizationtransferseesion(" + JsonConvert.SerializeObject(list, Formatting.None) + ")");
            RefreshTransferView();
        }
    }
}
