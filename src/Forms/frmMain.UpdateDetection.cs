/*
 * Pulls sessions, messages and tracks from the server in pages of up to 1000 rows and stores each
 * record in its static cache manager. It then records the highest tick of each cache in SynchData
 * as the starting point for later syncing. Each message page also updates its sessions' last
 * message text and time. When RecentChatReset is 1, recent chats with no cached session are added
 * as placeholder sessions with staggered access times. The other methods push pending transfers
 * and version strings to the hosted page, and send one server monitoring request.
 */
using ICSharpCode.SharpZipLib.Zip;
using NPOI.HSSF.UserModel;
using NPOI.XSSF.Streaming;
using NPOI.XSSF.UserModel;
using Net.HtmlUI;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.Media;
using System.Text;
using System.Web;
using System.Windows.Forms;
using WCClient.Code;
using WCClient.Code.Models;
using WCClient.Controls;
using WCClient.Helper;
using WCClient.Properties;
using EnumResources = WCClient.Resources.Properties;

namespace WCClient.Forms
{
    public partial class frmMain : Formium
    {
        #region 基础数据加载

        /// <summary>
        /// 加载服务端的会话对象，消息对象与轨迹对象
        /// </summary>
        private void LoadSynchData()
        {
            try
            {
                #region 会话

                // Page size for all three stages; a page holding exactly this many rows is taken
                // to mean more may remain, so another page is requested.
                int cacheCount = 1000;
                // ticks1 is the paging cursor, starting at 0 and moved after each full page;
                // ticks2 stays at the login ticks for every session page.
                long ticks1 = 0;
                long ticks2 = Config.LoginTicks;

                // startdate is reused below as the creation time of recent-chat placeholders and
                // as the fallback when no cached session has a last access time.
                DateTime startdate = new DateTime(ticks2);
                List<SessionItem> response = WCClient.Code.SynchCommonData.SynchSessions(ticks1, ticks2, cacheCount);
                while (response != null && response.Count > 0)
                {
                    foreach (var m in response)
                    {
                        // All six conditions must hold. For example, pendingStatus 3 with
                        // robotFinish 0 qualifies, while pendingStatus 1 with robotFinish 0 does
                        // not, because the last clause needs pendingStatus above 2 or a nonzero
                        // robotFinish.
                        if (Config.RobotAssist == 1 && m.operatorID == Config.OperatorID && m.robotAccess != 6 && m.pendingStatus != 2 && m.robotFinish != 2 && (m.pendingStatus > 2 || m.robotFinish != 0))
                        {
                            m.robotAssist = 1;
                        }

                        SessionCacheManager.AddCacheModel<SessionItem>(m);
                    }

                    // A short page ends paging; a null or empty response ends it through the while
                    // condition instead.
                    if (response.Count == cacheCount)
                    {
                        ticks1 = response[response.Count - 1].createTicks;
                        response = WCClient.Code.SynchCommonData.SynchSessions(ticks1, ticks2, cacheCount);
                        continue;
                    }

                    break;
                }

                #endregion

                #region 消息

                ticks1 = 0;
                // The upper bound falls back to the login ticks when MsgTicks is 0 or less.
                ticks2 = Config.MsgTicks > 0 ? Config.MsgTicks : Config.LoginTicks;

                List<MessageItem> msgresponse = WCClient.Code.SynchCommonData.SynchMsgs(ticks1, ticks2, cacheCount);
                while (msgresponse != null && msgresponse.Count > 0)
                {
                    // Rebuilt for each page and keyed by sessionID. A later message of the same
                    // session in the page overwrites an earlier one, so each session gets only the
                    // last qualifying message of the page.
                    Dictionary<long, Tuple<long, string>> updateranking = new Dictionary<long, Tuple<long, string>>();
                    EnumMsgType srcMsgType = EnumMsgType.unknown;
                    string lastMessage = string.Empty;
                    long lastAccesstick = 0, sessionID = 0;
                    SessionItem targetSession = null;

                    foreach (var m in msgresponse)
                    {
                        sessionID = m.sessionID;
                        srcMsgType = m.msgType;
                        // Reset for every message so that a message of another type, or one with
                        // empty content, does not carry over the previous message's text into
                        // updateranking.
                        lastMessage = string.Empty;
                        lastAccesstick = 0;
                        // Every synced message is marked as sent before it is cached.
                        m.bSent = 1;

                        // Matches on both sessionID and RobotSeqID; with no match the message
                        // keeps the headImg it arrived with.
                        targetSession = SessionCacheManager.GetCacheModel<SessionItem>("sessionID='{0}'&&RobotSeqID='{1}'".FormatValue(m.sessionID, m.RobotSeqID), "");
                        if (targetSession != null)
                        {
                            m.headImg = targetSession.headImg;
                        }
                        WCClient.Code.MessageCacheManager.AddCacheModel<MessageItem>(m);

                        // Only visitor, operator and robot messages with content feed the session
                        // preview; other types are cached but leave the session untouched.
                        if (srcMsgType == EnumMsgType.visitormsg || srcMsgType == EnumMsgType.operatormsg || srcMsgType == EnumMsgType.robotmsg)
                        {
                            if (!string.IsNullOrEmpty(m.content))
                            {
                                lastMessage = GetLastMessageText(m);
                                lastAccesstick = GlobalHelper.ToTimeStamp(m.createTime);
                            }
                        }

                        if (!string.IsNullOrEmpty(lastMessage))
                        {
                            updateranking[sessionID] = Tuple.Create<long, string>(lastAccesstick, lastMessage);
                        }
                    }

                    if (updateranking.Count > 0)
                    {
                        foreach (var r in updateranking)
                        {
                            // Writes the preview text and its timestamp to the cached session
                            // whose ID equals the dictionary key.
                            SessionCacheManager.UpdateCacheModel<SessionItem>(new Dictionary<string, object>
                            {
                                {"lastAccessTmp", r.Value.Item1},
                                { "lastMessage", r.Value.Item2}
                            }, "ID={0}".FormatValue(r.Key));
                        }
                    }

                    if (msgresponse.Count == cacheCount)
                    {
                        // Message paging advances on msgTicks, while sessions and tracks advance
                        // on createTicks.
                        ticks1 = msgresponse[msgresponse.Count - 1].msgTicks;
                        msgresponse = WCClient.Code.SynchCommonData.SynchMsgs(ticks1, ticks2, cacheCount);
                        continue;
                    }

                    break;
                }

                #endregion

                #region 轨迹

                ticks1 = 0;
                // Same fallback as for messages: TrackTicks, or the login ticks when TrackTicks is
                // 0 or less.
                ticks2 = Config.TrackTicks > 0 ? Config.TrackTicks : Config.LoginTicks;

                List<TmpTrackItem> trackresponse = WCClient.Code.SynchCommonData.SynchTracks(ticks1, ticks2, cacheCount);
                while (trackresponse != null && trackresponse.Count > 0)
                {
                    foreach (var m in trackresponse)
                    {
                        WCClient.Code.TrackCacheManager.AddCacheModel<TmpTrackItem>(m);
                    }

                    if (trackresponse.Count == cacheCount)
                    {
                        ticks1 = trackresponse[trackresponse.Count - 1].createTicks;
                        trackresponse = WCClient.Code.SynchCommonData.SynchTracks(ticks1, ticks2, cacheCount);
                        continue;
                    }

                    break;
                }

                #endregion

                // These maxima become the sync cursors after the initial load. Lines below raise
                // the message and track cursors to the configured ticks when the cache holds only
                // older data.
                SynchData.STicks = SessionCacheManager.GetMaxTicks<SessionItem>();
                SynchData.MTicks = MessageCacheManager.GetMaxTicks<MessageItem>();
                SynchData.TTicks = TrackCacheManager.GetMaxTicks<TmpTrackItem>();

                if (SynchData.MTicks < Config.MsgTicks)
                {
                    SynchData.MTicks = Config.MsgTicks;
                }
                if (SynchData.TTicks < Config.TrackTicks)
                {
                    SynchData.TTicks = Config.TrackTicks;
                }

                if (Config.RecentChatReset == 1)
                {
                    //加载最近会话
                    List<RecentItem> recentchats = SynchCommonData.LoadRecentChatList(48);
                    if (recentchats != null && recentchats.Count > 0)
                    {
                        DateTime mintime = SessionCacheManager.GetSessionMinLastAccesstime();
                        // GetSessionMinLastAccesstime returns DateTime.MinValue when there is
                        // nothing to compare, so placeholders are then timed from the login time.
                        if (mintime == DateTime.MinValue) mintime = startdate;
                        SessionItem model = null;
                        int i = 0; //分钟偏移量
                        foreach (var m in recentchats)
                        {
                            // Recent chats that already have a session for their targetID are
                            // skipped, and i is not advanced for them.
                            model = WCClient.Code.SessionCacheManager.GetCacheModel<SessionItem>("targetID={0}|t=0".FormatValue(m.targetID), "");
                            if (model != null)
                            {
                                continue;
                            }

                            i++;
                            model =  new SessionItem();
                            model.t = 0;
                            model.createTime = startdate;
                            model.createTicks = startdate.Ticks;
                            model.TargetID = m.targetID;
                            model.UnRead = m.cnt;
                            model.VisitorID = m.visitorId;
                            model.VisitorName = m.visitorName;
                            model.sessionName = m.visitorName + "(" + m.visitorId + ")";
                            model.routeName = m.route;
                            model.TerminalType = m.terminalType;
                            // Without a head image from the server a generated name is used;
                            // otherwise the file name is built from the visitor ID.
                            if (string.IsNullOrEmpty(m.headImg))
                            {
                                model.headImg = Code.GlobalHelper.GetHeadImageName(m.targetID, m.visitorId, EnumSessionType.visitor.ToString());
                            }
                            else
                            {
                                model.headImg = m.visitorId + ".jpg";
                            }
                            model.clientDateTime = startdate;
                            // Each added placeholder is one minute earlier than the one before.
                            // With mintime 10:00, the first is 09:59 and the second 09:58, so they
                            // sort below all cached sessions, in list order, with no two equal
                            // times.
                            model.lastAccessTime = mintime.AddMinutes(-i); //后面的会话早一点，防止时间重复
                            // Flags the session as existing only for the recent-chat list, since
                            // it was not returned by the session sync.
                            model.OnlyForRecent = 1;

                            if (Config.RobotAssist == 1 && model.robotAccess > 0 && model.robotAccess != 6 && model.operatorID == Config.OperatorID)
                            {
                                model.robotAssist = 1;
                            }

                            WCClient.Code.SessionCacheManager.AddCacheModel<SessionItem>(model);
                        }
                    }
                }
                List<SessionItem> allsessions =  WCClient.Code.SessionCacheManager.GetCacheList<SessionItem>(null, "ID desc");
                // Stops before marshalling to the UI thread, because BeginInvoke on a disposed
                // form throws.
                if (this.Visible == false || this.IsDisposed) return;
                this.BeginInvoke(new Action(() =>
                {
                }));
            }
            catch (System.Exception ex)
            {
                // A failure in any stage skips all later stages, including the cursor updates;
                // records cached before the failure stay in the caches.
                Debug.WriteLine("jsondata{0}".FormatValue(ex.ToString()));
            }
        }

