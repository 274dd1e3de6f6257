/*
 * Exports records from a time range to a spreadsheet file and sends a request about one knowledge
 * item by id, reporting progress and results to the embedded browser page. SaveDataToFile runs on
 * the caller's thread. It fetches up to 20 pages one at a time, collects their rows into one
 * table, saves it, then calls exportSuccess or exportFail in the page. DelKnowLedge does its
 * request on a background delegate and marshals the page update back through the form. Both
 * methods read the shared form frm, and the export also depends on the m_bStop flag.
 */
using System;
using System.Collections.Generic;
using Chromium.WebBrowser;
using Chromium;
using WCClient.Code.Common;
using Chromium.Event;
using Newtonsoft.Json;
using System.Data;
using Newtonsoft.Json.Linq;
using System.Windows.Forms;

namespace WCClient.Code.JSObjects
{
    public partial class JsKnowledgeObject : JSObject
    {
        public void SaveDataToFile(DateTime begintime, DateTime endtime, string filename, int totalpage)
        {
            // 500 rows per request; with the 20-page cap below, at most 10,000 rows are fetched.
            int pagesize = 500;
            int currpage = 1;
            DataTable dt = new DataTable();
            // Column names "1" and "2" must match the dicColumn keys, which supply the header text
            // when the table is saved.
            dt.Columns.Add(new DataColumn("1", typeof(string)));
            dt.Columns.Add(new DataColumn("2", typeof(string)));
            bool bNextPage = true;
            // The loop runs only while this flag stays true, so clearing it during the export ends
            // paging after the current pass.
            this.m_bStop = true;
            while (bNextPage && this.m_bStop)
            {
                // Cleared on every pass and set again only by a fully processed page within the
                // limits, so an empty response or a null result ends the loop.
                bNextPage = false;
                Dictionary<string, string> d = new Dictionary<string, string>();
                d.Add("currPage", currpage.ToString());
                d.Add("pageSize", pagesize.ToString());
                d.Add("beginTime", begintime.Ticks.ToString());
                d.Add("endTime", endtime.Ticks.ToString());
                // The salt is the current tick count, so every request URL is different.
                string url = Config.ServerURL + "Admin/Knowledge_QueryDataView?accountid=" + Config.AccountID.ToString() + "&salt=" + DateTime.Now.Ticks.ToString();
                string returnstr = RequestCommon.HttpGetData(url, "SearchCondition", d);
                if (string.Compare(string.Empty, returnstr) != 0)
                {
                    JObject j = Newtonsoft.Json.JsonConvert.DeserializeObject(returnstr) as JObject;
                    // If the form is gone, the method returns without notifying the page or
                    // writing a file.
                    if (!this.frm.IsHandleCreated || this.frm.IsDisposed)
                    {
                        return;
                    }
                    if (j == null)
                    {
                        return;
                    }
                    // When "success" converts to true, the method returns here without saving and
                    // without calling either export callback.
                    bool bIsError = Convert.ToBoolean(j["success"]);
                    if (bIsError)
                    {
                        return;
                    }
                    JObject result = Newtonsoft.Json.JsonConvert.DeserializeObject(CheckData.Check_String(j["result"])) as JObject;
                    if (result != null)
                    {
                        DataTable dtPage = JsonConvert.DeserializeObject<System.Data.DataTable>(CheckData.Check_String(result["JsonData"]));
                        if (dtPage != null && dtPage.Rows.Count > 0)
                        {
                            for (int i = 0; i < dtPage.Rows.Count; i++)
                            {
                                dt.ImportRow(dtPage.Rows[i]);
                            }
                        }
                        else
                        {
                            // An empty page still adds one blank row, so the Rows.Count check
                            // before saving passes.
                            dt.Rows.Add(dt.NewRow());
                        }
                        currpage++;
                        // With totalpage 3, currpage becomes 2, then 3, then 4, and the loop stops
                        // after page 3. With totalpage 50, it stops after page 20 because currpage
                        // 21 fails the cap. The tip shows the number of the next page.
                        if (currpage <= totalpage && currpage <= 20)
                        {
                            bNextPage = true;
                            this.frm.Chromium.Browser.GetFrame("main").ExecuteJavaScript(string.Format("showTips('正在更新数据...第{0}/{1}页');", currpage, totalpage));
                        }
                    }
                }
                // Runs after every pass, including the last, so an n-page export takes at least n
                // seconds.
                System.Threading.Thread.Sleep(1000);
            }

            bool bSave2Xml = false;
            Dictionary<string, string> dicColumn = new Dictionary<string, string>();
            dicColumn.Add("1", ("创建时间"));
            dicColumn.Add("2", ("维护时间"));
            // Skipped once m_bStop is false, so no file is written and exportFail is
            // reported.
            if (dt.Rows.Count > 0 && this.m_bStop)
            {
                bSave2Xml = NPOIHelper.PageSaveToXls(filename, dt, dicColumn);
            }
            // Shown whether or not the save succeeded.
            this.frm.Chromium.Browser.GetFrame("main").ExecuteJavaScript("showTips('成功导出记录');");
            if (this.m_bStop & bSave2Xml)
            {
                this.frm.Chromium.ExecuteJavascript("exportSuccess('" + "导出成功" + "');");
                return;
            }
            this.frm.Chromium.ExecuteJavascript("exportFail('" + "导出失败" + "');");
        }

        public void DelKnowLedge(int id)
        {
            Action doAction = () =>
            {
                try
                {
                    bool success = false;
                    JObject j = null;
                    string msg = string.Empty;
                    Dictionary<string, string> d = new Dictionary<string, string>();

                    d.Add("id", id.ToString());
                    string url = Config.ServerURL + "Admin/Knowledge_GetKnowledgeItemById?accountid=" + Config.AccountID.ToString() + "&salt=" + DateTime.Now.Ticks.ToString();
                    string returnstr = RequestCommon.HttpGetData(url, "SearchCondition", d);
                    if (string.Compare(string.Empty, returnstr) != 0)
                    {
                        j = Newtonsoft.Json.JsonConvert.DeserializeObject(returnstr) as JObject;
                        // A false or missing "success" value marks the request as succeeded.
                        // Otherwise the result text goes into msg.
                        bool bIsError = CheckData.Check_Bool(j["success"]);
                        if (!bIsError)
                        {
                            success = true;
                        }
                        else
                        {
                            msg = CheckData.Check_String(j["result"]);
                        }
                    }
                    if (!this.frm.IsHandleCreated || this.frm.IsDisposed)
                    {
                        return;
                    }
                    // Posts the script call to the form's UI thread, because this code runs on a
                    // background thread.
                    this.frm.BeginInvoke(new Action(() =>
                    {
                        if (success)
                        {
                            this.frm.Chromium.Browser.GetFrame("main").ExecuteJavaScript("showTips('关键词已成功删除');");
                        }
                    }));
                }
                catch (Exception ex)
                {
                    // Failures are only logged; the page gets no tip.
                    CommFunc.WriteErr("DelKnowLedge", ex.ToString());
                }
            };
            // Starts the delegate asynchronously and returns at once, so the caller never waits
            // for the request.
            doAction.BeginInvoke(null, null);
        }
    }
}
