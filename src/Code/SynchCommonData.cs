/*
 * Keeps local dictionary and reply data in step with the server by polling from a Windows Forms
 * timer. StartSyn resets the run stamps and enables a 3-second timer. Each tick compares the
 * dictionary stamp with a 10-minute interval and the reply stamp with a 24-hour interval, and
 * starts a background thread when one has lapsed. Each worker checks the shared issynend flag,
 * which StopSyn sets, and stamps its own start time. It then POSTs local high-water marks to a
 * service URL and hands the JSON returnvalue to the local data classes. Knowledge sync and the CRM
 * download are public entry points that the timer does not start.
 */
using System;
using System.Collections.Generic;
using WCClient.Code.Data;
using WCClient.Code.Models;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code.Common;
using System.Windows.Forms;


namespace WCClient.Code
{
    public partial class SynchCommonData
    {
        #region Synch Config data

        /// <summary>
        /// Start time of the last dictionary run. MinValue makes the next tick start a run at once,
        /// because MinValue plus 10 minutes is always in the past.
        /// </summary>
        private static DateTime dictionarySynchTime = DateTime.MinValue;
        /// <summary>
        /// Start time of the last reply run. It is compared with a 24-hour interval in the same way
        /// as the dictionary stamp.
        /// </summary>
        private static DateTime replySynchTime = DateTime.MinValue;
        private static DateTime tmkc = DateTime.MinValue;
        private static DateTime tmjz = DateTime.MinValue;
        private static DateTime tmhf = DateTime.MinValue;
        private static DateTime tmzdzz = DateTime.MinValue;
        private static DateTime rdsj = DateTime.MinValue;
        private static Int32 zdzzduanshu = 0;
        /// <summary>
        /// StopSyn sets this flag and StartSyn clears it. Workers read it only at entry, so a run
        /// already past that check still finishes its download.
        /// </summary>
        private static bool issynend = false;
        /// <summary>
        /// A Windows Forms timer raises Tick on the thread running the message loop. The tick
        /// therefore only compares times and leaves the HTTP work to background threads.
        /// </summary>
        private static System.Windows.Forms.Timer tm;

        /// <summary>
        /// Creates the timer once, disabled. StartSyn and StopSyn only toggle Enabled, so the Tick
        /// handler is attached a single time.
        /// </summary>
        static SynchCommonData()
        {
            tm = new System.Windows.Forms.Timer();
            tm.Interval = 3000;
            tm.Tick += new EventHandler(timer1_Tick);
        }

        /// <summary>
        /// 启动数据同步.
        /// </summary>
        public static void StartSyn()
        {
            // Resetting both stamps to MinValue makes the first tick after a start launch both a
            // dictionary run and a reply run.
            replySynchTime = dictionarySynchTime = DateTime.MinValue;
            tmkc = tmjz = tmhf = tmzdzz = DateTime.Now;

            DateTime dtNow = DateTime.Now;
            // Random.Next excludes its upper bound, so this lands 15 to 19 minutes ahead.
            rdsj = dtNow.AddMinutes(new Random().Next(15, 20));
            tm.Enabled = true;
            issynend = false;
        }

        /// <summary>
        /// 停止数据同步.
        /// </summary>
        public static void StopSyn()
        {
            issynend = true;
            tm.Enabled = false;
            dictionarySynchTime = replySynchTime = tmkc = tmjz = tmhf = DateTime.MinValue;
        }

        /// <summary>
        /// 定时计数.
        /// </summary>
        private static void timer1_Tick(object sender, EventArgs e)
        {
            // Errors raised while starting threads are logged here, so the handler returns
            // normally and later ticks still run.
            try
            {
                // replySynchTime and dictionarySynchTime are stamped by the worker thread when it starts, not here, so the
                // interval counts from the start of the previous run.
                if (replySynchTime.AddHours(24) < DateTime.Now) { SynchReply(); }
                // Example: a run stamped 10:00:00 makes this test true from just after 10:10:00,
                // and the 3-second interval starts the next run by about 10:10:03.
                if (dictionarySynchTime.AddMinutes(10) < DateTime.Now) { SynchDictionary(); }
                // The jobs stamped by tmkc, tmjz, tmhf, tmzdzz and rdsj called GetLock,
                // SynchMessageReceiveInfo, SynchMessageSendData, SynchTaskData_Med/_Per and
                // Cfg.Operator_Type, which stand nowhere in the program, under these or other
                // names (the session/message/track polling is SynchData's, with other arguments),
                // and nothing tells what they ask the server; those calls are left out.
            }
            catch (Exception ex)
            {
                LogHelper.Log("拉取资料发生异常:" + ex.ToString());
            }
        }

