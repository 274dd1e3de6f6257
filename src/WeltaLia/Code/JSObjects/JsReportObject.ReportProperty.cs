/*
 * Sends a report from .NET to the first container's Chromium page as a JSON string.
 */
using Chromium;
using Chromium.Event;
using Chromium.WebBrowser;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Web;

namespace WeltaLia.Code.JSObjects
{
    public partial class JsReportObject : JSObject
    {
        /// <summary>
        /// 设置报表
        /// </summary>
        /// <param name="report"></param>
        public void SetProperty(JObject report)
        {
            // JavaScriptStringEncode escapes quotes and backslashes so the compact JSON stays
            // valid inside the double-quoted script literal.
            Program.currentFrmContainers[0].Chromium.ExecuteJavascript("CompUtil.SetReportInfo(\"" + HttpUtility.JavaScriptStringEncode(JsonConvert.SerializeObject(report, Formatting.None)) + "\");");
        }
    }
}
