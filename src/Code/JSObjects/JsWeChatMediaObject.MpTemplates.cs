/*
 * Injects script into the browser's main frame and calls a token endpoint, then updates the page
 * on the UI thread. The template loaders each join one value from the request data with
 * frmmp.AppData and frmmp.Content and run the result as script. The token method posts the request
 * data and parses the reply. It then shows a no-response or failure message, or runs one of two
 * media scripts.
 */
using Chromium;
using Chromium.WebBrowser;
using Net.HtmlUI;
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code.Common;
using WCClient.Forms;
using System.Windows.Forms;

namespace WCClient.Code.JSObjects
{
    public partial class JsWeChatMediaObject : JSObject
    {
        private void ShowMpArticleVideoUrl(JObject jobj)
        {
            // JsonConvert.ToString with a single-quote delimiter escapes the value into a quoted
            // JavaScript string literal, so videoUrl is assigned before wechatVideoLoaded runs.
            HostForm.Chromium.Browser.GetFrame(SystemInfoHelper.MainFrameName).ExecuteJavaScript("jsObject.videoUrl = " + JsonConvert.ToString(CheckData.Check_String(jobj[""]), '\'') + ";jsObject.wechatVideoLoaded();");
        }

        private void LoadMpTemplate(JObject data)
        {
            HostForm.Chromium.Browser.GetFrame(SystemInfoHelper.MainFrameName).ExecuteJavaScript(CheckData.Check_String(data[""]) + "" + frmmp.AppData + "" + frmmp.Content + "");
        }

        private void LoadMpTemplateAds(JObject data)
        {
            HostForm.Chromium.Browser.GetFrame(SystemInfoHelper.MainFrameName).ExecuteJavaScript(CheckData.Check_String(data[""]) + "" + frmmp.AppData + "" + frmmp.Content + "");
        }

        private void LoadMpTemplateConfigNotice(JObject data)
        {
            HostForm.Chromium.Browser.GetFrame(SystemInfoHelper.MainFrameName).ExecuteJavaScript(CheckData.Check_String(data[""]) + "" + frmmp.AppData + "" + frmmp.Content + "");
        }

        private void GetMediaThumbAccessToken(JObject data)
        {
            var result = HostForm.WeChatHttpRequest("/api/GetMediaThumbAccessToken", data, "");
            if (string.Compare("", result) == 0)
            {
                return;
            }

            // The as cast yields null when the reply parses to something other than a JSON object.
            var jobj = JsonConvert.DeserializeObject(result) as JObject;
            // BeginInvoke needs a live window handle, so the method stops here if the form is not
            // created or is disposed.
            if (!HostForm.IsHandleCreated || HostForm.IsDisposed)
            {
                return;
            }

            if (jobj == null)
            {
                HostForm.BeginInvoke(new Action(ShowNoResponse));
                return;
            }

            // A missing success token converts to false and takes the failure branch.
            if (Convert.ToBoolean(jobj["success"]))
            {
                HostForm.BeginInvoke(new Action(() =>
                {
                    if (CheckData.Check_String(jobj[""]) == "")
                    {
                        HostForm.Chromium.ExecuteJavascript("" + GetMatchedMediaScript() + "");
                    }
                    else
                    {
                        HostForm.Chromium.ExecuteJavascript("" + GetDefaultMediaScript() + "");
                    }
                }));
            }
            else
            {
                HostForm.BeginInvoke(new Action(ShowRequestFailed));
            }
        }
    }
}