        #endregion Synch Config data

        #region synch dictionary

        /// <summary>
        /// 开始同步字典数据.
        /// </summary>
        public static void SynchDictionary()
        {
            // The call returns at once and results go only to local storage. Background threads do
            // not keep the process alive at exit.
            Thread loadDithread = new Thread(new ThreadStart(SynchDictionary_));
            loadDithread.IsBackground = true;
            loadDithread.Start();
        }

        /// <summary>
        /// 下载字典数据.
        /// </summary>
        /// <param name="maxcount">下载条数</param>
        /// <returns>下载数据</returns>
        public static List<WCClient.Code.Models.DictionaryItem> DownLoadDictionaryData(int maxcount)
        {
            // Null is returned in three cases: GetMaxTicks gives -1, the response is empty, or the
            // server reports an exception.
            List<WCClient.Code.Models.DictionaryItem> ServerData = null;
            WCClient.Code.Data.DictionaryData dictionaryData = new WCClient.Code.Data.DictionaryData();
            // The local high-water mark is sent as the ticks field. A value of -1 ends the call
            // before any request is made.
            Int64 ticks = dictionaryData.GetMaxTicks();
            if (ticks == -1) { return ServerData; }

            // 获取数据
            string URL = Config.ServerURL + "/DictionaryService.svc/DictionarySynch?a=" + Config.AccountID.ToString() + "&t=" + DateTime.Now.Ticks.ToString();
            Dictionary<string, string> Data = new Dictionary<string, string>();
            Data.Add("ticks", ticks.ToString());
            Data.Add("maxcount", maxcount.ToString());

            string ServerValue = RequestCommon.HttpGetData(URL, "POST", Data);

            if (string.Compare("", ServerValue) != 0)
            {
                JObject jo = JsonConvert.DeserializeObject(ServerValue) as JObject;
                // The server replies with an envelope holding an exception flag, a message, and
                // the payload under returnvalue.
                if (CheckData.Check_Bool(jo["exception"]))
                {
                    LogHelper.Log("有异常" + CheckData.Check_String(jo["message"]));
                }
                else
                {
                    // The returnvalue token is turned back into JSON text and deserialized a
                    // second time, into the typed list.
                    ServerData = JsonConvert.DeserializeObject<List<WCClient.Code.Models.DictionaryItem>>(((Object)jo["returnvalue"]).ToString());
                }
            }

            return ServerData;
        }

        /// <summary>
        /// 下载客户数据(客户与客户标签，自本地的最大时间戳起).
        /// </summary>
        /// <param name="maxcount">下载条数</param>
        /// <returns>下载数据</returns>
        public static CRMContent DownLoadCrmData(int maxcount)
        {
            CRMContent ServerData = null;
            CRMData crmData = new CRMData();
            Dictionary<string, string> Data = new Dictionary<string, string>();
            // Both local high-water marks go in one request: customers as ticks and tags as
            // tagticks.
            Data.Add("ticks", crmData.GetMaxTicks().ToString());
            Data.Add("tagticks", crmData.GetTagMaxTicks().ToString());
            Data.Add("maxcount", maxcount.ToString());

            string URL = Config.ServerURL + "/CRMService.svc/CRMSynch?a=" + Config.AccountID.ToString() + "&t=" + DateTime.Now.Ticks.ToString();
            string ServerValue = RequestCommon.HttpGetData(URL, "POST", Data);

            if (string.Compare("", ServerValue) != 0)
            {
                JObject jo = JsonConvert.DeserializeObject(ServerValue) as JObject;
                if (CheckData.Check_Bool(jo["exception"]))
                {
                    LogHelper.Log("有异常" + CheckData.Check_String(jo["message"]));
                }
                else
                {
                    // The same envelope handling as the dictionary download applies, so an empty
                    // response or a server exception returns null.
                    ServerData = JsonConvert.DeserializeObject<CRMContent>(((Object)jo["returnvalue"]).ToString());
                }
            }

            return ServerData;
        }

