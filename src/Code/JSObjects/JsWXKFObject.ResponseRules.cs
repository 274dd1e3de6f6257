/*
 * Sends JSON requests through yf5mdDNX8we.WXKFHttpRequest to three rule endpoints and reports each
 * result by running JavaScript in the Chromium view. Each method queues its work on yf5mdDNX8we
 * with BeginInvoke and parses the reply as a JObject. It then queues a second delegate that reads
 * "state" and writes a log line. GetWXKFResponseRule replaces the shared list V5ZmdbkoDJQ with
 * every rule returned. ReplyRule swaps one entry of that list by id, so it can only update rules
 * the list already holds; AutoReply only posts data and logs.
 */
using System;
using System.Collections.Generic;
using Chromium.WebBrowser;
using Net.HtmlUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Web;
using WCClient.Code.Common;
using WCClient.Code.Models;
using static System.Net.Mime.MediaTypeNames;

namespace WCClient.Code.JSObjects
{
    public partial class JsWXKFObject : JSObject
    {
        public void ReplyRule(string value)
        {
            yf5mdDNX8we.BeginInvoke(new Action(() =>
            {
                
                #region        http 请求最新规则
                // The catch covers the request and the parse only; the nested delegate runs later,
                // outside this try.
                try
                {
                    Dictionary<string, string> dic = new Dictionary<string, string>();
                    string resp = string.Empty;
                    // SerializeObject on a string yields a quoted JSON string, so a value of abc
                    // is sent as "abc" with the quotes included.
                    dic["请求数据"] = JsonConvert.SerializeObject(value);
                    resp = yf5mdDNX8we.WXKFHttpRequest("rule/news", dic, "");
                    var jobj = JsonConvert.DeserializeObject(resp) as JObject;
                    bool flag = jobj==null;
                    // A reply that does not parse to a JSON object ends the method silently, with
                    // no log line.
                    if (flag) return;
                    // Skips queueing the second step once yf5mdDNX8we has no handle or is
                    // disposed.
                    if (!yf5mdDNX8we.IsHandleCreated || yf5mdDNX8we.IsDisposed) return;
                    yf5mdDNX8we.BeginInvoke(new Action(() =>
                    {
                        var flag2 = CheckData.Check_Bool(jobj["state"]);
                        // When state checks true, this branch logs and returns, so neither the
                        // list nor the page field below is touched.
                        if (flag2)
                        {
                            yf5mdDNX8we.Chromium.ExecuteJavascript("#appyy.addLog('" + LN8K0GDVoautjanoaK.ut9Du2WVWKguLglrjN.HoM6G6wN0S() + "')");
                            return;
                        }

                        ReplyRuleItem item = JsonConvert.DeserializeObject<ReplyRuleItem>(jobj["data"].ToString());
                        // Only rules with replytype 2 are written back into V5ZmdbkoDJQ; other
                        // types still reach the page field below.
                        if (item != null && item.replytype == 2)
                        {
                            for (int i = 0; i < V5ZmdbkoDJQ.Count; i++) {
                                // Replaces the first entry whose id matches; if no entry matches,
                                // the list stays unchanged and the rule is not appended.
                                if (V5ZmdbkoDJQ[i].id ==item.id)
                                {
                                    V5ZmdbkoDJQ[i] = item;
                                    break;
                                }
                            }
                        }

                        yf5mdDNX8we.Chromium.ExecuteJavascript("#appyx.addLog('" + LN8K0GDVoautjanoaK.ut9Du2WVWKguLglrjN.KshArHIhaI() + "')");
                        // Puts the raw data JSON, as a string, into the #wxkfReplyRules field of
                        // the app frame, whatever its replytype.
                        yf5mdDNX8we.Chromium.Browser.GetFrame("app").ExecuteJavaScript("$('#wxkfReplyRules').val(JSON.stringify(" + jobj["data"].ToString() + "))");
                    }));
                }
                catch (Exception e)
                {
                    LogHelper.Log("获取基础设置接口失败:" + e.ToString());
                }
                #endregion
            }));
        }

