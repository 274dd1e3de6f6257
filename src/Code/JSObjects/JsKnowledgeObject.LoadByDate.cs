/*
 * Both methods fetch knowledge schedule records for a time range from the server and pass them
 * into the "KnowledgeFrame" page as JavaScript calls, or show a load-failure alert. Each method
 * sends its request on the calling thread and fills the caller's JObject. It then queues the
 * script call onto the form's UI thread. LoadNextKnowledgeData adds paging totals and also
 * replaces m_ListStudy with the typed records.
 */
using System;
using System.Collections.Generic;
using Net.HtmlUI;
using WCClient.Code.Common;
using Chromium.WebBrowser;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Chromium;
using WCClient.Code.Models;

namespace WCClient.Code.JSObjects
{
    public partial class JsKnowledgeObject : JSObject
    {
        /// <summary>
        /// 加载下一组知识库数据
        /// </summary>
        /// <param name="data"></param>
        private void LoadNextKnowledgeData(int currpage, int pagesize, DateTime begintime, DateTime endtime, JObject data)
        {
            Dictionary<string, string> param = null;
            string url = "";
            bool success = false;
            int recordcount = 0;
            try
            {
                param = new Dictionary<string, string>();
                param.Add("currpage", currpage.ToString());
                param.Add("pagesize", pagesize.ToString());
                // The dates travel as DateTime tick counts, not as formatted strings.
                param.Add("begintime", begintime.Ticks.ToString());
                param.Add("endtime", endtime.Ticks.ToString());
                // 服务器地址加载url
                url = Config.ServerURL + "Study/GetKnowledgeschedule?accountId=" + Config.AccountID + "&nowTime=" + DateTime.Now.Ticks;
                var responsedata = RequestCommon.HttpGetData(url, "HttpGetLoadKnowledgeData", param);
                success = false;
                // A reply equal to "LoginNoSignOut" is not parsed, so success stays false and the
                // page gets the failure alert.
                if (string.Compare("LoginNoSignOut", responsedata) != 0)
                {
                    JObject jsondata = JsonConvert.DeserializeObject(responsedata) as JObject;
                    if (!jsondata["Success"].Check_Bool())
                    {
                        success = true;
                        // 记录总数
                        recordcount = jsondata["Message"]["Count"].Check_Int();
                        // JObject.Add throws if data already has this key; the catch below then
                        // only logs it, and neither the page call nor the alert runs.
                        data.Add("totalcount", (JToken)recordcount);
                        // 计算总页数
                        data.Add("totalpage", (JToken)(int)Math.Ceiling((double)recordcount / pagesize));
                        data.Add("dataList", jsondata["Message"]["Data"]);
                        // The same Message.Data array sent to the page is also kept here as typed
                        // items, replacing any earlier list.
                        this.m_ListStudy = JsonConvert.DeserializeObject<List<KnowledageStudyItem>>(jsondata["Message"]["Data"].ToString());
                    }
                }
                // BeginInvoke needs a live window handle, so the UI step is skipped if the form
                // has no handle yet or is disposed.
                if (this.frm.IsHandleCreated && !this.frm.IsDisposed)
                {
                    this.frm.BeginInvoke(new Action(() =>
                    {
                        var frame = frm.Chromium.Browser.GetFrame("KnowledgeFrame");
                        if (success)
                        {
                            string json = JsonConvert.SerializeObject(data, Newtonsoft.Json.Formatting.None);
                            // The JSON is wrapped as a single-quoted JavaScript string literal, so
                            // the page function gets a string it must parse, not an object.
                            frame.ExecuteJavaScript("LoadNextKnowledgeData" + "(" + JsonConvert.ToString(json, '\'') + ")");
                        }
                        else
                        {
                            frm.Chromium.ExecuteJavascript("Common.alert('" + Message.LoadDataFalue + "');");
                        }
                    }));
                }
            }
            catch (Exception ex)
            {
                // Any failure, including bad JSON or a missing Message field, is only logged, and
                // the page is not told.
                LogHelper.Log("LoadKnowledgeStudyData " + ex.ToString());
            }
        }
        /// <summary>
        /// 加载知识库数据
        /// </summary>
        /// <param name="data"></param>
        private void LoadKnowledgeData(DateTime begin, DateTime end, JObject data)
        {
            Dictionary<string, string> param = null;
            string url = "";
            bool success = false;
            try
            {
                param = new Dictionary<string, string>();
                param.Add("begintime", begin.Ticks.ToString());
                param.Add("endtime", end.Ticks.ToString());
                // 服务器地址加载url
                url = Config.ServerURL + "Study/GetKnowledgeschedule?accountId=" + Config.AccountID + "&nowTime=" + DateTime.Now.Ticks;
                var responsedata = RequestCommon.HttpGetData(url, "HttpGetLoadKnowledgeData", param);
                success = false;
                if (string.Compare("LoginNoSignOut", responsedata) != 0)
                {
                    JObject jsondata = JsonConvert.DeserializeObject(responsedata) as JObject;
                    if (!jsondata["Success"].Check_Bool())
                    {
                        success = true;
                        // Unlike the paged method, this one passes the whole Message value as
                        // dataList, with no count or page fields.
                        data.Add("dataList", jsondata["Message"]);
                    }
                }
                if (this.frm.IsHandleCreated && !this.frm.IsDisposed)
                {
                    this.frm.BeginInvoke(new Action(() =>
                    {
                        var frame = frm.Chromium.Browser.GetFrame("KnowledgeFrame");
                        if (success)
                        {
                            string json = JsonConvert.SerializeObject(data, Newtonsoft.Json.Formatting.None);
                            frame.ExecuteJavaScript("LoadKnowledgeData" + "(" + JsonConvert.ToString(json, '\'') + ")");
                        }
                        else
                        {
                            frm.Chromium.ExecuteJavascript("Common.alert('" + Message.LoadDataFalue + "');");
                        }
                    }));
                }
            }
            catch (Exception ex)
            {
                // This log text matches the paged method's, so the log alone doesn't show which
                // method failed.
                LogHelper.Log("LoadKnowledgeStudyData " + ex.ToString());
            }
        }
    }
}
