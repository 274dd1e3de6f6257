/*
 * Keeps in-memory caches of work orders and work-order sources keyed by id, and moves data between
 * the data layer and the embedded Chromium page of the work-order window. Payloads are built from
 * config, setting caches and WorkOrderData on a background delegate, serialized with Json.NET, and
 * handed to page script on the UI thread through BeginInvoke. BeginInvoke is only called once the
 * handle exists and the form is not disposed. Most methods catch and log their exceptions with a
 * "frmWorkOrder:" prefix instead of throwing.
 */
using System;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using WCClient.Code;
using WCClient.Code.Models;
using WCClient.Code.Data;
using Chromium;
using Chromium.Event;
using Chromium.WebBrowser;
using Net.HtmlUI;
using WCClient.Code.Common;

namespace WCClient.Forms
{
    public partial class frmWorkOrder : WinFormium
    {

        /// <summary>
        /// Sets up a maximized window, centred when restored, with a minimum width of 1000, and
        /// attaches frmWorkOrder_Load; layout is suspended while these are set and resumed without
        /// forcing an immediate layout pass.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new SizeF(8.0F, 15.0F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(1002, 713);
            this.Location = new Point(0, 0);
            this.MinimumSize = new Size(1000, 0);
            this.Name = "frmWorkOrder";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.WindowState = FormWindowState.Maximized;
            base.Load += new EventHandler(this.frmWorkOrder_Load);
            this.Text = "frmWorkOrder";
            this.ResumeLayout(false);
        }

