/*
 * Fetches audience data for one appid over HTTP, reshapes its distribution sections into a JObject
 * and queues a follow-up step on the owner control's UI thread. AVListRequest.Run does the request
 * and parsing on the calling thread, records the outcome in an mj instance's success flag and
 * stores the built object in an mk instance's jobj. It then posts callback.cyj through
 * BeginInvoke, but only when the control has a handle and is not disposed. CallbackInvoker.Notify
 * runs a JavaScript call in a browser frame when its result reports success. CallbackTarget holds
 * static helpers that cast object arguments and forward them to string, JSON, logging and WinForms
 * calls.
 */
using Net.HtmlUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using WCClient.Code.Common;
using WCClient.Code.Models;

namespace WCClient.Code.JSObjects
{
    public partial class JsDouyinObject : Chromium.WebBrowser.JSObject
    {
        private sealed partial class CallbackTarget
        {
            /// <summary>
            /// Looks up a string by numeric id; the cast throws InvalidCastException if the lookup
            /// yields a non-string object.
            /// </summary>
            internal static string GetString(int id)
            {
                return (string)s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(id);
            }

            /// <summary>
            /// Casts before testing, so null gives true but a non-string argument throws instead of
            /// returning false.
            /// </summary>
            internal static bool IsNullOrEmpty(object value)
            {
                return string.IsNullOrEmpty((string)value);
            }

            /// <summary>
            /// Uses the JObject string indexer, which returns null for a missing key rather than
            /// throwing.
            /// </summary>
            internal static object GetValue(object obj, object key) => ((JObject)obj)[(string)key];

            internal static bool CheckBool(object value)
            {
                return CheckData.Check_Bool(value);
            }

            /// <summary>
            /// string.Concat treats null as empty, so Concat(null, "a") yields "a".
            /// </summary>
            internal static object Concat(object first, object second)
            {
                return string.Concat((string)first, (string)second);
            }

            internal static void Log(object message)
            {
                LogHelper.Log((string)message);
            }

            /// <summary>
            /// Callers check this together with IsDisposed before BeginInvoke, because BeginInvoke
            /// on a control without a handle throws.
            /// </summary>
            internal static bool IsHandleCreated(object control) => ((System.Windows.Forms.Control)control).IsHandleCreated;

            internal static bool IsDisposed(object control) => ((System.Windows.Forms.Control)control).IsDisposed;

            internal static object BeginInvoke(object control, object method) => ((System.Windows.Forms.Control)control).BeginInvoke((Delegate)method);
        }

        /// <summary>
        /// Notify reads success to decide whether to act, and reads target for the browser and the
        /// script method name.
        /// </summary>
        private sealed class CallbackResult
        {
            public bool success;
            public CallbackTarget target;
        }

        private sealed class CallbackInvoker
        {
            public JObject obj;
            public CallbackResult result;

            /// <summary>
            /// With success false this returns without touching the page. Otherwise it builds
            /// "method + fixed text + argument + fixed text" from the data field of obj and
            /// executes it in the frame named by the lookup.
            /// </summary>
            internal void Notify()
            {
                if (!result.success)
                {
                    return;
                }
                result.target.cya.gCOmqM7ZSS7.Chromium.Browser.GetFrame(GetString(19246)).ExecuteJavaScript(result.target.method + GetString(393604) + ToScriptArgument(obj[GetString(27640)]) + GetString(702));
            }

            /// <summary>
            /// A string token holding JSON is passed as parsed JSON rather than a quoted string:
            /// the string "123" becomes 123, while "abc" fails to parse and falls back to the
            /// quoted literal "abc". Non-string tokens are written as compact JSON.
            /// </summary>
            private static string ToScriptArgument(JToken token)
            {
                if (token.Type == JTokenType.String)
                {
                    try
                    {
                        return JToken.Parse((string)token).ToString(Formatting.None);
                    }
                    catch (JsonReaderException)
                    {
                    }
                }
                return token.ToString(Formatting.None);
            }

            private static string GetString(int id)
            {
                return (string)s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(id);
            }
        }

        private sealed partial class AVListRequest
        {
            public JsDouyinObject owner;
            public string appid;

