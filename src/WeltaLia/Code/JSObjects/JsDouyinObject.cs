/*
 * Relays requests from the embedded page to a local HTTP server and sends each result back to the
 * page as a JavaScript call. Every method builds a URL from a fixed prefix plus the method
 * argument and calls mainForm.DoYinHttpRequest. It treats the reply "errorstring" as failure and
 * otherwise parses the reply as a JObject. The result then goes through mainForm.BeginInvoke to
 * the UI thread, where it runs as JavaScript. The Api1 methods and DoYinJSRequest do the request
 * on a new thread, while the Api2 methods block the calling thread.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Threading;
using Chromium.Remote;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WeltaLia.Code.Common;
using Chromium;
using Chromium.Remote.Event;
using Chromium.WebBrowser;
using ICSharpCode.SharpZipLib.Zip;
using System.Data.SQLite;

namespace WeltaLia.Code.JSObjects
{
    public partial class JsDouyinObject : JSObject
    {
        /// <summary>
        /// 发送Post请求的方法
        /// </summary>
        /// <param name="method"></param>
        /// <param name="dic"></param>
        public void DoYinJSRequest(string method, Dictionary<string, string> dic)
        {
            // Each call starts a new foreground thread, so the caller returns at once. The page
            // only sees the result later, through BeginInvoke.
            Thread thread = new Thread(delegate ()
            {
                bool success = false;
                string data = "";
                try
                {
                    // The method argument is appended unchanged to the URL prefix. The reply is
                    // compared with the literal "errorstring" before any parsing, so only replies
                    // other than that string reach the JSON parser.
                    data = mainForm.DoYinHttpRequest("taokezhushouhttp://localhost:8000/douyinserver/" + method, dic, "");
                    JObject jData = null;
                    if (data != "errorstring")
                    {
                        jData = JsonConvert.DeserializeObject<JObject>(data);
                    }

                    // The request counts as a success only when a JObject was parsed and
                    // CheckData.Check_Bool returns false for its jJson field. Any other case takes
                    // the error branch.
                    if (jData != null && !CheckData.Check_Bool(jData["jJson"]))
                    {
                        success = true;
                    }

                    // The delegate captures success and jData. Both are set before BeginInvoke
                    // queues it, so the UI thread reads their final values.
                    Action a = delegate
                    {
                        if (success)
                        {
                            // JsonConvert.ToString with a single-quote delimiter escapes the text
                            // of the data field as a single-quoted JavaScript string literal.
                            // Quotes or line breaks in the payload therefore cannot break the
                            // generated call.
                            mainForm.Chromium.Browser.GetFrame("douyin1688").ExecuteJavaScript("douyinRequestCallback(" + JsonConvert.ToString(jData["data"]?.ToString(), '\'') + ")");
                        }
                        else
                        {
                            // Errors go to getlvtu_1688data through the browser control itself,
                            // not the douyin1688 frame, and carry ErrorTip's message instead of
                            // the server reply.
                            mainForm.Chromium.ExecuteJavascript("getlvtu_1688data(" + JsonConvert.ToString(ErrorTip.GetErrorMessage(), '\'') + ")");
                        }
                    };
                    // BeginInvoke needs a live window handle. If the form has none or is disposed,
                    // the delegate is never queued and the result is dropped without a callback.
                    if (!mainForm.IsHandleCreated || mainForm.IsDisposed)
                    {
                    }
                    else
                    {
                        mainForm.BeginInvoke(a);
                    }
                }
                catch (Exception e)
                {
                    // Any exception ends here and is only logged, so the page gets no callback.
                    // This includes a reply that is not "errorstring" but is not valid JSON.
                    LogHelper.Log("DoYinJSRequest:" + e.ToString());
                }
            });
            thread.Start();
        }

        /// <summary>
        /// 发送Post请求的方法
        /// </summary>
        /// <param name="method"></param>
        /// <param name="dic"></param>
        public void DoYinJSApi1Post(string method, Dictionary<string, string> dic)
        {
            Thread thread = new Thread(delegate ()
            {
                bool success = false;
                string data = "";
                try
                {
                    // Follows the same flow as DoYinJSRequest, but sends the request under the
                    // houtaiserver/api path.
                    data = mainForm.DoYinHttpRequest("taokezhushouhttp://localhost:8000/houtaiserver/api/" + method, dic, "");
                    JObject jData = null;
                    if (data != "errorstring")
                    {
                        jData = JsonConvert.DeserializeObject<JObject>(data);
                    }

                    if (jData != null && !CheckData.Check_Bool(jData["jJson"]))
                    {
                        success = true;
                    }

                    Action a = delegate
                    {
                        if (success)
                        {
                            // The JavaScript function called is named by method itself. For
                            // example, method "getList" runs getList('...') in frame douyin1688,
                            // with the data field's JSON text as the argument. The page must
                            // therefore define a function of that exact name.
                            mainForm.Chromium.Browser.GetFrame("douyin1688").ExecuteJavaScript(method + "(" + JsonConvert.ToString(jData["data"]?.ToString(), '\'') + ")");
                        }
                        else
                        {
                            mainForm.Chromium.ExecuteJavascript("getlvtu_1688data(" + JsonConvert.ToString(ErrorTip.GetErrorMessage(), '\'') + ")");
                        }
                    };
                    if (!mainForm.IsHandleCreated || mainForm.IsDisposed)
                    {
                    }
                    else
                    {
                        mainForm.BeginInvoke(a);
                    }
                }
                catch (Exception e)
                {
                    LogHelper.Log("DoYinJSApi1Post:" + e.ToString());
                }
            });
            thread.Start();
        }

        /// <summary>
        /// 发送Post请求的方法
        /// </summary>
        /// <param name="method"></param>
        /// <param name="dic"></param>
        public void DoYinJSApi1Get(string method, Dictionary<string, string> dic)
        {
            Thread thread = new Thread(delegate ()
            {
                bool success = false;
                string data = "";
                try
                {
                    JObject jData = null;
                    // Uses the same path as DoYinJSApi1Post and the same empty third argument. The
                    // result goes to the fixed douyinRequestCallback rather than a function named
                    // after method.
                    data = mainForm.DoYinHttpRequest("taokezhushouhttp://localhost:8000/houtaiserver/api/" + method, dic, "");
                    if (data != "errorstring")
                    {
                        jData = JsonConvert.DeserializeObject<JObject>(data);
                    }

                    if (jData != null && !CheckData.Check_Bool(jData["jJson"]))
                    {
                        success = true;
                    }

                    Action a = delegate
                    {
                        if (success)
                        {
                            mainForm.Chromium.Browser.GetFrame("douyin1688").ExecuteJavaScript("douyinRequestCallback(" + JsonConvert.ToString(jData["data"]?.ToString(), '\'') + ")");
                        }
                        else
                        {
                            mainForm.Chromium.ExecuteJavascript("getlvtu_1688data(" + JsonConvert.ToString(ErrorTip.GetErrorMessage(), '\'') + ")");
                        }
                    };
                    if (!mainForm.IsHandleCreated || mainForm.IsDisposed)
                    {
                    }
                    else
                    {
                        mainForm.BeginInvoke(a);
                    }
                }
                catch (Exception e)
                {
                    LogHelper.Log("DoYinJSApi1Get:" + e.ToString());
                }
            });
            thread.Start();
        }

        /// <summary>
        /// 发送Post请求的方法
        /// </summary>
        /// <param name="method"></param>
        /// <param name="dic"></param>
        public void DoYinJSApi2Post(string method, Dictionary<string, string> dic)
        {
            // Runs on the caller's thread and blocks until DoYinHttpRequest returns. Only the
            // JavaScript calls are moved to the UI thread. The URL has no extra scheme prefix in
            // front of http.
            bool success = false;
            string data = "";
            try
            {
                data = mainForm.DoYinHttpRequest("http://localhost:8000/houtaiserver/api/" + method, dic, "");
                // Here success means only that the reply was not "errorstring". The jJson field is
                // not checked before the callback is queued.
                if (data != "errorstring")
                {
                    success = true;
                }
                JObject jData = null;
                if (CheckData.Check_Bool(success))
                {
                    // The reply is parsed on the calling thread before any delegate is queued.
                    // Malformed JSON throws into the catch block and the page gets no call.
                    jData = JsonConvert.DeserializeObject<JObject>(data);
                    Action b = delegate
                    {
                        // The delegate runs later on the UI thread, so it checks Chromium and
                        // jData again at that point and skips the call if either is null.
                        if (mainForm.Chromium != null && jData != null)
                        {
                            mainForm.Chromium.Browser.GetFrame("douyin1688").ExecuteJavaScript("douyinRequestCallback(" + JsonConvert.ToString(jData["data"]?.ToString(), '\'') + ")");
                        }
                    };
                    if (mainForm.IsHandleCreated && !mainForm.IsDisposed)
                    {
                        mainForm.BeginInvoke(b);
                    }
                }
                else
                {
                    Action a = delegate
                    {
                        if (mainForm.Chromium != null)
                        {
                            // On failure the raw reply text, which is "errorstring" at this point,
                            // goes to getlvtu_1688data inside the douyin1688 frame. The Api1
                            // methods instead send ErrorTip's message through the browser control.
                            mainForm.Chromium.Browser.GetFrame("douyin1688").ExecuteJavaScript("getlvtu_1688data(" + JsonConvert.ToString(data, '\'') + ")");
                        }
                    };
                    if (!mainForm.IsHandleCreated || mainForm.IsDisposed)
                    {
                    }
                    else
                    {
                        mainForm.BeginInvoke(a);
                    }
                }

                if (jData!=null&&CheckData.Check_Bool(jData["jJson"]))
                {
                    success=true;
                }
            }
            catch(Exception e)
            {
                LogHelper.Log("DoYinJSApi1Post:" + e.ToString());
            }
        }

        /// <summary>
        /// 发送Post请求的方法
        /// </summary>
        /// <param name="method"></param>
        /// <param name="dic"></param>
        public void DoYinJSApi2Get(string method, Dictionary<string, string> dic)
        {
            bool success = false;
            string data = "";
            try
            {
                // Same as DoYinJSApi2Post except that "GET" is passed as the third argument of
                // DoYinHttpRequest. It also blocks the caller and judges success only by the
                // "errorstring" reply.
                data = mainForm.DoYinHttpRequest("http://localhost:8000/houtaiserver/api/" + method, dic, "GET");
                if (data != "errorstring")
                {
                    success = true;
                }
                JObject jData = null;
                if (CheckData.Check_Bool(success))
                {
                    jData = JsonConvert.DeserializeObject<JObject>(data);
                    Action b = delegate
                    {
                        if (mainForm.Chromium != null && jData != null)
                        {
                            mainForm.Chromium.Browser.GetFrame("douyin1688").ExecuteJavaScript("douyinRequestCallback(" + JsonConvert.ToString(jData["data"]?.ToString(), '\'') + ")");
                        }
                    };
                    if (mainForm.IsHandleCreated && !mainForm.IsDisposed)
                    {
                        mainForm.BeginInvoke(b);
                    }
                }
                else
                {
                    Action a = delegate
                    {
                        if (mainForm.Chromium != null)
                        {
                            mainForm.Chromium.Browser.GetFrame("douyin1688").ExecuteJavaScript("getlvtu_1688data(" + JsonConvert.ToString(data, '\'') + ")");
                        }
                    };
                    if (!mainForm.IsHandleCreated || mainForm.IsDisposed)
                    {
                    }
                    else
                    {
                        mainForm.BeginInvoke(a);
                    }
                }

                if (jData!=null&&CheckData.Check_Bool(jData["jJson"]))
                {
                    success = true;
                }
            }
            catch(Exception e)
            {
                // Any exception from the request or from parsing is logged and swallowed, so the
                // page receives neither the success nor the error callback.
                LogHelper.Log("DoYinJSApi1Get:" + e.ToString());
            }
        }
    }
}
