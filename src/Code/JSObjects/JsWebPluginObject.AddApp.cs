/*
 * Connects an embedded Chromium settings page to its host form. When plugin data finishes loading,
 * it shows a status message, passes the data to a script function in a named frame and logs the
 * action. When the page asks to add an app, it checks the URL, calls the form's AddApp and parses
 * the JSON reply. It then sends the outcome back through BeginInvoke so the browser is updated on
 * the form's thread.
 */
using Chromium;
using Chromium.Remote;
using Chromium.WebBrowser;
using Net.HtmlUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Management;
using System.Windows.Forms;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Forms;

namespace WCClient.Code.JSObjects
{
    public partial class JsWebPluginObject : JSObject
    {
        /// <summary>
        /// 插件功能数据加载完成
        /// </summary>
        private void OnPluginsLoaded(bool success, object data)
        {
            // On failure only the failed text is shown: the frame function is not called and
            // nothing is logged.
            if (!success)
            {
                this.settingForm.Chromium.ExecuteJavascript("" + MessageText.GetFailedText() + "");
                return;
            }
            this.settingForm.Chromium.ExecuteJavascript("" + MessageText.GetLoadedText() + "");
            // Data is serialized to compact JSON, then wrapped as a single-quoted script string,
            // so {"a":1} arrives as '{"a":1}' and the page must parse it.
            this.settingForm.Chromium.Browser.GetFrame("frameKeyaebiz").ExecuteJavaScript("OnPluginsLoad(" + JsonConvert.ToString(JsonConvert.SerializeObject(data, Formatting.None), '\'') + ");");
            SynchCommonData.ReportActionLog(EnumActionModule.szzx, EnumActionKind.szzx_qdjr, EnumActionSub.update, "获取插件功能数据", "");
        }

        /// <summary>
        /// 添加应用
        /// </summary>
        /// <param name="appname"></param>
        /// <param name="appurl"></param>
        public void AddApp(string appname, string appurl)
        {
            try
            {
                // An empty URL skips TestPageURL; either failure reports an invalid URL on the
                // form's thread and stops.
                if (string.IsNullOrEmpty(appurl) || !RequestCommon.TestPageURL(appurl, null))
                {
                    this.settingForm.BeginInvoke(new Action(this.OnInvalidAppUrl));
                    return;
                }
                string result = this.settingForm.AddApp(appname, appurl);
                bool success = false;
                JObject jData = null;
                string error = string.Empty;
                // An empty reply leaves jData null and success false.
                if (string.Compare("", result) != 0)
                {
                    // A reply that is not a JSON object makes jData null, so the next line throws
                    // and the catch below logs it.
                    jData = JsonConvert.DeserializeObject(result) as JObject;
                    if (CheckData.Check_Bool(jData["success"]))
                    {
                        success = true;
                    }
                    else
                    {
                        error = CheckData.Check_String(jData[""]);
                    }
                }
                // Ensures the success path never dereferences a null jData.
                success = success && jData != null;
                // BeginInvoke needs a live window handle; without one the outcome is not shown.
                if (this.settingForm.IsHandleCreated && !this.settingForm.IsDisposed)
                {
                    this.settingForm.BeginInvoke(new Action(delegate
                    {
                        if (success)
                        {
                            this.settingForm.Chromium.ExecuteJavascript("" + MessageText.GetSavedText() + "");
                            this.settingForm.Chromium.Browser.GetFrame("frameKeyaebiz").ExecuteJavaScript("SetSuccessCallBackApp(" + JsonConvert.ToString(jData[""].ToString(), '\'') + ");");
                            SynchCommonData.ReportActionLog(EnumActionModule.szzx, EnumActionKind.szzx_qdjr, EnumActionSub.update, "修改应用信息", "");
                            return;
                        }
                        string message = MessageText.GetFailedText();
                        // An empty error string switches the message from the failed text to the
                        // known-error text.
                        if (string.Compare(error, "") == 0)
                        {
                            message = MessageText.GetKnownErrorText();
                        }
                        this.settingForm.Chromium.ExecuteJavascript("" + message + "");
                    }));
                }
            }
            catch (Exception exception)
            {
                // Only errors raised before the callback runs are caught here; exceptions inside
                // the queued delegate surface on the form's thread instead.
                LogHelper.Log("模块功能更新错误：" + exception.ToString());
            }
        }
    }
}
