using System;
using System.Collections.Generic;
using System.Web;
using Chromium.Remote.Event;
using Chromium.WebBrowser;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code.Common;
using WCClient.Forms;

namespace WCClient.Code.JSObjects
{
    /// <summary>
    /// 短信平台js对象：启动（构造函数）、发送短信与短信服务状态回显
    /// </summary>
    public partial class JsSMSObject : JSObject
    {
        private frmSetting mainForm;

        internal JsSMSObject(frmSetting frm)
        {
            mainForm = frm;
            // 页面调用名即方法名；参数为 JSON 对象文本
            AddFunction("SubmitSmsData").Execute += (s, e) => RunRequest(e, SubmitSmsData);
            AddFunction("SendSmsData").Execute += (s, e) => RunRequest(e, SendSmsData);
            AddFunction("CheckSmsOpen").Execute += (s, e) => RunRequest(e, CheckSmsOpen);
            AddFunction("QuerySmsState").Execute += (s, e) => RunRequest(e, QuerySmsState);
        }

        /// <summary>
        /// 解析页面的第一个参数(JSON 对象)，在线程池中执行请求
        /// </summary>
        private void RunRequest(CfrV8HandlerExecuteEventArgs e, Action<JObject> request)
        {
            try
            {
                if (e.Arguments == null || e.Arguments.Length == 0)
                {
                    return;
                }
                JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                if (data == null)
                {
                    return;
                }
                request.BeginInvoke(data, null, null);
            }
            catch (Exception exp)
            {
                LogHelper.Log("短信请求：" + exp.ToString());
            }
        }

        /// <summary>
        /// 发送短信，结果由 ShowSendResult 显示
        /// </summary>
        private void SendSmsData(JObject data)
        {
            JObject jData = null;
            bool success = false;
            try
            {
                Dictionary<string, string> dictParams = new Dictionary<string, string>();
                dictParams.Add("data", HttpUtility.UrlEncode(JsonConvert.SerializeObject(data, Formatting.None)));
                string strResult = mainForm.ClientSmsHttpRequest("JSON", "/Sms/Send", dictParams, "");
                if (!string.IsNullOrEmpty(strResult))
                {
                    jData = JsonConvert.DeserializeObject(strResult) as JObject;
                    if (jData != null && !CheckData.Check_Bool(jData["error"]))
                    {
                        success = true;
                    }
                }
                if (mainForm.IsHandleCreated && !mainForm.IsDisposed)
                {
                    mainForm.BeginInvoke(new Action(() => ShowSendResult(success, jData)));
                }
            }
            catch (Exception exp)
            {
                LogHelper.Log("发送短信：" + exp.ToString());
            }
        }

        /// <summary>
        /// 显示短信服务状态：成功时把状态交给页面的回调(data.method)，否则提示失败
        /// </summary>
        private void ShowSmsState(JObject data, bool success, JObject jData)
        {
            if (success)
            {
                mainForm.Chromium.ExecuteJavascript(CheckData.Check_String(data["method"]) + "(" + JsonConvert.SerializeObject(jData, Formatting.None) + ");");
            }
            else
            {
                mainForm.Chromium.ExecuteJavascript("Phone.smsResponse('" + SmsTips.FailedTip() + "');");
            }
        }
    }
}
