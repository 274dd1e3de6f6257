/*
 * Asks the server's file_download handler for the current account and reads its JSON reply. It
 * then tells the hosted page the outcome by calling the page's DownloadPath function on the form's
 * UI thread. The page gets the file name plus either a local path under ReportFormFile or an empty
 * string on failure.
 */
using System;
using Chromium.WebBrowser;
using WCClient;
using WCClient.Code.Common;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using WCClient.Code;

namespace WCClient.Code.JSObjects
{
    public partial class JsWebPluginObject : JSObject
    {
        private void _DownloadFile2(string filename)
        {
            try
            {
                bool success = false;
                // The r parameter carries the current tick count, so each request URL differs.
                string url = Config.ServerURL + "webform/file_download.ashx?accountid=" + Config.AccountID + "&r=" + DateTime.Now.Ticks;
                string jsonData = null;
                jsonData = RequestCommon.HttpGetData(url, Config.ServerURL, filename);
                JObject jData = null;
                // An empty reply skips parsing and is reported as a failure.
                if (string.Compare(jsonData, "") != 0)
                {
                    jData = Newtonsoft.Json.JsonConvert.DeserializeObject<JObject>(jsonData);
                    if (CheckData.Check_Bool(jData["success"]) == true)
                    {
                        success = true;
                    }
                }
                // Without a window handle BeginInvoke cannot run, so the page is not notified at
                // all.
                if (mainForm.IsHandleCreated == false) return;
                if (mainForm.IsDisposed == false)
                {
                    mainForm.BeginInvoke(new Action(delegate
                    {
                        // Failure sends an empty path, so the page can tell the two outcomes
                        // apart.
                        if (success == false)
                        {
                            ((Net.HtmlUI.WinFormium)mainForm).Chromium.ExecuteJavascript("if(typeof DownloadPath=='function'){DownloadPath(" + JsonConvert.SerializeObject(filename) + "," + JsonConvert.SerializeObject("") + ");}");
                            return;
                        }
                        ((Net.HtmlUI.WinFormium)mainForm).Chromium.ExecuteJavascript("if(typeof DownloadPath=='function'){DownloadPath(" + JsonConvert.SerializeObject(filename) + "," + JsonConvert.SerializeObject(RequestOffline.GetDownLoadFilePath("ReportFormFile/" + filename)) + ");}");
                    }));
                }
            }
            catch (Exception ex)
            {
                // Any exception, including a malformed JSON reply, is only logged, and the page
                // then gets no callback.
                LogHelper.Log("下载报表excel出错" + ex.ToString());
            }
        }
    }
}
