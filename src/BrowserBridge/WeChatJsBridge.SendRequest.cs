/*
 * Sends a request from the browser bridge to the host form and reports the outcome back to the
 * page through Chromium scripts. LoadContext.Process performs the request with its JSON data,
 * reads the reply, records success or an error string in a ResultSender, and queues
 * ResultSender.Send onto the UI thread of the host control. Send, like CallbackState2.Execute,
 * builds scripts from string-table pieces around a value from the app context holder. It runs one
 * script on the main browser and, on success, a second in a named frame carrying the request data
 * as compact JSON. Each nested class shown runs the shared bootstrap in its constructor, and its
 * helpers take object arguments and cast them to the expected type.
 */
namespace BrowserBridge
{
    using Chromium;
    using Chromium.WebBrowser;
    using Net.HtmlUI;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Windows.Forms;
    using WCClient.Code.Common;
    using WCClient.Forms;

    internal partial class WeChatJsBridge : JSObject
    {
        private sealed partial class FileUploadRequest2
        {
            public JObject data;
            public OpenFileDialog FileDialog;
            public string filename;
            public string type;
            public WeChatJsBridge Owner;

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public FileUploadRequest2() {
// The constructor runs EnsureInitialized before any field is set, as every constructor in this
// file does.
EnsureInitialized();
            }
        }

