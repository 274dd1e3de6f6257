/*
 * Builds JavaScript calls that push the results of HTTP requests into a page in the Chromium
 * browser hosted by the form. apk.fbg posts data through WeChat_Token_WbHttpRequest and parses the
 * JSON reply. It splits the returned ReplyRuleItem list by replytype, keeps the type-2 rules on
 * the bridge's SoZmlJEpwgB field, and sends the first page of ten plus paging totals to a named
 * frame. apm.fbk posts through WeChatWbHttpRequest, records the outcome on a new apn object and
 * queues that object's fbm on the form's thread with BeginInvoke. apl.fbi runs one of two scripts
 * depending on its success flag, and strings taken from replies pass through EscapeScriptText
 * before they are spliced into script.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code.Common;
using WCClient.Code.Models;
using WCClient.Forms;

namespace SettingsBridge
{
    internal partial class SettingsJsBridge : Chromium.WebBrowser.JSObject
    {
        private static string EscapeScriptText(string value)
        {
            // Null and empty input are returned unchanged, so null stays null; string.Concat later
            // treats that null as empty text.
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }
            // The capacity equals the input length, which is the exact output size only when no
            // character needs escaping; any escape makes the builder grow.
            StringBuilder sb = new StringBuilder(value.Length);
            foreach (char c in value)
            {
                switch (c)
                {
                    // Because each character is examined once, an input that already holds the two
                    // characters backslash and n becomes \\n, which a script reads back as those
                    // same two characters.
                    case '\\': sb.Append("\\\\"); break;
                    case '\'': sb.Append("\\'"); break;
                    case '"': sb.Append("\\\""); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\n': sb.Append("\\n"); break;
                    default:
                        if (c < ' ' || c == '<' || c == '>' || c == '`' || c == '$' || c == '\u2028' || c == '\u2029')
                        {
                            sb.Append("\\u").Append(((int)c).ToString("x4"));
                        }
                        else
                        {
                            sb.Append(c);
                        }
                        break;
                }
            }
            return sb.ToString();
        }

        private sealed partial class apj
        {
            /// <summary>
            /// Each apj helper wraps one call behind object-typed parameters. A caller must pass
            /// the exact runtime type that the cast expects, or an InvalidCastException is thrown.
            /// This helper forwards to CheckData.Check_Bool.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static bool tGkEfVa8okm6QR7wvknB(object a)
            {
                return CheckData.Check_Bool(a);
            }
            /// <summary>
            /// Reads the Chromium browser core from a WinFormium form.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object CYkQQma8MUvjVqBCJmuU(object a)
            {
                return ((Net.HtmlUI.WinFormium)a).Chromium;
            }
            /// <summary>
            /// Makes the same static call as apl.GetScriptValue.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object Y9kc2oa8VOqsGx30fRbL()
            {
                return LN8K0GDVoautjanoaK.ut9Du2WVWKguLglrjN.HoM6G6wN0S();
            }
            /// <summary>
            /// Joins three strings, and any null part counts as empty in string.Concat.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object JsUspka8aqEgCcZ5ldLO(object a, object b, object c)
            {
                return string.Concat((string)a, (string)b, (string)c);
            }
            /// <summary>
            /// Runs script on the whole browser core rather than on a named frame, and returns the
            /// bool that ExecuteJavascript reports.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static bool dxDXsOa8L5WHlQBW5u8y(object a, object b)
            {
                return ((Chromium.WebBrowser.BrowserCore)a).ExecuteJavascript((string)b);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object kgGybka8RM3Ubtjsm9gm()
            {
                return LN8K0GDVoautjanoaK.ut9Du2WVWKguLglrjN.KshArHIhaI();
            }
        }

        private sealed partial class apk
        {
            /// <summary>
            /// The request payload is passed unchanged to WeChat_Token_WbHttpRequest, so it must be
            /// set before fbg runs.
            /// </summary>
            public JObject data;
            /// <summary>
            /// This is the owning bridge; fbg reads its cqGmlQ9xE9S form and replaces its
            /// SoZmlJEpwgB list.
            /// </summary>
            public SettingsJsBridge fbf;

            /// <summary>
            /// InitializeRuntime runs first, and only then is the new instance handed to
            /// mb0t87a8JjEg2nZXOoYm.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public apk()
            {
                InitializeRuntime();
                mb0t87a8JjEg2nZXOoYm(this);
            }
            /// <summary>
            /// Performs the request and, when the reply's flag reads false, turns the returned
            /// rules into a paged JSON object and runs it through a script in a named frame. Any
            /// exception raised along the way is caught and written to the log, so the caller never
            /// sees a failure.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal void fbg()
            {
                try
                {
                    // cqGmlQ9xE9S must be a frmSetting for this cast to succeed, and the third
                    // argument is always empty here.
                    string returnStr = ((frmSetting)fbf.cqGmlQ9xE9S).WeChat_Token_WbHttpRequest((string)GetString(152930), data, "");
                    bool isReplyRuleItemNull = false;
                    JObject jData = null;
                    string Customer_Access_Key = string.Empty;

                    // A reply equal to the looked-up string skips all further work and makes no UI
                    // call. string.Compare returns 0 only when the two strings are equal under
                    // current-culture rules.
                    if (CompareStrings(GetString(27596), returnStr) != 0)
                    {
                        // DeserializeObject yields a JArray or a JValue for text that is not an
                        // object, and the as-cast turns those into null.
                        jData = DeserializeJson(returnStr) as JObject;
                        if (jData == null)
                        {
                            // When the reply is not a JSON object, S9dml9LHq8y is queued on the
                            // form's thread by BeginInvoke and the method ends without waiting for
                            // it.
                            InvokeOnForm(fbf.cqGmlQ9xE9S, new Action(fbf.S9dml9LHq8y));
                            return;
                        }
                        // The flag is inverted into isReplyRuleItemNull. Only a false flag leads
                        // to the rule rendering below, while a true flag just reads the item under
                        // the access-key name.
                        if (!CheckBool(GetItem(jData, GetString(27622))))
                        {
                            isReplyRuleItemNull = true;
                        }
                        else
                        {
                            Customer_Access_Key = (string)CheckString(GetItem(jData, GetString(27640)));
                        }
                        // Stops before touching the browser if the form has no window handle yet
                        // or has already been disposed.
                        if (!IsHandleCreated(fbf.cqGmlQ9xE9S) || IsDisposed(fbf.cqGmlQ9xE9S)) return;

                        if (isReplyRuleItemNull)
                        {
                            JObject jsonData = new JObject();
                            // The item holds JSON text that is parsed a second time. If the item
                            // is absent, GetItem returns null and ToString throws into the catch.
                            // A result that is not an object leaves jsonData null, and then
                            // nothing is sent.
                            jsonData = DeserializeJson(GetItem(jData, GetString(162012)).ToString()) as JObject;
                            if (jsonData != null)
                            {
                                // These three values are the only reply strings that reach the
                                // script as quoted text, and each one is escaped before it is
                                // spliced in.
                                string firstValue = (string)CheckString(GetItem(jsonData, GetString(192796)));
                                string secondValue = (string)CheckString(GetItem(jsonData, GetString(159222)));
                                string thirdValue = (string)CheckString(GetItem(jsonData, GetString(425072)));
                                JObject ruleData = new JObject();
                                List<ReplyRuleItem> firstTypeRules = new List<ReplyRuleItem>();
                                // The bridge's type-2 list is replaced rather than appended to, so
                                // each call discards the rules kept by the previous one.
                                fbf.SoZmlJEpwgB = new List<ReplyRuleItem>();
                                List<ReplyRuleItem> thirdTypeRules = new List<ReplyRuleItem>();
                                // The rules come from a different item of the outer reply. If that
                                // item is a JSON null, the list is null and the foreach throws
                                // into the catch.
                                List<ReplyRuleItem> allRules = JsonConvert.
                                  DeserializeObject<List<ReplyRuleItem>>
                                   (GetItem(jData, GetString(27676)).
                                   ToString());
                                foreach (ReplyRuleItem item in allRules)
                                {
                                    // An item whose replytype is not 1, 2 or 3 falls through the
                                    // switch and is dropped from every list.
                                    switch (GetReplyType(item))
                                    {
                                        case 1:
                                            firstTypeRules.Add(item);
                                            break;
                                        case 2:
                                            fbf.SoZmlJEpwgB.Add(item);
                                            break;
                                        case 3:
                                            thirdTypeRules.Add(item);
                                            break;
                                    }
                                }
                                // Skip and Take are lazy, so the page is read only when ToToken
                                // serializes it below, after the list is complete. With fewer than
                                // ten type-2 rules, the page holds all of them.
                                IEnumerable<ReplyRuleItem> firstPage = fbf.SoZmlJEpwgB.Skip(0).Take(10);
                                // JObject.Add throws if a property name already exists, so all
                                // seven looked-up names added to ruleData must be distinct.
                                AddProperty(ruleData, GetString(425100), ToToken(firstTypeRules));
                                AddProperty(ruleData, GetString(425114), ToToken(firstPage));
                                AddProperty(ruleData, GetString(425128), ToToken(thirdTypeRules));
                                int totalCount = CountItems(fbf.SoZmlJEpwgB);
                                // The page count is the total divided by ten, rounded up. For
                                // example, 23 rules give 2.3, which rounds up to 3; 20 rules give
                                // exactly 2; and 0 rules give 0 pages.
                                int totalPage = (int)(Ceiling((double)(totalCount / 10d)));
                                // The page index starts at 1 and the page size is fixed at 10,
                                // which matches the Take(10) above.
                                AddProperty(ruleData, GetString(12722), IntToToken(1));
                                AddProperty(ruleData, GetString(12742), IntToToken(10));
                                AddProperty(ruleData, GetString(12778), IntToToken(totalPage));
                                AddProperty(ruleData, GetString(12800), IntToToken(totalCount));
                                // The frame is found by a looked-up name, reached through
                                // WinFormium.Chromium and then BrowserCore.Browser.
                                var frame = GetFrame(GetBrowser(GetChromium(fbf.cqGmlQ9xE9S)), GetString(19246));
                                // The script is a prefix, then the rule object as JSON text, then
                                // the three escaped values separated by the same looked-up string,
                                // then a suffix. ruleData goes in as its indented ToString text,
                                // without EscapeScriptText.
                                ExecuteFrameScript(frame, ConcatAll(
                                    new string[]
                                    {
                                    (string)GetString(425142),ruleData.ToString(),
                                    (string)GetString(404250),
                                    EscapeScriptText(firstValue),
                                    (string)GetString(9674),
                                    EscapeScriptText(secondValue),
                                    (string)GetString(9674),
                                    EscapeScriptText(thirdValue),
                                    (string)GetString(8526)}));

                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The logged message is a looked-up prefix followed by the full exception
                    // text, including its stack trace.
                    Log(ConcatStrings(GetString(154386), ex.ToString()));
                }
            }
            /// <summary>
            /// A static setup call that the constructor makes before any other work.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void InitializeRuntime()
            {
                xH9tvwxJnsDCtkH0Lky.o10EGHx5vXlCcljxNex.S2w9VvgzN5M4q();
            }
            /// <summary>
            /// Resolves an integer key through I39m704EPVs. Callers cast the result to string, so
            /// it must be a string or null.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetString(int a)
            {
                return s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(a);
            }
            /// <summary>
            /// Uses a current-culture comparison: 0 means equal, and null sorts before any non-null
            /// string.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static int CompareStrings(object a, object b)
            {
                return string.Compare((string)a, (string)b);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object DeserializeJson(object a)
            {
                return JsonConvert.DeserializeObject((string)a);
            }
            /// <summary>
            /// BeginInvoke queues the delegate on the thread that owns the control's handle and
            /// returns at once.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object InvokeOnForm(object a, object b)
            {
                return ((Control)a).BeginInvoke(
                  (Delegate)b
                  );
            }
            /// <summary>
            /// The JObject indexer returns null for a missing name rather than throwing.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetItem(object a, object b)
            {
                return ((JObject)a)[(string)b];
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static bool CheckBool(object a)
            {
                return CheckData.Check_Bool(a);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object CheckString(object a)
            {
                return CheckData.Check_String(a);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static bool IsHandleCreated(object a)
            {
                return ((Control)a).IsHandleCreated;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static bool IsDisposed(object a)
            {
                return ((Control)a).IsDisposed;
            }
            /// <summary>
            /// Reads replytype, the key the switch in fbg uses to sort each rule.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static int GetReplyType(object a)
            {
                return ((ReplyRuleItem)a).replytype;
            }
            /// <summary>
            /// JToken.FromObject serializes through the default JsonSerializer. For the lazy page,
            /// this is the moment its enumeration runs.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object ToToken(object a)
            {
                return JToken.FromObject(a);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void AddProperty(object a, object b, object c)
            {
                ((JObject)a).Add((string)b, (JToken)c);
            }
            /// <summary>
            /// The cast needs a List of ReplyRuleItem, and fbg passes SoZmlJEpwgB.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static int CountItems(object a)
            {
                return ((List<ReplyRuleItem>)a).Count;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static double Ceiling(double a)
            {
                return Math.Ceiling(a);
            }
            /// <summary>
            /// The implicit int-to-JToken conversion produces an integer JValue.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object IntToToken(int a)
            {
                return (JToken)(a);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetChromium(object a)
            {
                return ((Net.HtmlUI.WinFormium)a).Chromium;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetBrowser(object a)
            {
                return ((Chromium.WebBrowser.BrowserCore)a).Browser;
            }
            /// <summary>
            /// CfxBrowser.GetFrame looks up a frame by its name.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetFrame(object a, object b)
            {
                return ((Chromium.CfxBrowser)a).GetFrame((string)b);
            }
            /// <summary>
            /// Joins the array in order, and null elements count as empty.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object ConcatAll(object a)
            {
                return string.Concat((string[])a);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void ExecuteFrameScript(object a, object b)
            {
                ((Chromium.CfxFrame)a).ExecuteJavaScript((string)b);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object ConcatStrings(object a, object b)
            {
                return string.Concat((string)a, (string)b);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void Log(object a)
            {
                LogHelper.Log((string)a);
            }
        }

        private sealed partial class apl
        {
            /// <summary>
            /// Chooses which of the two scripts fbi runs, so it must be set before fbi is called.
            /// </summary>
            public bool success;
            /// <summary>
            /// The reply object whose access-key item is read when success is true.
            /// </summary>
            public JObject jData;
            /// <summary>
            /// The bridge whose cqGmlQ9xE9S form hosts the browser that both branches target.
            /// </summary>
            public SettingsJsBridge fbh;

            /// <summary>
            /// As in apk, InitializeRuntime runs before the instance is passed to
            /// UB6ZtCa89VBUTfsu6m32.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public apl()
            {
                InitializeRuntime();
                UB6ZtCa89VBUTfsu6m32(this);
            }
            /// <summary>
            /// On success, runs a prefix, the escaped access-key string and a suffix in the named
            /// frame. Otherwise, splices the result of GetScriptValue between two looked-up strings
            /// and runs it on the whole browser core. The method has no try/catch, so a failed cast
            /// or lookup propagates to whoever invoked it.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal void fbi()
            {
                if (success)
                {
                    ExecuteFrameScript(GetFrame(GetBrowser(GetChromium(fbh.cqGmlQ9xE9S)), GetString(19246)), ConcatStrings(GetString(425190), EscapeScriptText((string)CheckString(GetItem(jData, GetString(27640)))), GetString(702)));
                }
                else
                {
                    string b = (string)GetScriptValue();
                    // Unlike the success branch, this one goes through
                    // BrowserCore.ExecuteJavascript and targets no named frame.
                    ExecuteScript(GetChromium(fbh.cqGmlQ9xE9S), ConcatStrings(GetString(43056), b, GetString(8526)));
                }
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void InitializeRuntime()
            {
                xH9tvwxJnsDCtkH0Lky.o10EGHx5vXlCcljxNex.S2w9VvgzN5M4q();
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetChromium(object a)
            {
                return ((Net.HtmlUI.WinFormium)a).Chromium;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetBrowser(object a)
            {
                return ((Chromium.WebBrowser.BrowserCore)a).Browser;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetString(int a)
            {
                return s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(a);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetFrame(object a, object b)
            {
                return ((Chromium.CfxBrowser)a).GetFrame((string)b);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetItem(object a, object b)
            {
                return ((JObject)a)[(string)b];
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object CheckString(object a)
            {
                return CheckData.Check_String(a);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object ConcatStrings(object a, object b, object c)
            {
                return string.Concat((string)a, (string)b, (string)c);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void ExecuteFrameScript(object a, object b)
            {
                ((Chromium.CfxFrame)a).ExecuteJavaScript((string)b);
            }
            /// <summary>
            /// Makes the same static call as apj.Y9kc2oa8VOqsGx30fRbL.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetScriptValue()
            {
                return LN8K0GDVoautjanoaK.ut9Du2WVWKguLglrjN.HoM6G6wN0S();
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static bool ExecuteScript(object a, object b)
            {
                return ((Chromium.WebBrowser.BrowserCore)a).ExecuteJavascript((string)b);
            }
        }

        private sealed partial class apm
        {
            /// <summary>
            /// The request payload, passed unchanged to WeChatWbHttpRequest.
            /// </summary>
            public JObject data;
            /// <summary>
            /// The bridge whose form performs the request and receives the queued callback.
            /// </summary>
            public SettingsJsBridge fbj;

            /// <summary>
            /// InitializeRuntime runs first, and then the instance goes to p0ToJta8jOlnCatNFF3F.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public apm()
            {
                InitializeRuntime();
                p0ToJta8jOlnCatNFF3F(this);
            }
            /// <summary>
            /// Sends the request, records the outcome on a fresh apn and posts that apn's fbm to
            /// the form's thread. A reply that is not a JSON object, or a form without a live
            /// handle, ends the method with no callback. Exceptions are logged with a different
            /// looked-up prefix from the one fbg uses.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal void fbk()
            {
                try
                {
                    // A new apn is created on each call, so the outcome and the link back to this
                    // instance travel with that call's queued callback and no other call shares
                    // the flag.
                    SettingsJsBridge.apn state = new SettingsJsBridge.apn();
                    state.fbl = this;
                    state.success = false;
                    string response = ((frmSetting)fbj.cqGmlQ9xE9S).WeChatWbHttpRequest((string)GetString(136880), data, "");
                    JObject result = null;
                    string accessKey = string.Empty;
                    result = DeserializeJson(response) as JObject;
                    // Unlike fbg, a reply that is not an object returns silently without queuing
                    // any UI call.
                    if (result == null)
                    {
                        return;
                    }
                    // success is set only when the flag reads false, the same inversion fbg uses
                    // to choose its rule path; a true flag leaves success false.
                    if (!CheckBool(GetItem(result, GetString(27622))))
                    {
                        state.success = true;
                    }
                    else
                    {
                        accessKey = (string)CheckString(GetItem(result, GetString(27640)));
                    }
                    // BeginInvoke needs a created window handle, so this check runs before fbm is
                    // queued.
                    if (!IsHandleCreated(fbj.cqGmlQ9xE9S) || IsDisposed(fbj.cqGmlQ9xE9S))
                    {
                        return;
                    }
                    // Queues fbm on the form's thread and returns without waiting for it to run.
                    InvokeOnForm(fbj.cqGmlQ9xE9S, new Action(state.fbm));
                }
                catch (Exception ex)
                {
                    // The logged message is a looked-up prefix followed by the full exception
                    // text.
                    Log(ConcatStrings(GetString(154532), ex.ToString()));
                }
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void InitializeRuntime()
            {
                xH9tvwxJnsDCtkH0Lky.o10EGHx5vXlCcljxNex.S2w9VvgzN5M4q();
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetString(int a)
            {
                return s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(a);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object DeserializeJson(object a)
            {
                return JsonConvert.DeserializeObject((string)a);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetItem(object a, object b)
            {
                return ((JObject)a)[(string)b];
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static bool CheckBool(object a)
            {
                return CheckData.Check_Bool(a);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object CheckString(object a)
            {
                return CheckData.Check_String(a);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static bool IsHandleCreated(object a)
            {
                return ((Control)a).IsHandleCreated;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static bool IsDisposed(object a)
            {
                return ((Control)a).IsDisposed;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object InvokeOnForm(object a, object b)
            {
                return ((Control)a).BeginInvoke(
                  (Delegate)b
                  );
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object ConcatStrings(object a, object b)
            {
                return string.Concat((string)a, (string)b);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void Log(object a)
            {
                LogHelper.Log((string)a);
            }
        }

        private sealed partial class apn
        {
            /// <summary>
            /// The outcome recorded by fbk; it stays false unless the reply's flag read false.
            /// </summary>
            public bool success;
            /// <summary>
            /// A back-reference to the apm instance that created this object.
            /// </summary>
            public SettingsJsBridge.apm fbl;
        }
    }
}
