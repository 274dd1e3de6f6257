/*
 * Nested helper contexts of the main form that connect the server with the embedded browser.
 * FrameSubmitContext reloads a cached session and pushes it as JSON into the page's sessionFrame.
 * ServerRequestTask and AcceptTransferContext both call the OperatorMsg endpoint, with different
 * parameter sets and a different second argument to HttpGetData. AcceptTransferContext fills a
 * ResponseValidator with the parsed reply before queuing its ValidateResponse on the form through
 * BeginInvoke. Both server calls stop early when the form has no handle or is disposed.
 */
using Net.HtmlUI;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using WCClient.Code.Common;
using WCClient.Code.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code;

namespace WCClient.Forms
{
    public partial class frmMain : Formium
    {
        /// <summary>
        /// 将缓存的会话推送到页面
        /// </summary>
        private sealed partial class FrameSubmitContext
        {
            /// <summary>
            /// Outer context whose session is replaced here and whose own Owner supplies the
            /// Chromium browser.
            /// </summary>
            internal AcceptContext Owner;

            internal bool success;

            internal void PushSession()
            {
                // Runs only when success is false. The cache key is built from the current
                // session's visitorid before that session is replaced, so the session must not be
                // null; for example, visitorid 42 gives "_SeatSession_42_".
                if (!this.success)
                {
                    this.Owner.session = SessionCacheManager.GetCacheModel<SessionItem>("_SeatSession_" + this.Owner.session.visitorid + "_", "");
                    // The session is serialized without indentation and placed directly in the
                    // script text as the single argument of loadSession.
                    this.Owner.Owner.Chromium.Browser.GetFrame("sessionFrame").ExecuteJavaScript("loadSession(" + JsonConvert.SerializeObject(this.Owner.session, Formatting.None) + ");");
                }
            }
        }

        /// <summary>
        /// 发送留言
        /// </summary>
        private sealed partial class ServerRequestTask
        {
            internal frmMain Owner;

            internal SessionItem session;

            internal long targetoperatorid;

            internal string remark;

            internal void SendServerRequest()
            {
                try
                {
                    Dictionary<string, string> paramlist = new Dictionary<string, string>();
                    // The VisitorID parameter is filled from the session's sessionid, not from its
                    // visitorid.
                    paramlist.Add("VisitorID", this.session.sessionid.ToString());
                    paramlist.Add("TargetOperatorID", this.targetoperatorid.ToString());
                    paramlist.Add("Remark", this.remark);
                    // Appending the current tick count gives each request a different query
                    // string.
                    string url = Config.ServerURL + "/Api/Account/" + Config.AccountID + "/OperatorMsg/?time=" + DateTime.Now.Ticks;
                    string result = RequestCommon.HttpGetData(url, "InvokeService", paramlist);
                    if (result != "")
                    {
                        JObject json = JsonConvert.DeserializeObject(result) as JObject;
                        bool success = !CheckData.Check_Bool(json["success"]);
                    }
                    // BeginInvoke needs a created handle on a form that is not disposed, so the UI
                    // step is skipped before the form is shown or after it is closed.
                    if (this.Owner.IsHandleCreated == false || this.Owner.IsDisposed == true)
                    {
                        return;
                    }
                    this.Owner.BeginInvoke(new Action(delegate()
                    {
                    }));
                }
                catch (Exception ex)
                {
                    // Failures in building, sending or parsing the request are logged here and not
                    // rethrown.
                    LogHelper.Log("[发送留言异常]" + ex.ToString());
                }
            }
        }

        /// <summary>
        /// 加载会话数据
        /// </summary>
        private sealed partial class AcceptTransferContext
        {
            internal frmMain Owner;

            internal string sessionids;

            internal void LoadSessionData()
            {
                ResponseValidator validator = new ResponseValidator();
                Dictionary<string, string> paramlist = new Dictionary<string, string>();
                // All the session ids travel as one string under SessionIDs.
                paramlist.Add("SessionIDs", this.sessionids);
                string url = Config.ServerURL + "/Api/Account/" + Config.AccountID + "/OperatorMsg/?time=" + DateTime.Now.Ticks;
                string result = RequestCommon.HttpGetData(url, "LoadSessions", paramlist);
                // The fields are reset before parsing, so an empty reply leaves success false and
                // jData null, and ValidateResponse then does nothing.
                validator.success = false;
                validator.jData = null;
                if (result != "")
                {
                    validator.jData = JsonConvert.DeserializeObject(result) as JObject;
                    if (!CheckData.Check_Bool(validator.jData["success"]))
                    {
                        validator.success = true;
                    }
                }
                if (this.Owner.IsHandleCreated == false || this.Owner.IsDisposed == true)
                {
                    return;
                }
                // The validator instance carries the parsed reply to the form's thread, where
                // ValidateResponse runs later.
                this.Owner.BeginInvoke(new Action(validator.ValidateResponse));
            }
        }

        /// <summary>
        /// 检查返回的数据
        /// </summary>
        private sealed partial class ResponseValidator
        {
            internal bool success;

            internal JObject jData;

            internal void ValidateResponse()
            {
                if (this.success)
                {
                    // Reads the data member only when success was set.
                    JObject data = this.jData["data"] as JObject;
                    if (data.Count > 0)
                    {
                    }
                }
            }
        }
    }
}
