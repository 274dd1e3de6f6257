/*
 * Handles calls from the report page's script, each taking a JSON string as its first argument.
 * ExportExcel_Execute writes a table the page already holds to an Excel file;
 * StateStatistics_Execute builds a filter, reads state statistics page by page from local history
 * for the range last stored by StartDownLoad, and saves them; ChangeTimeLimit checks a period and
 * starts the history load; ShowDevTools_Execute opens developer tools. Exports ask for a file name
 * on the calling thread, then do the slow work in a thread-pool delegate and report back to the
 * page by running script.
 */
using System;
using System.Data;
using Chromium;
using Newtonsoft.Json;
using System.Threading;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Globalization;
using Chromium.Remote;
using Newtonsoft.Json.Linq;
using Chromium.WebBrowser;
using WCClient.Code;
using System.Linq;
using WCClient.Code.Models;
using WCClient.Code.Common;
using WCClient.Code.Data.History;
using Chromium.Remote.Event;
using Chromium.Event;

namespace WCClient.Forms
{
    public partial class frmReport
    {
        /// <summary>
        /// 导出表格数据
        /// </summary>
        void ExportExcel_Execute(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                // Missing arguments, unparsable JSON or a missing table or name key end the call
                // without any message to the page.
                if (e.Arguments == null || e.Arguments.Length == 0)
                    return;

                JObject json = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                if (json == null || json[StringsHelper.Trans(37170)] == null || json[StringsHelper.Trans(360)] == null)
                    return;

                string tableJson = json[StringsHelper.Trans(37170)].ToString();
                string name = json[StringsHelper.Trans(360)].ToString();

                SaveFileDialog excelFile = new SaveFileDialog();
                excelFile.Filter = FilterTexts.ExcelFilter;
                excelFile.FileName = name + StringsHelper.Trans(37184);
                // The dialog runs before any background work, so cancelling it ends the export
                // with nothing written.
                if (excelFile.ShowDialog() != DialogResult.OK)
                    return;
                string filename = excelFile.FileName;

                // Delegate BeginInvoke runs the lambda on a thread-pool thread; only the two
                // captured strings are used there.
                new Action(() =>
                {
                    try
                    {
                        DataTable table = JsonConvert.DeserializeObject<DataTable>(tableJson);
                        bool success = NPOIHelper.DataTableToExcel(table, filename, true);
                        // If the form was closed while the file was written, the result is
                        // dropped, because the form's BeginInvoke needs a live handle.
                        if (!this.IsHandleCreated || this.IsDisposed)
                            return;

                        // The result script and the action log run back on the UI thread.
                        this.BeginInvoke(new Action(() =>
                        {
                            if (success)
                            {
                                this.ExecuteJavascript(StringsHelper.Trans(383310) + ExportTexts.ExportSucceeded + StringsHelper.Trans(8428));
                                SynchCommonData.ReportActionLog(EnumActionModule.tjbb, EnumActionKind.none, EnumActionSub.export, StringsHelper.Trans(383364), "");
                            }
                            else
                                this.ExecuteJavascript(StringsHelper.Trans(383382) + ExportTexts.ExportFailed + StringsHelper.Trans(8428));
                        }));
                    }
                    catch (Exception ex)
                    {
                        // Errors during conversion or writing are only logged; the page gets no
                        // result message.
                        LogHelper.Log(StringsHelper.Trans(37196) + ex.ToString());
                    }
                }).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.Log(StringsHelper.Trans(37196) + ex.ToString());
            }
        }

        /// <summary>
        /// 客服绩效统计
        /// </summary>
        void StateStatistics_Execute(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments == null || e.Arguments.Length == 0)
                    return;

                JObject json = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                if (json == null || json[StringsHelper.Trans(360)] == null)
                    return;

                string name = json[StringsHelper.Trans(360)].ToString();

                // Operator ids, group ids and states arrive as comma-separated lists; an empty
                // list adds no filter of that kind.
                string firstchatoid = CheckData.Check_String(json[StringsHelper.Trans(37242)]);
                string firstchatgid = CheckData.Check_String(json[StringsHelper.Trans(37270)]);
                string status = CheckData.Check_String(json[StringsHelper.Trans(24690)]);
                // Each state entry is trimmed and kept only if it parses as a whole number, then
                // rejoined in invariant form: "1, x,3" becomes "1,3". The result is the only form
                // of the state list placed into the filter text.
                if (!string.IsNullOrEmpty(status))
                {
                    List<string> states = new List<string>();
                    foreach (string s in status.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        long state;
                        if (long.TryParse(s.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out state))
                            states.Add(state.ToString(CultureInfo.InvariantCulture));
                    }
                    status = string.Join(",", states);
                }

