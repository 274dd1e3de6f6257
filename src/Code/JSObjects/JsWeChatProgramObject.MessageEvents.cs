/*
 * Bridges calls from the hosted mini-program page's JavaScript into the desktop client.
 * GetJsonData parses a JSON request string and answers the page by running a nativeCallback(...)
 * script. The script is chosen by matching substrings of the request's "method" field. The three
 * V8 handlers each parse their first argument as a JSON object and store it, with this object, in
 * a context. Selection-mode and message requests then run that context's Run on a background
 * thread. A share-material request first shows a modal dialog and then runs Run on the form's UI
 * thread.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Chromium.Remote;
using Chromium.Remote.Event;
using WCClient;
using WCClient.Forms;

namespace WCClient.Code.JSObjects
{
    /// <summary>
    /// 小程序JS对象
    /// </summary>
    public partial class JsWeChatProgramObject : Chromium.WebBrowser.JSObject
    {
        /// <summary>
        /// Returns the parsed request with an added "error" flag. Every branch that answers the
        /// page does so through nativeCallback before returning.
        /// </summary>
        JObject GetJsonData(String Json)
        {
            // Becomes true only when the request reports success as false, and is copied into the
            // returned "error" field.
            Boolean isWxAppLogin = false;
            JObject data = new JObject();
            String method = String.Empty;
            // An exact "jsapiGetWARunData" string is not parsed at all, so the caller gets an
            // empty object whose "error" is false.
            if (String.Compare("jsapiGetWARunData", Json) != 0)
            {
                data = JsonConvert.DeserializeObject(Json) as JObject;
                if (!(Boolean)data["success"])
                {
                    isWxAppLogin = true;
                }
                else
                {
                    method = (String)data["method"];
                    // Built before the dispatch so the final else branch can send it when no known
                    // method name matches.
                    String defaultScript = GetDefaultScript();
                    // Matching uses Contains, so branch order matters.
                    // "navigateToMiniProgramFailed" also contains "navigateToMiniProgram" and
                    // "navigateTo", so the more specific names must be tested first. Likewise,
                    // "navigateToMiniProgram" must come before "navigateTo".
                    if (data["method"].ToString().Contains("getAuthorize"))
                    {
                        webAppForm.Browser.ExecuteJavascript("nativeCallback(" + String.Format(GetResultFormat(), "ok") + ");");
                    }
                    else if (data["method"].ToString().Contains("callService"))
                    {
                        webAppForm.Browser.ExecuteJavascript("nativeCallback(" + GetServiceScript() + ");");
                    }
                    else if (data["method"].ToString().Contains("messagingRoute"))
                    {
                        webAppForm.Browser.ExecuteJavascript("nativeCallback(" + GetMessagingScript() + ");");
                    }
                    else if (data["method"].ToString().Contains("login"))
                    {
                        webAppForm.Browser.ExecuteJavascript("nativeCallback(" + String.Format(GetAccountFormat(), "login") + ");");
                    }
                    else if (data["method"].ToString().Contains("logout"))
                    {
                        webAppForm.Browser.ExecuteJavascript("nativeCallback(" + String.Format(GetAccountFormat(), "logout") + ");");
                    }
                    else if (data["method"].ToString().Contains("switchTab"))
                    {
                        webAppForm.Browser.ExecuteJavascript("nativeCallback(" + String.Format(GetNavigateFormat(), "switchTab") + ");");
                    }
                    else if (data["method"].ToString().Contains("redirectTo"))
                    {
                        webAppForm.Browser.ExecuteJavascript("nativeCallback(" + GetRedirectScript() + ");");
                    }
                    else if (data["method"].ToString().Contains("navigateBack"))
                    {
                        webAppForm.Browser.ExecuteJavascript("nativeCallback(" + String.Format(GetNavigateFormat(), "navigateBack") + ");");
                    }
                    else if (data["method"].ToString().Contains("navigateToMiniProgramSucc"))
                    {
                        webAppForm.Browser.ExecuteJavascript("nativeCallback(" + String.Format(GetNavigateFormat(), "succ") + ");");
                    }
                    else if (data["method"].ToString().Contains("navigateToMiniProgramFailed"))
                    {
                        webAppForm.Browser.ExecuteJavascript("nativeCallback(" + GetFailedScript() + ");");
                    }
                    else if (data["method"].ToString().Contains("navigateToMiniProgramCancel"))
                    {
                        webAppForm.Browser.ExecuteJavascript("nativeCallback(" + GetCancelScript() + ");");
                    }
                    else if (data["method"].ToString().Contains("navigateToMiniProgram"))
                    {
                        // Mini-program state is reset before the reply script is sent, so the
                        // page's callback sees the reset state.
                        ResetMiniProgramState();
                        webAppForm.Browser.ExecuteJavascript("nativeCallback(" + GetMiniProgramScript() + ");");
                    }
                    else if (data["method"].ToString().Contains("navigateTo"))
                    {
                        webAppForm.Browser.ExecuteJavascript("nativeCallback(" + GetNavigateScript() + ");");
                    }
                    else
                    {
                        webAppForm.Browser.ExecuteJavascript("nativeCallback(" + defaultScript + ");");
                    }
                    // Logged only for successful requests, after the reply has been sent.
                    SysLog.Log("Recv JsGetJsapiTicket " + method);
                }
            }
            // Set on every path, including the skipped "jsapiGetWARunData" case and failed
            // requests.
            data["error"] = isWxAppLogin;
            return data;
        }

        /// <summary>
        /// 响应小程序前端发送的消息
        /// </summary>
        /// <param name="frameId">CefFrameHandler ，即框架id</param>
        /// <param name="args">JS参数列表（JS传递到C#的参数列表）</param>
        void OnReceiveMessage(object frameId, CfrV8HandlerExecuteEventArgs args)
        {
            try
            {
                // Calls with no arguments are ignored, and no callback is sent back to the page.
                if (args.Arguments != null && args.Arguments.Length > 0)
                {
                    JsWeChatProgramObject.ReceiveMessageContext context = new JsWeChatProgramObject.ReceiveMessageContext();
                    context.js = this;
                    // 获取Json格式的请求内容
                    context.data = JsonConvert.DeserializeObject<JObject>(args.Arguments[0].ToString());
                    // A JSON "null" literal deserializes to null. The message is then dropped
                    // without a reply.
                    if (context.data == null)
                    {
                        return;
                    }
                    // BeginInvoke queues Run on a thread-pool thread and returns immediately, so
                    // the V8 callback does not wait for the work. Exceptions thrown inside Run do
                    // not reach this catch.
                    new Action(context.Run).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                SysLog.Log("OnReceiveMessage " + ex.ToString());
                // Parsing failures still answer the page with the default script, so the
                // JavaScript side receives a callback.
                webAppForm.Browser.ExecuteJavascript("nativeCallback(" + GetDefaultScript() + ");");
            }
        }

        /// <param name="frameId">CefFrameHandler ，即框架id</param>
        /// <param name="args">JS参数列表（JS传递到C#的参数列表）</param>
        void OnSelectModeChange(Object frameId, CfrV8HandlerExecuteEventArgs args)
        {
            try
            {
                // Follows the same parse-then-background-run pattern as OnReceiveMessage, but its
                // catch only logs and sends no callback to the page.
                if (args.Arguments != null && args.Arguments.Length > 0)
                {
                    JsWeChatProgramObject.SelectModeContext context = new JsWeChatProgramObject.SelectModeContext();
                    context.js = this;
                    context.data = JsonConvert.DeserializeObject<JObject>(args.Arguments[0].ToString());
                    if (context.data == null)
                    {
                        return;
                    }
                    // Runs asynchronously on the thread pool, so the selection change is handled
                    // after this handler has already returned.
                    new Action(context.Run).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                SysLog.Log("OnSelectModeChange " + ex.ToString());
            }
        }

        /// <summary>
        /// 显示分享素材窗口
        /// </summary>
        /// <param name="frameId">CefFrameHandler ，即框架id</param>
        /// <param name="args">JS参数列表（JS传递到C#的参数列表）</param>
        void OnShowShareMaterial(Object frameId, CfrV8HandlerExecuteEventArgs args)
        {
            try
            {
                if (args.Arguments != null && args.Arguments.Length > 0)
                {
                    JsWeChatProgramObject.ShareMaterialContext context = new JsWeChatProgramObject.ShareMaterialContext();
                    context.js = this;
                    context.data = JsonConvert.DeserializeObject<JObject>(args.Arguments[0].ToString());
                    if (context.data == null)
                    {
                        return;
                    }
                    // The dialog is filled from the request's "title", "type" and "id". The
                    // explicit casts require "type" and "id" to convert to integers, otherwise the
                    // catch logs the exception.
                    context.frmweapp = new frmWeAppShareMaterial();
                    context.frmweapp.Title = (String)context.data["title"];
                    context.frmweapp.MaterialType = (Int32)context.data["type"];
                    context.frmweapp.MaterialId = (Int32)context.data["id"];
                    // ShowDialog blocks this handler until the user closes the dialog. Any result
                    // other than OK ends the request without running the context.
                    if (context.frmweapp.ShowDialog() != DialogResult.OK)
                    {
                        return;
                    }
                    // The web app form may have been closed or not yet created while the dialog
                    // was open. Control.Invoke needs a live window handle, so the request is
                    // dropped in that case.
                    if (!webAppForm.IsHandleCreated || webAppForm.IsDisposed)
                    {
                        return;
                    }
                    // Unlike the other handlers, Run executes synchronously on the form's UI
                    // thread, and this call waits for it to finish.
                    webAppForm.Invoke(new Action(context.Run));
                }
            }
            catch (Exception ex)
            {
                SysLog.Log("OnShowShareMaterial " + ex.ToString());
            }
        }
    }
}