        protected override void Dispose(bool disposing)
        {
            // Components are released only on an explicit Dispose call, not when running from a
            // finalizer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        public WorkOrderItem GetWorkOrderFromCache(long id)
        {
            try
            {
                // Any exception from the indexer is logged and turned into null, so callers must
                // treat null as "not available" whatever the cause.
                return cachelist[id];
            }
            catch (Exception ex)
            {
                LogHelper.Log(string.Concat("frmWorkOrder:", ex.ToString()));
                return null;
            }
        }

        //更新一批
        public void UpdateToList(List<WorkOrderItem> list)
        {
            try
            {
                // A null or empty batch leaves the cache untouched.
                if (list == null || list.Count == 0) return;

                foreach (var item in list)
                {
                    // Writing by id means an item replaces any cached entry with the same id, and
                    // within one batch the last duplicate wins; if an exception stops the loop,
                    // items already written stay in the cache.
                    cachelist[item.id] = item;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log(string.Concat("frmWorkOrder:", ex.ToString()));
            }
        }

        //更新
        public void UpdateToList(WorkOrderItem item)
        {
            try
            {
                if (item == null) return;

                cachelist[item.id] = item;
            }
            catch (Exception ex)
            {
                LogHelper.Log(string.Concat("frmWorkOrder:", ex.ToString()));
            }
        }

        public void UpdateSourceToList(WorkOrderSourceItem item)
        {
            try
            {
                // A null source is ignored rather than cached.
                if (item == null) return;

                cachesourcelist[item.id] = item;
            }
            catch (Exception ex)
            {
                LogHelper.Log(string.Concat("frmWorkOrder:", ex.ToString()));
            }
        }

        public WorkOrderSourceItem GetWorkOrderSourceFromCache(long id)
        {
            try
            {
                // As with work orders, a failed lookup is logged and yields null.
                return cachesourcelist[id];
            }
            catch (Exception ex)
            {
                LogHelper.Log(string.Concat("frmWorkOrder:", ex.ToString()));
                return null;
            }
        }
        public void UpdateBadge()
        {
            try
            {
                // Both counts are queried on the calling thread, once for the configured operator
                // id and once for 0; only the notification itself is marshalled to the UI thread.
                int count1, count2;
                WorkOrderData data = new WorkOrderData();
                count1 = data.GetUntreatedCount(WCClient.Code.Config.OperatorID);
                count2 = data.GetUntreatedCount(0);

                if (this.IsHandleCreated && !this.IsDisposed)
                {
                    this.BeginInvoke(new Action(() => AppGlobal.UntreatedWONotify(count1, count2)));
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log(string.Concat("frmWorkOrder:", ex.ToString()));
            }
        }

        #region events

        private void frmWorkOrder_Load(object sender, EventArgs e)
        {
            // The dev-tools hotkey is registered only when AppGlobal allows dev tools.
            if (AppGlobal.DevToolsEnabled()) WindowMessages.KeyCodes.RegisterDevToolsHotKey(this);
        }

        private void Chromium_OnLoadEnd(object sender, CfxOnLoadEndEventArgs args)
        {
            try
            {
                // Sub-frame loads are ignored, so the page receives its start-up data only when
                // the main frame finishes loading.
                if (!args.Frame.IsMain) return;

                // The payload is built through an asynchronous delegate call so cache and config
                // reads run on a worker thread, not on the browser callback thread.
                new System.Action(() =>
                {
                    try
                    {
                        JObject data = new JObject();

                        data.Add("accountId", Config.AccountID);
                        data.Add("customerFields", WCClient.Code.Config.CustomerFieldsName);
                        data.Add("customerVisibleFields", WCClient.Code.Config.CustomerVisibleFields);
                        data.Add("groupId", WCClient.Code.Config.GroupID);
                        data.Add("host", WCClient.Code.Config.ServerURL);
                        data.Add("mpHost", WCClient.Code.Config.MPHost);
                        data.Add("operatorId", WCClient.Code.Config.OperatorID);
                        data.Add("operatorName", WCClient.Code.Config.OperatorName);
                        // The cache key is built by concatenation, for example
                        // string.Concat("1015-", 4) gives "1015-4"; the status list below uses
                        // "1015-3".
                        data.Add("sourceData", JToken.FromObject(WCClient.Code.SettingCacheManager.GetCacheList<DictionaryItem>(string.Concat("1015-", 4), "")));
                        List<DictionaryItem> statusList = WCClient.Code.SettingCacheManager.GetCacheList<DictionaryItem>(string.Concat("1015-", 3), "");
                        // A missing cached list is sent as JSON null rather than passed to
                        // JToken.FromObject.
                        data.Add("statusData", statusList == null ? null : JToken.FromObject(statusList));
                        List<OperatorGroupItem> groupList = WCClient.Code.OperatorCacheManager.GetCacheList<OperatorGroupItem>(null, "");
                        data.Add("subsidiaryModels", groupList == null ? null : JToken.FromObject(groupList));
                        data.Add("uploadHost", WCClient.Code.Config.UploadURL);
                        List<SimpleOperatorItem> operators = WCClient.Code.OperatorCacheManager.GetOperators();
                        data.Add("usersInfo", operators == null ? null : JToken.FromObject(operators));


                        data.Add("webHost", WCClient.Code.Config.WeChatHost);
                        data.Add("avatar", WCClient.Code.Config.Avatar);
                        data.Add("faceHost", WCClient.Code.Config.FaceURL);
                        data.Add("avatarHost", WCClient.Code.Config.AvatarURL);
                        data.Add("sendShortCut", WCClient.Code.Config.UserSetting.SendShortCut);

                        RoleItem role = WCClient.Code.OperatorCacheManager.GetCacheModel<RoleItem>(string.Concat("1014-", WCClient.Code.Config.RoleID), "");
                        // The role is looked up under "1014-" plus the configured role id; when it
                        // is not cached the page gets an empty permission string.
                        data.Add("permission", role == null ? "" : WCClient.Code.PermissionHelper.GetOperatorPermissionString(role.permission));
                        data.Add("selected", Selected);

                        if (this.IsHandleCreated && !this.IsDisposed)
                        {
                            // The object is serialized compactly and spliced directly into the
                            // call pageObj.loadData(...), which must run on the UI thread.
                            this.BeginInvoke(new System.Action(() => this.ExecuteJavascript(string.Concat("pageObj.loadData(", Newtonsoft.Json.JsonConvert.SerializeObject(data, Formatting.None), ")"))));
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Log(string.Concat("frmWorkOrder:", ex.ToString()));
                    }
                }).BeginInvoke(null, null);


            }
            catch (Exception ex)
            {
                LogHelper.Log(string.Concat("frmWorkOrder:", ex.ToString()));
            }
        }

        public void LoadOne(long id)
        {
            try
            {
                // An id of 0 is treated as "nothing to load".
                if (id == 0) return;

                new System.Action(() =>
                {

                    List<WorkOrderItem> list = null;
                    try
                    {
                        //先同步获取列表中的该项
                        WorkOrderData workOrderData = new WorkOrderData();
                        // The filter argument is the literal prefix followed by the id, so id 42
                        // gives "36553642".
                        list = workOrderData.GetWorkOrderList(string.Concat("365536", id), null);

                        JObject data = new JObject();

                        data.Add("workorder", list == null ? null : JToken.FromObject(list));
                        data.Add("workOrderId", id);

                        // The cache is refreshed before the script call is queued, so it already
                        // holds the fetched items when window.loadOne runs.
                        UpdateToList(list);

                        if (this.IsHandleCreated && !this.IsDisposed)
                        {
                            this.BeginInvoke(new System.Action(() =>
                            {
                                // Unlike loadData, this payload is serialized with the shared
                                // DateTimeConverter and sent straight to the browser's main frame.
                                this.Chromium.Browser.MainFrame.ExecuteJavaScript(string.Concat("window.loadOne(", Newtonsoft.Json.JsonConvert.SerializeObject(data, Formatting.None, WCClient.Code.Consts.DateTimeConverter), ")"));
                            }));
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Log(string.Concat("frmWorkOrder:", ex.ToString()));
                    }

                }).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.Log(string.Concat("frmWorkOrder:", ex.ToString()));
            }
        }

        /// <summary>
        /// Base processing runs first; afterwards an F12 key-down message opens the Chromium dev
        /// tools.
        /// </summary>
        protected override void WndProc(ref Message m) 
        {
            // 在这里监听消息
            base.WndProc(ref m);

            // 检查是否是 F12 按键消息
            if (m.Msg == WindowMessages.KeyCodes.KeyDownMessage && (int)m.WParam == WindowMessages.KeyCodes.F12Key)
            {
                this.Chromium.ShowDevTools();
            }
        }

        private void Chromium_OnBeforePopup(object sender, CfxOnBeforePopupEventArgs args)
        {
            try
            {
                // Returning true cancels the popup window, and a non-empty target URL is opened
                // through CheckData.OpenBrowser instead.
                args.SetReturnValue(true);
                if (!string.IsNullOrEmpty(args.TargetUrl))
                    Code.Common.CheckData.OpenBrowser(args.TargetUrl);

            }
            catch (Exception ex)
            {
                // Errors from cancelling the popup or opening the URL are logged, not rethrown
                // into the Chromium callback.
                LogHelper.Log(string.Concat("frmWorkOrder:", ex.ToString()));
            }

        }

        #endregion
    }
}
