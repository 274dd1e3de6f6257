/*
 * Connects the page's work-order dialogue script to the server. Each public method sends a request
 * to the msghub action, parses the JSON reply and adds the returned update to workOrderData. It
 * then switches to workOrderForm's UI thread to pass the update, and the recounted totals, to
 * JavaScript functions in the embedded browser. Both methods share workOrderData and
 * workOrderForm. Both stop without touching the page if the form has no handle yet or is disposed.
 * Errors raised before the UI hand-off are logged, not thrown to the caller.
 */
using System;
using System.Collections.Generic;
using WCClient.Code.Common;
using WCClient.Code.Data;
using WCClient.Code.Models;
using WCClient.Forms;

namespace WCClient.Code.JSObjects
{
    /// <summary>
    /// 服务访疑
    /// </summary>
    public partial class JsWorkOrderDialogueObject : Chromium.WebBrowser.JSObject
    {
        /// <summary>
        /// 获取工单对话
        /// </summary>
        /// <param name="act"></param>
        /// <param name="orderid"></param>
        public void GetData(string act,string orderid)
        {
            try
            {
                // The node parameter is the current DateTime tick count, so the URL varies from
                // call to call.
                string url = Config.ServerURL + "?action=" + "msghub" + "&accountid=" + Config.AccountID +"&node="+ DateTime.Now.Ticks.ToString();
                // act is passed to RequestCommon.HttpGetData along with orderid, which is the only
                // form value sent.
                string result = RequestCommon.HttpGetData(url, act, new Dictionary<string, string>() { {"orderid",orderid} });
                // These locals are captured by the UI-thread delegate below, so they must hold
                // their final values before BeginInvoke is called.
                bool success = false;
                WorkOrderUpdateMsg updatemsg = null;
                WorkOrderCount count = null;
                // A reply that is exactly the text "success" is not parsed and leaves success
                // false, so the delegate takes its else branch.
                if (string.Compare("success", result) != 0)
                {
                    // If the reply is JSON but not an object, the as cast gives null and the
                    // indexer below throws; the outer catch logs it.
                    var jobject = Newtonsoft.Json.JsonConvert.DeserializeObject(result) as Newtonsoft.Json.Linq.JObject;
                    if (!CheckData.Check_Bool(jobject["success"]))
                    {
                        updatemsg = Newtonsoft.Json.JsonConvert.DeserializeObject<WorkOrderUpdateMsg>(jobject["updatemsg"].ToString());

                        // success becomes true only when the updatemsg field deserializes to a
                        // non-null object; a JSON null there leaves it false.
                        success = (updatemsg != null) ? true : false;

                        if (success)
                        {
                            // The update is added to workOrderData before the count is read from
                            // the same store.
                            workOrderData.AddWorkOrderItem(updatemsg.update);
                            count = workOrderData.GetWorkOrderCount(Config.OperatorID, Config.GroupID, false);
                            workOrderForm.UpdateToList(updatemsg.update);
                        }
                    }
                    else
                    {
                        string status = CheckData.Check_String(jobject["status"]);
                    }
                }
                // BeginInvoke needs a window handle and would throw without one, so the method
                // returns and the page is not updated.
                if (workOrderForm.IsHandleCreated == false)
                {
                    return;
                }
                if (workOrderForm.IsDisposed) return;
                // BeginInvoke queues this delegate on the form's UI thread and returns at once, so
                // the outer catch cannot see errors raised inside it; the inner try handles those.
                workOrderForm.BeginInvoke(new Action(delegate()
                {
                    try
                    {
                        if (success)
                        {
                            // Only the update part of the message goes to updateDatabase in the
                            // main frame; Consts.DateTimeConverter decides how its dates are
                            // written.
                            workOrderForm.Chromium.Browser.MainFrame.ExecuteJavaScript("updateDatabase(" + Newtonsoft.Json.JsonConvert.SerializeObject(updatemsg.update, Newtonsoft.Json.Formatting.None, Consts.DateTimeConverter) + ")");
                            if (count != null)
                            {
                                workOrderForm.Chromium.Browser.MainFrame.ExecuteJavaScript("updateWorkOrderCount(" + Newtonsoft.Json.JsonConvert.SerializeObject(count, Newtonsoft.Json.Formatting.None, Consts.DateTimeConverter) + ")");
                            }
                        }
                        else
                        {
                            // The script returned by this call is wrapped in try/catch so that an
                            // error in it is swallowed in the page.
                            workOrderForm.Chromium.ExecuteJavascript("try{" + LN8K0GDVoautjanoaK.ut9Du2WVWKguLglrjN.HoM6G6wN0S() + "}catch(e){}");
                        }
                    }
                    catch (Exception ex)
                    {
                        // The text is serialized so quotes and line breaks stay inside the JavaScript
                        // string literal.
                        workOrderForm.Chromium.ExecuteJavascript("alert(" + Newtonsoft.Json.JsonConvert.SerializeObject(ex.ToString()) + ")");
                    }
                }));
            }
            catch (Exception ex)
            {
                // Covers the request, the parsing and the store update, but not work done later
                // inside the delegate.
                LogHelper.Log("【ERROR】JsWorkOrderDialogueObject GetData Failed!," + ex.ToString());
            }
        }

