/*
 * Hosts a Chromium page for work orders inside a WinForms window and moves data between the C#
 * side and the page's JavaScript. When the main frame finishes loading, FrameReady runs in the
 * background, gathers operator settings and cached lists into one JSON object, and calls the
 * page's init function on the UI thread. LoadOne fetches one work order by id in the background,
 * stores it in the id-keyed cache, and passes it to preloadj in the "workorder" frame. Each
 * background path checks that the window handle exists and the form is not disposed before
 * marshalling back with BeginInvoke.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using WCClient.Code.Data;
using WCClient.Code.Models;
using WCClient.Code.Common;
using WCClient.Code;

using Net.HtmlUI;
using Chromium;
using Chromium.WebBrowser;
using Chromium.Event;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace WCClient.Forms
{
    public partial class frmWorkOrder : WinFormium
    {

        /// <summary>
        /// 禁用新窗体弹出
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void Chromium_OnBeforePopup(object sender, CfxOnBeforePopupEventArgs args)
        {
            try
            {
                // Returning true cancels the popup, so Chromium never opens its own window and the
                // URL goes to CheckData.OpenBrowser instead.
                args.SetReturnValue(true);
                string url = args.TargetUrl;
                // An empty target URL still cancels the popup but opens nothing.
                if (!string.IsNullOrEmpty(url))
                {
                    CheckData.OpenBrowser(url);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("Chromium_OnBeforePopup" + ex.ToString());
            }
        }

        /// <summary>
        /// 加载完成事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void Chromium_OnLoadEnd(object sender, CfxOnLoadEndEventArgs args)
        {
            try
            {
                var caller = args.Frame;
                // Load-end fires once for each frame, so checking IsMain keeps FrameReady to one
                // run per main-document load.
                if (caller.IsMain)
                {
                    // Runs FrameReady asynchronously so the browser callback returns at once;
                    // FrameReady marshals back to the UI thread itself.
                    new Action(FrameReady).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("Chromium_OnLoadEnd" + ex.ToString());
            }
        }

        public void LoadOne(long id)
        {
            try
            {
                // An id of 0 means there is no order, so nothing is queried or sent.
                if (id == 0)
                {
                    return;
                }
                new Action(delegate ()
                {
                    try
                    {
                        var data = new JObject();
                        // The filter is built as text, so id 42 becomes "uuid=42"; the result may
                        // be null.
                        var workorderlist = new WorkOrderData().GetWorkOrderList("uuid=" + id, null);

                        // A null list is sent to the page as JSON null rather than an empty array.
                        data.Add("data", workorderlist == null ? null : JToken.FromObject(workorderlist));
                        data.Add("method", id);

                        // The cache is updated before the handle check, so it is refreshed even
                        // when the form has already closed.
                        this.UpdateToList(workorderlist);
                        // BeginInvoke needs a live window handle, so a closed or unbuilt form
                        // skips the page update.
                        if (!this.IsHandleCreated || this.IsDisposed)
                        {
                            return;
                        }
                        this.BeginInvoke(new Action(delegate ()
                        {
                            // Targets the frame named "workorder" rather than the main frame, and
                            // serializes dates with Consts.DateTimeConverter.
                            this.Chromium.Browser.GetFrame("workorder").ExecuteJavaScript("preloadj(" + JsonConvert.SerializeObject(data, Formatting.None, Consts.DateTimeConverter) + ")");
                        }));
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Log("LoadOne " + ex.ToString());
                    }
                }).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                // This catch only covers starting the delegate; errors during the work itself are
                // logged by the inner catch.
                LogHelper.Log("LoadOne " + ex.ToString());
            }
        }

        private void StockBrowser_Load(object sender, EventArgs e)
        {
            // The DevTools system-menu item is added only when AppGlobal allows it; WndProc reacts
            // when that item is clicked.
            if (AppGlobal.DevToolsEnabled())
            {
                SystemMenuHelper.AddDevToolsItem(this);
            }
        }

        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            // The base handler runs first so normal system commands keep working; only the custom
            // menu id opens DevTools.
            base.WndProc(ref m);

            if (m.Msg == SystemMenuHelper.WM_SYSCOMMAND && (int)m.WParam == SystemMenuHelper.DevToolsItemId)
            {
                this.Chromium.ShowDevTools(null);
            }
        }

        #region Cache

        /// <summary>
        /// 从缓存中获取订单数据
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public WorkOrderItem GetWorkOrderFromCache(long id)
        {
            try
            {
                // Any exception from the lookup, such as an uncached id, is logged and turned into
                // null, so callers must check for null.
                return cachelist[id];
            }
            catch (Exception ex)
            {
                LogHelper.Log("GetWorkOrderFromCache " + ex.ToString());
                return null;
            }
        }

        /// <summary>
        /// 更新订单缓存
        /// </summary>
        /// <param name="list"></param>
        public void UpdateToList(List<WorkOrderItem> list)
        {
            try
            {
                // A null or empty list leaves the cache unchanged.
                if (list == null || list.Count == 0) return;
                foreach (var item in list)
                {
                    // Assigning by id overwrites any entry already stored, so if the list repeats
                    // an id, the last item wins.
                    cachelist[item.id] = item;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("UpdateToList" + ex.ToString());
            }
        }

        /// <summary>
        /// 更新订单缓存
        /// </summary>
        /// <param name="item"></param>
        public void UpdateToList(WorkOrderItem item)
        {
            try
            {
                // A null item is ignored, so the cache never gets an entry from it.
                if (item == null) return;
                cachelist[item.id] = item;
            }
            catch (Exception ex)
            {
                LogHelper.Log("UpdateToList" + ex.ToString());
            }
        }

        /// <summary>
        /// 更新订单来源缓存
        /// </summary>
        /// <param name="item"></param>
        public void UpdateSourceToList(WorkOrderSourceItem item)
        {
            try
            {
                if (item == null) return;
                // Same overwrite-by-id rule as the order cache, kept in the separate source cache.
                cachesourcelist[item.id] = item;
            }
            catch (Exception ex)
            {
                LogHelper.Log("UpdateSourceToList" + ex.ToString());
            }
        }

        /// <summary>
        /// 从缓存中获取订单来源数据
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public WorkOrderSourceItem GetWorkOrderSourceFromCache(long id)
        {
            try
            {
                // Same null-on-failure behaviour as GetWorkOrderFromCache.
                return cachesourcelist[id];
            }
            catch (Exception ex)
            {
                LogHelper.Log("GetWorkOrderSourceFromCache " + ex.ToString());
                return null;
            }
        }
        #endregion

        #region Badge
        /// <summary>
        /// Runs both count queries on the calling thread, then passes the results to the UI thread
        /// for the notification.
        /// </summary>
        public void UpdateBadge()
        {
            try
            {
                WorkOrderData data = new WorkOrderData();
                // Counts untreated orders for the signed-in operator; the second query covers
                // everyone.
                int count1 = data.GetUntreatedCount(Config.OperatorID);
                int count2 = data.GetUntreatedCount(0);//全部
                if (!this.IsHandleCreated || this.IsDisposed)
                {
                    return;
                }
                this.BeginInvoke(new Action(delegate ()
                {
                    // Passes the operator's own count first and the overall count second.
                    AppGlobal.UntreatedWONotify(count1, count2);
                }));

            }
            catch (Exception ex)
            {
                LogHelper.Log("UpdateBadge" + ex.ToString());
            }
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            // Releases designer components only on explicit disposal, not during finalization.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要使用代码编辑器修改
        /// 此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // frmWorkOrder
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1002, 713);
            this.Location = new System.Drawing.Point(0, 0);
            this.MinimumSize = new System.Drawing.Size(1000, 0);
            this.Name = "frmWorkOrder";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "frmWorkOrder";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Load += new System.EventHandler(this.StockBrowser_Load);
            this.ResumeLayout(false);
        }
        #endregion

        #region Helper Script
        /// <summary>
        /// Builds the init payload from Config, the operator and setting caches, and the current
        /// selection, then hands it to the page.
        /// </summary>
        private void FrameReady()
        {
            try
            {
                var data = new JObject();

                // Non-string values go through JToken.FromObject; string settings are added
                // directly.
                data.Add("AccountID", JToken.FromObject(Config.AccountID));
                data.Add("OperatorID", JToken.FromObject(Config.OperatorID));
                data.Add("OperatorName", Config.OperatorName);
                data.Add("GroupID", JToken.FromObject(Config.GroupID));
                data.Add("ServerURL", Config.ServerURL);
                data.Add("UploadURL", Config.UploadURL);
                data.Add("FaceURL", Config.FaceURL);
                data.Add("AvatarURL", Config.AvatarURL);
                data.Add("MPHost", Config.MPHost);
                data.Add("WeChatHost", Config.WeChatHost);
                data.Add("Avatar", Config.Avatar);
                data.Add("sendshortcut", JToken.FromObject(Config.UserSetting.SendShortCut));
                // The role is looked up under KEY_ROLE plus RoleID; a missing role sends an empty
                // permission string.
                var role = OperatorCacheManager.GetCacheModel<RoleItem>(OperatorCacheManager.KEY_ROLE + Config.RoleID, "");
                data.Add("OperationRight", role == null ? "" : PermissionHelper.GetOperatorPermissionString(role.permission));
                // The cache key joins KEY_FaceSetting with the numeric category value, so
                // quick-reply groups and quick replies use different keys.
                var groups = SettingCacheManager.GetCacheList<DictionaryItem>(SettingCacheManager.KEY_FaceSetting + (int)FaceSetting.Category.QuickReplyGroup, "");
                data.Add("quickreplygroup", groups == null ? null : JToken.FromObject(groups));
                var simples = OperatorCacheManager.GetOperators();
                // Key names such as "221operators" are sent exactly as written, so the page script
                // must use the same names.
                data.Add("221operators", simples == null ? null : JToken.FromObject(simples));
                var operatorgroups = OperatorCacheManager.GetCacheList<OperatorGroupItem>(null, "");
                data.Add("221groups", operatorgroups == null ? null : JToken.FromObject(operatorgroups));
                data.Add("CustomerFieldsName", Config.CustomerFieldsName);
                data.Add("customerfieldsvisible", Config.CustomerVisibleFields);
                var replyitems = SettingCacheManager.GetCacheList<DictionaryItem>(SettingCacheManager.KEY_FaceSetting + (int)FaceSetting.Category.QuickReply, "");
                data.Add("quickreplylist", replyitems == null ? null : JToken.FromObject(replyitems));
                data.Add("selected", JToken.FromObject(Selected));
                // This runs off the UI thread, so a closed form must be detected before calling
                // BeginInvoke.
                if (!this.IsHandleCreated || this.IsDisposed)
                {
                    return;
                }
                this.BeginInvoke(new Action(delegate ()
                {
                    // Calls init in the main document and uses default date serialization, unlike
                    // LoadOne's frame call.
                    this.ExecuteJavascript("init(" + JsonConvert.SerializeObject(data, Formatting.None) + ")");
                }));
            }
            catch (Exception ex)
            {
                // The log label names the load-end handler because FrameReady is started from
                // there.
                LogHelper.Log("Chromium_OnLoadEnd" + ex.ToString());
            }

        }


        #endregion

    }
}