        /// <summary>
        /// 同步字典.
        /// </summary>
        private static void SynchDictionary_()
        {
            try
            {
                if (issynend) { return; }

                // The stamp is set before the request, so even a failed run puts off the next
                // attempt by 10 minutes.
                dictionarySynchTime = DateTime.Now;
                // This is the page size. A page that comes back this full is taken to mean more
                // entries remain.
                int count = 800;
                List<WCClient.Code.Models.DictionaryItem> ServerData = DownLoadDictionaryData(count);

                if (ServerData != null && ServerData.Count > 0)
                {
                    WCClient.Code.Data.DictionaryData dictionaryData = new WCClient.Code.Data.DictionaryData();
                    dictionaryData.UpdateLocalDictionary(ServerData);
                    // A full page of 800 means more entries may remain, so another page is fetched
                    // on a new thread after 1 second. For example, 2000 new entries arrive as 800,
                    // 800 and 400, and the cache is reloaded and AppGlobal.DictionaryComplete run only after the 400
                    // page.
                    if (ServerData.Count >= count)
                    {
                        Thread.Sleep(1000);
                        SynchDictionary();
                        return;
                    }
                    else
                    {
                        // The reload runs only when the final page has entries. For example,
                        // exactly 1600 new entries arrive as 800, 800 and 0, and the empty last
                        // page skips the reload.
                        SettingCacheManager.ReloadCahce<WCClient.Code.Models.DictionaryItem>();
                    }
                }

                // This is also reached when the download gives null or an empty list, so
                // DictionaryComplete runs even when nothing changed.
                AppGlobal.DictionaryComplete();
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception ex)
            {
                LogHelper.Log("同步字典错误:" + ex.ToString());
            }
        }

        #endregion synch dictionary

        #region Synch Reply

        /// <summary>
        /// 开始同步回复数据.
        /// </summary>
        public static void SynchReply()
        {
            // Like SynchDictionary, this returns at once and leaves the work to a background
            // thread.
            Thread mloadrythread = new Thread(new ThreadStart(SynchReply_));
            mloadrythread.IsBackground = true;
            mloadrythread.Start();
        }

        /// <summary>
        /// 启动线程获取同步回复信息.
        /// </summary>
        private static void SynchReply_()
        {
            try
            {
                if (issynend) { return; }
                // SynchReplyData catches its own errors, and the stamp is set first, so a failed
                // run still waits a full 24 hours.
                replySynchTime = DateTime.Now;
                SynchReplyData();
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception ex)
            {
                LogHelper.Log("同步字典错误:" + ex.ToString());
            }
        }

