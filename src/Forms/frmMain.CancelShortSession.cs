/*
 * Cancels a short session on the server from a thread-pool worker, sending the session and visitor
 * IDs as request data and reading back a JSON reply. Depending on that reply, it may pass the
 * session ID and the returned msg to CanZxpRsyi. It then switches to the UI thread, reloads the
 * session from SessionCacheManager and passes it, serialized as JSON, to
 * frmMain.cancelShortSession in the div_content frame.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using WCClient.Code;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code.Models;
using System.Threading;
using System.Net.NetworkInformation;

using Chromium;
using Net.HtmlUI;
using Chromium.Event;
using System.Web;
using Chromium.Remote;
using WCClient.Code.Common;
using System.Runtime.InteropServices.ComTypes;

namespace WCClient.Forms
{
    public partial class frmMain : Formium
    {
        public void CancelShortSession(SessionItem session)
        {
            // The HTTP call runs off the UI thread; all browser work is posted back with
            // BeginInvoke further down.
            ThreadPool.QueueUserWorkItem(delegate
            {
                Dictionary<string, string> data = new Dictionary<string, string>();
                data.Add("X-SessionID", session.sessionid.ToString());
                data.Add("X-VisitorID", session.visitorid);
                // The t query value is the current tick count, so the request URL differs on every
                // call.
                string url = Config.ServerURL + "/api/external/CancelShortSession.ashx?type=pc&project_id=" + Config.AccountID + "&t=" + DateTime.Now.Ticks;
                var json = RequestCommon.HttpGetData(url, "matching", data);
                var success = false;
                JObject jsonObj;
                var sessions = string.Empty;
                // An empty or null reply skips parsing and leaves success false, so the UI
                // callback below still runs.
                if (!string.IsNullOrEmpty(json))
                {
                    try
                    {
                        jsonObj = JsonConvert.DeserializeObject(json) as JObject;
                    }
                    catch (JsonException)
                    {
                        jsonObj = null;
                    }

                    // A reply that is not a JSON object is treated like an empty reply.
                    if (jsonObj == null)
                    {
                    }
                    else if (!CheckData.Check_Bool(jsonObj["success"]))
                    {
                        success = true;
                    }
                    else
                    {
                        sessions = CheckData.Check_String(jsonObj["msg"]);
                        // A msg of -19903 skips the CanZxpRsyi call; any other msg, including an
                        // empty one, is passed on.
                        if (string.Compare("-19903", sessions) != 0)
                        {
                            this.CanZxpRsyi(session.sessionid, sessions);
                        }
                    }
                }

                // BeginInvoke needs a live window handle, so nothing is posted before the handle
                // exists or after the form is disposed.
                if (IsHandleCreated && !IsDisposed)
                    BeginInvoke(new Action(delegate
                    {
                        if (!success)
                        {
                            // The session is re-read from the cache by visitor ID plus the same
                            // suffix that SetSessionTag uses, so the page gets the cached copy.
                            session = SessionCacheManager.GetCacheModel<SessionItem>(session.visitorid + "访客", "");
                            this.Chromium.Browser.GetFrame("div_content").ExecuteJavaScript("frmMain.cancelShortSession(" + JsonConvert.SerializeObject(session, Newtonsoft.Json.Formatting.None) + ")");
                        }
                    }));
            });
        }
    }
}
