/*
 * Forwards action data from page script to COtmNX8NpkP.UpdateSettings with mode 3 and reports the
 * outcome back to the page. Both action methods parse the returned JSON and read its success flag.
 * They then use BeginInvoke to run either the success or the failure script callback on
 * COtmNX8NpkP's thread. DataReport instead serializes an object straight into a script call that
 * runs in a named frame.
 */
#region

using System;
using System.Collections.Generic;
using Chromium;
using Chromium.WebBrowser;
using Net.HtmlUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code.Common;

#endregion

namespace WCClient.Code.JSObjects
{
    public partial class JsWebPluginObject : JSObject
    {
        /// <summary>
        ///     获取Action的值
        /// </summary>
        /// <param name="paramlist">
        /// </param>
        public void GetValueByActions(JArray paramlist)
        {
            try
            {
                var paramlist2 = new List<object>();
                // Each element is cast to JObject, so any other token type throws here; the catch
                // below logs it and no callback is sent to the page.
                foreach (JObject param in paramlist)
                {
                    paramlist2.Add(param);
                }

                var res = COtmNX8NpkP.UpdateSettings(paramlist2, 3);
                var success = false;
                JObject data = null;
                var err = String.Empty;
                // A result equal to LocaleBehavior.FALSE skips parsing, so success stays false and
                // the failure callback runs.
                if (String.Compare(LocaleBehavior.FALSE, res) != 0)
                {
                    data = JsonConvert.DeserializeObject(res) as JObject;
                    if (CheckData.Check_Bool(data["success"]))
                    {
                        success = true;
                    }
                    else
                    {
                        err = (string)CheckData.Check_String(data["message"]);
                    }
                }
                // The callback is posted only while the handle exists and is not disposed;
                // otherwise the page receives no response at all.
                if (COtmNX8NpkP.IsHandleCreated && !COtmNX8NpkP.IsDisposed)
                    COtmNX8NpkP.BeginInvoke(new Action(() =>
                    {
                        if (success)
                        {
                            COtmNX8NpkP.Chromium.ExecuteJavascript(LocaleBehavior.JS_SUCCESS_CALL + JsCallback.Succeeded() + LocaleBehavior.JS_CALL_END);
                        }
                        else
                        {
                            COtmNX8NpkP.Chromium.ExecuteJavascript(LocaleBehavior.JS_FAILED_CALL + JsCallback.Failed() + LocaleBehavior.JS_CALL_END);
                        }
                    }));
            }
            catch (Exception ex)
            {
                LogHelper.Log(LocaleBehavior.ERR + ex);
            }
        }

        /// <summary>
        ///     更新Action
        /// </summary>
        /// <param name="data">
        /// </param>
        public void UpdateByActions(JObject data)
        {
            try
            {
                // The single object is wrapped in a list so it goes through the same
                // UpdateSettings call and mode as GetValueByActions.
                var paramlist = new List<object> {data};

                var res = COtmNX8NpkP.UpdateSettings(paramlist, 3);
                var success = false;
                JObject result = null;
                var err = String.Empty;
                // Same handling as above: the FALSE result leads to the failure callback, and a
                // parsed result needs a true success field to succeed.
                if (String.Compare(LocaleBehavior.FALSE, res) != 0)
                {
                    result = JsonConvert.DeserializeObject(res) as JObject;
                    if (CheckData.Check_Bool(result["success"]))
                    {
                        success = true;
                    }
                    else
                    {
                        err = (string)CheckData.Check_String(result["message"]);
                    }
                }
                if (COtmNX8NpkP.IsHandleCreated && !COtmNX8NpkP.IsDisposed)
                    COtmNX8NpkP.BeginInvoke(new Action(() =>
                    {
                        if (success)
                        {
                            COtmNX8NpkP.Chromium.ExecuteJavascript(LocaleBehavior.JS_SUCCESS_CALL + JsCallback.Succeeded() + LocaleBehavior.JS_CALL_END);
                        }
                        else
                        {
                            COtmNX8NpkP.Chromium.ExecuteJavascript(LocaleBehavior.JS_FAILED_CALL + JsCallback.Failed() + LocaleBehavior.JS_CALL_END);
                        }
                    }));
            }
            catch (Exception ex)
            {
                LogHelper.Log(LocaleBehavior.ERR + ex);
            }
        }

        public void DataReport(JObject data)
        {
            // The object is serialized on one line between the call prefix and suffix. Unlike the
            // methods above, this runs on the calling thread without a try/catch, so exceptions
            // reach the caller.
            COtmNX8NpkP.Chromium.Browser.GetFrame(LocaleBehavior.REPORT_FRAME).ExecuteJavaScript(LocaleBehavior.DATA_REPORT_CALL + JsonConvert.SerializeObject(data, Formatting.None) + LocaleBehavior.JSCALL);
        }
    }
}
