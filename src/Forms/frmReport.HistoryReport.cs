/*
 * Serves the history report page shown in the embedded browser, and exports its data to Excel.
 * When the main frame finishes loading, the page receives user, configuration and cached lookup
 * data. A report request turns its time range into a history download, then runs the page's
 * callback script when the download ends. Each export first shows a save dialog on the calling
 * thread, then writes the workbook on a worker thread. The worker posts success or error tips back
 * to the page. The last requested range stays in fields, so a repeat request for an unchanged,
 * successful range skips the download, and the paged export reads that same range.
 */
using Chromium.Event;
using Chromium.Remote.Event;
using Net.HtmlUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.Data.History;
using WCClient.Code.Models;

namespace WCClient.Forms
{
    /// <summary>
    /// A browser-hosted report window that handles the page's script calls, runs history downloads
    /// and does the exports.
    /// </summary>
    public class frmReport : WinFormium
    {
        private IContainer components = null;
        /// <summary>
        /// Script text from the "callback" field of the last report request, run verbatim when that
        /// request's download finishes, fails or is skipped.
        /// </summary>
        private string CallBackJS;

        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);

            // The check runs after base processing, and only a message whose type and WParam both
            // match these constants opens the developer tools.
            if (m.Msg == FormInject.Hook.Const.WM_SHOWWINDOW && m.WParam.ToInt32() == FormInject.Hook.Const.HOTKEY_ID)
            {
                Chromium.ShowDevTools(null);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(916, 799);
            this.Margin = new Padding(2);
            this.Name = "frmReport";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "frmReport";
            this.WindowState = FormWindowState.Maximized;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmReport_FormClosing);
            this.Load += new System.EventHandler(this.frmReport_Load);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// The hotkey is registered only when developer tools are enabled, so otherwise the WndProc
        /// branch is not reached through it.
        /// </summary>
        private void frmReport_Load(object sender, EventArgs e)
        {
            if (!AppGlobal.DevToolsEnabled())
                return;
            FormInject.Hook.Const.RegisterHotKey(this);
        }

        private void LoadHandler_OnLoadEnd(object sender, CfxOnLoadEndEventArgs e)
        {
            try
            {
                // Subframes also raise load-end events; only the main frame's load sends the init
                // payload, so initUI runs once per page load.
                if (!e.Frame.IsMain)
                    return;
                var jsondata = new JObject();
                jsondata.Add("title", Code.Common.AppInfo.AppTitle);
                jsondata.Add("operatorid", Config.OperatorID);
                jsondata.Add("operatorname", Config.OperatorName);
                jsondata.Add("groupid", Config.GroupID);
                jsondata.Add("serveruri", Config.ServerURL);
                jsondata.Add("savuri", Config.UploadURL);
                jsondata.Add("faceuri", Config.FaceURL);
                jsondata.Add("avataruri", Config.AvatarURL);
                jsondata.Add("Avatar", WCClient.Code.Config.Avatar);
                // Role and status lists come from the local caches under keys built by string
                // concatenation, e.g. role id 3 gives "_role3", and the status key is "_status4".
                RoleItem rinfo = OperatorCacheManager.GetCacheModel<RoleItem>("_role" + Config.RoleID, "");
                // A missing cached role yields an empty role name instead of a lookup on null.
                jsondata.Add("rolename", rinfo == null ? "" : PermissionHelper.GetOperatorPermissionString(rinfo.permission));
                jsondata.Add("permission", PermissionHelper.GetAccountPermissionString(Config.AccountPermission));
                List<DictionaryItem> list = SettingCacheManager.GetCacheList<DictionaryItem>("_status" + 4, "");
                jsondata.Add("status", JToken.FromObject(list));
                // Group and operator lists are sent as JSON null when the cache returns null, so
                // the page must accept a missing list.
                List<OperatorGroupItem> group = OperatorCacheManager.GetCacheList<OperatorGroupItem>(null, "");
                jsondata.Add("groupdata", group == null ? null : JToken.FromObject(group));
                List<SimpleOperatorItem> operators = OperatorCacheManager.GetOperators();
                jsondata.Add("operators", operators == null ? null : JToken.FromObject(operators));
                // The payload is serialized on one line and placed as a literal argument inside
                // the initUI call.
                ExecuteJavascript("initUI(" + JsonConvert.SerializeObject(jsondata, Formatting.None) + ")");
            }
            catch (Exception ex)
            {
                // Any failure while building the payload is only logged, so the page then gets no
                // initUI call.
                LogHelper.Log("initUI问题: " + ex.ToString());
            }
        }

