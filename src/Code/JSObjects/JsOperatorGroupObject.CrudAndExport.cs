/*
 * Connects the embedded Chromium page to the operator group API. Create, Update and Delete call
 * the API first. On success, each one syncs platform data to the local store, sends script back to
 * the page and shows a success alert. Update and Delete also report an action log. Read only asks
 * the detail frame to load a group. Export writes the current operatorbaseinfos list to an Excel
 * file the user picks, then shows the page alert through the form's UI thread.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using WCClient.Code.Common;
using WCClient.Code.Models;
using Chromium;
using Chromium.WebBrowser;
using Chromium.Event;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace WCClient.Code.JSObjects
{
    public partial class JsOperatorGroupObject : JSObject
    {
        public void Create(JObject data)
        {
            // The API reports the outcome through the return value and the error out parameter.
            // The failure alert shows a specific message when error is empty and a generic tip
            // otherwise.
            bool success = OperatorGroupAPI.CreateOperatorGroup(data, out string error);
            if (success)
            {
                // 同步平台数据至本机数据，保障相关人员能够登陆系统
                SynchCommonData.SynchronousPlatformDataToLocal();
                form.Chromium
                    .ExecuteJavascript($"PELMELOR.Modal.Operator.OperatorGroupModal.alertSuccess(\"{Properties.Resources.CreateOperatorGroup}\");");
            }
            else
            {
                // The error text itself never goes into the script. Only resource strings are
                // interpolated into the alert call.
                form.Chromium.ExecuteJavascript(
                    $"PELMELOR.Modal.Operator.OperatorGroupModal.alertError(\"新建岗位\", \"{(error == "" ? Properties.Resources.CreateOperatorGroupFailed : Properties.Resources.OperationFailedTip)}\");");
            }
        }

        public void Read(long operatorgroupid)
        {
            // Read goes through UIHelper.CurrentUIHelper instead of form. It targets the frame
            // named OperatorGroupDetailModal.
            UIHelper.CurrentUIHelper.Chromium.Browser.GetFrame("OperatorGroupDetailModal").ExecuteJavaScript(
                $"PELMELOR.Modal.Operator.OperatorGroupModal.current.loadOperatorGroup({operatorgroupid});");
        }

        public void Update(JObject data)
        {
            bool success = OperatorGroupAPI.UpdateOperatorGroup(data, out string error);
            if (success)
            {
                // 同步平台数据至本机数据，保障相关人员能够登陆系统
                SynchCommonData.SynchronousPlatformDataToLocal();
                // The submitted data is serialized to compact JSON and passed as a script literal
                // to loadOperator in the detail frame.
                form.Chromium.Browser
                    .GetFrame("OperatorGroupDetailModal").ExecuteJavaScript(
                        $"PELMELOR.Modal.Operator.OperatorGroupModal.loadOperator({JsonConvert.SerializeObject(data, Formatting.None)});");
                form.Chromium
                    .ExecuteJavascript($"PELMELOR.Modal.Operator.OperatorGroupModal.alertSuccess(\"{Properties.Resources.UpdateOperatorGroup}\");");
                // The data must carry an operatorgroupid key. Otherwise the indexer yields null
                // and ToString throws, after the success alert has already been sent.
                SynchCommonData.ReportActionLog(EnumActionModule.szzx, EnumActionKind.szzx_kfyfz,
                    EnumActionSub.update, "接口/OperatorGroup/UpdateOperatorGroup", 
                    data["operatorgroupid"].ToString());
            }
            else
            {
                form.Chromium.ExecuteJavascript(
                    $"PELMELOR.Modal.Operator.OperatorGroupModal.alertError(\"新建岗位\", \"{(error == "" ? Properties.Resources.UpdateOperatorGroupFailed : Properties.Resources.OperationFailedTip)}\");");
            }
        }

        public void Delete(long operatorgroupid)
        {
            // The deleted id is passed to both the page script and the action log.
            bool success = OperatorGroupAPI.DeleteOperatorGroup(operatorgroupid, out string error);
            if (success)
            {
                // 同步平台数据至本机数据，保障相关人员能够登陆系统
                SynchCommonData.SynchronousPlatformDataToLocal();
                // The detail frame is told to close for this id after the resync and before the
                // success alert.
                form.Chromium.Browser.GetFrame("OperatorGroupDetailModal").ExecuteJavaScript(
                    $"CloseWindow({operatorgroupid});");
                form.Chromium
                    .ExecuteJavascript($"PELMELOR.Modal.Operator.OperatorGroupModal.alertSuccess(\"{Properties.Resources.DeleteOperatorGroup}\");");
                SynchCommonData.ReportActionLog(EnumActionModule.szzx, EnumActionKind.szzx_kfyfz,
                    EnumActionSub.delete, "接口/OperatorGroup/DeleteOperatorGroup", 
                    operatorgroupid.ToString());
            }
            else
            {
                form.Chromium.ExecuteJavascript(
                    $"PELMELOR.Modal.Operator.OperatorGroupModal.alertError(\"新建岗位\", \"{(error == "" ? Properties.Resources.DeleteOperatorGroupFailed : Properties.Resources.OperationFailedTip)}\");");
            }

        }

        public void Export(bool isSearch, string searchString)
        {
            //导出
            SaveFileDialog saveFileDialog = new SaveFileDialog()
            {
                Title = "请选择文件保存路径",
                Filter = "Excel工作簿(*.xlsx)|*.xlsx|Excel 97-2003 工作簿(*.xls)|*.xls",
                FileName = "岗位.xlsx"
            };
            // If the dialog is cancelled, nothing is built or written.
            if (saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                var savefilename = saveFileDialog.FileName;
                try
                {
                    // If building or writing fails, success stays false. The inner catch logs the
                    // exception and continues, so control still reaches the form check below.
                    bool success = false;
                    try
                    {
                        var datatable = new DataTable(Properties.Resources.OperatorGroupSheetName);
                        datatable.Columns.AddRange(new DataColumn[] { new DataColumn("岗位名称"), new DataColumn("关联客服组"), new DataColumn("创建时间"), new DataColumn("修改时间"), new DataColumn("状态")});
                        // Rows come from whatever the operatorbaseinfos field holds when Export
                        // runs.
                        foreach (var operatorbaseinfo in operatorbaseinfos)
                        {
                            DataRow newrow = datatable.NewRow();
                            newrow[0] = (object)operatorbaseinfo.name;
                            // For example, kefus with worknumbers 101 and 102 gives "101、102". A
                            // null kefus list gives an empty cell.
                            newrow[1] = (object)((operatorbaseinfo.kefus) == null ? "" : string.Join("、", (from item in operatorbaseinfo.kefus select item.worknumber)));
                            newrow[2] = ConvertCreateTime(operatorbaseinfo.createtime);
                            newrow[3] = ConvertUpdateTime(operatorbaseinfo.updatetime);
                            // An isused value of 1 maps to 启用, and any other value maps to 停用.
                            newrow[4] = (object)(operatorbaseinfo.isused == 1 ? "启用" : "停用");
                            datatable.Rows.Add(newrow);
                        }
                        // The dialog's file name is passed as it stands, so the extension the user
                        // kept or chose is part of the path.
                        NPOIHelper.DataTableToExcel(datatable, savefilename, true);
                        success = true;
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Log("错误" + ex.ToString());
                    }
                    // BeginInvoke needs a live window handle. If the form has no handle or is
                    // disposed, the method returns without any alert.
                    if (!this.form.IsHandleCreated || this.form.IsDisposed)
                    {
                        return;
                    }
                    // The alert is queued onto the form's UI thread. On failure nothing is shown
                    // in the page, and the exception only goes to the log.
                    this.form.BeginInvoke(new Action(delegate ()
                    {
                        if (success)
                        {
                            this.form.Chromium.ExecuteJavascript("PELMELOR.Modal.Operator.OperatorGroupListModal.alertSuccess();");
                        }
                    }));
                }
                catch (Exception ex)
                {
                    LogHelper.Log("错误" + ex.ToString());
                }
            }
        }
    }
}
