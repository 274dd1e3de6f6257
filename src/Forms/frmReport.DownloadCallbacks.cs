/*
 * Sends the report page its startup data and loads the history data the reports read. When the
 * main frame finishes loading, operator, permission, dictionary, group and operator lists are
 * packed into one JSON object and handed to page script. VerifyDateTime turns a requested period
 * into a begin/end pair, and StartDownLoad either answers at once for an already loaded range or
 * starts a history sync whose three AppGlobal callbacks answer the page through CallBackJS. The
 * historySyncFailed flag, shared by StartDownLoad and the failure paths, makes a failed range load
 * again. Closing the form unsubscribes the callbacks and cancels the download.
 */
#region

using System;
using System.Windows.Forms;
using System.Collections.Generic;

using Chromium;
using Chromium.Event;
using Chromium.Remote;
using Chromium.Remote.Event;
using Chromium.WebBrowser;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using Net.HtmlUI;
using WCClient.Code;
using WCClient.Code.Models;
using WCClient.Code.Common;

#endregion

namespace WCClient.Forms
{
    public partial class frmReport : WinFormium
    {
        #region 窗体加载事件

        /// <summary>
        /// The system-menu item is added only when AppGlobal allows developer tools; its click is
        /// handled in WndProc.
        /// </summary>
        private void frmReport_Load(object sender, EventArgs e)
        {
            //打开开发者调试工具
            if (AppGlobal.DevToolsEnabled())
                SystemMenuHelper.AddDevToolsItem(this);
        }

        #endregion

        private void browser_OnLoadEnd(object sender, CfxOnLoadEndEventArgs e)
        {
            try
            {
                // Subframes also raise load-end, so the data is pushed only once per page load,
                // for the main frame.
                if (!e.Frame.IsMain) return;

                JObject info = new JObject();
                info.Add(StringsHelper.Trans(4810), AppInfo.AppTitle);
                info.Add(StringsHelper.Trans(4150), Config.OperatorID);
                info.Add(StringsHelper.Trans(4122), Config.OperatorName);
                info.Add(StringsHelper.Trans(8768), Config.GroupID);
                info.Add(StringsHelper.Trans(8786), Config.ServerURL);
                info.Add(StringsHelper.Trans(8808), Config.UploadURL);
                info.Add(StringsHelper.Trans(8830), Config.FaceURL);
                info.Add(StringsHelper.Trans(8848), Config.AvatarURL);
                info.Add(StringsHelper.Trans(8870), Config.Avatar);

                // The role is read under a key made from a translated prefix plus Config.RoleID;
                // with no cached role an empty permission string is sent.
                RoleItem role = OperatorCacheManager.GetCacheModel<RoleItem>(StringsHelper.Trans(11936) + Config.RoleID, "");
                info.Add(StringsHelper.Trans(11954), role == null ? "" : PermissionHelper.GetOperatorPermissionString(role.permission));
                info.Add(StringsHelper.Trans(10936), PermissionHelper.GetAccountPermissionString(Config.AccountPermission));

                // The dictionary list is read under a key ending in the fixed suffix 4.
                List<DictionaryItem> dictionary = SettingCacheManager.GetCacheList<DictionaryItem>(StringsHelper.Trans(8894) + 4, "");
                info.Add(StringsHelper.Trans(12026), JToken.FromObject(dictionary));

                // Groups and operators are sent as JSON null when the cache returns null, so page
                // script must allow for null.
                List<OperatorGroupItem> groups = OperatorCacheManager.GetCacheList<OperatorGroupItem>(null, "");
                info.Add(StringsHelper.Trans(37500), groups == null ? null : JToken.FromObject(groups));

                List<SimpleOperatorItem> operators = OperatorCacheManager.GetOperators();
                info.Add(StringsHelper.Trans(8940), operators == null ? null : JToken.FromObject(operators));

                // The object is serialized without indentation and placed between two translated
                // script fragments, so the page gets it as one script call.
                this.ExecuteJavascript(StringsHelper.Trans(37532) + JsonConvert.SerializeObject(info, Formatting.None) + StringsHelper.Trans(702));
            }
            catch (Exception ex)
            {
                // A failure here is only logged, and the page then receives none of this data.
                LogHelper.Log(StringsHelper.Trans(37566) + ex.ToString());
            }
        }

