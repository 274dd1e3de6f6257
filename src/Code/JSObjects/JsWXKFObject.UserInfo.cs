/*
 * Sends user info, a message test and a script-page request from the page to the server, each as a
 * dictionary of string post fields passed to webkitBrowser.WXKFHttpRequest with a relative path.
 * Each method reads the reply the same way. A reply equal to "YM_Success" ends the method with no
 * handler queued. Any other reply is parsed as JSON, and one result handler is queued on the
 * browser's UI thread with BeginInvoke. A reply that is not a JSON object goes to the Empty
 * handler, a false or missing YM_Success goes to Fail, and a true one goes to Success or to a
 * YM_Code-specific handler.
 */
using System.Collections.Generic;
using System.Security.Cryptography;
using Chromium;
using WCClient.Properties;

using WCClient.Code.Common;


using WCClient.Forms;

using Chromium.Remote;

using Chromium.Remote.Event;

using Chromium.Event;

using System;



using WCClient;

using Newtonsoft.Json;

using Newtonsoft.Json.Linq;





using System.Windows.Forms;

using Chromium.WebBrowser;
using WCClient.Code;

namespace WCClient.Code.JSObjects
{
    public partial class JsWXKFObject : JSObject
    {
        /// <summary>
        /// 网页请求
        /// </summary>
        private void SetUserInfoWxkf(JObject data)
        {
            // Each field is read from the page's object through CheckData.Check_String, so the
            // request always carries these seven keys whatever the page supplied.
            Dictionary<string, string> postVars = new Dictionary<string, string>();
            postVars["YM_Page"] = CheckData.Check_String(data["YM_Page"]);//页面跳转
            postVars["YM_Account"] = CheckData.Check_String(data["YM_Account"]);
            postVars["YM_Phone"] = CheckData.Check_String(data["YM_Phone"]);
            postVars["YM_Email"] = CheckData.Check_String(data["YM_Email"]);
            postVars["YM_QQ"] = CheckData.Check_String(data["YM_QQ"]);
            postVars["YM_UserCode"] = CheckData.Check_String(data["YM_UserCode"]);//用户标识
            postVars["YM_UserZhucema"] = CheckData.Check_String(data["YM_UserZhucema"]);//账户注册码
            //发送的内容
            string result = webkitBrowser.WXKFHttpRequest("wxkf/setUserInfoWxkf.html", postVars, "");
            //请求发送
            if (String.Compare("YM_Success", result) != 0)
            {
                // The "as JObject" cast turns a JSON array or scalar reply into null, which lands
                // in the UserInfo_Empty branch below.
                JObject jsonObject =
                    JsonConvert.DeserializeObject(result) as JObject;
                // BeginInvoke on a WinForms control needs a created handle, so a reply arriving
                // before the handle exists is dropped with no handler run.
                if (this.webkitBrowser.IsHandleCreated)
                {
                    // A disposed browser likewise gets no queued call, and the reply is discarded.
                    if (!this.webkitBrowser.IsDisposed)
                    {
                        //如果解析使用JObject解析
                        if (jsonObject != null)
                        {
                            // Convert.ToBoolean on a missing YM_Success token receives null and
                            // returns false, so an object without that key is treated as a
                            // failure.
                            if (Convert.ToBoolean(jsonObject["YM_Success"]))
                            {
                                //异步修改
                                webkitBrowser.BeginInvoke(new Action(UserInfo_Success));
                            }
                            else
                            {
                                //异步修改
                                webkitBrowser.BeginInvoke(new Action(UserInfo_Fail));
                            }
                        }
                        else
                        {
                            //异步修改
                            webkitBrowser.BeginInvoke(new Action(UserInfo_Empty));
                        }
                    }
                }
            }
        }


