/*
 * Loads the first page of work orders for the left-hand panel on a background thread and returns
 * it to the page script. The requested kind and action become a post body and a query URL, both
 * kept in instance fields. The work-order service is then asked for page 1, which also updates the
 * shared cursor field. The list control is refreshed, and a JSON payload is posted to the browser
 * frame on the UI thread. Unknown actions end the call with no request and no callback, and errors
 * are logged rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Chromium.WebBrowser;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using WCClient.Code.Models;
using WCClient.Code.Common;
using Chromium.Remote;

namespace WCClient.Code.JSObjects
{
    public partial class JsWorkOrderLeftObject : JSObject
    {
        #region 页面调用方法
        /// <summary>
        /// 左边-获取工单信息
        /// </summary>
        public async Task GetWorkOrderBaseInfo(int orderkind, string act)
        {
            // Declared outside the lambda so that the later BeginInvoke closure captures the same
            // object.
            JObject data = null;
            await Task.Run(() =>
            {
                try
                {
                    bool onlyMine = false;
                    // Operators without permission k32 get owner filters, but only the
                    // state2–state6 URLs read this flag.
                    if (!PermissionHelper.CheckPermission(Config.Permission, EnumOperatorPermission.k32))
                        onlyMine = true;

                    List<WorkOrderItem> baseInfos = null;

                    // These are instance fields that outlive the call, so they are reset here to
                    // keep values from a previous call from carrying over.
                    this.orderInfoUrl = string.Empty;
                    this.postData = "kind=all";

                    // Only 0–3 select a specific kind; any other value, such as 7 or -1, keeps
                    // "kind=all".
                    if (orderkind == 0)
                        this.postData = "kind=0";
                    else if (orderkind == 1)
                        this.postData = "kind=1";
                    else if (orderkind == 2)
                        this.postData = "kind=2";
                    else if (orderkind == 3)
                        this.postData = "kind=3";

                    // string.Compare with two arguments is case-sensitive, so "Refresh" does not
                    // match here and ends at the final else.
                    if (string.Compare(act, "showpage") == 0)
                    {
                        // Only showpage adds the group ID and an empty sta parameter.
                        this.orderInfoUrl = string.Concat(new string[] { "/wx/py/QueryWorkOrderInfo.ashx?opr=", Config.OperatorID.ToString(), "&grp=", Config.GroupID.ToString(), "&sta=&cur=1" });
                    }
                    else if (string.Compare(act, "refresh") == 0)
                    {
                        this.orderInfoUrl = "/wx/py/QueryWorkOrderInfo.ashx?act=refresh&opr=" + Config.OperatorID.ToString() + "&cur=1";
                    }
                    else if (string.Compare(act, "search") == 0)
                    {
                        // Unlike showpage, refresh and searchmine, the search and state1 URLs
                        // carry no cur=1.
                        this.orderInfoUrl = "/wx/py/QueryWorkOrderInfo.ashx?act=search&opr=" + Config.OperatorID.ToString();
                    }
                    else if (string.Compare(act, "searchmine") == 0)
                    {
                        this.orderInfoUrl = "/wx/py/QueryWorkOrderInfo.ashx?act=searchmine&opr=" + Config.OperatorID.ToString() + "&cur=1";
                    }
                    else if (string.Compare(act, "state1") == 0)
                    {
                        this.orderInfoUrl = "/wx/py/QueryWorkOrderInfo.ashx?act=state1&opr=" + Config.OperatorID.ToString();
                    }
                    else if (string.Compare(act, "state2") == 0)
                    {
                        // With onlyMine set for operator 5, this appends
                        // "&creator=5&receiver=5&own=1"; state3–state6 also add handler=5.
                        this.orderInfoUrl = "/wx/py/QueryWorkOrderInfo.ashx?act=state2" + (onlyMine ? string.Concat(new string[] { "&creator=", Config.OperatorID.ToString(), "&receiver=", Config.OperatorID.ToString(), "&own=1" }) : "");
                    }
                    else if (string.Compare(act, "state3") == 0)
                    {
                        this.orderInfoUrl = "/wx/py/QueryWorkOrderInfo.ashx?act=state3" + (onlyMine ? string.Concat(new string[] { "&creator=", Config.OperatorID.ToString(), "&handler=", Config.OperatorID.ToString(), "&receiver=", Config.OperatorID.ToString(), "&own=1" }) : "");
                    }
                    else if (string.Compare(act, "state4") == 0)
                    {
                        this.orderInfoUrl = "/wx/py/QueryWorkOrderInfo.ashx?act=state4" + (onlyMine ? string.Concat(new string[] { "&creator=", Config.OperatorID.ToString(), "&handler=", Config.OperatorID.ToString(), "&receiver=", Config.OperatorID.ToString(), "&own=1" }) : "");
                    }
                    else if (string.Compare(act, "state5") == 0)
                    {
                        this.orderInfoUrl = "/wx/py/QueryWorkOrderInfo.ashx?act=state5" + (onlyMine ? string.Concat(new string[] { "&creator=", Config.OperatorID.ToString(), "&handler=", Config.OperatorID.ToString(), "&receiver=", Config.OperatorID.ToString(), "&own=1" }) : "");
                    }
                    else if (string.Compare(act, "state6") == 0)
                    {
                        this.orderInfoUrl = "/wx/py/QueryWorkOrderInfo.ashx?act=state6" + (onlyMine ? string.Concat(new string[] { "&creator=", Config.OperatorID.ToString(), "&handler=", Config.OperatorID.ToString(), "&receiver=", Config.OperatorID.ToString(), "&own=1" }) : "");
                    }
                    else
                    {
                        // This returns from the lambda only, so the task completes with no
                        // request, no list update and no callback.
                        return;
                    }

                    data = new JObject();

                    // Page 1 is always requested; cursor is passed by ref so the service can
                    // update it, and the updated value is what goes into the payload.
                    baseInfos = this.workOrder.GetWorkOrderList(1, this.pageSize, ref this.cursor, this.orderInfoUrl, this.postData);

                    // A null result is sent as JSON null under baselist instead of being left out.
                    data.Add("baselist", baseInfos == null ? null : JToken.FromObject(baseInfos));
                    data.Add("pagesize", this.pageSize);
                    data.Add("cursor", this.cursor);
                    data.Add("curpage", 1);

                    PageWo_WorkList.UpdateToList(baseInfos);

                    // The callback is skipped if the control has no window handle yet or has been
                    // disposed. The JSON text is wrapped by JsonConvert.ToString as a
                    // single-quoted JavaScript string literal, so the script function receives a
                    // string rather than an object.
                    if (PageWo_WorkList.IsHandleCreated && !PageWo_WorkList.IsDisposed)
                        PageWo_WorkList.BeginInvoke(new Action(() =>
                        {
                            //调用回调函数
                            PageWo_WorkList.Chromium.Browser
                                .GetFrame("frmContent")
                                .ExecuteJavaScript("GetWorkOrderLeftInfoCallBack(" + JsonConvert.ToString(JsonConvert.SerializeObject(data, Formatting.None, Consts.DateTimeConverter), '\'') + ")");
                        }));
                }
                catch (Exception ex)
                {
                    // Because the exception is caught here, the task still completes normally and
                    // the page receives no callback.
                    LogHelper.Log("工单分页查询失败，ex:" + ex.ToString());
                }
            });
        }
        #endregion
    }
}