        /// <summary>
        /// 取得同步回复数据.
        /// </summary>
        public static WCClient.Code.Models.ReplyContent SynchReplyData()
        {
            // This ends holding the operator-channel result if the second request succeeds, else
            // the channel 0 result, or null.
            ReplyContent ContData = null;
            try
            {
                ReplyData replyData = new ReplyData();
                Dictionary<string, string> Data = new Dictionary<string, string>();

                // Channel 0 is synced first, then the operator's own channel. Each request sends
                // the local count, MaxID, maxticks and Start kept for that channel.
                ReplyCountItem countItem = replyData.GetReplyCount(0);
                Data.Add("channel", "0");
                Data.Add("count", countItem.count.ToString());
                Data.Add("maxid", countItem.MaxID.ToString());
                Data.Add("ticks", countItem.maxticks.ToString());
                Data.Add("start", countItem.Start.ToString());

                string URL = Config.ServerURL + "/ReplyService.svc/SynchReply?a=" + Config.AccountID.ToString() + "&t=" + DateTime.Now.Ticks.ToString();
                string ServerValue = RequestCommon.HttpGetData(URL, "POST", Data);
                // An empty response or a server exception here returns early, which skips both the
                // operator channel and AppGlobal.ReplyComplete.
                if (string.Compare("", ServerValue) == 0) { return ContData; }

                JObject jo = JsonConvert.DeserializeObject(ServerValue) as JObject;
                if (CheckData.Check_Bool(jo["exception"])) { LogHelper.Log("有异常" + CheckData.Check_String(jo["message"])); return ContData; }
                ContData = JsonConvert.DeserializeObject<WCClient.Code.Models.ReplyContent>(((Object)jo["returnvalue"]).ToString());
                if (ContData != null) { replyData.SaveData(ContData, 0); }

                // Clearing is required before reuse, because Dictionary.Add throws on a key that
                // is already present.
                Data.Clear();
                countItem = replyData.GetReplyCount(Config.OperatorID);
                Data.Add("channel", Config.OperatorID.ToString());
                Data.Add("count", countItem.count.ToString());
                Data.Add("ticks", countItem.maxticks.ToString());
                Data.Add("maxid", countItem.MaxID.ToString());
                Data.Add("start", countItem.Start.ToString());

                URL = Config.ServerURL + "/ReplyService.svc/SynchReply?a=" + Config.AccountID.ToString() + "&t=" + DateTime.Now.Ticks.ToString();
                ServerValue = RequestCommon.HttpGetData(URL, "POST", Data);

                if (string.Compare("", ServerValue) != 0)
                {
                    jo = JsonConvert.DeserializeObject(ServerValue) as JObject;
                    // Unlike the channel 0 request, this one checks for a null parse and logs the
                    // raw response.
                    if (jo == null || CheckData.Check_Bool(jo["exception"]))
                    {
                        LogHelper.Log("同步回复发生异常：" + (jo == null ? "服务器返回数据为:" + ServerValue : "有异常" + CheckData.Check_String(jo["message"])));
                    }
                    else
                    {
                        ContData = JsonConvert.DeserializeObject<WCClient.Code.Models.ReplyContent>(((Object)jo["returnvalue"]).ToString());
                        if (ContData != null) { replyData.SaveData(ContData, Config.OperatorID); }
                    }
                }

                // This is reached only after the channel 0 request succeeded, whether or not the
                // operator request did.
                AppGlobal.ReplyComplete();
            }
            catch (Exception ex)
            {
                LogHelper.Log("同步回复发生异常：" + ex.ToString());
            }
            return ContData;
        }

        #endregion Synch Reply

        #region Synch Knowledge

        /// <summary>
        /// 开始同步知识库数据.
        /// </summary>
        public static void SynchKnowledge()
        {
            Thread loadkbthread = new Thread(new ThreadStart(SynchKnowledge_));
            loadkbthread.IsBackground = true;
            loadkbthread.Start();
        }

        /// <summary>
        /// 同步知识库：知识库的增删改已由服务器确认，通知服务器同步知识库数据(本客户端不保存知识库的本地副本).
        /// </summary>
        private static void SynchKnowledge_()
        {
            try
            {
                if (issynend) { return; }

                string URL = Config.ServerURL + "/KnowledgeService.svc/KnowledgeSynch?a=" + Config.AccountID.ToString() + "&t=" + DateTime.Now.Ticks.ToString();
                // No form fields are sent; the account in the URL is the only input.
                string ServerValue = RequestCommon.HttpGetData(URL, "POST");

                // Only the exception flag is read. A successful reply leads to no further local
                // work.
                if (string.Compare("", ServerValue) != 0)
                {
                    JObject jo = JsonConvert.DeserializeObject(ServerValue) as JObject;
                    if (jo == null || CheckData.Check_Bool(jo["exception"]))
                    {
                        LogHelper.Log("同步知识库发生异常：" + (jo == null ? "服务器返回数据为:" + ServerValue : "有异常" + CheckData.Check_String(jo["message"])));
                    }
                }
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception ex)
            {
                LogHelper.Log("同步知识库错误:" + ex.ToString());
            }
        }

        #endregion Synch Knowledge
    }
}
