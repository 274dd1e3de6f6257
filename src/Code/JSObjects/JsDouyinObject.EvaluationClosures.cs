/*
 * Runs two server calls and reports each outcome to the embedded Chromium page. Each Send call
 * makes an HTTP request through owner.browser.DoYinHttpRequest and parses the JSON reply. It
 * counts a reply as success when a parsed reply's flag field checks false, and keeps that result
 * in a state object. It then posts the matching Show method to the browser control's thread with
 * BeginInvoke. Show runs a script built from a fixed prefix, a result text and a fixed suffix.
 * ListenResult skips the request step and reports an outcome it already holds.
 */
using System;
using Chromium;
using Chromium.WebBrowser;
using Net.HtmlUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Windows.Forms;
using WCClient.Code.Common;
using StringTable = ResourceLookup.StringTable;

namespace WCClient.Code.JSObjects
{
    /// <summary>
    /// 这个类中的变量和方法可以暴露给js使用
    /// </summary>
    public partial class JsDouyinObject : JSObject
    {
        /// <summary>
        /// Notify picks the script prefix and result text from success; only on success does it
        /// also run a second script in one named frame.
        /// </summary>
        private sealed class ListenResult
        {
            public bool success;
            public ListenContext context;

            internal void Notify()
            {
                if (success)
                {
                    context.owner.browser.Chromium.ExecuteJavascript(StringTable.Get(119420) + ResultText.Succeeded() + StringTable.Get(8526));
                    context.owner.browser.Chromium.Browser.GetFrame(StringTable.Get(19246)).ExecuteJavaScript(StringTable.Get(396686));
                }
                else
                {
                    context.owner.browser.Chromium.ExecuteJavascript(StringTable.Get(43056) + ResultText.Failed() + StringTable.Get(8526));
                }
            }
        }

        private sealed class EvaluationRequest
        {
            public JObject jobj;
            public JsDouyinObject owner;

            internal void Send()
            {
                // success stays false unless a parsed reply passes the flag check, so an empty or
                // rejected reply still reaches Show as a failure.
                EvaluationState state = new EvaluationState();
                state.request = this;
                state.success = false;
                try
                {
                    EvaluationResponse response = new EvaluationResponse();
                    response.state = state;
                    Dictionary<string, string> dic = new Dictionary<string, string>();
                    // The four values are copied from jobj under the same keys. A missing key
                    // makes the JObject indexer return null, so ToString throws; the catch below
                    // logs it and no script runs.
                    dic.Add(StringTable.Get(9410), jobj[StringTable.Get(9410)].ToString());
                    dic.Add(StringTable.Get(396760), jobj[StringTable.Get(396760)].ToString());
                    dic.Add(StringTable.Get(391072), jobj[StringTable.Get(391072)].ToString());
                    dic.Add(StringTable.Get(395562), jobj[StringTable.Get(395562)].ToString());
                    string result = owner.browser.DoYinHttpRequest(StringTable.Get(396770), dic, "");
                    response.obj = null;
                    // An empty result leaves obj null, and Show then falls back to the generic
                    // failure text.
                    if (!string.IsNullOrEmpty(result))
                    {
                        response.obj = JsonConvert.DeserializeObject<JObject>(result);
                        if (response.obj != null && !CheckData.Check_Bool(response.obj[StringTable.Get(27622)]))
                        {
                            response.state.success = true;
                        }
                        else
                        {
                            LogHelper.Log(StringTable.Get(396790) + result);
                        }
                    }
                    // BeginInvoke needs a created window handle, so Show is queued only while the
                    // control exists; otherwise the outcome is dropped.
                    if (owner.browser.IsHandleCreated && !owner.browser.IsDisposed)
                    {
                        owner.browser.BeginInvoke(new Action(response.Show));
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Log(StringTable.Get(396844) + ex.ToString());
                }
            }
        }

        private sealed class EvaluationState
        {
            public bool success;
            public EvaluationRequest request;
        }

        private sealed class EvaluationResponse
        {
            public JObject obj;
            public EvaluationState state;

            internal void Show()
            {
                if (state.success)
                {
                    string text;
                    // The success text comes from the request's own field, not from the server
                    // reply.
                    if (CheckData.Check_Bool(state.request.jobj[StringTable.Get(396760)]))
                    {
                        text = ResultText.Positive();
                    }
                    else
                    {
                        text = ResultText.Negative();
                    }
                    state.request.owner.browser.Chromium.ExecuteJavascript(StringTable.Get(119420) + text + StringTable.Get(8526));
                }
                else
                {
                    // On failure, a field of the reply is read as a nested JSON document. Its
                    // message field is shown when present; otherwise the generic failure text is
                    // used.
                    JToken data = obj == null ? null : obj[StringTable.Get(27640)];
                    obj = data == null ? null : JsonConvert.DeserializeObject<JObject>(data.ToString());
                    string message;
                    if (obj == null || obj[StringTable.Get(388470)] == null)
                    {
                        message = ResultText.Failed();
                    }
                    else
                    {
                        message = CheckData.Check_String(obj[StringTable.Get(388470)]);
                    }
                    state.request.owner.browser.Chromium.ExecuteJavascript(StringTable.Get(43056) + EscapeForScript(message) + StringTable.Get(8526));
                }
            }

            private static string EscapeForScript(string value)
            {
                string quoted = JsonConvert.ToString(value ?? string.Empty, '"', StringEscapeHandling.EscapeHtml);
                return quoted.Substring(1, quoted.Length - 2);
            }
        }

        private sealed partial class ReportContext
        {
            public JsDouyinObject owner;
            public Dictionary<string, string> dic;

            internal void Send()
            {
                ReportState state = new ReportState();
                state.report = this;
                state.success = false;
                try
                {
                    ReportResponse response = new ReportResponse();
                    response.state = state;
                    string result = owner.browser.DoYinHttpRequest(StringTable.Get(113016), dic, "");
                    response.jData = null;
                    // Only a result containing the marker string is parsed; any other result keeps
                    // success false.
                    if (result.Contains(StringTable.Get(27596)))
                    {
                        response.jData = JsonConvert.DeserializeObject<JObject>(result);
                        if (response.jData != null && !CheckData.Check_Bool(response.jData[StringTable.Get(27622)]))
                        {
                            response.state.success = true;
                        }
                    }
                    // If the control has no handle or is disposed, Send returns and no report
                    // outcome is shown.
                    if (!owner.browser.IsHandleCreated || owner.browser.IsDisposed)
                    {
                        return;
                    }
                    owner.browser.BeginInvoke(new Action(response.Show));
                }
                catch (Exception ex)
                {
                    LogHelper.Log(StringTable.Get(396896) + ex.ToString());
                }
            }
        }
    }
}
