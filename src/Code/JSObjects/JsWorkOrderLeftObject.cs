/*
 * Connects a browser page to the work-order form. The constructor registers named JavaScript
 * functions. The "exportexcel" function takes a JSON payload of work orders, sources and messages,
 * asks the user for a file name, and writes an NPOI workbook on a background thread. ExportToExcel
 * turns each list into a DataTable and writes one group of sheets per list, moving to a new sheet
 * after 60001 data rows. The exportIsStop flag is the only link between a running export and the
 * "startxport" function: setting it true makes the writer return at the next row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using WCClient.Forms;
using WCClient.Code.Data;
using WCClient.Code.Common;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Data;
using NPOI.SS.UserModel;
using System.IO.Compression;
using NPOI.HSSF.UserModel;
using NPOI.XSSF.UserModel;
using WCClient.Code.Models;

namespace WCClient.Code.JSObjects
{
    /// <summary>
    /// 工作单左侧JS对象
    /// </summary>
    public partial class JsWorkOrderLeftObject : Chromium.WebBrowser.JSObject
    {
        /// <summary>
        /// 工作单数据
        /// </summary>
        WorkOrderData workOrderData = null;
        /// <summary>
        /// 最大记录数
        /// </summary>
        int MAX_REC_CNT = 20;
        /// <summary>
        /// 当前页码
        /// </summary>
        int curPage = 0;

        /// <summary>
        /// 日期测试
        /// </summary>
        string sDate = string.Empty;
        /// <summary>
        /// 当前搜索条件
        /// </summary>
        string curWhere = string.Empty;
        /// <summary>
        /// 是否终止操作
        /// </summary>
        bool exportIsStop = false;
        internal JsWorkOrderLeftObject(frmWorkOrder frm)
        {
            // The form is kept so that error messages raised on the export's worker thread can be
            // posted back to its UI thread.
            this.frm = frm;
            workOrderData = new WorkOrderData();
            // Each string is the function name the page script calls on this object; the attached
            // handler runs when the page invokes it.
            this.AddFunction("init").Execute += OnInit;
            this.AddFunction("getorderlist").Execute += OnGetOrderList;
            this.AddFunction("getsourcelist").Execute += OnGetSourceList;
            this.AddFunction("searchid").Execute += OnSearchId;
            this.AddFunction("getmessagelist").Execute += OnGetMessageList;
            this.AddFunction("searchorder").Execute += OnSearchOrder;
            this.AddFunction("exportexcel").Execute += OnExportExcel;
            this.AddFunction("startxport").Execute += OnStartExportExcel;
        }

        /// <summary>
        /// 开始导出Excel表格
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnStartExportExcel(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                // Only sets the flag. ExportToExcel checks it before each row and returns true at
                // once, so the workbook is never written to the file.
                exportIsStop = true;
            }
            catch (Exception ex)
            {
                ShowErrorMessage("导出异常！" + ex.ToString());
            }
        }

        /// <summary>
        /// 导出Excel表格
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnExportExcel(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                // With no argument, or with an empty JSON object below, the call ends silently and
                // no dialog is shown.
                if (e.Arguments == null || e.Arguments.Length == 0)
                    return;

                JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                if (data == null || data.Count == 0)
                    return;

                //打开文件对话框保存
                SaveFileDialog dsave = new SaveFileDialog();
                // The chosen filter decides the extension, which ExportToExcel later uses to pick
                // between the .xls and .xlsx workbook types.
                dsave.Filter = "Excel(*.xls)|*.xls|Excel(*.xlsx)|*.xlsx";
                // The default name is the current date as eight digits plus .xls, so the binary
                // .xls format is used unless the user changes it.
                dsave.FileName = DateTime.Now.ToString("yyyyMMdd") + ".xls";
                if (dsave.ShowDialog() == DialogResult.OK)
                {
                    string filename = dsave.FileName;

                    // Cleared before the worker starts, so a stop request left over from an
                    // earlier export does not end this one on its first row.
                    exportIsStop = false;
                    // Action.BeginInvoke runs the export on a thread-pool thread and returns at
                    // once, so the page call and the form are not held while the workbook is
                    // built; no completion callback is passed.
                    new Action(() =>
                    {
                        string error = string.Empty;
                        try
                        {
                            // A missing WORKORDER, SOURCE or MESSAGE key makes its ToObject call
                            // fail here, inside the worker's own try, so it is reported like any
                            // other export error.
                            if (!ExportToExcel(filename,
                                data["WORKORDER"].ToObject<List<WorkOrderItem>>(),
                                data["SOURCE"].ToObject<List<WorkOrderSourceItem>>(),
                                data["MESSAGE"].ToObject<List<WorkOrderMessageItem>>(),
                                ref error))
                            {
                                string msg = "导出异常！" + error;
                                // The message is copied to a local and shown through the form's
                                // BeginInvoke, because UI controls may only be touched from the
                                // thread that created them.
                                frm.BeginInvoke(new Action(() => ShowErrorMessage(msg)));
                            }
                        }
                        catch (Exception ex)
                        {
                            string msg = "导出异常！" + ex.ToString();
                            frm.BeginInvoke(new Action(() => ShowErrorMessage(msg)));
                        }

                        // Reset after the worker finishes, whether the export succeeded, failed or
                        // was stopped.
                        exportIsStop = false;
                    }).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                // Catches failures on the calling thread only, such as bad JSON or dialog errors;
                // failures on the worker are reported inside the lambda above.
                ShowErrorMessage("导出异常！" + ex.ToString());
            }
        }

        /// <summary>
        /// 导出到EXCEL文件
        /// </summary>
        /// <param name="filename">保存EXCEL的位置</param>
        /// <param name="workOrderData">工单</param>
        /// <param name="sourceData">来源</param>
        /// <param name="messageData">留言</param>
        /// <param name="error">错误</param>
        /// <returns>成功时返回真，否则返回假</returns>
        private bool ExportToExcel(string filename, List<WorkOrderItem> workOrderData,
                    List<WorkOrderSourceItem> sourceData,
                    List<WorkOrderMessageItem> messageData,
            ref string error)
        {
            // Becomes true only when all three sections are written and saved; a stop request
            // returns true earlier, without reaching the save.
            bool result = false;
            try
            {
                // Each list becomes a DataTable whose column names must match the dictionary keys
                // below, because every cell is read by column name.
                DataTable dtWorkOrder = ConvertHelper<WorkOrderItem>.ListToTable(workOrderData);
                DataTable dtSource = ConvertHelper<WorkOrderSourceItem>.ListToTable(sourceData);
                DataTable dtMessage = ConvertHelper<WorkOrderMessageItem>.ListToTable(messageData);
                IWorkbook workbook = null;
                ISheet sheet = null;
                Dictionary<string, string> dict = new Dictionary<string, string>();
                int rowIndex = 0;
                int cellIndex = 0;
                int workOrderRecCnt = 0;
                // These counters are shared by all three sections and reset before each one;
                // paperSheet numbers the sheets within a section, starting from 1.
                int paperSheet = 1;
                IRow chRow = null;
                // FileMode.Create creates the file, or truncates an existing one, before any sheet
                // is built.
                using (Stream stream = new FileStream(filename,
                    FileMode.Create,
                    FileAccess.ReadWrite
                    ))
                {
                    string extension = Path.GetExtension(filename);
                    // HSSF is used for .xls and XSSF for .xlsx. Any other extension leaves
                    // workbook null, so creating the first sheet throws and the catch returns
                    // false.
                    switch (extension.ToLower())
                    {
                        case ".xls":
                            workbook = new HSSFWorkbook();
                            break;
                        case ".xlsx":
                            workbook = new XSSFWorkbook();
                            break;
                    }

                    workOrderRecCnt = 0;
                    paperSheet = 1;
                    rowIndex = 0;
                    cellIndex = 0;

                    //清空
                    dict.Clear();
                    // Keys are DataTable column names and values are header captions. Keys and
                    // Values enumerate in the same order, so header cell i lines up with data cell
                    // i.
                    dict.Add("Code", "工单编码");
                    dict.Add("State", "状态");
                    dict.Add("SONo", "S/O编号");
                    dict.Add("Factory", "工厂");
                    dict.Add("Line", "线体");
                    dict.Add("OrderType", "工单类型");
                    dict.Add("PlanQty", "计划数");
                    dict.Add("ReportQty", "报工数");
                    dict.Add("RejectQty", "不良数");
                    dict.Add("StandardUPH", "标准UPH");
                    dict.Add("CreateMan", "创建人");
                    dict.Add("CreateDate", "创建日期");
                    dict.Add("PlanStartDate", "计划开始日期");
                    dict.Add("UpdateMan", "更新人");
                    dict.Add("UpdateDate", "更新日期");
                    dict.Add("ItemNo", "料号");
                    dict.Add("ItemName", "物料名称");
                    // An empty work-order table creates no work-order sheet at all.
                    foreach (DataRow dr in dtWorkOrder.Rows)
                    {
                        // Checked before each row, so a stop request ends the export within one
                        // row.
                        if (exportIsStop)
                        {
                            return true;
                        }
                        // A zero count marks the start of a new sheet, either the first one or the
                        // one after a full sheet; its row 0 gets the header captions.
                        if (workOrderRecCnt == 0)
                        {
                            sheet = workbook.CreateSheet("Sheet" + paperSheet.ToString());
                            //这里输出了新文档的抬头行
                            cellIndex = 0;
                            chRow = sheet.CreateRow(0);
                            foreach (string snm in dict.Values.ToList())
                            {
                                ICell cl = chRow.CreateCell(cellIndex, NPOI.SS.UserModel.CellType.String);
                                cl.SetCellValue(snm);
                                cellIndex += 1;
                            }
                        }

                        //判断是否又满批次了
                        //输出查询任务结果数据
                        rowIndex += 1;
                        // rowIndex was increased just before, so data starts at row 1 under the
                        // header.
                        List<string> cpnms = dict.Keys.ToList();
                        IRow row1 = sheet.CreateRow(rowIndex);
                        for (int i = 0; i < cpnms.Count; i++)
                        {
                            ICell cell = row1.CreateCell(i, NPOI.SS.UserModel.CellType.String);
                            // Every value is written as text through ToString, so numbers and
                            // dates lose their types and a DBNull becomes an empty string. A key
                            // with no matching column makes the indexer throw, which fails the
                            // whole export.
                            cell.SetCellValue(dr[cpnms[i]].ToString());
                        }

                        workOrderRecCnt += 1;

                        // The count is checked after the row is written. At row 60001 the count
                        // becomes 60001, which exceeds 60000, so the next row starts Sheet2 at row
                        // 1. Each sheet therefore holds the header plus 60001 rows, under the
                        // 65536-row limit of .xls.
                        if (workOrderRecCnt > 60000)
                        {
                            workOrderRecCnt = 0;
                            rowIndex = 0;
                            paperSheet += 1;
                        }
                    }

                    // These resets make the source section start at SourceSheet1, row 0, no matter
                    // how many work-order sheets were made.
                    workOrderRecCnt = 0;
                    paperSheet = 1;
                    rowIndex = 0;
                    cellIndex = 0;

                    //清空
                    dict.Clear();
                    dict.Add("Code", "工单编码");
                    dict.Add("SourceName", "来源");
                    dict.Add("ItemNo", "料号");
                    dict.Add("ItemName", "物料名称");
                    dict.Add("ItemModel", "料号型号");
                    dict.Add("ItemSpec", "物料规格");
                    dict.Add("ItemVender", "物料厂商");
                    dict.Add("IwiVer", "物料曾添选项");
                    dict.Add("TemplateCode", "模板编码");
                    dict.Add("TwiCode", "TWI代码");
                    dict.Add("TwiVer", "TWI版本");
                    dict.Add("BatchCode", "批次编码");
                    dict.Add("Upn", "料站模组");
                    dict.Add("Location", "点位");
                    dict.Add("LocationGroup", "点位组");
                    dict.Add("SeqNo", "序列号");
                    dict.Add("BoxCode", "包装箱号");
                    dict.Add("Qty", "数量");
                    dict.Add("Grade", "等级");
                    dict.Add("Status", "状态");
                    dict.Add("BuyOrder", "采购单");
                    dict.Add("ErrorCode", "不良批次");
                    dict.Add("ErrorFactory", "不良厂商");
                    dict.Add("ErrorBatch", "批次");
                    dict.Add("TriggerTime", "触发时间");
                    dict.Add("Station", "测试站位名称");
                    dict.Add("Routing", "工艺路线");
                    dict.Add("Remark", "备注");
                    // Source rows are optional: with a null or empty table, no SourceSheet is
                    // added.
                    if (dtSource != null && dtSource.Rows.Count > 0)
                    {
                        //生成相关数据
                        foreach (DataRow dr in dtSource.Rows)
                        {
                            if (exportIsStop)
                            {
                                return true;
                            }
                            if (workOrderRecCnt == 0)
                            {
                                // Same paging rule as the work-order section, but with its own
                                // name prefix, so these sheet names never collide with Sheet1,
                                // Sheet2 and so on.
                                sheet = workbook.CreateSheet("SourceSheet" + paperSheet.ToString());
                                //这里输出了新文档的抬头行
                                cellIndex = 0;
                                chRow = sheet.CreateRow(0);
                                foreach (string snm in dict.Values.ToList())
                                {
                                    ICell cl = chRow.CreateCell(cellIndex, NPOI.SS.UserModel.CellType.String);
                                    cl.SetCellValue(snm);
                                    cellIndex += 1;
                                }
                            }

                            //判断是否又满批次了
                            //输出查询任务结果数据
                            rowIndex += 1;
                            List<string> cpnms = dict.Keys.ToList();
                            IRow row1 = sheet.CreateRow(rowIndex);
                            for (int i = 0; i < cpnms.Count; i++)
                            {
                                ICell cell = row1.CreateCell(i, NPOI.SS.UserModel.CellType.String);
                                cell.SetCellValue(dr[cpnms[i]].ToString());
                            }

                            workOrderRecCnt += 1;

                            if (workOrderRecCnt > 60000)
                            {
                                workOrderRecCnt = 0;
                                rowIndex = 0;
                                paperSheet += 1;
                            }
                        }
                    }

                    workOrderRecCnt = 0;
                    paperSheet = 1;
                    rowIndex = 0;
                    cellIndex = 0;

                    //清空
                    dict.Clear();
                    dict.Add("Code", "工单编码");
                    // ItemNo2 is the column read from the message table; it is shown under the
                    // same caption as ItemNo in the other sections.
                    dict.Add("ItemNo2", "料号");
                    dict.Add("Category", "类别");
                    dict.Add("ItemSubClass", "物料细分类");
                    dict.Add("Status", "状态");
                    dict.Add("STN", "SN");
                    dict.Add("UpdateDate", "更新日期");
                    dict.Add("UpdateMan", "更新人");
                    dict.Add("Remark", "备注");

                    // As with sources, a null or empty message table adds no MessageSheet.
                    if (dtMessage != null && dtMessage.Rows.Count > 0)
                    {
                        //生成相关数据
                        foreach (DataRow dr in dtMessage.Rows)
                        {
                            if (exportIsStop)
                            {
                                return true;
                            }
                            if (workOrderRecCnt == 0)
                            {
                                sheet = workbook.CreateSheet("MessageSheet" + paperSheet.ToString());
                                //这里输出了新文档的抬头行
                                cellIndex = 0;
                                chRow = sheet.CreateRow(0);
                                foreach (string snm in dict.Values.ToList())
                                {
                                    ICell cl = chRow.CreateCell(cellIndex, NPOI.SS.UserModel.CellType.String);
                                    cl.SetCellValue(snm);
                                    cellIndex += 1;
                                }
                            }

                            //判断是否又满批次了
                            //输出查询任务结果数据
                            rowIndex += 1;
                            List<string> cpnms = dict.Keys.ToList();
                            IRow row1 = sheet.CreateRow(rowIndex);
                            for (int i = 0; i < cpnms.Count; i++)
                            {
                                ICell cell = row1.CreateCell(i, NPOI.SS.UserModel.CellType.String);
                                cell.SetCellValue(dr[cpnms[i]].ToString());
                            }


                            workOrderRecCnt += 1;

                            if (workOrderRecCnt > 60000)
                            {
                                workOrderRecCnt = 0;
                                rowIndex = 0;
                                paperSheet += 1;
                            }
                        }
                    }

                    //导出EXCEL文件
                    workbook.Write(stream);
                    // The whole workbook stays in memory until the single Write call just above;
                    // closing then flushes the file before the using block disposes the stream.
                    stream.Close();
                }

                result = true;
            }
            catch (Exception ex)
            {
                // Only the short message goes back to the caller through error, and the caller
                // shows it to the user; the full exception text goes to the log.
                error = ex.Message;
                LogHelper.Log("导出到EXCEL文件失败：：："+ex.ToString());
            }

            // A false result here means an exception occurred; a stopped export never reaches this
            // line.
            return result;
        }
    }
}
