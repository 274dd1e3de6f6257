/*
 * Two handlers, one for getting and one for refreshing an access token, follow the same flow. Each
 * obtains an MP token from SettingCacheManager and adds it, with the operator ID, to the incoming
 * request object. It picks an endpoint from the request's method field and sends the request
 * through the main form. It then marshals back to the UI thread to run a start script in the main
 * browser and pass the response data to a handler in the Form_WeChatProgram frame. Exceptions on
 * the calling thread are logged, not rethrown.
 */
using System;
using Chromium;
using Chromium.WebBrowser;
using Newtonsoft.Json.Linq;
using System.Windows.Forms;
using WCClient.Code.Common;
using WCClient.Code.Models;

namespace WCClient.Code.JSObjects
{
    public partial class JsWeChatProgramObject : JSObject
    {  
        /// <summary>
        /// 取AccessToken
        /// </summary>
        /// <param name="data"></param>
        public void getAccessToken(JObject data)
        {
            string result = "";

            try

            {
                string url = "";
                
                bool isCheck;

                // When no token is available the method returns before any request, so the page
                // receives no callback at all.
                TokenItem mpAccessToken = SettingCacheManager.GetMPAccessToken(true);

                isCheck = (mpAccessToken == null);

                if (isCheck)
                {
                    return;
                }

                // JObject.Add throws if the key already exists, so reusing a data object that
                // already holds OperatorID or token ends in the catch block.
                data.Add("OperatorID", Config.OperatorID);

                data.Add("token", (string)mpAccessToken.token);

                string method = (string)CheckData.Check_String(data["method"]);

                url = "WeChatProgram/getAccessToken";

                // Only this exact method value switches to the MP endpoint; any other value,
                // including a missing one, keeps the default URL.
                if (method == operate.WeChatProgram.getMPAccessToken)

                {
                    url = "WeChatProgram/getMPAccessToken";
                }

                // The request runs on the calling thread, and the lambda below captures its
                // result.
                result = mainForm.WeChatProgramClientHttpRequest(url, data, "");

                if (mainForm.IsHandleCreated && mainForm.IsDisposed == false)
                {
                    // BeginInvoke needs a live window handle; if the form is gone, the response is
                    // dropped silently. Exceptions inside the lambda run on the UI thread, outside
                    // this try block.
                    mainForm.BeginInvoke(new Action(() => {
                        JObject json = ParseJson(result);

                        if (CheckData.Check_Bool(json["success"]))
                        {
                            mainForm.Chromium.ExecuteJavascript("onAccessTokenStart(" + ScriptProvider.GetAccessTokenScript() + ");");

                            // The data token is inserted as a JavaScript literal argument.
                            mainForm.Chromium.Browser.GetFrame("Form_WeChatProgram").ExecuteJavaScript("onAccessToken(" + json["data"].ToString() + ");");
                        }
                    }));
                }

            }

            catch (Exception ex)

            {

                LogHelper.Log(Message.getAccessToken + ex.ToString());

            }

        }

        /// <summary>
        /// 刷新AccessToken
        /// </summary>
        /// <param name="data"></param>
        public void refreshAccessToken(JObject data)
        {
            string result = "";

            try

            {
                string url = "";

                bool isCheck;

                TokenItem mpAccessToken = SettingCacheManager.GetMPAccessToken(true);

                isCheck = (mpAccessToken == null);

                if (isCheck)
                {
                    return;
                }

                data.Add("OperatorID", Config.OperatorID);

                data.Add("token", (string)mpAccessToken.token);

                string method = (string)CheckData.Check_String(data["method"]);

                url = "WeChatProgram/refreshAccessToken";

                // The refresh path switches on the same getMPAccessToken value as the get path.
                if (method == operate.WeChatProgram.getMPAccessToken)

                {
                    url = "WeChatProgram/refreshMPAccessToken";
                }

                result = mainForm.WeChatProgramClientHttpRequest(url, data, "");

                if (mainForm.IsHandleCreated && mainForm.IsDisposed == false)
                {
                    mainForm.BeginInvoke(new Action(() => {
                        JObject json = ParseJson(result);

                        if (CheckData.Check_Bool(json["success"]))
                        {
                            // It uses the same start callback as the get path, but passes the
                            // refresh script.
                            mainForm.Chromium.ExecuteJavascript("onAccessTokenStart(" + ScriptProvider.GetRefreshTokenScript() + ");");

                            mainForm.Chromium.Browser.GetFrame("Form_WeChatProgram").ExecuteJavaScript("onRefreshAccessToken(" + json["data"].ToString() + ");");
                        }
                    }));
                }

            }

            catch (Exception ex)

            {

                LogHelper.Log("refreshAccessToken error: " + ex.ToString());

            }

        }
    }
}