            /// <summary>
            /// Runs synchronously and swallows every exception into the log, so a failure before
            /// the BeginInvoke step means no callback is queued.
            /// </summary>
            internal void Run()
            {
                mj state = new mj();
                state.cyh = this;
                // Starts false. Only a response whose status check passes sets it to true.
                state.success = false;
                try
                {
                    mk callback = new mk();
                    callback.cyi = state;
                    callback.jobj = null;
                    // Sends appid as the only parameter with an empty body. A null or empty
                    // response skips parsing, but the callback is still queued with success false
                    // and jobj null.
                    string response = owner.gCOmqM7ZSS7.DoYinHttpRequest(GetString(393646), new Dictionary<string, string> { { GetString(9410), appid } }, "");
                    if (!string.IsNullOrEmpty(response))
                    {
                        JObject data = JsonConvert.DeserializeObject<JObject>(response);
                        // Parsing continues only when the status field exists and
                        // CheckData.Check_Bool returns false for it. A missing field or a true
                        // result logs the raw response instead.
                        if (data != null && data[GetString(27622)] != null && !CheckData.Check_Bool(data[GetString(27622)]))
                        {
                            // When the data field is missing or equals the fixed sentinel string,
                            // jobj stays null, yet success is still set at the end of this branch.
                            if (data[GetString(27640)] != null && data[GetString(27640)].ToString() != GetString(393668))
                            {
                                // The data field is deserialized again from its text form. For a
                                // string token, ToString gives the raw JSON text it contains.
                                data = JsonConvert.DeserializeObject<JObject>(data[GetString(27640)].ToString());
                                // Writes to a static field, so the latest successful request
                                // overwrites any earlier value.
                                DYDataRed.fansnumber = CheckData.Check_Long(data[GetString(393680)]);
                                callback.jobj = new JObject();

                                // Every section follows one pattern. A missing section adds its
                                // output key with null. A present section is deserialized and
                                // passed to owner.tJSmqoQ8yPF with the section key, and a null or
                                // empty result is stored as null.
                                JToken genders = data[GetString(113484)];
                                if (genders != null)
                                {
                                    List<EveryDistributions> genderList = JsonConvert.DeserializeObject<List<EveryDistributions>>(genders.ToString());
                                    List<ModeOne> genderModes = owner.tJSmqoQ8yPF(genderList, GetString(113484));
                                    callback.jobj.Add(GetString(393708), genderModes != null && genderModes.Count != 0 ? JToken.FromObject(genderModes) : null);
                                }
                                else
                                {
                                    callback.jobj.Add(GetString(393708), null);
                                }

                                JToken ages = data[GetString(393724)];
                                if (ages != null)
                                {
                                    List<EveryDistributions> ageList = JsonConvert.DeserializeObject<List<EveryDistributions>>(ages.ToString());
                                    List<ModeOne> ageModes = owner.tJSmqoQ8yPF(ageList, GetString(393724));
                                    callback.jobj.Add(GetString(393762), ageModes != null && ageModes.Count != 0 ? JToken.FromObject(ageModes) : null);
                                }
                                else
                                {
                                    callback.jobj.Add(GetString(393762), null);
                                }

                                JToken regions = data[GetString(393778)];
                                if (regions != null)
                                {
                                    List<EveryDistributions> regionList = JsonConvert.DeserializeObject<List<EveryDistributions>>(regions.ToString());
                                    List<ModeOne> regionModes = owner.tJSmqoQ8yPF(regionList, GetString(393778));
                                    callback.jobj.Add(GetString(37622), regionModes != null && regionModes.Count != 0 ? JToken.FromObject(regionModes) : null);
                                }
                                else
                                {
                                    callback.jobj.Add(GetString(37622), null);
                                }

                                // Unlike the other sections, this one deserializes into
                                // FlowContributions and maps through owner.QlimqmZq1XV.
                                JToken flows = data[GetString(113752)];
                                if (flows != null)
                                {
                                    List<FlowContributions> flowList = JsonConvert.DeserializeObject<List<FlowContributions>>(flows.ToString());
                                    List<ModeOne> flowModes = owner.QlimqmZq1XV(flowList, GetString(113752));
                                    callback.jobj.Add(GetString(393822), flowModes != null && flowModes.Count != 0 ? JToken.FromObject(flowModes) : null);
                                }
                                else
                                {
                                    callback.jobj.Add(GetString(393822), null);
                                }

                                JToken devices = data[GetString(113620)];
                                if (devices != null)
                                {
                                    List<EveryDistributions> deviceList = JsonConvert.DeserializeObject<List<EveryDistributions>>(devices.ToString());
                                    List<ModeOne> deviceModes = owner.tJSmqoQ8yPF(deviceList, GetString(113620));
                                    callback.jobj.Add(GetString(393838), deviceModes != null && deviceModes.Count != 0 ? JToken.FromObject(deviceModes) : null);
                                }
                                else
                                {
                                    callback.jobj.Add(GetString(393838), null);
                                }

                                // This section is copied as deserialized, with no mapping step.
                                JToken interests = data[GetString(393854)];
                                if (interests != null)
                                {
                                    List<EveryDistributions> interestList = JsonConvert.DeserializeObject<List<EveryDistributions>>(interests.ToString());
                                    callback.jobj.Add(GetString(393910), interestList != null && interestList.Count != 0 ? JToken.FromObject(interestList) : null);
                                }
                                else
                                {
                                    callback.jobj.Add(GetString(393910), null);
                                }

                                JToken activity = data[GetString(393928)];
                                if (activity != null)
                                {
                                    List<EveryDistributions> activityList = JsonConvert.DeserializeObject<List<EveryDistributions>>(activity.ToString());
                                    List<ModeOne> activityModes = owner.tJSmqoQ8yPF(activityList, GetString(393928));
                                    callback.jobj.Add(GetString(393976), activityModes != null && activityModes.Count != 0 ? JToken.FromObject(activityModes) : null);
                                }
                                else
                                {
                                    callback.jobj.Add(GetString(393976), null);
                                }
                            }
                            // Set even when jobj was left null by the sentinel check above.
                            callback.cyi.success = true;
                        }
                        else
                        {
                            LogHelper.Log(GetString(393996) + response);
                        }
                    }
                    // Skips posting when the handle is missing or the control is disposed. In that
                    // case the parsed result is dropped without a log entry.
                    if (owner.gCOmqM7ZSS7.IsHandleCreated && !owner.gCOmqM7ZSS7.IsDisposed)
                    {
                        // Queues the callback on the control's thread and returns without waiting
                        // for it to run.
                        owner.gCOmqM7ZSS7.BeginInvoke(new Action(callback.cyj));
                    }
                }
                catch (Exception ex)
                {
                    // Catches HTTP and JSON failures alike. A throw before the post leaves the
                    // page without any callback.
                    LogHelper.Log(GetString(394068) + ex.ToString());
                }
            }

            /// <summary>
            /// Same id-to-string lookup as the other GetString helpers, with the same cast
            /// behaviour.
            /// </summary>
            private static string GetString(int id)
            {
                return (string)s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(id);
            }
        }
    }
}
