/*
 * Two bridge methods let page script submit a JSON string of key/value pairs to the CRM endpoint
 * and receive the reply through global script callbacks. Each method deserialises the string into
 * a string dictionary and posts it with RequestCommon.HttpGetData to a URL built from Config. It
 * then parses the reply as a JObject and logs any exception instead of throwing. Finally it moves
 * to the form's UI thread with BeginInvoke to run script in the Chromium control, and skips the
 * callback if the form is disposed or has no handle.
 */
using System;
using System.Collections.Generic;
using Chromium.WebBrowser;
using WCClient;
using System.Windows.Forms;
using WCClient.Code.Common;
using WCClient.Code.JSObjects;
using Newtonsoft.Json;
using Chromium;

namespace WCClient.Code.JSObjects
{
    /// <summary>
    /// JS对象访问
    /// </summary>
    public partial class JsSCrmObject : JSObject
    {
        /// <summary>
        /// 227.带入参数 提交数据到接口 JS传入的参数String类型
        /// </summary>
        public void u_SCRMDataSubmitFromJS(string filter)
        {
                // Holds the defaults returned to script: page and pagesize echo the input, counts
                // are zero and data is null. If deserialising or a key lookup throws first, the
                // object stays partly filled and is still sent.
                Newtonsoft.Json.Linq.JObject jdata = new Newtonsoft.Json.Linq.JObject();
                try
                {
                    Dictionary<string, string> dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(filter);
                    jdata["page"] = dic["pageindex"];
                    jdata["pagesize"] = dic["pagesize"];
                    jdata["pagecount"] = 0;
                    jdata["total"] = 0;
                    jdata["data"] = null;
                    #region URL
                    // The Ticks value makes each request URL distinct.
                    string RequestURL = Config.ServerURL + "/?app=crm&controller=user&IdentityFlag=" + Config.AccountID + "&Times=" + DateTime.Now.Ticks;
                    #endregion

                    // Without the APIDEBUG permission, the operator id from Config overwrites any
                    // operatorid the script sent. With it, the script's value is posted unchanged.
                    if (!PermissionHelper.CheckPermission(Config.Permission, EnumOperatorPermission.APIDEBUG))
                    {
                        dic["operatorid"] = Config.OperatorID.ToString();
                    }

                    #region 解析返回数据
                    string ReadData = RequestCommon.HttpGetData(RequestURL, "post", dic);
                    if (ReadData != "")
                    {
                        Newtonsoft.Json.Linq.JObject DataJson = (Newtonsoft.Json.Linq.JObject)JsonConvert.DeserializeObject(ReadData);
                        // The reply fields are copied only when Check_Bool on the reply's success
                        // value returns false; otherwise the defaults stand.
                        if (!(WCClient.Code.Common.CheckData.Check_Bool(DataJson["success"])))
                        {
                            jdata["data"] = DataJson["msg"];
                            jdata["total"] = DataJson["count"];
                            // GetPageCount receives the reply's count and the requested page size,
                            // both converted with Check_Int.
                            jdata["pagecount"] = this.GetPageCount(WCClient.Code.Common.CheckData.Check_Int(DataJson["count"]), WCClient.Code.Common.CheckData.Check_Int(dic["pagesize"]));
                        }
                    }
                    #endregion
                }
                catch (Exception ex)
                {
                    WCClient.Code.Common.LogHelper.Log("227.带入参数 提交数据到接口 JS传入的参数String类型    错误:" + ex.ToString());
                }
                // Reached after a caught exception too, so script still gets the default object
                // unless the form is gone or its handle is not created.
                if (this.scrmForm.IsDisposed)
                {
                    return;
                }
                global::Net.HtmlUI.WinFormium WinForm = this.scrmForm;
                if (WinForm.IsHandleCreated)
                {
                    this.scrmForm.BeginInvoke(new Action(delegate
                    {
                        // The serialised JObject is spliced in as a JavaScript object literal
                        // argument.
                        WinForm.Chromium.ExecuteJavascript("CallBackDataSubmitFromJS(" + JsonConvert.SerializeObject(jdata) + ")");
                    }));
                }
                else
                {
                    return;
                }
        }

        /// <summary>
        /// 228.带入参数 提交数据到接口 JS传入的参数是Object
        /// </summary>
        public void u_SCRMDataObjectSubmitFromJS(string filter)
        {
            // Both locals are captured by the BeginInvoke delegate, which reads them after the
            // request has finished.
            bool success = false;
            Newtonsoft.Json.Linq.JToken jt = null;
            try
            {
                Dictionary<string, string> dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(filter);
                #region URL
                string RequestURL = Config.ServerURL + "/?app=crm&controller=user&IdentityFlag=" + Config.AccountID + "&Times=" + DateTime.Now.Ticks;
                #endregion

                #region 解析返回数据
                string ReadData = RequestCommon.HttpGetData(RequestURL, "post", dic);
                if (ReadData != "")
                {
                    Newtonsoft.Json.Linq.JObject DataJson = (Newtonsoft.Json.Linq.JObject)JsonConvert.DeserializeObject(ReadData);
                    if (!(WCClient.Code.Common.CheckData.Check_Bool(DataJson["success"])))
                    {
                        success = true;
                        jt = DataJson["msg"];
                    }
                }
                #endregion
            }
            catch (Exception ex)
            {
                WCClient.Code.Common.LogHelper.Log("228.带入参数 提交数据到接口 JS传入的参数是Object    错误:" + ex.ToString());
            }
            if (this.scrmForm.IsDisposed)
            {
                return;
            }
            global::Net.HtmlUI.WinFormium WinForm = this.scrmForm;
            if (WinForm.IsHandleCreated)
            {
                this.scrmForm.BeginInvoke(new Action(delegate
                {
                    if (success)
                    {
                        // On success two callbacks run in order: the shared
                        // CallBackDataSubmitFromJS with true and a message, then
                        // CallBackDataObjectSubmitFromJS with the reply's msg token as JSON.
                        WinForm.Chromium.ExecuteJavascript(string.Format("{0}(true,{1});", "CallBackDataSubmitFromJS", "\"操作成功!\""));
                        WinForm.Chromium.ExecuteJavascript("CallBackDataObjectSubmitFromJS(" + JsonConvert.SerializeObject(jt) + ")");
                    }
                    else
                    {
                        // Covers an empty reply, a non-matching success value and any caught
                        // exception; only the shared callback runs, with false.
                        WinForm.Chromium.ExecuteJavascript(string.Format("{0}(false,{1});", "CallBackDataSubmitFromJS", "\"操作异常,请稍后操作!\""));
                    }
                }));
            }
            else
            {
                return;
            }
        }
    }

}
