/*
 * Sends an applet cloud-task request through the form's HTTP client with a mini-program access
 * token, then hands the result to the page by running JavaScript. RequestCloudTask makes the
 * request and moves the result to the UI thread with BeginInvoke, while ExecuteRequestCallback
 * forwards a result string directly. Both call the page only when the parsed "msg" value checks
 * true.
 */
using Chromium;
using Chromium.Remote;
using Chromium.Remote.Event;
using Chromium.WebBrowser;
using Net.HtmlUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Windows.Forms;
using WCClient;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.Models;
using WCClient.Forms;

namespace WCClient.Code.JSObjects
{
    //JSObject对象必须继承自Chromium.WebBrowser.JSObject
    public partial class JsAppletCloudTaskObject : JSObject //定义一个公开的JS回调对象
    {
        private void ExecuteRequestCallback(string result)
        {
            JObject ret = ToJObject(result);
            bool success = CheckData.Check_Bool(ret["msg"]);
            if (success)
            {
                form.Chromium.ExecuteJavascript("GetWeChatProgramClientHttpRequestCallback(" + ret?.ToString() + ");");
            }
        }

        private void RequestCloudTask(JObject data)
        {
            try
            {
                // Asks for the token with false first, and retries with true only when null comes
                // back.
                TokenItem accessToken = SettingCacheManager.GetMPAccessToken(false);
                if (accessToken == null)
                {
                    accessToken = SettingCacheManager.GetMPAccessToken(true);
                }
                // JObject.Add throws if data already has a "token" key, and the catch below then
                // logs it.
                data.Add("token", accessToken.token);
                string result = "";
                result = form.WeChatProgramClientHttpRequest("wechat.applet.cloudtask", data, "");
                // BeginInvoke needs a live window handle, so a closed form stops here without any
                // callback.
                if (!form.IsHandleCreated || form.IsDisposed)
                {
                    return;
                }
                form.BeginInvoke(new Action(() =>
                {
                    JObject ret = ToJObject(result);
                    if (CheckData.Check_Bool(ret["msg"]))
                    {
                        // Fills callback_data1 before calling the page callback.
                        form.Chromium.ExecuteJavascript("document.getElementById(\"callback_data1\").value='" + ResourceStrings.AppletCallbackValue() + "';");
                        form.Chromium.ExecuteJavascript("GetAppletCloudTaskCallback(" + ret?.ToString() + ");");
                    }
                }));
            }
            catch (Exception e)
            {
                LogHelper.Log("云任务请求异常：" + e.ToString());
            }
        }
    }
}
