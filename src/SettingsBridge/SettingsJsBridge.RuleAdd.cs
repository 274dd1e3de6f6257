/*
 * Connects two settings actions in the embedded Chromium page to a remote service.
 * ReplyRuleRequest and StatusRequest each send their JSON data through the settings form's
 * WeChat_Token_WbHttpRequest and parse the reply. If the form still has a live window handle, they
 * queue a result object's Apply onto the form's UI thread. ReplyRuleResult.Apply and apj.Apply
 * read flags from the reply and answer the page with script built from a looked-up prefix, a text
 * and a suffix; ReplyRuleResult can also prepend the returned rule to the owner's SoZmlJEpwgB list
 * and pass it to a named frame. If the reply is not a JSON object, the owner callbacks yCHmlorHRPD
 * or QuImlmfSFrJ run instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Chromium;
using Chromium.WebBrowser;
using Net.HtmlUI;
using WCClient.Forms;
using WCClient.Code.Common;
using WCClient.Code.Models;

namespace SettingsBridge
{
    internal partial class SettingsJsBridge : Chromium.WebBrowser.JSObject
    {
        private sealed partial class ape
        {
            /// <summary>
            /// Static helpers that cast object arguments to the form, browser, frame and reply-rule
            /// types and forward one call each. GetChromium treats the form as a WinFormium and
            /// returns its Chromium browser; any other type throws InvalidCastException.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetChromium(object form)
            {
                return ((WinFormium)form).Chromium;
            }

            /// <summary>
            /// Same source as ReplyRuleResult.GetTextA, the text placed between prefix and suffix
            /// when the reply flag is set and the key 27640 value does not match.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetTextA()
            {
                return LN8K0GDVoautjanoaK.ut9Du2WVWKguLglrjN.HoM6G6wN0S();
            }

            /// <summary>
            /// string.Concat treats a null part as empty, so a missing piece shortens the script
            /// instead of throwing.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object Concat3(object first, object second, object third)
            {
                return string.Concat((string)first, (string)second, (string)third);
            }

            /// <summary>
            /// Runs script in the main page through BrowserCore and returns its bool result
            /// unchanged.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static bool ExecuteJavascript(object browser, object script)
            {
                return ((BrowserCore)browser).ExecuteJavascript((string)script);
            }

            /// <summary>
            /// This is the field that ReplyRuleResult.Apply compares with 2 to decide whether a
            /// rule joins the owner's list.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static int GetReplyType(object item)
            {
                return ((ReplyRuleItem)item).replytype;
            }

            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static long GetReplyId(object item)
            {
                return ((ReplyRuleItem)item).id;
            }

            /// <summary>
            /// Removes one entry and shifts later entries down by one; an index below zero or not
            /// less than GetReplyCount throws ArgumentOutOfRangeException.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void RemoveReplyAt(object list, int index)
            {
                ((List<ReplyRuleItem>)list).RemoveAt(index);
            }

            /// <summary>
            /// One more than the highest index RemoveReplyAt accepts; zero for an empty list.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static int GetReplyCount(object list)
            {
                return ((List<ReplyRuleItem>)list).Count;
            }

            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetTextB()
            {
                return LN8K0GDVoautjanoaK.ut9Du2WVWKguLglrjN.aYQJLogsEj();
            }

            /// <summary>
            /// Unwraps the CfxBrowser behind the BrowserCore so a frame can be looked up on it by
            /// name.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetBrowser(object browser)
            {
                return ((BrowserCore)browser).Browser;
            }

            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetFrame(object browser, object name)
            {
                return ((CfxBrowser)browser).GetFrame((string)name);
            }

            /// <summary>
            /// Runs script inside the given frame rather than the main document, and returns no
            /// success flag, unlike ExecuteJavascript.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void ExecuteFrameJavaScript(object frame, object script)
            {
                ((CfxFrame)frame).ExecuteJavaScript((string)script);
            }
        }

        /// <summary>
        /// Carries one reply-rule request: data is the JSON body sent to the service, and owner
        /// gives access to the form in cqGmlQ9xE9S, the fallback callback and the rule list Apply
        /// changes. Both fields must be set before Execute runs.
        /// </summary>
        private sealed class ReplyRuleRequest
        {
            /// <summary>
            /// Passed unchanged as the second argument of WeChat_Token_WbHttpRequest.
            /// </summary>
            public JObject data;

            /// <summary>
            /// Execute reaches the form only through owner.cqGmlQ9xE9S, casting it to frmSetting
            /// for the request and to Control for the thread checks.
            /// </summary>
            public SettingsJsBridge owner;

            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public ReplyRuleRequest()
            {
                InitializeRuntime();
                z7IIjTVzEYTXOZ22T1P4(this);
            }

            /// <summary>
            /// Makes the service call synchronously on the calling thread and changes no page state
            /// itself. All UI work is posted to the form's thread through BeginInvoke, so Execute
            /// returns as soon as a delegate is queued.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal void Execute()
            {
                try
                {
                    string a = ((frmSetting)owner.cqGmlQ9xE9S).WeChat_Token_WbHttpRequest((string)GetString(152994), data, "");
                    // A reply equal to the string under id 27596 ends the request silently, with
                    // no page update and no callback. string.Compare returns 0 for equal text, and
                    // two nulls also count as equal.
                    bool changed = CompareStrings(GetString(27596), a) != 0;
                    if (!changed)
                    {
                        return;
                    }
                    ReplyRuleResult result = new ReplyRuleResult();
                    result.request = this;
                    // DeserializeObject gives a JObject only for a JSON object. An array or a bare
                    // value such as 5 makes the as-cast yield null, which selects the owner
                    // callback below. Malformed text throws and is logged by the catch.
                    result.jobj = ParseJson(a) as JObject;
                    // BeginInvoke needs a created handle, so if the form was closed during the
                    // request, neither Apply nor the callback is queued.
                    bool unavailable = !IsHandleCreated(owner.cqGmlQ9xE9S) || IsDisposed(owner.cqGmlQ9xE9S);
                    if (unavailable)
                    {
                        return;
                    }
                    // yCHmlorHRPD runs in place of Apply when the reply cannot be read as an
                    // object.
                    if (result.jobj == null)
                    {
                        BeginInvoke(owner.cqGmlQ9xE9S, new Action(owner.yCHmlorHRPD));
                    }
                    else
                    {
                        BeginInvoke(owner.cqGmlQ9xE9S, new Action(result.Apply));
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions are not rethrown; the log line is the looked-up prefix followed
                    // by the full exception text, stack trace included.
                    Log(Concat2(GetString(154248), ex.ToString()));
                }
            }

            /// <summary>
            /// Every constructor in this file calls this before its per-instance call.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void InitializeRuntime()
            {
                xH9tvwxJnsDCtkH0Lky.o10EGHx5vXlCcljxNex.S2w9VvgzN5M4q();
            }

            /// <summary>
            /// Returns the text stored under a numeric id. The request target, the reply keys
            /// 27622, 27640 and 27676, the log prefixes and all script pieces here come from it.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetString(int id)
            {
                return s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(id);
            }

            /// <summary>
            /// Culture-sensitive comparison: 0 means equal, and null sorts before any string.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static int CompareStrings(object first, object second)
            {
                return string.Compare((string)first, (string)second);
            }

            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object ParseJson(object text)
            {
                return JsonConvert.DeserializeObject((string)text);
            }

            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static bool IsHandleCreated(object control)
            {
                return ((Control)control).IsHandleCreated;
            }

            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static bool IsDisposed(object control)
            {
                return ((Control)control).IsDisposed;
            }

            /// <summary>
            /// Queues the delegate on the thread that owns the control's handle and returns without
            /// waiting. Apply or the callback therefore runs after Execute has finished.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object BeginInvoke(object control, object method)
            {
                return ((Control)control).BeginInvoke((Delegate)method);
            }

            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object Concat2(object first, object second)
            {
                return string.Concat((string)first, (string)second);
            }

            /// <summary>
            /// Execute's only error report goes through here to LogHelper.Log.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void Log(object message)
            {
                LogHelper.Log((string)message);
            }
        }

        /// <summary>
        /// Applies a parsed ReplyRuleRequest reply on the UI thread. Apply runs after Execute's try
        /// block has ended, so an exception it throws is not caught or logged there.
        /// </summary>
        private sealed class ReplyRuleResult
        {
            /// <summary>
            /// Never null when Apply runs, because Execute queues Apply only for a non-null
            /// JObject.
            /// </summary>
            public JObject jobj;

            /// <summary>
            /// Used only to reach request.owner, which supplies the form, its browser and the rule
            /// list.
            /// </summary>
            public ReplyRuleRequest request;

            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public ReplyRuleResult()
            {
                InitializeRuntime();
                mi2SXJVz0eA64ZeKTKuU(this);
            }

            /// <summary>
            /// Has two outcomes. If the flag under key 27622 is true, one main-page script is run
            /// and nothing else changes. Otherwise the value under 27676 is read as a ReplyRuleItem
            /// and may be prepended to the owner's list, and both the page and a named frame
            /// receive scripts.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal void Apply()
            {
                // The raw token is passed to CheckData.Check_Bool; it is null when the key is
                // absent.
                bool flag = CheckBool(GetValue(jobj, GetString(27622)));
                if (flag)
                {
                    // The value under 27640 is turned to text and compared exactly with id 207526:
                    // a match picks GetTextC, and anything else picks GetTextA. A missing key
                    // makes ToString throw NullReferenceException.
                    bool matches = StringEquals(GetValue(jobj, GetString(27640)).ToString(), GetString(207526));
                    if (matches)
                    {
                        ExecuteJavascript(GetChromium(request.owner.cqGmlQ9xE9S), Concat3(GetString(43056), GetTextC(), GetString(8526)));
                    }
                    else
                    {
                        ExecuteJavascript(GetChromium(request.owner.cqGmlQ9xE9S), Concat3(GetString(43056), GetTextA(), GetString(8526)));
                    }
                    return;
                }
                // JValue.ToString gives a string token's raw content, and an object token becomes
                // its JSON text, so both a nested object and an object sent as a string
                // deserialize here. A missing key throws first.
                ReplyRuleItem replyRuleItem = Newtonsoft.Json.JsonConvert.DeserializeObject<ReplyRuleItem>(GetValue(jobj, GetString(27676)).ToString());
                // Only a rule with replytype 2 is added, and it goes first. With the list [A, B]
                // and new rule N, the result is a new list [N, A, B] that replaces the owner's
                // reference; the old list is not changed in place.
                if (replyRuleItem != null && GetReplyType(replyRuleItem) == 2)
                {
                    List<ReplyRuleItem> list = new List<ReplyRuleItem>();
                    list.Add(replyRuleItem);
                    request.owner.SoZmlJEpwgB = System.Linq.Enumerable.ToList<ReplyRuleItem>(System.Linq.Enumerable.Concat<ReplyRuleItem>((System.Collections.Generic.IEnumerable<ReplyRuleItem>)list, (System.Collections.Generic.IEnumerable<ReplyRuleItem>)request.owner.SoZmlJEpwgB));
                }
                // These two scripts run whether or not the rule was added: first in the main page,
                // then in the frame named by id 19246.
                ExecuteJavascript(GetChromium(request.owner.cqGmlQ9xE9S), Concat3(GetString(119420), GetTextD(), GetString(8526)));
                // The frame script embeds the same 27676 value as compact JSON, between prefix
                // 425010 and suffix 702.
                ExecuteFrameJavaScript(GetFrame(GetBrowser(GetChromium(request.owner.cqGmlQ9xE9S)), GetString(19246)), Concat3(GetString(425010), ToScriptLiteral(GetValue(jobj, GetString(27676))), GetString(702)));
            }

            /// <summary>
            /// Turns the reply value into one line of JSON for splicing into script. A string token
            /// is parsed first, so the string {"id":5} becomes the object {"id":5} rather than a
            /// quoted string. A string that is not valid JSON makes JToken.Parse throw, and a null
            /// value fails at the Type check.
            /// </summary>
            private static string ToScriptLiteral(object value)
            {
                JToken token = (JToken)value;
                if (token.Type == JTokenType.String)
                {
                    token = JToken.Parse((string)token);
                }
                return token.ToString(Newtonsoft.Json.Formatting.None);
            }

            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void InitializeRuntime()
            {
                xH9tvwxJnsDCtkH0Lky.o10EGHx5vXlCcljxNex.S2w9VvgzN5M4q();
            }

            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetString(int id)
            {
                return s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(id);
            }

            /// <summary>
            /// JObject's string indexer returns null for a missing key instead of throwing, so the
            /// failure surfaces in whatever the caller does next.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetValue(object json, object key)
            {
                return ((JObject)json)[(string)key];
            }

            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static bool CheckBool(object value)
            {
                return CheckData.Check_Bool(value);
            }

            /// <summary>
            /// Ordinal, case-sensitive comparison; null equals only null.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static bool StringEquals(object first, object second)
            {
                return (string)first == (string)second;
            }

            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetChromium(object form)
            {
                return ((WinFormium)form).Chromium;
            }

            /// <summary>
            /// Text for the script when the 27640 value matches id 207526.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetTextC()
            {
                return LN8K0GDVoautjanoaK.ut9Du2WVWKguLglrjN.zNtJK8jiJJ();
            }

            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object Concat3(object first, object second, object third)
            {
                return string.Concat((string)first, (string)second, (string)third);
            }

            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static bool ExecuteJavascript(object browser, object script)
            {
                return ((BrowserCore)browser).ExecuteJavascript((string)script);
            }

            /// <summary>
            /// Text for the script when the 27640 value does not match.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetTextA()
            {
                return LN8K0GDVoautjanoaK.ut9Du2WVWKguLglrjN.HoM6G6wN0S();
            }

            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static int GetReplyType(object item)
            {
                return ((ReplyRuleItem)item).replytype;
            }

            /// <summary>
            /// Middle of the main-page script on the rule path, the same path that updates the
            /// frame.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetTextD()
            {
                return LN8K0GDVoautjanoaK.ut9Du2WVWKguLglrjN.sp26HBaKm5();
            }

            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetBrowser(object browser)
            {
                return ((BrowserCore)browser).Browser;
            }

            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetFrame(object browser, object name)
            {
                return ((CfxBrowser)browser).GetFrame((string)name);
            }

            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void ExecuteFrameJavaScript(object frame, object script)
            {
                ((CfxFrame)frame).ExecuteJavaScript((string)script);
            }
        }

        /// <summary>
        /// Follows the same flow as ReplyRuleRequest, with four differences: request target id
        /// 152960, apj as the result type, QuImlmfSFrJ as the fallback for a non-object reply, and
        /// its own log prefix. data and owner must be set before Execute runs.
        /// </summary>
        private sealed class StatusRequest
        {
            public JObject data;

            public SettingsJsBridge owner;

            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public StatusRequest()
            {
                InitializeRuntime();
                qOm6ZfVzYGoNoSoc556Z(this);
            }

            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal void Execute()
            {
                try
                {
                    // The call is synchronous; Execute does no page work itself and leaves all of
                    // it to the UI thread.
                    string a = ((frmSetting)owner.cqGmlQ9xE9S).WeChat_Token_WbHttpRequest((string)GetString(152960), data, "");
                    // The same sentinel reply, id 27596, as ReplyRuleRequest stops here with
                    // nothing shown.
                    bool changed = CompareStrings(GetString(27596), a) != 0;
                    if (!changed)
                    {
                        return;
                    }
                    apj result = new apj();
                    result.request = this;
                    result.jobj = ParseJson(a) as JObject;
                    // When the form is closed, the fallback is skipped as well, so neither outcome
                    // reaches the page.
                    bool unavailable = !IsHandleCreated(owner.cqGmlQ9xE9S) || IsDisposed(owner.cqGmlQ9xE9S);
                    if (unavailable)
                    {
                        return;
                    }
                    if (result.jobj == null)
                    {
                        BeginInvoke(owner.cqGmlQ9xE9S, new Action(owner.QuImlmfSFrJ));
                    }
                    else
                    {
                        BeginInvoke(owner.cqGmlQ9xE9S, new Action(result.Apply));
                    }
                }
                catch (Exception ex)
                {
                    // The failure is logged under its own prefix, so it can be told apart from
                    // reply-rule failures.
                    Log(Concat2(GetString(154310), ex.ToString()));
                }
            }

            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void InitializeRuntime()
            {
                xH9tvwxJnsDCtkH0Lky.o10EGHx5vXlCcljxNex.S2w9VvgzN5M4q();
            }

            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetString(int id)
            {
                return s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(id);
            }

            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static int CompareStrings(object first, object second)
            {
                return string.Compare((string)first, (string)second);
            }

            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object ParseJson(object text)
            {
                return JsonConvert.DeserializeObject((string)text);
            }

            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static bool IsHandleCreated(object control)
            {
                return ((Control)control).IsHandleCreated;
            }

            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static bool IsDisposed(object control)
            {
                return ((Control)control).IsDisposed;
            }

            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object BeginInvoke(object control, object method)
            {
                return ((Control)control).BeginInvoke((Delegate)method);
            }

            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object Concat2(object first, object second)
            {
                return string.Concat((string)first, (string)second);
            }

            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void Log(object message)
            {
                LogHelper.Log((string)message);
            }
        }

        private sealed partial class apj
        {
            /// <summary>
            /// Never null when Apply runs, because StatusRequest queues Apply only for a non-null
            /// JObject. Unlike ReplyRuleResult, apj reads only the flag and stores no rule.
            /// </summary>
            public JObject jobj;

            /// <summary>
            /// Leads back through request.owner to the form passed to every call in Apply.
            /// </summary>
            public StatusRequest request;

            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public apj()
            {
                InitializeRuntime();
                h2RgNJa87GsS5roIefPU(this);
            }

            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal void Apply()
            {
                // The flag under key 27622 picks between two prefix ids, 43056 when true and
                // 119420 when false, each followed by its own text and suffix 8526. These are the
                // same prefix and suffix pairs ReplyRuleResult uses for its flag-true and
                // rule-path main-page scripts.
                bool flag = tGkEfVa8okm6QR7wvknB(GetValue(jobj, GetString(27622)));
                if (flag)
                {
                    dxDXsOa8L5WHlQBW5u8y(CYkQQma8MUvjVqBCJmuU(request.owner.cqGmlQ9xE9S), JsUspka8aqEgCcZ5ldLO(GetString(43056), Y9kc2oa8VOqsGx30fRbL(), GetString(8526)));
                }
                else
                {
                    dxDXsOa8L5WHlQBW5u8y(CYkQQma8MUvjVqBCJmuU(request.owner.cqGmlQ9xE9S), JsUspka8aqEgCcZ5ldLO(GetString(119420), kgGybka8RM3Ubtjsm9gm(), GetString(8526)));
                }
            }

            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void InitializeRuntime()
            {
                xH9tvwxJnsDCtkH0Lky.o10EGHx5vXlCcljxNex.S2w9VvgzN5M4q();
            }

            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetString(int id)
            {
                return s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(id);
            }

            /// <summary>
            /// Returns null for a missing key, and that null is what the flag check then receives.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetValue(object json, object key)
            {
                return ((JObject)json)[(string)key];
            }
        }
    }
}
