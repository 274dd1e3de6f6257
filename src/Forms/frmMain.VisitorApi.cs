/*
 * Sends visitor actions (unblock, block, invite to score) to the server's visitor API and reports
 * the outcome on the page. Each action builds one URL, passes an action name and headers with the
 * session and visitor ids to RequestCommon.HttpGetData, and reads the "error" field of the JSON
 * reply. Block and unblock then update the cached session item for that visitor. The result is
 * shown by posting back to the form's UI thread with BeginInvoke.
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
        /// Shows the connection-error prompt only when success is false; a true value does nothing.
        /// </summary>
        void ShowConnectionError(bool success)
        {
            if (!success)
            {
                ExecuteJavascript("ShowConnectionError('" + SR.GetString(SRKey.Propt_ConnectionError) + "')");
            }
        }

        void RefreshVisitorFrame(string visitorid)
        {
            // JsonConvert.ToString with a single-quote delimiter yields an escaped JS literal, so
            // visitor "v1" produces updateMonitorInfo('v1') inside the frame named chatframe.
            this.Chromium.Browser.GetFrame("chatframe").ExecuteJavaScript("updateMonitorInfo(" + JsonConvert.ToString(visitorid, '\'') + ")");
        }

        void UnblockVisitor(string visitorid, SessionItem session)
        {
            bool success;
            var headers = new Dictionary<string, string>();
            headers.Add("sessionid", session.sessionid.ToString());
            headers.Add("visitorid", session.visitorid);

            // The "_" parameter is the current tick count, so each call's URL differs; the three
            // actions share this URL and differ only in the action name passed to HttpGetData.
            string url = Config.ServerURL + "/api/visitor?customtoken=" + Config.AccountID + "&_=" + DateTime.Now.Ticks;
            string result = RequestCommon.HttpGetData(url, "unblockvisitor", headers);

            success = false;
            JObject json = null;
            // An empty reply counts as failure: success stays false and the cache is left
            // unchanged.
            if (string.Compare("", result) != 0)
            {
                json = JsonConvert.DeserializeObject(result) as JObject;
                if (!CheckData.Check_Bool(json["error"]))
                {
                    success = true;
                    // For visitorid "v1" this updates cache key "session_v1_item", clearing
                    // blockstatus to 0 and the expiry to DateTime.MinValue.
                    SessionCacheManager.UpdateCacheModel<SessionItem>(new Dictionary<string, object>() { { "blockstatus", 0 }, { "blockexpiretime", DateTime.MinValue } }, "session_" + visitorid + "_item");
                }
            }

            // The callback is posted only while the form has a window handle and is not disposed,
            // since BeginInvoke needs a handle.
            if (this.IsHandleCreated && !this.IsDisposed)
            {
                this.BeginInvoke(new Action(() =>
                {
                    if (!success)
                    {
                        // Unblock failures show the network-error text rather than the
                        // connection-error text used by ShowConnectionError.
                        ExecuteJavascript("ShowConnectionError('" + SR.GetString(SRKey.Propt_NetworkError) + "')");
                    }
                }));
            }
        }

        void BlockVisitor(string visitorid, SessionItem session, int expirekind)
        {
            bool success;
            var headers = new Dictionary<string, string>();
            headers.Add("sessionid", session.sessionid.ToString());
            headers.Add("visitorid", session.visitorid);
            // The expiry kind travels as a header string, e.g. 2 becomes "2".
            headers.Add("expirekind", expirekind.ToString());

            string url = Config.ServerURL + "/api/visitor?customtoken=" + Config.AccountID + "&_=" + DateTime.Now.Ticks;
            string result = RequestCommon.HttpGetData(url, "blockvisitor", headers);

            success = false;
            JObject json = null;
            if (string.Compare("", result) != 0)
            {
                json = JsonConvert.DeserializeObject(result) as JObject;
                if (!CheckData.Check_Bool(json["error"]))
                {
                    success = true;
                    // Success is already set here, so a reply without "data" still counts as
                    // success but leaves the cache unchanged.
                    if (json["data"] != null)
                    {
                        BlockStatusMsg status = JsonConvert.DeserializeObject<BlockStatusMsg>(json["data"].ToString());
                        if (status != null)
                        {
                            // The cache takes the server's own block flag and expiry time rather
                            // than values computed locally.
                            SessionCacheManager.UpdateCacheModel<SessionItem>(new Dictionary<string, object>() { { "blockstatus", status.block }, { "blockexpiretime", status.expiretime } }, "session_" + visitorid + "_item");
                        }
                    }
                }
            }

            if (this.IsHandleCreated && !this.IsDisposed)
            {
                // ShowConnectionError gets the outcome on the UI thread, whether the call succeeded
                // or failed.
                this.BeginInvoke(new Action(() => ShowConnectionError(success)));
            }
        }

        /// <summary>
        /// 邀请访客评价(InviteScore 在线程池里调用)：与拉黑一样按会话提交到访客接口，失败时提示页面
        /// </summary>
        void SendInviteScore(string visitorid, SessionItem session)
        {
            bool success = false;
            var headers = new Dictionary<string, string>();
            headers.Add("sessionid", session.sessionid.ToString());
            // This action sends the visitorid parameter, where block and unblock send
            // session.visitorid.
            headers.Add("visitorid", visitorid);

            string url = Config.ServerURL + "/api/visitor?customtoken=" + Config.AccountID + "&_=" + DateTime.Now.Ticks;
            string result = RequestCommon.HttpGetData(url, "invitescore", headers);
            if (string.Compare("", result) != 0)
            {
                JObject json = JsonConvert.DeserializeObject(result) as JObject;
                // A reply that does not parse to a JSON object counts as failure.
                success = json != null && !CheckData.Check_Bool(json["error"]);
            }

            if (this.IsHandleCreated && !this.IsDisposed)
            {
                this.BeginInvoke(new Action(() => ShowConnectionError(success)));
            }
        }
    }
}
