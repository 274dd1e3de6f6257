/*
 * Reports a result to the embedded Chromium page by running JavaScript built from either the
 * returned JSON or the current global info, depending on the success flag.
 */
using Chromium;
using Chromium.WebBrowser;
using Net.HtmlUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Windows.Forms;
using WCClient.Code.Common;

namespace WCClient.Code.JSObjects
{
    public partial class JsKnowledgeObject : JSObject
    {
        private void ShowKnowledgeResult(bool success, JObject jData)
        {
            if (success)
            {
                // Only one property of jData is serialized, on a single line, into the script.
                form.Chromium.Browser.GetFrame("").ExecuteJavaScript("" + JsonConvert.SerializeObject(jData[""], Formatting.None) + "");
            }
            else
            {
                string info = GlobalInfo.GetCurrentInfo();
                form.Chromium.ExecuteJavascript("" + info + "");
            }
        }
    }
}
