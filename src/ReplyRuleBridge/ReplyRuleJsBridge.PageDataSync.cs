/*
 * Two nested helper classes each run one fetch-and-render flow against a browser frame in the
 * owning form. The flow first runs a starting script in the frame. When both numeric fields of
 * data are zero and a cached JObject is already held on the bridge, that cached object is replayed
 * through BeginInvoke. Otherwise the form, cast to frmSetting, performs the request, and the JSON
 * reply is checked. On success the result object is written into the frame as script text built
 * from a serialized copy. Any exception is logged rather than thrown.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Windows.Forms;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Forms;
using StringTable = n9FZwOeu7L4jkYcQ39x.zAZnaUe5xyDP8RUNLHu;

namespace ReplyRuleBridge
{
    partial class ReplyRuleJsBridge : Chromium.WebBrowser.JSObject
    {
        /// <summary>
        /// Resolves a numeric id through StringTable. Every script, endpoint, JSON key and log
        /// prefix below comes from here, so changing an id changes which text is used.
        /// </summary>
        private static string LookupText(int id)
        {
            return (string)StringTable.Mp4RidGITrB(id);
        }

        private sealed partial class aoh
        {
            /// <summary>
            /// Work that touches the form afterwards is posted through BeginInvoke on
            /// exa.GOORILdwHvl, while the request itself runs on the calling thread.
            /// </summary>
            internal void exb()
            {
                try
                {
                    exa.GOORILdwHvl.Chromium.Browser.GetFrame(LookupText(19118)).ExecuteJavaScript(LookupText(418686));

                    // A true flag in data clears both cached objects on exa. The cache check below
                    // then cannot hit, so a fresh request is forced. mDRRIALaENP is cleared here
                    // but never read in this file.
                    if (CheckData.Check_Bool(data[LookupText(418868)]))
                    {
                        exa.mDRRIALaENP = null;
                        exa.fbPRISnNgyW = null;
                    }

                    // The cache is reused only when both fields are zero. For example, 0 and 0
                    // with a cached object replays it, while 0 and 5 always sends a request.
                    if (exa.fbPRISnNgyW != null
                        && CheckData.Check_Int(data[LookupText(418738)]) == 0
                        && CheckData.Check_Long(data[LookupText(418774)]) == 0)
                    {
                        exa.GOORILdwHvl.BeginInvoke(new Action(PushCachedResult));
                        return;
                    }

                    // The call returns the whole response as a string before parsing starts, so
                    // this method waits for the request to complete.
                    string response = ((frmSetting)exa.GOORILdwHvl).WeChat_Token_WbHttpRequest(LookupText(152216), data, "");
                    // A response equal to the text for id 27406 ends the flow silently, with no UI
                    // update and no error handler.
                    if (string.Compare(LookupText(27406), response) == 0)
                    {
                        return;
                    }

                    // Reply text whose top level is not a JSON object gives null here, which
                    // routes to the parse-failure handler.
                    JObject json = JsonConvert.DeserializeObject(response) as JObject;
                    if (json == null)
                    {
                        exa.GOORILdwHvl.BeginInvoke(new Action(exa.sTcRIGOwylx));
                        return;
                    }

                    // The reply flag is inverted, so a true value in that field means failure.
                    bool success = !CheckData.Check_Bool(json[LookupText(27432)]);

                    // BeginInvoke needs a created, undisposed handle, so this check must come
                    // before the failure and success branches that post to the form.
                    if (!exa.GOORILdwHvl.IsHandleCreated || exa.GOORILdwHvl.IsDisposed)
                    {
                        return;
                    }

                    if (!success)
                    {
                        exa.GOORILdwHvl.BeginInvoke(new Action(exa.stSRIa50JdC));
                        return;
                    }

                    // The payload is turned into text and parsed again. A missing key throws
                    // inside ToString and ends in the catch block, and a non-object payload
                    // returns silently.
                    JObject result = JsonConvert.DeserializeObject(json[LookupText(27486)].ToString()) as JObject;
                    if (result == null)
                    {
                        return;
                    }

                    // Uses the same zero-zero test as the cache lookup, so only results that could
                    // later be replayed are stored.
                    if (CheckData.Check_Int(data[LookupText(418738)]) == 0
                        && CheckData.Check_Long(data[LookupText(418774)]) == 0)
                    {
                        exa.fbPRISnNgyW = result;
                    }

                    // The script is built from a prefix, compact JSON using the shared
                    // DateTimeConverter, a separator, a raw value from data inserted as is, and a
                    // suffix.
                    exa.GOORILdwHvl.Chromium.Browser.GetFrame(LookupText(19118)).ExecuteJavaScript(string.Concat(
                        LookupText(418886),
                        JsonConvert.SerializeObject(result, Formatting.None, new JsonConverter[] { Consts.DateTimeConverter }),
                        LookupText(398348),
                        data[LookupText(418856)],
                        LookupText(8428)));
                }
                catch (Exception ex)
                {
                    // Logs exceptions from any step, including the frame calls and the request,
                    // with a prefix, and nothing is rethrown.
                    LogHelper.Log(LookupText(152658) + ex.ToString());
                }
            }

            /// <summary>
            /// Replays the cached object using the same script layout, but it reads the data field
            /// at the time it runs.
            /// </summary>
            internal void PushCachedResult()
            {
                exa.GOORILdwHvl.Chromium.Browser.GetFrame(LookupText(19118)).ExecuteJavaScript(string.Concat(
                    LookupText(418886),
                    JsonConvert.SerializeObject(exa.fbPRISnNgyW, Formatting.None, new JsonConverter[] { Consts.DateTimeConverter }),
                    LookupText(398348),
                    data[LookupText(418856)],
                    LookupText(8428)));
            }
        }

        private sealed partial class aoi
        {
            /// <summary>
            /// Request payload; it is both sent to the endpoint and read for the cache test and the
            /// script value.
            /// </summary>
            public JObject data;

            /// <summary>
            /// Owning bridge, which holds the form and the cached result rW5RIn4wpiL.
            /// </summary>
            public ReplyRuleJsBridge exd;

            /// <summary>
            /// Follows the exb flow with its own starting script, endpoint, cache field, handlers
            /// and log prefix. It has no reset flag, so the cache only changes when a new zero-zero
            /// result arrives.
            /// </summary>
            internal void exe()
            {
                try
                {
                    exd.GOORILdwHvl.Chromium.Browser.GetFrame(LookupText(19118)).ExecuteJavaScript(LookupText(418952));

                    if (exd.rW5RIn4wpiL != null
                        && CheckData.Check_Int(data[LookupText(418738)]) == 0
                        && CheckData.Check_Long(data[LookupText(418774)]) == 0)
                    {
                        exd.GOORILdwHvl.BeginInvoke(new Action(PushCachedResult));
                        return;
                    }

                    string response = ((frmSetting)exd.GOORILdwHvl).WeChat_Token_WbHttpRequest(LookupText(152174), data, "");
                    if (string.Compare(LookupText(27406), response) == 0)
                    {
                        return;
                    }

                    JObject json = JsonConvert.DeserializeObject(response) as JObject;
                    if (json == null)
                    {
                        exd.GOORILdwHvl.BeginInvoke(new Action(exd.jyyRIwOEfSr));
                        return;
                    }

                    bool success = !CheckData.Check_Bool(json[LookupText(27432)]);

                    if (!exd.GOORILdwHvl.IsHandleCreated || exd.GOORILdwHvl.IsDisposed)
                    {
                        return;
                    }

                    if (!success)
                    {
                        exd.GOORILdwHvl.BeginInvoke(new Action(exd.XDmRIvg0421));
                        return;
                    }

                    JObject result = JsonConvert.DeserializeObject(json[LookupText(27486)].ToString()) as JObject;
                    if (result == null)
                    {
                        return;
                    }

                    if (CheckData.Check_Int(data[LookupText(418738)]) == 0
                        && CheckData.Check_Long(data[LookupText(418774)]) == 0)
                    {
                        exd.rW5RIn4wpiL = result;
                    }

                    exd.GOORILdwHvl.Chromium.Browser.GetFrame(LookupText(19118)).ExecuteJavaScript(string.Concat(
                        LookupText(418998),
                        JsonConvert.SerializeObject(result, Formatting.None, new JsonConverter[] { Consts.DateTimeConverter }),
                        LookupText(398348),
                        data[LookupText(418856)],
                        LookupText(8428)));
                }
                catch (Exception ex)
                {
                    LogHelper.Log(LookupText(152734) + ex.ToString());
                }
            }

            /// <summary>
            /// Replays rW5RIn4wpiL with the prefix for id 418998, matching the success path of exe.
            /// </summary>
            internal void PushCachedResult()
            {
                exd.GOORILdwHvl.Chromium.Browser.GetFrame(LookupText(19118)).ExecuteJavaScript(string.Concat(
                    LookupText(418998),
                    JsonConvert.SerializeObject(exd.rW5RIn4wpiL, Formatting.None, new JsonConverter[] { Consts.DateTimeConverter }),
                    LookupText(398348),
                    data[LookupText(418856)],
                    LookupText(8428)));
            }
        }
    }
}
