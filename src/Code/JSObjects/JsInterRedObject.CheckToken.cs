/*
 * Asks the server whether the current token is still valid and, when the reply's Ret flag reads
 * false, switches the main window to the RedAccount module on its UI thread; any exception is only
 * logged. A second method passes the operator ID into the page's script.
 */
using System;
using Chromium.WebBrowser;
using Net.HtmlUI;
using WCClient.Code.Common;
using WCClient.Code.JSObjects;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Chromium.Remote;
using WCClient.Forms;


namespace WCClient.Code.JSObjects
{
    /// <summary>
    /// 红方网站的JS对象
    /// </summary>
    public partial class JsInterRedObject : JSObject
    {

        private void CheckToken()
        {
            try
            {
                string result = "";
                bool success = false;
                bool isvalidate = false;
                JObject jData = null;

                result = mainWin.Inter_Token_HttpRequest(Config.URL_CheckToken, HttpMethod.Get, null, "");

                // string.Compare returns 0 only for the exact reply "errcode", which skips parsing
                // and leaves success false.
                if (string.Compare("errcode", result) != 0)
                {
                    jData = JsonConvert.DeserializeObject(result) as JObject;

                    // Only a Ret value that Check_Bool reads as false sets success; true leaves
                    // the current module in place.
                    isvalidate = CheckData.Check_Bool(jData[Config.Ret]);
                    if (!isvalidate)
                    {
                        success = true;
                    }
                }
                // BeginInvoke needs a created, undisposed window handle, so the module switch is
                // skipped otherwise.
                if (success && mainWin.IsHandleCreated && !mainWin.IsDisposed)
                {
                    // BeginInvoke queues LoadModule on the window's UI thread without waiting for
                    // it to run.
                    mainWin.BeginInvoke(new Action(() =>
                    {
                        mainWin.LoadModule("RedAccount");
                    }));
                }
            }
            catch (Exception ex)
            {
                // Malformed JSON, or a reply that is not a JSON object, ends up here.
                LogHelper.Log("CheckToken" + ex.ToString());
            }
        }

        /// <summary>
        /// 红方示例代码，C# 调用 JS
        /// </summary>
        private void CT()
        {
            // The operator ID is placed inside single quotes as the argument of the page function
            // AAAA.
            mainWin.Chromium.ExecuteJavascript("chromeBrowser.Exai_RedAccount.AAAA('" + EnterpriseData.OperatorID + "')");
        } 
         
    }
}
