/*
 * Lets page script request translations and downloads: text goes to TranslateHelper and the result
 * is returned to page script on the form's UI thread, while download paths become full URLs for
 * DownLoadFile. Both calls log exceptions instead of rethrowing them.
 */
using System;
using Chromium.WebBrowser;
using WCClient.Code;
using Chromium;
using System.Windows.Forms;
using WCClient.Code.Common;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Web;
namespace WCClient.Code.JSObjects
{
    public partial class JsMainDialogueObject : JSObject
    {
        public void TranslateText(string txt, string sl, string tl)
        {
            try
            {
                string result = TranslateHelper.Translate(txt, sl, tl);
                // BeginInvoke needs a live window handle, so a form that is unopened or disposed
                // simply drops the result.
                if (!mainForm.IsHandleCreated || this.mainForm.IsDisposed)
                {
                    return;
                }
                this.mainForm.BeginInvoke(new Action(delegate()
                {
                    JObject jSON = new JObject();
                    // Only a non-empty result reaches setTrslate, as {"id": result}, in the frame
                    // named "frame"; otherwise the main frame shows an alert.
                    if (!string.IsNullOrEmpty(result))
                    {
                        jSON.Add("id", result);
                        string script = "setTrslate(" + JsonConvert.SerializeObject(jSON, Formatting.None) + ")";
                        mainForm.Chromium.Browser.GetFrame("frame").ExecuteJavaScript(script);
                    }
                    else
                    {
                        mainForm.Chromium.ExecuteJavascript("alert('" + "翻译失败" + "')");
                    }
                }));
            }
            catch (Exception ex) { LogHelper.Log("执行异常：" + ex.ToString()); }
        }
        public void OpenDLURL(string url, string savepath)
        {
            try
            {
                // A url without an http: or https: prefix is treated as relative, so "a.zip"
                // becomes Config.UploadURL + "a.zip".
                if (!url.StartsWith("http:") && !url.StartsWith("https:")) url = Config.UploadURL + url;
                DownLoadFile.DownloadFile(savepath, url);

            }
            catch (Exception ex) { LogHelper.Log("下载地址异常:" + ex.ToString()); }
        }
    }
}
