/*
 * Loads work orders through PTomLDNxjKY on background tasks and pushes the results into the
 * "workorditframe" page by calling JavaScript callbacks on the UI thread.
 * setWillWorkOrderListLimit fetches one page for display using the filter fields kiWmLKn0Osg and
 * Kp5mLndD8iZ, which setDataPro rebuilds. setDataPro builds a time and permission filter, fetches
 * up to 1000 orders, and pulls their details in batches of 30 from the server. It then hands
 * everything to QSSmLZZUryh. Both methods check I1DmLVJdBg6 before BeginInvoke and only log
 * failures.
 */
using Chromium;
using Chromium.WebBrowser;
using Net.HtmlUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using WCClient.Code.Common;
using WCClient.Code.Models;

namespace WCClient.Code.JSObjects
{
    /// <summary>
    /// 当页导航条
    /// </summary>
    public partial class JsWorkOrderLeftObject : JSObject
    {
        /// <summary>
        /// Returns at once; the work runs on a task, and the page gets the result through its
        /// call_back function.
        /// </summary>
        public void setWillWorkOrderListLimit(JObject data)
        {
            //页数
            int pageindex = 1;
            // When "page" is absent the first page is requested.
            if (data["page"] != null) pageindex = (int)data["page"];

            Task.Factory.StartNew(() =>
            {
                try
                {
                    List<WorkOrderItem> list = null;


                    #region 请求
                    // The captured variable is replaced with the response object, so render
                    // serializes the result rather than the request.
                    data = new JObject();
                    // The total page count is written back into XaCmL56oAGU through the out
                    // parameter. The filter arguments are whatever the last setDataPro call left
                    // in the two fields.
                    list = this.PTomLDNxjKY.GetWorkOrderList(pageindex, this.GN5mLbYnU0y, out this.XaCmL56oAGU, this.kiWmLKn0Osg, this.Kp5mLndD8iZ);
                    data.Add("list", list == null ? null : JToken.FromObject(list));
                    data.Add("rowcount", (JToken)this.GN5mLbYnU0y);
                    data.Add("totalpage", (JToken)this.XaCmL56oAGU);
                    data.Add("page", (JToken)pageindex);
                    #endregion

                    // The list reaches I1DmLVJdBg6 even when the page can no longer be rendered
                    // below.
                    this.I1DmLVJdBg6.UpdateToList(list);

                    // BeginInvoke on a WinForms control without a handle, or one already disposed,
                    // throws, so the callback is skipped.
                    if (!this.I1DmLVJdBg6.IsHandleCreated || this.I1DmLVJdBg6.IsDisposed)
                    {
                        return;
                    }
                    this.I1DmLVJdBg6.BeginInvoke(new Action(render));

                    //渲染前端
                    void render()
                    {
                        // The JSON is placed directly inside the call expression, giving
                        // call_back({...}).
                        this.I1DmLVJdBg6.Chromium.Browser.GetFrame("workorditframe").ExecuteJavaScript("call_back(" + JsonConvert.SerializeObject(data, Formatting.None, Consts.DateTimeConverter) + ")");
                    }

                }
                catch (Exception ex)
                {
                    // On failure the page gets no callback at all.
                    LogHelper.Log("[工单]获取数据出错" + ex.ToString());
                }
            });
        }

