/*
 * Bridges calls from pages in a Chromium browser control into the WinForms client, with every
 * page-facing handler working through the static wrappers at the end of the class. OnSelectFile
 * reads a JSON argument from a page call, shows an open-file dialog, checks the chosen file
 * against a size limit picked by a type field, then runs state.fbs asynchronously. The Notify
 * methods each build a three-part string and pass it, together with M6n2fhr5kZ2OUDRMjJ2E applied
 * to cqGmlQ9xE9S, to eRmWitr5Yocn5Stj5IOp. RequestWeChatToken sends a request through cqGmlQ9xE9S
 * as a frmSetting, parses the reply, and may schedule state.fbi.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Chromium.Remote.Event;
using Chromium.WebBrowser;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Forms;

namespace WCClient.Controls
{
    internal partial class BrowserJsObject : JSObject
    {
        /// <summary>
        /// Execute handler for a page call. Each early return below ends the call quietly, without
        /// a dialog or a message to the page.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnSelectFile(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                // Returns when the page passed no arguments, so that indexing element zero further
                // down cannot fail on an empty array.
                if (GetArguments(e) == null || ((Array)GetArguments(e)).Length == 0)
                {
                    return;
                }
                // state carries the data, dialog, type and filename to state.fbs. That method runs
                // later on another thread, so every field it reads must be set before
                // BeginInvokeAction.
                apr state = new apr();
                state.fbr = this;
                // Only the first argument is used, as its ToString text. Malformed JSON throws
                // here and ends in the catch below. A literal JSON null gives null, which the next
                // check handles.
                state.data = JsonConvert.DeserializeObject<JObject>(((object[])GetArguments(e))[0].ToString());
                if ((object)state.data == null)
                {
                    return;
                }
                // The value under key GetString(9410) is required. A missing key gives null from
                // the JObject indexer, which is then passed through CheckData.Check_String, and a
                // null or empty result stops the call before any dialog opens.
                if (IsNullOrEmpty(CheckString(GetJsonValue(state.data, GetString(9410)))))
                {
                    return;
                }
                state.ofd = new OpenFileDialog();
                SetFilter(state.ofd, GetFileFilter());
                // The dialog is modal. Any result other than OK, such as Cancel, ends the call
                // without a message.
                if (ShowDialog(state.ofd) != DialogResult.OK)
                {
                    return;
                }
                state.type = (string)CheckString(GetJsonValue(state.data, GetString(105738)));
                state.filename = (string)Ets2jor5ceYaoGN9gZTL(state.ofd);
                FileInfo file = new FileInfo(state.filename);
                // Selects the size limit. When S4d4bRr5BHUtiR0A3Ohp matches the type against
                // GetString(121272), KF_Size_Max applies; otherwise Pic_Size_Max does. For
                // example, a type that does not match, with a file whose measured value exceeds
                // Pic_Size_Max, takes the else branch, sends the message at 55, and state.fbs
                // never runs.
                if (S4d4bRr5BHUtiR0A3Ohp(state.type, GetString(121272)))
                {
                    if (RSLxBCr5Kgo6lm1gqI3n(file) > WCClient.Code.Config.KF_Size_Max)
                    {
                        // The middle part of the message comes from j1uAARr5jHa3NmpI6hl7 here and
                        // from v2hlrYr5FDc3Y0PQQ3JY in the other branch. The two outer parts are
                        // the same GetString ids that most Notify methods use.
                        eRmWitr5Yocn5Stj5IOp(M6n2fhr5kZ2OUDRMjJ2E(cqGmlQ9xE9S), wBAh30r5D9hgBbdJT9VM(GetString(43056), j1uAARr5jHa3NmpI6hl7(), GetString(8526)));
                        return;
                    }
                }
                else if (RSLxBCr5Kgo6lm1gqI3n(file) > WCClient.Code.Config.Pic_Size_Max)
                {
                    eRmWitr5Yocn5Stj5IOp(M6n2fhr5kZ2OUDRMjJ2E(cqGmlQ9xE9S), wBAh30r5D9hgBbdJT9VM(GetString(43056), v2hlrYr5FDc3Y0PQQ3JY(), GetString(8526)));
                    return;
                }
                // Starts state.fbs without waiting for it, and the returned IAsyncResult is
                // dropped. An exception thrown inside fbs is not caught by the catch below,
                // because that catch covers only this method's own thread.
                BeginInvokeAction(new Action(state.fbs), null, null);
            }
            catch (Exception ex)
            {
                // Logs the full exception text and swallows it, covering bad JSON, cast failures
                // and dialog errors alike.
                Log(Concat("控件部分点击操作逻辑错误:", ex.ToString()));
            }
        }
        /// <summary>
        /// Same body as NotifyLogout, NotifyReadDownload and several others: the frame is
        /// GetString(43056) … GetString(8526) and the middle part comes from IaX0HZr5Qm1dmL3GbwIl.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void NotifyReload()
        {
            eRmWitr5Yocn5Stj5IOp(M6n2fhr5kZ2OUDRMjJ2E(cqGmlQ9xE9S), wBAh30r5D9hgBbdJT9VM(GetString(43056), IaX0HZr5Qm1dmL3GbwIl(), GetString(8526)));
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void NotifyLogout()
        {
            eRmWitr5Yocn5Stj5IOp(M6n2fhr5kZ2OUDRMjJ2E(cqGmlQ9xE9S), wBAh30r5D9hgBbdJT9VM(GetString(43056), IaX0HZr5Qm1dmL3GbwIl(), GetString(8526)));
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void NotifyReadDownload()
        {
            eRmWitr5Yocn5Stj5IOp(M6n2fhr5kZ2OUDRMjJ2E(cqGmlQ9xE9S), wBAh30r5D9hgBbdJT9VM(GetString(43056), IaX0HZr5Qm1dmL3GbwIl(), GetString(8526)));
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void NotifyXmlLoadConfig()
        {
            // Uses the alternative first part GetString(119420) with q6TaqYr546nnD6Y4vQLc, the
            // same pair as NotifyLogoutNative.
            eRmWitr5Yocn5Stj5IOp(M6n2fhr5kZ2OUDRMjJ2E(cqGmlQ9xE9S), wBAh30r5D9hgBbdJT9VM(GetString(119420), q6TaqYr546nnD6Y4vQLc(), GetString(8526)));
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void NotifyLoginWithCache()
        {
            eRmWitr5Yocn5Stj5IOp(M6n2fhr5kZ2OUDRMjJ2E(cqGmlQ9xE9S), wBAh30r5D9hgBbdJT9VM(GetString(43056), IaX0HZr5Qm1dmL3GbwIl(), GetString(8526)));
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void NotifySendUsed()
        {
            // Middle part comes from RNrUdar5nycjADFDdj9n, shared with NotifyGetIsRead,
            // NotifyGetHead, NotifyClear and the Movie64 methods.
            eRmWitr5Yocn5Stj5IOp(M6n2fhr5kZ2OUDRMjJ2E(cqGmlQ9xE9S), wBAh30r5D9hgBbdJT9VM(GetString(43056), RNrUdar5nycjADFDdj9n(), GetString(8526)));
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void NotifyXReaderInfo()
        {
            // Before sending, calls YDVkMer5fxgWN949FaJS with GetString(154644) and with the
            // result of GkyZZ2r5v3NgLIJ7rNuv applied to GetString(19246) on a value derived from
            // cqGmlQ9xE9S. The send follows that call.
            YDVkMer5fxgWN949FaJS(GkyZZ2r5v3NgLIJ7rNuv(ifO8gar5XEQVb2PjXx2C(M6n2fhr5kZ2OUDRMjJ2E(cqGmlQ9xE9S)), GetString(19246)), GetString(154644));
            eRmWitr5Yocn5Stj5IOp(M6n2fhr5kZ2OUDRMjJ2E(cqGmlQ9xE9S), wBAh30r5D9hgBbdJT9VM(GetString(43056), RNrUdar5nycjADFDdj9n(), GetString(8526)));
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void NotifyGetIsRead()
        {
            eRmWitr5Yocn5Stj5IOp(M6n2fhr5kZ2OUDRMjJ2E(cqGmlQ9xE9S), wBAh30r5D9hgBbdJT9VM(GetString(43056), RNrUdar5nycjADFDdj9n(), GetString(8526)));
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void NotifyWxInfoLoad()
        {
            // Same two-step sequence as NotifyXReaderInfo: the YDVkMer5fxgWN949FaJS call comes
            // first, then the send.
            YDVkMer5fxgWN949FaJS(GkyZZ2r5v3NgLIJ7rNuv(ifO8gar5XEQVb2PjXx2C(M6n2fhr5kZ2OUDRMjJ2E(cqGmlQ9xE9S)), GetString(19246)), GetString(154644));
            eRmWitr5Yocn5Stj5IOp(M6n2fhr5kZ2OUDRMjJ2E(cqGmlQ9xE9S), wBAh30r5D9hgBbdJT9VM(GetString(43056), RNrUdar5nycjADFDdj9n(), GetString(8526)));
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void NotifyGetHead()
        {
            eRmWitr5Yocn5Stj5IOp(M6n2fhr5kZ2OUDRMjJ2E(cqGmlQ9xE9S), wBAh30r5D9hgBbdJT9VM(GetString(43056), RNrUdar5nycjADFDdj9n(), GetString(8526)));
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void NotifyClear()
        {
            eRmWitr5Yocn5Stj5IOp(M6n2fhr5kZ2OUDRMjJ2E(cqGmlQ9xE9S), wBAh30r5D9hgBbdJT9VM(GetString(43056), RNrUdar5nycjADFDdj9n(), GetString(8526)));
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void NotifyLoggedInfo()
        {
            eRmWitr5Yocn5Stj5IOp(M6n2fhr5kZ2OUDRMjJ2E(cqGmlQ9xE9S), wBAh30r5D9hgBbdJT9VM(GetString(43056), IaX0HZr5Qm1dmL3GbwIl(), GetString(8526)));
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void NotifyRefreshUsers()
        {
            // Pairs GetString(119420) with oA1Rwvr56X4gmt3do9Wm, a combination found only in this
            // method.
            eRmWitr5Yocn5Stj5IOp(M6n2fhr5kZ2OUDRMjJ2E(cqGmlQ9xE9S), wBAh30r5D9hgBbdJT9VM(GetString(119420), oA1Rwvr56X4gmt3do9Wm(), GetString(8526)));
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void NotifyClearUpdate()
        {
            eRmWitr5Yocn5Stj5IOp(M6n2fhr5kZ2OUDRMjJ2E(cqGmlQ9xE9S), wBAh30r5D9hgBbdJT9VM(GetString(43056), IaX0HZr5Qm1dmL3GbwIl(), GetString(8526)));
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void NotifyClearLogin()
        {
            eRmWitr5Yocn5Stj5IOp(M6n2fhr5kZ2OUDRMjJ2E(cqGmlQ9xE9S), wBAh30r5D9hgBbdJT9VM(GetString(43056), IaX0HZr5Qm1dmL3GbwIl(), GetString(8526)));
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void NotifyLogoutNative()
        {
            eRmWitr5Yocn5Stj5IOp(M6n2fhr5kZ2OUDRMjJ2E(cqGmlQ9xE9S), wBAh30r5D9hgBbdJT9VM(GetString(119420), q6TaqYr546nnD6Y4vQLc(), GetString(8526)));
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void NotifyPrintBehaviors()
        {
            eRmWitr5Yocn5Stj5IOp(M6n2fhr5kZ2OUDRMjJ2E(cqGmlQ9xE9S), wBAh30r5D9hgBbdJT9VM(GetString(43056), IaX0HZr5Qm1dmL3GbwIl(), GetString(8526)));
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void NotifyChangeMovie64()
        {
            eRmWitr5Yocn5Stj5IOp(M6n2fhr5kZ2OUDRMjJ2E(cqGmlQ9xE9S), wBAh30r5D9hgBbdJT9VM(GetString(43056), RNrUdar5nycjADFDdj9n(), GetString(8526)));
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void NotifyMovie64()
        {
            eRmWitr5Yocn5Stj5IOp(M6n2fhr5kZ2OUDRMjJ2E(cqGmlQ9xE9S), wBAh30r5D9hgBbdJT9VM(GetString(43056), RNrUdar5nycjADFDdj9n(), GetString(8526)));
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void NotifyReg64()
        {
            eRmWitr5Yocn5Stj5IOp(M6n2fhr5kZ2OUDRMjJ2E(cqGmlQ9xE9S), wBAh30r5D9hgBbdJT9VM(GetString(43056), IaX0HZr5Qm1dmL3GbwIl(), GetString(8526)));
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void NotifyLoadBaseInfo()
        {
            eRmWitr5Yocn5Stj5IOp(M6n2fhr5kZ2OUDRMjJ2E(cqGmlQ9xE9S), wBAh30r5D9hgBbdJT9VM(GetString(43056), IaX0HZr5Qm1dmL3GbwIl(), GetString(8526)));
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void NotifyLoadLogined()
        {
            eRmWitr5Yocn5Stj5IOp(M6n2fhr5kZ2OUDRMjJ2E(cqGmlQ9xE9S), wBAh30r5D9hgBbdJT9VM(GetString(43056), IaX0HZr5Qm1dmL3GbwIl(), GetString(8526)));
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void NotifyInitFailure()
        {
            eRmWitr5Yocn5Stj5IOp(M6n2fhr5kZ2OUDRMjJ2E(cqGmlQ9xE9S), wBAh30r5D9hgBbdJT9VM(GetString(43056), IaX0HZr5Qm1dmL3GbwIl(), GetString(8526)));
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void NotifyInitSuccess()
        {
            eRmWitr5Yocn5Stj5IOp(M6n2fhr5kZ2OUDRMjJ2E(cqGmlQ9xE9S), wBAh30r5D9hgBbdJT9VM(GetString(43056), IaX0HZr5Qm1dmL3GbwIl(), GetString(8526)));
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void NotifyClearSession()
        {
            eRmWitr5Yocn5Stj5IOp(M6n2fhr5kZ2OUDRMjJ2E(cqGmlQ9xE9S), wBAh30r5D9hgBbdJT9VM(GetString(43056), IaX0HZr5Qm1dmL3GbwIl(), GetString(8526)));
        }
        /// <summary>
        /// Any failure, including the cast of cqGmlQ9xE9S to frmSetting, is logged by the catch,
        /// and the method returns without rethrowing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RequestWeChatToken()
        {
            try
            {
                // state carries jData and success to state.fbi, which may run later through
                // WLflFErbTfS5xWODGMo7.
                apl state = new apl();
                state.fbh = this;
                // success starts false and becomes true only when the check at 207 passes.
                state.success = false;
                JObject parameters = new JObject();
                // Sends an empty JObject as parameters and an empty string as the third argument
                // to the request for GetString(152898).
                string response = ((frmSetting)cqGmlQ9xE9S).WeChat_Token_WbHttpRequest((string)GetString(152898), parameters, "");
                // The as-cast yields null when the parsed reply is not a JSON object, for example
                // an array. That case returns before any scheduling.
                state.jData = fIV7dgr5zCFqNK5ZgX9p(response) as JObject;
                if ((object)state.jData == null)
                {
                    return;
                }
                // success is set when Pn44HSrb8NdswiSBnJO2 returns false for the value under
                // GetString(27622). A missing key passes null into that check.
                if (!Pn44HSrb8NdswiSBnJO2(GetJsonValue(state.jData, GetString(27622))))
                {
                    state.success = true;
                }
                // state.fbi is scheduled only when aGKm9Lrb7GumWaby9OaE returns true and
                // qYFgBwrbrb8NXkRY8Tck returns false for cqGmlQ9xE9S. In every other case the
                // parsed reply is left unused.
                if (aGKm9Lrb7GumWaby9OaE(cqGmlQ9xE9S) && !qYFgBwrbrb8NXkRY8Tck(cqGmlQ9xE9S))
                {
                    WLflFErbTfS5xWODGMo7(cqGmlQ9xE9S, new Action(state.fbi));
                }
            }
            catch (Exception ex)
            {
                Log(Concat("加载或处理本机主页逻辑时发生错误,因为没有本机页面不影响使用,这条不需要截图:", ex.ToString()));
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void NotifyInformationIsExists()
        {
            eRmWitr5Yocn5Stj5IOp(M6n2fhr5kZ2OUDRMjJ2E(cqGmlQ9xE9S), wBAh30r5D9hgBbdJT9VM(GetString(43056), IaX0HZr5Qm1dmL3GbwIl(), GetString(8526)));
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void NotifyInformationLoaded()
        {
            eRmWitr5Yocn5Stj5IOp(M6n2fhr5kZ2OUDRMjJ2E(cqGmlQ9xE9S), wBAh30r5D9hgBbdJT9VM(GetString(43056), IaX0HZr5Qm1dmL3GbwIl(), GetString(8526)));
        }
        /// <summary>
        /// Maps a numeric id to a string through an external lookup. It returns object, so callers
        /// cast the result where a string is needed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetString(int id) { return s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(id); }
        /// <summary>
        /// Registers a named function on the JSObject and returns the JSFunction created for it,
        /// typed as object.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object AddJsFunction(object jsObject, object name) => ((JSObject)jsObject).AddFunction((string)name);
        /// <summary>
        /// Subscribes the handler to the function's Execute event. The handler must be a
        /// CfrV8HandlerExecuteEventHandler, or the cast throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AttachExecuteHandler(object function, object handler) => ((JSFunction)function).Execute += (CfrV8HandlerExecuteEventHandler)handler;
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetArguments(object e) => ((CfrV8HandlerExecuteEventArgs)e).Arguments;
        /// <summary>
        /// Delegate BeginInvoke. The callback and state may be null, as in OnSelectFile.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object BeginInvokeAction(object action, object callback, object state) => ((Action)action).BeginInvoke((AsyncCallback)callback, state);
        /// <summary>
        /// string.Concat treats a null part as empty, so a null message still produces a log line.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object Concat(object first, object second) { return string.Concat((string)first, (string)second); }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void Log(object message) { WCClient.Code.Common.LogHelper.Log((string)message); }
        /// <summary>
        /// JObject indexer: returns null for a missing key rather than throwing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetJsonValue(object json, object key) => ((JObject)json)[(string)key];
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object CheckString(object value) { return WCClient.Code.Common.CheckData.Check_String(value); }
        /// <summary>
        /// The value must be a string or null; any other type throws InvalidCastException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsNullOrEmpty(object value) { return string.IsNullOrEmpty((string)value); }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetFileFilter() { return dPLra1TnifENTVx3da.HEshcCKRJchEuMRVOB.NXDhewWD3p(); }
        /// <summary>
        /// FileDialog.Filter throws ArgumentException when the filter text is not in the
        /// alternating description|pattern form.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetFilter(object dialog, object filter) => ((FileDialog)dialog).Filter = (string)filter;
        /// <summary>
        /// Blocks until the user closes the dialog, then returns the chosen DialogResult.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static DialogResult ShowDialog(object dialog) => ((CommonDialog)dialog).ShowDialog();
    }
}
