/*
 * Builds a filter string for the work-order list from a script request and sends the matching page
 * back to the embedded browser. GetWorkOrderList is exposed to script through the Remote attribute
 * and returns at once, doing its work on a background task. That task resets the strWhere and
 * strOrderKind fields and appends a clause for each field present in data. It then passes them,
 * with the instance's pageIndex and pageCount, to _workorderHelper. The resulting list goes to the
 * parent form's UpdateToList and, on the UI thread, to loadWork_OrderList in the Work_Order frame;
 * errors inside the task are logged, not thrown.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Chromium;
using Chromium.WebBrowser;
using Newtonsoft.Json.Linq;
using WCClient.Code.Models;
using WCClient.Code.Common;
using System.Windows.Forms;
using Chromium.Remote;
using Newtonsoft.Json;
using WCClient.Code;
using System.Windows.Threading;
namespace WCClient.Code.JSObjects
{
    public partial class JsWorkOrderLeftObject : JSObject
    {
        /// <summary>
        /// 工单列表
        /// </summary>
        [Attribute.Remote]
        public void GetWorkOrderList(int orderkind, JObject data)
        {
            // Runs the query off the calling thread, so the script call returns before the list is
            // loaded; results reach the page only through the later ExecuteJavascript call.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    List<WorkOrderItem> list = null;
                    // strWhere is an instance field, so it is cleared here to keep clauses from a
                    // previous request out of this one.
                    this.strWhere = string.Empty;
                    // start and end default to now and are passed by ref to every GetDateRange
                    // call below, so each call begins from whatever the previous one left in them.
                    DateTime start = DateTime.Now;
                    DateTime end = DateTime.Now;
                    this.strOrderKind = "";
                    switch (orderkind)
                    {
                        case 0:
                            this.strOrderKind = "";
                            break;
                        case 1:
                            this.strOrderKind = "";
                            break;
                        case 2:
                            this.strOrderKind = "";
                            break;
                        case 3:
                            this.strOrderKind = "";
                            break;
                    }
                    bool onlyOwn = false;
                    // An operator without the k32 permission gets an extra clause further down
                    // that ties the rows to their own operator ID.
                    if (!PermissionHelper.CheckPermission(Config.Permission, EnumOperatorPermission.k32))
                    {
                        onlyOwn = true;
                    }
                    if (data[""] != null)
                    {
                        this.GetDateRange(data[""] as JObject, ref start, ref end);
                        this.strWhere = this.strWhere + "" + start.ToString("") + "" + end.ToString("") + "";
                    }
                    if (data[""] != null)
                    {
                        int firstValue = CheckData.Check_Int(data[""]);
                        // Only positive IDs add a clause; zero, negative or unparseable values
                        // leave the filter unchanged.
                        if (firstValue > 0)
                        {
                            this.strWhere = this.strWhere + "" + firstValue.ToString() + "";
                        }
                    }
                    if (onlyOwn)
                    {
                        // The current operator's ID is inserted three times, so a row can match
                        // that operator through any of three places in the clause.
                        this.strWhere = this.strWhere + "" + Config.OperatorID.ToString() + "" + Config.OperatorID.ToString() + "" + Config.OperatorID.ToString() + "";
                    }
                    if (data[""] != null)
                    {
                        int secondValue = CheckData.Check_Int(data[""]);
                        if (secondValue > 0)
                        {
                            this.strWhere = this.strWhere + "" + secondValue.ToString() + "";
                        }
                    }
                    string condition = string.Empty;
                    if (data[""] != null)
                    {
                        // GetInCondition turns the field's text into a clause; an empty result
                        // adds nothing.
                        condition = this.GetInCondition(data[""].ToString(), "");
                        if (!string.IsNullOrEmpty(condition))
                        {
                            this.strWhere = this.strWhere + condition + "";
                        }
                    }
                    if (data[""] != null)
                    {
                        condition = this.GetInCondition(data[""].ToString(), "");
                        if (!string.IsNullOrEmpty(condition))
                        {
                            this.strWhere = this.strWhere + condition + "";
                        }
                    }
                    if (data[""] != null)
                    {
                        this.GetDateRange(data[""] as JObject, ref start, ref end);
                        this.strWhere = this.strWhere + "" + start.ToString("") + "" + end.ToString("") + "";
                    }
                    if (data[""] != null)
                    {
                        this.GetDateRange(data[""] as JObject, ref start, ref end);
                        this.strWhere = this.strWhere + "" + start.ToString("") + "" + end.ToString("") + "";
                    }
                    if (data[""] != null)
                    {
                        int thirdValue = CheckData.Check_Int(data[""]);
                        if (thirdValue > 0)
                        {
                            this.strWhere = this.strWhere + "" + thirdValue.ToString() + "";
                        }
                    }
                    if (data[""] != null)
                    {
                        condition = this.GetInCondition(data[""].ToString(), "");
                        if (!string.IsNullOrEmpty(condition))
                        {
                            this.strWhere = this.strWhere + condition + "";
                        }
                    }
                    if (data[""] != null)
                    {
                        condition = data[""].ToString();
                        if (!string.IsNullOrEmpty(condition))
                        {
                            // Single quotes are doubled so the text stays inside a quoted literal
                            // in the filter, e.g. O'Neil becomes O''Neil.
                            this.strWhere = this.strWhere + "" + condition.Replace("'", "''") + "";
                        }
                    }
                    if (data[""] != null)
                    {
                        condition = data[""].ToString();
                        if (!string.IsNullOrEmpty(condition))
                        {
                            this.strWhere = this.strWhere + "" + condition.Replace("'", "''") + "";
                        }
                    }
                    // Removes the final three characters of the built filter when it ends with the
                    // checked suffix, so the string does not end with a dangling connector.
                    if (this.strWhere.EndsWith(""))
                    {
                        this.strWhere = this.strWhere.Substring(0, this.strWhere.Length - 3);
                    }
                    // The request object is replaced by the response payload; every read of the
                    // incoming fields is already done at this point.
                    data = new JObject();
                    // pageCount is passed by ref, so the helper updates the instance field that is
                    // sent back below with the list.
                    list = this._workorderHelper.GetWorkOrderList(1, this.pageIndex, ref this.pageCount, this.strWhere, this.strOrderKind);
                    data["workorderitems"] = list == null ? null : JToken.FromObject(list);
                    data["pageIndex"] = this.pageIndex;
                    data["pagecount"] = this.pageCount;
                    data[""] = 1;
                    this.parent.UpdateToList(list);
                    // The task runs off the UI thread, so browser calls go through BeginInvoke.
                    // They are skipped if the form has no handle or is disposed, in which case the
                    // page gets no update.
                    if (this.parent.IsHandleCreated && !this.parent.IsDisposed)
                    {
                        this.parent.BeginInvoke(new Action(() =>
                        {
                            // Serialises the payload with Consts.DateTimeConverter and hands it to
                            // loadWork_OrderList. Errors thrown here run later on the UI thread,
                            // so the catch below does not see them.
                            this.parent.Chromium.Browser.GetFrame("Work_Order").ExecuteJavascript(string.Format("loadWork_OrderList({0});", Newtonsoft.Json.JsonConvert.SerializeObject(data, Newtonsoft.Json.Formatting.None, Consts.DateTimeConverter)));
                        }));
                    }
                }
                catch (Exception error)
                {
                    // Only failures raised inside this task reach the log; the caller gets no
                    // error back.
                    LogHelper.Log("异步回调失败" + error.ToString());
                }
            });
        }
    }
}