        /// <summary>
        /// Execute reads both success and Context, so both must be set before it runs;
        /// Context.Owner.Host must be a WinFormium or the cast in GetChromium throws.
        /// </summary>
        private sealed class CallbackState2
        {
            public bool success;
            public RequestContext2 Context;

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public CallbackState2() {
EnsureInitialized();
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal void Execute() {
if (success)
{
// On success two scripts run in order: first one on the whole browser, built from two string-table
// pieces around the local value, then one in the frame named by another table entry, with
// Context.data serialized between its own prefix and suffix.
ExecuteBrowserScript(GetChromium(Context.Owner.Host), ConcatThree(GetStringResource(109888), GetLocalValue(), GetStringResource(7868)));
RunFrameScript(GetFrameByName(GetMainBrowser(GetChromium(Context.Owner.Host)), GetStringResource(16998)), ConcatThree(GetStringResource(397010), SerializeJson(Context.data, Formatting.None), GetStringResource(500)));
}
else
{
// On failure only one script runs, with the same suffix entry as the success case but a different
// prefix and the pending value in the middle.
ExecuteBrowserScript(GetChromium(Context.Owner.Host), ConcatThree(GetStringResource(40136), GetPendingValue(), GetStringResource(7868)));
}
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void EnsureInitialized() {
AppInitializer.Bootstrap.fl2LcHQzOO1tK();
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetChromium(object a) {
// Casts the host to WinFormium; a host of any other type throws InvalidCastException.
return ((WinFormium)a).Chromium;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetStringResource(int a) {
return StringResources.StringTable.uh64Pyi0bfp(a);
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetLocalValue() {
return AppContextHolder.ckoHg1SnKbxCSY1XYd.OO9CYaYHNw();
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object ConcatThree(object a, object b, object c) {
// A null part casts to a null string and concatenates as empty, so ConcatThree("x", null, "y")
// yields "xy" rather than throwing.
return (string)a + (string)b + (string)c;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static bool ExecuteBrowserScript(object a, object b) {
// The boolean result from ExecuteJavascript is ignored by every caller in this class.
return ((BrowserCore)a).ExecuteJavascript((string)b);
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetMainBrowser(object a) {
return ((BrowserCore)a).Browser;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetFrameByName(object a, object b) {
return ((CfxBrowser)a).GetFrame((string)b);
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object SerializeJson(object a, Formatting b) {
// Callers pass Formatting.None, so the JSON has no line breaks or indentation and fits inside one
// script statement, e.g. {"a":1}.
return JsonConvert.SerializeObject(a, b);
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void RunFrameScript(object a, object b) {
((CfxFrame)a).ExecuteJavaScript((string)b);
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetPendingValue() {
return AppContextHolder.ckoHg1SnKbxCSY1XYd.btqcqtFPC9();
            }
        }

        /// <summary>
        /// Holds the request body and the bridge whose Host is used three ways: as the form that
        /// sends the request, as the control whose UI thread receives the result, and, through
        /// ResultSender, as the WinFormium whose browser runs the scripts.
        /// </summary>
        private sealed class LoadContext
        {
            public JObject data;
            public WeChatJsBridge Host;

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public LoadContext() {
EnsureInitialized();
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal void Process() {
string returnStr;
JObject jsonObj;
// Any exception from the request, the parsing or the invoke call is caught and logged with a
// table-string prefix, and then no script is run.
try
{
// The sender is created before the request so it can be filled in; if the request throws, it is
// discarded.
ResultSender sender = new ResultSender();
sender.Request = this;
sender.success = false;
// The request runs synchronously on the calling thread, with its first argument taken from the
// string table, data as the body and an empty third argument.
returnStr = ((frmSetting)Host.Host).WeChatWbHttpRequest((string)GetLocalizedString(125682), data, "");
sender.error = string.Empty;
jsonObj = ParseJson(returnStr) as JObject;
// A reply that is not a JSON object, such as a JSON array, or null for empty input, ends the
// method without any script being run.
if (jsonObj == null)
{
return;
}
// When Check_Bool returns false for the first field, the call counts as a success; otherwise the
// error text comes from a second field through Check_String, and success stays false.
if (!IsValidBool(GetJsonField(jsonObj, GetLocalizedString(25248))))
{
sender.success = true;
}
else
{
sender.error = (string)CheckString(GetJsonField(jsonObj, GetLocalizedString(25266)));
}
// BeginInvoke throws if the control has no window handle, so the result is queued only when the
// handle exists and the control is not disposed; otherwise nothing is sent.
if (IsControlHandleCreated(Host.Host) && !IsControlDisposed(Host.Host))
{
// BeginInvoke returns at once; Send later runs on the control's UI thread, where the browser
// scripts are executed.
InvokeOnControl(Host.Host, new Action(sender.Send));
}
}
catch (Exception ex)
{
LogMessage(ConcatStrings(GetLocalizedString(142308), ex.ToString()));
}
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void EnsureInitialized() {
AppInitializer.Bootstrap.fl2LcHQzOO1tK();
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetLocalizedString(int a) {
return StringResources.StringTable.uh64Pyi0bfp(a);
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object ParseJson(object a) {
return JsonConvert.DeserializeObject((string)a);
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetJsonField(object a, object b) {
// The JObject indexer yields null when the key is absent, and that null is what Check_Bool or
// Check_String then receives.
return ((JObject)a)[(string)b];
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static bool IsValidBool(object a) {
return CheckData.Check_Bool(a);
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object CheckString(object a) {
return CheckData.Check_String(a);
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static bool IsControlHandleCreated(object a) {
return ((Control)a).IsHandleCreated;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static bool IsControlDisposed(object a) {
return ((Control)a).IsDisposed;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object InvokeOnControl(object a, object b) {
return ((Control)a).BeginInvoke((Delegate)b);
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object ConcatStrings(object a, object b) {
return (string)a + (string)b;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void LogMessage(object a) {
LogHelper.Log((string)a);
            }
        }

        /// <summary>
        /// Send reads Request.Host.Host as a WinFormium, so the same host object that Process uses
        /// as a form and a control must also be a WinFormium.
        /// </summary>
        private sealed class ResultSender
        {
            public bool success;
            public string error;
            public LoadContext Request;

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public ResultSender() {
EnsureInitialized();
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal void Send() {
// On success the same two-script order as CallbackState2.Execute is used, but the frame script
// starts with a different string-table prefix and carries Request.data.
if (success)
{
ExecuteScript(GetChromiumBrowser(Request.Host.Host), ConcatScriptParts(ResolveStringId(109888), GetSessionValue(), ResolveStringId(7868)));
RunScriptInFrame(GetNamedFrame(GetBrowser(GetChromiumBrowser(Request.Host.Host)), ResolveStringId(16998)), ConcatScriptParts(ResolveStringId(397072), SerializeData(Request.data, Formatting.None), ResolveStringId(500)));
}
else if (AreEqualStrings(error, ResolveStringId(106712)))
{
// Reached when error equals one particular table string; the script wraps the reply value in the
// same prefix and suffix used for the other failure.
ExecuteScript(GetChromiumBrowser(Request.Host.Host), ConcatScriptParts(ResolveStringId(40136), GetReplyText(), ResolveStringId(7868)));
}
else
{
// Any other failure wraps the error value in that same prefix and suffix instead.
ExecuteScript(GetChromiumBrowser(Request.Host.Host), ConcatScriptParts(ResolveStringId(40136), GetErrorText(), ResolveStringId(7868)));
}
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void EnsureInitialized() {
AppInitializer.Bootstrap.fl2LcHQzOO1tK();
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetChromiumBrowser(object a) {
return ((WinFormium)a).Chromium;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object ResolveStringId(int a) {
return StringResources.StringTable.uh64Pyi0bfp(a);
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetSessionValue() {
return AppContextHolder.ckoHg1SnKbxCSY1XYd.jyccUPMkJN();
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object ConcatScriptParts(object a, object b, object c) {
return (string)a + (string)b + (string)c;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static bool ExecuteScript(object a, object b) {
return ((BrowserCore)a).ExecuteJavascript((string)b);
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetBrowser(object a) {
return ((BrowserCore)a).Browser;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetNamedFrame(object a, object b) {
return ((CfxBrowser)a).GetFrame((string)b);
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object SerializeData(object a, Formatting b) {
return JsonConvert.SerializeObject(a, b);
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void RunScriptInFrame(object a, object b) {
((CfxFrame)a).ExecuteJavaScript((string)b);
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static bool AreEqualStrings(object a, object b) {
// The string == operator compares values ordinally, so any difference in case or whitespace
// selects the other branch; two nulls compare equal.
return (string)a == (string)b;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetReplyText() {
return AppContextHolder.ckoHg1SnKbxCSY1XYd.EouJGWsxd7();
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetErrorText() {
// Reads the same holder member as CallbackState2.GetPendingValue, so this failure message and the
// one in Execute use that value.
return AppContextHolder.ckoHg1SnKbxCSY1XYd.btqcqtFPC9();
            }
        }
    }
}
