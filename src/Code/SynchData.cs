using System;
using System.Collections.Generic;
using System.Threading;
using WCClient.Code.Common;
using WCClient.Code.Models;

namespace WCClient.Code
{
    /// <summary>
    /// 会话、消息、轨迹的定时增量同步：每次从已同步到的时间戳(STicks/MTicks/TTicks)向服务器取新数据，
    /// 把会话、消息、轨迹放入会话缓存、消息缓存和轨迹缓存，以 OnSynchDataSuccess 交出本次的数据(DummySynchData)。取数失败时触发 AppGlobal 的网络错误事件，
    /// 时间戳不变，下次重取
    /// </summary>
    public class SynchData
    {
        /// <summary>
        /// 会话、消息、轨迹已同步到的时间戳
        /// </summary>
        public static long STicks = 0;
        public static long MTicks = 0;
        public static long TTicks = 0;
        /// <summary>
        /// 最近一次同步成功的时间(Ticks)
        /// </summary>
        public static long ServerTicks = DateTime.Now.Ticks;
        /// <summary>
        /// 最近创建的同步对象
        /// </summary>
        public static SynchData Instance { get; private set; }

        /// <summary>
        /// 每次同步成功后触发
        /// </summary>
        public static event SynchCompletedHandler SynchDataCompleted;
        /// <summary>
        /// 同步到新消息后触发
        /// </summary>
        public static event SynchCompletedHandler SynchChatCompleted;
        /// <summary>
        /// 待接入访客数量(初始、变化)
        /// </summary>
        public static event UntreatedNotifyHandler InitUntreatedNotify;
        public static event UntreatedNotifyHandler UpdateUntreatedNotify;

        public event OnSynchDataSuccessHandler OnSynchDataSuccess;
        /// <summary>
        /// 同步的严重错误(不能继续同步)。网络错误不触发本事件，而触发 AppGlobal.OnNetworkError
        /// </summary>
        public event OnSynchDataErrorHandler OnSynchDataError;

        /// <summary>
        /// 每类数据每次最多取的条数
        /// </summary>
        private const int MaxCount = 500;
        /// <summary>
        /// 同步间隔(毫秒)
        /// </summary>
        private const int Interval = 3000;
        private Timer timer;
        private int running = 0;
        private int errorCount = 0;
        private bool firstNotify = true;

        public SynchData()
        {
            Instance = this;
        }

        /// <summary>
        /// 开始定时同步
        /// </summary>
        /// <param name="immediately">是否立即同步一次</param>
        public void Start(bool immediately)
        {
            Stop();
            timer = new Timer(Synch, null, immediately ? 0 : Interval, Interval);
        }

        /// <summary>
        /// 停止同步
        /// </summary>
        public void Stop()
        {
            if (timer != null)
            {
                timer.Dispose();
                timer = null;
            }
        }

        private void Synch(object state)
        {
            // A run still going when the timer fires again makes the new run return at once.
            if (Interlocked.Exchange(ref running, 1) == 1) return;
            try
            {
                long now = DateTime.Now.Ticks;
                DummySynchData data = new DummySynchData();
                data.sessions = SynchCommonData.SynchSessions(STicks, now, MaxCount);
                data.msgs = SynchCommonData.SynchMsgs(MTicks, now, MaxCount);
                data.tracks = SynchCommonData.SynchTracks(TTicks, now, MaxCount);
                if (data.sessions == null || data.msgs == null || data.tracks == null)
                {
                    // A failed download keeps every time stamp, so the next run asks again.
                    AppGlobal.NetworkError(++errorCount, "synch failed");
                    return;
                }
                errorCount = 0;
                STicks = TTicks = MTicks = ServerTicks = now;
                data.NoData = data.sessions.Count == 0 && data.msgs.Count == 0 && data.tracks.Count == 0;

                // Sessions go into the cache before messages, so each message finds its session there.
                foreach (SessionItem session in data.sessions)
                    SessionCacheManager.AddCacheModel<SessionItem>(session);
                foreach (MessageItem msg in data.msgs)
                    MessageCacheManager.AddCacheModel<MessageItem>(msg);
                foreach (TmpTrackItem track in data.tracks)
                    TrackCacheManager.AddCacheModel<TmpTrackItem>(track);

                if (OnSynchDataSuccess != null)
                    OnSynchDataSuccess(this, new SynchDataSuccessEventArgs() { data = data, percent = 100 });
                if (SynchDataCompleted != null)
                    SynchDataCompleted();
                if (data.msgs.Count > 0 && SynchChatCompleted != null)
                    SynchChatCompleted();

                // Waiting visitors (sessions no operator has taken) and unread messages, for the page's counters.
                if (data.sessions.Count > 0)
                {
                    int waiting = SessionCacheManager.GetCacheCount<SessionItem>("status = '0'");
                    int total = SessionCacheManager.GetCacheCount<SessionItem>(null);
                    if (firstNotify)
                    {
                        if (InitUntreatedNotify != null)
                            InitUntreatedNotify(waiting, total);
                    }
                    else if (UpdateUntreatedNotify != null)
                        UpdateUntreatedNotify(waiting, total);
                    firstNotify = false;
                }
                if (data.msgs.Count > 0)
                {
                    // The operator's own messages (msgtype 2, as frmMain.send.cs caches what it sends) are not unread.
                    List<MessageItem> unread = MessageCacheManager.GetCacheList<MessageItem>("read = 0 AND msgtype <> 2");
                    AppGlobal.UnreadNotify(unread == null ? 0 : unread.Count);
                }
            }
            catch (Exception ex)
            {
                // A failed request reaches here as a reply that does not decompress, so it counts
                // as a network error like a failed download; time stamps are kept.
                LogHelper.Log("同步数据错误：" + ex.ToString());
                AppGlobal.NetworkError(++errorCount, ex.Message);
            }
            finally
            {
                Interlocked.Exchange(ref running, 0);
            }
        }
    }
}
