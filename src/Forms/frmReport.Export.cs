/*
 * Serves the report page's history download and its two Excel exports. VerifyDateTime turns the
 * page's date request into begin and end times. StartDownLoad then syncs history for that range
 * through SynchHistoryData, reports progress, and runs the page's stored callback script when the
 * sync ends, whether it succeeded or failed. ExportReport later pages through the synced operator
 * log for the same stored range, so it relies on an earlier download request having set
 * HistoryStartTime and HistoryEndTime. ExportTotalChatData writes a table the page has already
 * built, and both exports ask for a file path before handing the writing to a worker thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Data;
using System.Globalization;
using System.Threading;
using Net.HtmlUI;
using Chromium;
using Chromium.WebBrowser;
using Chromium.Remote.Event;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.Models;
using WCClient.Code.Data.History;

namespace WCClient.Forms
{
    public partial class frmReport : WinFormium
    {
        /// <summary>
        /// 导出明细数据的回调方法
        /// </summary>
        private string CallBackJS = string.Empty;
        /// <summary>
        /// 导出历史数据结束时间
        /// </summary>
        private DateTime HistoryEndTime = DateTime.MinValue;
        /// <summary>
        /// 导出历史数据开始时间
        /// </summary>
        private DateTime HistoryStartTime = DateTime.MinValue;
        /// <summary>
        /// Set when a sync cannot start or reports failure; while it is true, a repeat request for
        /// the same range downloads again instead of reusing the last result.
        /// </summary>
        private bool historySyncFailed = false;
        /// <summary>
        /// 时间校验
        /// </summary>
        /// <param name="data"></param>
        /// <param name="beginTime"></param>
        /// <param name="endTime"></param>
        /// <returns></returns>
        public bool VerifyDateTime(JObject data, ref DateTime beginTime, ref DateTime endTime)
        {
            int time_type = CheckData.Check_Int(data["time_type"]);
            DateTime now = DateTime.Now;
            // The defaults cover today, from midnight to the current moment; any time_type other
            // than 0, 2, 3 or 4 returns this range unchanged.
            beginTime = new DateTime(now.Year, now.Month, now.Day, 0, 0, 0);
            endTime = DateTime.Now;
            if (time_type == 0) //指定时间
            {
                beginTime = CheckData.Check_DateTime(data["begin_time"]);
                endTime = CheckData.Check_DateTime(data["end_time"]);
                // A missing, unparsable or inverted custom range is not rejected: it falls back to
                // the whole of today, 00:00:00 to 23:59:59, and still returns true.
                if (beginTime == DateTime.MinValue || endTime == DateTime.MinValue || endTime < beginTime)
                {
                    beginTime = new DateTime(now.Year, now.Month, now.Day, 0, 0, 0);
                    endTime = new DateTime(now.Year, now.Month, now.Day, 23, 59, 59);
                    return true;
                }
                TimeSpan dateDiff = endTime - beginTime;
                // Ranges longer than 90 days are refused: the page's error_date gets the localized
                // message and the caller stops on false. For example, a span of 91 days has
                // TotalDays above 90 and is refused, while exactly 90 days passes.
                if (dateDiff.TotalDays > 90)
                {
                    Chromium.ExecuteJavascript("error_date('" + Config.GetLngFromKey("frmReport.DateRangeTooLong") + "')");
                    return false;
                }
            }
            else if (time_type == 2) //昨天
            {
                // Yesterday: begin moves back to yesterday's midnight, and end becomes one second
                // before today's midnight, which is yesterday at 23:59:59.
                beginTime = beginTime.AddDays(-1);
                endTime = beginTime.AddDays(1).AddSeconds(-1);
            }
            else if (time_type == 3) //最近7天
            {
                // The last-7 and last-30 options start at midnight 7 or 30 days before today and
                // end now, so they cover today plus the previous 7 or 30 full days.
                beginTime = beginTime.AddDays(-7);
            }
            else if (time_type == 4) //最近30天
            {
                beginTime = beginTime.AddDays(-30);
            }
            return true;
        }


        /// <summary>
        /// 同步历史数据
        /// </summary>
        public void StartDownLoad(DateTime begin, DateTime end)
        {
                // A repeat request for the range that last synced without failure skips the
                // download and runs the callback straight away.
                if (begin == HistoryStartTime && end == HistoryEndTime && !historySyncFailed)
                {
                    Chromium.ExecuteJavascript(CallBackJS);
                    return;
                }
                // The range is stored before the sync starts, so the repeat check above and
                // ExportReport both use it.
                HistoryStartTime = begin;
                HistoryEndTime = end;
                historySyncFailed = false;
                // Handlers are removed first so a second request cannot leave them subscribed
                // twice; they are added back only when the sync actually starts.
                AppGlobal.HistorySyncCompleted -= OnHistorySyncCompleted;
                AppGlobal.HistorySyncFail -= OnHistorySyncFail;
                AppGlobal.HistorySyncProgress -= OnHistorySyncProgress;
                // The tag passed here is the same one that CancelDownload receives when the form
                // closes.
                if (SynchHistoryData.Start(begin, end, "frmReport"))
                {
                    AppGlobal.HistorySyncCompleted += OnHistorySyncCompleted;
                    AppGlobal.HistorySyncFail += OnHistorySyncFail;
                    AppGlobal.HistorySyncProgress += OnHistorySyncProgress;
                }
                else
                {
                    // If the sync cannot start, the page still gets its callback, and the failed
                    // flag makes the next identical request try again.
                    historySyncFailed = true;
                    Chromium.ExecuteJavascript(CallBackJS);
                }
           
        }

        private void OnHistorySyncProgress(int Progress, string desc)
        {
            // desc is placed inside single quotes as the text argument of the page's progress
            // function.
            Chromium.ExecuteJavascript("loadHistoryChatAndTransferDataProgress('" + desc + "')");
        }

        private void OnHistorySyncFail(object sender)
        {
            // The range is kept for the export, but a repeat request for it downloads again.
            historySyncFailed = true;
            Chromium.ExecuteJavascript(CallBackJS);
        }

        private void OnHistorySyncCompleted() {
            // Completion runs the same callback script as failure; only historySyncFailed tells
            // the two apart, and it does so only for the next request.
            Chromium.ExecuteJavascript(CallBackJS);
        }

        //弹出导出文件的保存路径选择框
        void ExportTotalChatData(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            string fileName = string.Empty;
            try
            {
                // Expects one argument, a JSON string with json (the table rows) and filename (the
                // suggested name without an extension); any other input returns silently.
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (data == null || data["json"] == null || data["filename"] == null)
                    {
                        return;
                    }
                    string json = data["json"].ToString();
                    string name = data["filename"].ToString();
                    SaveFileDialog fileDialog = new SaveFileDialog();

                    fileDialog.Filter = Config.GetLngFromKey("frmMain.excel文件|*.xls");
                    fileDialog.FileName = name + ".xls";
                    if (fileDialog.ShowDialog() != DialogResult.OK)
                    {
                        return;
                    }
                    fileName = fileDialog.FileName;

                    // Deserializing and writing the file happen on a thread-pool thread through
                    // the delegate's BeginInvoke, so a large table does not hold up the window.
                    new Action(delegate ()
                    {
                        try
                        {
                            bool success = false;
                            DataTable tb = JsonConvert.DeserializeObject<DataTable>(json);
                            success = NPOIHelper.DataTableToExcel(tb, fileName, true);
                            // If the form has closed in the meantime, the result is dropped, since
                            // the form's BeginInvoke needs a live handle.
                            if (!this.IsHandleCreated || this.IsDisposed) // 多线程调用可能会有问题，所以加个判断
                                return;
                            // Results come back through the form's BeginInvoke, so the page
                            // scripts run on the UI thread.
                            BeginInvoke(new Action(delegate ()
                            {
                                if (success)
                                {
                                    ExecuteJavascript("exportSuccess('" + Config.GetLngFromKey("frmReport.ExportSuccess") + "')");
                                    SynchCommonData.ReportActionLog(EnumActionModule.tjbb, EnumActionKind.none, EnumActionSub.export, "导出报表", "");
                                }
                                else
                                    ExecuteJavascript("exportFail('" + Config.GetLngFromKey("frmReport.ExportFail") + "')");
                            }));
                        }
                        catch (Exception ex)
                        {
                            // Errors in the worker are only logged, and the page gets neither
                            // exportSuccess nor exportFail.
                            LogHelper.Log("[导出Excel异常]" + ex.ToString());
                        }
                    }).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("[导出Excel异常]" + ex.ToString());
            }
        }


        //弹出导出文件的保存路径选择框--会话统计报表
        void ExportReport(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            JObject json = null;
            string name = string.Empty;
            string fileName = string.Empty;
            int count = 0;
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    // Arguments are filename, comma-separated operator ids (firstchatoid), group
                    // ids (firstchatgid), status values, pagesize, and the total row count.
                    json = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (json == null || json["filename"] == null)
                    {
                        return;
                    }
                    name = json["filename"].ToString();
                    string firstchatoid = CheckData.Check_String(json["firstchatoid"]);
                    string firstchatgid = CheckData.Check_String(json["firstchatgid"]);
                    // status is reduced to a list of plain integers before it is put into the
                    // query text.
                    string status = ToNumberList(CheckData.Check_String(json["status"]));
                    int number = 1;
                    int pagesize = CheckData.Check_Int(json["pagesize"]);
                    count = CheckData.Check_Int(json["total"]);
                    // Page count for the first progress message; for example, a total of 45 with
                    // pagesize 20 gives ceil(2.25) = 3. It is recomputed from the total that each
                    // query returns.
                    int totalpage = (int)Math.Ceiling((double)count / pagesize);
                    SaveFileDialog fileDialog = new SaveFileDialog();
                    fileDialog.Filter = Config.GetLngFromKey("frmMain.excel文件|*.xls");
                    fileDialog.FileName = name + ".xls";
                    if (fileDialog.ShowDialog() != DialogResult.OK)
                    {
                        return;
                    }
                    ExecuteJavascript("loadHistoryChatAndTransferDataProgress('" + string.Format(Config.GetLngFromKey("frmReport.ExportProgress"), 1, totalpage) + "')");
                    fileName = fileDialog.FileName;
                    // dataop collects the rows from all pages; ImportRow copies only the values
                    // whose column names match these columns.
                    DataTable dataop = new DataTable();
                    dataop.Columns.Add(new DataColumn("date", typeof(string)));
                    dataop.Columns.Add(new DataColumn("operator", typeof(string)));
                    dataop.Columns.Add(new DataColumn("status", typeof(string)));
                    dataop.Columns.Add(new DataColumn("nickname", typeof(string)));
                    dataop.Columns.Add(new DataColumn("replied", typeof(string)));
                    dataop.Columns.Add(new DataColumn("status_text", typeof(string)));
                    dataop.Columns.Add(new DataColumn("replied_text", typeof(string)));
                    dataop.Columns.Add(new DataColumn("number", typeof(string)));
                    dataop.Columns.Add(new DataColumn("remark", typeof(string)));

                    new Action(delegate ()
                    {
                        try
                        {
                            // The worker thread's UI culture is set from the configured language,
                            // so localized text built on this thread follows the user's setting.
                            Thread.CurrentThread.CurrentUICulture = new CultureInfo(Config.GetLngFromKey(WCClient.Properties.Settings.Default.Language));
                            int total = 0;
                            bool next = true;
                            DataTable table = null;
                            HOperatorLogData logData = new HOperatorLogData();
                            do
                            {
                                next = false;
                                string where = string.Empty;
                                List<string> conditions = new List<string>();
                                // Each operator id is matched against the operator cache; ids with
                                // no cached operator add nothing, and names have their quotes
                                // doubled to fit inside the quoted literal.
                                if (!string.IsNullOrEmpty(firstchatoid))
                                {
                                    string[] ids = firstchatoid.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                                    List<SimpleOperatorItem> operators = OperatorCacheManager.GetOperators();
                                    foreach (string s in ids)
                                    {
                                        SimpleOperatorItem op = operators.FirstOrDefault(o => o.operatorid == CheckData.Check_Long(s));
                                        if (op != null)
                                        {
                                            conditions.Add("operatorname='" + (op.operatorname ?? "").Replace("'", "''") + "'");
                                        }
                                    }
                                }
                                if (!string.IsNullOrEmpty(firstchatgid))
                                {
                                    string[] ids = firstchatgid.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                                    List<SimpleOperatorItem> operators = OperatorCacheManager.GetOperators();
                                    foreach (string s in ids)
                                    {
                                        // A group id expands to one condition for each cached
                                        // operator in that group.
                                        List<SimpleOperatorItem> members = operators.FindAll(o => o.groupid == CheckData.Check_Long(s));
                                        foreach (SimpleOperatorItem op in members)
                                        {
                                            conditions.Add("operatorname='" + (op.operatorname ?? "").Replace("'", "''") + "'");
                                        }
                                    }
                                }
                                // Operator conditions are joined with OR and then ANDed with the
                                // status filter. For example, ids 3 and 7 for operators A and B
                                // with status "1,2" give (operatorname='A' or operatorname='B')
                                // and status in (1,2).
                                if (conditions.Count > 0)
                                {
                                    where = "(" + string.Join(" or ", conditions) + ")";
                                }
                                if (!string.IsNullOrEmpty(status))
                                {
                                    where = string.IsNullOrEmpty(where) ? "status in (" + status + ")" : where + " and status in (" + status + ")";
                                }
                                // Queries page number of the stored history range; total comes
                                // back by reference as the full match count.
                                table = logData.GetStateStatisticsDataTable(HistoryStartTime, HistoryEndTime, number, pagesize, ref total, where);
                                totalpage = (int)Math.Ceiling((double)total / pagesize);
                                if (table != null && table.Rows.Count > 0)
                                {
                                    // The two text columns are added to each page's table so that
                                    // ImportRow carries them into dataop.
                                    table.Columns.Add("status_text", typeof(string));
                                    table.Columns.Add("replied_text", typeof(string));
                                    string[] statusNames = new string[]
                                    {
                                        Config.GetLngFromKey("frmReport.Status0"),
                                        Config.GetLngFromKey("frmReport.Status1"),
                                        Config.GetLngFromKey("frmReport.Status2"),
                                        Config.GetLngFromKey("frmReport.Status3"),
                                        Config.GetLngFromKey("frmReport.Status4")
                                    };
                                    foreach (DataRow row in table.Rows)
                                    {
                                        // Each status value picks one of five localized names by
                                        // index; a replied value above zero maps to Yes, and
                                        // nickname is rewritten as nickname(account).
                                        row["status_text"] = statusNames[CheckData.Check_Long(row["status"])];
                                        row["replied_text"] = CheckData.Check_Int(row["replied"]) > 0 ? Config.GetLngFromKey("frmReport.Yes") : Config.GetLngFromKey("frmReport.No");
                                        row["nickname"] = CheckData.Check_String(row["nickname"]) + "(" + CheckData.Check_String(row["account"]) + ")";
                                        dataop.ImportRow(row);
                                    }
                                }
                                // number is the next page to fetch, and the loop repeats while it
                                // stays within totalpage. With 3 pages, the loop queries pages 1,
                                // 2 and 3 and stops when number reaches 4.
                                number++;
                                if (number <= totalpage)
                                {
                                    next = true;
                                    ExecuteJavascript("exportReportProgress('" + string.Format(Config.GetLngFromKey("frmReport.ExportProgress"), number, totalpage) + "')");
                                }
                            } while (next);
                            // headers maps six of dataop's column names to their sheet titles for
                            // PageSaveToXls.
                            Dictionary<string, string> headers = new Dictionary<string, string>();
                            headers.Add("date", Config.GetLngFromKey("frmReport.ColumnDate"));
                            headers.Add("operator", Config.GetLngFromKey("frmReport.ColumnOperator"));
                            headers.Add("status_text", Config.GetLngFromKey("frmReport.ColumnStatus"));
                            headers.Add("nickname", "nickname");
                            headers.Add("replied_text", Config.GetLngFromKey("frmReport.ColumnReplied"));
                            headers.Add("number", Config.GetLngFromKey("frmReport.ColumnNumber"));
                            bool success = false;
                            if (table != null && table.Rows.Count > 0)
                            {
                                success = NPOIHelper.PageSaveToXls(fileName, dataop, headers);
                            }
                            // The loading overlay is closed before either result message is shown.
                            ExecuteJavascript("closeLoading()");
                            if (success)
                            {
                                ExecuteJavascript("exportSuccess('" + Config.GetLngFromKey("frmReport.ExportSuccess") + "')");
                                SynchCommonData.ReportActionLog(EnumActionModule.tjbb, EnumActionKind.none, EnumActionSub.export, "导出报表", "");
                            }
                            else
                            {
                                ExecuteJavascript("exportFail('" + Config.GetLngFromKey("frmReport.ExportFail") + "')");
                            }
                        }
                        catch (Exception ex)
                        {
                            LogHelper.Log("[导出Excel异常]" + ex.ToString());
                        }
                    }).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("[导出Excel异常]" + ex.ToString());
            }
        }



        /// <summary>
        /// Keeps only the comma-separated parts that parse as integers and rewrites them in
        /// invariant form; for example, " 1, 2,abc,,3" becomes "1,2,3". Null or empty input comes
        /// back unchanged, and input with no valid parts becomes empty, which ExportReport treats
        /// as no status filter.
        /// </summary>
        private static string ToNumberList(string value)
        {
            if (string.IsNullOrEmpty(value))
                return value;
            List<string> items = new List<string>();
            foreach (string s in value.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                long n;
                if (long.TryParse(s.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out n))
                    items.Add(n.ToString(CultureInfo.InvariantCulture));
            }
            return string.Join(",", items);
        }

        /// <summary>
        /// Closing detaches the sync handlers and cancels the download started under the same
        /// frmReport tag, so sync events raised later do not call into this form.
        /// </summary>
        void frmReport_FormClosing(object sender, FormClosingEventArgs e)
        {
            AppGlobal.HistorySyncCompleted -= OnHistorySyncCompleted;
            AppGlobal.HistorySyncFail -= OnHistorySyncFail;
            AppGlobal.HistorySyncProgress -= OnHistorySyncProgress;
            SynchHistoryData.Instance.CancelDownload("frmReport");
        }


        /// <summary>
        /// 当Load事件发生时
        /// </summary>
        /// <param name="e">包含事件数据的 EventArgs </param>
        void frmReport_Load(object sender, EventArgs e)
        {
            // The devtools hot key is registered only when AppGlobal allows it; WndProc then
            // reacts to its message.
            if (AppGlobal.DevToolsEnabled())
            {
                WinAPI.RegisterDevToolsHotKey(this);
            }


        }

        /// <summary>处理窗口中的所有消息 </summary>
        /// <param name="m">Windows Message</param>
        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
            // Matches the message and key id registered in frmReport_Load and opens the browser
            // devtools.
            if (m.Msg == WinAPI.DevToolsMessage && m.WParam.ToInt32() == WinAPI.DevToolsKey)
            {
                Chromium.ShowDevTools();
            }
        }

        /// <summary>
        /// Releases the designer container, if there is one, before the base form disposes.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Backs the page's devToolsEnabled function; it opens devtools directly, without the
        /// AppGlobal check used for the hot key.
        /// </summary>
        void ShowDevToolsFunction(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            Chromium.ShowDevTools();
        }
    }
}
