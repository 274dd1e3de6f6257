/*
 * Two handlers call the qun.weixin.qq.com send_auth_manage endpoints on a background task, then
 * use BeginInvoke to run the page updates on the form's UI thread. FilterSendRule fetches the rule
 * list, sorts it by replytype, stores the type-2 rules in the shared replyRules field and renders
 * the first page of ten. AddSendRule posts one new rule and, when it is type 2, puts it at the
 * front of that same list. Both methods skip the UI step once the form's handle is gone.
 */
using Chromium;
using Chromium.Remote.Event;
using Chromium.WebBrowser;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using WCClient.Code.Common;
using WCClient.Code.Models;
using static System.Windows.Forms.MonthCalendar;
using CfrV8OperationStackType = Chromium.Remote.CfrV8OperationStackType;

namespace WCClient.Code.JSObjects
{
    public partial class JsWeChatProgramObject : JSObject
    {

        /// <summary>
        /// 筛选发送规则
        /// </summary>
        public void FilterSendRule(JObject data)
        {
            // The blocking HTTP call runs on a pool thread, and this try only covers that thread;
            // the BeginInvoke callback runs later on the UI thread, outside it.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    var result = weappForm.WeChatProgramHttpRequest("https://qun.weixin.qq.com/cgi-bin/colonel/invoke/send_auth_manage/pay_group_auth_list", data, "");
                    bool success = false;
                    JObject jData = null;
                    string resultcode = string.Empty;
                    jData = JsonConvert.DeserializeObject(result) as JObject;
                    // A true "error" field means the request failed, so success stays false and
                    // the UI callback returns without rendering anything.
                    if (jData["error"].Check_Bool())
                    {
                        resultcode = jData["msg"].Check_String();
                    }
                    else
                    {
                        success = true;
                    }

                    // BeginInvoke needs a created, undisposed handle, so the code checks for one
                    // before queuing the update.
                    if (!weappForm.IsHandleCreated || weappForm.IsDisposed)
                    {
                        return;
                    }

                    weappForm.BeginInvoke(new Action(() =>
                    {
                        if (!success)
                        {
                            return;
                        }

                        var json = new JObject();
                        var type1Rules = new List<ReplyRuleItem>();
                        // Assigning a new list replaces the earlier cache with only the freshly
                        // fetched type-2 rules. Items whose replytype is not 1, 2 or 3 are
                        // dropped.
                        replyRules = new List<ReplyRuleItem>();
                        var type3Rules = new List<ReplyRuleItem>();
                        var items = JsonConvert.DeserializeObject<List<ReplyRuleItem>>(jData["data"].ToString());
                        foreach (var item in items)
                        {
                            switch (item.replytype)
                            {
                                case 1:
                                    type1Rules.Add(item);
                                    break;
                                case 2:
                                    replyRules.Add(item);
                                    break;
                                case 3:
                                    type3Rules.Add(item);
                                    break;
                            }
                        }

                        // Only the first ten type-2 rules go to the page, while types 1 and 3 are
                        // sent whole.
                        var firstPage = replyRules.Skip(0).Take(10);
                        json.Add("replyType1", JToken.FromObject(type1Rules));
                        json.Add("replyType2", JToken.FromObject(firstPage));
                        json.Add("replyType3", JToken.FromObject(type3Rules));
                        int count = replyRules.Count;
                        // For example, 23 rules gives Ceiling(2.3) = 3 pages, and 0 rules gives 0
                        // pages.
                        int pages = (int)Math.Ceiling(count / 10d);
                        json.Add("curr", 1);
                        json.Add("limit", 10);
                        json.Add("pages", pages);
                        json.Add("count", count);
                        // The server's "total" is passed as a second argument, separate from the
                        // local count of type-2 rules.
                        weappForm.Chromium.Browser.GetFrame("").ExecuteJavaScript("renderSendRule(" + json?.ToString() + "," + jData["total"].ToString() + ");");
                    }));
                }
                catch (Exception e)
                {
                    LogHelper.Log($"筛选发送规则：" + e.ToString());
                }
            });
        }



        /// <summary>
        /// 新增发送规则
        /// </summary>
        public void AddSendRule(JObject data)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // The text form of data is wrapped as the value of an auth_biz_info object.
                    var result = weappForm.WeChatProgramHttpRequest("https://qun.weixin.qq.com/cgi-bin/colonel/invoke/send_auth_manage/pay_group_auth_add", "{\"auth_biz_info\":" + data + "}", "");
                    if (!weappForm.IsHandleCreated || weappForm.IsDisposed)
                    {
                        return;
                    }

                    weappForm.BeginInvoke(new Action(() =>
                    {
                        var jData = ParseJson(result);
                        // This endpoint reports its outcome through a "success" flag, unlike the
                        // list call, which uses "error".
                        bool success = jData["success"].Check_Bool();
                        if (!success)
                        {
                            return;
                        }

                        var item = JsonConvert.DeserializeObject<ReplyRuleItem>(jData["data"].ToString());
                        if (item != null && item.replytype == 2)
                        {
                            var added = new List<ReplyRuleItem>();
                            added.Add(item);
                            // Putting the new rule at the front keeps it first in the cached
                            // order. Rules of other types are not cached.
                            replyRules = added.Concat(replyRules).ToList();
                        }

                        // The open layui dialog is closed before the new row is added to the
                        // table.
                        weappForm.Chromium.ExecuteJavascript("layui.layer.close(" + ScriptHelper.GetLayerIndex() + ");");
                        weappForm.Chromium.Browser.GetFrame("").ExecuteJavaScript("addSendRuleRow(" + jData["data"].ToString() + ");");
                    }));
                }
                catch (Exception e)
                {
                    LogHelper.Log($"添加发送规则：" + e.ToString());
                }
            });
        }

    }
}
