using System;
using System.Collections.Generic;
using Chromium.Remote.Event;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code.Common;
using WCClient.Code.Models;
using WCClient.Forms;

namespace WCClient.Code.JSObjects
{
    /// <summary>
    /// 工作单左侧列表：页面调用的方法
    /// </summary>
    public partial class JsWorkOrderLeftObject
    {
        /// <summary>
        /// 工单窗体
        /// </summary>
        frmWorkOrder frm = null;

        /// <summary>
        /// 初始化：清空搜索条件，读取第一页
        /// </summary>
        private void OnInit(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                curPage = 1;
                curWhere = string.Empty;
                new Action(() => LoadOrderList(1)).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                ShowErrorMessage("初始化异常！" + ex.ToString());
            }
        }

        /// <summary>
        /// 读取工单列表（参数：{"page":页码，从 1 起}，按当前搜索条件）
        /// </summary>
        private void OnGetOrderList(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments == null || e.Arguments.Length == 0)
                    return;

                JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                if (data == null)
                    return;

                curPage = CheckData.Check_Int(data["page"]);
                int page = curPage;
                new Action(() => LoadOrderList(page)).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                ShowErrorMessage("读取工单异常！" + ex.ToString());
            }
        }

        /// <summary>
        /// 按工单号查找（参数：工单号）
        /// </summary>
        private void OnSearchId(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments == null || e.Arguments.Length == 0)
                    return;

                long id = CheckData.Check_Long(e.Arguments[0].ToString());
                if (id <= 0)
                    return;

                curPage = 1;
                curWhere = "a.id=" + id.ToString();
                new Action(() => LoadOrderList(1)).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                ShowErrorMessage("查找工单异常！" + ex.ToString());
            }
        }

        /// <summary>
        /// 按条件搜索（参数：{"state":状态,"typeid":类型,"handler":处理人}，0 表示不限）
        /// </summary>
        private void OnSearchOrder(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments == null || e.Arguments.Length == 0)
                    return;

                JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                if (data == null)
                    return;

                List<string> where = new List<string>();
                int state = CheckData.Check_Int(data["state"]);
                if (state > 0) where.Add("a.state=" + state.ToString());
                int typeid = CheckData.Check_Int(data["typeid"]);
                if (typeid > 0) where.Add("a.typeid=" + typeid.ToString());
                int handler = CheckData.Check_Int(data["handler"]);
                if (handler > 0) where.Add("a.handler=" + handler.ToString());

                curPage = 1;
                curWhere = string.Join(" AND ", where);
                new Action(() => LoadOrderList(1)).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                ShowErrorMessage("搜索工单异常！" + ex.ToString());
            }
        }

        /// <summary>
        /// 读取工单来源（参数：工单号）
        /// </summary>
        private void OnGetSourceList(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            GetDetails(e, true);
        }

        /// <summary>
        /// 读取工单留言（参数：工单号）
        /// </summary>
        private void OnGetMessageList(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            GetDetails(e, false);
        }

        /// <summary>
        /// 从服务器读取工单详情（来源和留言）
        /// </summary>
        private void GetDetails(CfrV8HandlerExecuteEventArgs e, bool source)
        {
            try
            {
                if (e.Arguments == null || e.Arguments.Length == 0)
                    return;

                long id = CheckData.Check_Long(e.Arguments[0].ToString());
                if (id <= 0)
                    return;

                new Action(() =>
                {
                    try
                    {
                        string url = Config.ServerURL + "/workorderifo.ashx?method=getbatchworkorderdetails&aid=" + Config.AccountID + "&jsontext=" + DateTime.Now.Ticks;
                        string resp = RequestCommon.HttpGetData(url, "application/json", new Dictionary<string, string>()
                        {
                            { "JsonText", id.ToString() },
                        });

                        if (string.IsNullOrEmpty(resp))
                        {
                            ShowErrorMessage("读取工单详情失败！");
                            return;
                        }
                        JObject respObj = JsonConvert.DeserializeObject(resp) as JObject;
                        if (respObj == null || !CheckData.Check_Bool(respObj["success"]) || respObj["data"] == null)
                        {
                            ShowErrorMessage("读取工单详情失败！");
                            return;
                        }

                        BatchWorkOrderDetails details = JsonConvert.DeserializeObject<BatchWorkOrderDetails>(respObj["data"].ToString());
                        if (details == null)
                            return;

                        if (source)
                        {
                            foreach (WorkOrderSourceItem item in details.SourceList)
                            {
                                frm.UpdateSourceToList(item);
                            }
                        }

                        if (!frm.IsHandleCreated || frm.IsDisposed)
                            return;
                        frm.BeginInvoke(new Action(() =>
                        {
                            if (source)
                                frm.ExecuteJavascript("loadsourcelist(" + JsonConvert.SerializeObject(details.SourceList, Formatting.None, Consts.DateTimeConverter) + ")");
                            else
                                frm.ExecuteJavascript("loadmessagelist(" + JsonConvert.SerializeObject(details.MsgList, Formatting.None, Consts.DateTimeConverter) + ")");
                        }));
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Log("读取工单详情失败：" + ex.ToString());
                    }
                }).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                ShowErrorMessage("读取工单详情异常！" + ex.ToString());
            }
        }

        /// <summary>
        /// 按当前条件读取一页工单，交给页面
        /// </summary>
        private void LoadOrderList(int page)
        {
            try
            {
                int recordCount = 0;
                List<WorkOrderItem> list = workOrderData.GetWorkOrderList(page, MAX_REC_CNT, ref recordCount, curWhere, null);
                frm.UpdateToList(list);

                JObject data = new JObject();
                data.Add("list", list == null ? null : JToken.FromObject(list));
                data.Add("page", page);
                data.Add("count", recordCount);

                if (!frm.IsHandleCreated || frm.IsDisposed)
                    return;
                frm.BeginInvoke(new Action(() =>
                {
                    frm.ExecuteJavascript("loadorderlist(" + JsonConvert.SerializeObject(data, Formatting.None, Consts.DateTimeConverter) + ")");
                }));
            }
            catch (Exception ex)
            {
                LogHelper.Log("读取工单列表失败：" + ex.ToString());
            }
        }

        /// <summary>
        /// 在页面上显示错误
        /// </summary>
        private void ShowErrorMessage(string message)
        {
            LogHelper.Log(message);
            if (frm == null || !frm.IsHandleCreated || frm.IsDisposed)
                return;
            frm.BeginInvoke(new Action(() =>
            {
                frm.ExecuteJavascript("showError('" + System.Web.HttpUtility.JavaScriptStringEncode(message) + "')");
            }));
        }
    }
}