                // number is the 1-based page index. The first estimate comes from the page's
                // record count: 45 records with page size 20 gives ceiling(2.25) = 3 pages.
                int number = 1;
                int pagesize = CheckData.Check_Int(json[StringsHelper.Trans(37298)]);
                int recordCount = CheckData.Check_Int(json[StringsHelper.Trans(37318)]);
                int totalpage = (int)Math.Ceiling((double)recordCount / (double)pagesize);

                var excelFile = new SaveFileDialog();
                excelFile.Filter = FilterTexts.ExcelFilter;
                excelFile.FileName = name + StringsHelper.Trans(37184);
                if (excelFile.ShowDialog() != DialogResult.OK)
                    return;

                this.ExecuteJavascript(StringsHelper.Trans(37338) + string.Format(ProgressTexts.PageProgress, 1, totalpage) + StringsHelper.Trans(8428));
                string filename = excelFile.FileName;

                // dataop collects rows from every page; ImportRow fills the values of columns
                // whose names match these eight.
                DataTable dataop = new DataTable();
                dataop.Columns.Add(StringsHelper.Trans(37386), typeof(string));
                dataop.Columns.Add(StringsHelper.Trans(37414), typeof(string));
                dataop.Columns.Add(StringsHelper.Trans(24690), typeof(string));
                dataop.Columns.Add(StringsHelper.Trans(15418), typeof(string));
                dataop.Columns.Add(StringsHelper.Trans(37432), typeof(string));
                dataop.Columns.Add(StringsHelper.Trans(37448), typeof(string));
                dataop.Columns.Add(StringsHelper.Trans(37468), typeof(string));
                dataop.Columns.Add(StringsHelper.Trans(37490), typeof(string));

