/*
 * Loads and saves auto-reply rules for the page hosted in the embedded Chromium browser. Each
 * public method captures its JSON argument and runs the HTTP call through frmMain.WXKFHttpRequest
 * on a thread-pool thread. It then parses the JSON reply and sends the result back to the form's
 * thread with BeginInvoke. The list query sorts the returned rules by replytype, keeps the type-1
 * rules in AutoReplyListItems and passes a first page of ten to window.OnGetWXKFAutoReplyList. The
 * add/update call hands its outcome to OnAddOrUpdateAutoReplyDone or OnAddOrUpdateAutoReplyFailed.
 */
using Chromium;
using Chromium.WebBrowser;
using Chromium.Remote;
using Chromium.Remote.Event;
using System;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using WCClient.Code.Common;
using WCClient.Code;
using Net.HtmlUI;
using ThoughtWorks.QRCode.Codec;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using WCClient.Code.Models;

namespace WCClient.Code.JSObjects
{
    public partial class JsWXKFObject : JSObject
    {
        /// <summary>
        /// 查询自动回复
        /// </summary>
        /// <param name="data"></param>
        public void GetWXKFAutoReplyList(JObject data)
        {
            JsWXKFObject thisObj = this;
            System.Action callback = delegate ()
            {
                try
                {
                    Dictionary<string, string> postdata = new Dictionary<string, string>();
                    postdata["__RequestVerificationToken"] = (string)CheckData.Check_String(data["__RequestVerificationToken"]);

                    // Only the verification token taken from the page data is posted.
                    string response = thisObj.frmMain.WXKFHttpRequest(ApiUrl.WXKFGetReplayRule, postdata, "");
                    bool suc = false;
                    JObject jData = null;
                    // When the response text equals ApiUrl.WXKFLoginSuccess, the call ends here
                    // with no page callback and no failure notice.
                    int rCode = string.Compare(ApiUrl.WXKFLoginSuccess, response);

                    if (rCode == 0)
                    {
                        return;
                    }

                    // The as cast gives null when the response is valid JSON but not an object,
                    // such as an array, and that case is reported to the form as a failure; text
                    // that is not JSON at all throws and is logged by the catch.
                    jData = JsonConvert.DeserializeObject(response) as JObject;
                    if (jData == null)
                    {
                        thisObj.frmMain.BeginInvoke(new System.Action(thisObj.OnGetAutoReplyListFailed));
                        return;
                    }

                    // When success is false and msg is anything other than LoginTimeout, suc stays
                    // false and the method ends without notifying the page; a missing msg makes
                    // ToString throw, which the catch logs.
                    if (CheckData.Check_Bool(jData["success"]))
                    {
                        suc = true;
                    }
                    else if (jData["msg"].ToString() == "LoginTimeout")
                    {
                        thisObj.frmMain.BeginInvoke(new System.Action(thisObj.OnWXKFLoginExpired));
                        return;
                    }

                    // BeginInvoke needs a live window handle, so work stops here once the form is
                    // closed or has no handle yet.
                    if (!thisObj.frmMain.IsHandleCreated || thisObj.frmMain.IsDisposed)
                    {
                        return;
                    }

                    if (suc)
                    {
                        // The results token is parsed as its own object and is passed unchanged as
                        // the second argument of the page callback.
                        JObject jother = JsonConvert.DeserializeObject(jData[ApiKey.results].ToString()) as JObject;
                        if (jother != null)
                        {
                            thisObj.frmMain.BeginInvoke(new System.Action(delegate ()
                            {
                                JObject jresult = new JObject();
                                List<ReplyRuleItem> items10 = new List<ReplyRuleItem>();
                                List<ReplyRuleItem> items11 = new List<ReplyRuleItem>();
                                // The paged list is replaced on every successful load and is
                                // written only on the form's thread.
                                thisObj.AutoReplyListItems = new List<ReplyRuleItem>();

                                List<ReplyRuleItem> items = JsonConvert.DeserializeObject<List<ReplyRuleItem>>(jData[ApiKey.reply_list].ToString());

                                if (items != null && items.Count > 0)
                                {
                                    foreach (var item in items)
                                    {
                                        // Rules whose replytype is not 1, 2 or 3 are dropped.
                                        switch (item.replytype)
                                        {
                                            case 1:
                                                thisObj.AutoReplyListItems.Add(item);
                                                break;
                                            case 2:
                                                items10.Add(item);
                                                break;
                                            case 3:
                                                items11.Add(item);
                                                break;
                                        }
                                    }
                                }

                                // Only the type-1 rules are paged; the type-2 and type-3 lists are
                                // sent whole.
                                IEnumerable<ReplyRuleItem> firstPage = thisObj.AutoReplyListItems.Skip(0).Take(10);

                                jresult.Add("kehu_reply_list", JToken.FromObject(items10));
                                jresult.Add(ApiKey.reply_list, JToken.FromObject(firstPage));
                                jresult.Add("fuwu_reply_list", JToken.FromObject(items11));

                                int totals = thisObj.AutoReplyListItems.Count;
                                // For 23 rules, 23 / 10d is 2.3, so totalPage is 3; with no rules,
                                // both totals and totalPage are 0.
                                int totalPage = (int)Math.Ceiling(totals / 10d);

                                jresult.Add("pageIndex", (JToken)1);
                                jresult.Add("pageSize", (JToken)10);
                                jresult.Add(ApiKey.totalPageNumbers, (JToken)totalPage);
                                jresult.Add("totalCount", (JToken)totals);

                                // The script becomes window.OnGetWXKFAutoReplyList(jresult,
                                // jother) in the frame named main, with both objects inlined as
                                // JSON text.
                                thisObj.frmMain.Chromium.Browser.GetFrame("main").ExecuteJavaScript(string.Concat(new string[]
                                {
                                "window.OnGetWXKFAutoReplyList(",
                                jresult.ToString(),
                                ",",
                                jother.ToString(),
                                ");"
                                }));
                            }));
                        }
                    }
                }
                catch (Exception e)
                {
                    LogHelper.Log("GetWXKFAutoReplyList 异常：" + e.ToString());
                }
            };
            // The callback runs on a thread-pool thread, so the HTTP request stays off the form's
            // thread; the inner BeginInvoke calls queue the UI steps on the form's thread.
            System.Threading.ThreadPool.QueueUserWorkItem(delegate (object state) { callback(); });
        }

