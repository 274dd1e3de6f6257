/*
 * Sends a visitor's evaluation or block request to the chat server on a thread-pool thread and,
 * when the reply counts as a success, writes the outcome into local session stores. EvaluateNow
 * posts the evaluation and remark, updates the session cache, the history table and temp data,
 * then pushes the refreshed cached session into the chat frame's script on the control's UI
 * thread. BlockVisitor posts a block action and caches the returned block flag and expiry. Both
 * read the form's current session when the background work runs.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Timers;
using System.Web;
using System.Windows.Forms;
using Net.HtmlUI;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.Data;
using WCClient.Code.Data.History;
using WCClient.Code.Models;
using WCClient.Properties;
using ThoughtWorks.QRCode.Codec;
using Chromium;
using Chromium.WebBrowser;
using Chromium.Event;
using Chromium.Remote;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace WCClient.Forms
{
    public partial class frmMain : Formium
    {

        public async void EvaluateNow(CCT_Remark ccr)
        {
            await Task.Run(() =>
            {
                bool success = false;
                var dic = new Dictionary<string, string>();
                dic.Add("sessionid", $"{session.sessionid}");
                dic.Add("visitorid", session.visitorid);
                dic.Add("evaluateid", ccr.evaluateid.ToString());
                // Only the free-text fields are URL-encoded; the ids go into the request as they
                // are.
                dic.Add("evaluate", HttpUtility.UrlEncode(ccr.evaluate));
                dic.Add("remark", HttpUtility.UrlEncode(ccr.remark));
                // The tick count changes the query string on every call.
                string url = $"{Config.ServerURL}/Conservation.axd?action={"EvaluationUpdate"}&uid={Config.AccountID}&t={DateTime.Now.Ticks}";
                var evaluateStr = RequestCommon.HttpGetData(url, Settings.Default.STRING_SITE_USER, dic);
                // The literal "Fail" is the reply that means the request itself failed; anything
                // else is parsed as JSON.
                if (string.Compare("Fail", evaluateStr) != 0)
                {
                    JObject evaluateJosn = null;
                    // Malformed JSON leaves the object null, so success stays false and nothing
                    // local is changed.
                    try { evaluateJosn = JsonConvert.DeserializeObject(evaluateStr) as JObject; } catch (JsonException) { }
                    // Success is taken when Check_Bool on the result field returns false.
                    if (evaluateJosn != null && !CheckData.Check_Bool(evaluateJosn["result"]))
                    {
                        success = true;
                        // The same evaluateid and remark go to three places: the session cache
                        // here, the history row matched by sessionid, and the temp data below.
                        SessionCacheManager.UpdateCacheModel<SessionItem>(new Dictionary<string, object>() { { "evaluateid", ccr.evaluateid }, { "remark", ccr.remark } }, "session_" + session.sessionid ?? "");

                        var hSessionData = new HSessionData();
                        hSessionData.UpdateColumns(new Dictionary<string, object>() { { "sessionid", session.sessionid } }, new Dictionary<string, object>() { { "evaluateid", ccr.evaluateid }, { "remark", ccr.remark } });

                        var tmpData = new TmpData();
                        tmpData.UpdateColumns(session.sessionid, new Dictionary<string, object>() { { "evaluateid", ccr.evaluateid }, { "remark", ccr.remark } });
                    }
                }
                // BeginInvoke needs a live window handle, so a control that was never shown or has
                // been closed gets no update.
                if (!ccr.cct.IsHandleCreated || ccr.cct.IsDisposed) return;
                ccr.cct.BeginInvoke(new Action(() =>
                {
                    // The check runs on the UI thread, so a failed request still posts a callback
                    // that does nothing.
                    if (!success) return;
                    var cacheSession = SessionCacheManager.GetCacheModel<SessionItem>("session_" + session.sessionid ?? "", "");
                    // The cache entry written above is serialized whole and passed as the argument
                    // to onSessionUpdated in the chat frame.
                    ccr.cct.Chromium.Browser.GetFrame("chat").ExecuteJavaScript("onSessionUpdated(" + JsonConvert.SerializeObject(cacheSession, Formatting.None) + ")");
                }));
            });


        }

        public async void BlockVisitor(CCT_Blocked ccr)
        {
            await Task.Run(() =>
            {
                bool success = false;
                string url = $"{Config.ServerURL}/chat/UpdateVisitorBlockStatus.axd?action=doUpdateVisitorBlockStatus&uid={Config.AccountID}&t={DateTime.Now.Ticks}";

                var dic = new Dictionary<string, string>();
                dic.Add("sessionid", $"{session.sessionid}");
                dic.Add("visitorid", session.visitorid);
                dic.Add("visitorname", session.visitorname);
                dic.Add("action", "block");

                var blockStr = RequestCommon.HttpGetData(url, Settings.Default.STRING_SITE_USER, dic);
                if (string.Compare("Fail", blockStr) != 0)
                {
                    // There is no try here, so a reply that is not valid JSON throws inside the
                    // task.
                    var blockJosn = JsonConvert.DeserializeObject(blockStr) as JObject;
                    if (!CheckData.Check_Bool(blockJosn["result"]))
                    {
                        success = true;
                        // The block itself counts as a success even when the reply carries no data
                        // section.
                        var result = blockJosn["data"] != null;
                        if (result)
                        {
                            BlockStatusMsg backmsg = JsonConvert.DeserializeObject<BlockStatusMsg>(blockJosn["data"].ToString());
                            if (backmsg != null)
                            {
                                // This entry is keyed by visitor id, not session id.
                                SessionCacheManager.UpdateCacheModel<SessionItem>(new Dictionary<string, object>() { { "is_blocked", backmsg.block }, { "blocked_expire", backmsg.expiretime } }, "session_" + session.visitorid + "_");
                            }
                        }
                    }
                }
                if (!ccr.cct.IsHandleCreated || ccr.cct.IsDisposed) return;
                ccr.cct.BeginInvoke(new Action(() => { }));
            });
        }
    }
}
