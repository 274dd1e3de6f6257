/*
 * Bridges a Chromium page to native WinForms dialogs and to requests made through the form held in
 * GOORILdwHvl. SelectFile_Execute reads a JSON object from the first JavaScript argument and
 * requires one field to be non-empty. It then lets the user pick a file, rejects the file if it is
 * over the size limit for its type, and runs a follow-up action asynchronously. LoadToken sends an
 * empty JSON request through the settings form, parses the reply and hands a follow-up action to
 * the form. The Show methods each build a three-part text and pass it, with the form's Chromium
 * object, to hTotIe2TqNft7Q85odw5, and the static helpers at the end are thin casting wrappers
 * over WinForms, Json.NET, Chromium and logging calls.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Chromium.Remote.Event;
using WCClient.Code.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Chromium.WebBrowser;
using Net.HtmlUI;
using WCClient.Forms;
using System.Runtime.CompilerServices;

namespace ReplyRuleBridge
{
    internal partial class ReplyRuleJsBridge : JSObject
    {
        /// <summary>
        /// Handles a JavaScript function call. It returns early, sending nothing to the page, when
        /// there are no arguments, the JSON is null, the required field is empty or the dialog is
        /// not confirmed with OK. Any exception, such as invalid JSON in the argument, is logged
        /// instead of reaching the browser.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SelectFile_Execute(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                // The null check comes first, so a null Arguments stops here before the cast to
                // Array and before element 0 is indexed below.
                if (GetArguments(e) == null || ((Array)GetArguments(e)).Length == 0)
                {
                    return;
                }
                // The state object carries the bridge, the parsed data, the dialog, the type and
                // the file name, so the action queued at the end can read them after this method
                // has returned. Each field must be set before BeginInvokeAction.
                apc state = new apc();
                state.eyu = this;
                // Only the first argument is used. JSON text that is not an object makes
                // DeserializeObject throw and lands in the catch, while the literal null gives a
                // null JObject.
                state.data = JsonConvert.DeserializeObject<JObject>(((object[])GetArguments(e))[0].ToString());
                if (state.data == null)
                {
                    return;
                }
                // The field named by string 9312 must be present and non-empty after CheckString.
                // A missing key yields a null token from the JObject indexer.
                if (IsNullOrEmpty(CheckString(GetToken(state.data, GetString(9312)))))
                {
                    return;
                }
                state.ofd = new OpenFileDialog();
                // The filter is set before ShowDialog. FileDialog.Filter throws ArgumentException
                // for a malformed filter string.
                SetFilter(state.ofd, GetFileFilter());
                if (ShowDialog(state.ofd) != DialogResult.OK)
                {
                    return;
                }
                // The type is read only after the user confirms, and it decides which size limit
                // applies below.
                state.type = (string)CheckString(GetToken(state.data, GetString(105188)));
                state.filename = (string)GetFileName(state.ofd);
                // FileInfo.Length throws FileNotFoundException if the chosen path no longer exists
                // when it is read, and the catch logs that.
                FileInfo file = new FileInfo(state.filename);
                // When the check of the type against string 120056 returns true, the limit is
                // KF_Size_Max. Any other type is checked against Pic_Size_Max. For example, with a
                // limit of 2,097,152 bytes, a 3,000,000-byte file shows the message and stops,
                // while a file of exactly 2,097,152 bytes passes because the test is strictly
                // greater than.
                if (NOern22Tng9okn6n27EA(state.type, GetString(120056)))
                {
                    if (GetLength(file) > WCClient.Code.Config.KF_Size_Max)
                    {
                        // The message is string 42766, then the text from TNoN602TZC5ZRecEkZFY,
                        // then string 8428, joined in that order.
                        hTotIe2TqNft7Q85odw5(GetChromium(GOORILdwHvl), Concat3(GetString(42766), TNoN602TZC5ZRecEkZFY(), GetString(8428)));
                        return;
                    }
                }
                else if (GetLength(file) > WCClient.Code.Config.Pic_Size_Max)
                {
                    hTotIe2TqNft7Q85odw5(GetChromium(GOORILdwHvl), Concat3(GetString(42766), GetPicSizeMessage(), GetString(8428)));
                    return;
                }
                // The continuation runs through the delegate's BeginInvoke, so this handler
                // returns to the page without waiting. The IAsyncResult is discarded, and an
                // exception inside the continuation is not caught by this try block.
                BeginInvokeAction(new Action(state.eyv), null, null);
            }
            catch (Exception ex)
            {
                WriteLog(Concat2(GetString(144732), ex.ToString()));
            }
        }

        /// <summary>
        /// Uses the same three-part layout as the size messages, with the middle text from
        /// PVFQBr2TmvyEXQgBksDU. ShowMessage2 through ShowMessage16 build the identical text.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowMessage1()
        {
            hTotIe2TqNft7Q85odw5(GetChromium(GOORILdwHvl), Concat3(GetString(42766), PVFQBr2TmvyEXQgBksDU(), GetString(8428)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowMessage2()
        {
            hTotIe2TqNft7Q85odw5(GetChromium(GOORILdwHvl), Concat3(GetString(42766), PVFQBr2TmvyEXQgBksDU(), GetString(8428)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowMessage3()
        {
            hTotIe2TqNft7Q85odw5(GetChromium(GOORILdwHvl), Concat3(GetString(42766), PVFQBr2TmvyEXQgBksDU(), GetString(8428)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowAlert1()
        {
            // Uses prefix string 118184 instead of 42766, with the middle text from
            // g6HD5a2T8fXwd8UHyvUo. ShowAlert2 builds the same text.
            hTotIe2TqNft7Q85odw5(GetChromium(GOORILdwHvl), Concat3(GetString(118184), g6HD5a2T8fXwd8UHyvUo(), GetString(8428)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowMessage4()
        {
            hTotIe2TqNft7Q85odw5(GetChromium(GOORILdwHvl), Concat3(GetString(42766), PVFQBr2TmvyEXQgBksDU(), GetString(8428)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowNotice1()
        {
            // Takes the middle text from JctZ102TAlCbcFQaA2Zq with prefix 42766. ShowNotice2
            // through ShowNotice8 produce the same text.
            hTotIe2TqNft7Q85odw5(GetChromium(GOORILdwHvl), Concat3(GetString(42766), JctZ102TAlCbcFQaA2Zq(), GetString(8428)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowNotice2()
        {
            hTotIe2TqNft7Q85odw5(GetChromium(GOORILdwHvl), Concat3(GetString(42766), JctZ102TAlCbcFQaA2Zq(), GetString(8428)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowNotice3()
        {
            hTotIe2TqNft7Q85odw5(GetChromium(GOORILdwHvl), Concat3(GetString(42766), JctZ102TAlCbcFQaA2Zq(), GetString(8428)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowNotice4()
        {
            hTotIe2TqNft7Q85odw5(GetChromium(GOORILdwHvl), Concat3(GetString(42766), JctZ102TAlCbcFQaA2Zq(), GetString(8428)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowNotice5()
        {
            hTotIe2TqNft7Q85odw5(GetChromium(GOORILdwHvl), Concat3(GetString(42766), JctZ102TAlCbcFQaA2Zq(), GetString(8428)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowNotice6()
        {
            hTotIe2TqNft7Q85odw5(GetChromium(GOORILdwHvl), Concat3(GetString(42766), JctZ102TAlCbcFQaA2Zq(), GetString(8428)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowMessage5()
        {
            hTotIe2TqNft7Q85odw5(GetChromium(GOORILdwHvl), Concat3(GetString(42766), PVFQBr2TmvyEXQgBksDU(), GetString(8428)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowWarning1()
        {
            // Uses prefix 118184, as the alerts do, with the middle text from
            // c10DIG2Twd1AuyDALEb0.
            hTotIe2TqNft7Q85odw5(GetChromium(GOORILdwHvl), Concat3(GetString(118184), c10DIG2Twd1AuyDALEb0(), GetString(8428)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowMessage6()
        {
            hTotIe2TqNft7Q85odw5(GetChromium(GOORILdwHvl), Concat3(GetString(42766), PVFQBr2TmvyEXQgBksDU(), GetString(8428)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowMessage7()
        {
            hTotIe2TqNft7Q85odw5(GetChromium(GOORILdwHvl), Concat3(GetString(42766), PVFQBr2TmvyEXQgBksDU(), GetString(8428)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowAlert2()
        {
            hTotIe2TqNft7Q85odw5(GetChromium(GOORILdwHvl), Concat3(GetString(118184), g6HD5a2T8fXwd8UHyvUo(), GetString(8428)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowMessage8()
        {
            hTotIe2TqNft7Q85odw5(GetChromium(GOORILdwHvl), Concat3(GetString(42766), PVFQBr2TmvyEXQgBksDU(), GetString(8428)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowNotice7()
        {
            hTotIe2TqNft7Q85odw5(GetChromium(GOORILdwHvl), Concat3(GetString(42766), JctZ102TAlCbcFQaA2Zq(), GetString(8428)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowNotice8()
        {
            hTotIe2TqNft7Q85odw5(GetChromium(GOORILdwHvl), Concat3(GetString(42766), JctZ102TAlCbcFQaA2Zq(), GetString(8428)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowMessage9()
        {
            hTotIe2TqNft7Q85odw5(GetChromium(GOORILdwHvl), Concat3(GetString(42766), PVFQBr2TmvyEXQgBksDU(), GetString(8428)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowMessage10()
        {
            hTotIe2TqNft7Q85odw5(GetChromium(GOORILdwHvl), Concat3(GetString(42766), PVFQBr2TmvyEXQgBksDU(), GetString(8428)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowMessage11()
        {
            hTotIe2TqNft7Q85odw5(GetChromium(GOORILdwHvl), Concat3(GetString(42766), PVFQBr2TmvyEXQgBksDU(), GetString(8428)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowMessage12()
        {
            hTotIe2TqNft7Q85odw5(GetChromium(GOORILdwHvl), Concat3(GetString(42766), PVFQBr2TmvyEXQgBksDU(), GetString(8428)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowMessage13()
        {
            hTotIe2TqNft7Q85odw5(GetChromium(GOORILdwHvl), Concat3(GetString(42766), PVFQBr2TmvyEXQgBksDU(), GetString(8428)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowMessage14()
        {
            hTotIe2TqNft7Q85odw5(GetChromium(GOORILdwHvl), Concat3(GetString(42766), PVFQBr2TmvyEXQgBksDU(), GetString(8428)));
        }

        /// <summary>
        /// Sends an empty JSON object through the settings form's token request and reacts to the
        /// parsed reply. Failures in the request, the parsing or the casts are logged rather than
        /// thrown.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LoadToken()
        {
            try
            {
                // success starts false, and it lives on the state object together with jData so
                // the action handed to the form below can read both.
                aox state = new aox();
                state.eyk = this;
                state.success = false;
                JObject request = new JObject();
                // GOORILdwHvl is cast to frmSetting here and to WinFormium in GetChromium, so it
                // must hold an object that passes both casts.
                string response = ((frmSetting)GOORILdwHvl).WeChat_Token_WbHttpRequest((string)GetString(151838), request, "");
                // Because of the as cast, a reply that parses to something other than a JSON
                // object, such as an array, leaves jData null and the method returns quietly.
                state.jData = nJ97rc2TWZ3H0o9WdfQL(response) as JObject;
                if (state.jData == null)
                {
                    return;
                }
                // success becomes true only when GCaadQ2Tp4cUeWlFQqWm returns false for the token
                // under string 27432. A missing key passes it a null token.
                if (!GCaadQ2Tp4cUeWlFQqWm(GetToken(state.jData, GetString(27432))))
                {
                    state.success = true;
                }
                // The action is handed over only when KudYcW2TzojKs8bkd5L7 returns true and
                // FoPkWy2IObStHTEUpXFy returns false for the form. Otherwise the parsed reply is
                // dropped.
                if (!KudYcW2TzojKs8bkd5L7(GOORILdwHvl) || FoPkWy2IObStHTEUpXFy(GOORILdwHvl))
                {
                    return;
                }
                d9wEI32IJ4Zi3HbGeTmd(GOORILdwHvl, new Action(state.eyl));
            }
            catch (Exception ex)
            {
                WriteLog(Concat2(GetString(153398), ex.ToString()));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowMessage15()
        {
            hTotIe2TqNft7Q85odw5(GetChromium(GOORILdwHvl), Concat3(GetString(42766), PVFQBr2TmvyEXQgBksDU(), GetString(8428)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowMessage16()
        {
            hTotIe2TqNft7Q85odw5(GetChromium(GOORILdwHvl), Concat3(GetString(42766), PVFQBr2TmvyEXQgBksDU(), GetString(8428)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void InitializeRuntime()
        {
            RuntimeHook.RuntimeInitHook.dLAftHAztdPYd();
        }

        /// <summary>
        /// Looks up a text by numeric id. The result is typed object, and callers cast it to string
        /// either directly or inside helpers such as Concat3 and IsNullOrEmpty.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetString(int id)
        {
            return n9FZwOeu7L4jkYcQ39x.zAZnaUe5xyDP8RUNLHu.Mp4RidGITrB(id);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object AddFunction(object target, object name) => ((JSObject)target).AddFunction((string)name);

        /// <summary>
        /// Uses +=, so calling this twice for one function registers the handler twice and runs it
        /// twice per call.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddExecuteHandler(object function, object handler) => ((JSFunction)function).Execute += (CfrV8HandlerExecuteEventHandler)handler;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool AlwaysTrue() => true;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool AlwaysFalse() => false;

        /// <summary>
        /// SelectFile_Execute treats a null result as no call data and casts the rest to Array and
        /// object[].
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetArguments(object args) => ((CfrV8HandlerExecuteEventArgs)args).Arguments;

        /// <summary>
        /// Action.BeginInvoke queues the delegate on a thread-pool thread. It works on .NET
        /// Framework but throws PlatformNotSupportedException on .NET Core and later.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object BeginInvokeAction(object action, object callback, object state) => ((Action)action).BeginInvoke((AsyncCallback)callback, state);

        /// <summary>
        /// string.Concat turns a null part into an empty string, so only a non-string argument
        /// makes this fail, with an InvalidCastException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object Concat2(object first, object second)
        {
            return string.Concat((string)first, (string)second);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void WriteLog(object message)
        {
            LogHelper.Log((string)message);
        }

        /// <summary>
        /// The JObject indexer returns null for a missing key rather than throwing, but obj must be
        /// a JObject or the cast throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetToken(object obj, object key) => ((JObject)obj)[(string)key];

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object CheckString(object value)
        {
            return CheckData.Check_String(value);
        }

        /// <summary>
        /// Both null and the empty string give true. A non-string value makes the cast throw.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsNullOrEmpty(object value)
        {
            return string.IsNullOrEmpty((string)value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetFileFilter()
        {
            return l8Km4UkicCvg1go4Re.d2b9WHSeJhjsQSIHGN.R3O2hcO4J5();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetFilter(object dialog, object filter) => ((FileDialog)dialog).Filter = (string)filter;

        /// <summary>
        /// Blocks until the dialog closes. OK is the only result that lets SelectFile_Execute
        /// continue.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static DialogResult ShowDialog(object dialog) => ((CommonDialog)dialog).ShowDialog();

        /// <summary>
        /// Is empty when no file was chosen, so SelectFile_Execute reads it only after an OK
        /// result.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetFileName(object dialog) => ((FileDialog)dialog).FileName;

        /// <summary>
        /// Reads the size in bytes from the file system and throws FileNotFoundException if the
        /// file is missing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static long GetLength(object file) => ((FileInfo)file).Length;

        /// <summary>
        /// form must be a WinFormium. The result is the first argument that every Show method
        /// passes to hTotIe2TqNft7Q85odw5.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetChromium(object form) => ((WinFormium)form).Chromium;

        /// <summary>
        /// Supplies the middle text for a file over Pic_Size_Max, in the place TNoN602TZC5ZRecEkZFY
        /// takes for the KF_Size_Max case.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetPicSizeMessage()
        {
            return l8Km4UkicCvg1go4Re.d2b9WHSeJhjsQSIHGN.lk3TZVpybe();
        }

        /// <summary>
        /// Handles null the same way as Concat2. Every message in this class is built here from a
        /// prefix, a middle text and string 8428.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object Concat3(object first, object second, object third)
        {
            return string.Concat((string)first, (string)second, (string)third);
        }
    }
}
