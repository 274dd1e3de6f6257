/*
 * Runs the server-side delete and edit of knowledge entries and reports the outcome in the
 * embedded Chromium page. A context object's Run builds form parameters and a URL from Config,
 * calls RequestCommon.HttpGetData, parses the JSON reply and updates the owner's local data on
 * success. It then packs the outcome into a result object and queues that result's ShowResult on
 * the form's thread with BeginInvoke. ShowResult either runs success script in a named frame and
 * the main page and calls SynchCommonData.SynchKnowledge, or shows an error message chosen by the
 * returned error code.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Collections.Concurrent;
using System.Windows.Forms;
using Chromium;
using Chromium.Remote;
using Chromium.Remote.Event;
using Chromium.Event;

namespace WCClient.Code.JSObjects
{
    public partial class JsKnowledgeObject : Chromium.WebBrowser.JSObject
    {
        /// <summary>
        /// Every script fragment, URL piece, JSON field name and log prefix in this file comes from
        /// this keyed lookup rather than from literals.
        /// </summary>
        private static string LookupText(int key)
        {
            return s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(key);
        }

        private sealed partial class SendGroupResult
        {
            /// <summary>
            /// This is called on the form's thread through BeginInvoke, so it can touch the browser
            /// control directly.
            /// </summary>
            internal void ShowResult()
            {
                global::Net.HtmlUI.WinFormium form = (global::Net.HtmlUI.WinFormium)request.owner.frm;
                if (success)
                {
                    form.Chromium.Browser.GetFrame(LookupText(19246)).ExecuteJavaScript(LookupText(431208) + request.id.ToString() + LookupText(702));
                    form.Chromium.ExecuteJavascript(LookupText(119420) + LN8K0GDVoautjanoaK.ut9Du2WVWKguLglrjN.aYQJLogsEj() + LookupText(8526));
                    SynchCommonData.SynchKnowledge();
                    return;
                }
                string message = LN8K0GDVoautjanoaK.ut9Du2WVWKguLglrjN.HoM6G6wN0S();
                // Only an exact match with one specific error code switches the message. An empty
                // error, such as one left by an unparsed reply, keeps the default message.
                if (string.Compare(error, LookupText(400140)) == 0)
                {
                    message = LN8K0GDVoautjanoaK.ut9Du2WVWKguLglrjN.TTGJMBQpdy();
                }
                form.Chromium.ExecuteJavascript(LookupText(43056) + message + LookupText(8526));
            }
        }

        /// <summary>
        /// Holds the id to delete and the owning object, which Run needs after the request to
        /// update local data and reach the form.
        /// </summary>
        private sealed class DelContext
        {
            public int id;
            public JsKnowledgeObject owner;

            internal void Run()
            {
                try
                {
                    DeleteResult result = new DeleteResult();
                    result.request = this;
                    System.Collections.Generic.Dictionary<string, string> dic = new System.Collections.Generic.Dictionary<string, string>();
                    dic.Add(LookupText(32050), id.ToString());
                    // The current tick count appended to the URL makes each request URL different
                    // from the previous one.
                    string url = Config.ServerURL + LookupText(65792) + Config.AccountID.ToString() + LookupText(10802) + System.DateTime.Now.Ticks.ToString();
                    string ret = RequestCommon.HttpGetData(url, LookupText(431274), dic);
                    result.success = false;
                    Newtonsoft.Json.Linq.JObject jRet = null;
                    result.error = string.Empty;
                    // A reply equal to this looked-up value is never parsed. The result then stays
                    // a failure with an empty error, which shows the default message.
                    if (string.Compare(LookupText(27596), ret) != 0)
                    {
                        jRet = Newtonsoft.Json.JsonConvert.DeserializeObject(ret) as Newtonsoft.Json.Linq.JObject;
                        // Success is taken to be the case where Check_Bool on this field returns
                        // false. Only then is the question removed locally, after the server has
                        // accepted the delete.
                        if (!WCClient.Code.Common.CheckData.Check_Bool(jRet[LookupText(27622)]))
                        {
                            result.success = true;
                            owner.RemoveQuestion(id);
                        }
                        else
                        {
                            result.error = WCClient.Code.Common.CheckData.Check_String(jRet[LookupText(27640)]);
                        }
                    }
                    // A form without a handle or already disposed cannot accept BeginInvoke, so
                    // the result is dropped without any message.
                    if (!owner.frm.IsHandleCreated || owner.frm.IsDisposed) return;
                    owner.frm.BeginInvoke(new System.Action(result.ShowResult));
                }
                catch (System.Exception ex)
                {
                    WCClient.Code.Common.LogHelper.Log(LookupText(159996) + ex.ToString());
                }
            }
        }

        private sealed class DeleteResult
        {
            public bool success;
            public string error;
            public DelContext request;

            internal void ShowResult()
            {
                global::Net.HtmlUI.WinFormium form = (global::Net.HtmlUI.WinFormium)request.owner.frm;
                // The failure branch returns early, so the success script and the resync run only
                // after a confirmed delete.
                if (!success)
                {
                    string message = string.Compare(error, LookupText(400140)) == 0
                        ? LN8K0GDVoautjanoaK.ut9Du2WVWKguLglrjN.TTGJMBQpdy()
                        : LN8K0GDVoautjanoaK.ut9Du2WVWKguLglrjN.HoM6G6wN0S();
                    form.Chromium.ExecuteJavascript(LookupText(43056) + message + LookupText(8526));
                    return;
                }
                // This uses the same frame as the send-group result but a different script prefix,
                // so the page can tell a delete from a send.
                form.Chromium.Browser.GetFrame(LookupText(19246)).ExecuteJavaScript(LookupText(431292) + request.id.ToString() + LookupText(702));
                form.Chromium.ExecuteJavascript(LookupText(119420) + LN8K0GDVoautjanoaK.ut9Du2WVWKguLglrjN.aYQJLogsEj() + LookupText(8526));
                SynchCommonData.SynchKnowledge();
            }
        }

        private sealed partial class EditContext
        {
            public Newtonsoft.Json.Linq.JObject data;
            public JsKnowledgeObject owner;

            /// <summary>
            /// Follows the same request, parse and BeginInvoke pattern as DelContext.Run, but it
            /// sends every property of data as a parameter.
            /// </summary>
            internal void Run()
            {
                try
                {
                    EditResult result = new EditResult();
                    result.request = this;
                    System.Collections.Generic.Dictionary<string, string> dic = new System.Collections.Generic.Dictionary<string, string>();
                    System.Collections.Generic.IEnumerable<Newtonsoft.Json.Linq.JProperty> properties = data.Properties();
                    foreach (Newtonsoft.Json.Linq.JProperty property in properties)
                    {
                        // Property names in a JObject are unique, so Add cannot hit a duplicate
                        // key here.
                        dic.Add(property.Name, property.Value.ToString());
                    }
                    string url = Config.ServerURL + LookupText(65792) + Config.AccountID.ToString() + LookupText(10802) + System.DateTime.Now.Ticks.ToString();

                    string ret = RequestCommon.HttpGetData(url, LookupText(431350), dic);
                    result.success = false;
                    Newtonsoft.Json.Linq.JObject jRet = null;
                    result.error = string.Empty;
                    if (CompareStrings(LookupText(27596), ret) != 0)
                    {
                        jRet = DeserializeJson(ret) as Newtonsoft.Json.Linq.JObject;
                        if (!CheckBool(GetToken(jRet, LookupText(27622))))
                        {
                            result.success = true;
                            // Both the id and the new name are read back from the submitted data,
                            // not from the reply. A non-numeric id makes ToInt64 throw, so the run
                            // is only logged and no result reaches the form.
                            owner.UpdateKnowledgeTypeName(ToInt64(GetToken(data, LookupText(32050)).ToString()), GetToken(data, LookupText(360)).ToString());
                        }
                        else
                        {
                            result.error = (string)CheckString(GetToken(jRet, LookupText(27640)));
                        }
                    }
                    if (!IsHandleCreated(owner.frm) || IsDisposed(owner.frm)) return;
                    BeginInvoke(owner.frm, new System.Action(result.ShowResult));
                }
                catch (System.Exception ex)
                {
                    LogMessage(Concat(LookupText(431374), ex.ToString()));
                }
            }
        }
    }
}
