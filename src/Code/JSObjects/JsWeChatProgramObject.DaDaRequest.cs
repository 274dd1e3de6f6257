/*
 * Both methods call a remote HTTP endpoint in a background task and report the result back into
 * the embedded Chromium page. Each one gets an access token, adds it to the caller's JSON and
 * posts it. The reply is then handed to the form's thread, where a successful reply shows a prompt
 * and calls a JavaScript callback in the frame named gxsg_JS_OBJ. Errors before that UI step are
 * only logged.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Chromium;
using WCClient.Code.Common;
using Net.HtmlUI;
using WCClient.Code.Controls;
using System.Windows.Forms;
using WCClient.Code.Models;

namespace WCClient.Code.JSObjects
{
    public partial class JsWeChatProgramObject : Chromium.WebBrowser.JSObject
    {
        public void DaDaHttpRequest(JObject data)
        {
            // Runs as a separate task; the reply reaches the form through BeginInvoke below.
            Task.Factory.StartNew(delegate ()
            {
                try
                {
                    TokenItem token = SettingCacheManager.GetMPAccessToken(true);
                    // Without a token nothing is sent, and the page gets no callback.
                    if (token == null)
                        return;
                    // JObject.Add throws if data already holds access_token, and the catch below
                    // logs that.
                    data.Add("access_token", (JToken)token.token);
                    string result = WeChatProgramClientHttpRequest("https://getman.cn/mock/getDaDaCarrierServiceOrder", data, "");
                    // Skips the UI step when the form has no handle or has been disposed, because
                    // BeginInvoke needs a live handle.
                    if (!myWF.IsHandleCreated || myWF.IsDisposed)
                        return;
                    myWF.BeginInvoke(new Action(delegate ()
                    {
                        JObject jo = ParseJObject(result);
                        // Only a reply whose IsSuccess passes Check_Bool reaches the page; any
                        // other reply is dropped without notice.
                        if (CheckData.Check_Bool(jo["IsSuccess"]))
                        {
                            myWF.Chromium.ExecuteJavascript("JsForm.msg('" + PromptTexts.DaDaResult + "');");
                            CfxBrowser br = myWF.Chromium.Browser;
                            CfxFrame frame = br.GetFrame("gxsg_JS_OBJ");
                            // JsonConvert.ToString makes a quoted, escaped JavaScript string
                            // literal, so the value arrives as a string argument.
                            frame.ExecuteJavaScript("jscb_dada(" + JsonConvert.ToString(jo["IsSuccess"].ToString().TrimEnd(new char[] { ',' })) + ");");
                        }
                    }));
                }
                catch (Exception ex)
                {
                    LogHelper.Log("DadaHttpRequest:" + ex.ToString());
                }
            });
        }

        public void GetMaSire(JObject data)
        {
            Task.Factory.StartNew(delegate ()
            {
                try
                {
                    TokenItem token = SettingCacheManager.GetMPAccessToken(true);
                    if (token == null)
                        return;
                    data.Add("access_token", (JToken)token.token);
                    string result = WeChatProgramClientHttpRequest("https://getman.cn/mock/getMaSire", data, "");
                    if (!myWF.IsHandleCreated || myWF.IsDisposed)
                        return;
                    myWF.BeginInvoke(new Action(delegate ()
                    {
                        JObject jo = ParseJObject(result);
                        if (CheckData.Check_Bool(jo["IsSuccess"]))
                        {
                            myWF.Chromium.ExecuteJavascript("JsForm.msg('" + PromptTexts.MaSireResult + "');");
                            CfxBrowser br = myWF.Chromium.Browser;
                            CfxFrame frame = br.GetFrame("gxsg_JS_OBJ");
                            // The callback is found by name on window: callbackname "a" with
                            // campaignId "5," calls window["jscb_a"]("5").
                            frame.ExecuteJavaScript("window[" + JsonConvert.ToString("jscb_" + data["callbackname"].ToString()) + "](" + JsonConvert.ToString(data["campaignId"].ToString().TrimEnd(new char[] { ',' })) + ");");
                        }
                    }));
                }
                catch (Exception ex)
                {
                    LogHelper.Log("GetMaSire:" + ex.ToString());
                }
            });
        }
    }
}
