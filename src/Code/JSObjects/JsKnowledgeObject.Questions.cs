/*
 * Connects page JavaScript to the knowledge server's question endpoints. Each method sends an HTTP
 * GET from a background task, reads the JSON reply and then uses BeginInvoke on frm to run a named
 * JavaScript callback in the embedded Chromium browser. LoadKnowledgeQuestions fetches one page of
 * questions, adds a page count and formatted durations, and stores the parsed lists in
 * m_ListQuestion and m_ListType. TakeKnowledgeQuestion fetches one question and passes back the
 * raw reply together with a success flag.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Chromium.WebBrowser;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Web;

namespace WCClient.Code.JSObjects
{
    /// <summary>
    /// 知识库js交互
    /// </summary>
    public partial class JsKnowledgeObject : JSObject
    {
        /// <summary>
        /// 请求知识问答数据
        /// </summary>
        public void LoadKnowledgeQuestions(int loadtype, int currpage, int pagesize, int typeid, string keyword)
        {
            // Built outside the task and filled inside it. If the reply is "error" or is not
            // marked successful, it stays an empty object and the callback still receives {}.
            var data = new JObject();
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                try
                {
                    var success = false;
                    Dictionary<string, string> dic = new Dictionary<string, string>();
                    dic.Add("loadtype", loadtype.ToString());
                    dic.Add("currpage", currpage.ToString());
                    dic.Add("pagesize", pagesize.ToString());
                    dic.Add("typeid", typeid.ToString());
                    // Only the keyword is URL-encoded; the numeric values need no escaping.
                    dic.Add("keyword", HttpUtility.UrlEncode(keyword));
                    // The current tick count is appended so that each request URL is different.
                    var url = Config.ServerURL + "/Ajax/Knowledge.ashx?accountid=" + Config.AccountID + "&m=" + DateTime.Now.Ticks;
                    var res = RequestCommon.HttpGetData(url, "Loadquestions", dic);
                    JObject jdata = null;
                    // When the request returns the literal string "error", parsing is skipped.
                    if (string.Compare("error", res) != 0)
                    {
                        jdata = JsonConvert.DeserializeObject(res) as JObject;
                        if (CheckData.Check_Bool(jdata["success"]))
                        {
                            success = true;
                            var recordcount = CheckData.Check_Int(jdata["data"]["recordcount"]);
                            data.Add("recordcount", recordcount);
                            // The page count is rounded up: 45 records with a page size of 20
                            // gives ceil(2.25) = 3.
                            data.Add("pagecount", (int)Math.Ceiling((double)recordcount / pagesize));
                            if (recordcount > 0)
                            {
                                // The list is replaced only when there are records. With zero
                                // records, the previous list stays in place.
                                m_ListQuestion = JsonConvert.DeserializeObject<List<KnowledgeQuestionItem>>(jdata["data"]["list"].ToString());
                                //格式化时间：时分秒
                                long seconds = 0;
                                foreach (JObject jlist in jdata["data"]["list"])
                                {
                                    // For example, 3725 gives 01:02:05. Hours do not wrap at 24,
                                    // so 90000 gives 25:00:00.
                                    seconds = CheckData.Check_Long(jlist["minutes"]);
                                    // The number is taken as a count of seconds and shown as
                                    // total hours, minutes and seconds.
                                    jlist.Add("secondtime", string.Format("{0:00}:{1:00}:{2:00}", seconds / 3600, (seconds / 60) % 60, seconds % 60));
                                }
                            }
                            // This is added after the loop, so every item that reaches JavaScript
                            // carries the secondtime field added above.
                            data.Add("datalist", jdata["data"]["list"]);
                            if (jdata["data"]["typelist"] != null)
                            {
                                data.Add("typelist", jdata["data"]["typelist"]);
                                // The type list is refreshed only when the reply contains one.
                                m_ListType = JsonConvert.DeserializeObject<List<KnowledgeTypeItem>>(jdata["data"]["typelist"].ToString());
                            }
                        }
                    }
                    // The callback is posted only while the form has a live window handle.
                    // Otherwise the fetched data is dropped.
                    if (frm.IsHandleCreated && !frm.IsDisposed)
                    {
                        frm.BeginInvoke(new Action(() =>
                        {
                            // When _isJsonp is 1 or 2, the callback is simply called. Otherwise
                            // the value the callback returns is itself invoked as a function.
                            if (_isJsonp != 1 && _isJsonp != 2)
                            {
                                frm.Chromium.Browser.GetFrame("").ExecuteJavaScript("LoadknowledgeQuestions_callback(" + JsonConvert.SerializeObject(data) + ")()");
                            }
                            else
                            {
                                frm.Chromium.Browser.GetFrame("").ExecuteJavaScript("LoadknowledgeQuestions_callback(" + JsonConvert.SerializeObject(data) + ");");
                            }
                        }));
                    }
                }
                catch (Exception exp)
                {
                    // An exception, such as a reply that is not valid JSON, is logged, and no
                    // callback runs.
                    LogHelper.Log("LoadKnowledgeQuestions" + exp.ToString());
                }
            });
        }

        /// <summary>
        /// 请求单个数据
        /// </summary>
        /// <param name="id">知识ID</param>
        public void TakeKnowledgeQuestion(int id)
        {
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                try
                {
                    var success = false;
                    Dictionary<string, string> dic = new Dictionary<string, string>();
                    dic.Add("id", id.ToString());
                    var url = Config.ServerURL + "/Ajax/Knowledge.ashx?accountid=" + Config.AccountID + "&m=" + DateTime.Now.Ticks;
                    var res = RequestCommon.HttpGetData(url, "Takequestion", dic);
                    JObject jdata = null;
                    // On an "error" reply jdata stays null, and the callback receives false and
                    // null.
                    if (string.Compare("error", res) != 0)
                    {
                        jdata = JsonConvert.DeserializeObject(res) as JObject;
                        // success becomes true only when the server's own success field says so.
                        // The whole reply is forwarded in either case.
                        if (CheckData.Check_Bool(jdata["success"]))
                        {
                            success = true;
                        }
                    }
                    if (frm.IsHandleCreated && !frm.IsDisposed)
                    {
                        frm.BeginInvoke(new Action(() =>
                        {
                            // The callback runs in the frame named TakeQuestion. When _isrefer is
                            // 1 it is a plain call; otherwise the value it returns is also
                            // invoked.
                            if (_isrefer == 1)
                            {
                                frm.Chromium.Browser.GetFrame("TakeQuestion").ExecuteJavaScript("TakeKnowledgeQuestion_callback(" + (success ? "true" : "false") + "," + JsonConvert.SerializeObject(jdata, Formatting.None) + ");");
                            }
                            else
                            {
                                frm.Chromium.Browser.GetFrame("TakeQuestion").ExecuteJavaScript("TakeKnowledgeQuestion_callback(" + (success ? "true" : "false") + "," + JsonConvert.SerializeObject(jdata, Formatting.None) + ")()");
                            }
                        }));
                    }
                }
                catch (Exception exp)
                {
                    // Failures are logged only, so the page receives no callback for this request.
                    LogHelper.Log("TakeKnowledgeQuestion" + exp.ToString());
                }
            });
        }
    }
}