                new Action(() =>
                {
                    try
                    {
                        // The thread-pool thread takes its UI culture from the saved language
                        // setting, so state names and progress texts come out in that language.
                        Thread.CurrentThread.CurrentUICulture = new CultureInfo(Config.GetLngFromKey(Properties.Settings.Default.Language));

                        int count = 0;
                        bool hasMore = true;
                        DataTable table = null;
                        HOperatorLogData logData = new HOperatorLogData();

                        do
                        {
                            // hasMore is cleared at the top of each pass and set again only when
                            // another page remains.
                            hasMore = false;
                            string where = string.Empty;
                            List<string> names = new List<string>();

                            // Operator ids are turned into names from the operator cache; ids not
                            // found there are skipped. Each name is placed between two translated
                            // fragments.
                            if (!string.IsNullOrEmpty(firstchatoid))
                            {
                                string[] ids = firstchatoid.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                                List<SimpleOperatorItem> ops = OperatorCacheManager.GetOperators();
                                foreach (string s in ids)
                                {
                                    SimpleOperatorItem op = ops.FirstOrDefault(o => o.operatorid == CheckData.Check_Long(s));
                                    if (op != null)
                                        names.Add(StringsHelper.Trans(221536) + op.operatorname + StringsHelper.Trans(584));
                                }
                            }

                            // A group id adds every cached operator of that group, so an operator
                            // chosen directly and through a group is listed twice.
                            if (!string.IsNullOrEmpty(firstchatgid))
                            {
                                string[] ids = firstchatgid.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                                List<SimpleOperatorItem> ops = OperatorCacheManager.GetOperators();
                                foreach (string s in ids)
                                {
                                    List<SimpleOperatorItem> groupOps = ops.FindAll(o => o.groupid == CheckData.Check_Long(s));
                                    foreach (SimpleOperatorItem op in groupOps)
                                        names.Add(StringsHelper.Trans(221536) + op.operatorname + StringsHelper.Trans(584));
                                }
                            }

                            if (names.Count > 0)
                                where = StringsHelper.Trans(640) + string.Join(StringsHelper.Trans(14566), names) + StringsHelper.Trans(19966);

                            // The state clause is either the whole filter or appended after the
                            // name clause.
                            if (!string.IsNullOrEmpty(status))
                                where = string.IsNullOrEmpty(where)
                                    ? StringsHelper.Trans(383468) + status + StringsHelper.Trans(20086)
                                    : where + StringsHelper.Trans(383432) + status + StringsHelper.Trans(20086);

                            // count is set by the call to the total number of matching rows, and
                            // totalpage is recomputed from it, so the loop follows the stored data
                            // rather than the page's record count.
                            table = logData.GetStateStatisticsDataTable(this.HistoryStartTime, this.HistoryEndTime, number, pagesize, ref count, where);
                            totalpage = (int)Math.Ceiling((double)count / (double)pagesize);

                            if (table != null && table.Rows.Count > 0)
                            {
                                table.Columns.Add(StringsHelper.Trans(37448), typeof(string));
                                table.Columns.Add(StringsHelper.Trans(37468), typeof(string));

                                string[] stateNames = new string[] { StateTexts.State0, StateTexts.State1, StateTexts.State2, StateTexts.State3, StateTexts.State4 };
                                foreach (DataRow row in table.Rows)
                                {
                                    // The state number picks one of five localized names: state 2
                                    // gives StateTexts.State2.
                                    row[StringsHelper.Trans(37448)] = stateNames[CheckData.Check_Long(row[StringsHelper.Trans(24690)])];
                                    // Any positive value in that column gives Yes; zero, negative
                                    // or unparsable gives No.
                                    row[StringsHelper.Trans(37468)] = CheckData.Check_Int(row[StringsHelper.Trans(37432)]) > 0 ? StateTexts.Yes : StateTexts.No;
                                    // The value of another column is appended to this one between
                                    // two translated fragments.
                                    row[StringsHelper.Trans(15418)] = CheckData.Check_String(row[StringsHelper.Trans(15418)]) + StringsHelper.Trans(640) + CheckData.Check_String(row[StringsHelper.Trans(207372)]) + StringsHelper.Trans(19966);
                                    dataop.ImportRow(row);
                                }
                            }

                            // With count 45 and page size 20, totalpage is 3; after page 3, number
                            // becomes 4, which is greater than 3, and the loop ends.
                            number++;
                            if (!(number > totalpage))
                            {
                                hasMore = true;
                                this.ExecuteJavascript(StringsHelper.Trans(383494) + string.Format(ProgressTexts.PageProgress, number, totalpage) + StringsHelper.Trans(8428));
                            }
                        } while (hasMore);

                        // Keys are column names and values are the titles shown; one key uses its
                        // own translated name as title.
                        Dictionary<string, string> headers = new Dictionary<string, string>();
                        headers.Add(StringsHelper.Trans(37386), ColumnTexts.Column1);
                        headers.Add(StringsHelper.Trans(37414), ColumnTexts.Column2);
                        headers.Add(StringsHelper.Trans(37448), ColumnTexts.Column3);
                        headers.Add(StringsHelper.Trans(383552), StringsHelper.Trans(383552));
                        headers.Add(StringsHelper.Trans(37468), ColumnTexts.Column4);
                        headers.Add(StringsHelper.Trans(37490), ColumnTexts.Column5);

                        bool saved = false;
                        // The check reads table, which holds the last page fetched, while dataop
                        // holds the rows of all pages.
                        if (table != null && table.Rows.Count > 0)
                            saved = NPOIHelper.PageSaveToXls(filename, dataop, headers);

                        // This fixed script runs first on both outcomes, before the success or
                        // failure message.
                        this.ExecuteJavascript(StringsHelper.Trans(383560));
                        if (saved)
                        {
                            this.ExecuteJavascript(StringsHelper.Trans(383310) + ExportTexts.ExportSucceeded + StringsHelper.Trans(8428));
                            SynchCommonData.ReportActionLog(EnumActionModule.tjbb, EnumActionKind.none, EnumActionSub.export, StringsHelper.Trans(383364), "");
                        }
                        else
                        {
                            this.ExecuteJavascript(StringsHelper.Trans(383382) + ExportTexts.ExportFailed + StringsHelper.Trans(8428));
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure in the loop or while saving is only logged; the page gets no
                        // result message.
                        LogHelper.Log(StringsHelper.Trans(37196) + ex.ToString());
                    }
                }).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.Log(StringsHelper.Trans(37196) + ex.ToString());
            }
        }

        /// <summary>
        /// 取消时间限制
        /// </summary>
        void ChangeTimeLimit(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments == null || e.Arguments.Length == 0)
                    return;

                JObject json = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                if (json != null)
                {
                    DateTime beginTime = DateTime.MinValue;
                    DateTime endTime = DateTime.MinValue;
                    // VerifyDateTime already showed the limit message for ranges over 90 days, so
                    // the call just stops.
                    if (!VerifyDateTime(json, ref beginTime, ref endTime))
                        return;

                    // The request's callback script replaces the previous one before
                    // StartDownLoad, so every answer for this request, whether immediate, failed
                    // or completed, runs this script.
                    this.CallBackJS = json[StringsHelper.Trans(37684)].ToString();

                    StartDownLoad(beginTime, endTime);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log(StringsHelper.Trans(37704) + ex.ToString());
            }
        }

        /// <summary>
        /// 打开开发者调试工具
        /// </summary>
        void ShowDevTools_Execute(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            // Page script can open the developer tools directly through this handler.
            this.ShowDevTools();
        }
    }
}