        /// <summary>
        /// 数据处理保存
        /// </summary>
        /// <param name="data">参数</param>
        public void setDataPro(JObject data)
        {
            string filename = string.Empty;

            Task.Factory.StartNew(() =>
            {
                try
                {
                    #region 请求
                    List<WorkOrderItem> sj_workorderList = null;
                    // The filter is rebuilt from empty on every call, so no clause from an earlier
                    // call remains.
                    this.kiWmLKn0Osg = string.Empty;
                    DateTime dt1 = DateTime.Now;
                    DateTime dt2 = DateTime.Now;
                    this.Kp5mLndD8iZ = "2023-01-01";

                    bool define = false;
                    // Without permission k32, the rows are limited to orders where this operator
                    // is the operator, master or assistant.
                    if (!PermissionHelper.CheckPermission(Config.Permission, EnumOperatorPermission.k32))
                    {
                        define = true;
                    }

                    if (data != null)
                    {
                        // wNOmLwFBIQo may set dt1 and dt2 from the request; whatever it leaves
                        // stays at the current time.
                        this.wNOmLwFBIQo(data, ref dt1, ref dt2);
                        // Every clause ends in "and" so the next one can be appended; the last
                        // "and" is removed below.
                        this.kiWmLKn0Osg = this.kiWmLKn0Osg + "CreateTime>='" + dt1.ToString("yyyy-MM-dd HH:mm:ss") + "' and CreateTime<='" + dt2.ToString("yyyy-MM-dd HH:mm:ss") + "' and";
                    }

                    if (define)
                    {
                        this.kiWmLKn0Osg = this.kiWmLKn0Osg + (define ? " (OperatorID=" + Config.OperatorID.ToString() + " or MasterID=" + Config.OperatorID.ToString() + " or AssistID=" + Config.OperatorID.ToString() + ") and" : "");
                    }

                    // For example, "CreateTime>='…' and CreateTime<='…' and" loses its final three
                    // characters. If no clause was added the filter stays empty.
                    if (this.kiWmLKn0Osg.EndsWith("and"))
                    {
                        this.kiWmLKn0Osg = this.kiWmLKn0Osg.Substring(0, this.kiWmLKn0Osg.Length - 3);
                    }

                    #region 获取数据
                    int Zsumpage = 0;
                    // Fetches up to 1000 matching orders in one request, starting from page 1.
                    sj_workorderList = this.PTomLDNxjKY.GetWorkOrderList(1, 1000, out Zsumpage, this.kiWmLKn0Osg, this.Kp5mLndD8iZ);
                    #endregion

                    bool success = true;
                    string error = string.Empty;
                    List<WorkOrderSourceItem> sourceList = null;
                    List<WorkOrderMessageItem> msgList = null;

                    if (sj_workorderList.Count > 0)
                    {
                        int page_num = 0;
                        //每页标数量
                        int pagesize = 30;
                        sourceList = new List<WorkOrderSourceItem>();
                        msgList = new List<WorkOrderMessageItem>();
                        BatchWorkOrderDetails batchWorkOrderDetails = null;
                        this.w9JmLXc5C4n = false;
                        // Takes 30 IDs per pass. The loop also ends if w9JmLXc5C4n becomes true.
                        while (!this.w9JmLXc5C4n)
                        {
                            // For 65 orders the passes take 30, 30 and 5 IDs.
                            string[] idslist = sj_workorderList.Skip(page_num * pagesize).Take(pagesize).ToList().Select(x => { return (string)x.WOID; }).ToArray();
                            if (idslist.Length != 0)
                            {
                                //获取idslist信息
                                string url = Config.ServerURL + "/workorderifo.ashx?method=getbatchworkorderdetails&aid=" + Config.AccountID + "&jsontext=" + DateTime.Now.Ticks;
                                // The batch IDs are sent as one comma-joined value under the key
                                // JsonText.
                                string resp = RequestCommon.HttpGetData(url, "application/json", new Dictionary<string, string>()
                                {
                                    { "JsonText", string.Join(",", idslist) },
                                });

                                JObject respObj = null;
                                // An empty reply, or one that is exactly "errcode", is treated as
                                // a failure.
                                if (!string.IsNullOrEmpty(resp) && string.Compare("errcode", resp) != 0)
                                {
                                    respObj = JsonConvert.DeserializeObject(resp) as JObject;
                                    if (!CheckData.Check_Bool(respObj["success"]))
                                    {
                                        success = false;
                                        // A single failed batch stops the batching and prevents
                                        // the save.
                                        break;
                                    }
                                    if (respObj["data"] != null)
                                    {
                                        batchWorkOrderDetails = JsonConvert.DeserializeObject<BatchWorkOrderDetails>(respObj["data"].ToString());
                                        // Sources and messages are collected across all batches
                                        // into one pair of lists.
                                        sourceList.AddRange(batchWorkOrderDetails.SourceList);
                                        msgList.AddRange(batchWorkOrderDetails.MsgList);
                                    }
                                }
                                else
                                {
                                    success = false;
                                    break;
                                }
                            }
                            // A short batch is the last one. With exactly 60 orders, the third
                            // pass finds no IDs and stops without a request.
                            if (idslist.Length == 0 || idslist.Length < pagesize) break;
                            page_num++;
                        }
                    }
                    #endregion

                    #region 开始保存
                    // Saves only when every batch succeeded. Otherwise error stays empty and the
                    // page is told success is false.
                    if (success)
                    {
                        success = this.QSSmLZZUryh(filename, sj_workorderList, sourceList, msgList, out error);
                    }
                    #endregion

                    if (!this.I1DmLVJdBg6.IsHandleCreated || this.I1DmLVJdBg6.IsDisposed)
                    {
                        return;
                    }
                    // The render step runs on the UI thread and reads the final success and error
                    // values.
                    this.I1DmLVJdBg6.BeginInvoke(new Action(render));

                    //渲染前端
                    void render()
                    {
                        AjaxData newdata = new AjaxData() { success = success, error = error };
                        this.I1DmLVJdBg6.Chromium.Browser.GetFrame("workorditframe").ExecuteJavaScript("rig_callback_btn_save(" + JsonConvert.SerializeObject(newdata, Formatting.None, Consts.DateTimeConverter) + ")");
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions are only logged, so rig_callback_btn_save is never called.
                    LogHelper.Log("[工单]保存数据出错" + ex.ToString());
                }
            });
        }
    }
}
