/*
 * Exposes native functions to JavaScript running in the Chromium page of the work-order form. The
 * page calls a registered name, and the handler reads its first argument as JSON. List and count
 * requests then run on a thread-pool thread through delegate BeginInvoke, query or sync work
 * orders through WorkOrderData, and marshal back to the form's UI thread. There they call the page
 * callbacks OnLoadWorkOrders or OnLoadWorkOrdersCount in the "contentFrame" frame. The filter,
 * sort and paging fields are shared state that every list request overwrites or reads.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using Chromium.Remote;
using Chromium.Remote.Event;
using Chromium.WebBrowser;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code.Common;
using WCClient.Code.Data;
using WCClient.Code.Models;
using WCClient.Forms;

namespace WCClient.Code.JSObjects
{
    public class JsWorkOrderObject : JSObject
    {
        /// <summary>
        /// Single data-access object shared by the list and count loaders, which may run at the
        /// same time on different pool threads.
        /// </summary>
        private WorkOrderData workOrder = new WorkOrderData();
        /// <summary>
        /// Nothing in this class changes pageIndex or pageSize, so every list request asks for page
        /// 1 with 50 rows.
        /// </summary>
        private int pageIndex = 1;
        private int pageSize = 50;
        /// <summary>
        /// Filled in through the ref argument of GetWorkOrderList after each list query; it is
        /// never sent to the page.
        /// </summary>
        private int pageCount = 0;
        /// <summary>
        /// Rebuilt from the action on every LoadWorkOrders call; order is then reset to null, not
        /// to an empty string.
        /// </summary>
        private string where = string.Empty;
        private string order = string.Empty;
        private frmWorkOrder frm=null;

        /// <summary>
        /// Binds five JavaScript names to handlers; note that the name "LoadHistory" is bound to
        /// execFun_UpdateSetting.
        /// </summary>
        internal JsWorkOrderObject(frmWorkOrder frm)
        {
            this.frm = frm;
            var funLoad = AddFunction("LoadWorkOrders");
            funLoad.Execute += new CfrV8HandlerExecuteEventHandler(execFun_LoadWorkOrders);
            var funLoadCount = AddFunction("LoadWorkOrdersCount");
            funLoadCount.Execute += new CfrV8HandlerExecuteEventHandler(execFun_LoadWorkOrdersCount);
            var funUpdateSetting = AddFunction("LoadHistory");
            funUpdateSetting.Execute += new CfrV8HandlerExecuteEventHandler(execFun_UpdateSetting);
            var funLoadWorkOrderEdit = AddFunction("WorkOrderEdit");
            funLoadWorkOrderEdit.Execute += new CfrV8HandlerExecuteEventHandler(execFun_LoadWorkOrderEdit);
            var opendevtools = AddFunction("opendevtools");
            opendevtools.Execute += new CfrV8HandlerExecuteEventHandler(execFun_opendevtools);
        }

        #region Javascript调用本地接口
        void execFun_LoadWorkOrderEdit(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {

                // A call without arguments returns with no reply to the page.
                if (e.Arguments == null || e.Arguments.Length == 0)
                {
                    return;
                }

                var viewData = Newtonsoft.Json.JsonConvert.DeserializeObject<ViewerData>(e.Arguments[0].ToString());
                // Opens the viewer only when the parsed data has at least one item; any parse
                // error is caught and logged.
                if (viewData != null && viewData.items.Count > 0)
                {
                    frmViewer.Instance.ShowViewer(viewData);
                }

            }
            catch (Exception ex)
            {
                LogHelper.Log("[{加载数据}]" + ex.ToString());
            }

        }

        /// <summary>
        /// Expects a JSON object such as {"action":"getStatusTab1"}; an empty object or a missing
        /// or empty action ends the call silently.
        /// </summary>
        void execFun_LoadWorkOrders(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments == null || e.Arguments.Length == 0) return;

                JObject search = Newtonsoft.Json.JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());

                if (search == null || search.Count == 0) { return; }

                var act = CheckData.Check_String(search["action"]);

                if (string.IsNullOrEmpty(act)) { return; }

                Action load = () => LoadWorkOrders(act);
                // Fire-and-forget: the V8 handler returns at once and the result reaches the page
                // later through OnLoadWorkOrders; EndInvoke is never called, so LoadWorkOrders
                // catches its own exceptions.
                load.BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.Log("{加载数据}" + ex.ToString());
            }
        }

        private void LoadWorkOrders(string act)
        {
            try
            {
                List<WorkOrderItem> list = null;
                bool onlyOwn = false;

                // Without k32 permission, the status-wide queries (tabs 4 and 5, getStatus9,
                // getAftersale10, getAll) are narrowed to rows this operator created, was assigned
                // or updated; the other actions already filter by operator.
                if (!PermissionHelper.CheckPermission(Config.Permission, EnumOperatorPermission.k32))
                    onlyOwn = true;

                this.where = string.Empty;
                this.order = null;

                // Actions must match exactly; for operator 7, "getStatusTab2" gives "Status=4 AND
                // AssignID_OP=7", and an unknown action returns before querying, so the page never
                // gets a callback.
                if (string.Compare(act, "getStatusTab0") == 0)
                    this.where = "CreateID_OP=" + Config.OperatorID.ToString() + " AND (Status=1 OR Status=2 OR Status=3)";

                else if (string.Compare(act, "getStatusTab1") == 0)
                    this.where = "(AssignID_OP=" + Config.OperatorID.ToString() + ")";

                else if (string.Compare(act, "getStatusTab2") == 0)
                    this.where = "Status=4 AND AssignID_OP=" + Config.OperatorID.ToString();

                else if (string.Compare(act, "getStatusTab3") == 0)
                    this.where = "(UpdateID_OP=" + Config.OperatorID.ToString() + ")";

                else if (string.Compare(act, "search") == 0)
                    this.where = "CreateID_OP=" + Config.OperatorID.ToString();

                else if (string.Compare(act, "getStatusTab4") == 0)
                    this.where = "Status=7" + (onlyOwn ? " AND (CreateID_OP=" + Config.OperatorID.ToString() + " OR AssignID_OP=" + Config.OperatorID.ToString() + " OR UpdateID_OP=" + Config.OperatorID.ToString() + ")" : "");

                else if (string.Compare(act, "getStatusTab5") == 0)
                    this.where = "Status=8" + (onlyOwn ? " AND (CreateID_OP=" + Config.OperatorID.ToString() + " OR AssignID_OP=" + Config.OperatorID.ToString() + " OR UpdateID_OP=" + Config.OperatorID.ToString() + ")" : "");

                else if (string.Compare(act, "getStatus9") == 0)
                    this.where = "Status=9" + (onlyOwn ? " AND (CreateID_OP=" + Config.OperatorID.ToString() + " OR AssignID_OP=" + Config.OperatorID.ToString() + " OR UpdateID_OP=" + Config.OperatorID.ToString() + ")" : "");

                else if (string.Compare(act, "getAftersale10") == 0)
                    this.where = "IsAfterSales=1" + (onlyOwn ? " AND (CreateID_OP=" + Config.OperatorID.ToString() + " OR AssignID_OP=" + Config.OperatorID.ToString() + " OR UpdateID_OP=" + Config.OperatorID.ToString() + ")" : "");

                else if (string.Compare(act, "getAll") == 0)
                    this.where = "Status>0" + (onlyOwn ? " AND (CreateID_OP=" + Config.OperatorID.ToString() + " OR AssignID_OP=" + Config.OperatorID.ToString() + " OR UpdateID_OP=" + Config.OperatorID.ToString() + ")" : "");

                else
                    return;

                list = workOrder.GetWorkOrderList(this.pageIndex, this.pageSize, ref this.pageCount, this.where, this.order);

                // The form may have closed while the query ran; calling BeginInvoke without a
                // handle or after disposal would throw.
                if (!frm.IsHandleCreated || frm.IsDisposed) return;

                frm.BeginInvoke(new Action(() =>
                {
                    // The JSON is JavaScript-string-encoded because it is placed inside a
                    // single-quoted literal, so the page receives text it must parse itself.
                    frm.Chromium.Browser.GetFrame("contentFrame").ExecuteJavaScript("OnLoadWorkOrders('" + System.Web.HttpUtility.JavaScriptStringEncode(Newtonsoft.Json.JsonConvert.SerializeObject(list, Newtonsoft.Json.Formatting.None)) + "');");
                }));
            }
            catch (Exception ex)
            {
                LogHelper.Log("{加载数据}" + ex.ToString());
            }
        }

        /// <summary>
        /// Ignores any arguments; counting depends only on the current operator, group and
        /// permission.
        /// </summary>
        void execFun_LoadWorkOrdersCount(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                Action load = LoadWorkOrdersCount;
                load.BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.Log("{加载数量}" + ex.ToString());
            }
        }

        private void LoadWorkOrdersCount()
        {
            try
            {
                // Syncs downloaded work orders into local data before counting, so the counts
                // include what was just fetched; the argument passed is 1000.
                var items = SynchCommonData.DownLoadWorkOrders(1000);
                workOrder.UpdateLocalData(items);

                bool onlyOwn = false;
                if (!PermissionHelper.CheckPermission(Config.Permission, EnumOperatorPermission.k32))
                    onlyOwn = true;

                // Uses the same k32 rule as LoadWorkOrders to decide whether counts cover only the
                // operator's own orders.
                var count = workOrder.GetWorkOrderCount(Config.OperatorID, Config.GroupID, onlyOwn);

                if (!frm.IsHandleCreated || frm.IsDisposed) return;

                frm.BeginInvoke(new Action(() =>
                {
                    frm.Chromium.Browser.GetFrame("contentFrame").ExecuteJavaScript("OnLoadWorkOrdersCount('" + Newtonsoft.Json.JsonConvert.SerializeObject(count, Newtonsoft.Json.Formatting.None) + "');");

                }));
            }
            catch (Exception ex)
            {
                LogHelper.Log("{加载数量}" + ex.ToString());
            }
        }

        private void execFun_opendevtools(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            // Has no try/catch, unlike the other handlers.
            frm.Chromium.ShowDevTools();
        }

        /// <summary>
        /// Reached from JavaScript as "LoadHistory"; expects {"key":..., "value":...}, and both
        /// must be present.
        /// </summary>
        void execFun_UpdateSetting(object sender, CfrV8HandlerExecuteEventArgs e)
        {

            try
            {
                // With no argument, indexing Arguments throws and the catch below logs it.
                var data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());

                if (data == null) return;

                if (data["key"] == null || data["value"] == null) return;

                // Both parts go through ToString, so a numeric or boolean JSON value is saved as
                // its text form.
                Config.UpdateSetting(data["key"].ToString(), data["value"].ToString());
            }
            catch (Exception ex)
            {
                LogHelper.Log("{保存设置}" + ex.ToString());
            }
        }

        #endregion
    }
}
