/*
 * Sends a mini-program request through PluginWin, parses the JSON reply and shows the outcome in
 * the embedded browser page. FindXcxBet does the request and parsing on the calling thread, then
 * moves all page updates onto the window's thread with BeginInvoke. requestXcx takes an already
 * parsed result and updates the page directly, with no BeginInvoke of its own. Both turn the error
 * codes "share" and "delay" into localized messages and use a generic message for other codes.
 */
using Chromium;
using Chromium.WebBrowser;
using DalmeRia.DataTypes;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Windows.Forms;
using WCClient.Code.Common;
using WCClient.Code.System;
using WCClient.Component;
using WCClient.Properties;

namespace WCClient.Code.JSObjects
{
    public partial class JsWebPluginObject : JSObject
    {
        private void FindXcxBet(JObject data)
        {
            try
            {
                string xcxresult = PluginWin.WeChatProgramHttpRequest("YOUR_MINIPROGRAM_APPID", data, "");
                bool success = false;
                JObject jData = null;
                string error = string.Empty;
                // If the reply is not a JSON object, jData is null and the next line throws, which
                // the catch below logs.
                jData = JsonConvert.DeserializeObject(xcxresult) as JObject;
                if (CheckData.Check_Bool(jData["success"]))
                    success = true;
                else
                    error = CheckData.Check_String(jData["error"]);

                // The window may have closed while the request ran, and BeginInvoke on a disposed
                // or handle-less control would throw, so the result is dropped.
                if (!PluginWin.IsHandleCreated || PluginWin.IsDisposed)
                    return;

                PluginWin.BeginInvoke(new Action(() =>
                {
                    if (success)
                    {
                        PluginWin.Chromium.ExecuteJavascript("showSuccess('" + Language.strOperationSuccess + "')");
                        // On success the original request data, not the reply, is passed back to
                        // the plugin frame as a JavaScript object literal.
                        PluginWin.Chromium.Browser.GetFrame("pluginFrame").ExecuteJavaScript("PluginBridge.addsmallPluginListener(" + data?.ToString() + ")");
                        return;
                    }

                    string msg = Language.strProgramSeverFalse;
                    // "checkout" is recognized only here, not in requestXcx.
                    if (jData["error"]?.ToString() == "share")
                        PluginWin.Chromium.ExecuteJavascript("showMessage('" + Language.strBrowsingMembersNoUse + "')");
                    else if (jData["error"]?.ToString() == "delay")
                        PluginWin.Chromium.ExecuteJavascript("showMessage('" + Language.strMemberExpiredNoUse + "')");
                    else if (jData["error"]?.ToString() == "checkout")
                        PluginWin.Chromium.ExecuteJavascript("showMessage('" + Language.strSet_Checkout + "')");
                    else
                        PluginWin.Chromium.ExecuteJavascript("showMessage('" + msg + "')");

                    LogHelper.Log("sendToSmallPlugin:\r\n" + error);
                }));
            }
            catch (Exception ex)
            {
                // Catches request and parse failures only; an exception inside the invoked lambda
                // happens later on the window's thread and is not caught here.
                LogHelper.Log("sendToSmallPlugin:\r\n" + ex.ToString());
            }
        }

        private void requestXcx(bool success, JObject jData, string error)
        {
            if (success)
            {
                // Formatting.None keeps each token on one line so it can be embedded as a
                // JavaScript call argument.
                PluginWin.Chromium.Browser.GetFrame("pluginFrame").ExecuteJavaScript("PluginBridge.addsmallPluginData(" + jData["data"].ToString(Formatting.None) + ", " + jData["msg"].ToString(Formatting.None) + ")");
                return;
            }

            string msg = Language.strProgramSeverFalse;
            if (jData["error"]?.ToString() == "share")
                PluginWin.Chromium.ExecuteJavascript("showMessage('" + Language.strBrowsingMembersNoUse + "')");
            else if (jData["error"]?.ToString() == "delay")
                PluginWin.Chromium.ExecuteJavascript("showMessage('" + Language.strMemberExpiredNoUse + "')");
            else
                PluginWin.Chromium.ExecuteJavascript("showMessage('" + msg + "')");

            LogHelper.Log("requestXcx:\r\n" + error);
        }
    }
}
