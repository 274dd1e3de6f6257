using Chromium;
using Chromium.Event;
using Chromium.WebBrowser;
using System;
using System.Collections.Generic;
using WCClient.Code.Common;
using WCClient.Code.Models;
using System.Linq.Expressions;
using System.Windows.Forms;
using Newtonsoft.Json;
using NPOI.SS.Formula.Functions;
using System.Web.Management;
using WCClient;
using WCClient.Properties;
using System.Collections.Concurrent;
using System.Web.Security;
using Newtonsoft.Json.Linq;
using System.Web.UI.WebControls;
using NPOI.HSSF.Record;

namespace WCClient.Code.JSObjects
{
    public partial class JsWXKFObject :JSObject
    {
        /// <summary>
        /// 更新微信客服自动回复规则
        /// </summary>
        /// <param name="json"></param>
        public  void WxKF_SetReplyRule(string json)
        {
            JObject data = JsonConvert.DeserializeObject(json) as JObject;
            bool accepted = false;
            if (data != null)
            {
                Dictionary<string, string> paradic = new Dictionary<string, string>();
                // Update sends the same rule_json key as add, but to wxkfupdatereplyrule.
                paradic["rule_json"] = CheckData.Check_String(data["rule_json"]);
                // Blocks the calling thread until the server answers.
                string text = mainForm.WXKFHttpRequest("wxkfupdatereplyrule", paradic);
                // The server accepts the rule with a nonzero Result, as WxKF_SaveReplyRule reads the
                // same answer; an answer that is not a JSON object counts as refused.
                JObject result = null;
                try
                {
                    result = JsonConvert.DeserializeObject(text) as JObject;
                }
                catch (JsonException)
                {
                }
                accepted = result != null && Convert.ToBoolean(result["Result"]);
                if (accepted && mainForm.IsHandleCreated)
                {
                    mainForm.BeginInvoke(new System.Action(() =>
                    {
                        // Refreshes with the success text once the server accepts the rule. The URL and 13750
                        // only label script errors reported by the browser.
                        mainForm.Chromium.Browser.GetFrame(CSDefine.JSBaseFun).ExecuteJavaScript($"RefreshReplyList('操作成功！');", CSDefine.CefUrlPath_Home, 13750);
                    })
                    );
                }
            }
        }
    }
}