        /// <summary>
        /// Both outputs are assigned on every path; false is returned only when a custom range is
        /// longer than 90 days. Type 0 is a custom range, 2 yesterday, 3 and 4 reach back 7 or 30
        /// days from today's midnight to now, and any other value keeps today's midnight to now.
        /// </summary>
        public bool VerifyDateTime(JObject data, ref DateTime beginTime, ref DateTime endTime)
        {
            //时间验证
            int type = CheckData.Check_Int(data[StringsHelper.Trans(13862)]);
            DateTime now = DateTime.Now;
            beginTime = new DateTime(now.Year, now.Month, now.Day, 0, 0, 0);
            endTime = DateTime.Now;

            if (type == 0)
            {
                beginTime = CheckData.Check_DateTime(data[StringsHelper.Trans(13882)]);
                endTime = CheckData.Check_DateTime(data[StringsHelper.Trans(13896)]);
                // Unparseable dates (MinValue) or a reversed range fall back to all of today,
                // 00:00:00 to 23:59:59, instead of failing.
                if (beginTime == DateTime.MinValue || endTime == DateTime.MinValue || endTime < beginTime)
                {
                    beginTime = new DateTime(now.Year, now.Month, now.Day, 0, 0, 0);
                    endTime = new DateTime(now.Year, now.Month, now.Day, 23, 59, 59);
                }
                else
                {
                    TimeSpan dur = endTime - beginTime;
                    // A range of exactly 90 days passes; one second more makes the page show the
                    // limit message and stops the load.
                    if (dur.TotalDays > 90)
                    {
                        this.Chromium.ExecuteJavascript(StringsHelper.Trans(37634) + QueryTexts.TimeRangeExceeded + StringsHelper.Trans(8428));
                        return false;
                    }
                }
            }
            else if (type == 2)
            {
                // End is derived from the shifted begin: at 15:00 today the range becomes
                // yesterday 00:00:00 to yesterday 23:59:59.
                beginTime = beginTime.AddDays(-1);
                endTime = beginTime.AddDays(1).AddSeconds(-1);
            }
            else if (type == 3)
                beginTime = beginTime.AddDays(-7);
            else if (type == 4)
                beginTime = beginTime.AddDays(-30);

            return true;
        }

        /// <summary>
        /// When the same range was already requested and the last sync did not fail, the page is
        /// answered at once with CallBackJS and nothing is fetched; CallBackJS must be set by the
        /// caller first.
        /// </summary>
        public void StartDownLoad(DateTime begin, DateTime end)
        {
            if (begin == HistoryStartTime && end == HistoryEndTime && !historySyncFailed)
            {
                this.Chromium.ExecuteJavascript(CallBackJS);
                return;
            }

            // The range is stored and the failure flag cleared before the sync starts, so a later
            // failure callback marks this range for reloading.
            HistoryStartTime = begin;
            HistoryEndTime = end;
            historySyncFailed = false;

            //取消订阅
            AppGlobal.HistorySyncCompleted -= CompletedCallBack;
            // All three handlers are removed before being added again, so repeated calls never
            // leave duplicate subscriptions that would answer the page several times per event.
            AppGlobal.HistorySyncFail -= HistoryFailedCallBack;
            AppGlobal.HistorySyncProgress -= ProgressCallBack;

            //启动历史记录获取
            var flag = SynchHistoryData.Start(begin, end, StringsHelper.Trans(24172));
            // When the sync does not start, the flag makes the next identical request retry, the
            // page is answered at once, and no handlers stay subscribed.
            if (flag == false)
            {
                historySyncFailed = true;
                this.Chromium.ExecuteJavascript(CallBackJS);
                return;
            }

            //订阅同步历史记录完成事件
            AppGlobal.HistorySyncCompleted += CompletedCallBack;

            //订阅同步历史记录出错事件
            AppGlobal.HistorySyncFail += HistoryFailedCallBack;

            //订阅同步历史记录进度事件
            AppGlobal.HistorySyncProgress += ProgressCallBack;
        }

        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
            // The menu item added on load arrives as WM_SYSCOMMAND with its id in WParam; base
            // handling runs first.
            if (m.Msg == SystemMenuHelper.WM_SYSCOMMAND && (int)m.WParam == SystemMenuHelper.DevToolsMenuId)
                this.Chromium.ShowDevTools();
        }

        private void ProgressCallBack(int progress, string data)
        {
            // The data text is placed between two translated fragments and run as page script.
            this.Chromium.ExecuteJavascript(StringsHelper.Trans(37338) + data + StringsHelper.Trans(8428));
        }

        /// <summary>
        /// Set by a failed sync and cleared when a new range starts; StartDownLoad checks it to
        /// decide whether the same range must load again.
        /// </summary>
        private bool historySyncFailed = false;

        private void HistoryFailedCallBack(object o)
        {
            // 回调客户端历史记录下载失败
            historySyncFailed = true;
            // The failure path runs the same CallBackJS as completion, so the page continues
            // either way.
            this.Chromium.ExecuteJavascript(CallBackJS);
        }

        private void CompletedCallBack()
        {
            // 回调客户端历史记录下载成功
            this.Chromium.ExecuteJavascript(CallBackJS);
        }

        private void Report_FormClosing(object sender, FormClosingEventArgs e)
        {
            //取消订阅
            AppGlobal.HistorySyncCompleted -= CompletedCallBack;
            AppGlobal.HistorySyncFail -= HistoryFailedCallBack;
            AppGlobal.HistorySyncProgress -= ProgressCallBack;
            // Unsubscribing stops AppGlobal events from calling into the closed form, and the
            // download is cancelled under the same translated key passed to Start.
            SynchHistoryData.Instance.CancelDownload(StringsHelper.Trans(24172));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
