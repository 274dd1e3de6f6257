/*
 * Sends three requests to a common server API from background tasks: inviting a visitor to chat in
 * a session, sending a visitor message while offline, and ending several sessions at once. Each
 * method packs its arguments into a string dictionary, builds a URL from Config.ServerURL, the API
 * path, Config.AccountID and a tick stamp, and calls RequestCommon.HttpGetData with a method
 * identifier. A non-empty reply is parsed into a JObject and its Success field is read. Work then
 * goes back to the UI thread through BeginInvoke, but only while the form still has a live handle.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Web;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Chromium;
using Chromium.Event;
using Chromium.Remote.Event;
using Chromium.Remote;
using Chromium.WebBrowser;

using System.Threading.Tasks;

using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.Models;
using System.Runtime.CompilerServices;

namespace WCClient.Forms
{
    public partial class frmMain : Net.HtmlUI.Formium
    {
        /// <summary>
        /// Returns at once because the request runs inside a task from Task.Factory.StartNew, so
        /// the caller gets no result and no completion signal.
        /// </summary>
        internal void BatchInviteToChatAsync(SessionItem session, string visitorid, int targetoperatorid, string remark)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    Dictionary<string, string> pdata = new Dictionary<string, string>();
                    // nameof(session.sessionid) yields just "sessionid", so the keys sent are
                    // sessionid, visitorid, targetoperatorid and remark, matching the argument
                    // names.
                    pdata.Add(nameof(session.sessionid), session.sessionid.ToString());
                    pdata.Add(nameof(visitorid), visitorid);
                    pdata.Add(nameof(targetoperatorid), targetoperatorid.ToString());
                    pdata.Add(nameof(remark), remark);

                    // DateTime.Now.Ticks is appended as t, so two calls made at different moments
                    // never build the same URL.
                    string url = Config.ServerURL
                        + WCClient.Code.Net.APIServerURLConfig.APPAPI_CommonAPI_URL
                        + Config.AccountID
                        + @"&t="
                        + DateTime.Now.Ticks;

                    // The URL, the method identifier and the dictionary are passed separately, and
                    // HttpGetData returns the raw reply text.
                    string outputData = RequestCommon.HttpGetData(url, WCClient.Code.Net.APIServerURLConfig.APPAPI_CommonAPI_Method_BatchInviteToChat, pdata);

                    bool success = false;

                    JObject jData = null;

                    // An empty reply skips parsing and leaves jData null.
                    if (string.Compare(@"", outputData) != 0)
                    {
                        // The "as" cast gives null when the top-level JSON is not an object, so
                        // the indexer that follows then throws, and the catch below logs it.
                        jData = JsonConvert.DeserializeObject(outputData) as JObject;

                        if (CheckData.Check_Bool(jData[@"Success"]) == false)
                        {
                            success = true;
                        }
                    }

                    // BeginInvoke throws when the form has no window handle, so this check keeps a
                    // closed or not-yet-shown form from turning a finished request into an
                    // exception.
                    if (this.IsHandleCreated && !this.IsDisposed)
                    {
                        this.BeginInvoke(new Action(delegate
                        {
                        }));
                    }
                }
                catch (Exception ex)
                {
                    // The catch covers the request, the parsing and the marshalling, so any
                    // failure is written to the log with its full stack text.
                    LogHelper.Log("邀请访客捕获异常" + ex.ToString());
                }
            });
        }

        /// <summary>
        /// Follows the same flow as BatchInviteToChatAsync, with targeturl and targetaccountid
        /// added; the long account id is sent as its decimal string.
        /// </summary>
        private void OfflineSendMessageAsync(string visitorid, int targetoperatorid, string remark, string targeturl, long targetaccountid)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    Dictionary<string, string> pdata = new Dictionary<string, string>();

                    pdata.Add(nameof(visitorid), visitorid);

                    pdata.Add(nameof(targetoperatorid), targetoperatorid.ToString());

                    pdata.Add(nameof(remark), remark);

                    pdata.Add(nameof(targeturl), targeturl);

                    pdata.Add(nameof(targetaccountid), targetaccountid.ToString());

                    string url = Config.ServerURL
                        + WCClient.Code.Net.APIServerURLConfig.APPAPI_CommonAPI_URL
                        + Config.AccountID
                        + @"&t="
                        + DateTime.Now.Ticks;

                    string outputData = RequestCommon.HttpGetData(url, WCClient.Code.Net.APIServerURLConfig.APPAPI_CommonAPI_Method_OfflineSendMessage, pdata);

                    bool success = false;

                    JObject jData = null;

                    if (string.Compare(@"", outputData) != 0)
                    {
                        jData = JsonConvert.DeserializeObject(outputData) as JObject;

                        if (CheckData.Check_Bool(jData[@"Success"]) == false)
                        {
                            success = true;
                        }
                    }

                    if (this.IsHandleCreated && !this.IsDisposed)
                    {
                        this.BeginInvoke(new Action(delegate
                        {
                        }));
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Log("访客离线发送消息捕获异常" + ex.ToString());
                }
            });
        }

        /// <summary>
        /// sessionids is sent as one string unchanged, so any separator between ids is whatever the
        /// caller used.
        /// </summary>
        private void BatchExitChatAsync(string sessionids)
        {
            Task.Factory.StartNew(() =>
            {
                Dictionary<string, string> pdata = new Dictionary<string, string>();

                pdata.Add(nameof(sessionids), sessionids);

                string url = Config.ServerURL
                            + WCClient.Code.Net.APIServerURLConfig.APPAPI_CommonAPI_URL
                            + Config.AccountID
                            + @"&t="
                            + DateTime.Now.Ticks;

                string outputData = RequestCommon.HttpGetData(url, WCClient.Code.Net.APIServerURLConfig.APPAPI_CommonAPI_Method_BatchExitChat, pdata);

                bool success = false;

                JObject jData = null;

                if (string.Compare(@"", outputData) != 0)
                {
                    jData = JsonConvert.DeserializeObject(outputData) as JObject;

                    if (CheckData.Check_Bool(jData[@"Success"]) == false)
                    {
                        success = true;
                    }
                }

                if (this.IsHandleCreated && !this.IsDisposed)
                {
                    // The delegate captures success and jData, reading on the UI thread the values
                    // the background part set before it queued the call.
                    this.BeginInvoke(new Action(delegate
                    {
                        if (success == true)
                        {
                            JObject data = jData[@""] as JObject;

                            if (data != null && data.Count > 0)
                            {
                            }
                        }
                    }));
                }
            });
        }
    }
}