        /// <summary>
        /// 添加或者更新回复
        /// </summary>
        /// <param name="data"></param>
        public void AddOrUpdateWXKFAutoReply(JObject data)
        {
            System.Action callback = delegate ()
            {
                try
                {
                    Dictionary<string, string> p = new Dictionary<string, string>();
                    // The whole incoming object, serialized to text, is posted under the token
                    // field name.
                    p["__RequestVerificationToken"] = (string)CheckData.Check_String(data.ToString());

                    string response = this.frmMain.WXKFHttpRequest(ApiUrl.WXKFDoAddOrUpdateReplayRule, p, "");
                    if (string.Compare(ApiUrl.WXKFLoginSuccess, response) == 0)
                    {
                        return;
                    }

                    JObject jobj = JsonConvert.DeserializeObject(response) as JObject;

                    // The handle check comes before the null check here, so a closed form gets
                    // neither the failure callback nor the done callback.
                    if (!this.frmMain.IsHandleCreated || this.frmMain.IsDisposed)
                    {
                        return;
                    }

                    if (jobj == null)
                    {
                        this.frmMain.BeginInvoke(new System.Action(this.OnAddOrUpdateAutoReplyFailed));
                        return;
                    }

                    this.frmMain.BeginInvoke(new System.Action(delegate ()
                    {
                        // The original request data is passed back together with the server reply,
                        // so the handler can see what was submitted.
                        this.OnAddOrUpdateAutoReplyDone(data, jobj);
                    }));
                }
                catch (Exception ex)
                {
                    LogHelper.Log("ListWXKFAutoReply失败!!" + ex.ToString());
                }
            };
            // This uses the same thread-pool and BeginInvoke pattern as the list query.
            System.Threading.ThreadPool.QueueUserWorkItem(delegate (object state) { callback(); });
        }
    }
}
