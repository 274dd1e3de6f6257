/*
 * Fetches a filtered, paged leave-message list from the server and sends replies to customers,
 * then reports each outcome to the embedded browser page by running JavaScript on the form wf. The
 * list filters come from instance state (status, date range, studioid), and the fetched items are
 * also handed to SetMessages. Both request methods do their HTTP work on the calling thread and
 * queue all browser calls onto wf's UI thread with BeginInvoke. Any exception is logged and
 * swallowed, so a failed request never reaches the page as an error.
 */
using Chromium.WebBrowser;
using Net.HtmlUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Web;
using WCClient.Code.Common;
using WCClient.Code.Models;

namespace WCClient.Code.JSObjects
{
    /// <summary>
    ///  留言板监听Jsobject
    /// </summary>
    public partial class JsLeaveMessageObject : JSObject
    {
        /// <summary>
        /// 加载留言列表
        /// </summary>
        public void LoadMessageList(int pageindex)
        {
            // success starts false, so any path that does not parse a usable response ends in the
            // failure branch of the UI callback.
            bool success = false;
            string result = string.Empty;
            int total = 0;
            string url = "";
            bool haspermission = false;
            JObject jo = null;
            JObject record = new JObject();
            List<LeaveMessageItem> list = null;

            try
            {
                var param = new Dictionary<string, string>();
                param.Add("status", this.status.ToString());
                param.Add("begintime", this.begintime.ToString("yyyy-MM-dd"));
                param.Add("endtime", this.endtime.ToString("yyyy-MM-dd"));
                param.Add("pageindex", pageindex.ToString());
                param.Add("studioid", this.studioid.ToString());

                // The operatorid filter is added only when the operator holds the listed
                // permission; otherwise the server receives no operator restriction.
                haspermission = PermissionHelper.CheckPermission(Config.Permission, EnumOperatorPermission.留言板v1);

                if (haspermission)
                {
                    param.Add("operatorid", Config.OperatorID.ToString());
                }

                // The Ticks value changes on every call, so two requests never share the same URL.
                url = Config.ServerURL + "/api/LeaveMessage/List?accountid=" + Config.AccountID.ToString() + "&v=" + DateTime.Now.Ticks;
                var resulthtml = RequestCommon.HttpGetData(url, "GET", param);

                // A raw response of "1" skips parsing, leaving list null, total 0 and success
                // false.
                if (string.Compare("1", resulthtml) != 0)
                {
                    jo = JsonConvert.DeserializeObject(resulthtml) as JObject;

                    if (!CheckData.Check_Bool(jo["success"]))
                    {
                        success = true;

                        // 留言的接口json
                        list = JsonConvert.DeserializeObject<List<LeaveMessageItem>>(jo["data"].ToString());
                        total = CheckData.Check_Int(jo["total"]);

                        this.SetMessages(list);
                    }
                    else
                    {
                        result = CheckData.Check_String(jo["message"]);
                    }
                }

                record.Add("studioid", this.studioid);
                // A null list is written as JSON null, not as an empty array.
                record.Add("list", list == null ? null : JToken.FromObject(list));
                record.Add("total", total);
                record.Add("pageindex", pageindex);

                // BeginInvoke needs a live window handle, so the update is dropped when the form
                // has no handle yet or is already disposed.
                if (!wf.IsHandleCreated || wf.IsDisposed)
                {
                    return;
                }

                wf.BeginInvoke(new Action(() =>
                {
                    if (success)
                    {
                        // The page receives the studioid, items, total and pageindex together, so
                        // it can tell which page and studio the data belongs to.
                        wf.Chromium.ExecuteJavascript("leavemessageapp.init(" + JsonConvert.SerializeObject(record, Formatting.None) + ")");
                    }
                    else
                    {
                        wf.Chromium.ExecuteJavascript("leavemessageapp.init(null)");
                        // The empty init call clears the list before the failure message is shown.
                        wf.Chromium.ExecuteJavascript("app.showmsg('" + JsConstMsg.GetRequestFailedMessage() + "')");
                    }
                }));
            }
            catch (Exception ex)
            {
                LogHelper.Log("LoadMessageList(" + ex.ToString());
            }
        }

        public void SendMessageToCustomer(long id, string content, int sendmode)
        {
            bool success = false;
            JObject jData = null;

            try
            {
                var param = new Dictionary<string, string>();
                param.Add("senderid", id.ToString());
                param.Add("content", content);
                param.Add("sendmode", sendmode.ToString());

                // SendRequest takes the sender, content and send mode and returns the raw response
                // text.
                String result = this.SendRequest(param);

                string message = string.Empty;

                // As in LoadMessageList, a response of "1" leaves jData null, which reaches the
                // page callback as null.
                if (string.Compare("1", result) != 0)
                {
                    jData = JsonConvert.DeserializeObject(result) as JObject;

                    if (!CheckData.Check_Bool(jData["success"]))
                    {
                        success = true;
                    }
                    else
                    {
                        message = CheckData.Check_String(jData["message"]);
                    }
                }

                if (!wf.IsHandleCreated || wf.IsDisposed)
                {
                    return;
                }

                // Only jData is passed on; the page reads the result from the raw JSON object
                // itself.
                wf.BeginInvoke(new Action(() => { SendMessageToCustomerCallBack(jData); }));
            }
            catch (Exception ex)
            {
                LogHelper.Log("SendMessageToCustomer(" + ex.ToString());
            }
        }

        /// <summary>
        ///  留言板->发送新留言弹窗callback
        /// </summary>
        /// <param name="success"></param>
        public void SendNewMessageSuccess(bool success)
        {
            // The page receives 1 on success and 0 on failure, followed by a failure message in
            // the 0 case.
            wf.Chromium.ExecuteJavascript("app.sendnewmsgcallBack(" + ((success ? "1" : "0")) +")");

            if (!success)
            {
                wf.Chromium.ExecuteJavascript("app.showmsg('" + JsConstMsg.GetRequestFailedMessage() + "')");
            }
        }

        /// <summary>
        ///  留言板->发送公众号消息弹窗callback
        /// </summary>
        /// <param name="data"></param>
        public void SendMessageToCustomerCallBack(JObject data)
        {
            // A null data object serializes to the JavaScript literal null.
            wf.Chromium.ExecuteJavascript("app.sendoamsgCallBack(" + JsonConvert.SerializeObject(data, Formatting.None) + ")");
        }
    }
}
