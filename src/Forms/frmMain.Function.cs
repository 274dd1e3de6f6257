/*
 * Ends visitor chat sessions on the server in the background, then reflects the result in the
 * session cache and in the embedded browser frames. Both methods build the same request URL from
 * Config and run the HTTP call on a task-pool thread. They parse the JSON reply and count it as
 * success when CheckData.Check_Bool of its error field is false. UI work is passed back through
 * BeginInvoke only while the form handle exists and the form is not disposed. EndSessionRequest
 * first looks the session up in SessionCacheManager, may write a new status to it, and separately
 * records the recent chat end.
 */
using Chromium.Event;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Forms;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.Models;
using WCClient.Properties;

namespace WCClient.Forms
{
    /// <summary>
    /// 窗体
    /// </summary>
    public partial class frmMain : Net.HtmlUI.Formium
    {
         #region HTTP请求

        /// <summary>
        /// 批量结束会话
        /// </summary>
        /// <param name="sessionids"></param>
        public void EndSessionsRequest(string sessionids)
        {
            // The request runs off the UI thread so the form stays responsive, and the method
            // returns before any reply arrives.
            Task.Factory.StartNew(() =>
            {
                //发送参数
                var parameters = new Dictionary<string, string>();
                parameters.Add("sessionids", sessionids);
                // The time query value comes from DateTime.Now.Ticks, so each call produces a
                // different URL.
                var url = $"{Config.ServerURL}/request?accountid={Config.AccountID}&time={DateTime.Now.Ticks}";
                //发送请求
                var response = RequestCommon.HttpGetData(url, "批量请求", parameters);
                var success = false;
                JObject json = null;
                // An empty response skips parsing and leaves success false.
                if (string.Compare("", response) != 0)
                {
                    json = JsonConvert.DeserializeObject(response) as JObject;
                    if (!CheckData.Check_Bool(json["error"]))
                        success = true;
                }
                // BeginInvoke needs a created handle, so this check skips the UI step if the form
                // was closed while the request was running.
                if (this.IsHandleCreated && !this.IsDisposed)
                {
                    this.BeginInvoke(new Action(() =>
                    {
                        if (!success)
                        {

                        }
                    }));
                }
            });
        }

        /// <summary>
        /// 结束会话
        /// </summary>
        /// <param name="visitorid"></param>
        public void EndSessionRequest(string visitorid)
        {
            // Single quotes in visitorid are doubled so the value can sit inside the quoted
            // filter, for example O'Neil becomes O''Neil. If no cached session matches, no request
            // is sent.
            var session = SessionCacheManager.GetCacheModel<SessionItem>("visitorid = '" + visitorid.Replace("'", "''") + "'", "");
            if (session == null)
                return;
            Task.Factory.StartNew(() =>
            {
                //发送参数
                var parameters = new Dictionary<string, string>();
                parameters.Add("sessionid", session.sessionid.ToString());
                parameters.Add("visitorid", session.visitorid);
                var url = $"{Config.ServerURL}/request?accountid={Config.AccountID}&time={DateTime.Now.Ticks}";
                //发送请求
                var response = RequestCommon.HttpGetData(url, "请求", parameters);
                var success = false;
                JObject json = null;
                var message = string.Empty;
                if (string.Compare("", response) != 0)
                {
                    json = JsonConvert.DeserializeObject(response) as JObject;
                    if (!CheckData.Check_Bool(json["error"]))
                    {
                        success = true;
                        // The cached status is only changed when the reply contains a state field.
                        if (json["state"] != null)
                        {
                            var state = CheckData.Check_Int(json["state"]);
                            SessionCacheManager.UpdateCacheModel<SessionItem>(new Dictionary<string, object>() { { "status", state } }, "visitorid = '" + visitorid.Replace("'", "''") + "'");
                        }
                    }
                    else
                    {
                        // On an error reply, a non-empty message from the server is added to the
                        // session through AddSessionMessage.
                        message = CheckData.Check_String(json["message"]);
                        if (string.Compare("", message) != 0)
                            AddSessionMessage(session.sessionid, message);
                    }
                }
                if (this.IsHandleCreated && !this.IsDisposed)
                {
                    this.BeginInvoke(new Action(() =>
                    {
                        // The session is read from the cache again so the frames show any status
                        // written above.
                        session = SessionCacheManager.GetCacheModel<SessionItem>("visitorid = '" + visitorid.Replace("'", "''") + "'", "");
                        this.Chromium.Browser.GetFrame("chatlist").ExecuteJavaScript($"ExtenFunction.UpdateSession({JsonConvert.SerializeObject(session, Formatting.None)})");
                        // The chat box frame is refreshed only when this visitor is the one
                        // currently selected.
                        if (string.Compare(session.visitorid, CheckData.Check_String(AppGlobal.CurrentSelected)) == 0)
                            this.Chromium.Browser.GetFrame("chatbox").ExecuteJavaScript($"ExtenFunction.UpdateCurrentSession({JsonConvert.SerializeObject(session, Formatting.None)})");
                        if (!success)
                            this.ExecuteJavascript($"ExtenFunction.ShowMessage('{Resources.OperationFailedTip}')");
                    }));
                }
            });
            // This task starts separately from the request task, so the recent chat end is
            // recorded whatever the server replies, in no fixed order relative to that request.
            Task.Factory.StartNew(() =>
            {
                SynchCommonData.SetRecentChatEnd(session.visitorid);
            });
        }

        #endregion

    }
}
