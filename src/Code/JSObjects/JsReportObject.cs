/*
 * Exposes named functions to page script in the embedded Chromium browser and handles its report
 * queries. Each query handler parses a JSON argument, has the parent form check the date range,
 * copies the filter values into instance fields, then starts a fetch method on a background thread
 * through BeginInvoke. The fetch methods take no parameters, so these fields carry the most recent
 * call's filter to them.
 */
using System;
using Chromium.WebBrowser;
using WCClient.Forms;
using Chromium.Remote.Event;
using WCClient.Code.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace WCClient.Code.JSObjects
{
    public partial class JsReportObject : JSObject
    {
        /// <summary>
        /// Filled by reference through VerifyDateTime; DateTime.MinValue until a call passes that
        /// check.
        /// </summary>
        DateTime date1;
        DateTime date2;
        string platform;
        string score;
        string frequency;
        string nick;
        string newNick;
        int id;

        HistoryData data;

        /// <summary>
        /// Starts the filter strings empty rather than null, so a fetch method never meets a null
        /// field before the first query. Each function is then registered under the name page
        /// script calls.
        /// </summary>
        internal JsReportObject(frmReport frm) {
            date1 = DateTime.MinValue;
            date2 = DateTime.MinValue;
            platform = string.Empty;
            score = string.Empty;
            frequency = string.Empty;
            nick = string.Empty;
            newNick = string.Empty;

            frmParent = frm;
            data = new HistoryData();

            this.AddFunction("receivedReport").Execute += new CfrV8HandlerExecuteEventHandler(this.OnReceivedReport);
            this.AddFunction("updateNick").Execute += new CfrV8HandlerExecuteEventHandler(this.OnUpdateNick);
            this.AddFunction("nick").Execute += new CfrV8HandlerExecuteEventHandler(this.OnNick);
            this.AddFunction("product_id").Execute += new CfrV8HandlerExecuteEventHandler(this.OnProductId);
            // Script names do not match handler names: "remote_id" runs OnClientId, while
            // "getRemoteId" runs OnRemoteId.
            this.AddFunction("remote_id").Execute += new CfrV8HandlerExecuteEventHandler(this.OnClientId);
            this.AddFunction("loaded").Execute += new CfrV8HandlerExecuteEventHandler(LoadedNickName);
            this.AddFunction("querysReport").Execute += new CfrV8HandlerExecuteEventHandler(this.OnQuerysReport);
            this.AddFunction("nickname").Execute += new CfrV8HandlerExecuteEventHandler(this.GetNickName);
            this.AddFunction("getRemoteId").Execute += new CfrV8HandlerExecuteEventHandler(this.OnRemoteId);
            this.AddFunction("score").Execute += new CfrV8HandlerExecuteEventHandler(this.GetScore);
            this.AddFunction("notice").Execute += new CfrV8HandlerExecuteEventHandler(this.OnNotice);
            this.AddFunction("item_notice").Execute += new CfrV8HandlerExecuteEventHandler(this.OnItemNotice);
            this.AddFunction("channel").Execute += new CfrV8HandlerExecuteEventHandler(this.OnChannelId);
            this.AddFunction("queryReport").Execute += new CfrV8HandlerExecuteEventHandler(this.OnQueryReport);
            this.AddFunction("reportRequest").Execute += new CfrV8HandlerExecuteEventHandler(this.OnReportRequest);
            this.AddFunction("reportResponse").Execute += new CfrV8HandlerExecuteEventHandler(this.OnReportResponse);
            this.AddFunction("comparisonReport").Execute += new CfrV8HandlerExecuteEventHandler(this.OnComparisonReport);
        }

        /// <summary>
        /// Reads a filter from the first script argument and starts GetReportData with it.
        /// </summary>
        void OnRemoteId(object sender, CfrV8HandlerExecuteEventArgs e) {
            try {
                // With no arguments the call does nothing and reports no status.
                if (e.Arguments != null && e.Arguments.Length > 0) {
                    // The V8 value is turned into text and parsed as JSON; text that is not a JSON
                    // object throws and is caught below.
                    var par = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (par == null) { return; }
                    // The parent form receives both date fields by reference; on false the handler
                    // returns before touching the other fields, which keep the previous call's
                    // values.
                    if (!frmParent.VerifyDateTime(par, ref date1, ref date2))
                        return;
                    platform = (string)VerifyField(par["platform"]);
                    score = (string)VerifyField(par["score"]);
                    frequency = (string)VerifyField(par["frequency"]);
                    nick = (string)VerifyField(par["nick"]);
                    newNick = (string)VerifyField(par["newNick"]);
                    // The explicit int conversion throws when "id" is missing or not numeric. The
                    // catch then reports it, but platform through newNick already hold this call's
                    // values.
                    id = (int)par["id"];
                    // BeginInvoke runs GetReportData on a thread-pool thread, so the handler
                    // returns to script at once and exceptions inside the fetch never reach this
                    // catch.
                    new Action(GetReportData).BeginInvoke(null, null);
                }
            }
            catch (Exception ex) {
                // The full exception text, stack included, goes to the status.
                SetStatus(string.Format("OnRemoteId Error By {0}", ex.ToString()));
            }
        }

        /// <summary>
        /// Same parsing as OnRemoteId, but the background work is ComparisonReportData.
        /// </summary>
        void OnComparisonReport(object sender, CfrV8HandlerExecuteEventArgs e) {
            try {
                if (e.Arguments != null && e.Arguments.Length > 0) {
                    var par = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (par == null) { return; }
                    if (!frmParent.VerifyDateTime(par, ref date1, ref date2))
                        return;
                    platform = (string)VerifyField(par["platform"]);
                    score = (string)VerifyField(par["score"]);
                    frequency = (string)VerifyField(par["frequency"]);
                    nick = (string)VerifyField(par["nick"]);
                    newNick = (string)VerifyField(par["newNick"]);
                    id = (int)par["id"];
                    new Action(ComparisonReportData).BeginInvoke(null, null);
                }
            }
            catch (Exception ex) {
                SetStatus(string.Format("ComparisonReport Error By {0}", ex.ToString()));
            }
        }

        /// <summary>
        /// Same fields as OnRemoteId, read in another order and handed to QuerysReportData.
        /// </summary>
        void OnQuerysReport(object sender, CfrV8HandlerExecuteEventArgs e) {
            try {
                if (e.Arguments != null && e.Arguments.Length > 0) {
                    var par = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (par == null) { return; }
                    if (!frmParent.VerifyDateTime(par, ref date1, ref date2))
                        return;
                    platform = (string)VerifyField(par["platform"]);
                    // Here id is read second. If it fails, only platform has changed: nick,
                    // newNick, score and frequency stay as the previous call left them.
                    id = (int)par["id"];
                    nick = (string)VerifyField(par["nick"]);
                    newNick = (string)VerifyField(par["newNick"]);
                    score = (string)VerifyField(par["score"]);
                    frequency = (string)VerifyField(par["frequency"]);
                    new Action(QuerysReportData).BeginInvoke(null, null);
                }
            }
            catch (Exception ex) {
                SetStatus(string.Format("OnClientId Error By {0}", ex.ToString()));
            }
        }

        /// <summary>
        /// Like OnQuerysReport, except that newNick never comes from the request.
        /// </summary>
        void OnQueryReport(object sender, CfrV8HandlerExecuteEventArgs e) {
            try {
                if (e.Arguments != null && e.Arguments.Length > 0) {
                    var par = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (par == null) { return; }
                    if (!frmParent.VerifyDateTime(par, ref date1, ref date2))
                        return;
                    platform = (string)VerifyField(par["platform"]);
                    id = (int)par["id"];
                    nick = (string)VerifyField(par["nick"]);
                    // Any "newNick" value in the JSON is ignored; the configured RobotID is used
                    // instead.
                    newNick = Config.RobotID;
                    score = (string)VerifyField(par["score"]);
                    frequency = (string)VerifyField(par["frequency"]);
                    // Starts QueryReportData in the background with the fields set above, then
                    // returns to script without waiting.
                    new Action(QueryReportData).BeginInvoke(null, null);

                }
            }
            catch (Exception ex) {
                SetStatus(string.Format("OnClientId Error By {0}", ex.ToString()));
            }
        }
    }
}
