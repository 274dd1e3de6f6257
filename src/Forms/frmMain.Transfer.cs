/*
 * Sends visitor-transfer actions to the server's GetTransfer handler and reports each outcome to
 * the embedded browser page through a JavaScript callback. Each method fills a parameter
 * dictionary, passes it to RequestCommon.HttpGetData with an action name, and parses any non-empty
 * reply as JSON. The page call is then queued onto the UI thread with BeginInvoke. Any exception
 * along the way is logged and swallowed, so callers never see a failure.
 */
using System;
using System.Collections.Generic;
using Net.HtmlUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.Models;

namespace WCClient.Forms
{
    public partial class frmMain : Formium
    {
		/// <summary>
		/// Asks the server to confirm a transfer for the session's visitor, and may hand a freshly
		/// cached copy of that session to the page's onTransfer function.
		/// </summary>
		private void ConfirmTransfer(SessionItem session, string visitorid)
        {
            try
            {
                bool success = false;
                Dictionary<string, string> pdata = new Dictionary<string, string>();
                pdata.Add("tick", session.sessionid.ToString());
                pdata.Add("visitorid", session.visitorid);
                // The tick count makes every request URL distinct, even when the same account
                // repeats the same call.
                string bsurl = WCClient.Code.Config.ServerURL + "wcfront/GetTransfer.ashx?accountid=" + WCClient.Code.Config.AccountID + "&v=" + DateTime.Now.Ticks;
                var request = RequestCommon.HttpGetData(bsurl, "ConfirmTransfer", pdata);
                success = false;
                JObject req = null;
                string msg = string.Empty;
                // An empty reply skips parsing, so success stays false and the page callback below
                // still runs.
                if (string.Compare("", request) != 0)
                {
                    req = JsonConvert.DeserializeObject(request) as JObject;
                    if (!CheckData.Check_Bool(req["Success"]))
                    {
                        success = true;
                    }
                    else
                    {
                        // A non-empty Msg from the reply is added to the session's message list,
                        // keyed by its sessionid.
                        msg = CheckData.Check_String(req["Msg"]);
                        if (string.Compare("", msg) != 0)
                        {
                            AddSessionMessage(session.sessionid, msg);
                        }
                    }
                }
                // BeginInvoke needs a live window handle, so this check stops it from throwing
                // when the form is not yet shown or already closed.
                if (this.IsHandleCreated && !this.IsDisposed)
                {
                    this.BeginInvoke(new Action(() =>
                    {
                        if (!success)
                        {
                            // Single quotes are doubled so that a visitorid such as O'Neil becomes
                            // O''Neil and stays inside the quoted filter value.
                            session = SessionCacheManager.GetCacheModel<SessionItem>("visitorid = '" + visitorid.Replace("'", "''") + "'", "");
                            Chromium.Browser.GetFrame("$").ExecuteJavaScript("onTransfer(" + JsonConvert.SerializeObject(session, Formatting.None) + ")");
                        }
                    }));
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("Error: ConfirmTransfer：  " + ex.ToString());
            }
        }

		/// <summary>
		/// Sends a RejectTransfer request naming the target operator and a remark, then always
		/// calls the page's onRejectTransfer, whatever the server replied.
		/// </summary>
		private void RejectTransfer(SessionItem session, string visitorid, int targetoperatorid, string remark)
        {
            try
            {
                Dictionary<string, string> pdata = new Dictionary<string, string>();
                pdata.Add("tick", session.sessionid.ToString());
                pdata.Add("visitorid", visitorid);
                pdata.Add("transferoperatorid", targetoperatorid.ToString());
                pdata.Add("remark", remark);
                string bsurl = WCClient.Code.Config.ServerURL + "wcfront/GetTransfer.ashx?accountid=" + WCClient.Code.Config.AccountID + "&v=" + DateTime.Now.Ticks;

                // The server receives the same URL as in ConfirmTransfer; only the action name and
                // the posted fields tell the two calls apart.
                var request = RequestCommon.HttpGetData(bsurl, "RejectTransfer", pdata);
				JObject req = null;
				if (string.Compare("", request) != 0)
				{
					req = JsonConvert.DeserializeObject(request) as JObject;
					bool result = !CheckData.Check_Bool(req["Success"]);
				}

                if (this.IsHandleCreated && !this.IsDisposed)
                {
                    this.BeginInvoke(new Action(() =>
                    {
                        Browser.GetFrame("$").ExecuteJavaScript("onRejectTransfer()");//拒绝转接
                    }));
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("Error: RejectTransfer  " + ex.ToString());
            }
        }

		/// <summary>
		/// Sends an AcceptTransfer request carrying the target operator, account, URL and remark,
		/// then always calls the page's onAcceptTransfer, whatever the server replied.
		/// </summary>
		private void AcceptTransfer(string visitorid, int targetoperatorid, string remark, string targeturl, int targetaccountid)
        {
            try
            {
                Dictionary<string, string> pdata = new Dictionary<string, string>();
                pdata.Add("visitorid", visitorid);
                pdata.Add("transferoperatorid", targetoperatorid.ToString());
                pdata.Add("remark", remark);
                pdata.Add("targeturl", targeturl);
                // Integer ids are sent as decimal strings, because the parameter dictionary holds
                // only strings.
                pdata.Add("targetaccountid", targetaccountid.ToString());
                string bsurl = WCClient.Code.Config.ServerURL + "wcfront/GetTransfer.ashx?accountid=" + WCClient.Code.Config.AccountID + "&v=" + DateTime.Now.Ticks;

                var request = RequestCommon.HttpGetData(bsurl, "AcceptTransfer", pdata);
				JObject req = null;
				if (string.Compare("", request) != 0)
				{
					req = JsonConvert.DeserializeObject(request) as JObject;
					bool result = !CheckData.Check_Bool(req["Success"]);
				}

                if (this.IsHandleCreated && !this.IsDisposed)
                {
                    this.BeginInvoke(new Action(() =>
                    {
                        Browser.GetFrame("$").ExecuteJavaScript("onAcceptTransfer()");//接受转接
                    }));
                }
            }
            catch (Exception ex)
            {
                // The exception is logged in full, so a failed request leaves no message in the
                // session and makes no page callback.
                LogHelper.Log("Error: AcceptTransfer  " + ex.ToString());
            }
        }
    }
}
