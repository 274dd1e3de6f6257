/*
 * Sends the rule ids the page supplies to the server for deletion, then has the page reload its
 * rule list. The method waits for the server's text answer before it queues the reload on the
 * form's thread.
 */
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
        /// 删除微信客服自动回复规则
        /// </summary>
        /// <param name="json"></param>
        public void WxKF_DeleteReplyRule(string json)
        {
            JObject data = JsonConvert.DeserializeObject(json) as JObject;
            bool isNewRecord = false;
            if (data != null)
            {
                Dictionary<string, string> paradic = new Dictionary<string, string>();
                // Check_String turns the page's rule_ids_str token into the single string the
                // server receives.
                paradic["rule_ids_str"] = CheckData.Check_String(data["rule_ids_str"]);
                string text = mainForm.WXKFHttpRequest("wxkfdelreplyrule", paradic);
                // This is an exact text comparison with a fixed reply, so a reply that differs
                // only in spacing or key order does not match.
                isNewRecord = text.CompareTo("{\"Result\":0, \"message\" : \"\"}") == 0;
                // The reload is queued whatever the server answered, once the form's handle
                // exists, because BeginInvoke needs a created handle.
                if (mainForm.IsHandleCreated)
                {
                    mainForm.BeginInvoke((Action)delegate
                    {
                        mainForm.Chromium.Browser.GetFrame(CSDefine.JSBaseFun).ExecuteJavaScript($"RefreshReplyList();");
                    });
                }
            }
        }
    }
}
