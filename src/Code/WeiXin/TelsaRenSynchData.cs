using System;
using System.Collections.Generic;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code.Common;
using WCClient.Code.WeiXin.Models;

namespace WCClient.Code.WeiXin
{
    /// <summary>
    /// 微信消息同步：把待上传的消息定时提交到服务器(WeiXinApp.ServerURL)，结果经 OnSuccess / OnError 通知
    /// </summary>
    public class TelsaRenSynchData
    {
        private static TelsaRenSynchData _instance;
        private static readonly object _lock = new object();

        /// <summary>
        /// 共用实例
        /// </summary>
        public static TelsaRenSynchData Instance
        {
            get
            {
                lock (_lock)
                {
                    if (_instance == null)
                    {
                        _instance = new TelsaRenSynchData();
                    }
                    return _instance;
                }
            }
        }

        public event OnTelsaRenSynchDataSuccessHandler OnSuccess;
        public event OnTelsaRenSynchDataErrorHandler OnError;

        // 同步间隔(毫秒)
        private const int SynchInterval = 5000;
        private readonly Queue<SyncWXMsg> _msgs = new Queue<SyncWXMsg>();
        private Thread _thread;
        private volatile bool _running;

        /// <summary>
        /// 加入一条待上传的消息
        /// </summary>
        public void AddSyncWXMsg(SyncWXMsg msg)
        {
            lock (_msgs)
            {
                _msgs.Enqueue(msg);
            }
        }

        /// <summary>
        /// 开始同步；immediately 为 true 时先同步一次再等待
        /// </summary>
        public void Start(bool immediately)
        {
            if (_running)
            {
                return;
            }
            _running = true;
            _thread = new Thread(() =>
            {
                if (!immediately)
                {
                    Thread.Sleep(SynchInterval);
                }
                while (_running)
                {
                    Synch();
                    Thread.Sleep(SynchInterval);
                }
            });
            _thread.IsBackground = true;
            _thread.Start();
        }

        public void Stop()
        {
            _running = false;
        }

        private void Synch()
        {
            List<SyncWXMsg> list = new List<SyncWXMsg>();
            lock (_msgs)
            {
                while (_msgs.Count > 0)
                {
                    list.Add(_msgs.Dequeue());
                }
            }
            if (list.Count == 0)
            {
                return;
            }
            try
            {
                HttpHelper httpHelper = new HttpHelper();
                httpHelper.AddPostKey("clientSiteId", WeiXinApp.SiteID);
                httpHelper.AddPostKey("operatorId", WeiXinApp.OperatorID);
                httpHelper.AddPostKey("sessionId", WeiXinApp.SessionID);
                httpHelper.AddPostKey("msgs", JsonConvert.SerializeObject(list, Formatting.None));
                string result = httpHelper.GetUrl(WeiXinApp.ServerURL + "/app/webwx/api/sync");
                if (httpHelper.Error)
                {
                    RaiseError(httpHelper.ErrorMsg);
                    return;
                }
                if (OnSuccess != null)
                {
                    TelsaRenSynchDataSuccessEventArgs e = new TelsaRenSynchDataSuccessEventArgs();
                    e.data = JsonConvert.DeserializeObject(result) as JObject;
                    OnSuccess(this, e);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("同步微信消息异常" + ex.ToString());
                RaiseError(ex.Message);
            }
        }

        private void RaiseError(string error)
        {
            if (OnError != null)
            {
                TelsaRenSynchDataErrorEventArgs e = new TelsaRenSynchDataErrorEventArgs();
                e.Error = error;
                OnError(this, e);
            }
        }
    }
}
