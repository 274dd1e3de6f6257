/*
 * Hosts a report web page in an embedded Chromium browser and serves the two functions the page
 * calls, syncData and exportLog. When the main frame finishes loading, the form sets window.client
 * to the operator's settings and cached role, dictionary, group and operator lists. syncData turns
 * the page's range choice into a begin and end time. StartDownLoad then either runs the page's
 * callback script at once or starts a history sync whose global events report progress and run
 * that callback. exportLog asks for a target file, writes the page's rows to Excel on a pool
 * thread and reports the result back on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Chromium.Remote.Event;
using Chromium.WebBrowser;
using Chromium.Event;
using System.Data.Common;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.Models;
using Net.HtmlUI;

namespace WCClient.Forms
{
    public class frmReport : WinFormium
    {
        private IContainer components = null;

        /// <summary>
        /// Script text sent by the page in its last syncData call. It is run verbatim after each
        /// sync outcome, and it stays empty until the first call that passes VerifyDateTime.
        /// </summary>
        private string CallBackJS = "";

        /// <summary>
        /// The last requested range and whether its sync failed. StartDownLoad compares a new
        /// request with these to skip a repeat download; MinValue means no request yet.
        /// </summary>
        private DateTime HistoryStartTime = DateTime.MinValue;
        private bool historySyncFailed = false;

        private DateTime HistoryEndTime = DateTime.MinValue;

        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
            // The base handler runs first so normal message processing is untouched. Dev tools
            // open only when both the message and its WParam match these constants.
            if (m.Msg == cbacZ9zqPIFlyP8tki.gtdlECyQB8ybeXQaAh.FvwmRyZnqF && ((int)m.WParam == cbacZ9zqPIFlyP8tki.gtdlECyQB8ybeXQaAh.latmq84NB8))
            {
                this.Chromium.ShowDevTools();
            }
        }

        public frmReport()
        {
            InitializeComponent();

            this.LoadHandler.OnLoadEnd += new CfxOnLoadEndEventHandler(this.LoadHandler_OnLoadEnd);
            // Each AddFunction call exposes a named function on the page's global object and
            // routes calls to the handler attached here.
            Chromium.GlobalObject.AddFunction("exportLog").Execute += new CfrV8HandlerExecuteEventHandler(frmReport_exportLog);
            Chromium.GlobalObject.AddFunction("syncData").Execute += new CfrV8HandlerExecuteEventHandler(frmReport_syncData);

            // showDev exists on the page only when dev tools are enabled.
            if (AppGlobal.DevToolsEnabled())
            {
                Chromium.GlobalObject.AddFunction("showDev").Execute += new CfrV8HandlerExecuteEventHandler(frmReport_showDev);
            }

            this.DragHandler.OnDragEnter += delegate(object s, CfxOnDragEnterEventArgs args)
            {
                // Every drag-enter is answered with true, whatever the drag data.
                args.SetReturnValue(true);
            };
        }

        /// <summary>
        /// 页面加载
        /// </summary>
        private void frmReport_Load(object sender, EventArgs e)
        {
            if (AppGlobal.DevToolsEnabled())
            {
                // Runs only when dev tools are enabled and is passed this form.
                cbacZ9zqPIFlyP8tki.gtdlECyQB8ybeXQaAh.OOBmVhXDbr(this);
            }
        }

        /// <summary>
        /// 页面加载完成事件
        /// </summary>
        private void LoadHandler_OnLoadEnd(object sender, CfxOnLoadEndEventArgs e)
        {
            try
            {
                // Subframe loads are ignored, so window.client is set once for each main-document
                // load.
                if (!e.Frame.IsMain) return;
                else
                {
                    JObject jo = new JObject();
                    jo.Add("version", RuntimeContextProvider.AppTitle);
                    jo.Add("operatorID", Config.OperatorID);
                    jo.Add("operatorName", Config.OperatorName);
                    jo.Add("groupID", Config.GroupID);
                    jo.Add("serverUrl", Config.ServerURL);
                    jo.Add("uploadUrl", Config.UploadURL);
                    jo.Add("faceUrl", Config.FaceURL);
                    jo.Add("avatarUrl", Config.AvatarURL);
                    jo.Add("avatar", Config.Avatar);
                    RoleItem roleItem = OperatorCacheManager.GetCacheModel<RoleItem>("Role_" + Config.RoleID, "");
                    // A missing cached role gives an empty permission string rather than null.
                    jo.Add("permission", roleItem == null ? "" : PermissionHelper.GetOperatorPermissionString(roleItem.permission));
                    // The key is built by string concatenation, so it reads "Dictionary_4". A
                    // missing list becomes JSON null on the page, as do the lists below.
                    List<DictionaryItem> dictionaryItems = SettingCacheManager.GetCacheList<DictionaryItem>("Dictionary_" + 4, "");
                    jo.Add("cbaceData", dictionaryItems == null ? null : JToken.FromObject(dictionaryItems));
                    List<OperatorGroupItem> operatorGroupItem = OperatorCacheManager.GetCacheList<OperatorGroupItem>(null, "");
                    jo.Add("groupList", (operatorGroupItem == null) ? null : JToken.FromObject(operatorGroupItem));
                    List<SimpleOperatorItem> operatorItems = OperatorCacheManager.GetOperators();
                    jo.Add("userOperatorList", operatorItems == null ? null : JToken.FromObject(operatorItems));
                    // If anything above throws, the exception is logged and the page gets no
                    // window.client.
                    ExecuteJavascript("window.client = " + JsonConvert.SerializeObject(jo, Formatting.None) + ";");
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("frmReport.LoadEnd:" + ex.ToString());
            }
        }

        /// <summary>
        /// 同步验证，绑定
        /// </summary>
        private void frmReport_syncData(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                // The page passes one JSON string. With no argument, or JSON that parses to null,
                // nothing happens.
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    JObject paramJson = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (paramJson == null)
                    {
                        return;
                    }
                    DateTime begin = DateTime.MinValue, end = DateTime.MinValue;
                    // A false result means the page was already told by VerifyDateTime, so neither
                    // the download nor CallBackJS changes.
                    if (!this.VerifyDateTime(paramJson, ref begin, ref end))
                    {
                        return;
                    }
                    // A missing callback key throws here and is logged, so no download starts.
                    CallBackJS = paramJson["callback"].ToString();
                    StartDownLoad(begin, end);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("frmReport.frmReport_syncData:" + ex.ToString());
            }
        }

        /// <summary>
        /// Defaults to today's midnight through now, which is the range for op 1 or any unlisted
        /// op. If it is now 15:30, op 2 gives yesterday 00:00:00 to 23:59:59, and op 3 gives seven
        /// days before today's midnight through 15:30.
        /// </summary>
        public bool VerifyDateTime(JObject data, ref DateTime beginTime, ref DateTime endTime)
        {
            int op = CheckData.Check_Int(data["op"]);
            DateTime nowTime = DateTime.Now;

            beginTime = new DateTime(nowTime.Year, nowTime.Month, nowTime.Day, 0, 0, 0);
            endTime = DateTime.Now;

            switch (op)
            {
                case 0://自定义时间
                    beginTime = CheckData.Check_DateTime(data["beginTime"]);
                    endTime = CheckData.Check_DateTime(data["endTime"]);
                    // A missing, unparsable or reversed custom range falls back to the whole of
                    // today instead of failing.
                    if (beginTime == DateTime.MinValue || endTime == DateTime.MinValue || endTime < beginTime)
                    {
                        beginTime = new DateTime(nowTime.Year, nowTime.Month, nowTime.Day, 0, 0, 0);
                        endTime = new DateTime(nowTime.Year, nowTime.Month, nowTime.Day, 23, 59, 59);
                    }
                    else
                    {
                        // Because the test is strictly greater, exactly 90 days passes, while 90
                        // days and one second is refused.
                        bool isOverDays = ((endTime - beginTime).TotalDays > 90);
                        if (isOverDays)
                        {
                            this.Chromium.ExecuteJavascript("window.getSyncHistoryCbace('" + ctIyeV2HaWW8NNP6Da.peZIRSPtPb6i5LNDfV.pSrJyfVIQ0() + "');");
                            return false;
                        }
                    }
                    break;
                case 2://昨日
                    beginTime = beginTime.AddDays(-1);
                    endTime = beginTime.AddDays(1).AddSeconds(-1);
                    break;
                case 3://近7天
                    beginTime = beginTime.AddDays(-7);
                    break;
                case 4://近30天
                    beginTime = beginTime.AddDays(-30);
                    break;
            }
            return true;
        }

        public void StartDownLoad(DateTime begin, DateTime end)
        {
            // A repeat of the same range with no failure since reuses the earlier data and only
            // runs the callback.
            if (begin == HistoryStartTime && end == HistoryEndTime && !historySyncFailed)
            {
                Chromium.ExecuteJavascript(CallBackJS);
                return;
            }
            HistoryStartTime = begin;
            HistoryEndTime = end;
            historySyncFailed = false;
            if ((AppGlobal.SyncHistoryMinTime != DateTime.MinValue) && (AppGlobal.SyncHistoryMaxTime != DateTime.MinValue))
            {
                // This counts as synced when the requested start is no earlier than the earliest
                // range synced so far and the last sync completed within the past three minutes.
                bool isSynced = (AppGlobal.SyncHistoryMinTime <= begin) && (AppGlobal.LastSyncCompleteTime.AddMinutes(3) > DateTime.Now);
                if (isSynced)
                {
                    Chromium.ExecuteJavascript(CallBackJS);
                    return;
                }
            }
            // Removing before adding keeps each handler subscribed once, so repeated downloads do
            // not stack handlers that would run the callback several times.
            WCClient.Code.AppGlobal.HistorySyncCompleted -= new WCClient.Code.HistorySyncCompletedHandler(OnHistorySyncCompleted);
            WCClient.Code.AppGlobal.HistorySyncFail -= new WCClient.Code.HistorySyncFailHandler(OnHistorySyncFail);
            WCClient.Code.AppGlobal.HistorySyncProgress -= new WCClient.Code.HistorySyncProgressHandler(OnHistorySyncProgress);
            bool flag;
            flag = SynchHistoryData.Start(begin, end, "frmReport");
            // When Start refuses, the range is marked failed so a repeat retries. The callback
            // still runs so the page is not left waiting.
            if (flag == false)
            {
                historySyncFailed = true;
                Chromium.ExecuteJavascript(CallBackJS);
            }
            else
            {
                WCClient.Code.AppGlobal.HistorySyncCompleted += new WCClient.Code.HistorySyncCompletedHandler(OnHistorySyncCompleted);
                WCClient.Code.AppGlobal.HistorySyncFail += new WCClient.Code.HistorySyncFailHandler(OnHistorySyncFail);
                WCClient.Code.AppGlobal.HistorySyncProgress += new WCClient.Code.HistorySyncProgressHandler(OnHistorySyncProgress);
            }
            // The global bounds widen whether or not Start succeeded. If the earliest start was a
            // week ago and begin is 30 days ago, the minimum becomes 30 days ago.
            if (AppGlobal.SyncHistoryMinTime == DateTime.MinValue || begin < AppGlobal.SyncHistoryMinTime)
            {
                AppGlobal.SyncHistoryMinTime = begin;
            }
            if (AppGlobal.SyncHistoryMaxTime == DateTime.MinValue || end > AppGlobal.SyncHistoryMaxTime)
            {
                AppGlobal.SyncHistoryMaxTime = end;
            }
        }


        #region 回调方法等

        private void OnHistorySyncProgress(int totalRecordCount, string historySyncTime)
        {
            // The time string is placed between single quotes in the page call.
            Chromium.ExecuteJavascript("window.syncHistoryProgress('" + historySyncTime + "');");
        }

        private void OnHistorySyncFail(object sender)
        {
            // The range is kept for the export, but a repeat request for it downloads again.
            historySyncFailed = true;
            Chromium.ExecuteJavascript(CallBackJS);
        }

        private void OnHistorySyncCompleted()
        {
            // The handlers stay subscribed after completion until the next StartDownLoad or the
            // form closes.
            Chromium.ExecuteJavascript(CallBackJS);
        }

        void frmReport_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The events are global, so they are detached here to stop them calling into a closed
            // form. Downloads started under the "frmReport" key are cancelled.
            WCClient.Code.AppGlobal.HistorySyncCompleted -= new WCClient.Code.HistorySyncCompletedHandler(OnHistorySyncCompleted);
            WCClient.Code.AppGlobal.HistorySyncFail -= new WCClient.Code.HistorySyncFailHandler(OnHistorySyncFail);
            WCClient.Code.AppGlobal.HistorySyncProgress -= new WCClient.Code.HistorySyncProgressHandler(OnHistorySyncProgress);
            SynchHistoryData.Instance.CancelDownload("frmReport");
        }

        protected override void Dispose(bool disposing)
        {
            // components is null unless set elsewhere, since InitializeComponent never creates it.
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        /// <summary>
        /// 导出数据到Excel
        /// </summary>
        private void frmReport_exportLog(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    JObject paramJson = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    // Both data and fileName are required; without either, no dialog appears.
                    if (paramJson == null || paramJson["data"] == null || paramJson["fileName"] == null)
                    {
                        return;
                    }
                    string json = paramJson["data"].ToString();
                    string defaultName = paramJson["fileName"].ToString();
                    SaveFileDialog dialog = new SaveFileDialog();
                    dialog.Filter = Defaults.DefaultValues.BO3sy5YuBV();
                    // The extension is appended, so a fileName of "report" is offered as
                    // "report.xls".
                    dialog.FileName = defaultName + ".xls";
                    if (dialog.ShowDialog() != DialogResult.OK)
                    {
                        return;
                    }
                    string filename = dialog.FileName;
                    // The dialog runs on the UI thread, but the conversion and file write run
                    // through the delegate's BeginInvoke on a pool thread. The JSON and path are
                    // captured in locals first.
                    new Action(() =>
                    {
                        try
                        {
                            // The data must deserialize to a DataTable, meaning an array of row
                            // objects.
                            DataTable table = JsonConvert.DeserializeObject<DataTable>(json);
                            bool success = NPOIHelper.DataTableToExcel(table, filename, true);
                            // The form may have closed during the write. In that case no result is
                            // sent, because BeginInvoke needs a live handle.
                            if (!this.IsHandleCreated || this.IsDisposed)
                            {
                                return;
                            }
                            // The reply goes back to the UI thread through BeginInvoke, and the
                            // page script and action log run there.
                            this.BeginInvoke(new Action(() =>
                            {
                                if (success)
                                {
                                    ExecuteJavascript("window.exportSuccess('" + IGnkK44VuV9cttidsx.NoRa135oAqeIEPy3QZ.gOCLDXJCyT() + "');");
                                    // Only a successful export is written to the action log.
                                    SynchCommonData.ReportActionLog(EnumActionModule.tjbb, EnumActionKind.none, EnumActionSub.export, "导出报表", "");
                                }
                                else
                                {
                                    ExecuteJavascript("window.exportFail('" + IGnkK44VuV9cttidsx.NoRa135oAqeIEPy3QZ.CLfL3NcakG() + "');");
                                }
                            }));
                        }
                        catch (Exception ex)
                        {
                            // An exception on the pool thread is only logged, so the page receives
                            // neither exportSuccess nor exportFail.
                            LogHelper.Log("frmReport.frmReport_exportLog:" + ex.ToString());
                        }
                    }).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("frmReport.frmReport_exportLog:" + ex.ToString());
            }
        }

        /// <summary>
        /// 打开调试窗体
        /// </summary>
        private void frmReport_showDev(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            // Called from the page, and only registered when dev tools are enabled.
            ShowDevTools();
        }

        /// <summary>
        /// Sets the form's size and layout, and wires the Load and FormClosing handlers that the
        /// constructor does not attach.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new SizeF(6f, 12f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(916, 799);
            this.Margin = new Padding(2, 2, 2, 2);
            this.Name = "frmReport";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "frmReport";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.FormClosing += new FormClosingEventHandler(frmReport_FormClosing);
            this.Load += new System.EventHandler(this.frmReport_Load);
            this.ResumeLayout(false);
        }
    }
}