        public void AutoReply(JObject data)
        {
            yf5mdDNX8we.BeginInvoke(new Action(() =>
            {
                try
                {
                    Dictionary<string, string> dic = new Dictionary<string, string>();
                    string resp = string.Empty;
                    dic["请求数据"] = JsonConvert.SerializeObject(data);
                    resp = yf5mdDNX8we.WXKFHttpRequest("rule/auto", dic, "");
                    // An empty response skips all parsing and logging.
                    if (string.Compare(string.Empty, resp) != 0)
                    {
                        var jobj = JsonConvert.DeserializeObject(resp) as JObject;
                        if (!yf5mdDNX8we.IsHandleCreated || yf5mdDNX8we.IsDisposed) return;
                        bool flag = jobj==null;
                        if (flag)
                        {
                            // A reply that is not a JSON object hands off to JtqmdkJM1ux instead
                            // of the state check.
                            yf5mdDNX8we.BeginInvoke(new Action(JtqmdkJM1ux));
                            return;
                        }
                        yf5mdDNX8we.BeginInvoke(new Action(() =>
                        {
                            var flag2 = CheckData.Check_Bool(jobj["state"]);
                            if (flag2)
                            {
                                yf5mdDNX8we.Chromium.ExecuteJavascript("#appyy.addLog('" + LN8K0GDVoautjanoaK.ut9Du2WVWKguLglrjN.HoM6G6wN0S() + "')");
                                return;
                            }

                            yf5mdDNX8we.Chromium.ExecuteJavascript("#appyx.addLog('" + LN8K0GDVoautjanoaK.ut9Du2WVWKguLglrjN.KshArHIhaI() + "')");
                        }));
                    }
                }
                catch (Exception e)
                {
                    LogHelper.Log("获取基础设置接口失败:" + e.ToString());
                }
            }));
        }

        public void GetWXKFResponseRule(JObject data)
        {
            yf5mdDNX8we.BeginInvoke(new Action(() =>
            {
                #region        http 请求最新规则
                try
                {
                    Dictionary<string, string> dic = new Dictionary<string, string>();
                    string resp = string.Empty;
                    dic["请求数据"] = JsonConvert.SerializeObject(data);
                    resp = yf5mdDNX8we.WXKFHttpRequest("rule/all", dic, "");
                    if (string.Compare(string.Empty, resp) != 0)
                    {
                        var jobj = JsonConvert.DeserializeObject(resp) as JObject;
                        if (!yf5mdDNX8we.IsHandleCreated || yf5mdDNX8we.IsDisposed) return;
                        // This does not return, so the delegate queued next still runs and exits
                        // at its own null check.
                        if (jobj == null)
                        {
                            yf5mdDNX8we.BeginInvoke(new Action(GArmd0eb0Pm));
                        }
                        yf5mdDNX8we.BeginInvoke(new Action(() =>
                        {
                            bool flag = jobj==null;
                            if (flag) return;
                            var flag2 = CheckData.Check_Bool(jobj["state"]);
                            if (flag2)
                            {
                                var items = JsonConvert.DeserializeObject<List<ReplyRuleItem>>(jobj["data"].ToString());
                                // Replaces the whole shared list, discarding any single-rule
                                // updates that ReplyRule made earlier.
                                V5ZmdbkoDJQ = items;

                                yf5mdDNX8we.Chromium.ExecuteJavascript("#appyy.addLog('获取规则成功')");

                                return;
                            }

                            // JsonConvert.ToString with a quote char of ' builds an escaped
                            // JavaScript string literal, so a msg of it's becomes '获取规则失败it\'s'
                            // and cannot break the script.
                            yf5mdDNX8we.Chromium.ExecuteJavascript("#appyy.addLog(" + JsonConvert.ToString("获取规则失败" + jobj["msg"], '\'') + ")");
                        }));
                    }
                }
                catch (Exception e)
                {
                    LogHelper.Log("获取基础设置接口失败:" + e.ToString());
                }
                #endregion
            }));
        }
    }
}
