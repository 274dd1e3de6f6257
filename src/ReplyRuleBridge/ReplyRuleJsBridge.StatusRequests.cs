/*
 * Posts JSON data over HTTP and routes the parsed reply back to the UI thread, for a partial
 * bridge class. CallProxy gives static helpers that cast their object arguments and forward them
 * to string, JSON, WinForms control and logging calls. FirstRequest and SecondRequest each send
 * their data through the settings form held by the owning bridge. Each then picks one of the
 * owner's callbacks from the reply and queues it on that form with BeginInvoke. Every exception in
 * a run is logged, not thrown.
 */
using System;
using System.Linq;
using Chromium;
using System.Windows.Forms;
using Chromium.WebBrowser;
using Chromium.Remote.Event;
using Chromium.Event;
using System.Web;
using Newtonsoft.Json;
using WCClient.Code.Common;
using WCClient.Code;
using WCClient.Forms;
using Newtonsoft.Json.Linq;


namespace ReplyRuleBridge {
    partial class ReplyRuleJsBridge : JSObject {

        private sealed partial class CallProxy {
            /// <summary>
            /// Uses culture-sensitive string ordering, so zero means equal. A null argument sorts
            /// before any string, and a non-string argument throws an InvalidCastException from the
            /// cast.
            /// </summary>
            internal static int CompareText(object a, object b) {
                return string.Compare((string)a, (string)b);
            }

            /// <summary>
            /// The result is untyped and may be an object, array or scalar, so callers narrow it
            /// themselves.
            /// </summary>
            internal static object ParseJson(object a) {
                return JsonConvert.DeserializeObject((string)a);
            }

            internal static bool ToBool(object a) {
                return CheckData.Check_Bool(a);
            }

            internal static object ToText(object a) {
                return CheckData.Check_String(a);
            }

            /// <summary>
            /// This check and the one below guard BeginInvoke, which needs a live window handle.
            /// </summary>
            internal static bool IsHandleCreated(object a) => ((Control)a).IsHandleCreated;

            internal static bool IsDisposed(object a) => ((Control)a).IsDisposed;

            /// <summary>
            /// The third argument must be a JsonConverter array or null, or the cast throws.
            /// </summary>
            internal static object Serialize(object a, Formatting b, object c) {
                return JsonConvert.SerializeObject(a, b, (JsonConverter[])c);
            }

            /// <summary>
            /// Null elements of the array are concatenated as empty strings.
            /// </summary>
            internal static object ConcatAll(object a) {
                return string.Concat((object[])a);
            }

            internal static object Concat(object a, object b) {
                return string.Concat((string)a, (string)b);
            }

            internal static void Log(object a) {
                LogHelper.Log((string)a);
            }
        }

        /// <summary>
        /// Its fields must be set before Run, which reads both.
        /// </summary>
        private sealed class FirstRequest {
            public JObject data;
            public ReplyRuleJsBridge owner;

            /// <summary>
            /// Runs on the calling thread and blocks on the HTTP call. All UI work is handed back
            /// to the form through BeginInvoke.
            /// </summary>
            internal void Run() {
                try {
                    frmSetting form = (frmSetting)owner.GOORILdwHvl;
                    string re = form.WeChat_Token_WbHttpRequest(Text(152140), data, "");
                    bool failed = false;
                    JObject json = null;
                    string url = string.Empty;
                    // A reply equal to the looked-up text ends the run silently, with no callback
                    // queued.
                    if (string.Compare(Text(27406), re) == 0) {
                        return;
                    }
                    // A reply that is valid JSON but not an object, such as an array, also becomes
                    // null here and takes the error callback.
                    json = JsonConvert.DeserializeObject(re) as JObject;
                    if (json == null) {
                        form.BeginInvoke(new Action(owner.eLKRI3uioil));
                        return;
                    }
                    // A flag that Check_Bool reports as false, including a missing one, marks the
                    // run as failed.
                    if (!CheckData.Check_Bool(json[Text(27432)])) {
                        failed = true;
                    } else {
                        url = (string)CheckData.Check_String(json[Text(27450)]);
                    }
                    // BeginInvoke throws on a form without a handle, so a closed form ends the run
                    // quietly.
                    if (!form.IsHandleCreated || form.IsDisposed) {
                        return;
                    }
                    if (failed) {
                        // Queues the callback on the form's UI thread and returns without waiting
                        // for it.
                        form.BeginInvoke(new Action(owner.XnBRITnsJsw));
                    } else {
                        form.BeginInvoke(new Action(owner.N3xRIlnlCUZ));
                    }
                } catch (Exception ex) {
                    // The looked-up prefix and the full exception text are written together as one
                    // log entry.
                    LogHelper.Log(Text(152818) + ex.ToString());
                }
            }

            /// <summary>
            /// Resolves a numeric id to text through the shared lookup, so keys and messages are
            /// not written out in this code.
            /// </summary>
            private static string Text(int id) {
                return (string)n9FZwOeu7L4jkYcQ39x.zAZnaUe5xyDP8RUNLHu.Mp4RidGITrB(id);
            }
        }

        /// <summary>
        /// Follows the same steps as FirstRequest, with its own request key and its own three owner
        /// callbacks.
        /// </summary>
        private sealed class SecondRequest {
            public JObject data;
            public ReplyRuleJsBridge owner;

            internal void Run() {
                try {
                    frmSetting form = (frmSetting)owner.GOORILdwHvl;
                    string re = form.WeChat_Token_WbHttpRequest(Text(152108), data, "");
                    bool failed = false;
                    JObject json = null;
                    string url = string.Empty;
                    if (string.Compare(Text(27406), re) == 0) {
                        return;
                    }
                    json = JsonConvert.DeserializeObject(re) as JObject;
                    if (json == null) {
                        form.BeginInvoke(new Action(owner.gaERI2p5asr));
                        return;
                    }
                    if (!CheckData.Check_Bool(json[Text(27432)])) {
                        failed = true;
                    } else {
                        url = (string)CheckData.Check_String(json[Text(27450)]);
                    }
                    if (!form.IsHandleCreated || form.IsDisposed) {
                        return;
                    }
                    if (failed) {
                        form.BeginInvoke(new Action(owner.h4hRI0PNuHA));
                    } else {
                        form.BeginInvoke(new Action(owner.z0vRIfSIUg0));
                    }
                } catch (Exception ex) {
                    LogHelper.Log(Text(152818) + ex.ToString());
                }
            }

            private static string Text(int id) {
                return (string)n9FZwOeu7L4jkYcQ39x.zAZnaUe5xyDP8RUNLHu.Mp4RidGITrB(id);
            }
        }

        private sealed partial class ThirdRequest {
            /// <summary>
            /// Holds the same payload and owner pair as the two request classes above.
            /// </summary>
            public JObject data;
            public ReplyRuleJsBridge owner;
        }
    }
}