        /// <summary>
        /// 网页请求
        /// </summary>
        private void GetWxkfMsgTestData(JObject data)
        {
            // Unlike the other two requests, this one forwards the whole page object rather than
            // chosen fields.
            Dictionary<string, string> postVars = new Dictionary<string, string>();
            // The object is serialized to a single JSON string under YM_Data, so the server
            // receives every key the page sent, nested values included.
            postVars["YM_Data"] = JsonConvert.SerializeObject(data);
            //发送的内容
            string result = webkitBrowser.WXKFHttpRequest("msg/getWxkfMsgTestData.html", postVars, "");
            //请求发送
            if (String.Compare("YM_Success", result) != 0)
            {
                // The same parse and handle checks as in SetUserInfoWxkf apply here, with the
                // MsgTest handlers in place of the UserInfo ones.
                JObject jsonObject =
                    JsonConvert.DeserializeObject(result) as JObject;
                if (this.webkitBrowser.IsHandleCreated)
                {
                    if (!this.webkitBrowser.IsDisposed)
                    {
                        //如果解析使用JObject解析
                        if (jsonObject == null)
                        {
                            //异步修改
                            webkitBrowser.BeginInvoke(new Action(MsgTest_Empty));
                        }
                        else if (Convert.ToBoolean(jsonObject["YM_Success"]))
                        {
                            // On success, YM_Code "2" queues MsgTest_CodeFirst and "3" queues
                            // MsgTest_CodeSecond. Any other code, including a missing one, falls
                            // through to MsgTest_Success.
                            if (CheckData.Check_String(jsonObject["YM_Code"]) == "2")
                            {
                                //异步修改
                                webkitBrowser.BeginInvoke(new Action(MsgTest_CodeFirst));
                            }
                            else if (CheckData.Check_String(jsonObject["YM_Code"]) == "3")
                            {
                                //异步修改
                                webkitBrowser.BeginInvoke(new Action(MsgTest_CodeSecond));
                            }
                            else
                            {
                                //异步修改
                                webkitBrowser.BeginInvoke(new Action(MsgTest_Success));
                            }
                        }
                        else
                        {
                            //异步修改
                            webkitBrowser.BeginInvoke(new Action(MsgTest_Fail));
                        }
                    }
                }
            }
        }


        /// <summary>
        /// 网页请求
        /// </summary>
        private void GetScriptDataWxkf(JObject data)
        {
            // Only the page name is posted, and the original data object is kept so the failure
            // handler can receive it.
            Dictionary<string, string> postVars = new Dictionary<string, string>();
            // Check_String here means YM_Page is always present in the post, as in
            // SetUserInfoWxkf.
            postVars["YM_Page"] = CheckData.Check_String(data["YM_Page"]);//页面跳转
            //发送的内容
            string result = webkitBrowser.WXKFHttpRequest("script/getScriptDataWxkf.html", postVars, "");
            //请求发送
            if (String.Compare("YM_Success", result) != 0)
            {
                // Both jsonObject and data are captured by the failure lambda further down, so
                // Script_Fail sees the parsed reply together with the request that produced it.
                JObject jsonObject =
                    JsonConvert.DeserializeObject(result) as JObject;
                // The reply is dropped when the handle is missing, as in the other two methods.
                if (this.webkitBrowser.IsHandleCreated)
                {
                    // A disposed browser gets no queued handler, so a failed request is not
                    // reported through Script_Fail either.
                    if (!this.webkitBrowser.IsDisposed)
                    {
                        //如果解析使用JObject解析
                        if (jsonObject == null)
                        {
                            //异步修改
                            webkitBrowser.BeginInvoke(new Action(Script_Empty));
                        }
                        else if (Convert.ToBoolean(jsonObject["YM_Success"]))
                        {
                            // YM_Code is compared by its string form, so a numeric 1 and a string
                            // "1" both match. "1" takes the first branch, "4" queues
                            // Script_CodeSecond, and any other code queues Script_Success.
                            if (jsonObject["YM_Code"].ToString() == "1")
                            {
                                // Reset_LoginState runs on the calling thread and completes before
                                // Script_CodeFirst is queued, so the reset is already done when
                                // that UI handler executes.
                                Reset_LoginState();
                                //异步修改
                                webkitBrowser.BeginInvoke(new Action(Script_CodeFirst));
                            }
                            else if (jsonObject["YM_Code"].ToString() == "4")
                            {
                                //异步修改
                                webkitBrowser.BeginInvoke(new Action(Script_CodeSecond));
                            }
                            else
                            {
                                //异步修改
                                webkitBrowser.BeginInvoke(new Action(Script_Success));
                            }
                        }
                        else
                        {
                            //异步修改
                            webkitBrowser.BeginInvoke(new Action(() => Script_Fail(jsonObject, data)));
                        }
                    }
                }
            }
        }
    }
}
