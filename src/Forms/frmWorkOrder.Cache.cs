/*
 * Keeps two in-memory dictionaries, one of work orders and one of work-order sources, both keyed
 * by id, and feeds data into the hosted Chromium page. When the main frame finishes loading,
 * LoadWorkOrder runs asynchronously through delegate BeginInvoke. It collects configuration,
 * permissions, dictionaries and operator lists into one JSON object, then marshals a call to
 * win.MpMessage.readworkorderdata back onto the UI thread. ReLoadList fetches one work order in
 * the same way, refreshes the cache with it and passes it to win.MpMessage.loadoneworkorder.
 * UpdateBadge reads two untreated counts and reports them through AppGlobal on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.Data;
using WCClient.Code.Models;
using Chromium.Event;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Windows.Forms.Layout;
using System.Drawing.Drawing2D;
using System.Xml;
using System.Data.Common;
using System.Web;
using System.Runtime.CompilerServices;
using NPOI.SS.Formula.Functions;
using Chromium;
using Net.HtmlUI;

namespace WCClient.Forms
{
    public partial class frmWorkOrder : WinFormium
    {
        /// <summary>
        /// Work-order cache keyed by item id. UpdateToList adds or replaces entries, including from
        /// ReLoadList's background delegate, and GetWorkOrderFromCache reads them.
        /// </summary>
        private Dictionary<long, WorkOrderItem> cachelist = new Dictionary<long, WorkOrderItem>();
        /// <summary>
        /// Work-order source cache keyed by source id, filled only through UpdateSourceToList.
        /// </summary>
        private Dictionary<long, WorkOrderSourceItem> cachesourcelist = new Dictionary<long, WorkOrderSourceItem>();

        /// <summary>
        /// 从缓存读取工单
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public WorkOrderItem GetWorkOrderFromCache(long id)
        {
            // A missing id makes the indexer throw KeyNotFoundException, which the catch logs
            // before returning null, so callers must treat null as "not cached".
            try
            {
                return cachelist[id];
            }
            catch (Exception ex)
            {
                LogHelper.Log("获取工单缓存列表出错:" + ex.ToString());
                return null;
            }
        }

        /// <summary>
        /// 更新工单到缓存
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
                    // Indexer assignment overwrites any entry with the same id, so for duplicates
                    // the last one wins; for example, two items with id 5 leave the second one
                    // cached.
                    cachelist[item.id] = item;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("工单列表缓存出错:" + ex.ToString());
            }
        }

        /// <summary>
        /// 更新工单到缓存
        /// </summary>
        /// <param name="item"></param>
        public void UpdateToList(WorkOrderItem item)
        {
            try
            {
                // A null item is ignored; otherwise an existing entry with the same id is
                // replaced.
                if (item == null) return;
                cachelist[item.id] = item;
            }
            catch (Exception ex)
            {
                LogHelper.Log("工单列表缓存出错:" + ex.ToString());
            }
        }

        /// <summary>
        /// 更新工单来源到缓存
        /// </summary>
        /// <param name="item"></param>
        public void UpdateSourceToList(WorkOrderSourceItem item)
        {
            try
            {
                // A null item is ignored; an existing source with the same id is replaced.
                if (item == null) return;
                cachesourcelist[item.id] = item;
            }
            catch (Exception ex)
            {
                LogHelper.Log("新增来源缓存出错:" + ex.ToString());
            }
        }

        /// <summary>
        /// 从缓存读取工单来源
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public WorkOrderSourceItem GetWorkOrderSourceFromCache(long id)
        {
            try
            {
                // A missing id is logged and yields null, the same as GetWorkOrderFromCache.
                return cachesourcelist[id];
            }
            catch (Exception ex)
            {
                LogHelper.Log("获取工单来源缓存失败:" + ex.ToString());
                return null;
            }
        }

        /// <summary>
        /// 更新未处理工单红点
        /// </summary>
        public void UpdateBadge()
        {
            try
            {
                WorkOrderData order = new WorkOrderData();
                // count1 is the untreated count for the current operator and count2 is the count
                // for 0L. Both are read on the calling thread before the handle check, and only
                // the notification is marshalled to the UI thread.
                var count1 = order.GetUntreatedCount(WCClient.Code.Config.OperatorID);
                var count2 = order.GetUntreatedCount(0L);
                // BeginInvoke needs a live window handle, so the notification is dropped when the
                // handle does not exist yet or the form is disposed.
                if (!IsHandleCreated || IsDisposed) return;
                BeginInvoke(new Action(() =>
                {
                    AppGlobal.UntreatedWONotify(count1, count2);
                }));
            }
            catch (Exception ex)
            {
                LogHelper.Log("读取工单红点错误:" + ex.ToString());
            }
        }

        /// <summary>
        /// 读取单个工单
        /// </summary>
        /// <param name="id"></param>
        public void ReLoadList(long id)
        {
            try
            {
                // An id of 0 is ignored and nothing is queried.
                if (id == 0) return;
                // The query runs asynchronously so the caller is not blocked. The inner try/catch
                // is needed because exceptions thrown inside the background delegate never reach
                // the outer catch.
                new Action(() =>
                {
                    try
                    {
                        var data = new JObject();
                        var list = new WorkOrderData().GetWorkOrderList("a.id=" + id, null);
                        // The payload is {list, id}. When the query returns null the page still
                        // receives the id, with a null list.
                        data.Add("list", list == null ? null : JToken.FromObject(list));
                        data.Add("id", id);
                        // The cache is refreshed before the page is notified, and a null or empty
                        // result leaves the cache untouched.
                        UpdateToList(list);
                        if (!IsHandleCreated || IsDisposed) return;
                        BeginInvoke(new Action(() =>
                        {
                            // Dates are serialized with Consts.DateTimeConverter, and the script
                            // runs on the frame named MAIN_FRAME.
                            Chromium.Browser.GetFrame("MAIN_FRAME").ExecuteJavaScript("win.MpMessage.loadoneworkorder(" + JsonConvert.SerializeObject(data, Newtonsoft.Json.Formatting.None, new JsonConverter[] { WCClient.Code.Consts.DateTimeConverter }) + ")");
                        }));
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Log("ReLoadList()出错:" + ex.ToString());
                    }
                }).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                // This catch covers only creating and starting the background delegate.
                LogHelper.Log("ReLoadList()出错:" + ex.ToString());
            }
        }

        /// <summary>
        /// Builds the page's initial payload on a background thread and hands it to
        /// win.MpMessage.readworkorderdata.
        /// </summary>
        private void LoadWorkOrder()
        {
            try
            {
                var data = new JObject();
                data.Add("AccountID", JToken.FromObject(WCClient.Code.Config.AccountID));
                data.Add("OperatorID", JToken.FromObject(WCClient.Code.Config.OperatorID));
                data.Add("OperatorName", WCClient.Code.Config.OperatorName);
                data.Add("GroupID", JToken.FromObject(WCClient.Code.Config.GroupID));
                data.Add("ServerURL", Code.Config.ServerURL);
                data.Add("UploadURL", Code.Config.UploadURL);
                data.Add("FaceURL", Code.Config.FaceURL);
                data.Add("AvatarURL", Code.Config.AvatarURL);
                data.Add("MPHost", WCClient.Code.Config.MPHost);
                data.Add("WeChatHost", Code.Config.WeChatHost);
                data.Add("OperatorAvatar", WCClient.Code.Config.Avatar);
                data.Add("SendShortCut", JToken.FromObject(WCClient.Code.Config.UserSetting.SendShortCut));
                // The role is looked up by RoleID as a string, and when no role is found
                // Permission is sent as an empty string.
                var role = OperatorCacheManager.GetCacheModel<RoleItem>(string.Format("{0}", WCClient.Code.Config.RoleID), "");
                data.Add("Permission", role == null ? "" : PermissionHelper.GetOperatorPermissionString(role.permission));
                // Dictionary lists are keyed by the numeric DictionaryType value followed by "/",
                // and a null list is sent as JSON null.
                var sources = SettingCacheManager.GetCacheList<DictionaryItem>(string.Format("{0}/", (int)DictionaryType.Source), "");
                data.Add("WorkOrderSource", sources == null ? null : JToken.FromObject(sources));
                var operators = OperatorCacheManager.GetOperators();
                data.Add("Operators", operators == null ? null : JToken.FromObject(operators));
                var operatorGroups = OperatorCacheManager.GetCacheList<OperatorGroupItem>(null, "");
                data.Add("OperatorsGroup", operatorGroups == null ? null : JToken.FromObject(operatorGroups));
                data.Add("SourceFieldName", WCClient.Code.Config.CustomerFieldsName);
                data.Add("CustomerFields", WCClient.Code.Config.CustomerVisibleFields);
                var workOrderTypes = SettingCacheManager.GetCacheList<DictionaryItem>(string.Format("{0}/", (int)DictionaryType.WorkOrderType), "");
                data.Add("WorkOrderType", workOrderTypes == null ? null : JToken.FromObject(workOrderTypes));
                // The Roles key carries Selected, the work order to select when the form opens.
                data.Add("Roles", JToken.FromObject(Selected));
                // Skips the call when there is no window handle or the form is disposed, since
                // BeginInvoke would fail.
                if (!IsHandleCreated || IsDisposed) return;
                BeginInvoke(new Action(() =>
                {
                    // Unlike ReLoadList, this goes through ExecuteJavascript and serializes
                    // without the custom date converter.
                    ExecuteJavascript("win.MpMessage.readworkorderdata(" + JsonConvert.SerializeObject(data, Newtonsoft.Json.Formatting.None) + ")");
                }));
            }
            catch (Exception ex)
            {
                LogHelper.Log("LoadWorkOrder()出错:" + ex.ToString());
            }
        }

        protected override void WndProc(ref Message m)
        {
            // The base handler runs first. The dev-tools hot key is then handled on top of normal
            // processing.
            base.WndProc(ref m);
            // WParam carries the hot-key id, so other registered hot keys are ignored here.
            if (m.Msg == WinAPI.DevToolsMessage && (int)m.WParam == WinAPI.DevToolsKey)
            {
                Chromium.ShowDevTools();
            }
        }

        private void frmWorkOrder_Load(object sender, EventArgs e)
        {
            // The hot key is registered only when dev tools are enabled, so the WndProc branch cannot
            // fire otherwise.
            if (AppGlobal.DevToolsEnabled())
            {
                WinAPI.RegisterDevToolsHotKey(this);
            }
        }

        void _Browser_OnBeforePopup(object sender, CfxOnBeforePopupEventArgs e)
        {
            try
            {
                // Returning true cancels the popup in the embedded browser, and the target URL,
                // when one is present, is opened through CheckData.OpenBrowser.
                e.SetReturnValue(true);
                if (!string.IsNullOrEmpty(e.TargetUrl))
                {
                    CheckData.OpenBrowser(e.TargetUrl);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("_Browser_OnBeforePopup():" + ex.ToString());
            }
        }

        private void Chromium_LoadEnd(object sender, CfxOnLoadEndEventArgs e)
        {
            try
            {
                // Subframe loads are ignored, so the payload is sent once for each main-frame
                // load, including every reload.
                if (!e.Frame.IsMain)
                {
                    return;
                }
                // Runs LoadWorkOrder off the browser callback thread, and LoadWorkOrder marshals
                // its script call back itself.
                new Action(LoadWorkOrder).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.Log("CoolWebBrowser_LoadEnd出错:" + ex.ToString());
            }
        }
    }
}
