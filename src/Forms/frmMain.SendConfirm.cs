/*
 * Confirms client-sent messages with the server and keeps the message cache and the embedded page
 * in step with the result. SendMessageConfirm posts the confirmation on a background thread and
 * hands the outcome back on the UI thread through BeginInvoke. ConfirmMessageSent then writes the
 * new status to the message cache on another thread and tells the page on failure.
 * UpdateSessionForCacheAsync separately reloads a session from cache and pushes it to the page as
 * JSON.
 */
using Net.HtmlUI;
using System;
using System.Collections.Generic;
using System.Threading;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace WCClient.Forms
{
    /// <summary>
    /// 客户端主窗体
    /// </summary>
    public partial class frmMain : Formium
    {
        /// <summary>
        /// 从缓存重新读取会话并刷新页面
        /// </summary>
        /// <param name="session"></param>
        public void UpdateSessionForCacheAsync(SessionItem session)
        {
            new Thread(()=> {
                // Reassigns the captured parameter with the cached copy, looked up by the visitor
                // id of the session passed in.
                session = SessionCacheManager.GetCacheModel<SessionItem>("" + session.visitorid + "", "");
                string js = "UpdateMessageForCacheItem(" + Newtonsoft.Json.JsonConvert.SerializeObject(session, Newtonsoft.Json.Formatting.None) + ");";
                Chromium.Browser.GetFrame("").ExecuteJavaScript(js);
            }
                ).Start();
        }

        /// <summary>
        /// 提交消息回执，并按结果更新消息状态
        /// </summary>
        public void ConfirmMessageSent(SessionItem session, MessageItem msg)
        {
            SendMessageConfirm(session, session.visitorid, msg.clientmsgid, success =>
            {
                new Thread(() =>
                {
                    // Success stores status 4 and failure status 3, keyed by msgid even though the
                    // request identified the message by clientmsgid.
                    MessageCacheManager.UpdateCacheModel<MessageItem>(new Dictionary<string, object>() { { "status", success ? 4 : 3 } }, "" + msg.msgid + "");
                    if (!success)
                    {
                        JObject obj = new JObject();
                        obj.Add("clientmsgid", msg.clientmsgid);
                        obj.Add("status", 3);
                        Chromium.Browser.GetFrame("").ExecuteJavaScript("" + JsonConvert.SerializeObject(obj, Formatting.None) + ");");
                    }
                }).Start();
            });
        }

        /// <summary>
        /// 向服务端提交消息回执
        /// </summary>
        public void SendMessageConfirm(SessionItem session, string visitorid, string clientmsgid, Action<bool> callback)
        {
            Thread th = new Thread(new ThreadStart(() =>
            {
                try
                {
                    Dictionary<string, string> dicParam = new Dictionary<string, string>();
                    // These values go to the server as form-encoded parameters.
                    dicParam.Add("sessionid", session.sessionid.ToString());
                    dicParam.Add("visitorid", visitorid);
                    dicParam.Add("clientmsgid", clientmsgid);
                    dicParam.Add("accessway", session.accessway.ToString());
                    // Appending the current tick count makes each request URL differ.
                    string url = Config.ServerURL + "" + Config.AccountID.ToString() + "" + DateTime.Now.Ticks.ToString();
                    string sResponse = RequestCommon.HttpGetData(url, "application/x-www-form-urlencoded", dicParam);

                    // An empty response leaves success false.
                    bool success = false;
                    if (!string.IsNullOrEmpty(sResponse) && string.Compare("", sResponse) != 0)
                    {
                        JObject obj = JsonConvert.DeserializeObject(sResponse) as JObject;
                        // Success is set only when Check_Bool on the response field returns false.
                        if (!CheckData.Check_Bool(obj[""]))
                        {
                            success = true;
                        }
                    }
                    // BeginInvoke fails without a window handle, so in that case the callback is
                    // skipped and the caller never hears back.
                    if (!IsHandleCreated || IsDisposed)
                    {
                        return;
                    }
                    BeginInvoke(new Action(() => callback(success)));
                }
                catch (Exception ex)
                {
                    // Network or JSON errors are logged, and the callback is not invoked.
                    LogHelper.Log("" + ex.ToString());
                }
            }));
            // A background thread does not keep the process alive on exit.
            th.IsBackground = true;
            th.Start();
        }
    }
}
