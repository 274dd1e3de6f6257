/*
 * Exports battle history between two times to a spreadsheet file on a background task and reports
 * the outcome to the page. ExportHistoryData fetches a table of history rows, adds nine display
 * columns, and fills them row by row from the source columns. It then hands the table and a
 * key-to-header map to NPOIHelper.PageSaveToXls and shows the result through a JavaScript ShowMsg
 * call run on the host form's thread.
 */
using Chromium;
using Chromium.WebBrowser;
using System;
using System.Collections.Generic;
using WCClient.Code.Common;
using WCClient.Code.Data.Battle;
using WCClient.Code.Data.History;
using WCClient.Code.Data.Other;
using WCClient.Code.Models;
using WCClient.Code.Setting;

namespace WCClient.Code.JSObjects
{
    /// <summary>
    /// 历史查询JS对象
    /// </summary>
    public partial class JsHistoryObject : JSObject
    {
        #region 导出历史记录
        /// <summary>
        /// 导出历史记录
        /// </summary>
        [JSMethod(JSName = "ExportHistoryData")]
        public async void ExportHistoryData(DateTime begin, DateTime end, string sql, string order, string filename)
        {
            // The method is async void and called from JavaScript, so the caller gets no task to
            // await. The work runs on a thread-pool thread while rows are read and the file is
            // written.
            await System.Threading.Tasks.Task.Run(() =>
            {
                try
                {
                    var success = false;
                    // Passes the time range, filter and sort text, with 60000 and 0 as the last
                    // two arguments. The returned table carries source columns such as Status,
                    // Cells and SelfId, which are read below.
                    var data = new HSessionData().GetHistoryData(begin, end, sql, order, 60000, 0);
                    var StatusStr = "";
                    // Each key must match one of the column names added below, and each value is
                    // the header handed to the export.
                    Dictionary<string, string> title = new Dictionary<string, string>();
                    title.Add("code", "ID");
                    title.Add("timea", "开始时间");
                    title.Add("timeb", "结束时间");
                    title.Add("position", "阵地");
                    title.Add("sidea", "A方");
                    title.Add("sideb", "B方");
                    title.Add("result", "胜负");
                    title.Add("cells", "阵型");
                    title.Add("status", "战术");
                    // The display columns are added to the fetched table itself, and the whole
                    // table, source columns included, goes to the export.
                    data.Columns.Add("code");
                    data.Columns.Add("timea");
                    data.Columns.Add("timeb");
                    data.Columns.Add("position");
                    data.Columns.Add("sidea");
                    data.Columns.Add("sideb");
                    data.Columns.Add("result");
                    data.Columns.Add("cells");
                    data.Columns.Add("status");
                    if (data != null && data.Rows.Count > 0)
                    {
                        for (int i = 0; i < data.Rows.Count; i++)
                        {
                            // Status is converted to an int and compared with ESessionStatus
                            // members. For example, a value equal to ESessionStatus.shoumen gives
                            // 守门, and zero gives an empty label.
                            var status = CheckData.Check_Int(data.Rows[i]["Status"]);
                            switch (status)
                            {
                                case (int)ESessionStatus.chouqian:
                                    StatusStr = "抽签";
                                    break;
                                case (int)ESessionStatus.gongnen:
                                    StatusStr = "拱门";
                                    break;
                                case (int)ESessionStatus.jianzao:
                                    StatusStr = "建造";
                                    break;
                                case (int)ESessionStatus.rouchan:
                                    StatusStr = "肉盾";
                                    break;
                                case (int)ESessionStatus.shanbi:
                                    StatusStr = "闪避";
                                    break;
                                case (int)ESessionStatus.shoumen:
                                    StatusStr = "守门";
                                    break;
                                case (int)ESessionStatus.succ:
                                    StatusStr = "成功";
                                    break;
                                case (int)ESessionStatus.zero:
                                    StatusStr = "";
                                    break;
                            }
                            // Any value other than a DictionaryItem, including null, gives an
                            // empty formation name.
                            var cells = data.Rows[i]["Cells"] as DictionaryItem;
                            data.Rows[i]["code"] = CheckData.Check_String(data.Rows[i]["SelfId"]);
                            data.Rows[i]["timea"] = CheckData.Check_String(data.Rows[i]["Begin"]);
                            data.Rows[i]["timeb"] = CheckData.Check_String(data.Rows[i]["End"]);
                            data.Rows[i]["position"] = CheckData.Check_String(data.Rows[i]["PositionName"]);
                            data.Rows[i]["sidea"] = CheckData.Check_String(data.Rows[i]["SideAName"]);
                            data.Rows[i]["sideb"] = CheckData.Check_String(data.Rows[i]["SideBName"]);
                            data.Rows[i]["result"] = CheckData.Check_String(data.Rows[i]["BattleResult"]);
                            data.Rows[i]["cells"] = cells != null ? cells.name : "";//阵型
                            data.Rows[i]["status"] = StatusStr;
                        }
                    }
                    // The callback below reads success, so it is set before BeginInvoke queues
                    // that callback.
                    success = NPOIHelper.PageSaveToXls(filename, data, title);
                    // When the form has no handle or is disposed, the message is skipped.
                    if (hostForm.IsHandleCreated && !hostForm.IsDisposed)
                    {
                        hostForm.BeginInvoke(new Action(() =>
                        {
                            if (success)
                            {
                                MainForm.Instance.InvokeJs($"ShowMsg('成功','success')");
                            }
                            else
                            {
                                MainForm.Instance.InvokeJs($"ShowMsg('失败','error')");
                            }
                        }));
                    }
                }
                catch (Exception ex)
                {
                    // Failures while fetching, mapping or saving end up here. The exception text
                    // is logged, and the page gets no message.
                    LogHelper.Log("导出历史记录异常：" + ex.ToString());
                }
            });
        }
        #endregion
    }
}
