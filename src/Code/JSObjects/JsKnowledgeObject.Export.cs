/*
 * Exports knowledge entries for a date range to a spreadsheet on a background task. It fetches
 * rows from the server as JSON, copies them into a two-column table, writes that table with header
 * text, and then tells the page in mainFrame about progress and the result. The m_bStop field is
 * set true at the start and checked both before saving and before the success message.
 */
using System;
using System.Collections.Generic;
using Chromium;
using Chromium.Remote.Event;
using System.Windows.Forms;
using WCClient.Code.Common;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Chromium.Remote;
using Newtonsoft.Json;
using System.Data;
using NPOI.SS.Formula.Functions;
using System.Security.Cryptography;

namespace WCClient.Code.JSObjects
{
    public partial class JsKnowledgeObject : Chromium.WebBrowser.JSObject
    {
        /// <summary>
        /// 导出知识库
        /// </summary>
        /// <returns></returns>
        public void ExportKnowledge(DateTime begin, DateTime end, string filename)
        {
            // The whole export runs off the UI thread, including the script calls made into the
            // browser frame.
            Task.Factory.StartNew(() =>
            {
                DataTable _dt = new DataTable();
                // These column names must match the field names in the server rows, because
                // ImportRow copies values by column name.
                _dt.Columns.Add(new DataColumn("KnowledgeExp", typeof(string)));
                _dt.Columns.Add(new DataColumn("KnowledgeResolve", typeof(string)));
                m_bStop = true;
                Dictionary<string, string> dic = new Dictionary<string, string>();
                dic.Add("begin", begin.Ticks.ToString());
                dic.Add("end", end.Ticks.ToString());
                // The "_" parameter with the current ticks makes each request URL distinct.
                string url = Config.ServerURL + "/knowledge/ExportList?OrgID=" + Config.AccountID.ToString() + "&_=" + DateTime.Now.Ticks;
                string str = RequestCommon.HttpGetData(url, "ret_data", dic);
                // An empty response skips parsing and leaves the table empty, so nothing is saved
                // and the failure popup is shown.
                if (string.Compare("", str) != 0)
                {
                    JObject jo = JsonConvert.DeserializeObject(str) as JObject;
                    if (!frm.IsHandleCreated || frm.IsDisposed)
                    {
                        // Returning here, or at the two returns below, ends the task without
                        // calling exportfinish or showing any popup.
                        return;
                    }
                    //如果返回的结果为null，证明没有下载下来
                    if (jo == null)
                    {
                        return;
                    }
                    if (Convert.ToBoolean(jo["error"]))
                    {
                        return;
                    }
                    //如果返回正常结果
                    DataTable _rows = JsonConvert.DeserializeObject<DataTable>(CheckData.Check_String(jo["msg"]));
                    if (_rows != null && _rows.Rows.Count > 0)
                    {
                        for (int i = 0; i < _rows.Rows.Count; i++)
                        {
                            _dt.ImportRow(_rows.Rows[i]);
                        }
                    }
                    else
                    {
                        // An empty result still adds one blank row, so a file with only headers is
                        // written and counts as a success.
                        DataRow dr = _dt.NewRow();
                        _dt.Rows.Add(dr);
                    }
                    //通知page页当前导出进度
                    frm.Chromium.Browser.GetFrame("mainFrame").ExecuteJavaScript("exportcurr('" + string.Format(KnowledgeText.ExportProgress, 1, 1) + "');");
                }

                bool exportstate = false;
                Dictionary<string, string> _dymap = new Dictionary<string, string>();
                // This maps each column name to its header text in the sheet: keyword and
                // solution.
                _dymap.Add("KnowledgeExp", "关键词");
                _dymap.Add("KnowledgeResolve", "解决方案");
                if (_dt != null && _dt.Rows.Count > 0)
                {
                    if (m_bStop)
                    {
                        exportstate = NPOIHelper.PageSaveToXls(filename, _dt, _dymap);
                    }
                }
                frm.Chromium.Browser.GetFrame("mainFrame").ExecuteJavaScript("exportfinish();");
                if (m_bStop & exportstate)
                {
                    frm.Chromium.ExecuteJavascript("$('#message').popup3s('提示','" + MessageText.ExportSucceeded + "');");
                }
                else
                {
                    frm.Chromium.ExecuteJavascript("$('#message').popup3s('错误','" + MessageText.ExportFailed + "');");
                }
            });
        }
    }
}
