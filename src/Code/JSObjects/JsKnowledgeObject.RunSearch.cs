/*
 * Two page-facing methods fetch data, then use BeginInvoke to run script on the form's thread in
 * the embedded Chromium page. runKnowledgeSearch sends ids and passed to the server's query
 * handler; if the reply reports success, it notifies the page frame and resynchronises knowledge
 * data, and otherwise it shows an error. getVisitorHistory reads a visitor's locally stored
 * sessions and messages and passes them to the page frame as JSON. Both skip the script step when
 * the form has no handle or is disposed, and both log exceptions instead of rethrowing them.
 */
using System;
using System.Collections.Generic;
using Chromium.WebBrowser;
using WCClient.Code.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code.Common;
using WCClient.Code.Data;
using System.Windows.Forms;

namespace WCClient.Code.JSObjects
{
    public partial class JsKnowledgeObject : JSObject
    {
        /// <summary>
        /// 执行知识库搜索结果
        /// </summary>
        /// <param name="ids"></param>
        /// <param name="passed"></param>
        public void runKnowledgeSearch(string ids, string passed)
        {
            try
            {
                string resp = string.Empty;
                JObject rdatas = null;
                Dictionary<string, string> pars = new Dictionary<string, string>();
                pars.Add("ids", ids);
                pars.Add("passed", passed);
                // The current tick count is appended as _action, so each request URL differs, even
                // for two calls made a moment apart.
                string url = Config.ServerURL + "/chat/mquery.ashx?accountid=" + Config.AccountID + "&_action=" + DateTime.Now.Ticks;
                resp = RequestCommon.HttpGetData(url, "GET", pars);
                bool success = false;
                // An empty response leaves success false, so the page takes the error branch.
                if (string.Compare("", resp) != 0)
                {
                    rdatas = JsonConvert.DeserializeObject(resp) as JObject;
                    // Only a data.success token that CheckData.Check_Bool accepts counts as
                    // success; any other body also ends in the error branch.
                    if (CheckData.Check_Bool(rdatas.SelectToken("data.success")))
                    {
                        success = true;
                    }
                }
                // The delegate only reads the captured success flag and the original arguments, so
                // it needs no further response data on the form's thread.
                Action functin3 = delegate()
                {
                    bool success2 = success;
                    if (success2)
                    {
                        mainForm.Chromium.Browser.GetFrame("pageframe").ExecuteJavaScript("{\"success\":true,\"knowledge\":" + JsonConvert.SerializeObject(new { ids = ids, passed = passed }) + "}");
                        // Knowledge data is resynchronised only after the page frame has been told
                        // of the success.
                        SynchCommonData.SynchKnowledge();
                    }
                    else
                    {
                        string message = TipHelper.GetRequestErrorMessage();
                        mainForm.Chromium.ExecuteJavascript("showError('" + message + "');");
                    }
                };
                // If the form has no handle yet or is already disposed, the outcome is dropped and
                // the page gets nothing.
                if (mainForm.IsHandleCreated && !mainForm.IsDisposed)
                {
                    mainForm.BeginInvoke(functin3);
                }

            }
            catch (Exception ex)
            {
                // Failures, including a response that is not valid JSON, are logged and not
                // reported to the page.
                LogHelper.Log("runKnowledgeSearch:" + ex.ToString());
            }
        }

        /// <summary>
        /// 从本地数据获取访客聊天记录
        /// </summary>
        /// <param name="visitorid"></param>
        public void getVisitorHistory(string visitorid)
        {
            try
            {
                var data = new JObject();
                Dictionary<HSessionItem, List<TmpMessageItem>> chatMessage = null;
                chatMessage = HistoryData.GetHistoryRecord(visitorid, 0L, 0L);

                JArray ja = null;
                // With no records, ja stays null, so rData is written as a JSON null and not as an
                // empty array.
                if (chatMessage != null && chatMessage.Count > 0)
                {
                    ja = new JArray();

                    foreach (var item in chatMessage)
                    {
                        JObject jo = new JObject();
                        // Each dictionary entry becomes one object that pairs the session with its
                        // message list.
                        jo.Add(JsConst.rSession, JToken.FromObject(item.Key));
                        jo.Add(JsConst.rMsgs, JToken.FromObject(item.Value));
                        ja.Add(jo);
                    }
                }

                data.Add(JsConst.rData, ja);

                if (mainForm.IsHandleCreated && !mainForm.IsDisposed)
                {
                    mainForm.BeginInvoke((Action)delegate
                    {
                        // Consts.DateTimeConverter sets how dates in the sessions and messages are
                        // written when the data is serialized.
                        mainForm.Chromium.Browser.GetFrame("pageframe").ExecuteJavaScript("{\"success\":true,\"result\":" + JsonConvert.SerializeObject(data, Formatting.None, Consts.DateTimeConverter) + "}");
                    });
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("getVisitorHistory:" + ex.ToString());
            }
        }
    }
}
