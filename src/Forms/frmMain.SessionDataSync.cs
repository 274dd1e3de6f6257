/*
 * Reports the outcome of sending a message and of syncing session data, both to a local message
 * cache and to the embedded Chromium page. MessageSender.SendMessage writes a status number into
 * the cached MessageItem and, only on failure, runs a JavaScript call in a named frame with a JSON
 * payload. PushContext.SyncSessionData runs an HTTP GET built from session fields, decides success
 * from the reply, and posts ReplyDataBuilder.PushDataToBrowser onto the form's UI thread. That
 * builder reads clientmsgid, data and bvc through its bve reference to the PushContext that
 * created it, then either updates the cache or pushes a failure status to the same frame.
 */
using Chromium;
using Chromium.WebBrowser;
using Net.HtmlUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.Models;

namespace WCClient.Forms
{
    public partial class frmMain : Formium
    {
        /// <summary>
        /// Static adapters that cast their object arguments to the CEF browser, frame and Json.NET
        /// types and forward the call; passing any other type throws InvalidCastException.
        /// </summary>
        private sealed class BrowserScriptHelpers
        {
            internal static object GetBrowser(object a) => ((BrowserCore)a).Browser;

            internal static object GetFrameByName(object a, object b) => ((CfxBrowser)a).GetFrame((string)b);

            internal static object SerializeToJsonText(object a, Formatting b)
            {
                return JsonConvert.SerializeObject(a, b);
            }

            internal static void ExecuteScript(object a, object b) => ((CfxFrame)a).ExecuteJavaScript((string)b);
        }

        private sealed partial class MessageSender
        {
            /// <summary>
            /// The cached MessageItem is chosen by a key string made of msgid between two table
            /// strings, and its status entry becomes 4 when success is true or 3 when false.
            /// </summary>
            internal void SendMessage()
            {
                MessageCacheManager.UpdateCacheModel<MessageItem>(new Dictionary<string, object> { { (string)GetResourceString(22140), success ? 4 : 3 } }, (string)ConcatThreeStrings(GetResourceString(149842), GetMessageId(bva.msg), GetResourceString(382)));

                if (success)
                {
                    return;
                }

                // Failure path: the payload holds the client-side message id and status 3. It is
                // serialized without indentation and wrapped between two table strings to form the
                // script run in the named frame of bva.bux.
                JObject data = new JObject();
                AddJsonProperty(data, GetResourceString(23110), StringToJToken(GetClientMessageId(bva.msg)));
                AddJsonProperty(data, GetResourceString(22140), IntToJToken(3));
                RunFrameScript(GetFrameFromBrowser(GetBrowserFromCore(GetChromiumFromFormium(bva.bux)), GetResourceString(17082)), ConcatThreeStrings(GetResourceString(362064), SerializeMessageToJson(data, Formatting.None), GetResourceString(500)));
            }

            /// <summary>
            /// Every text here comes from the shared string table by integer key; the same key
            /// names the status entry in all three classes.
            /// </summary>
            internal static object GetResourceString(int a)
            {
                return StringResources.StringTable.uh64Pyi0bfp(a);
            }

            internal static object GetMessageId(object a) => ((MessageItem)a).msgid;

            /// <summary>
            /// A null argument concatenates as an empty string, but a non-string argument fails the
            /// cast.
            /// </summary>
            internal static object ConcatThreeStrings(object a, object b, object c)
            {
                return (string)a + (string)b + (string)c;
            }

            internal static object GetClientMessageId(object a) => ((MessageItem)a).clientmsgid;

            internal static object StringToJToken(object a)
            {
                return (JToken)(string)a;
            }

            internal static void AddJsonProperty(object a, object b, object c) => ((JObject)a).Add((string)b, (JToken)c);

            internal static object IntToJToken(int a)
            {
                return (JToken)a;
            }

            internal static object GetChromiumFromFormium(object a) => ((Formium)a).Chromium;

            internal static object GetBrowserFromCore(object a) => ((BrowserCore)a).Browser;

            internal static object GetFrameFromBrowser(object a, object b) => ((CfxBrowser)a).GetFrame((string)b);

            internal static object SerializeMessageToJson(object a, Formatting b)
            {
                return JsonConvert.SerializeObject(a, b);
            }

            internal static void RunFrameScript(object a, object b) => ((CfxFrame)a).ExecuteJavaScript((string)b);
        }

