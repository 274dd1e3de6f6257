/*
 * Fetches data from a central server and a separate host over HTTP and turns the JSON replies into
 * model objects or raw strings. Most methods follow one path: fill a dictionary of named
 * parameters, build a URL with the account ID and a tick value that differs per call, and pass
 * both with an action name to RequestCommon.HttpGetData. Each method treats the reply "-1000" as a
 * failed request, reads the reply's "error" flag and either logs its "message" or deserializes its
 * "rows". Work-order sync runs on background threads that chain themselves while full batches keep
 * arriving, using the local database's highest ticks as the resume point. The static issynend flag
 * and workOrderSynchStartTime are shared with the rest of the class.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code.Common;
using WCClient.Code.Data;
using WCClient.Code.Models;
using System.Threading;
using System.Web;
using System.Runtime.CompilerServices;

namespace WCClient.Code
{
    public partial class SynchCommonData
    {
        /// <summary>
        /// 工单同步开始的时间
        /// </summary>
        private static DateTime workOrderSynchStartTime = DateTime.MinValue;

        /// <summary>
        /// 从中控服务器获取会话记录
        /// </summary>
        /// <param name="beginticks">起始ticks</param>
        /// <param name="endticks">结束ticks</param>
        /// <param name="maxcount">最多下载记录数</param>
        /// <returns>会话列表</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<SessionItem> SynchSessions(long beginticks, long endticks, int maxcount)
        {
            // Null comes back both when the request returns "-1000" and when the server sets its
            // error flag, so a null result does not tell the caller which of the two happened.
            List<SessionItem> result = null;
            // The time range is sent as two tick counts plus a row limit, all as strings.
            Dictionary<string, string> data = new Dictionary<string, string>();
            data.Add("BeginDate", beginticks.ToString());
            data.Add("EndDate", endticks.ToString());
            data.Add("MaxCount", maxcount.ToString());
            data.Add("Encoding", "utf-8");
            // The "_" parameter carries DateTime.Now.Ticks, so every call builds a distinct URL.
            string url = Config.ServerURL + "/monitor/clent_sync/c_sync_msgs.ashx?accountid=" + Config.AccountID.ToString() + "&_=" + DateTime.Now.Ticks.ToString();
            string res = RequestCommon.HttpGetData(url, "get_sessions", data);
            // "-1000" is the only reply treated as a failed request; any other reply goes on to
            // decompression and JSON parsing.
            if ("-1000" != res)
            {
                // Replies from this endpoint are gzip-compressed text. This method has no
                // try/catch, so a decompression or parse exception reaches the caller.
                JObject res_json = JsonConvert.DeserializeObject(GZipUtil.DecompressString(res)) as JObject;
                // When the error flag is set, only the server's message is logged and the result
                // stays null.
                if (CheckData.Check_Bool(res_json["error"]))
                {
                    LogHelper.Log("同步会话记录：服务器发生错误：" + CheckData.Check_String(res_json["message"]));
                }
                else
                {
                    // "rows" holds a JSON array; it is turned back into text and deserialized into
                    // the typed list.
                    result = JsonConvert.DeserializeObject<List<SessionItem>>(res_json["rows"].ToString());
                }
            }
            return result;
        }

        /// <summary>
        /// 从中控服务器获取消息记录
        /// </summary>
        /// <param name="beginticks">起始ticks</param>
        /// <param name="endticks">结束ticks</param>
        /// <param name="maxcount">最多下载记录数</param>
        /// <returns>消息列表</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<MessageItem> SynchMsgs(long beginticks, long endticks, int maxcount)
        {
            // Same request shape as SynchSessions; only the action name, log text and element type
            // differ.
            List<MessageItem> result = null;
            Dictionary<string, string> data = new Dictionary<string, string>();
            data.Add("BeginDate", beginticks.ToString());
            data.Add("EndDate", endticks.ToString());
            data.Add("MaxCount", maxcount.ToString());
            data.Add("Encoding", "utf-8");
            string url = Config.ServerURL + "/monitor/clent_sync/c_sync_msgs.ashx?accountid=" + Config.AccountID.ToString() + "&_=" + DateTime.Now.Ticks.ToString();
            // The same endpoint serves sessions, messages, tracks and single sessions. The action
            // name passed here selects which one.
            string res = RequestCommon.HttpGetData(url, "get_msgs", data);
            if ("-1000" != res)
            {
                // Same compressed-reply handling as the session download, with exceptions left to
                // the caller.
                JObject res_json = JsonConvert.DeserializeObject(GZipUtil.DecompressString(res)) as JObject;
                if (CheckData.Check_Bool(res_json["error"]))
                {
                    LogHelper.Log("同步消息记录：服务器发生错误：" + CheckData.Check_String(res_json["message"]));
                }
                else
                {
                    result = JsonConvert.DeserializeObject<List<MessageItem>>(res_json["rows"].ToString());
                }
            }
            return result;
        }

        /// <summary>
        /// 从中控服务器获取行为列表
        /// </summary>
        /// <param name="beginticks">起始ticks</param>
        /// <param name="endticks">结束ticks</param>
        /// <param name="maxcount">最多下载记录数</param>
        /// <returns>行为列表</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<TmpTrackItem> SynchTracks(long beginticks, long endticks, int maxcount)
        {
            // Same request shape as SynchSessions, returning track rows instead of sessions.
            List<TmpTrackItem> result = null;
            Dictionary<string, string> data = new Dictionary<string, string>();
            data.Add("BeginDate", beginticks.ToString());
            data.Add("EndDate", endticks.ToString());
            data.Add("MaxCount", maxcount.ToString());
            data.Add("Encoding", "utf-8");
            string url = Config.ServerURL + "/monitor/clent_sync/c_sync_msgs.ashx?accountid=" + Config.AccountID.ToString() + "&_=" + DateTime.Now.Ticks.ToString();
            string res = RequestCommon.HttpGetData(url, "get_tracks", data);
            if ("-1000" != res)
            {
                JObject res_json = JsonConvert.DeserializeObject(GZipUtil.DecompressString(res)) as JObject;
                if (CheckData.Check_Bool(res_json["error"]))
                {
                    LogHelper.Log("GetAllTracks Error：" + CheckData.Check_String(res_json["message"]));
                }
                else
                {
                    // Each array element becomes one TmpTrackItem.
                    result = JsonConvert.DeserializeObject<List<TmpTrackItem>>(res_json["rows"].ToString());
                }
            }
            return result;
        }

        /// <summary>
        /// 根据会话ID或访客ID从中控服务器最新的会话
        /// </summary>
        /// <param name="sessionid">指定的会话ID</param>
        /// <param name="visitorid">访客ID</param>
        /// <returns>会话信息，受会话收集质量评价时间影响存在延时</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static SessionItem GetSession(long sessionid, string visitorid = "")
        {
            // Looked up by session ID and visitor ID rather than by a time range; visitorid
            // defaults to an empty string and is sent as it is.
            SessionItem result = null;
            string url = Config.ServerURL + "/monitor/clent_sync/c_sync_msgs.ashx?accountid=" + Config.AccountID.ToString() + "&_=" + DateTime.Now.Ticks.ToString();
            Dictionary<string, string> data = new Dictionary<string, string>();
            data.Add("SessionID", sessionid.ToString());
            data.Add("VisitorID", visitorid);
            data.Add("Encoding", "utf-8");
            string res = RequestCommon.HttpGetData(url, "get_session", data);
            if ("-1000" != res)
            {
                JObject res_json = JsonConvert.DeserializeObject(GZipUtil.DecompressString(res)) as JObject;
                if (CheckData.Check_Bool(res_json["error"]))
                {
                    LogHelper.Log("GetSession Error：" + CheckData.Check_String(res_json["message"]));
                }
                else
                {
                    // Here "rows" is a single object, not an array, so it deserializes into one
                    // SessionItem.
                    result = JsonConvert.DeserializeObject<SessionItem>(res_json["rows"].ToString());
                }
            }
            return result;
        }

        /// <summary>
        /// 公众号接口请求(带公众号access token)，没有token时不发送并返回空字符串
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string WeChat_Token_HttpRequest(string act, JObject obj, string file = "")
        {
            // GetMPAccessToken is called with true; if it still yields null, nothing is sent and
            // the caller gets an empty string instead of a server reply.
            TokenItem tokenItem = SettingCacheManager.GetMPAccessToken(true);
            if (tokenItem == null)
            {
                return "";
            }
            Dictionary<string, string> param = new Dictionary<string, string>();
            // The payload is obj as compact JSON, then URL-encoded; a null obj puts a null value
            // under "data" rather than leaving the key out.
            param.Add("data", obj == null ? null : HttpUtility.UrlEncode(JsonConvert.SerializeObject(obj, Formatting.None)));
            // Goes to Config.MPHost over plain http, with the token in the "token" query
            // parameter.
            string url = "http://" + Config.MPHost + "/Api/WeChat?AccountID=" + Config.AccountID.ToString() + "&t=" + DateTime.Now.Ticks.ToString() + "&token=" + tokenItem.token;
            // The raw reply is returned unparsed, so the caller must handle "-1000" and any JSON
            // error flag itself.
            return RequestCommon.HttpGetData(url, act, param, file);
        }

        /// <summary>
        /// 小程序接口请求(带公众号access token)
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string WeChatProgramClientHttpRequest(string act, JObject obj, string file = "")
        {
            // First asks for a token with false, then retries with the default argument; only if
            // both return null is the request skipped.
            TokenItem token = SettingCacheManager.GetMPAccessToken(false);
            if (token == null)
            {
                token = SettingCacheManager.GetMPAccessToken();
            }
            if (token == null)
            {
                return "";
            }
            Dictionary<string, string> dicData = new Dictionary<string, string>();
            dicData.Add("data", obj == null ? null : HttpUtility.UrlEncode(JsonConvert.SerializeObject(obj, Formatting.None)));
            // Uses https and a different path and parameter names (accountId, _rts, accesstoken)
            // than the WeChat API request above.
            string URL = "https://" + Config.MPHost + "/wechatprogram/help.do?accountId=" + Config.AccountID + "&_rts=" + DateTime.Now.Ticks + "&accesstoken=" + token.token;
            return RequestCommon.HttpGetData(URL, act, dicData, file);
        }

        /// <summary>
        /// 从本地CRM库获取客户信息
        /// </summary>
        /// <param name="customid">客户ID</param>
        /// <param name="success">CRM库可以查询时为true(此时未找到的客户也可缓存)</param>
        /// <returns>客户信息，没有时为null</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static CustomItem GetCrmItem(string customid, ref bool success)
        {
            CustomItem result = null;
            // success is cleared first so that an exception or a missing connection string leaves
            // it false.
            success = false;
            try
            {
                CRMData crm = new CRMData();
                // An empty connection string means the local CRM database is not set up; the
                // method then returns null with success false.
                if (!string.IsNullOrEmpty(crm._ConnectionString))
                {
                    // The filter is built as SQL text: a null ID becomes empty and single quotes
                    // are doubled, so an ID of a'b gives customid='a''b'.
                    result = crm.GetCustomItem("customid='" + (customid ?? "").Replace("'", "''") + "'");
                    // Set even when no customer matched, so null with success true means the
                    // lookup ran and found nothing.
                    success = true;
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed; the caller sees null with success false.
                LogHelper.Log("获取CRM客户信息错误：" + ex.ToString());
            }
            return result;
        }

        /// <summary>
        /// 启动工单线程
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SynchWorkOrder()
        {
            // Each call starts a new background thread, so the caller returns at once and the
            // thread does not keep the process alive on exit.
            Thread thread = new Thread(new ThreadStart(RunSynchWorkOrder));
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// 与中控服务器的工单表同步，与本地的工单表合并
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void RunSynchWorkOrder()
        {
            try
            {
                // Returns at once while issynend is true, before workOrderSynchStartTime is stamped and
                // before any request is sent.
                if (SynchCommonData.issynend)
                {
                    return;
                }
                // Stamps the start of this run in shared static state before any request is sent.
                SynchCommonData.workOrderSynchStartTime = DateTime.Now;
                // The batch size also decides whether another batch is fetched.
                int maxcount = 1000;

                //从中控服务器获取前maxcount条工单记录
                List<WorkOrderItem> _data = SynchCommonData.DownLoadWorkOrders(maxcount);
                // Null (failed request or server error) and an empty list both end the run without
                // touching the local database.
                if (_data != null && _data.Count > 0)
                {
                    //更新工单本地数据库
                    WorkOrderData db = new WorkOrderData();
                    // If the local update fails, no follow-up batch starts and no notification is
                    // shown.
                    bool bResult = db.UpdateLocalData(_data);
                    if (bResult)
                    {
                        // A full batch, e.g. 1000 rows with maxcount 1000, means more may remain:
                        // this thread waits 3 seconds, then starts a new run, whose download
                        // resumes from the local maximum ticks that now include the rows just
                        // stored.
                        if (_data.Count >= maxcount)
                        {
                            Thread.Sleep(3000);
                            SynchWorkOrder();
                        }
                        // Counts are taken after the follow-up run is started, so they reflect
                        // only the rows stored so far; one count is for the current operator and
                        // one is for ID 0.
                        int unTreatedSelf = db.GetUntreatedCount(Config.OperatorID);
                        int unTreated = db.GetUntreatedCount(0);
                        //显示提示和闪烁
                        AppGlobal.UntreatedWONotify(unTreatedSelf, unTreated);
                    }
                }
            }
            catch (Exception ex)
            {
                // Every exception is logged and swallowed; an unhandled exception on a background
                // thread would end the whole process.
                LogHelper.Log("工单同步错误：" + ex.ToString());
            }
        }

        /// <summary>
        /// 从中控服务器获取工单
        /// </summary>
        /// <param name="maxcount">最多下载记录条数</param>
        /// <returns>工单列表</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<WorkOrderItem> DownLoadWorkOrders(int maxcount = 1000)
        {
            List<WorkOrderItem> result = null;
            Dictionary<string, string> data = new Dictionary<string, string>();
            WorkOrderData dbHelper = new WorkOrderData();
            // The highest ticks already stored locally become the start point, so each download is
            // incremental and no end date is sent.
            long beginticks = dbHelper.GetMaxTicks();
            data.Add("BeginDate", beginticks.ToString());
            data.Add("MaxCount", maxcount.ToString());
            data.Add("Encoding", "utf-8");
            // Work orders use their own endpoint, separate from the session and message one.
            string url = Config.ServerURL + "/monitor/clent_sync/c_sync_workorder.ashx?accountid=" + Config.AccountID.ToString() + "&_=" + DateTime.Now.Ticks.ToString();
            string res = RequestCommon.HttpGetData(url, "get_workorders", data);
            if ("-1000" != res)
            {
                // This reply is gzip-compressed like the session download, and exceptions likewise
                // reach the caller.
                JObject res_json = JsonConvert.DeserializeObject(GZipUtil.DecompressString(res)) as JObject;
                if (CheckData.Check_Bool(res_json["error"]))
                {
                    LogHelper.Log("DownLoadWorkOrders Error：" + CheckData.Check_String(res_json["message"]));
                }
                else
                {
                    result = JsonConvert.DeserializeObject<List<WorkOrderItem>>(res_json["rows"].ToString());
                }
            }
            return result;
        }

        /// <summary>
        /// 从中控服务取得第三方应用的云任务
        /// </summary>
        /// <param name="token">web会话标识</param>
        /// <param name="appid">第三方应用id</param>
        /// <param name="openid">第三方平台用户id</param>
        /// <param name="apptype">第三方应用类别(1:微信)</param>
        /// <returns>云任务列表</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<DummyCloudTaskItem> GetCloudTask(string token, string appid, string openid, int apptype, int kind, ref bool success)
        {
            List<DummyCloudTaskItem> result = null;
            // success becomes true only after a reply is parsed, its error flag is clear and its
            // rows deserialize, even when the list is empty.
            success = false;
            try
            {
                Dictionary<string, string> data = new Dictionary<string, string>();
                data.Add("token", token);
                data.Add("appid", appid);
                data.Add("openid", openid);
                data.Add("apptype", apptype.ToString());
                data.Add("kind", kind.ToString());
                // Sent to Config.MPHost over http, not to Config.ServerURL.
                string url = "http://" + Config.MPHost + "/clent_sync/getcloudtask.ashx?accountid=" + Config.AccountID.ToString() + "&_=" + DateTime.Now.Ticks.ToString();
                string res = RequestCommon.HttpGetData(url, "get_task", data);

                // Same "-1000" check as the other methods, done with string.Compare.
                if (string.Compare("-1000", res) != 0)
                {
                    // This reply is parsed as plain JSON without decompression.
                    JObject res_json = JsonConvert.DeserializeObject(res) as JObject;
                    if (!CheckData.Check_Bool(res_json["error"]))
                    {
                        result = JsonConvert.DeserializeObject<List<DummyCloudTaskItem>>(res_json["rows"].ToString());
                        // Set after deserialization, so a bad "rows" value throws first and leaves
                        // success false.
                        success = true;
                    }
                    else
                    {
                        LogHelper.Log("GetCloudTask Error：" + CheckData.Check_String(res_json["message"]));
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged; the caller gets null with success false.
                LogHelper.Log("取得微信任务 错误：" + ex.ToString());
            }
            return result;
        }

        /// <summary>
        /// 检查全体状态
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static StateSynchItem CheckAllState()
        {
            StateSynchItem result = null;
            // Without Config.HaveMPFunction, no request is sent and the result is null.
            if (!Config.HaveMPFunction)
            {
                return result;
            }
            try
            {
                string url = Config.ServerURL + "/monitor/clent_sync/c_sync_stateall.ashx?accountid=" + Config.AccountID.ToString() + "&_=" + DateTime.Now.Ticks.ToString();
                Dictionary<string, string> data = new Dictionary<string, string>();

                // OperatorID is sent only when the operator holds permission k46; otherwise the
                // request carries no parameters.
                if (PermissionHelper.CheckPermission(Config.Permission, EnumOperatorPermission.k46))
                {
                    data.Add("OperatorID", Config.OperatorID.ToString());
                }

                string res = RequestCommon.HttpGetData(url, "get_stateall", data);
                if (string.Compare("-1000", res) != 0)
                {
                    // Parsed as plain JSON without decompression, unlike the sync downloads.
                    JObject res_json = JsonConvert.DeserializeObject(res) as JObject;
                    if (CheckData.Check_Bool(res_json["error"]))
                    {
                        LogHelper.Log("CheckAllState Error：" + CheckData.Check_String(res_json["message"]));
                    }
                    else
                    {
                        result = new StateSynchItem();
                        // "rows" is an object with nine named fields; each one is read as a string
                        // through Check_String into the matching property.
                        result.Worker = CheckData.Check_String(res_json["rows"]["Worker"]);
                        result.Visitor = CheckData.Check_String(res_json["rows"]["Visitor"]);
                        result.ACD = CheckData.Check_String(res_json["rows"]["ACD"]);
                        result.LM = CheckData.Check_String(res_json["rows"]["LM"]);
                        result.Oper = CheckData.Check_String(res_json["rows"]["Oper"]);
                        result.Update = CheckData.Check_String(res_json["rows"]["Update"]);
                        result.Group = CheckData.Check_String(res_json["rows"]["Group"]);
                        result.Task = CheckData.Check_String(res_json["rows"]["Task"]);
                        result.Wappush = CheckData.Check_String(res_json["rows"]["Wappush"]);
                    }
                }

            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed, leaving the result null.
                LogHelper.Log("状态总览 错误：" + ex.ToString());
            }
            return result;
        }

        /// <summary>
        /// 检查访客悬停状态
        /// </summary>
        /// <returns>是否成功，状态悬停时间</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Tuple<bool, int> CheckLMState()
        {
            // These defaults, false and 0, are returned when the request fails, the server sets
            // its error flag or an exception occurs.
            bool success = false;
            int lmState = 0;
            try
            {
                // Same endpoint as CheckAllState; only the action name "get_state_lm" differs.
                string url = Config.ServerURL + "/monitor/clent_sync/c_sync_stateall.ashx?accountid=" + Config.AccountID.ToString() + "&_=" + DateTime.Now.Ticks.ToString();
                Dictionary<string, string> data = new Dictionary<string, string>();

                // Same permission rule as CheckAllState for sending OperatorID.
                if (PermissionHelper.CheckPermission(Config.Permission, EnumOperatorPermission.k46))
                {
                    data.Add("OperatorID", Config.OperatorID.ToString());
                }

                string res = RequestCommon.HttpGetData(url, "get_state_lm", data);
                if (string.Compare("-1000", res) != 0)
                {
                    JObject res_json = JsonConvert.DeserializeObject(res) as JObject;
                    if (CheckData.Check_Bool(res_json["error"]))
                    {
                        LogHelper.Log("CheckLMState Error：" + CheckData.Check_String(res_json["message"]));
                    }
                    else
                    {
                        success = true;
                        // Here "rows" is a single value read as an int through Check_Int.
                        lmState = CheckData.Check_Int(res_json["rows"]);
                    }
                }

            }
            catch (Exception ex)
            {
                LogHelper.Log("批量推送状态悬停 错误：" + ex.ToString());
            }
            // The flag lets the caller tell a real state of 0 from a failed check that also
            // reports 0.
            return new Tuple<bool, int>(success, lmState);
        }
    }
}
