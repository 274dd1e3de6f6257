/*
 * Runs two page-callable requests on a background thread and reports each result back to the
 * browser page as JavaScript. Each method sends its request through UKgm39aAsDp, parses the JSON
 * reply, then switches to the mydm30F23Pl control's thread to run script in its Chromium view.
 * getActivityClass passes the parsed reply to the named callback, or a fixed error string when
 * nothing was parsed. getActivity copies parts of the reply into the caller's JObject, or calls
 * showErrorMessage on failure.
 */
using System;
using System.Collections.Generic;
using Chromium.WebBrowser;
using Net.HtmlUI;
using Newtonsoft.Json.Linq;
using WCClient.Code.Common;
using System.Windows.Forms;
using Newtonsoft.Json;

namespace WCClient.Code.JSObjects
{
    public class JsInterTurntableObject : JSObject
    {

        public void getActivityClass(string successCallBack, int num, int page, string status, string name, string sort)
        {
            // The delegate's BeginInvoke runs this body on a pool thread, so the caller returns at
            // once and gets results only through the callback.
            new Action(() =>
            {
                try
                {
                    JObject jData = null;
                    bool success = false;
                    Dictionary<string, string> dic = new Dictionary<string, string>();
                    dic.Add("num", num.ToString());
                    // The caller's page is one-based and is sent zero-based, so page 3 is sent as
                    // "2".
                    dic.Add("cpage", (page - 1).ToString());
                    dic.Add("scid", status);
                    dic.Add("skwds", name);
                    dic.Add("scate", sort);
                    string result = UKgm39aAsDp("API/Mall/shop", dic, "");
                    // These two sentinel strings mean there was no reply, which leaves jData null
                    // and success false.
                    if (string.Compare("NetWorkDown", result) != 0 && string.Compare("ServiceDown", result) != 0)
                    {
                        jData = JsonConvert.DeserializeObject(result) as JObject;
                        // Success is set only when Check_Bool returns false for the status field.
                        if (!CheckData.Check_Bool(jData["status"]))
                        {
                            success = true;
                        }
                    }
                    // If the control has no handle or is disposed, nothing is sent back to the
                    // page and the result is dropped.
                    if (mydm30F23Pl.IsHandleCreated && !mydm30F23Pl.IsDisposed)
                    {
                        // ExecuteJavascript is called only from the control's own thread, which
                        // this marshals onto.
                        mydm30F23Pl.BeginInvoke(new Action(() =>
                        {
                            if (success)
                            {
                                // The callback name is joined into the script text, so it must be
                                // a function name the page defines.
                                mydm30F23Pl.Chromium.ExecuteJavascript(successCallBack + "(" + JsonConvert.SerializeObject(jData, Formatting.None) + ")");
                            }
                            else
                            {
                                if (jData == null)
                                {
                                    mydm30F23Pl.Chromium.ExecuteJavascript(successCallBack + "(" + "'返回数据出错'" + ")");
                                }
                                else
                                {
                                    // A parsed reply that failed the status check still goes to
                                    // the same callback, so the page must read status itself.
                                    mydm30F23Pl.Chromium.ExecuteJavascript(successCallBack + "(" + JsonConvert.SerializeObject(jData, Formatting.None) + ")");
                                }

                            }
                        }));
                    }
                }
                catch (Exception error)
                {
                    LogHelper.Log("JsInterAPIObject_getActivityClass" + error.ToString());
                }
            }).BeginInvoke(null, null);
        }

        public void getActivity(string successCallBack, string filename, JObject data)
        {
            new Action(() =>
            {
                try
                {
                    JObject jData = null;
                    bool success = false;
                    Dictionary<string, string> dic = new Dictionary<string, string>();
                    dic.Add("access-token", "");

                    // This passes filename as the third argument, where getActivityClass passes an
                    // empty string.
                    string result = UKgm39aAsDp("aliPay/aliNotify", dic, filename);
                    // Only the "NetWorkDown" sentinel is checked here.
                    if (string.Compare("NetWorkDown", result) != 0)
                    {
                        jData = JsonConvert.DeserializeObject(result) as JObject;
                        if (!CheckData.Check_Bool(jData["status"]))
                        {
                            success = true;
                            // The caller's JObject is changed in place, and the reply's data and
                            // list fields are stored under result and listInfo.
                            data["result"] = jData["data"];
                            data["listInfo"] = jData["list"];
                        }
                    }
                    if (mydm30F23Pl.IsHandleCreated && !mydm30F23Pl.IsDisposed)
                    {
                        mydm30F23Pl.BeginInvoke(new Action(() =>
                        {
                            if (success)
                            {
                                mydm30F23Pl.Chromium.ExecuteJavascript(successCallBack + "(" + JsonConvert.SerializeObject(data, Formatting.None) + ")");
                            }
                            else
                            {
                                // On failure the caller's callback is not invoked, so the page
                                // must define showErrorMessage.
                                string message = "返回数据出错";
                                mydm30F23Pl.Chromium.ExecuteJavascript("showErrorMessage('" + message + "')");
                            }

                        }));
                    }
                }
                catch (Exception error)
                {
                    LogHelper.Log("JsInterAPIObject_getActivity" + error.ToString());
                }
            }).BeginInvoke(null, null);
        }
    }
}