        private sealed partial class PushContext
        {
            internal void SyncSessionData()
            {
                try
                {
                    // The builder keeps a reference to this context, so PushDataToBrowser can
                    // later read clientmsgid, data and bvc on the UI thread.
                    frmMain.ReplyDataBuilder builder = new frmMain.ReplyDataBuilder();
                    builder.bve = this;

                    // Four request parameters: session id, visitorid, clientmsgid and access way,
                    // with the numeric ones turned to text by ToString.
                    Dictionary<string, string> parameters = new Dictionary<string, string>();
                    long sessionId = GetSessionId(session);
                    parameters.Add((string)GetLocalizedText(8128), sessionId.ToString());
                    parameters.Add((string)GetLocalizedText(8062), visitorid);
                    parameters.Add((string)GetLocalizedText(23110), clientmsgid);
                    int accessWay = GetAccessWay(session);
                    parameters.Add((string)GetLocalizedText(14084), accessWay.ToString());

                    // URL is server URL, a table string, account id, another table string and the
                    // local time's tick count, so calls made at different instants produce
                    // different URLs.
                    object[] urlParts = new object[5];
                    urlParts[0] = Config.ServerURL;
                    urlParts[1] = GetLocalizedText(84380);
                    urlParts[2] = (object)Config.AccountID;
                    urlParts[3] = GetLocalizedText(10246);
                    urlParts[4] = (object)GetCurrentTime().Ticks;
                    string url = (string)ConcatObjects(urlParts);

                    string response = RequestCommon.HttpGetData(url, (string)GetLocalizedText(362664), parameters);
                    // success starts false and becomes true only if the reply is non-empty,
                    // differs from a fixed table string, and the checked field does not read as
                    // true. For example, an empty reply leaves it false, and the page later
                    // receives status 2.
                    builder.success = false;

                    if (!IsEmptyString(response) && CompareStrings(GetLocalizedText(25222), response) != 0)
                    {
                        // A reply that parses to an array or scalar gives null here; indexing it
                        // then throws, control goes to the catch block, and nothing is posted to
                        // the UI.
                        JObject result = ParseJson(response) as JObject;

                        if (!CheckBool(GetJsonValue(result, GetLocalizedText(25248))))
                        {
                            builder.success = true;
                        }
                    }

                    // BeginInvoke throws on a control that has no window handle or is disposed, so
                    // in those cases the result is dropped without any cache or page update.
                    if (IsHandleCreated(bvc) && !IsDisposed(bvc))
                    {
                        BeginInvokeOnUi(bvc, new Action(builder.PushDataToBrowser));
                    }
                }
                catch (Exception ex)
                {
                    // Network, parse and cast failures all end here: the exception text is logged
                    // after a table prefix, and neither the cache nor the page is touched.
                    LogError(ConcatTwoStrings(GetLocalizedText(362686), ex.ToString()));
                }
            }

            internal static object GetLocalizedText(int a)
            {
                return StringResources.StringTable.uh64Pyi0bfp(a);
            }

            internal static long GetSessionId(object a) => ((SessionItem)a).sessionid;

            internal static int GetAccessWay(object a) => ((SessionItem)a).accessway;

            internal static DateTime GetCurrentTime()
            {
                return DateTime.Now;
            }

            /// <summary>
            /// string.Concat calls ToString on each element, treating null elements as empty, so
            /// the long tick count joins the URL as digits.
            /// </summary>
            internal static object ConcatObjects(object a)
            {
                return string.Concat((object[])a);
            }

            internal static bool IsEmptyString(object a)
            {
                return string.IsNullOrEmpty((string)a);
            }

            /// <summary>
            /// string.Compare is culture-sensitive and case-sensitive; only a result of 0 counts as
            /// equal.
            /// </summary>
            internal static int CompareStrings(object a, object b)
            {
                return string.Compare((string)a, (string)b);
            }

            internal static object ParseJson(object a)
            {
                return JsonConvert.DeserializeObject((string)a);
            }

            internal static object GetJsonValue(object a, object b) => ((JObject)a)[(string)b];

            internal static bool CheckBool(object a)
            {
                return CheckData.Check_Bool(a);
            }

            internal static bool IsHandleCreated(object a) => ((Control)a).IsHandleCreated;

            internal static bool IsDisposed(object a) => ((Control)a).IsDisposed;

            internal static object BeginInvokeOnUi(object a, object b) => ((Control)a).BeginInvoke((Delegate)b);

            internal static object ConcatTwoStrings(object a, object b)
            {
                return (string)a + (string)b;
            }

            internal static void LogError(object a)
            {
                LogHelper.Log((string)a);
            }
        }

        private sealed partial class ReplyDataBuilder
        {
            /// <summary>
            /// Runs on the UI thread via BeginInvoke, after the HTTP call has completed.
            /// </summary>
            internal void PushDataToBrowser()
            {
                if (success)
                {
                    // Success stores status 0 in the cached MessageItem whose key wraps
                    // clientmsgid, using a different prefix string from SendMessage, which keys on
                    // msgid instead.
                    MessageCacheManager.UpdateCacheModel<MessageItem>(new Dictionary<string, object> { { (string)GetResourceText(22140), (object)0 } }, (string)ConcatThreeTexts(GetResourceText(22154), bve.clientmsgid, GetResourceText(382)));
                    return;
                }

                // Failure overwrites the context's data with a fresh object holding clientmsgid
                // and status 2, then runs it as script in the named frame of bve.bvc, using the
                // same wrapping strings as SendMessage.
                bve.data = new JObject();
                AddJsonField(bve.data, GetResourceText(23110), TextToJToken(bve.clientmsgid));
                AddJsonField(bve.data, GetResourceText(22140), NumberToJToken(2));
                RunScript(GetFrameByUrl(GetBrowserCoreHost(GetChromiumHost(bve.bvc)), GetResourceText(17082)), ConcatThreeTexts(GetResourceText(362064), SerializeReplyToJson(bve.data, Formatting.None), GetResourceText(500)));
            }

            internal static object GetResourceText(int a)
            {
                return StringResources.StringTable.uh64Pyi0bfp(a);
            }

            internal static object ConcatThreeTexts(object a, object b, object c)
            {
                return (string)a + (string)b + (string)c;
            }

            internal static object TextToJToken(object a)
            {
                return (JToken)(string)a;
            }

            internal static void AddJsonField(object a, object b, object c) => ((JObject)a).Add((string)b, (JToken)c);

            internal static object NumberToJToken(int a)
            {
                return (JToken)a;
            }

            internal static object GetChromiumHost(object a) => ((Formium)a).Chromium;

            internal static object GetBrowserCoreHost(object a) => ((BrowserCore)a).Browser;

            internal static object GetFrameByUrl(object a, object b) => ((CfxBrowser)a).GetFrame((string)b);

            internal static object SerializeReplyToJson(object a, Formatting b)
            {
                return JsonConvert.SerializeObject(a, b);
            }

            internal static void RunScript(object a, object b) => ((CfxFrame)a).ExecuteJavaScript((string)b);
        }

        private sealed class MaterialContext
        {
        }
    }
}
