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
    public partial class JsWXKFObject : JSObject
    {
        /// <summary>
        /// 增加微信客服自动回复规则：增加
        /// </summary>
        /// <param name="json"></param>
        public void Handle_WXKF_AddReplyRule(string json)
        {
            // Runs the request on the calling thread, unlike WxKF_SaveReplyRule, and sends the
            // rule under the key rule_json.
            JObject data = JsonConvert.DeserializeObject(json) as JObject;
            bool accepted = false;
            if (data != null)
            {
                Dictionary<string, string> paradic = new Dictionary<string, string>();
                paradic["rule_json"] = CheckData.Check_String(data["rule_json"]);
                string text = mainForm.WXKFHttpRequest("wxkfaddreplyrule", paradic);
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
                // The refresh is queued only when the server accepted the rule, and only a created
                // handle is checked.
                if (accepted && mainForm.IsHandleCreated)
                {
                    mainForm.BeginInvoke((Action)delegate
                {
                    mainForm.Chromium.Browser.GetFrame(CSDefine.JSBaseFun).ExecuteJavaScript($"RefreshReplyList('操作成功！');", CSDefine.CefUrlPath_Home + "/Chat/ChatReplyRule", 0);
                });
                }

            }
        }
    }
}
