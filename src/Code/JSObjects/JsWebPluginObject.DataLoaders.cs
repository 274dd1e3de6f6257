/*
 * Loads several kinds of remote data and page state for the plugin object and hands each result to
 * the browser page. The four loaders fetch text through hostForm, parse it into a JObject, and
 * fill a per-request state object owned by this instance. Each loader then runs that state's
 * Complete on the form's UI thread through Invoke, but only while the form still has a handle and
 * is not disposed. PostQyData routes its outcome to Complete or to one of the report methods. The
 * report methods run JavaScript strings in the hosted browser or load a page into a named frame.
 */
using Chromium.Remote;
using Chromium.WebBrowser;
using Newtonsoft.Json.Linq;
using System;
using System.Web;
using WCClient.Code.Common;
using NPOI.XWPF.UserModel;
using NPOI.Util;

namespace WCClient.Code.JSObjects
{
    public partial class JsWebPluginObject : JSObject
    {
        /// <summary>
        /// Returns the text stored under a numeric id by passing it to the lookup shown. Every JSON
        /// key, URL and script fragment below comes from here, so one id stands for the same text
        /// everywhere; for example, 27622 is the result-flag key read by every loader.
        /// </summary>
        private static string DecodeString(int id) { return s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(id); }
        private void LoadBcpData()
        {
            try
            {
                var state = new BcpRequestState();
                state.Owner = this;
                var http_result = hostForm.BCPHttpRequest((string)DecodeString(198818), null);
                state.success = false;
                state.jData = null;
                // Parsing happens only for a non-empty response that differs from string 27596.
                // Otherwise Complete still runs, and it sees success false and jData null.
                if (!string.IsNullOrEmpty(http_result) && string.Compare(http_result, (string)DecodeString(27596)) != 0)
                {
                    state.jData = Newtonsoft.Json.JsonConvert.DeserializeObject(http_result) as JObject;
                    // A false value under key 27622 marks a good response, so success becomes true
                    // only in that case.
                    if (!state.jData[(string)DecodeString(27622)].GetBool())
                        state.success = true;
                }
                // The form may have closed while the request ran, and Invoke throws on a disposed
                // form or one without a handle, so the completion is dropped instead.
                if (!hostForm.IsHandleCreated || hostForm.IsDisposed) return;
                // Control.Invoke runs Complete on the form's UI thread and blocks this thread
                // until Complete returns.
                hostForm.Invoke(new Action(state.Complete));
            }
            catch (Exception e1) { Tool.Log((string)DecodeString(195742) + e1.ToString()); }
        }

        private void LoadDouYinData()
        {
            try
            {
                var state = new DouYinRequestState();
                state.Owner = this;
                var http_result = hostForm.DoYinHttpRequest((string)DecodeString(112772), null, "");
                state.success = false;
                // There is no empty-response guard here. If the text does not parse to a JSON
                // object, jData is null and the indexer below throws; the catch logs it and
                // Complete is never invoked.
                state.jData = Newtonsoft.Json.JsonConvert.DeserializeObject(http_result) as JObject;
                if (!state.jData[(string)DecodeString(27622)].GetBool())
                    state.success = true;
                else
                {
                    var message = (string)state.jData[(string)DecodeString(27640)];
                    // A failure whose message equals string 27650 triggers HandleSessionExpired on
                    // this thread first. Complete is still invoked afterwards, with success false.
                    if (message == (string)DecodeString(27650))
                        HandleSessionExpired();
                }
                if (!hostForm.IsHandleCreated || hostForm.IsDisposed) return;
                hostForm.Invoke(new Action(state.Complete));
            }
            catch (Exception e1) { Tool.Log((string)DecodeString(198850) + e1.ToString()); }
        }

        private void LoadPageUrl()
        {
            try
            {
                var state = new UrlRequestState();
                state.Owner = this;
                // No request is made here; only the form's current page URL is copied into the
                // state.
                state.url = (string)hostForm.PageUrl;
                if (!hostForm.IsHandleCreated || hostForm.IsDisposed) return;
                hostForm.Invoke(new Action(state.Complete));
            }
            catch (Exception e1) { Tool.Log((string)DecodeString(198912) + e1.ToString()); }
        }

        private void LoadMiniData()
        {
            try
            {
                var state = new MiniRequestState();
                state.Owner = this;
                var http_result = hostForm.MiniHttpRequest((string)DecodeString(198966), null, "", "");
                state.success = false;
                state.jData = null;
                // This is the same guard as in LoadBcpData with the Compare arguments swapped,
                // which leaves the != 0 test unchanged.
                if (!string.IsNullOrEmpty(http_result) && string.Compare((string)DecodeString(27596), http_result) != 0)
                {
                    state.jData = Newtonsoft.Json.JsonConvert.DeserializeObject(http_result) as JObject;
                    if (!state.jData[(string)DecodeString(27622)].GetBool())
                        state.success = true;
                    else
                    {
                        var message = (string)state.jData[(string)DecodeString(27640)];
                        if (message == (string)DecodeString(27650))
                            HandleSessionExpired();
                    }
                }
                if (!hostForm.IsHandleCreated || hostForm.IsDisposed) return;
                hostForm.Invoke(new Action(state.Complete));
            }
            catch (Exception e1) { Tool.Log((string)DecodeString(198982) + e1.ToString()); }
        }