        /// <summary>
        /// 提交对话内容
        /// </summary>
        /// <param name="orderid"></param>
        /// <param name="content"></param>
        /// <param name="replytype"></param>
        public void PostData(string orderid, string content, int replytype)
        {
            try
            {
                string url = Config.ServerURL + "?action=" + "msghub" + "&accountid=" + Config.AccountID +"&node="+ DateTime.Now.Ticks.ToString();
                string result = RequestCommon.HttpGetData(url, "savemsg", new Dictionary<string, string>() { { "orderid", orderid }, { "content", content }, { "replytype", replytype.ToString() } });
                bool success = false;
                WorkOrderCount count = null;
                WorkOrderUpdateMsg updatemsg = null;
                if (string.Compare("success", result) != 0)
                {
                    var jobject = Newtonsoft.Json.JsonConvert.DeserializeObject(result) as Newtonsoft.Json.Linq.JObject;
                    if (!CheckData.Check_Bool(jobject["success"]))
                    {
                        updatemsg = Newtonsoft.Json.JsonConvert.DeserializeObject<WorkOrderUpdateMsg>(jobject["updatemsg"].ToString());

                        success = (updatemsg != null) ? true : false;

                        // Unlike GetData, this also requires updatemsg.update to be non-null. If
                        // it is null, success stays true but count stays null, so the delegate
                        // runs only updateDatabase.
                        if (success && updatemsg.update != null)
                        {
                            workOrderData.AddWorkOrderItem(updatemsg.update);
                            workOrderForm.UpdateToList(updatemsg.update);
                            count = workOrderData.GetWorkOrderCount(Config.OperatorID, Config.GroupID, false);
                        }
                    }
                    else
                    {
                        string status = CheckData.Check_String(jobject["status"]);
                    }
                }

                if (workOrderForm.IsHandleCreated == false)
                {
                    return;
                }
                if (workOrderForm.IsDisposed) return;
                // This delegate runs on the UI thread after this method's try has been left, so
                // the catch below does not see exceptions thrown here.
                workOrderForm.BeginInvoke(new Action(delegate()
                {
                    if (success)
                    {
                        if (count != null)
                        {
                            // The count goes to the workorderlist frame. The whole update message,
                            // not only its update part, goes to the workorderdialogue frame.
                            workOrderForm.Chromium.Browser.GetFrame("workorderlist").ExecuteJavaScript("updateWorkOrderCount(" + Newtonsoft.Json.JsonConvert.SerializeObject(count, Newtonsoft.Json.Formatting.None, Consts.DateTimeConverter) + ")");
                        }
                        workOrderForm.Chromium.Browser.GetFrame("workorderdialogue").ExecuteJavaScript("updateDatabase(" + Newtonsoft.Json.JsonConvert.SerializeObject(updatemsg, Newtonsoft.Json.Formatting.None, Consts.DateTimeConverter) + ")");
                    }
                    else
                    {
                        workOrderForm.Chromium.ExecuteJavascript("try{" + LN8K0GDVoautjanoaK.ut9Du2WVWKguLglrjN.HoM6G6wN0S() + "}catch(e){}");
                    }
                }));
            }
            catch (Exception ex)
            {
                // Logs failures from the request, parsing and store update. The caller gets no
                // result in either case.
                LogHelper.Log("【ERROR】JsWorkOrderDialogueObject PostData Failed!," + ex.ToString());
            }
        }
    }
}
