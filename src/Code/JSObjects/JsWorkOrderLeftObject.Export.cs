/*
 * Reports a work-order export result to the page's "main" frame as JSON via exportData, on the
 * host form's UI thread, and logs the action only on success.
 */
using System.Windows.Forms;
using WCClient.Code.Common;

using Chromium.WebBrowser;
using Chromium;
using Chromium.Event;

using System.Drawing.Imaging;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using Chromium.Remote;




namespace WCClient.Code.JSObjects
{
    public partial class JsWorkOrderLeftObject : JSObject
    {
        #region 工单维护
        // 导出工单
        public void ExportWorkOrderLefts(string listid, bool success, string error)
        {
            JObject data = null;
            // BeginInvoke queues the delegate and returns at once, so the payload is built after
            // this method exits.
            HostForm.BeginInvoke((MethodInvoker)delegate
            {
                data = new JObject();
                data.Add("success", success ? 1 : 0);
                data.Add("flag", success ? GoEasySuccess : error);

                // JsonConvert.ToString quotes the serialized JSON, so exportData receives a
                // string, not an object.
                HostForm.Chromium.Browser.GetFrame("main").ExecuteJavaScript("exportData('ImportWorkOrderLefts'," + JsonConvert.ToString(JsonConvert.SerializeObject(data, Formatting.None, Consts.DateTimeConverter)) + ");");
                if (success)
                {
                    SynchCommonData.ReportActionLog(EnumActionModule.gdgl, EnumActionKind.none, EnumActionSub.export, "导出工单", "");
                }
            });
        }
        #endregion
    }
}