        /// <summary>
        /// The history events are static on AppGlobal, so the handlers must come off when the form
        /// closes. The download started under the "frmReport" name is cancelled too.
        /// </summary>
        private void frmReport_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
            AppGlobal.HistorySyncCompleted -= SynchHistoryData_SyncCompleted;
            AppGlobal.HistorySyncFail -= SynchHistoryData_SyncFail;
            AppGlobal.HistorySyncProgress -= SynchHistoryData_SyncProgress;
            SynchHistoryData.Instance.CancelDownload("frmReport");
        }

        #region JS回调

        private void ShowDevTools_Click(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            ShowDevTools(null);
        }

        /// <summary>
        /// The page passes a JSON string whose "data" holds the table rows and whose "filename" is
        /// the suggested name. When either is missing, or the user cancels the dialog, nothing is
        /// exported and the page gets no tip.
        /// </summary>
        private void ExportData(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    ExportFile mm = new ExportFile();
                    mm.chr = this;
                    JObject args = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    //检查传入的参数是否完整
                    if (args == null || args["data"] == null || args["filename"] == null)
                    {
                        return;
                    }
                    mm.json = args["data"].ToString();
                    string filename = args["filename"].ToString();
                    SaveFileDialog saveFileDialog = new SaveFileDialog();
                    saveFileDialog.Filter = "Excel文件(*.xls)|*.xls";
                    // The ".xls" extension is added to the page's name, so "report" is offered as
                    // "report.xls".
                    saveFileDialog.FileName = filename + ".xls";

                    bool b = (saveFileDialog.ShowDialog() == DialogResult.OK);
                    if (!b)
                    {
                        return;
                    }
                    mm.filename = saveFileDialog.FileName;

                    #region 组装数据并导出数据

                    // The dialog must finish on this thread first. The write then runs through the
                    // delegate's asynchronous BeginInvoke, so this handler returns before the
                    // workbook is written.
                    new Action(mm.DoExport).BeginInvoke(null, null);

                    #endregion
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("导出当前报告数据出错: " + ex.ToString());
            }
        }

        /// <summary>
        /// Holds one export job's inputs so that its DoExport method can run off the UI thread with
        /// no other arguments.
        /// </summary>
        private class ExportFile
        {
            public void DoExport()
            {
                try
                {
                    //创建参数数据集并导出
                    DataTable args = null;
                    // The JSON rows become a DataTable, with columns taken from the object
                    // properties, before it is written to the chosen path.
                    args = JsonConvert.DeserializeObject<DataTable>(json);

                    bool success = NPOIHelper.DataTableToExcel(args, filename, true);
                    // The result is only reported while the form still has a live handle, because
                    // the form's BeginInvoke needs a handle to post to.
                    if (!chr.IsHandleCreated || chr.IsDisposed)
                        return;

                    //回调JS，响应完成请求，导出结束
                    chr.BeginInvoke(new Action(() =>
                    {
                        //11001094,数据导出成功
                        //11001095,数据导出失败
                        if (success)
                        {
                            // On success the page shows the localized success tip, and the export
                            // is recorded in the action log under the report module.
                            chr.ExecuteJavascript("Tip.show('" + Config.GetLngFromKey("AllMessage_11001094") + "','success')");
                            SynchCommonData.ReportActionLog(EnumActionModule.tjbb, EnumActionKind.none, EnumActionSub.export
                                , "Report_ExportOperatorData", "");//导出
                        }
                        else
                        {
                            // A failed write only shows the localized error tip and adds no action
                            // log entry.
                            chr.ExecuteJavascript("Tip.show('" + Config.GetLngFromKey("AllMessage_11001095") + "','error')");
                        }
                    }));
                }
                catch (Exception ex)
                {
                    LogHelper.Log("导出当前报告数据出错: " + ex.ToString());
                }
            }
            /// <summary>
            /// Row data as the page sent it, a JSON array string that DoExport turns into a
            /// DataTable.
            /// </summary>
            public string json = "";
            /// <summary>
            /// The form that receives the result tips, used both to check its handle and to marshal
            /// back to the UI thread.
            /// </summary>
            public frmReport chr = null;
            /// <summary>
            /// Full path picked in the save dialog.
            /// </summary>
            public string filename = "";
        }
        #endregion
        #region 获取id进行查询
        /// <summary>
        /// Export job for the operator status report. It queries page by page for the stored time
        /// range and the page's filters, collects the rows and writes them to one workbook.
        /// </summary>
        private class dataop1
        {
            public void deal()
            {
                try
                {
                    // The worker thread gets its own UI culture, built from the name that the
                    // language setting maps to, so text it looks up follows the app language.
                    System.Threading.Thread.CurrentThread.CurrentUICulture = new CultureInfo(Config.GetLngFromKey(Properties.Settings.Default.Language));
                    int totalrecord = 0;
                    bool isSearch = true;
                    DataTable dataTable = null;
                    HOperatorLogData HOperatorLogDataOp = new HOperatorLogData();
                    //循环查询
                    do
                    {
                        // The flag is cleared at the start of each pass and set again only when
                        // another page remains.
                        isSearch = false;
                        List<string> lstOID = new List<string>();
                        var lstOIDString = string.Empty;
                        // Operator ids arrive as a comma-separated string. Each id that matches a
                        // cached operator adds that name in brackets, and unknown ids are skipped,
                        // so "3,99" with no operator 99 yields one name.
                        if (!string.IsNullOrEmpty(this.firstchatoid))
                        {
                            var oidarr = this.firstchatoid.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                            var operators = OperatorCacheManager.GetOperators();
                            foreach (var s in oidarr)
                            {
                                var op = operators.FirstOrDefault(o => o.operatorid == Code.Common.CheckData.Check_Long(s));
                                if (op != null) lstOID.Add("[" + op.operatorname + "]");
                            }
                        }
                        // Group ids add every cached operator in each listed group. An operator
                        // listed by id and also by group appears twice in the filter.
                        if (!string.IsNullOrEmpty(this.firstchatgid))
                        {
                            var gidarr = this.firstchatgid.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                            var operators = OperatorCacheManager.GetOperators();
                            foreach (var s in gidarr)
                            {
                                var ops = operators.FindAll(op => op.groupid == Code.Common.CheckData.Check_Long(s));
                                foreach (var op in ops)
                                {
                                    lstOID.Add("[" + op.operatorname + "]");
                                }
                            }
                        }
                        if (lstOID.Count > 0)
                        {
                            // The bracketed names are joined with commas and wrapped in the marker
                            // text the query method takes as its filter string.
                            lstOIDString = " 1.1.1=" + string.Join(",", lstOID) + "   1.1.0 ";
                        }
                        if (!string.IsNullOrEmpty(this.status))
                        {
                            // The status filter either stands alone or is added after the operator
                            // filter, with its own marker text.
                            lstOIDString = string.IsNullOrEmpty(lstOIDString) ? " 1.2.1=" + status + "   1.2.0 "
                                : (lstOIDString + " 1.2.0   1.2.1=" + status + "   1.2.0 ");
                        }
                        //执行查询
                        dataTable = HOperatorLogDataOp.GetStateStatisticsDataTable(this.chr.HistoryStartTime, this.chr.HistoryEndTime, number, pagesize, ref totalrecord, lstOIDString);
                        //计算总页数
                        this.totalpage = (int)Math.Ceiling((double)totalrecord / pagesize);
                        // Only pages that return rows get the extra columns and are copied into
                        // the collected table.
                        if (dataTable != null && dataTable.Rows.Count > 0)
                        {
                            dataTable.Columns.Add("stateStr", typeof(string));
                            dataTable.Columns.Add("dur", typeof(string));
                            //客服状态转换成语言
                            string[] state = new string[] { Config.GetLngFromKey("HistoryStatus_Line_online"), Config.GetLngFromKey("HistoryStatus_Line_leave"), Config.GetLngFromKey("HistoryStatus_Line_busy"), Config.GetLngFromKey("HistoryStatus_Line_firstoff"), Config.GetLngFromKey("HistoryStatus_Line_secondoff") };

                            foreach (DataRow dr in dataTable.Rows)
                            {
                                // The numeric state indexes the five labels in the order they are
                                // built, so a state of 2 takes the HistoryStatus_Line_busy text.
                                dr["stateStr"] = state[Code.Common.CheckData.Check_Long(dr["state"])];
                                // A positive end time marks a finished state and picks the
                                // HistoryStatus_Dur_End text; zero or an empty value picks
                                // HistoryStatus_Dur_Now.
                                dr["dur"] = Code.Common.CheckData.Check_Int(dr["endtime"]) > 0 ? Config.GetLngFromKey("HistoryStatus_Dur_End") : Config.GetLngFromKey("HistoryStatus_Dur_Now");
                                // The state time is appended to the online time inside marker
                                // text, so both values end up in one exported cell.
                                dr["onlinetime"] = CheckData.Check_String(dr["onlinetime"]) + " 1.1.1=" + CheckData.Check_String(dr["statetime"]) + "   1.1.0 ";
                                //添加进查询结果中
                                dataop.ImportRow(dr);
                            }
                        }

                        //判断是否需要继续
                        number += 1;
                        // The page number moves forward after each query. With 250 records and a
                        // page size of 100, totalpage is 3: pages 1, 2 and 3 are queried, and
                        // number reaches 4 and ends the loop.
                        if (number <= totalpage)
                        {
                            isSearch = true;
                            // Before each following page the page shows a progress tip with the
                            // current and total page numbers, e.g. 2 of 3.
                            chr.ExecuteJavascript("Tip.show('" + string.Format(Config.GetLngFromKey("Tip_SearchingReport"), number, totalpage) + "')");
                        }
                    } while (isSearch);

                    // Maps collected column names to the header text for the workbook. The online
                    // time column gets the literal "begintime" header.
                    Dictionary<string, string> titles = new Dictionary<string, string>();
                    titles.Add("operatorname", HXCFWin.StateStatistics.StateStatisticsForm.OperatorName);
                    titles.Add("groupname", HXCFWin.StateStatistics.StateStatisticsForm.GroupName);
                    titles.Add("stateStr", HXCFWin.StateStatistics.StateStatisticsForm.StateStr);
                    titles.Add("onlinetime", "begintime");
                    titles.Add("dur", HXCFWin.StateStatistics.StateStatisticsForm.Dur);
                    titles.Add("lastbegintime", HXCFWin.StateStatistics.StateStatisticsForm.LastBeginTime);

                    //导出数据
                    bool haData = false;
                    if (dataTable != null && dataTable.Rows.Count > 0)
                    {
                        // The collected rows from every page are written under the mapped headers.
                        // haData stays false, giving the error tip, when the table from the last
                        // query is null or empty.
                        haData = NPOIHelper.PageSaveToXls(filename, dataop, titles);
                    }
                    chr.ExecuteJavascript("Tip_SearchReportFinished");
                    //回调JS，响应完成请求
                    if (haData)
                    {
                        // Same result tips and action log entry as the single-table export. Here
                        // the scripts are run directly from the worker thread.
                        chr.ExecuteJavascript("Tip.show('" + Config.GetLngFromKey("AllMessage_11001094") + "','success')");
                        SynchCommonData.ReportActionLog(EnumActionModule.tjbb, EnumActionKind.none, EnumActionSub.export
                            , "Report_ExportOperatorData", "");//导出
                    }
                    else
                    {
                        chr.ExecuteJavascript("Tip.show('" + Config.GetLngFromKey("AllMessage_11001095") + "','error')");
                    }
                }
                catch (Exception ex)
                {
                    // Query or write failures are only logged, so the page gets no result tip for
                    // them.
                    LogHelper.Log("导出当前报告数据出错: " + ex.ToString());
                }
            }
            /// <summary>
            /// Starts at 1 and is set by GetData. The loop in deal advances it after each query.
            /// </summary>
            public int number;//当前页
            public int pagesize;
            /// <summary>
            /// GetData first sets this from the page's record count, and each query in deal resets
            /// it from the server's total.
            /// </summary>
            public int totalpage;
            /// <summary>
            /// Accumulates rows from every queried page. GetData fixes its columns before deal
            /// starts.
            /// </summary>
            public DataTable dataop;
            public string firstchatoid;
            public string firstchatgid;
            public string status;
            public frmReport chr = null;
            public string filename = "";
        }

        /// <summary>
        /// Starts a paged status export. The page's JSON must contain "filename", and it may also
        /// give operator ids, group ids, a state, the page size and the record count. A cancelled
        /// dialog returns before any tip or query.
        /// </summary>
        private void GetData(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    dataop1 dop = new dataop1();
                    dop.chr = this;
                    JObject parm = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (parm == null || parm["filename"] == null)
                    {
                        return;
                    }
                    string filename = parm["filename"].ToString();
                    dop.firstchatoid = CheckData.Check_String(parm["firstchatoid"]);
                    dop.firstchatgid = CheckData.Check_String(parm["firstchatgid"]);
                    dop.status = CheckData.Check_String(parm["state"]);
                    dop.number = 1;
                    dop.pagesize = CheckData.Check_Int(parm["pagesize"]);
                    int totalrecord = CheckData.Check_Int(parm["totalrecord"]);
                    // This estimate only feeds the first progress tip. For example, 45 records at
                    // page size 20 give 3 pages.
                    dop.totalpage = (int)Math.Ceiling((double)totalrecord / dop.pagesize);
                    SaveFileDialog saveFileDialog = new SaveFileDialog();
                    saveFileDialog.Filter = "Excel文件(*.xls)|*.xls";
                    saveFileDialog.FileName = filename + ".xls";

                    if (saveFileDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                    {
                        return;
                    }
                    // The first tip is shown here on the UI thread, before the worker starts.
                    this.ExecuteJavascript("Tip.show('" + string.Format(Config.GetLngFromKey("Tip_SearchingReport"), 1
                        , dop.totalpage) + "')");
                    dop.filename = saveFileDialog.FileName;
                    // Column names fixed here decide which fields of each queried row are kept in
                    // the exported table.
                    dop.dataop = new System.Data.DataTable();
                    dop.dataop.Columns.Add(new DataColumn("operatorname", typeof(System.String)));
                    dop.dataop.Columns.Add(new DataColumn("groupname", typeof(System.String)));
                    dop.dataop.Columns.Add(new DataColumn("state", typeof(System.String)));
                    dop.dataop.Columns.Add(new DataColumn("onlinetime", typeof(System.String)));
                    dop.dataop.Columns.Add(new DataColumn("endtime", typeof(System.String)));
                    dop.dataop.Columns.Add(new DataColumn("stateStr", typeof(System.String)));
                    dop.dataop.Columns.Add(new DataColumn("dur", typeof(System.String)));
                    dop.dataop.Columns.Add(new DataColumn("lastbegintime", typeof(System.String)));
                    // The page queries and the workbook write run on a worker thread so the window
                    // stays responsive.
                    new Action(dop.deal).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("导出当前报告数据出错: " + ex.ToString());
            }
        }
        #endregion


        /// <summary>
        /// 设置默认查询时间范围及前端时间范围
        /// </summary>
        /// <param name="data"></param>
        /// <param name="beginTime"></param>
        /// <param name="endTime"></param>
        /// <returns>false-查询时间跨度超过90天</returns>
        public bool VerifyDateTime(JObject data, ref DateTime beginTime, ref DateTime endTime)
        {
            //组装查询条件
            int timetype = CheckData.Check_Int(data["HistoryList_TimeType"]);
            DateTime now = DateTime.Now;

            // By default the range runs from today's midnight to the current moment. Time types 1
            // and any unlisted value keep this range.
            beginTime = new DateTime(now.Year, now.Month, now.Day, 0, 0, 0);
            endTime = DateTime.Now;
            switch (timetype)
            {
                case 0: //自定义
                    beginTime = CheckData.Check_DateTime(data["HistoryList_BeginTime"]);
                    endTime = CheckData.Check_DateTime(data["HistoryList_EndTime"]);
                    // A custom range with a missing or unparsable end, or an end before its begin,
                    // quietly becomes all of today, 00:00:00 to 23:59:59, and still counts as
                    // valid.
                    if (beginTime == DateTime.MinValue || endTime == DateTime.MinValue || endTime < beginTime)
                    {
                        beginTime = new DateTime(now.Year, now.Month, now.Day, 0, 0, 0);
                        endTime = new DateTime(now.Year, now.Month, now.Day, 23, 59, 59);
                        break;
                    }
                    //最大查询时间跨度为3个月
                    if ((endTime - beginTime).TotalDays > 90)
                    {
                        // Spans over 90 days show a tip and return false, so callers skip the
                        // query. Exactly 90 days passes, 90.5 does not.
                        Chromium.ExecuteJavascript("Tip.show('" + Config.GetLngFromKey("Report_DateRangeInvaild") + "')");
                        return false;
                    }
                    break;
                case 2: //昨天
                    beginTime = beginTime.AddDays(-1);
                    // Yesterday runs from yesterday's midnight to one second before today's
                    // midnight.
                    endTime = beginTime.AddDays(1).AddSeconds(-1);
                    break;
                // Begin moves back seven days from today's midnight while end stays at now, so the
                // range covers today plus the seven days before it.
                case 3: //最近七天
                    beginTime = beginTime.AddDays(-7);
                    break;
                // The same pattern with 30 days back from today's midnight.
                case 4: //最近三十天
                    beginTime = beginTime.AddDays(-30);
                    break;
                default:
                    break;
            }
            return true;
        }


        #region 构造对话历史报表
        /// <summary>
        /// Turns the page's report request into a history download. Ranges that are invalid or too
        /// long return after VerifyDateTime shows its tip, and the callback script is not run.
        /// </summary>
        private void BuildHistoryReport_Click(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments == null || e.Arguments.Length == 0)
                    return;
                JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                if (data == null)
                    return;
                DateTime beginTime = DateTime.MinValue;
                DateTime endTime = DateTime.MinValue;
                if (!VerifyDateTime(data, ref beginTime, ref endTime))
                {
                    return;
                }

                // The callback is stored before the download starts because the sync handlers run
                // it later, possibly after this method has returned.
                this.CallBackJS = data["callback"].ToString();

                //根据条件查询
                this.StartDownLoad(beginTime, endTime);
            }
            catch (Exception ex)
            {
                LogHelper.Log("构造报告出错: " + ex.ToString());
            }
        }
        /// <summary>
        /// The last requested range. The paged export reads it as its query range, and
        /// StartDownLoad compares against it to skip repeat downloads.
        /// </summary>
        private DateTime HistoryStartTime = DateTime.MinValue;
        private DateTime HistoryEndTime = DateTime.MinValue;
        /// <summary>
        /// Set when a download failed or was not started, so the next request for the same range
        /// downloads again rather than reusing the range.
        /// </summary>
        private bool historySyncFailed = false;
        public void StartDownLoad(DateTime begin, DateTime end)
        {
            //与上次的搜索条件相同则认为不须要重新搜索
            if (HistoryStartTime == begin && HistoryEndTime == end && !historySyncFailed)
            {
                //回调JS
                Chromium.ExecuteJavascript(CallBackJS);
                return;
            }
            // The range is stored before the download starts, so the paged export uses it even if
            // the download fails.
            HistoryStartTime = begin;
            HistoryEndTime = end;
            historySyncFailed = false;
            // Handlers are removed before they may be added again below. Without this, repeat
            // requests would stack subscriptions and run the callback once for each.
            AppGlobal.HistorySyncCompleted -= new HistorySyncCompletedHandler(SynchHistoryData_SyncCompleted);
            AppGlobal.HistorySyncFail -= new HistorySyncFailHandler(SynchHistoryData_SyncFail);
            AppGlobal.HistorySyncProgress -= new HistorySyncProgressHandler(SynchHistoryData_SyncProgress);
            // Start returns false when no download proceeds. Then no events are awaited and the
            // callback runs at once.
            bool needSearch = SynchHistoryData.Start(begin, end, "frmReport");
            if (needSearch)
            {
                AppGlobal.HistorySyncCompleted += new HistorySyncCompletedHandler(SynchHistoryData_SyncCompleted);
                AppGlobal.HistorySyncFail += new HistorySyncFailHandler(SynchHistoryData_SyncFail);
                AppGlobal.HistorySyncProgress += new HistorySyncProgressHandler(SynchHistoryData_SyncProgress);
            }
            else
            {
                // Marking the range as failed here means the next identical request tries the
                // download again.
                historySyncFailed = true;
                Chromium.ExecuteJavascript(CallBackJS);
            }
        }
        /// <summary>
        /// Runs the stored callback so the page can read the downloaded history.
        /// </summary>
        void SynchHistoryData_SyncCompleted()
        {
            Chromium.ExecuteJavascript(CallBackJS);
        }

        void SynchHistoryData_SyncFail(object sender)
        {
            // The range is kept for the export, but a repeat request for it downloads again.
            historySyncFailed = true;
            Chromium.ExecuteJavascript(CallBackJS);
        }

        /// <summary>
        /// Progress messages are inserted into a Tip.show call as they arrive.
        /// </summary>
        void SynchHistoryData_SyncProgress(int number, string msg)
        {
            Chromium.ExecuteJavascript("Tip.show('" + msg + "')");
        }
        #endregion

    }
}
