/*
 * Checks and reports the delivery status of chat messages. func sends an HTTP GET on a background
 * thread, then marshals back to the UI thread to update the cached MessageItem or push a status
 * object into a browser frame through JavaScript. SendMessageFinished writes the final send status
 * into the cache and tells the page only when sending failed.
 */
using Chromium;
using Chromium.Event;
using Chromium.Remote;
using Chromium.Remote.Event;
using ICSharpCode.SharpZipLib.Zip;
using Net.HtmlUI;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Web;
using System.Windows.Forms;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.Models;
using ThoughtWorks.QRCode.Codec;

namespace WCClient.Forms
{
    public partial class frmMain : Formium
    {
        /// <summary>
        /// Looks up text by numeric id; every header name, URL piece, JSON key, cache filter and
        /// script fragment below comes from here, so changing an id changes what is sent or
        /// matched.
        /// </summary>
        private static string GetResourceString(int id) { return eGKGIohuK8adWFBgua2.FOQOSLhbqvC0NQ6NWND.U9fJSWxMdrP(id); }
        /// <summary>
        /// Returns at once and yields nothing to the caller; the outcome only surfaces through the
        /// cache or the page.
        /// </summary>
        private void func(SessionItem session, String clientmsgid, String visitorid)
        {
            // Captured by the closure and assigned only inside the UI-thread callback on failure.
            JObject data = null;
            Thread cdt = new Thread(() =>
            {
                try
                {
                    bool success;
                    string url = null;
                    String result = string.Empty;
                    Dictionary<string, string> header = new Dictionary<string, string>();
                    header.Add(GetResourceString(8570), session.sessionid.ToString());
                    header.Add(GetResourceString(8504), visitorid);
                    header.Add(GetResourceString(25312), clientmsgid);
                    header.Add(GetResourceString(14702), session.accessway.ToString());
                    // Appending DateTime.Now.Ticks makes each request URL differ from the last.
                    url = WCClient.Code.Config.ServerURL + GetResourceString(89084) + WCClient.Code.Config.AccountID + GetResourceString(10704) + DateTime.Now.Ticks;
                    result = WCClient.Code.RequestCommon.HttpGetData(url, GetResourceString(380816), header);
                    success = false;

                    JObject json = null;
                    // An empty reply, or one equal to that resource string, leaves success false;
                    // a reply that is not a JSON object makes json null and the indexer below
                    // throws into the catch.
                    if (!string.IsNullOrEmpty(result) && string.Compare(GetResourceString(27406), result) != 0)
                    {
                        json = JsonConvert.DeserializeObject(result) as JObject;
                        // Success means the checked field reads as false.
                        if (!CheckData.Check_Bool(json[GetResourceString(27432)]))
                        {
                            success = true;
                        }
                    }
                    // Without this guard BeginInvoke would throw once the form has no window
                    // handle; here the result is simply dropped.
                    if (IsHandleCreated && !IsDisposed)
                    {
                        BeginInvoke((Action)(() => {
                            if (success)
                            {
                                // Status 0 goes to the cached record matched by a filter built
                                // around clientmsgid.
                                MessageCacheManager.UpdateCacheModel<MessageItem>(new Dictionary<string, object>() { { GetResourceString(24292), 0 } }, GetResourceString(24306) + clientmsgid + GetResourceString(584));
                            }
                            else
                            {
                                // Status 2 goes to the page, not the cache.
                                data = new JObject();
                                data.Add(GetResourceString(25312), clientmsgid);
                                data.Add(GetResourceString(24292), 2);
                                Chromium.Browser.GetFrame(GetResourceString(19202)).ExecuteJavaScript(GetResourceString(380190) + JsonConvert.SerializeObject(data, Formatting.None) + GetResourceString(702));
                            }
                        }));
                    }
                }
                catch (Exception ex)
                {
                    // Network and parse failures end here: logged, with no cache or page update.
                    LogHelper.Log(GetResourceString(380838) + ex.ToString());
                }
            });
            cdt.Start();
        }

        /// <summary>
        /// Runs on the caller's thread, so it must be called where touching the browser frame is
        /// allowed.
        /// </summary>
        private void SendMessageFinished(MessageItem msg, bool success)
        {
            // The cache row is matched by msgid, and gets 4 on success or 3 on failure.
            MessageCacheManager.UpdateCacheModel<MessageItem>(new Dictionary<string, object>() { { GetResourceString(24292), success ? 4 : 3 } }, GetResourceString(20256) + msg.msgid + GetResourceString(584));
            if (!success)
            {
                // The page is keyed by clientmsgid instead, receiving status 3 through the same
                // script call as func.
                JObject obj = new JObject();
                obj.Add(GetResourceString(25312), msg.clientmsgid);
                obj.Add(GetResourceString(24292), 3);
                Chromium.Browser.GetFrame(GetResourceString(19202)).ExecuteJavaScript(GetResourceString(380190) + JsonConvert.SerializeObject(obj, Formatting.None) + GetResourceString(702));
            }
        }
    }
}
