/*
 * Bridges the embedded browser's frames to session and chat data. Each method fetches data over
 * HTTP GET, from the session cache or from the chat context, then uses BeginInvoke to get back
 * onto the UI thread before running a JavaScript function in a named frame. The two session
 * lookups reply through WCClient_CallBack in the ifrGetSession frame, and the reply handler calls
 * ReceiveWeiXinMessage in contentframe.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Web;
using System.Windows.Forms;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.Models;
using WCClient.Code.WeiXin;
using WCClient.Code.WeiXin.Models;
using WCClient.Code.WeiXin.Services;
using WCClient.Forms;
using WCClient.Properties;
using Newtonsoft.Json;
using Net.HtmlUI;

namespace WCClient.Forms
{
    /// <summary>
    /// 主窗体。
    /// </summary>
    public partial class frmMain : Formium
    {
        #region smsg

        /// <summary>
        /// Asks the server for the visitor's session and falls back to the cached copy when the
        /// response does not report success; the page receives the session as a JSON string, or
        /// "null" when neither source has one.
        /// </summary>
        private void GetSessionByVisitorID(string visitorID)
        {
            try
            {
                // The tick count makes each request URL different.
                string apiUrl = Config.ServerURL + "/api/mobile/v1.5/sessions/" + visitorID + "?accountId=" + Config.AccountID + "&_=" + DateTime.Now.Ticks;

                string result = Code.RequestCommon.HttpGetData(apiUrl);

                Newtonsoft.Json.Linq.JObject jo = JsonConvert.DeserializeObject(result) as Newtonsoft.Json.Linq.JObject;
                bool success = CheckData.Check_Bool(jo["success"]);
                Code.Models.SessionItem session = success ? jo["data"].ToObject<Code.Models.SessionItem>() : null;
                // BeginInvoke needs a live window handle, so a closing or closed form gets no
                // callback.
                if (!this.IsHandleCreated || this.IsDisposed)
                    return;
                this.BeginInvoke(new Action(() =>
                {
                    if (!success)
                    {
                        // For visitor "42" the cache key is "vc42_session".
                        session = Code.SessionCacheManager.GetCacheModel<Code.Models.SessionItem>("vc" + visitorID + "_session", "");
                    }
                    this.Chromium.Browser.GetFrame("ifrGetSession").ExecuteJavaScript("WCClient_CallBack('" + HttpUtility.JavaScriptStringEncode(JsonConvert.SerializeObject(session, Formatting.None)) + "')");
                }));
            }
            catch (Exception ex)
            {
                // Request, parse and conversion failures are only logged, and the page then
                // receives no callback.
                Logger.Info("GetSessionByVisitorID:" + ex.Message + "|Detail:" + ex.StackTrace);
            }
        }

        /// <summary>
        /// Answers the page from the cache first, with the session's visitorid or an empty string,
        /// and only then sends the network request.
        /// </summary>
        private void GetSessionBySessionID(string sessionID)
        {
            // For operator 7 and session 9 the key string is "oc7_9|oc9_7_session".
            Code.Models.SessionItem session = Code.SessionCacheManager.GetCacheModel<Code.Models.SessionItem>("oc" + Config.OperatorID + "_" + sessionID + "|oc" + sessionID + "_" + Config.OperatorID + "_session", "");
            this.BeginInvoke(new Action(() =>
            {
                this.Chromium.Browser.GetFrame("ifrGetSession").ExecuteJavaScript("WCClient_CallBack('" + HttpUtility.JavaScriptStringEncode(session == null ? "" : session.visitorid) + "')");
            }));

            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("receiver", sessionID.ToString());
            // The account ID is joined directly after "md" in the path.
            string apiUrl = Config.ServerURL + "/api/mobile/md" + Config.AccountID + "?_=" + DateTime.Now.Ticks;

            string result = Code.RequestCommon.HttpGetData(apiUrl, "GET", parameters);
            bool success = false;
            // An empty response is not parsed.
            if (string.Compare("", result) != 0)
            {
                Newtonsoft.Json.Linq.JObject jo = JsonConvert.DeserializeObject(result) as Newtonsoft.Json.Linq.JObject;
                if (!CheckData.Check_Bool(jo["success"]))
                    success = true;
            }
            if (!this.IsHandleCreated || this.IsDisposed)
                return;
            this.BeginInvoke(new Action(() => { }));
        }
        #endregion

        #region 
        /// <summary>
        /// data is a JObject from the page carrying "receiver" and "sessionid".
        /// </summary>
        private void ReplyWeiXinMessage(object data)
        {
            string receiver = "";
            string sessionID = "";
            if (data == null)
                return;
            receiver = ((Newtonsoft.Json.Linq.JObject)data)["receiver"].ToString();
            sessionID = ((Newtonsoft.Json.Linq.JObject)data)["sessionid"].ToString();
            WXUser user = null;
            ChatContext ctx = (ChatContext)GlobalContext.GetChatContext(sessionID);
            if (ctx != null)
            {
                // For an offline context the current locale script is re-applied instead of
                // showing the message.
                if (ctx.Status == ChatStatus.offline)
                {
                    this.BeginInvoke(new Action(this.ExecuteScriptWithCurrentLocale));
                    return;
                }
                // Contacts that are missing or not WXUser instances end the method here.
                user = ctx.GetContactInAll(receiver) as WXUser;
            }
            if (user == null)
                return;
            // Stamping the time before AddToLatest records this contact as the most recent one.
            user.LastMsgTime = DateTime.Now;
            ctx.AddToLatest(user);
            this.BeginInvoke(new Action(() =>
            {
                // The form's current user is set before the content frame is notified.
                this.user = user;
                this.Chromium.Browser.GetFrame("contentframe").ExecuteJavaScript(
                    "ReceiveWeiXinMessage('" + HttpUtility.JavaScriptStringEncode(sessionID) + "', '" + HttpUtility.JavaScriptStringEncode(receiver) + "')");
            }));
        }

        #endregion
    }
}
