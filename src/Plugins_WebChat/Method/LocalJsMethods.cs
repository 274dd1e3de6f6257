/*
 * Bridges page script and native code by sending results back into the embedded Chromium page as
 * generated script calls. GetOperator passes a paged operator list to the page's showList, or
 * shows the last error. WeChat_Token_WbHttpRequest sends a file request through the settings form
 * and calls back a page function whose name the caller gives. IsScriptFunctionPath checks that
 * name before it is placed in script.
 */
using System;
using System.Collections.Generic;
using Net.HtmlUI;
using Chromium;
using Chromium.WebBrowser;
using System.Windows.Forms;
using WCClient.Forms;
using Newtonsoft.Json;
using WCClient.Code.Common;
using Newtonsoft.Json.Linq;
using WCClient.Code;
using System.Web;
using WCClient.Code.Models;

namespace Plugins_WebChat.Method
{
    /// <summary>
    /// 提供前端js来调用的一些本地方法功能
    /// </summary>
    internal partial class LocalJsMethods : JSObject
    {
        public void GetOperator(JObject jData, int currPage, int pageSize, bool success)
        {
            if (success)
            {
                JObject jResult = new JObject();
                jResult.Add("total", jData[Consts.RESULT_EXT_DATA] == null ? null : JToken.FromObject(jData[Consts.RESULT_EXT_DATA]));
                List<SimpleOperatorItem> list = OperatorCacheManager.GetOperators();
                jResult.Add("list", list == null ? null : JToken.FromObject(list));
                jResult.Add("operator_id", Config.OperatorID);
                jResult.Add("current_page", currPage);
                jResult.Add("page_size", pageSize);
                // Page count rounds up, so a count of 25 with pageSize 10 gives 2.5, which becomes
                // 3.
                jResult.Add("page_count", (int)Math.Ceiling(CheckData.Check_Double(jData["count"]) / pageSize));
                jResult.Add("total_count", CheckData.Check_Int(jData["count"]));
                // The JSON is escaped so it can sit inside the single-quoted argument passed to
                // showList.
                HostForm.Chromium.Browser.GetFrame("top").ExecuteJavaScript("showList('" + HttpUtility.JavaScriptStringEncode(JsonConvert.SerializeObject(jResult, Newtonsoft.Json.Formatting.None, new JsonConverter[] { Consts.DateTimeConverter })) + "');");
            }
            else
            {
                HostForm.Chromium.ExecuteJavascript("$.hideOverlay();AlertWnd.parent().show_message('" + HttpUtility.JavaScriptStringEncode(ResultMessage.GetLastError()) + "')");
            }
        }

        public void WeChat_Token_WbHttpRequest(JObject data, OpenFileDialog ofd, string filename)
        {
            string type = CheckData.Check_String(data["type"]);
            string value = CheckData.Check_String(data["value"]);
            string method = CheckData.Check_String(data["method"]);
            string id = CheckData.Check_String(data["id"]);
            string fileTitle = string.Empty;
            // Strips the last extension only: "a.b.txt" gives "a.b", and a name without a dot
            // leaves the title empty.
            if (ofd.SafeFileName.LastIndexOf('.') > -1)
            {
                fileTitle = ofd.SafeFileName.Substring(0, ofd.SafeFileName.LastIndexOf('.'));
            }
            JObject jData = new JObject();
            jData.Add("type", type);
            jData.Add("value", value);
            jData.Add("file_name", fileTitle);
            string jCodeStr = ((frmSetting)HostForm).WeChat_Token_WbHttpRequest(URL, jData, filename);
            // A bare "200" reply ends the call here without notifying the page.
            if (string.Compare("200", jCodeStr) == 0)
                return;
            JObject jResult = JsonConvert.DeserializeObject(jCodeStr) as JObject;
            // BeginInvoke needs a live window handle, so no callback is queued once the form is
            // gone or not yet created.
            if (!HostForm.IsHandleCreated || HostForm.IsDisposed)
                return;
            if (jResult == null)
            {
                HostForm.BeginInvoke(new Action(ShowRequestFailed));
                return;
            }
            // When the reply's filepath value converts to true, an error is shown instead of
            // calling back the page.
            if (Convert.ToBoolean(jResult["filepath"]))
            {
                HostForm.BeginInvoke(new Action(ShowRequestError));
                return;
            }
            string file = CheckData.Check_String(jResult[Consts.RESULT_EXT_DATA]);
            string name = CheckData.Check_String(jResult["name"]);
            // The page callback is marshalled onto the form's UI thread.
            HostForm.BeginInvoke(new Action(() =>
            {
                if (!IsScriptFunctionPath(method))
                    return;
                // Calls the caller-named function with the file, name and id as escaped string
                // arguments.
                HostForm.Chromium.Browser.GetFrame("top").ExecuteJavaScript(method + "('" + HttpUtility.JavaScriptStringEncode(file) + "','" + HttpUtility.JavaScriptStringEncode(name) + "','" + HttpUtility.JavaScriptStringEncode(id) + "')");
            }));
        }

        /// <summary>
        /// Accepts only dot-separated names whose parts are non-empty, do not start with a digit,
        /// and use letters, digits, '_' or '$', such as "a.$b_1".
        /// </summary>
        private static bool IsScriptFunctionPath(string path)
        {
            if (string.IsNullOrEmpty(path))
                return false;
            foreach (string part in path.Split('.'))
            {
                if (part.Length == 0 || char.IsDigit(part[0]))
                    return false;
                foreach (char c in part)
                {
                    if (!char.IsLetterOrDigit(c) && c != '_' && c != '$')
                        return false;
                }
            }
            return true;
        }
    }
}
