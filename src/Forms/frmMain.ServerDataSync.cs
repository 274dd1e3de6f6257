/*
 * Pulls sessions, messages and visitor tracks from the server in pages, stores them in the local
 * caches, and then hands results to the form through Invoke. Each method that returns data builds
 * a context or helper object and fills it first. The form's callback is invoked only while the
 * window handle exists and the form is not disposed. SyncAllData must cache sessions before
 * messages, because each message looks up its owning session to copy the operator. It then stores
 * the highest cached ticks of each cache in SynchData. The remaining methods push the transfer
 * list or a navigation into the page through JavaScript.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Management;
using System.Media;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using WCClient.Code;
using WCClient.Code.Models;
using WCClient.Properties;
using Net.HtmlUI;
using Newtonsoft.Json;

namespace WCClient.Forms
{
    public partial class frmMain : Formium
    {
        /// <summary>
        /// 刷新未读通知
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void GetBrowseHistory()
        {
            try
            {
                RefreshContext context = new RefreshContext();
                context.Offset = 0;
                // The offset starts at 0 and is passed by ref so RefreshList can update it inside
                // the context; the context then carries both values to ShowNotices.
                context.RefreshedNotices = frmUnreadNotice.RefreshList(ref context.Offset);

                // Invoke fails without a live handle, so a form that is closing or not yet shown
                // simply drops the refreshed notices.
                if (IsHandleCreated && !IsDisposed)
                {
                    this.Invoke(new Action(context.ShowNotices));
                }
            }
            catch (Exception ex)
            {
                // Every failure, including one raised inside Invoke, is logged and swallowed.
                LogService.WriteLog(WCClient.Properties.Resources.stringManualVisitSynch + ex.ToString());
            }
        }

        /// <summary>
        /// 同步访客和消息数据
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SyncAllData()
        {
            try
            {
                SyncContext context = new SyncContext();
                context.Owner = this;
                // pageSize is both the request size and the full-page test that decides whether
                // another page is fetched.
                int pageSize = 1000;
                long ticks = 0L;

                // Sessions are fetched from tick 0 up to the login ticks; ticks is the lower
                // cursor that advances page by page.
                long curTicks = Config.LoginTicks;
                // sessionTime is reused later as the creation and access time of placeholder
                // sessions built from the recent chat list.
                DateTime sessionTime = new DateTime(curTicks);

                List<SessionItem> list = SynchCommonData.SynchSessions(ticks, curTicks, pageSize);
                // Only a full page triggers another request. With 2500 sessions the pages hold
                // 1000, 1000 and 500, and the loop stops after the third. With exactly 2000, the
                // third request returns empty and the while test ends the loop.
                while (list != null && list.Count > 0)
                {
                    foreach (var item in list)
                    {
                        // Flag is set only when monitoring is on and the session belongs to this
                        // operator. Status must not be 6, SessionState must not be 2 and
                        // CreateType must not be 2. Either SessionState must be above 2 or
                        // CreateType must be nonzero.
                        if (RunTimeService.IsMonitoring == 1 && item.OperatorID == Config.OperatorID && item.Status != 6 && item.SessionState != 2
                            && item.CreateType != 2 && (item.SessionState > 2 || item.CreateType != 0))
                        {
                            item.Flag = 1;
                        }
                        SessionCacheManager.AddCacheModel<SessionItem>(item);
                    }
                    if (list.Count == pageSize)
                    {
                        // The next page starts from the last item's Ticks, so paging relies on
                        // each page ending with its highest Ticks value.
                        ticks = list[list.Count - 1].Ticks;
                        list = SynchCommonData.SynchSessions(ticks, curTicks, pageSize);
                    }
                    else
                        break;
                }

                ticks = 0L;
                // Messages are bounded by the saved MsgTicks when it is positive, and otherwise by
                // the login ticks.
                curTicks = Config.MsgTicks > 0 ? Config.MsgTicks : Config.LoginTicks;
                // 接下来再获取消息了
                List<MessageItem> msgList = SynchCommonData.SynchMsgs(ticks, curTicks, pageSize);
                while (msgList != null && msgList.Count > 0)
                {
                    // The dictionary is rebuilt for every page, so session updates are written
                    // once per page. A later message for the same session overwrites an earlier
                    // one, and the last text message in page order wins.
                    Dictionary<long, Tuple<long, string>> sessionLastMsgs = new Dictionary<long, Tuple<long, string>>();
                    EnumMsgType msgType = EnumMsgType.unknown;


                    string lastMsg = string.Empty;

                    long msgDateTime = 0L;
                    long sessionID = 0L;

                    SessionItem sessionItem = null;

                    foreach (var item in msgList)
                    {
                        sessionID = item.SessionID;
                        msgType = (EnumMsgType)item.MsgType;
                        // The reset keeps a message with no usable text from reusing the previous
                        // item's text and time.
                        lastMsg = string.Empty;
                        msgDateTime = 0L;
                        item.Flag = 1;

                        // This lookup finds a session only because the session loop above has
                        // already filled the cache under the same key format.
                        sessionItem = SessionCacheManager.GetCacheModel<SessionItem>("十万个冷笑话_" + item.SessionKey + "_" + item.SessionID, "");

                        if (sessionItem != null)
                        {
                            item.SessionOpID = sessionItem.OperatorID;
                        }

                        MessageCacheManager.AddCacheModel<MessageItem>(item);

                        // Only visitor, operator and robot messages with non-empty text can become
                        // a session's last message.
                        if (msgType == EnumMsgType.visitormsg || msgType == EnumMsgType.operatormsg || msgType == EnumMsgType.robotmsg)
                        {
                            if (!string.IsNullOrEmpty(item.Msg))
                            {
                                lastMsg = BuildMessageText(item);
                                msgDateTime = item.CreateTime.Ticks;
                            }
                        }

                        if (!string.IsNullOrEmpty(lastMsg))
                        {
                            sessionLastMsgs[sessionID] = Tuple.Create<long, string>(msgDateTime, lastMsg);
                        }
                    }

                    if (sessionLastMsgs.Count > 0)
                    {
                        foreach (var item in sessionLastMsgs)
                        {
                            // The filter string selects the cached session by id, and only its
                            // CreateTicks and LastMsg are overwritten.
                            SessionCacheManager.UpdateCacheModel<SessionItem>(new Dictionary<string, object>
                        {
                            {"CreateTicks",item.Value.Item1},
                            {"LastMsg",item.Value.Item2}
                        }, "sessionid=" + item.Key);
                        }
                    }

                    if (msgList.Count == pageSize)
                    {
                        // The message cursor advances by CreateTicks, not by Ticks as the session
                        // cursor does.
                        ticks = msgList[msgList.Count - 1].CreateTicks;
                        msgList = SynchCommonData.SynchMsgs(ticks, curTicks, pageSize);
                    }
                    else
                        break;
                }



                ticks = 0L;
                // Tracks use the saved TrackTicks when it is positive, and otherwise the login
                // ticks.
                curTicks = Config.TrackTicks > 0 ? Config.TrackTicks : Config.LoginTicks;

                List<TmpTrackItem> trackList = SynchCommonData.SynchTracks(ticks, curTicks, pageSize);
                while (trackList != null && trackList.Count > 0)
                {
                    foreach (var item in trackList)
                    {
                        TrackCacheManager.AddCacheModel<TmpTrackItem>(item);
                    }

                    if (trackList.Count == pageSize)
                    {
                        ticks = trackList[trackList.Count - 1].LastTime;
                        trackList = SynchCommonData.SynchTracks(ticks, curTicks, pageSize);
                    }
                    else
                        break;
                }
                SynchData.STicks = SessionCacheManager.GetMaxTicks<SessionItem>();
                SynchData.MTicks = MessageCacheManager.GetMaxTicks<MessageItem>();
                SynchData.TTicks = TrackCacheManager.GetMaxTicks<TmpTrackItem>();

                // MTicks and TTicks never fall below the saved config values. A cache maximum of
                // 500 against a saved 800 yields 800. STicks has no such floor.
                if (SynchData.MTicks < Config.MsgTicks)
                {
                    SynchData.MTicks = Config.MsgTicks;
                }
                if (SynchData.TTicks < Config.TrackTicks)
                {
                    SynchData.TTicks = Config.TrackTicks;
                }
                // When only recent visitors are shown, placeholder sessions are built from the
                // recent chat list, but only for entries not already cached.
                if (RunTimeService.OnlyRecentVisitors == 1)
                {
                    var recentList = SynchCommonData.LoadRecentChatList(48);
                    if (recentList != null && recentList.Count > 0)
                    {
                        // Placeholder times are counted back from the earliest LastAccesstime in
                        // the cache. An empty cache reports MinValue, so the login time is used
                        // instead.
                        DateTime alstticks = SessionCacheManager.GetSessionMinLastAccesstime();
                        if (alstticks == DateTime.MinValue)
                            alstticks = sessionTime;
                        SessionItem dummyItem = null;
                        int idx = 0;
                        foreach (var item in recentList)
                        {
                            // An entry is skipped when a cached session already exists under a key
                            // built from its OperatorID and a localized suffix.
                            dummyItem = SessionCacheManager.GetCacheModel<SessionItem>("十万个冷笑话_" + item.OperatorID + GetLocalizedString(584), "");
                            if (dummyItem != null)
                                continue;

                            // idx counts only the placeholders actually created. LastTime
                            // therefore steps back one minute per new item: with a base of 10:00,
                            // the first gets 9:59 and the second 9:58.
                            idx++;
                            dummyItem = new SessionItem();

                            dummyItem.InputState = 0;
                            dummyItem.CreateTime = sessionTime;
                            dummyItem.LastTicks = sessionTime.Ticks;
                            dummyItem.AccountID = Config.AccountID;
                            dummyItem.OpID = item.SessionID;
                            dummyItem.VisitKey = item.LinkKey;
                            dummyItem.ChannelCode = item.MsgSource;
                            dummyItem.OperatorCode = item.OperatorID;
                            dummyItem.CustomerName = item.VisitorName;
                            dummyItem.VisitorID = item.VisitorID;
                            dummyItem.IP = item.IP;
                            dummyItem.Msg = item.Msg;
                            dummyItem.ReferURL = item.ManaURL;
                            dummyItem.Area = item.Area;
                            dummyItem.Device = item.Device;
                            dummyItem.Browser = item.Browser;
                            dummyItem.Keyword = item.Keyword;
                            dummyItem.SearchEngine = item.SearchEngine;
                            dummyItem.LandingURL = item.LandingURL;
                            dummyItem.Remark = item.Remark;
                            dummyItem.MsgContent = ResolveMessageValue(item.MsgContent, item.MsgType);
                            dummyItem.CreateTicks = item.LastTime.Ticks;
                            dummyItem.Status = item.Status;
                            // LastMsg is Msg alone, ManaURL alone, or both joined with a localized
                            // separator. When both are empty it takes ManaURL's empty or null
                            // value.
                            dummyItem.LastMsg = string.IsNullOrEmpty(item.Msg) ? item.ManaURL : (string.IsNullOrEmpty(item.ManaURL) ? item.Msg : item.Msg + GetLocalizedString(1028) + item.ManaURL);

                            if (string.IsNullOrEmpty(dummyItem.CustomerName))
                            {
                                // A placeholder without a visitor name gets a localized prefix
                                // plus VisitorNo in a localized number format.
                                dummyItem.CustomerName = GetLocalizedString(26578) + dummyItem.VisitorNo.ToString((string)GetLocalizedString(26584));
                            }

                            dummyItem.LastChatTime = item.LastTime;
                            dummyItem.IsRevisit = item.IsRevisit;
                            dummyItem.VisitCount = item.VisitCount;
                            dummyItem.SignTime = sessionTime;
                            dummyItem.FirstTime = sessionTime;
                            dummyItem.LastAccesstime = sessionTime;
                            dummyItem.OperatorName = item.OperatorName;
                            dummyItem.LastTime = alstticks.AddMinutes(-idx);

                            // This flag rule is looser than the one for synced sessions: any
                            // positive status other than 6 for this operator qualifies.
                            if (RunTimeService.IsMonitoring == 1 && dummyItem.Status > 0 && dummyItem.Status != 6 && dummyItem.OperatorID == Config.OperatorID)
                            {
                                dummyItem.Flag = 1;
                            }

                            SessionCacheManager.AddCacheModel<SessionItem>(dummyItem);
                        }
                    }
                }

                // The whole session cache, placeholders included, is read once and handed to
                // AppendSessions on the form's thread.
                context.allsessions = SessionCacheManager.GetCacheList<SessionItem>(null, (string)GetLocalizedString(26604));

                if (IsHandleCreated && !IsDisposed)
                {
                    this.Invoke(new Action(context.AppendSessions));
                }
            }
            catch (Exception ex)
            {
                // Any failure in the three paging loops aborts the rest of the sync and is only
                // logged.
                LogService.WriteLog("联网同步访问信息线程异常！" + ex.ToString());
            }
        }

        /// <summary>
        /// 同步传输对象
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ExportTransferList()
        {
            // The count is updated first. The entire cached TransferItem list is then serialized
            // into the page's files variable, replacing its previous value.
            UpdateTransferCount();

            var allsessions = SessionCacheManager.GetCacheList<TransferItem>(null, "");

            ExecuteJavascript(@"files=" + JsonConvert.SerializeObject(allsessions, Formatting.None) + ";");

            // The window is activated after the script call, so the list is already pushed into
            // the page.
            ActivateExistingWindow();
        }

        /// <summary>
        /// 获取时间戳
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LoadServerData()
        {
            try
            {
                ApplicationHelper helper = new ApplicationHelper();
                helper.Owner = this;

                // The request carries AccountID directly after the question mark and a TimeTicks
                // value that changes on every call.
                string url = Config.ServerURL + "/Org_StaffChat/Home/CurTicks?" + Config.AccountID + "&TimeTicks=" + DateTime.Now.Ticks;

                // The raw response is stored on the helper and interpreted only later, when
                // ApplyResponse runs on the form's thread.
                helper.Response = RequestCommon.HttpGetData(url, (string)GetLocalizedString(26768), null);

                if (IsHandleCreated && !IsDisposed)
                {
                    this.Invoke(new Action(helper.ApplyResponse));
                }
            }
            catch (Exception ex)
            {
                LogService.WriteLog("联网同步服务器时间线程异常！" + ex.ToString());
            }
        }

        /// <summary>
        /// 导航到商业洽谈
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InvokeClientScript()
        {
            // The link contents are inserted as they are inside the quoted app URL that the page
            // navigates to.
            ExecuteJavascript(@"window.location.href=""app://bgcomment=" + Config.GetLinkContents() + @"""");
        }
    }
}
