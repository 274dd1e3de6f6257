/*
 * Answers the page's request for one page of auto-reply rules through its FillRuleToList script.
 * The first call, made while nothing is cached, fetches all rules from the server and stores them
 * in replyRuleList. Later calls slice that cache, so changes on the server show only once the
 * cache is cleared elsewhere. Pages are 1-based and sized by the request's limit. The answer is
 * built into one JObject and queued on the form's thread.
 */
using Chromium;
using Chromium.Event;
using Chromium.WebBrowser;
using System;
using System.Collections.Generic;
using WCClient.Code.Common;
using WCClient.Code.Models;
using System.Linq;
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
using WCClient.Code.JSObjects;

namespace WCClient.Code.JSObjects
{
    public partial class JsWXKFObject : JSObject
    {
        /// <summary>
        /// 微信客服自动回复规则列表
        /// </summary>
        /// <param name="json"></param>
        public  void WxKF_GetReplyRuleList(string json)
        {
            
            JObject data = JsonConvert.DeserializeObject(json) as JObject;
            if (data != null)
            {
                // Check_Int reads page and limit from the request, and both drive the slice and
                // the page count below.
                int page = CheckData.Check_Int(data["page"]);
                int limit = CheckData.Check_Int(data["limit"]);
                JObject replyobj = new JObject();
                replyobj.Add("pageindex", (JToken)page);
                replyobj.Add("pagesize", (JToken)limit);
                // The cached answer holds pageindex, pagesize, list and total but no pagetotal,
                // unlike the fetched answer below. An empty cache sends total 0 and no list.
                if (replyRuleList != null) //换页时不用再去取
                {

                    if (replyRuleList != null && replyRuleList.Count > 0)
                    {
                        // Page 2 with limit 10 skips 10 rules and takes rules 11 to 20. A last
                        // page holds fewer rules, and a page past the end gives an empty list.
                        var ruleList = replyRuleList.Skip((page - 1) * limit).Take(limit);
                        replyobj.Add("list", JToken.FromObject(ruleList));
                    }
                    Int32 count = replyRuleList.Count;
                    replyobj.Add("total", (JToken)count);
                }
                else
                {

                    System.Collections.Generic.Dictionary<string, string> dictionary = new System.Collections.Generic.Dictionary<string, string>();
                    string text = mainForm.WXKFHttpRequest("ruleList", dictionary, "");
                    // When the flag is off, the method ends after the request and the page gets no
                    // answer.
                    if (!Chromium.CfxBrowserProcessHandler.IsChromeToolslEnabled)
                    {
                        return;
                    }
                    JObject jobj = JsonConvert.DeserializeObject(text) as JObject;
                    if (Chromium.CfxBrowserProcessHandler.IsChromeToolslEnabled)
                    {
                        // A reply that is not a JSON object goes to the page as it is and the
                        // cache stays null, so the next call fetches again. The reply queued
                        // further down then follows with only pageindex and pagesize.
                        if (jobj == null)
                        {
                            mainForm.BeginInvoke(new System.Action(() =>
                            {
                                mainForm.Chromium.Browser.GetFrame(CSDefine.JSBaseFun).ExecuteJavaScript($"FillRuleToList({text},undefined);");
                            })
                            );
                        }
                        else
                        {
                            // Expects data to hold an array of rules. Only this branch fills the
                            // cache; a reply without data leaves it null and counts no rules.
                            replyRuleList = JsonConvert.DeserializeObject<List<ReplyRuleItem>>(Convert.ToString(jobj["data"]));
                            Int32 count = replyRuleList != null ? replyRuleList.Count : 0;
                            // For example, 23 rules at limit 10 give ceiling(2.3) = 3 pages.
                            int pageTotal = (int)Math.Ceiling((double)count / (double)limit);
                            replyobj.Add("pagetotal", (JToken)pageTotal);
                            if (replyRuleList != null && replyRuleList.Count > 0)
                            {
                                var ruleList = replyRuleList.Skip((page - 1) * limit).Take(limit);
                                replyobj.Add("list", JToken.FromObject(ruleList));
                            }
                            replyobj.Add("total", (JToken)count);
                        }
                    }
                    else {
                        return;
                    }

                }
                // The queued script call captures replyobj. The handle and disposed checks keep
                // BeginInvoke away from a form that has no usable handle.
                if (mainForm.IsHandleCreated && !mainForm.IsDisposed)
                {
                    mainForm.BeginInvoke(new System.Action(() =>
                    {
                        mainForm.Chromium.Browser.GetFrame(CSDefine.JSBaseFun).ExecuteJavaScript($"FillRuleToList({replyobj.ToString()},undefined);");
                    })
                    );
                }
            }
        }
    }
}
