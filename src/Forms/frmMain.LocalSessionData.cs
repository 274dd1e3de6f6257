/*
 * Fetches a chat session's status from the server and then shows a session in an embedded browser
 * frame. Each method runs a blocking HTTP request on a background task, then parses the JSON reply
 * and reports any server error through OnSessionError. It then returns to the UI thread to pass a
 * session to the frame's ShowWinodw script. When the success flag is not set, the session shown is
 * the one read from SessionCacheManager instead of the one passed in.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using Net.HtmlUI;
using Chromium;
using Chromium.WebBrowser;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.Models;
using System.Threading.Tasks;
using System.Linq;

namespace WCClient.Forms
{
    public partial class frmMain : Formium
    {
        private void CheckLocalSessionDataIsNew(string visitorid, SessionItem session)
        {
            // The HTTP call blocks, so it runs off the UI thread. Nothing awaits or observes this
            // task, so an exception thrown inside it is not seen by the caller.
            Task.Factory.StartNew(() =>
            {
                bool success;
                Dictionary<string, string> parameters = new Dictionary<string, string>();
                parameters.Add("sessionid", session.sessionid.ToString());
                parameters.Add("visitorid", session.visitorid.ToString());

                // DateTime.Now.Ticks makes the last path segment differ on each call.
                string url = Config.ServerURL + "api/VisitorServiceAPI/"
                    + Config.AccountID + "/"
                    + DateTime.Now.Ticks;
                string result = RequestCommon.HttpGetData(url, "get", parameters);
                success = false;
                JObject jsonObj = null;
                string error = string.Empty;
                // A result equal to "RESULT_NONE" skips parsing. The success flag then stays
                // false, and the cached session is shown.
                if (string.Compare("RESULT_NONE", result) != 0)
                {
                    jsonObj = JsonConvert.DeserializeObject(result) as JObject;
                    if (!CheckData.Check_Bool(jsonObj["success"]))
                    {
                        success = true;
                    }
                    else
                    {
                        error = CheckData.Check_String(jsonObj["error"]);
                        // OnSessionError runs on the background thread, and only when the error
                        // text is not "ERROR_NONE".
                        if (string.Compare("ERROR_NONE", error) != 0)
                        {
                            OnSessionError(session.sessionid, error);
                        }
                    }
                }

                // BeginInvoke needs a created window handle. If the form is not yet shown or is
                // already disposed, nothing is displayed.
                if (IsHandleCreated && !IsDisposed)
                {
                    BeginInvoke(new Action(() =>
                    {
                        if (!success)
                        {
                            // The cache key for visitorid "42" is "get_chat_session_by_id_42_".
                            // This overwrites the captured session variable.
                            session = SessionCacheManager.GetCacheModel<SessionItem>(string.Concat("get_chat_session_by_id_", visitorid, "_"), "");
                        }
                        // The session is serialized as single-line JSON and passed as the literal
                        // argument of the script call.
                        Chromium.Browser.GetFrame("FRAME_NAME").ExecuteJavaScript("ShowWinodw(" +
                            JsonConvert.SerializeObject(session, Formatting.None) + ");");
                    }));
                }
            });
        }

        /// <summary>
        /// This follows the same steps as CheckLocalSessionDataIsNew. It differs only in the method
        /// string passed to HttpGetData.
        /// </summary>
        private void ReloadLocalSessionData(string visitorid, SessionItem session)
        {
            Task.Factory.StartNew(() =>
            {
                bool success;
                Dictionary<string, string> parameters = new Dictionary<string, string>();
                parameters.Add("sessionid", session.sessionid.ToString());
                parameters.Add("visitorid", session.visitorid.ToString());

                string url = Config.ServerURL + "api/VisitorServiceAPI/"
                    + Config.AccountID + "/"
                    + DateTime.Now.Ticks;
                string result = RequestCommon.HttpGetData(url, "HTTP_METHOD", parameters);
                success = false;
                JObject jsonObj = null;
                string error = string.Empty;
                if (string.Compare("RESULT_NONE", result) != 0)
                {
                    jsonObj = JsonConvert.DeserializeObject(result) as JObject;
                    if (!CheckData.Check_Bool(jsonObj["success"]))
                    {
                        success = true;
                    }
                    else
                    {
                        error = CheckData.Check_String(jsonObj["error"]);
                        if (string.Compare("ERROR_NONE", error) != 0)
                        {
                            OnSessionError(session.sessionid, error);
                        }
                    }
                }

                // This uses the same handle check as above, so a closed form silently drops the
                // update.
                if (IsHandleCreated && !IsDisposed)
                {
                    BeginInvoke(new Action(() =>
                    {
                        if (!success)
                        {
                            // The fallback uses the same cache key form, built from visitorid
                            // rather than from session.visitorid.
                            session = SessionCacheManager.GetCacheModel<SessionItem>(string.Concat("get_chat_session_by_id_", visitorid, "_"), "");
                        }
                        Chromium.Browser.GetFrame("FRAME_NAME").ExecuteJavaScript("ShowWinodw(" +
                            JsonConvert.SerializeObject(session, Formatting.None) + ");");
                    }));
                }
            });
        }
    }
}
