/*
 * Handles calls made from page script into the host. Each handler first checks that at least one
 * argument was passed, parses the first argument as a JSON object where it needs one, and starts
 * the real work on a thread-pool thread through Action.BeginInvoke, so the script call returns at
 * once. Results go back to the page as a custom event from CreateCustomEvent with Detail.Data
 * filled in, and failures are logged and shown through the page's dalmeriaRemindMessage function.
 * RequestMPAccessToken sends the cached token to the server and hands the reply to the form's
 * thread for dispatch. DeserializeJsonFromString turns a server reply into a JObject with a
 * success flag and maps error codes to page messages.
 */
using System;
using Chromium.WebBrowser;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using WCClient.Code.Models;

namespace WCClient.Code.JSObjects
{
    /// <summary>
    /// 小程序云开发任务回调函数对像
    /// </summary>
    public partial class JsAppletCloudTaskObject : JSObject
    {
        /// <summary>
        /// 获取配置Token
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        void appletCloudTaskGetMPAccessToken(object a, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs b)
        {
            // This catch only covers starting the background work, because RequestMPAccessToken
            // catches and logs its own exceptions.
            try
            {
                // The argument's content is never read, so any call with at least one argument
                // starts a token request.
                if (b.Arguments != null && b.Arguments.Length > 0)
                {
                    // There is no completion callback, so the page gets the result only through
                    // the event that RequestMPAccessToken dispatches.
                    new Action(RequestMPAccessToken).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                LogHelper.ForceWriteLine($"获取配置Token出错：{ex.ToString()}");
                hostForm.Chromium.ExecuteJavascript($@"dalmeriaRemindMessage({{""type"":""error"",""title"":""出错提示"",""message"":""{ErrorMessages.RequestFailed}""}})");
            }
        }

        /// <summary>
        /// 微信客户端请求服务端
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        void wechatClientHttpRequest(object a, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs b)
        {
            try
            {
                if (b.Arguments != null && b.Arguments.Length > 0)
                {
                    // The first argument must be JSON text; malformed text throws and reaches the
                    // outer catch.
                    JObject jsonObject = JsonConvert.DeserializeObject<JObject>(b.Arguments[0].ToString());
                    // Text that deserializes to null, such as "null", ends the call silently with
                    // no event and no message.
                    if (jsonObject == null)
                    {
                        return;
                    }
                    // The lambda has its own try because an exception on the pool thread would
                    // never reach the outer catch.
                    new Action(() =>
                    {
                        try
                        {
                        // The payload needs the keys url, data and rid; a data value that is not
                        // an object becomes null through the as cast.
                        var requestUri = jsonObject["url"].ToString();
                        var requestData = jsonObject["data"] as JObject;

                        var content = hostForm.WeChatProgramClientHttpRequest(requestUri, requestData, "");

                        var toWebBrowserCustomEvent = this.CreateCustomEvent();
                        // content is spliced in as raw JSON, so JObject.Parse throws into the
                        // inner catch unless the reply is valid JSON. For example, rid 7 and
                        // content {"a":1} give
                        // {"eventName":"analysisApplet_7","result":{"value":{"a":1}}}, and the rid
                        // suffix tells the page which request the reply belongs to.
                        toWebBrowserCustomEvent.Detail.Data = JObject.Parse($@"{{""eventName"":""analysisApplet_{jsonObject["rid"]}"",""result"":{{""value"":{content}}}}}");
                        // The event is dispatched straight from the pool thread, whereas
                        // RequestMPAccessToken dispatches through hostForm.Invoke.
                        toWebBrowserCustomEvent.Dispatch();//js监听回调
                        }
                        catch (Exception innerEx)
                        {
                            LogHelper.ForceWriteLine($"请求小程序云开发任务接口出错：{innerEx.ToString()}");
                            hostForm.Chromium.ExecuteJavascript($@"dalmeriaRemindMessage({{""type"":""error"",""title"":""出错提示"",""message"":""{ErrorMessages.RequestFailed}""}})");
                        }
                    }).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                LogHelper.ForceWriteLine($"请求小程序云开发任务接口出错：{ex.ToString()}");
                hostForm.Chromium.ExecuteJavascript($@"dalmeriaRemindMessage({{""type"":""error"",""title"":""出错提示"",""message"":""{ErrorMessages.RequestFailed}""}})");
            }
        }

        /// <summary>
        /// 添加日志
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        void appletCloudTaskWriteLog(object a, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs b)
        {
            try
            {
                if (b.Arguments != null && b.Arguments.Length > 0)
                {
                    // Parsing happens here, before the background work starts, so bad JSON is
                    // caught and logged by the outer catch.
                    JObject jsonObject = JsonConvert.DeserializeObject<JObject>(b.Arguments[0].ToString());
                    if (jsonObject == null)
                    {
                        return;
                    }
                    new Action(() =>
                    {
                        // The payload needs the keys type, title and content.
                        string type = jsonObject["type"].ToString(), title = jsonObject["title"].ToString(), content = jsonObject["content"].ToString();
                        // Only "info" and "error" are acted on, and any other type is dropped. An
                        // "error" entry also raises a toast notification with 10 passed as its
                        // last argument, and both types are logged.
                        switch (type)
                        {
                            case "info":
                                LogHelper.ForceWriteLine(title, content);
                                break;
                            case "error":
                                ToastNotificationHelper.ShowNotification(title, content, 10);
                                LogHelper.ForceWriteLine(title, content);
                                break;
                        }
                    }).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                // Failures here are only logged, with no page message.
                LogHelper.ForceWriteLine($"添加日志操作出错：{ex.ToString()}");
            }
        }

        /// <summary>
        /// 发送巡课指派通知
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        void appletCloudTaskSendPatrolAssignNotice(object a, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs b)
        {
            try
            {
                if (b.Arguments != null && b.Arguments.Length > 0)
                {
                    JObject jsonObject = JsonConvert.DeserializeObject<JObject>(b.Arguments[0].ToString());
                    if (jsonObject == null)
                    {
                        return;
                    }
                    new Action(() =>
                    {
                        // to_openids is placed verbatim between square brackets, so it should
                        // already be a comma-separated list of JSON values. For example, "x","y"
                        // becomes "openids":["x","y"].
                        var openIds = jsonObject["to_openids"].ToString();
                        var patrolId = jsonObject["patrolId"].ToString();

                        #region 发送消息

                        var toWebBrowserCustomEvent = this.CreateCustomEvent();
                        toWebBrowserCustomEvent.Detail.Data = new JObject();
                        // The payload goes under data as a JSON string, not as a nested object, so
                        // listeners must parse it again.
                        toWebBrowserCustomEvent.Detail.Data["data"] = $"{{\"openids\":[{openIds}],\"noticeId\":\"{patrolId}\"}}";
                        toWebBrowserCustomEvent.Dispatch();

                        #endregion
                    }).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                LogHelper.ForceWriteLine($"发送巡课指派通知出错：{ex.ToString()}");
                hostForm.Chromium.ExecuteJavascript($@"dalmeriaRemindMessage({{""type"":""error"",""title"":""出错提示"",""message"":""{ErrorMessages.RequestFailed}""}})");
            }
        }

        /// <summary>
        /// 添加教学巡课标记
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        void appletCloudTaskAddPatrolTag(object a, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs b)
        {
            try
            {
                if (b.Arguments != null && b.Arguments.Length > 0)
                {
                    JObject jsonObject = JsonConvert.DeserializeObject<JObject>(b.Arguments[0].ToString());
                    if (jsonObject == null)
                    {
                        return;
                    }
                    new Action(() =>
                    {
                        var patrolBatch = jsonObject["patrolBatch"].ToString();//巡课批次
                        var patrolTeacher = jsonObject["patrolTeacher"].ToString();//巡课教师
                        // The patrol user's name comes from JwxnTool on the host side, not from
                        // the page payload.
                        var patrolUser = JwxnTool.GetCurrentLoginStaffName();//巡课人员

                        #region 添加巡课标记

                        var toWebBrowserCustomEvent = this.CreateCustomEvent();
                        toWebBrowserCustomEvent.Detail.Data = new JObject();
                        // Example: batch B1, teacher T and user U give the string
                        // {"patrolBatch":"B1","patrolTeacher":"T","patrolUser":"U"}. The values
                        // are inserted without escaping.
                        toWebBrowserCustomEvent.Detail.Data["data"] = $"{{\"patrolBatch\":\"{patrolBatch}\",\"patrolTeacher\":\"{patrolTeacher}\",\"patrolUser\":\"{patrolUser}\"}}";
                        toWebBrowserCustomEvent.Dispatch();

                        #endregion
                    }).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                LogHelper.ForceWriteLine($"添加教学巡课标记出错：{ex.ToString()}");
                hostForm.Chromium.ExecuteJavascript($@"dalmeriaRemindMessage({{""type"":""error"",""title"":""出错提示"",""message"":""{ErrorMessages.RequestFailed}""}})");
            }
        }

        /// <summary>
        /// 反解析json字符串
        /// </summary>
        /// <param name="jsonString"></param>
        /// <returns></returns>
        JObject DeserializeJsonFromString(string jsonString)
        {
            // Every return path gives a JObject that carries a success field.
            bool success = false;
            JObject temp = new JObject();
            string errorCode = string.Empty;
            string errorMessage = ErrorMessages.RequestFailed;
            // The exact text "request_failed" shows the generic message and returns a fresh object
            // holding only success=false, without logging.
            if (string.Compare("request_failed", jsonString) == 0)
            {
                temp["success"] = success;
                hostForm.Chromium.ExecuteJavascript($@"dalmeriaRemindMessage({{""type"":""error"",""title"":""出错提示"",""message"":""{errorMessage}""}})");
                return temp;
            }

            // Otherwise the reply must be a JSON object with a boolean "error" field. When that
            // field is false, the parsed object is returned with success=true added.
            temp = JsonConvert.DeserializeObject(jsonString) as JObject;
            if (!(bool)temp["error"])
            {
                success = true;
                temp["success"] = success;
                return temp;
            }

            // Each known code shows its own message, and AppletError and CloudError each cover two
            // codes, told apart by the suffixes (1) and (2).
            errorCode = (string)temp["code"];
            if (temp["code"].ToString() == "error_code_1")
            {
                hostForm.Chromium.ExecuteJavascript($@"dalmeriaRemindMessage({{""type"":""error"",""title"":""出错提示"",""message"":""{ErrorMessages.AccessDenied}""}})");
            }
            else if (temp["code"].ToString() == "error_code_2")
            {
                hostForm.Chromium.ExecuteJavascript($@"dalmeriaRemindMessage({{""type"":""error"",""title"":""出错提示"",""message"":""{ErrorMessages.InvalidToken}""}})");
            }
            else if (temp["code"].ToString() == "error_code_3")
            {
                hostForm.Chromium.ExecuteJavascript($@"dalmeriaRemindMessage({{""type"":""error"",""title"":""出错提示"",""message"":""{ErrorMessages.AppletError + "(1)"}""}})");
            }
            else if (temp["code"].ToString() == "error_code_4")
            {
                hostForm.Chromium.ExecuteJavascript($@"dalmeriaRemindMessage({{""type"":""error"",""title"":""出错提示"",""message"":""{ErrorMessages.AppletError + "(2)"}""}})");
            }
            else if (temp["code"].ToString() == "error_code_5")
            {
                hostForm.Chromium.ExecuteJavascript($@"dalmeriaRemindMessage({{""type"":""error"",""title"":""出错提示"",""message"":""{ErrorMessages.CloudError + "(1)"}""}})");
            }
            else if (temp["code"].ToString() == "error_code_6")
            {
                hostForm.Chromium.ExecuteJavascript($@"dalmeriaRemindMessage({{""type"":""error"",""title"":""出错提示"",""message"":""{ErrorMessages.CloudError + "(2)"}""}})");
            }
            else if (temp["code"].ToString() == "error_code_7")
            {
                hostForm.Chromium.ExecuteJavascript($@"dalmeriaRemindMessage({{""type"":""error"",""title"":""出错提示"",""message"":""{ErrorMessages.QuotaExceeded}""}})");
            }
            else if (temp["code"].ToString() == "error_code_8")
            {
                hostForm.Chromium.ExecuteJavascript($@"dalmeriaRemindMessage({{""type"":""error"",""title"":""出错提示"",""message"":""{ErrorMessages.InvalidParameter}""}})");
            }
            else if (temp["code"].ToString() == "error_code_9")
            {
                // Code 9 also clears the cached MP access token before reporting that it has
                // expired.
                SettingCacheManager.ClearMPAccessToken();
                hostForm.Chromium.ExecuteJavascript($@"dalmeriaRemindMessage({{""type"":""error"",""title"":""出错提示"",""message"":""{ErrorMessages.TokenExpired}""}})");
            }
            else
            {
                // Any unknown code falls back to the generic request-failed message.
                hostForm.Chromium.ExecuteJavascript($@"dalmeriaRemindMessage({{""type"":""error"",""title"":""出错提示"",""message"":""{errorMessage}""}})");
            }

            // All error-code paths reach this point, so the code is logged and the parsed reply is
            // returned with success=false.
            LogHelper.ForceWriteLine($"接口返回错误：{errorCode}");
            temp["success"] = success;
            return temp;
        }

        /// <summary>
        /// 请求配置Token
        /// </summary>
        void RequestMPAccessToken()
        {
            try
            {
                var jsonObject = new JObject();
                // The cache is asked first with false, and GetMPAccessToken(true) is called only
                // when that call returns null.
                var accessToken = SettingCacheManager.GetMPAccessToken(false);
                if (accessToken == null)
                {
                    accessToken = SettingCacheManager.GetMPAccessToken(true);
                }
                // If both calls return null, reading Token throws, and the catch below logs it
                // without telling the page.
                jsonObject["access_token"] = accessToken.Token;
                var result = hostForm.WeChatProgramClientHttpRequest("https://server.example/applet/accessToken", jsonObject, "");
                // The request blocks this pool thread, and the form may close in the meantime.
                // Invoke on a disposed form or one without a handle throws, so the method quietly
                // returns instead.
                if (!hostForm.IsHandleCreated || hostForm.IsDisposed)
                {
                    return;
                }
                // Invoke runs the dispatch on the form's thread and blocks this pool thread until
                // it finishes.
                hostForm.Invoke(new Action(() =>
                {
                    var toWebBrowserCustomEvent = this.CreateCustomEvent();
                    toWebBrowserCustomEvent.Detail.Data = new JObject();
                    // The server reply is passed on as a plain string under data, without being
                    // parsed.
                    toWebBrowserCustomEvent.Detail.Data["data"] = result;
                    toWebBrowserCustomEvent.Dispatch();//回调注入
                }));
            }
            catch (Exception ex)
            {
                LogHelper.ForceWriteLine($"获取配置Token出错：{ex.ToString()}");
            }
        }
    }
}
