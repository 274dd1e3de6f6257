/*
 * Handles requests from the embedded browser page to add or cancel a binding by passing the page's
 * JSON to the settings form and reporting the outcome back to the page as script. Both methods
 * follow the same order: call the form inside UI.CreateDelegate, decide success from the JSON it
 * returns, then queue the page updates onto the form's thread.
 */
using System;
using System.Windows.Forms;
using Newtonsoft.Json;
using WCClient.Code.Common;

namespace WCClient.Code.JSObjects
{
    public partial class JsWebPluginObject : Chromium.WebBrowser.JSObject
    {
        /// <summary>
        /// 设置,解绑云
        /// </summary>
        public void SetBindCancel(string data)
        {
            // The parsed request is kept and later serialized again for the page callback, so the
            // page gets back what it sent.
            Newtonsoft.Json.Linq.JObject jObject = JsonHelper.JsonToObj<Newtonsoft.Json.Linq.JObject>(data);
            UI.CreateDelegate(settingForm, () =>
            {
                try
                {
                    bool success = false;
                    string rlt = settingForm.TelsaRenBindCancel(jObject);
                    Newtonsoft.Json.Linq.JObject rltObject = null;
                    // A result equal to this sentinel skips parsing and leaves success false, so
                    // the page is shown the failure message.
                    if (string.Compare("[result-none]", rlt) != 0)
                    {
                        // A result that is not a JSON object leaves rltObject null, so the indexer
                        // below throws into the catch: a log line is written and the page gets no
                        // message.
                        rltObject = JsonConvert.DeserializeObject(rlt) as Newtonsoft.Json.Linq.JObject;
                        if (CheckData.Check_Bool(rltObject["[result-success-key]"]))
                        {
                            success = true;
                        }
                    }
                    // BeginInvoke on a form that has no handle or is already disposed throws, so
                    // in that case the outcome is dropped without any message.
                    if (!settingForm.IsHandleCreated || settingForm.IsDisposed)
                    {
                        return;
                    }
                    // The queued lambda runs later on the form's thread, outside this try block,
                    // so exceptions from the script calls are not logged here.
                    settingForm.BeginInvoke(new Action(() =>
                    {
                        if (success)
                        {
                            settingForm.Chromium.ExecuteJavascript("[js-success-prefix]" + MessageText.UnbindSucceeded() + "[js-suffix]");
                            // Formatting.None keeps the JSON on one line, so it can be joined into
                            // a single script statement.
                            settingForm.Chromium.Browser.GetFrame("[frame-name]").ExecuteJavaScript("[js-unbind-callback-prefix]" + JsonConvert.SerializeObject(jObject, Formatting.None) + "[js-callback-suffix]");
                        }
                        else
                        {
                            string msg = MessageText.OperationFailed();
                            settingForm.Chromium.ExecuteJavascript("[js-failure-prefix]" + msg + "[js-suffix]");
                        }
                    }));
                }
                catch (Exception ex)
                {
                    // This path covers the form call, result parsing and queuing the UI work, and
                    // nothing is reported to the page.
                    LogHelper.Log("SetTelsaRenBindCancel Error:" + ex.ToString());
                }
            });
        }
        /// <summary>
        /// This works the same way as SetBindCancel, but calls TelsaRenBindAdd and uses the bind
        /// messages.
        /// </summary>
        public void SetBind(string data)
        {
            Newtonsoft.Json.Linq.JObject jObject =  JsonHelper.JsonToObj<Newtonsoft.Json.Linq.JObject>(data);
            UI.CreateDelegate(settingForm, () =>
            {
                try
                {
                    bool success = false;
                    string rlt = settingForm.TelsaRenBindAdd(jObject);
                    Newtonsoft.Json.Linq.JObject rltObject = null;
                    if (string.Compare("[result-none]", rlt) != 0)
                    {
                        rltObject = JsonConvert.DeserializeObject(rlt) as Newtonsoft.Json.Linq.JObject;
                        if (CheckData.Check_Bool(rltObject["[result-success-key]"]))
                        {
                            success = true;
                        }
                    }
                    if (!settingForm.IsHandleCreated || settingForm.IsDisposed)
                    {
                        return;
                    }
                    settingForm.BeginInvoke(new Action(() =>
                    {
                        if (success)
                        {
                            settingForm.Chromium.ExecuteJavascript("[js-success-prefix]" + MessageText.BindSucceeded() + "[js-suffix]");
                            // The request object, not the form's result, is passed back to the
                            // frame callback.
                            settingForm.Chromium.Browser.GetFrame("[frame-name]").ExecuteJavaScript("[js-bind-callback-prefix]" + JsonConvert.SerializeObject(jObject, Formatting.None) + "[js-callback-suffix]");
                        }
                        else
                        {
                            string msg = MessageText.OperationFailed();
                            settingForm.Chromium.ExecuteJavascript("[js-failure-prefix]" + msg + "[js-suffix]");
                        }
                    }));
                }
                catch (Exception ex)
                {
                    // Failures here are logged under the add name and never reach the page.
                    LogHelper.Log("SetTelsaRenBindAdd Error:" + ex.ToString());
                }
            });
        }
    }
}
