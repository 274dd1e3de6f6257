/*
 * Lets page script create a customer record on the server and report the outcome back to the page.
 * CreateCRM sends the request on a new background thread and caches the returned visitor. It then
 * switches to the form's UI thread to push card data and call the page's function_success or
 * function_error. ExecuteDataCallback is a separate helper that passes serialized data to
 * function_callback and then shows a success message, or shows a failure message.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code.Common;
using WCClient.Code.Models;
using System.Windows.Forms;
using System.Web;

namespace WCClient.Code.JSObjects
{
    //客户资料
    public partial class JsCrmObject : Chromium.WebBrowser.JSObject
    {
        /// <summary>
        /// Does no thread switching itself, so the caller decides which thread runs the script
        /// calls.
        /// </summary>
        private void ExecuteDataCallback(bool success, object data)
        {
            if (success)
            {
                // Single-line JSON becomes the script argument, and the page receives it before
                // the success message that follows.
                hostForm.Chromium.ExecuteJavascript("function_callback(" + JsonConvert.SerializeObject(data, Formatting.None) + ")");
                hostForm.Chromium.ExecuteJavascript("function_success(\"" + JsTexts.SaveSuccess() + "\")");
            }
            else
            {
                string msg = (string)CommonTexts.Failed();
                hostForm.Chromium.ExecuteJavascript("function_error(\"" + msg + "\")");
            }
        }
        public void CreateCRM(JObject data, string customid)
        {
            new Thread(() =>
            {
                try
                {
                    bool success;
                    CustomItem visitor;

                    string city = CheckData.Check_String(data["city"]);
                    // The name arrives URL-encoded, is decoded here, and is encoded again when
                    // added to the request arguments.
                    string cusname = HttpUtility.UrlDecode(CheckData.Check_String(data["name"]));
                    string productid = string.Empty;
                    long potid = 0L;
                    // potid is read only when productid is present, and both are sent only if
                    // productid is non-empty.
                    if (data["productid"] != null)
                    {
                        productid = CheckData.Check_String(data["productid"]);
                        potid = CheckData.Check_Long(data["potid"]);
                    }

                    Dictionary<string, string> args = new Dictionary<string, string>();
                    args.Add("customid", customid);
                    args.Add("city", city);
                    args.Add("name", HttpUtility.UrlEncode(cusname));
                    if (!string.IsNullOrEmpty(productid))
                    {
                        args.Add("productid", productid);
                        args.Add("potid", potid.ToString());
                    }

                    // Appending the current ticks makes every request URL different.
                    string create_url = Config.ServerURL + "api/createcrm/?accountid=" + Config.AccountID.ToString() + "&ticks=" + DateTime.Now.Ticks.ToString();
                    string result_cus = RequestCommon.HttpGetData(create_url, "POST", args);
                    success = false;
                    JObject resultobj_cus = null;
                    visitor = null;
                    // An empty response leaves success false, so the page shows SaveFailed.
                    if (string.Compare("", result_cus) != 0)
                    {
                        resultobj_cus = JsonConvert.DeserializeObject(result_cus) as JObject;
                        // Success is set even when data.info is absent; the page then gets the
                        // success message with no card push.
                        if (!CheckData.Check_Bool(resultobj_cus["error"]))
                        {
                            success = true;
                            if (resultobj_cus["data"]["info"] != null)
                            {
                                // This overwrites the data and customid parameters with the
                                // server's values.
                                data = JsonConvert.DeserializeObject<JObject>(resultobj_cus["data"]["info"].ToString());
                                if (data != null)
                                {
                                    customid = CheckData.Check_String(data["customid"]);
                                    visitor = JsonConvert.DeserializeObject<CustomItem>(data["visitor"].ToString());
                                    if (visitor != null)
                                    {
                                        CRMCacheManager.AddCacheModel<CustomItem>(visitor);
                                    }
                                }
                            }
                        }
                    }

                    // BeginInvoke needs a live window handle, so the UI step is skipped if the
                    // form has none yet or is disposed.
                    if (!hostForm.IsHandleCreated || hostForm.IsDisposed) return;
                    // The lambda runs later on the UI thread and reads success and visitor after
                    // the worker has assigned them.
                    hostForm.BeginInvoke(new Action(() =>
                    {
                        if (!success)
                        {
                            hostForm.Chromium.ExecuteJavascript("function_error(\"" + JsTexts.SaveFailed() + "\")");
                            return;
                        }
                        if (visitor != null)
                        {
                            CustomDataAccess.PushCardData(visitor);
                        }
                        hostForm.Chromium.ExecuteJavascript("function_success(\"" + CardTexts.Pushed() + "\")");
                    }));
                }
                catch (Exception ex)
                {
                    // A malformed response or any other exception is only logged, and the page
                    // gets no callback.
                    LogHelper.Log("CreateCRM：" + ex.ToString());
                }
            }).Start();
        }
    }
}
