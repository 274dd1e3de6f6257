/*
 * Runs two reply-rule requests from the page on background tasks, so the calling thread does not
 * wait for them. Saving posts the rule to the server, then queues a failure or success message on
 * the form's thread and, on success, asks the page to reload its list. Listing pages through
 * replyRuleList, the cache filled by WxKF_GetReplyRuleList, and sends nothing when that cache is
 * empty or null. Both methods return before their task ends.
 */
using Chromium;
using Chromium.Event;
using Chromium.WebBrowser;
using System;
using System.Collections.Generic;
using WCClient.Code.Common;
using WCClient.Code.Models;
using System.Linq;
using System.Threading.Tasks;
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
        /// 提交微信机开自动回复规则
        /// </summary>
        /// <param name="json"></param>
        public void WxKF_SaveReplyRule(string json)
        {
            JObject data = JsonConvert.DeserializeObject(json) as JObject;
            if (data != null)
            {
                // The task captures data, and the request and all handling of its answer run
                // inside the task.
                Task.Factory.StartNew(() =>
                {
                    Dictionary<string, string> paradic = new Dictionary<string, string>();
                    paradic["rule_obj"] = CheckData.Check_String(data["rule_obj"]);
                    string text = mainForm.WXKFHttpRequest("wxkfaddreplyrule", paradic, "");
                    // An answer equal to the fixed text ends the task with no message at all. Any
                    // other answer is parsed and reported.
                    if (string.Compare("{\"Result\":0, \"message\" : \"\"}", text) != 0)
                    {
                        JObject result = JsonConvert.DeserializeObject(text) as JObject;
                        // This is checked before any BeginInvoke, since the form may have closed
                        // while the request ran.
                        if (!mainForm.IsHandleCreated || mainForm.IsDisposed)
                        {
                            return;
                        }
                        if (result == null)
                        {
                            mainForm.BeginInvoke(new Action(ShowRuleRequestFailed));
                            return;
                        }
                        // A nonzero or true Result counts as saved, while zero or a missing Result
                        // counts as failed.
                        if (Convert.ToBoolean(result["Result"]))
                        {
                            mainForm.BeginInvoke(new Action(ShowRuleSaveSucceeded));
                            // This script call is made from the task thread rather than queued
                            // with BeginInvoke, so it can run before the queued success message
                            // shows.
                            mainForm.Chromium.Browser.GetFrame(CSDefine.JSBaseFun).ExecuteJavaScript("RefreshReplyList();");
                        }
                        else
                        {
                            mainForm.BeginInvoke(new Action(ShowRuleSaveFailed));
                        }
                    }
                });
            }
        }

        /// <summary>
        /// 微信客服自动回复规则列表
        /// </summary>
        /// <param name="json"></param>
        public void WxKF_ReplyRuleList(string json)
        {
            JObject data = JsonConvert.DeserializeObject(json) as JObject;
            if (data != null)
            {
                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        int page = CheckData.Check_Int(data["page"]);
                        int limit = CheckData.Check_Int(data["limit"]);
                        // With no cached rules the page gets no reply, unlike
                        // WxKF_GetReplyRuleList, which fetches them.
                        if (replyRuleList != null && replyRuleList.Count > 0)
                        {
                            Int32 count = replyRuleList.Count;
                            JObject replyobj = new JObject();
                            // For example, 12 rules at limit 5 give ceiling(2.4) = 3 pages, and
                            // page 3 shows rules 11 and 12.
                            int pageTotal = (int)Math.Ceiling((double)count / (double)limit);
                            var ruleList = replyRuleList.Skip((page - 1) * limit).Take(limit);
                            replyobj.Add("list", JToken.FromObject(ruleList));
                            replyobj.Add("pageindex", (JToken)page);
                            replyobj.Add("pagesize", (JToken)limit);
                            replyobj.Add("pagetotal", (JToken)pageTotal);
                            replyobj.Add("total", (JToken)count);
                            if (mainForm.IsHandleCreated && !mainForm.IsDisposed)
                            {
                                mainForm.BeginInvoke(new System.Action(() =>
                                {
                                    mainForm.Chromium.Browser.GetFrame(CSDefine.JSBaseFun).ExecuteJavaScript("FillRuleToList(" + replyobj + ",undefined);");
                                })
                                );
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // Failures in paging or queueing are only logged, and the page gets no
                        // reply.
                        LogHelper.Log("GetRuleList：" + e.ToString());
                    }
                });
            }
        }
    }
}
