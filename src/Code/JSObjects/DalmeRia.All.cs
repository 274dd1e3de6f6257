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
        private static string LookupText(int key)
        {
            // Every script fragment, URL part and JSON field name comes from this lookup by
            // numeric key.
            return (string)s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(key);
        }

        private sealed partial class aub
        {
            internal void fkn()
            {
                // The cast fails unless the object's host is a WinFormium.
                global::Net.HtmlUI.WinFormium form = (global::Net.HtmlUI.WinFormium)fkm.fkk.frm;
                // On success the frame script gets the entry id, then a success message is shown
                // and the knowledge data is resynced.
                if (success)
                {
                    form.Chromium.Browser.GetFrame(LookupText(19246)).ExecuteJavaScript(LookupText(431208) + fkm.id.ToString() + LookupText(702));
                    form.Chromium.ExecuteJavascript(LookupText(119420) + (string)LN8K0GDVoautjanoaK.ut9Du2WVWKguLglrjN.aYQJLogsEj() + LookupText(8526));
                    SynchCommonData.SynchKnowledge();
                    return;
                }
                string b = (string)LN8K0GDVoautjanoaK.ut9Du2WVWKguLglrjN.HoM6G6wN0S();
                // Only this one error text picks the alternate message; any other error, including
                // an empty one, gets the default message.
                if (string.Compare(error, LookupText(400140)) == 0)
                {
                    b = (string)LN8K0GDVoautjanoaK.ut9Du2WVWKguLglrjN.TTGJMBQpdy();
                }
                form.Chromium.ExecuteJavascript(LookupText(43056) + b + LookupText(8526));
            }
        }

        /// <summary>
        /// Carries the entry id and the owning object for one delete request.
        /// </summary>
        private sealed class auc
        {
            public int id;
            public JsKnowledgeObject fko;

            internal void fkp()
            {
                try
                {
                    DeleteResult a = new DeleteResult();
                    a.request = this;
                    System.Collections.Generic.Dictionary<string, string> b = new System.Collections.Generic.Dictionary<string, string>();
                    b.Add(LookupText(32050), id.ToString());
                    // The current tick count gives each call a distinct URL.
                    string c = Config.ServerURL + LookupText(65792) + Config.AccountID.ToString() + LookupText(10802) + System.DateTime.Now.Ticks.ToString();
                    string d = RequestCommon.HttpGetData(c, LookupText(431274), b);
                    // Failure with an empty error is preset, so a reply equal to the check text
                    // reports failure with the default message.
                    a.success = false;
                    Newtonsoft.Json.Linq.JObject e = null;
                    a.error = string.Empty;
                    if (string.Compare(LookupText(27596), d) != 0)
                    {
                        e = Newtonsoft.Json.JsonConvert.DeserializeObject(d) as Newtonsoft.Json.Linq.JObject;
                        // The reply counts as success only when this flag checks false; otherwise
                        // the error text is read from another field.
                        if (!WCClient.Code.Common.CheckData.Check_Bool(e[LookupText(27622)]))
                        {
                            a.success = true;
                            // The local copy changes on this worker thread, before the page is
                            // told.
                            fko.RemoveQuestion(id);
                        }
                        else
                        {
                            a.error = (string)WCClient.Code.Common.CheckData.Check_String(e[LookupText(27640)]);
                        }
                    }
                    // BeginInvoke throws without a live window handle, so the result is dropped
                    // instead.
                    if (!fko.frm.IsHandleCreated || fko.frm.IsDisposed) return;
                    fko.frm.BeginInvoke(new System.Action(a.ShowResult));
                }
                catch (System.Exception n)
                {
                    WCClient.Code.Common.LogHelper.Log(LookupText(159996) + n.ToString());
                }
            }
        }

        /// <summary>
        /// Carries a delete outcome from the worker thread to the UI thread.
        /// </summary>
        private sealed class DeleteResult
        {
            public bool success;
            public string error;
            public auc request;

            internal void ShowResult()
            {
                global::Net.HtmlUI.WinFormium form = (global::Net.HtmlUI.WinFormium)request.fko.frm;
                if (!success)
                {
                    string message = string.Compare(error, LookupText(400140)) == 0
                        ? (string)LN8K0GDVoautjanoaK.ut9Du2WVWKguLglrjN.TTGJMBQpdy()
                        : (string)LN8K0GDVoautjanoaK.ut9Du2WVWKguLglrjN.HoM6G6wN0S();
                    form.Chromium.ExecuteJavascript(LookupText(43056) + message + LookupText(8526));
                    return;
                }
                form.Chromium.Browser.GetFrame(LookupText(19246)).ExecuteJavaScript(LookupText(431292) + request.id.ToString() + LookupText(702));
                form.Chromium.ExecuteJavascript(LookupText(119420) + (string)LN8K0GDVoautjanoaK.ut9Du2WVWKguLglrjN.aYQJLogsEj() + LookupText(8526));
                SynchCommonData.SynchKnowledge();
            }
        }

        private sealed partial class aue
        {
            public Newtonsoft.Json.Linq.JObject data;
            public JsKnowledgeObject fks;

            internal void fkt()
            {
                try
                {
                    auf a = new auf();
                    a.fku = this;
                    System.Collections.Generic.Dictionary<string, string> b = new System.Collections.Generic.Dictionary<string, string>();
                    // Every property becomes a form field; JObject names are unique, so Add cannot
                    // throw on a duplicate.
                    System.Collections.Generic.IEnumerable<Newtonsoft.Json.Linq.JProperty> c = data.Properties();
                    foreach (Newtonsoft.Json.Linq.JProperty property in c)
                    {
                        b.Add(property.Name, property.Value.ToString());
                    }
                    string d = Config.ServerURL + LookupText(65792) + Config.AccountID.ToString() + LookupText(10802) + System.DateTime.Now.Ticks.ToString();

                    string e = RequestCommon.HttpGetData(d, LookupText(431350), b);
                    a.success = false;
                    Newtonsoft.Json.Linq.JObject f = null;
                    a.error = string.Empty;
                    if (qsmXyjaZhAi5374GlfGk(LookupText(27596), e) != 0)
                    {
                        f = d1XgWdaZw5SJ8FUtuAHW(e) as Newtonsoft.Json.Linq.JObject;
                        if (!le0vbRaZ5YCCZEsGPJHf(y1prGYaZHJJ5wiV38Vbj(f, LookupText(27622))))
                        {
                            a.success = true;
                            // If the id field does not parse, the server has already saved the
                            // entry, but the exception is only logged.
                            fks.UpdateKnowledgeTypeName(VQtsM3aZbOmVg28Monmr(y1prGYaZHJJ5wiV38Vbj(data, LookupText(32050)).ToString()), y1prGYaZHJJ5wiV38Vbj(data, LookupText(360)).ToString());
                        }
                        else
                        {
                            a.error = (string)eXe9cjaZPkSjbc65YGqW(y1prGYaZHJJ5wiV38Vbj(f, LookupText(27640)));
                        }
                    }
                    if (!M9CfQHaZEGDkbHVqEIyL(fks.frm) || Io3IcLaZt7ys7tumLPc4(fks.frm)) return;
                    eLJ5TfaZuWfi3rUbtCuM(fks.frm, new System.Action(a.fkv));
                }
                catch (System.Exception ex)
                {
                    E8HTGpaZgACq0XTc7AjI(OEdifWaZmeB2aRJ3QhID(LookupText(431374), ex.ToString()));
                }
            }
        }
    }
}
