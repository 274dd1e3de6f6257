/*
 * Handles requests coming from the "WeChatProgram" frame of the Chromium browser hosted by
 * mainFrm, and passes results back to that frame by running JavaScript. The first method evaluates
 * a script function in the frame on the UI thread and forwards a successful result to
 * UIComCallback. The other two run on a thread-pool thread: they fetch the access token from
 * SettingCacheManager, add it to the request data and call mainFrm.WeChatProgramClientHttpRequest.
 * Each then marshals the result back with BeginInvoke. In every method, a result goes on to the
 * page only when ParseResult yields a true returnValue, and exceptions are logged rather than
 * rethrown.
 */
using Chromium;
using Chromium.WebBrowser;
using System;
using System.Text;
using System.Windows.Forms;
using WCClient.Code.Common;
using WCClient.Code.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
namespace WCClient.Code.JSObjects
{
    /// <summary>
    /// 微信小程序JS对象
    /// </summary>
    public partial class JsWeChatProgramObject : JSObject
    {
        /// <summary>
        /// Chromium浏览器内核响应微信小程序客户端的Http请求
        /// </summary>
        public void WeChatProgramClientHttpRequest(JObject data)
        {
            // The catch covers only the queuing of the delegate; an exception inside the delegate
            // is raised later on the UI thread, outside this try.
            try {
                //执行新任务
                mainFrm.BeginInvoke(new Action(() =>
                {
                    String result = mainFrm.Chromium.GetFrame("WeChatProgram").EvaluateScriptFunction("WeChatProgramClientHttpRequest", data).ToString();
                    JObject resultObject = ParseResult(result);
                    if (CheckData.Check_Bool(resultObject["returnValue"])) {
                        // The parsed object is inlined into the script text as a JSON literal
                        // argument to UIComCallback.
                        mainFrm.Chromium.Browser.GetFrame("WeChatProgram").ExecuteJavaScript("UIComCallback(" + resultObject?.ToString() + ")");
                    }
                }));
            } catch (Exception ex) {
                LogHelper.Log("WeChatProgramClientHttpRequest Error:" + ex.ToString());
            }

        }
        /// <summary>
        /// Chromium浏览器内核响应微信公众号客户端的Http请求
        /// </summary>
        public void WeChatClientHttpRequest(JObject data)
        {
                    //执行新任务
                    System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(state =>
                    {
                        // This method returns at once; the request and its callback happen later,
                        // so callers get no result directly.
                        try {
                            String result = "";
                            //检查公众号是否已登录
                            TokenItem token = SettingCacheManager.GetMPAccessToken(true);
                            // With no token the request is dropped silently and the page receives
                            // no callback.
                            if (token == null) {
                                return;
                            } else {
                                // JObject.Add throws if data already has a "token" property; that
                                // exception lands in the catch below and is only logged.
                                data.Add("token", (JToken)token.token);
                                result = mainFrm.WeChatProgramClientHttpRequest("WeixinGzhMsgOldBaseRequest_new", data, "");
                            }
                            // The form may have closed while the request ran; BeginInvoke needs a
                            // live window handle.
                            if (!mainFrm.IsHandleCreated || mainFrm.IsDisposed) {
                                return;
                            }
                            mainFrm.BeginInvoke(new Action(() =>
                            {
                                JObject resultObject = ParseResult(result);
                                if (!CheckData.Check_Bool(resultObject["returnValue"])) {
                                    return;
                                }
                                // The caller's callbackId is echoed back so the page can match
                                // this response to its request.
                                resultObject.Add("callbackId", (JToken)CheckData.Check_String(data["callbackId"]));
                                // JsonConvert.ToString with a single-quote delimiter turns the
                                // callback name into an escaped JavaScript string literal, e.g.
                                // onDone becomes 'onDone'.
                                mainFrm.Chromium.Browser.GetFrame("WeChatProgram").ExecuteJavaScript("WeChatClientCallback(" + JsonConvert.ToString(CheckData.Check_String(data["callback"]), '\'') + "," + resultObject?.ToString() + ")");
                            }));
                        } catch (Exception ex) {
                            LogHelper.Log("WeChatProgramClientHttpRequest Error:" + ex.ToString());
                        }
                    }));
        }
        /// <summary>
        /// Chromium浏览器内核响应微信公众号客户端的Http请求
        /// </summary>
        public void WeChatClientHttpRequest_WXClient(JObject data)
        {
                    //执行新任务
                    System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(state =>
                    {
                        try {
                            String result = "";
                            //检查公众号是否已登录
                            TokenItem token = SettingCacheManager.GetMPAccessToken(true);
                            if (token == null) {
                                return;
                            } else {
                                data.Add("token", (JToken)token.token);
                                result = "";
                                if (String.IsNullOrEmpty(CheckData.Check_String(data["postData"]))) {
                                    result = mainFrm.WeChatProgramClientHttpRequest("WeixinGzhMsgOldBaseRequest_new", data, "");
                                } else {
                                    String postData = CheckData.Check_String(data["data"]);
                                    // The body arrives as Base64 and is decoded to UTF-8 text
                                    // before being sent with the request.
                                    postData = Encoding.UTF8.GetString(Convert.FromBase64String(postData));
                                    result = mainFrm.WeChatProgramClientHttpRequest("WeixinGzhMsgOldBaseRequest_new", data, postData);
                                }
                            }
                            if (!mainFrm.IsHandleCreated || mainFrm.IsDisposed) {
                                return;
                            }
                            mainFrm.BeginInvoke(new Action(() =>
                            {
                                JObject resultObject = ParseResult(result);
                                if (!CheckData.Check_Bool(resultObject["returnValue"])) {
                                    return;
                                }
                                // The main page is notified first, then only the "result" member,
                                // not the whole parsed object, is handed to WXClientCallback.
                                mainFrm.Chromium.ExecuteJavascript("WeChatClientLoaded('" + GetScriptArgument() + "')");
                                mainFrm.Chromium.Browser.GetFrame("WeChatProgram").ExecuteJavaScript("WXClientCallback(" + resultObject["result"].ToString() + ")");
                            }));
                        } catch (Exception ex) {
                            LogHelper.Log("WeChatProgramClientHttpRequest Error:" + ex.ToString());
                        }
                    }));
        }
    }
}
