/*
 * Connects the embedded Chromium report page to local data, export and form lifecycle. When the
 * page requests a report, VerifyDateTime resolves the range code into begin and end times and
 * OnLoadReport stores the page's callback script. StartDownLoad then either runs that callback at
 * once or starts a history sync, whose completed, failed and progress events call back into the
 * page. Export takes table JSON from the page, asks for a path, writes the workbook on a
 * background delegate and marshals the result message back to the UI thread. The state shared
 * across these steps is CallBackJS, historySyncFailed, the HistoryStartTime/HistoryEndTime pair
 * and AppGlobal's sync range and events, which are detached on closing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using Net.HtmlUI;
using Chromium;
using Chromium.Event;
using Chromium.Remote;
using Chromium.Remote.Event;
using Chromium.WebBrowser;

using WCClient;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.Models;

namespace WCClient.Forms
{
    public partial class frmReport : Net.HtmlUI.WinFormium
    {
        /// <summary>
        /// Released in Dispose when it is not null.
        /// </summary>
        private CfxContextMenuHandler contextMenuHandler;
        /// <summary>
        /// Holds the script text the page sent with its last load request; it runs verbatim after a
        /// sync completes, fails or is skipped, and stays empty until the first load request.
        /// </summary>
        private string CallBackJS = "";

        /// <summary>
        /// 导出报表
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnExportReport(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                // Without arguments the page gets no reply at all.
                if (e.Arguments == null || e.Arguments.Length == 0)
                {
                    return;
                }

                // A non-JSON argument throws here and is logged by the outer catch; a missing key
                // ends the export silently.
                JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                if (data == null || data[LookupString(35182)] == null || data[LookupString(158)] == null)
                {
                    return;
                }

                string json = data[LookupString(35182)].ToString();
                string name = data[LookupString(158)].ToString();

                SaveFileDialog dialog = new SaveFileDialog();
                dialog.Filter = ClientStateHost.DefaultsProvider.XBaBLM0Mhk();
                // The suggested file name is the report name plus a fixed suffix from the string
                // table.
                dialog.FileName = name + LookupString(35196);
                // Cancelling the dialog ends the export with no message to the page.
                if (dialog.ShowDialog() != DialogResult.OK)
                {
                    return;
                }

                // The path is copied out before the delegate is built, so the background work
                // never reads from the dialog.
                string filename = dialog.FileName;
                // Deserialising and writing happen inside this delegate so the caller returns at
                // once; an exception here is only logged, and the page then gets neither message.
                Action export = () =>
                {
                    try
                    {
                        DataTable table = JsonConvert.DeserializeObject<DataTable>(json);
                        bool success = NPOIHelper.DataTableToExcel(table, filename, true);

                        // BeginInvoke needs a live window handle; if the form has closed in the
                        // meantime, the result is dropped.
                        if (this.IsHandleCreated && !this.IsDisposed)
                        {
                            this.BeginInvoke(new Action(() =>
                            {
                                if (success)
                                {
                                    this.ExecuteJavascript(LookupString(365198) + AppContextHolder.ckoHg1SnKbxCSY1XYd.Bl2cVssC2A() + LookupString(7868));
                                    // The action log entry is written only for a successful
                                    // export.
                                    SynchCommonData.ReportActionLog(EnumActionModule.tjbb, EnumActionKind.none, EnumActionSub.export, LookupString(365252), "");
                                }
                                else
                                {
                                    this.ExecuteJavascript(LookupString(365270) + AppContextHolder.ckoHg1SnKbxCSY1XYd.ivyc3WlfM5() + LookupString(7868));
                                }
                            }));
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Log(@"处理布控报表离线数据时出现异常：" + ex.ToString());
                    }
                };
                // Queues the delegate asynchronously and returns without waiting; exceptions are
                // handled inside it.
                export.BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.Log(@"处理布控报表离线数据时出现异常：" + ex.ToString());
            }
        }

        /// <summary>
        /// 页面onload监听注册
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnPageLoadEnd(object sender, CfxOnLoadEndEventArgs e)
        {
            try
            {
                // Only the main frame triggers initSettings, so loads in sub-frames do not push
                // the settings again.
                if (e.Frame.IsMain) { 
                    JObject paras = new JObject();
                paras.Add(@"devicename", (string)Code.Common.AppInfo.AppTitle);
                paras.Add(@"operatorid", Config.OperatorID);
                paras.Add(@"operatorname", Config.OperatorName);
                paras.Add(@"groupid", Config.GroupID);
                paras.Add(@"api", Config.ServerURL);
                paras.Add(@"upload", Config.UploadURL);
                paras.Add(@"face", Config.FaceURL);
                paras.Add(@"img_camera", Config.AvatarURL);
                paras.Add(@"avatar", Config.Avatar);

                RoleItem r = OperatorCacheManager.GetCacheModel<RoleItem>("角色ID=" + Config.RoleID, "");
                // An uncached role sends an empty permission string.
                paras.Add(@"role", r == null ? "" : PermissionHelper.GetOperatorPermissionString(r.permission));
                List<DictionaryItem> bigroom = SettingCacheManager.GetCacheList<DictionaryItem>("字典ID=" + 4, "");
                paras.Add(@"bigroom", JToken.FromObject(bigroom));
                List<OperatorGroupItem> operator_groups = OperatorCacheManager.GetCacheList<OperatorGroupItem>(null, "");
                // Lists missing from the cache are sent as JSON null.
                paras.Add(@"operator_groups", operator_groups == null ? null : JToken.FromObject(operator_groups));
                List<SimpleOperatorItem> operators = OperatorCacheManager.GetOperators();
                paras.Add(@"operators", operators == null ? null : JToken.FromObject(operators));
                // All settings go to the page as one serialised JSON string argument of
                // initSettings.
                this.ExecuteJavascript(StringHelper.GetJsString("initSettings",JsonConvert.SerializeObject(paras, Formatting.None)));
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log(@"布控报表页面onload出现异常：" + ex.ToString());
            }
        }

        private void OnShowDevTools(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            ShowDevTools(null);
        }

        /// <summary>
        /// 调整开始和结束时间
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public bool VerifyDateTime(JObject data, ref DateTime beginTime, ref DateTime endTime)
        {
            bool result = true;
            // Range codes: 0 is an explicit range, 2 yesterday, 3 last 7 days, 4 last 30 days; any
            // other value keeps the default of today's midnight to now.
            int dateType = CheckData.Check_Int(data[@"range"]);

            DateTime now = DateTime.Now;
            // These defaults are set before the branch, so the relative ranges below start from
            // today's midnight.
            beginTime = new DateTime(now.Year, now.Month, now.Day, 0, 0, 0);
            endTime = DateTime.Now;
            if (dateType == 0)
            {
                //指定的日期范围
                beginTime = CheckData.Check_DateTime(data[@"begin"]);
                endTime = CheckData.Check_DateTime(data[@"end"]);
                // A missing, unparsable or reversed explicit range becomes the whole of today and
                // still returns true.
                if (beginTime == DateTime.MinValue || endTime == DateTime.MinValue || endTime < beginTime)
                {
                    //开始时间与结束时间换成当天的最大与最小值
                    beginTime = new DateTime(now.Year, now.Month, now.Day, 0, 0, 0);
                    endTime = new DateTime(now.Year, now.Month, now.Day, 23, 59, 59);
                }
                else
                {
                    // Example: an explicit range 91 days long gives 91.0, which is over 90, so the
                    // method returns false and shows the error; exactly 90 days passes.
                    double d = (endTime - beginTime).TotalDays;
                    if (d > 90)
                    {
                        result = false;
                        this.Chromium.ExecuteJavascript(StringHelper.GetJsString("showmsg", DefinedCulture.GetInstance().CG_00027, @"error"));
                    }
                }
            }
            else if (dateType == 2)
            {
                //昨天
                beginTime = beginTime.AddDays(-1);
                // From today's midnight, begin moves to yesterday's midnight and end becomes
                // yesterday at 23:59:59.
                endTime = beginTime.AddDays(1).AddSeconds(-1);
            }
            else if (dateType == 3)
            {
                //最近7天
                beginTime = beginTime.AddDays(-7);
            }
            else if (dateType == 4)
            {
                //最近30天
                beginTime = beginTime.AddDays(-30);
            }

            // Only an explicit range longer than 90 days returns false.
            return result;
        }

        /// <summary>
        /// 加载报表
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnLoadReport(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                // These values are overwritten by VerifyDateTime; on a false result no download
                // starts and the callback does not run.
                DateTime beginTime = DateTime.MinValue, endTime = DateTime.MinValue;
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    string js = e.Arguments[0].ToString();
                    JObject data = JsonConvert.DeserializeObject<JObject>(js);
                    if (data != null)
                    {
                        if (this.VerifyDateTime(data, ref beginTime, ref endTime))
                        {
                            // If the callback key is absent, the exception is logged and no load
                            // starts.
                            this.CallBackJS = data[@"callback"].ToString();
                            this.StartDownLoad(beginTime, endTime);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log(@"加载模块报表时出现异常：" + ex.ToString());
            }
        }
        /// <summary>
        /// Set after a failed sync or when no download was started; it keeps the next identical
        /// request from taking the early return below.
        /// </summary>
        private bool historySyncFailed = false;
        /// <summary>
        /// 开始下载报表
        /// </summary>
        /// <param name="begin"></param>
        /// <param name="end"></param>
        public void StartDownLoad(DateTime begin, DateTime end)
        {
            //本地统计的时间范围与用户选择的时间一样时不再执行下载
            if (begin == HistoryStartTime && end == HistoryEndTime && !historySyncFailed)
            {
                // Runs the callback without touching the sync state.
                this.Chromium.ExecuteJavascript(this.CallBackJS);
                return;
            }

            // The requested range is stored before the sync decision, so a later identical request
            // matches it.
            HistoryStartTime = begin;
            HistoryEndTime = end;
            historySyncFailed = false;

            //刚同步完数据且已下载的范围包含开始时间时，直接使用已有的数据
            if (AppGlobal.SyncHistoryMinTime != DateTime.MinValue && AppGlobal.SyncHistoryMaxTime != DateTime.MinValue &&
                AppGlobal.SyncHistoryMinTime <= begin && AppGlobal.LastSyncCompleteTime.AddMinutes(3) > DateTime.Now)
            {
                // Example: a sync that finished two minutes ago, with a synced minimum at or
                // before begin, is reused; the end time is not compared with the synced maximum.
                this.Chromium.ExecuteJavascript(this.CallBackJS);
                return;
            }

            // Handlers are removed first so repeated requests never stack duplicate subscriptions;
            // removing a handler that is not attached does nothing.
            AppGlobal.HistorySyncCompleted -= new HistorySyncCompletedHandler(this.OnHistorySyncCompleted);
            AppGlobal.HistorySyncFail -= new HistorySyncFailHandler(this.OnHistorySyncFail);
            AppGlobal.HistorySyncProgress -= new HistorySyncProgressHandler(this.OnHistorySyncProgress);

            //根据需要的下载范围和已有的下载范围的对比，可能需要增量下载
            bool needDownload = SynchHistoryData.Start(begin, end, @"tjbb");

            if (needDownload)
            {
                // The callback for a started download runs later from OnHistorySyncCompleted or
                // OnHistorySyncFail.
                AppGlobal.HistorySyncCompleted += new HistorySyncCompletedHandler(this.OnHistorySyncCompleted);
                AppGlobal.HistorySyncFail += new HistorySyncFailHandler(this.OnHistorySyncFail);
                AppGlobal.HistorySyncProgress += new HistorySyncProgressHandler(this.OnHistorySyncProgress);
            }
            else
            {
                // No download was started, so the callback runs now and the flag makes a repeat of
                // this range go through the sync path again.
                historySyncFailed = true;
                this.Chromium.ExecuteJavascript(this.CallBackJS);
            }

            // The global synced range widens to cover this request at once, before any download
            // finishes; it never shrinks.
            if (AppGlobal.SyncHistoryMinTime == DateTime.MinValue || begin < AppGlobal.SyncHistoryMinTime)
            {
                AppGlobal.SyncHistoryMinTime = begin;
            }

            if (AppGlobal.SyncHistoryMaxTime == DateTime.MinValue || end > AppGlobal.SyncHistoryMaxTime)
            {
                AppGlobal.SyncHistoryMaxTime = end;
            }
        }

        private void frmReport_Load(object sender, EventArgs e)
        {
            // The dev-tools hotkey is registered only when dev tools are enabled.
            if (AppGlobal.DevToolsEnabled())
            {
                WindowMessages.KeyCodes.RegisterDevToolsHotKey(this);
            }
        }
        protected override void WndProc(ref Message m)
        {
            // The base handler runs first, so normal message processing happens before the F12
            // check.
            base.WndProc(ref m);
            if (m.Msg == WindowMessages.KeyCodes.KeyDownMessage && (int)m.WParam == WindowMessages.KeyCodes.F12Key)
            {
                this.Chromium.ShowDevTools(null);
            }
        }
        private void OnHistorySyncProgress(int progress, string message)
        {
            // The progress value is ignored; only the message text reaches the page's jsDownload
            // function.
            this.Chromium.ExecuteJavascript(StringHelper.GetJsString("jsDownload", message, @"error"));
        }
        /// <summary>
        /// 下载失败
        /// </summary>
        /// <param name="filter"></param>
        private void OnHistorySyncFail(object filter)
        {
            // A failed sync still runs the callback, so the page reloads from whatever data is
            // held locally.
            // The range is kept for the export, but a repeat request for it downloads again.
            historySyncFailed = true;
            this.Chromium.ExecuteJavascript(this.CallBackJS);
        }
        private void OnHistorySyncCompleted()
        {
            // historySyncFailed stays false here, so a repeat of the same range runs the callback
            // straight away.
            this.Chromium.ExecuteJavascript(this.CallBackJS);
        }
        private void frmReport_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
            // Detaching stops the global sync events from calling into a closed form, and the
            // download is cancelled under the same key passed to SynchHistoryData.Start.
            AppGlobal.HistorySyncCompleted -= new HistorySyncCompletedHandler(this.OnHistorySyncCompleted);
            AppGlobal.HistorySyncFail -= new HistorySyncFailHandler(this.OnHistorySyncFail);
            AppGlobal.HistorySyncProgress -= new HistorySyncProgressHandler(this.OnHistorySyncProgress);
            SynchHistoryData.Instance.CancelDownload(@"tjbb");
        }

        protected override void Dispose(bool disposing)
        {
            // The context-menu handler is released before the base class disposes the form.
            if (disposing && contextMenuHandler != null)
            {
                contextMenuHandler.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets a maximised, centred window and wires the Load and FormClosing handlers defined in
        /// this class.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // frmReport
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(916, 799);
            this.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.Name = "tjbb";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "tjbb";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmReport_FormClosing);
            this.Load += new System.EventHandler(this.frmReport_Load);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Every JSON key, file suffix and script fragment in the export path is fetched by numeric
        /// id through this method.
        /// </summary>
        private static string LookupString(int id)
        {
            return StringResources.StringTable.uh64Pyi0bfp(id);
        }
    }
}