        /// <summary>
        /// No try/catch wraps this method, so exceptions from the post or from parsing reach the
        /// caller. It posts the account id and picks one outcome. A non-object body leads to
        /// ReportEmptyQyResult, and a false flag leads to Complete. Message 27650 leads to
        /// HandleSessionExpired and then ReportSessionExpired; anything else leads to
        /// ReportQyError.
        /// </summary>
        private void PostQyData()
        {
            var request = new JObject();
            request.Add((string)DecodeString(36014), Config.AccountID);
            var http_result = hostForm.Http_Qy_Post((string)DecodeString(199048), request);
            // A null result returns here without any UI callback.
            if (http_result == null) return;

            var state = new QyPostState();
            state.Owner = this;
            state.jobj = Newtonsoft.Json.JsonConvert.DeserializeObject(http_result.Html) as JObject;
            // The form check comes before every branch, so none of the four Invoke calls runs
            // against a closed form.
            if (!hostForm.IsHandleCreated || hostForm.IsDisposed) return;

            if (state.jobj == null)
            {
                hostForm.Invoke(new Action(ReportEmptyQyResult));
                return;
            }
            if (!(bool)state.jobj[(string)DecodeString(27622)])
            {
                hostForm.Invoke(new Action(state.Complete));
                return;
            }
            if (state.jobj[(string)DecodeString(27640)].ToString() == (string)DecodeString(27650))
            {
                HandleSessionExpired();
                hostForm.Invoke(new Action(ReportSessionExpired));
            }
            else
                hostForm.Invoke(new Action(ReportQyError));
        }

        private void ReportEmptyQyResult()
        {
            // Each report builds one script from prefix 43056, an argument from a helper, and
            // suffix 8526. Only the helper changes between the failure and session-expired
            // reports.
            hostForm.Browser.ExecuteJavascript((string)DecodeString(43056) + GetFailureArgument() + (string)DecodeString(8526));
        }

        private void ReportSessionExpired()
        {
            hostForm.Browser.ExecuteJavascript((string)DecodeString(43056) + GetSessionExpiredArgument() + (string)DecodeString(8526));
        }

        private void ReportQyError()
        {
            hostForm.Browser.ExecuteJavascript((string)DecodeString(43056) + GetFailureArgument() + (string)DecodeString(8526));
            // After the failure script runs, the page for string 196118 is loaded into the frame
            // named by string 19246.
            hostForm.Browser.Browser.GetFrame((string)DecodeString(19246)).LoadUrl((string)DecodeString(196118));
        }

        private void ReportFailure1()
        {
            hostForm.Browser.ExecuteJavascript((string)DecodeString(43056) + GetFailureArgument() + (string)DecodeString(8526));
        }

        private void ReportFailure2()
        {
            hostForm.Browser.ExecuteJavascript((string)DecodeString(43056) + GetFailureArgument() + (string)DecodeString(8526));
        }

        private void ReportFailure3()
        {
            hostForm.Browser.ExecuteJavascript((string)DecodeString(43056) + GetFailureArgument() + (string)DecodeString(8526));
        }

        private void ReportFailure4()
        {
            hostForm.Browser.ExecuteJavascript((string)DecodeString(43056) + GetFailureArgument() + (string)DecodeString(8526));
        }

        private void OpenFramePage()
        {
            // Targets the same frame as ReportQyError, but loads the page for string 199094.
            hostForm.Browser.Browser.GetFrame((string)DecodeString(19246)).LoadUrl((string)DecodeString(199094));
        }

        private void ReportFailure5()
        {
            hostForm.Browser.ExecuteJavascript((string)DecodeString(43056) + GetFailureArgument() + (string)DecodeString(8526));
        }

        private void ExecutePresetScript1()
        {
            // Runs the fixed script 199160 with no argument; ExecutePresetScript2 runs the same
            // id.
            hostForm.Browser.ExecuteJavascript((string)DecodeString(199160));
        }

        private void ExecutePresetScript2()
        {
            hostForm.Browser.ExecuteJavascript((string)DecodeString(199160));
        }

        private void LoadPluginData()
        {
            try
            {
                var state = new PluginRequestState();
                state.Owner = this;
                var http_result = (string)hostForm.GetPluginData();
                state.success = false;
                state.jData = null;
                // There is no empty or null check before this comparison, so such a response
                // reaches the parser. Any resulting exception is logged by the catch, and Complete
                // is skipped.
                if (string.Compare((string)DecodeString(27596), http_result) != 0)
                {
                    state.jData = Newtonsoft.Json.JsonConvert.DeserializeObject(http_result) as JObject;
                    if (!state.jData[(string)DecodeString(27622)].GetBool())
                        state.success = true;
                }
                if (!hostForm.IsHandleCreated || hostForm.IsDisposed) return;
                hostForm.Invoke(new Action(state.Complete));
            }
            catch (Exception e1) { Tool.Log((string)DecodeString(199252) + e1.ToString()); }
        }

        private void ReportDefault()
        {
            // Uses the same prefix-argument-suffix shape as the other reports, but with prefix
            // 119420 and GetDefaultArgument.
            hostForm.Browser.ExecuteJavascript((string)DecodeString(119420) + GetDefaultArgument() + (string)DecodeString(8526));
        }
    }
}
