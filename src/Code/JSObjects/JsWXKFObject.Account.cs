/*
 * Fetches account data by posting the request JSON through the form's request helper, then reports
 * the outcome to the page script on the UI thread. On success it also hands the returned "data" to
 * the "accountFrame" frame's account list; exceptions are only logged.
 */
using Chromium.WebBrowser;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Web;
using System.Windows.Forms;
using System;
using WCClient.Code.Common;
using WCClient.Code.Controls;


namespace WCClient.Code.JSObjects
{
    /// <summary>
    /// 微信客服JS通讯类
    /// </summary>
    public partial class JsWXKFObject : JSObject
    {


        /// <summary>
        /// 获取账号
        /// </summary>
        /// <param name="data"></param>
        private void GetAccount(JObject data)
        {
            try
            {
                string data_str = "";
                Dictionary<string, string> postData = new Dictionary<string, string>();
                // The whole request object travels as one URL-encoded JSON string under the
                // "params" key.
                postData["params"] = HttpUtility.UrlEncode(JsonConvert.SerializeObject(data));
                data_str = m_WinFormium.WXKFHttpRequest(WXKFHttpUri.GetWXKF_GetAccount, postData, "");

                // An empty reply ends the call with no callback to the page.
                if (string.Compare("", data_str) == 0)
                {
                    return;
                }

                JObject jobj = JsonConvert.DeserializeObject(data_str) as JObject;

                // BeginInvoke needs a live window handle, so nothing is posted once the form is
                // disposed or has no handle.
                if (m_WinFormium.IsHandleCreated == false || m_WinFormium.IsDisposed == true)
                {
                    return;
                }

                // A reply that parses to something other than a JSON object, such as an array,
                // becomes null through the as cast.
                if (jobj == null)
                {
                    m_WinFormium.BeginInvoke(new Action(OnAccountDataInvalid));
                    return;
                }

                m_WinFormium.BeginInvoke(new Action(() =>
                {
                    if (CheckData.Check_Bool(jobj["success"]))
                    {
                        //注入账号结果
                        m_WinFormium.Chromium.ExecuteJavascript("getAccountResult(" + WXKFScriptHelper.GetSuccessArgs() + ");");
                        // Success is signalled on the main frame before the list is set in the
                        // child frame.
                        m_WinFormium.Chromium.Browser.GetFrame("accountFrame").ExecuteJavaScript("setAccountList(" + jobj["data"].ToString() + ")");
                    }
                    else
                    {
                        m_WinFormium.Chromium.ExecuteJavascript("getAccountFailed(" + WXKFScriptHelper.GetFailArgs() + ");");
                    }
                }));
            }
            catch (Exception ex)
            {
                // The page gets no failure callback when an exception is caught here.
                LogHelper.Log("JsInterface_WXKF_GetAccount()" + ex.ToString());
            }
        }

        
    }
}
