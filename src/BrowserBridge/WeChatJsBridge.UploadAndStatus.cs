/*
 * Handles calls from the embedded Chromium page. A handler takes a JSON payload, lets the user
 * pick a file in a modal dialog, checks its size against one of two configured limits and starts
 * the upload off the calling thread. A token request goes through the host settings form. A set of
 * parameterless methods each pass the host's browser and a three-part string to
 * PhTJsQOayabdyefyRv8l. Most work goes through the static wrappers at the end, which cast their
 * object arguments, so a wrong runtime type shows up as an InvalidCastException.
 * ProcessUploadRequest and RequestToken catch and log every exception instead of rethrowing.
 */
using Chromium;
using Chromium.WebBrowser;
using Chromium.Remote;
using Chromium.Remote.Event;
using Net.HtmlUI;
using System;
using System.IO;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code.Common;
using WCClient.Code;
namespace BrowserBridge
{
    internal partial class WeChatJsBridge : Chromium.WebBrowser.JSObject
    {
        /// <summary>
        /// Has the (sender, args) shape of a V8 execute handler. It validates the first script
        /// argument, shows the picker, enforces a size limit and then hands request.Upload to a
        /// pool thread. Any failed early check ends the call silently, with nothing sent back to
        /// the page.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ProcessUploadRequest(object a, CfrV8HandlerExecuteEventArgs b)
        {
            try
            {
                // A call with no arguments, or a null argument array, returns before anything is
                // parsed.
                if (GetEventArguments(b) == null || ((Array)GetEventArguments(b)).Length == 0)
                    return;
                FileUploadRequest2 request = new FileUploadRequest2();
                request.Owner = this;
                // Only the first argument is used. Its ToString() text must be JSON, or
                // JsonConvert throws and the catch logs it; the text "null" gives a null payload,
                // which is handled next.
                request.Payload = Newtonsoft.Json.JsonConvert.DeserializeObject<JObject>(((object[])GetEventArguments(b))[0].ToString());
                if (request.Payload == null)
                    return;
                // The JObject indexer yields null for a missing key, so absent and empty values
                // both stop here before any dialog appears.
                if (IsNullOrEmptyString(CheckString(GetJsonValue(request.Payload, GetResourceString(8856)))))
                    return;
                request.FileDialog = new OpenFileDialog();
                SetFileFilter(request.FileDialog, GetFileFilter());
                // ShowDialog is modal and blocks this thread until the picker closes. Cancel, or
                // any result other than OK, quietly ends the request.
                if (ShowFileDialog(request.FileDialog) != DialogResult.OK)
                    return;
                request.MessageType = (string)CheckString(GetJsonValue(request.Payload, GetResourceString(100520)));
                request.filename = (string)GetFileName(request.FileDialog);
                // FileInfo.Length throws FileNotFoundException if the chosen path no longer
                // exists, and that lands in the catch below.
                FileInfo fileInfo = new FileInfo(request.filename);
                // The message type decides the limit: when VOenjKOaIHbO5SMxInNf returns true for
                // it and the resource string, Config.KF_Size_Max applies, otherwise
                // Config.Pic_Size_Max. The test is strictly greater-than, so with a limit of 1000
                // a 1000-byte file passes and a 1001-byte file is rejected.
                if (VOenjKOaIHbO5SMxInNf(request.MessageType, GetResourceString(116330)))
                {
                    if (GetFileLength(fileInfo) > Config.KF_Size_Max)
                    {
                        // An oversized file is reported with the same prefix and suffix keys as
                        // the other branch, but the middle part comes from yrIE47OaWmXNNZr4hjMN.
                        // No upload starts.
                        PhTJsQOayabdyefyRv8l(GetChromiumBrowser(Host), ConcatThreeStrings(GetResourceString(40136), yrIE47OaWmXNNZr4hjMN(), GetResourceString(7868)));
                        return;
                    }
                }
                else if (GetFileLength(fileInfo) > Config.Pic_Size_Max)
                {
                    // Same rejection shape, with GetClientInfo supplying the middle part.
                    PhTJsQOayabdyefyRv8l(GetChromiumBrowser(Host), ConcatThreeStrings(GetResourceString(40136), GetClientInfo(), GetResourceString(7868)));
                    return;
                }
                // BeginInvoke returns at once and EndInvoke is never called, so the surrounding
                // catch covers only the steps above, not anything thrown inside Upload.
                BeginInvokeAction(new Action(request.Upload), null, null);
            }
            catch (Exception ex)
            {
                // The exception is logged, not rethrown, so the script caller receives no result
                // or error for a failed request.
                LogError(ConcatStrings(GetResourceString(141230), ex.ToString()));
            }
        }

