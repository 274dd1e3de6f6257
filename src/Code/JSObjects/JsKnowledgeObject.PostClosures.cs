/*
 * Sends data from the browser to a server and hands the outcome back to the UI thread. aum.flj
 * copies fields of a JObject into a form dictionary and sends it with RequestCommon.HttpGetData.
 * It then parses the JSON reply into a success flag and an error text. These results live in an
 * aun instance, which also keeps its parent aum in flk. Finally the instance's fll is queued on
 * XjZmYAqdw4q's thread through BeginInvoke.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using WCClient.Code.Common;
using Newtonsoft.Json;
using System.Web;

namespace WCClient.Code.JSObjects
{
    public partial class JsKnowledgeObject : Chromium.WebBrowser.JSObject
    {
        private sealed partial class aul
        {
            /// <summary>
            /// Uses the success flag to pick which script runs. On success, flg.data is serialized
            /// as compact JSON and spliced into a script run in the frame returned by GetFrame.
            /// Otherwise a script with no data is run through the Chromium wrapper. Both scripts
            /// end with "});", which closes a call they open.
            /// </summary>
            internal void flh()
            {
                if (success)
                {
                    flg.fle.XjZmYAqdw4q.Chromium.Browser.GetFrame("").ExecuteJavaScript("" + JsonConvert.SerializeObject(flg.data, Formatting.None) + "});");
                }
                else
                {
                    flg.fle.XjZmYAqdw4q.Chromium.ExecuteJavascript("" + "" + "});");
                }
            }
        }

        /// <summary>
        /// Holds the incoming JObject and its owning JsKnowledgeObject, which flj needs.
        /// </summary>
        private sealed class aum
        {
            public JObject data;
            public JsKnowledgeObject fli;

            /// <summary>
            /// Any exception here is logged and swallowed, and in that case nothing is queued back
            /// to the UI thread.
            /// </summary>
            internal void flj()
            {
                try
                {
                    aun state = new aun();
                    state.flk = this;
                    // Check_Long turns the token into a long. A result of 0 changes the extra
                    // field added below and the second argument of the request.
                    state.id = CheckData.Check_Long(data[""]);
                    state.dicdata = new Dictionary<string, string>();
                    // Some values go through HttpUtility.UrlEncode and others are added unchanged.
                    state.dicdata.Add("", data[""].ToString());
                    state.dicdata.Add("", HttpUtility.UrlEncode(data[""].ToString()));
                    state.dicdata.Add("", HttpUtility.UrlEncode(data[""].ToString()));
                    state.dicdata.Add("", HttpUtility.UrlEncode(data[""].ToString()));
                    state.dicdata.Add("", HttpUtility.UrlEncode(data[""].ToString()));
                    state.dicdata.Add("", HttpUtility.UrlEncode(data[""].ToString()));
                    state.dicdata.Add("", HttpUtility.UrlEncode(data[""].ToString()));
                    state.dicdata.Add("", HttpUtility.UrlEncode(data[""].ToString()));
                    state.dicdata.Add("", HttpUtility.UrlEncode(data[""].ToString()));
                    state.dicdata.Add("", HttpUtility.UrlEncode(data[""].ToString()));
                    state.dicdata.Add("", HttpUtility.UrlEncode(data[""].ToString()));
                    state.dicdata.Add("", data[""].ToString());
                    state.dicdata.Add("", HttpUtility.UrlEncode(data[""].ToString()));
                    state.dicdata.Add("", data[""].ToString());
                    state.dicdata.Add("", data[""].ToString());

                    // The extra entry is added only when id is 0, the field is non-empty and its
                    // parsed value is positive. Example: "15" adds "15", while "0" adds nothing.
                    if (state.id == 0L && !string.IsNullOrEmpty(data[""].ToString()))
                    {
                        long sourceId = CheckData.Check_Long(data[""]);
                        if (sourceId > 0L)
                        {
                            state.dicdata.Add("", sourceId.ToString());
                        }
                    }

                    // Appending the current tick count makes each request URL differ from the
                    // last.
                    string url = Config.ServerURL + "" + Config.AccountID.ToString() + "" + DateTime.Now.Ticks.ToString();
                    string result = RequestCommon.HttpGetData(url, state.id > 0L ? "" : "", state.dicdata);

                    // These defaults mean an empty reply leaves success false and error empty.
                    state.success = false;
                    state.jData = null;
                    state.error = string.Empty;
                    if (string.Compare("", result) != 0)
                    {
                        state.jData = JsonConvert.DeserializeObject(result) as JObject;
                        if (CheckData.Check_Bool(state.jData[""]))
                        {
                            state.success = true;
                        }
                        else
                        {
                            state.error = CheckData.Check_String(state.jData[""]);
                            LogHelper.Log("" + state.error);
                        }
                    }

                    // BeginInvoke needs a live window handle, so the method returns quietly if the
                    // handle is not created yet or is already disposed.
                    if (!fli.XjZmYAqdw4q.IsHandleCreated || fli.XjZmYAqdw4q.IsDisposed)
                    {
                        return;
                    }
                    // The call is queued, and flj does not wait for fll to run.
                    fli.XjZmYAqdw4q.BeginInvoke(new Action(state.fll));
                }
                catch (Exception ex)
                {
                    LogHelper.Log("" + ex.ToString());
                }
            }
        }

        private sealed partial class aun
        {
            /// <summary>
            /// Filled by aum.flj and read after the BeginInvoke hand-off.
            /// </summary>
            public bool success;
            public long id;
            public JObject jData;
            public Dictionary<string, string> dicdata;
            public string error;
            public aum flk;
        }
    }
}
