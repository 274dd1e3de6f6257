/*
 * Fetches a visitor's session details from the server and pushes the cached session into the
 * embedded browser page. Each method sends a GET with the session id and parses the JSON reply.
 * When Status is true and Data is non-empty, Data goes to UpdateSessionCache. The page update then
 * runs on the UI thread, reading the session back from the cache. The two methods differ only in
 * the second argument passed to HttpGetData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.Models;
using Control = System.Windows.Forms.Control;

namespace WCClient.Forms
{
    public partial class frmMain : Net.HtmlUI.Formium
    {
        /// <summary>
        /// 会话信息请求
        /// </summary>
        private void LoadSession(string visitorid, SessionItem session)
        {
            // The visitorId field is filled from session.sessionid; the visitorid parameter is
            // used only for the cache key later.
            var dictionary = new Dictionary<string, string>();
            dictionary.Add("visitorId", session.sessionid.ToString());
            // Appending the current tick count makes each request URL differ from the previous
            // one.
            var requestURL = string.Concat(Config.ServerURL, "/kf/VisitorList/Kf_VisitorInfo?accountID=", Config.AccountID, "&rd=", DateTime.Now.Ticks);
            var content = RequestCommon.HttpGetData(requestURL, "Token=", dictionary);
            var success = false;
            JObject jobject = null;
            var data = string.Empty;
            // An empty reply skips parsing, so success stays false and the cached session is still
            // sent to the page.
            if (string.Compare("", content) != 0)
            {
                jobject = JsonConvert.DeserializeObject(content) as JObject;
                // A false Status sets success, which suppresses the page update below.
                if (!CheckData.Check_Bool(jobject["Status"]))
                {
                    success = true;
                }
                else
                {
                    data = CheckData.Check_String(jobject["Data"]);
                    if (string.Compare("", data) != 0)
                        UpdateSessionCache(session.sessionid, data);
                }
            }
            // BeginInvoke needs a live window handle, so the method stops here if the form has
            // none or is disposed.
            if (!IsHandleCreated || IsDisposed)
                return;
            BeginInvoke(new Action(() =>
            {
                if (!success)
                {
                    // The session is reread from the cache key "Session"+visitorid, so the page
                    // gets the cache contents rather than the argument passed in.
                    session = SessionCacheManager.GetCacheModel<SessionItem>("Session" + visitorid + "", "");
                    Chromium.Browser.GetFrame("").ExecuteJavaScript($"VALTEREN_IM_PLUGIN_CEF.WCResponse({JsonConvert.SerializeObject(session, Formatting.None)}, 'Session')");
                }
            }));
        }

        /// <summary>
        /// 会话信息请求
        /// </summary>
        private void LoadSessionRetry(string visitorid, SessionItem session)
        {
            var dictionary = new Dictionary<string, string>();
            dictionary.Add("visitorId", session.sessionid.ToString());
            var requestURL = string.Concat(Config.ServerURL, "/kf/VisitorList/Kf_VisitorInfo?accountID=", Config.AccountID, "&rd=", DateTime.Now.Ticks);
            // Identical to LoadSession except that "Cookie" is passed here instead of "Token=".
            var content = RequestCommon.HttpGetData(requestURL, "Cookie", dictionary);
            var success = false;
            JObject jobject = null;
            var data = string.Empty;
            if (string.Compare("", content) != 0)
            {
                jobject = JsonConvert.DeserializeObject(content) as JObject;
                if (!CheckData.Check_Bool(jobject["Status"]))
                {
                    success = true;
                }
                else
                {
                    data = CheckData.Check_String(jobject["Data"]);
                    if (string.Compare("", data) != 0)
                        UpdateSessionCache(session.sessionid, data);
                }
            }
            if (!IsHandleCreated || IsDisposed)
                return;
            BeginInvoke(new Action(() =>
            {
                if (!success)
                {
                    session = SessionCacheManager.GetCacheModel<SessionItem>("Session" + visitorid + "", "");
                    Chromium.Browser.GetFrame("").ExecuteJavaScript($"VALTEREN_IM_PLUGIN_CEF.WCResponse({JsonConvert.SerializeObject(session, Formatting.None)}, 'Session')");
                }
            }));
        }
    }
}