        /// <summary>
        /// Each Send...Status method builds prefix key, middle value and suffix key 7868, then
        /// passes that text with the host's browser to PhTJsQOayabdyefyRv8l. They differ only in
        /// the prefix key and the middle-value method. This one uses the common pair: key 40136
        /// with P3liePOa9y83mJKMbTa4.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SendPrimaryStatus()
        {
            PhTJsQOayabdyefyRv8l(GetChromiumBrowser(Host), ConcatThreeStrings(GetResourceString(40136), P3liePOa9y83mJKMbTa4(), GetResourceString(7868)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SendSecondaryStatus()
        {
            PhTJsQOayabdyefyRv8l(GetChromiumBrowser(Host), ConcatThreeStrings(GetResourceString(40136), P3liePOa9y83mJKMbTa4(), GetResourceString(7868)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SendTertiaryStatus()
        {
            PhTJsQOayabdyefyRv8l(GetChromiumBrowser(Host), ConcatThreeStrings(GetResourceString(40136), P3liePOa9y83mJKMbTa4(), GetResourceString(7868)));
        }

        /// <summary>
        /// Uses prefix key 109888 and a middle value from uJlmZBOaMtQOjj3OYIaH, the same pair as
        /// SendUploadingStatus.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SendAlternateStatus()
        {
            PhTJsQOayabdyefyRv8l(GetChromiumBrowser(Host), ConcatThreeStrings(GetResourceString(109888), uJlmZBOaMtQOjj3OYIaH(), GetResourceString(7868)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SendQuaternaryStatus()
        {
            PhTJsQOayabdyefyRv8l(GetChromiumBrowser(Host), ConcatThreeStrings(GetResourceString(40136), P3liePOa9y83mJKMbTa4(), GetResourceString(7868)));
        }

        /// <summary>
        /// Takes its middle part from Fiu9CXOaNSmjmoKNS4eV, as do SendErrorStatus, SendRetryStatus,
        /// SendTimeoutStatus, SendCancelStatus, SendProgressStatus, SendFailedStatus and
        /// SendSkippedStatus. The string is built identically in all eight.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SendCompletionStatus()
        {
            PhTJsQOayabdyefyRv8l(GetChromiumBrowser(Host), ConcatThreeStrings(GetResourceString(40136), Fiu9CXOaNSmjmoKNS4eV(), GetResourceString(7868)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SendErrorStatus()
        {
            PhTJsQOayabdyefyRv8l(GetChromiumBrowser(Host), ConcatThreeStrings(GetResourceString(40136), Fiu9CXOaNSmjmoKNS4eV(), GetResourceString(7868)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SendRetryStatus()
        {
            PhTJsQOayabdyefyRv8l(GetChromiumBrowser(Host), ConcatThreeStrings(GetResourceString(40136), Fiu9CXOaNSmjmoKNS4eV(), GetResourceString(7868)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SendTimeoutStatus()
        {
            PhTJsQOayabdyefyRv8l(GetChromiumBrowser(Host), ConcatThreeStrings(GetResourceString(40136), Fiu9CXOaNSmjmoKNS4eV(), GetResourceString(7868)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SendCancelStatus()
        {
            PhTJsQOayabdyefyRv8l(GetChromiumBrowser(Host), ConcatThreeStrings(GetResourceString(40136), Fiu9CXOaNSmjmoKNS4eV(), GetResourceString(7868)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SendProgressStatus()
        {
            PhTJsQOayabdyefyRv8l(GetChromiumBrowser(Host), ConcatThreeStrings(GetResourceString(40136), Fiu9CXOaNSmjmoKNS4eV(), GetResourceString(7868)));
        }

        /// <summary>
        /// Back to the common pair. From here to SendResetStatus every method uses it, except
        /// SendWaitingStatus, SendUploadingStatus, SendFailedStatus and SendSkippedStatus.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SendIdleStatus()
        {
            PhTJsQOayabdyefyRv8l(GetChromiumBrowser(Host), ConcatThreeStrings(GetResourceString(40136), P3liePOa9y83mJKMbTa4(), GetResourceString(7868)));
        }

        /// <summary>
        /// The only method that pairs key 109888 with K9sJiYOa8HJuHwJPLkvb.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SendWaitingStatus()
        {
            PhTJsQOayabdyefyRv8l(GetChromiumBrowser(Host), ConcatThreeStrings(GetResourceString(109888), K9sJiYOa8HJuHwJPLkvb(), GetResourceString(7868)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SendReadyStatus()
        {
            PhTJsQOayabdyefyRv8l(GetChromiumBrowser(Host), ConcatThreeStrings(GetResourceString(40136), P3liePOa9y83mJKMbTa4(), GetResourceString(7868)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SendBusyStatus()
        {
            PhTJsQOayabdyefyRv8l(GetChromiumBrowser(Host), ConcatThreeStrings(GetResourceString(40136), P3liePOa9y83mJKMbTa4(), GetResourceString(7868)));
        }

        /// <summary>
        /// Builds the same string as SendAlternateStatus.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SendUploadingStatus()
        {
            PhTJsQOayabdyefyRv8l(GetChromiumBrowser(Host), ConcatThreeStrings(GetResourceString(109888), uJlmZBOaMtQOjj3OYIaH(), GetResourceString(7868)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SendDoneStatus()
        {
            PhTJsQOayabdyefyRv8l(GetChromiumBrowser(Host), ConcatThreeStrings(GetResourceString(40136), P3liePOa9y83mJKMbTa4(), GetResourceString(7868)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SendFailedStatus()
        {
            PhTJsQOayabdyefyRv8l(GetChromiumBrowser(Host), ConcatThreeStrings(GetResourceString(40136), Fiu9CXOaNSmjmoKNS4eV(), GetResourceString(7868)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SendSkippedStatus()
        {
            PhTJsQOayabdyefyRv8l(GetChromiumBrowser(Host), ConcatThreeStrings(GetResourceString(40136), Fiu9CXOaNSmjmoKNS4eV(), GetResourceString(7868)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SendPendingStatus()
        {
            PhTJsQOayabdyefyRv8l(GetChromiumBrowser(Host), ConcatThreeStrings(GetResourceString(40136), P3liePOa9y83mJKMbTa4(), GetResourceString(7868)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SendLoadingStatus()
        {
            PhTJsQOayabdyefyRv8l(GetChromiumBrowser(Host), ConcatThreeStrings(GetResourceString(40136), P3liePOa9y83mJKMbTa4(), GetResourceString(7868)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SendOpenedStatus()
        {
            PhTJsQOayabdyefyRv8l(GetChromiumBrowser(Host), ConcatThreeStrings(GetResourceString(40136), P3liePOa9y83mJKMbTa4(), GetResourceString(7868)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SendClosedStatus()
        {
            PhTJsQOayabdyefyRv8l(GetChromiumBrowser(Host), ConcatThreeStrings(GetResourceString(40136), P3liePOa9y83mJKMbTa4(), GetResourceString(7868)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SendSavedStatus()
        {
            PhTJsQOayabdyefyRv8l(GetChromiumBrowser(Host), ConcatThreeStrings(GetResourceString(40136), P3liePOa9y83mJKMbTa4(), GetResourceString(7868)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SendResetStatus()
        {
            PhTJsQOayabdyefyRv8l(GetChromiumBrowser(Host), ConcatThreeStrings(GetResourceString(40136), P3liePOa9y83mJKMbTa4(), GetResourceString(7868)));
        }

        /// <summary>
        /// Sends an empty JSON object through the host form's WeChat_Token_WbHttpRequest and parses
        /// the reply. A TokenRequestState2 records whether the field at key 25248 passed
        /// T8jhlKOa4nieTiX0DUuW's test. Host must be a frmSetting; any other type throws
        /// InvalidCastException, which is caught and logged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RequestToken()
        {
            try
            {
                TokenRequestState2 state = new TokenRequestState2();
                state.Owner = this;
                state.success = false;
                JObject request = new JObject();
                string response = ((WCClient.Forms.frmSetting)Host).WeChat_Token_WbHttpRequest((string)GetResourceString(140558), request, "");
                state.jData = null;
                // The result of ojNnMEOacmV9wGy0unEA is kept only if it is a JObject. The as cast
                // turns any other value into null, which ends the call.
                state.jData = ojNnMEOacmV9wGy0unEA(response) as JObject;
                if (state.jData == null)
                    return;
                // success becomes true only when T8jhlKOa4nieTiX0DUuW returns false for the value.
                // A missing key passes it null.
                if (!T8jhlKOa4nieTiX0DUuW(GetJsonValue(state.jData, GetResourceString(25248))))
                    state.success = true;
                // state.ege goes to mNytJpOazy0vjymsSyia with Host only when both host checks
                // pass. Otherwise the parsed state is dropped with no further action.
                if (beWx9YOauQX5a161XaXD(Host) && !e4ypQEOaEqeXEpQgGlWV(Host))
                    mNytJpOazy0vjymsSyia(Host, new Action(state.ege));
            }
            catch (Exception ex)
            {
                LogError(ConcatStrings(GetResourceString(142176), ex.ToString()));
            }
        }

        /// <summary>
        /// Common pair, built the same way as SendShutdownStatus.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SendInitStatus()
        {
            PhTJsQOayabdyefyRv8l(GetChromiumBrowser(Host), ConcatThreeStrings(GetResourceString(40136), P3liePOa9y83mJKMbTa4(), GetResourceString(7868)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SendShutdownStatus()
        {
            PhTJsQOayabdyefyRv8l(GetChromiumBrowser(Host), ConcatThreeStrings(GetResourceString(40136), P3liePOa9y83mJKMbTa4(), GetResourceString(7868)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void InvokeBootstrap() => AppInitializer.Bootstrap.fl2LcHQzOO1tK();

        /// <summary>
        /// Returns the table entry as object; callers cast it to string where they need one.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetResourceString(int a) => StringResources.StringTable.uh64Pyi0bfp(a);

        /// <summary>
        /// AddFunction registers a named function on the JSObject and returns it.
        /// BindExecuteHandler then attaches a handler of ProcessUploadRequest's shape to its
        /// Execute event.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object AddJsFunction(object a, object b) => ((Chromium.WebBrowser.JSObject)a).AddFunction((string)b);

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void BindExecuteHandler(object a, object b) => ((Chromium.WebBrowser.JSFunction)a).Execute += (Chromium.Remote.Event.CfrV8HandlerExecuteEventHandler)b;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool AlwaysTrue() => true;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool AlwaysFalse() => false;

        /// <summary>
        /// ProcessUploadRequest casts this value to object[], which works only because Arguments is
        /// an array of a reference type.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetEventArguments(object a) => ((Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs)a).Arguments;

        /// <summary>
        /// Delegate BeginInvoke queues the action on the thread pool. It is supported only on .NET
        /// Framework; .NET Core throws PlatformNotSupportedException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object BeginInvokeAction(object a, object b, object c) => ((System.Action)a).BeginInvoke((System.AsyncCallback)b, c);

        /// <summary>
        /// The + operator treats a null operand as an empty string, so a missing value does not
        /// throw, but a non-string object fails the cast.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ConcatStrings(object a, object b) => (string)a + (string)b;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void LogError(object a) => LogHelper.Log((string)a);

        /// <summary>
        /// JObject's string indexer returns null for an absent key instead of throwing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetJsonValue(object a, object b) => ((Newtonsoft.Json.Linq.JObject)a)[(string)b];

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object CheckString(object a) => CheckData.Check_String(a);

        /// <summary>
        /// The cast means a non-string, non-null value throws InvalidCastException rather than
        /// counting as empty.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsNullOrEmptyString(object a) => string.IsNullOrEmpty((string)a);

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetFileFilter() => ClientStateHost.DefaultsProvider.q0VBRp9WeB();

        /// <summary>
        /// FileDialog.Filter throws ArgumentException unless the text is description|pattern pairs,
        /// so GetFileFilter's value must follow that format.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetFileFilter(object a, object b) => ((System.Windows.Forms.FileDialog)a).Filter = (string)b;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static System.Windows.Forms.DialogResult ShowFileDialog(object a) => ((System.Windows.Forms.CommonDialog)a).ShowDialog();

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetFileName(object a) => ((System.Windows.Forms.FileDialog)a).FileName;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static long GetFileLength(object a) => ((System.IO.FileInfo)a).Length;

        /// <summary>
        /// Host must be a WinFormium, or the cast throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetChromiumBrowser(object a) => ((Net.HtmlUI.WinFormium)a).Chromium;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetClientInfo() => ClientStateHost.DefaultsProvider.asuYI9BFdT();

        /// <summary>
        /// Same null handling as ConcatStrings. It builds every prefix + middle + suffix message
        /// passed to PhTJsQOayabdyefyRv8l above.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ConcatThreeStrings(object a, object b, object c) => (string)a + (string)b + (string)c;
    }
}
