/*
 * Sends a work order built from a JSON object to the server as request parameters. When the reply
 * holds a work order, it stores it, refreshes the form's list and badge, and reports back to the
 * page. The request and data updates run on the calling thread, and only the script calls go to
 * the form's UI thread through BeginInvoke.
 */
using System;
using Chromium.WebBrowser;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Windows.Forms;
using WCClient.Code.Models;
using Newtonsoft.Json;
using WCClient.Code.Common;
using WCClient.Code.Data;
using WCClient.Forms;
namespace WCClient.Code.JSObjects
{
    public partial class JsWorkOrderLeftObject : JSObject
    {
        private void SubmitWorkOrder(JObject data)
        {
            try
            {
                Dictionary<string, string> parameters = new Dictionary<string, string>();
                // Values are flattened with ToString, so a nested object or array is sent as its
                // JSON text.
                foreach (JProperty property in data.Properties())
                {
                    parameters.Add(property.Name, property.Value.ToString());
                }
                // The tick count makes each URL differ: two calls one second apart differ by
                // 10,000,000 ticks.
                string url = Config.ServerURL + "" + Config.AccountID.ToString() + "" + DateTime.Now.Ticks.ToString();
                string response = RequestCommon.HttpGetData(url, "", parameters);
                bool success = false;
                JObject result = new JObject();
                // An empty response skips parsing and leaves success false, so the page gets the
                // failure message.
                if (string.Compare("", response) != 0)
                {
                    JObject json = JsonConvert.DeserializeObject(response) as JObject;
                    if (!CheckData.Check_Bool(json[""]))
                    {
                        WorkOrderItem item = JsonConvert.DeserializeObject<WorkOrderItem>(json[""].ToString());
                        // A reply whose item deserializes to null counts as failure.
                        success = item != null;
                        if (success)
                        {
                            workOrderData.AddWorkOrderItem(item);
                            result.Add("", JToken.FromObject(item));
                            result.Add("", JToken.FromObject(workOrderData.GetWorkOrderCount(Config.OperatorID, Config.GroupID, false)));
                            form.UpdateToList(item);
                            form.UpdateBadge();
                        }
                    }
                }
                // BeginInvoke needs a live window handle, so if the form is gone nothing is
                // reported to the page.
                if (!form.IsHandleCreated || form.IsDisposed)
                {
                    return;
                }
                form.BeginInvoke(new Action(() =>
                {
                    if (success)
                    {
                        form.Chromium.Browser.GetFrame("").ExecuteJavaScript("" + JsonConvert.SerializeObject(result, Formatting.None, new JsonConverter[] { Consts.DateTimeConverter }) + "");
                        form.Chromium.ExecuteJavascript("" + LanguageText.OperationSucceeded + "");
                    }
                    else
                    {
                        form.Chromium.ExecuteJavascript("" + LanguageText.OperationFailed + "");
                    }
                }));
            }
            catch (Exception ex)
            {
                // Errors from the request or parsing end here, and the page gets no message.
                LogHelper.Log("" + ex.ToString());
            }
        }
    }
}