        /// <summary>
        /// 未响应的传输任务
        /// </summary>
        private void LoadPendingTransfer()
        {
            // Refreshes the transfer count, sends every cached TransferItem to the page as JSON
            // under pendingTransfer.init, then refreshes the transfer list.
            UpdateTransferCount();
            List<TransferItem> pendingList = WCClient.Code.SessionCacheManager.GetCacheList<TransferItem>(null, "");
            this.PostMessageToCurrentPage("pendingTransfer.init", JsonConvert.SerializeObject(pendingList, Formatting.None));
            RefreshTransferList();
        }
        #endregion

        #region 服务器监控

        /// <summary>
        /// 检测服务器是否正常
        /// </summary>
        private void DetectServerAlive()
        {
            try
            {
                string url = null;
                while (true)
                {
                    // The current ticks in the r parameter make each request URL unique, so an
                    // HTTP cache cannot answer with an earlier response.
                    url = "{0}ServerHandler.ashx?action=MonitorServer&accountID={1}&r={2}".FormatValue(Config.ServerURL, Config.AccountID, DateTime.Now.Ticks);
                    string ret = RequestCommon.HttpGetData(url, "application/x-www-form-urlencoded; charset=UTF-8", null);
                    // The request result is not used once the form is hidden or disposed.
                    if (this.Visible == false || this.IsDisposed)
                    {
                        break;
                    }

                    this.BeginInvoke(new Action(() =>
                    {
                    }));
                    // The loop exits after its first pass, so each call makes exactly one request.
                    break;
                }
            }
            catch (Exception e)
            {
                // Request and invoke failures are logged through WriteException rather than thrown
                // to the caller.
                WriteException(e);
            }
        }
        #endregion

        #region 客户端更新

        /// <summary>
        /// Client and server detection both send the currentversion resource string under the
        /// detect.update message name, so the page receives the same payload from either method.
        /// </summary>
        private void DetectClientUpdate()
        {
            this.PostMessageToCurrentPage("detect.update", EnumResources.Resources.ResourceManager.GetString("currentversion"));
        }

        private void DetectServerUpdate()
        {
            this.PostMessageToCurrentPage("detect.update", EnumResources.Resources.ResourceManager.GetString("currentversion"));
        }

        /// <summary>
        /// Uses the same message name as the two methods above, but sends the caseversion resource
        /// string.
        /// </summary>
        private void DetectCaseUpdate()
        {
            this.PostMessageToCurrentPage("detect.update", EnumResources.Resources.ResourceManager.GetString("caseversion"));
        }
        #endregion
    }
}
