/*
 * Fetches data through the host settings form's HTTP request methods, parses the JSON reply, and
 * hands results back to the embedded browser by running generated JavaScript. Each nested worker
 * class carries its inputs and an Owner back-reference in public fields, which must be set before
 * its method runs. PageResizeState sorts the returned reply rules by type, stores type-2 rules in
 * Owner.replyRules and pushes the first page of 10 with paging totals to a named frame.
 * BridgeContext posts a request and queues ResultHolder.Run on the UI thread with the outcome.
 * ResultNotifier runs one of two scripts depending on its success flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Chromium;
using Chromium.WebBrowser;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code.Common;
using WCClient.Code.Models;
using WCClient.Forms;
using StringTable = ResourceLookup.StringTable;

namespace ScriptBridge
{
    internal partial class JsonCallbackBridge : Chromium.WebBrowser.JSObject
    {
        /// <summary>
        /// Makes text safe to splice inside a double-quoted script literal. JsonConvert.ToString
        /// returns a quoted JSON string with HTML-sensitive characters escaped, and Substring
        /// strips the two surrounding quotes; null becomes an empty string. Example: a value
        /// holding a line break becomes the characters \n.
        /// </summary>
        private static string EscapeScriptString(string value)
        {
            string quoted = JsonConvert.ToString(value ?? string.Empty, '"', StringEscapeHandling.EscapeHtml);
            // The length is always at least 2 here, because ToString always adds both quote
            // characters.
            return quoted.Substring(1, quoted.Length - 2);
        }
        private sealed partial class BrowserAccessors
        {
            /// <summary>
            /// Each accessor casts its object arguments to the concrete types and forwards the
            /// call, so a wrong argument type throws InvalidCastException.
            /// </summary>
            internal static object GetChromium(object form)
            {
                return ((Net.HtmlUI.WinFormium)form).Chromium;
            }

            internal static object GetDefaultInstance()
            {
                return ValueProvider.GetDefaultInstance();
            }

            /// <summary>
            /// string.Concat treats a null argument as an empty string.
            /// </summary>
            internal static object ConcatStrings(object first, object second, object third)
            {
                return string.Concat((string)first, (string)second, (string)third);
            }

            internal static bool RunScript(object browser, object script)
            {
                return ((BrowserCore)browser).ExecuteJavascript((string)script);
            }

            internal static object GetSharedInstance()
            {
                return ValueProvider.GetSharedInstance();
            }
        }

        /// <summary>
        /// Holds the request payload in data and the owning bridge, whose host form does the
        /// request and whose replyRules list is rebuilt here.
        /// </summary>
        private sealed class PageResizeState
        {
            public JObject data;
            public JsonCallbackBridge Owner;

            internal void ProcessReplyRules()
            {
                try
                {
                    frmSetting form = (frmSetting)Owner.hostForm;
                    // The reply is parsed only when it differs from a fixed table string;
                    // otherwise the method ends without doing anything.
                    string response = form.WeChat_Token_WbHttpRequest(StringTable.GetString(151870), data, "");
                    bool success = false;
                    JObject result = null;
                    if (string.Compare(StringTable.GetString(27406), response) != 0)
                    {
                        // A reply that is not a JSON object gives null, so OnInvalidTokenResponse
                        // is queued on the form's UI thread and processing stops.
                        result = JsonConvert.DeserializeObject(response) as JObject;
                        if (result == null)
                        {
                            form.BeginInvoke(new Action(Owner.OnInvalidTokenResponse));
                            return;
                        }
                        // The success flag is set only when Check_Bool on this field returns
                        // false.
                        if (!CheckData.Check_Bool(result[StringTable.GetString(27432)]))
                        {
                            success = true;
                        }
                        // Stops if the form has no window handle or is disposed, so no script is
                        // sent to a form that is gone.
                        if (!form.IsHandleCreated || form.IsDisposed)
                        {
                            return;
                        }
                        if (success)
                        {
                            // This field holds JSON text that is parsed a second time. Any
                            // exception from parsing is caught and logged by the handler below.
                            JObject user = JsonConvert.DeserializeObject(result[StringTable.GetString(160610)].ToString()) as JObject;
                            if (user != null)
                            {
                                string firstValue = EscapeScriptString(CheckData.Check_String(user[StringTable.GetString(190448)]));
                                string secondValue = EscapeScriptString(CheckData.Check_String(user[StringTable.GetString(157820)]));
                                string thirdValue = EscapeScriptString(CheckData.Check_String(user[StringTable.GetString(419408)]));
                                JObject page = new JObject();
                                List<ReplyRuleItem> typeOneRules = new List<ReplyRuleItem>();
                                // Owner.replyRules is replaced on each successful load and holds
                                // only type-2 rules, which later paging draws from. Type 1 and 3
                                // rules stay local, and any other replytype value is dropped.
                                Owner.replyRules = new List<ReplyRuleItem>();
                                List<ReplyRuleItem> typeThreeRules = new List<ReplyRuleItem>();
                                List<ReplyRuleItem> rules = JsonConvert.DeserializeObject<List<ReplyRuleItem>>(result[StringTable.GetString(27486)].ToString());
                                foreach (ReplyRuleItem rule in rules)
                                {
                                    switch (rule.replytype)
                                    {
                                        case 1:
                                            typeOneRules.Add(rule);
                                            break;
                                        case 2:
                                            Owner.replyRules.Add(rule);
                                            break;
                                        case 3:
                                            typeThreeRules.Add(rule);
                                            break;
                                    }
                                }
                                // The query is lazy and yields at most 10 rules. It is enumerated
                                // when JToken.FromObject converts it below.
                                IEnumerable<ReplyRuleItem> firstPage = Owner.replyRules.Skip(0).Take(10);
                                page.Add(StringTable.GetString(419436), JToken.FromObject(typeOneRules));
                                page.Add(StringTable.GetString(418468), JToken.FromObject(firstPage));
                                page.Add(StringTable.GetString(419450), JToken.FromObject(typeThreeRules));
                                int total = Owner.replyRules.Count;
                                // The page count rounds up. Example: 23 rules gives 23 / 10d =
                                // 2.3, so 3 pages; 0 rules gives 0.
                                int pageCount = (int)Math.Ceiling(total / 10d);
                                // The current page 1 and page size 10 match the Skip(0).Take(10)
                                // above.
                                page.Add(StringTable.GetString(12624), 1);
                                page.Add(StringTable.GetString(12644), 10);
                                page.Add(StringTable.GetString(12680), pageCount);
                                page.Add(StringTable.GetString(12702), total);
                                // The script is built by joining table strings with the page
                                // object, which becomes JSON text through ToString, and the three
                                // escaped values. It runs in a frame chosen by name.
                                form.Chromium.Browser.GetFrame(StringTable.GetString(19118)).ExecuteJavaScript(string.Concat(new object[]
                                {
                                    StringTable.GetString(419464), page,
                                    StringTable.GetString(398348), firstValue,
                                    StringTable.GetString(9576), secondValue,
                                    StringTable.GetString(9576), thirdValue,
                                    StringTable.GetString(8428)
                                }));
                            }
                        }
                    }
                }
                catch (Exception err)
                {
                    // Failures are logged with a prefix and not rethrown, so the caller never sees
                    // them.
                    LogHelper.Log(StringTable.GetString(153326) + err.ToString());
                }
            }
        }

        private sealed class ResultNotifier
        {
            public bool success;
            public JObject jData;
            public JsonCallbackBridge Owner;

            /// <summary>
            /// On success, one escaped field from jData goes into a script run in the named frame.
            /// Otherwise a script built from ValueProvider's default value runs on the Chromium
            /// control itself.
            /// </summary>
            internal void ReportResult()
            {
                Net.HtmlUI.WinFormium form = (Net.HtmlUI.WinFormium)Owner.hostForm;
                if (success)
                {
                    form.Chromium.Browser.GetFrame(StringTable.GetString(19118)).ExecuteJavaScript(string.Concat(StringTable.GetString(419512), EscapeScriptString(CheckData.Check_String(jData[StringTable.GetString(27450)])), StringTable.GetString(702)));
                }
                else
                {
                    // The value is cast to string and spliced in without escaping.
                    string value = (string)ValueProvider.GetDefaultInstance();
                    form.Chromium.ExecuteJavascript(string.Concat(StringTable.GetString(42766), value, StringTable.GetString(8428)));
                }
            }
        }

        private sealed class BridgeContext
        {
            public JObject data;
            public JsonCallbackBridge Owner;

            /// <summary>
            /// Sends data through the form's request method, sets holder.success when the flag
            /// field reads false, and queues holder.Run on the UI thread. A reply that is not a
            /// JSON object ends the method silently.
            /// </summary>
            internal void RequestWithRetry()
            {
                try
                {
                    // The holder carries the outcome and a back-reference to this context, so Run
                    // can act later on the UI thread.
                    ResultHolder holder = new ResultHolder();
                    holder.Context = this;
                    holder.success = false;
                    frmSetting form = (frmSetting)Owner.hostForm;
                    string response = form.WeChatWbHttpRequest(StringTable.GetString(135794), data, "");
                    JObject result = JsonConvert.DeserializeObject(response) as JObject;
                    if (result == null)
                    {
                        return;
                    }
                    if (!CheckData.Check_Bool(result[StringTable.GetString(27432)]))
                    {
                        holder.success = true;
                    }
                    if (!form.IsHandleCreated || form.IsDisposed)
                    {
                        return;
                    }
                    // BeginInvoke returns at once. Run executes on the form's UI thread with the
                    // success value set above.
                    form.BeginInvoke(new Action(holder.Run));
                }
                catch (Exception err)
                {
                    LogHelper.Log(StringTable.GetString(153472) + err.ToString());
                }
            }
        }

        private sealed partial class ResultHolder
        {
            /// <summary>
            /// Written on the worker thread before BeginInvoke and read when Run executes.
            /// </summary>
            public bool success;
            public BridgeContext Context;
        }
    }
}
