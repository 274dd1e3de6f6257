/*
 * Relays group-user data between the embedded Chromium page and the server's WXService endpoints.
 * GetGroupUserList runs on the caller's thread: it parses the page's JSON filter, cancels the page
 * timeout through closeTimeOut, fetches the list and hands the parsed JSON to loadGroupUserList.
 * SetGroupUserList sends the same kind of request to the save endpoint on a new thread and reports
 * the outcome through showMsg. Every script call goes through BeginInvoke onto the form's UI
 * thread, and is skipped when the form has no handle yet or is disposed.
 */
using Chromium.WebBrowser;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using WCClient.Code.Common;

namespace WCClient.Code.JSObjects
{
    public partial class JsSCrmObject : JSObject
    {
        /// <summary>
        /// 获取客户信息
        /// </summary>
        /// <param name="filter"></param>
        public void GetGroupUserList(string filter)
        {
            Dictionary<string, string> dicData = default;
            string url = default, result = default;
            JObject obj = default;
            try
            {
                // filter must be a flat JSON object; a nested value or invalid JSON throws, and
                // the catch only logs it, so the page gets no callback.
                dicData = JsonConvert.DeserializeObject<Dictionary<string, string>>(filter);
                if (_form.IsHandleCreated && !_form.IsDisposed)
                {
                    //针对网络不好加载速度慢的时候，当超过6秒后重新加载页面
                    _form.BeginInvoke(new Action(() =>
                    {
                        _form.Chromium.ExecuteJavascript("closeTimeOut();");
                    }));
                }
                // The date value is the current tick count, so each request URL is unique.
                url = Config.ServerURL + "/WXService/GetGroupUserList" +
                    "?AccountID=" + Config.AccountID.ToString() +
                    "&date=" + DateTime.Now.Ticks.ToString();
                result = RequestCommon.HttpGetData(url, "application/x-www-form-urlencoded", dicData);
                // If the response is not a JSON object, obj is null and the page receives
                // loadGroupUserList(null).
                obj = JsonConvert.DeserializeObject(result) as JObject;
                if (_form.IsHandleCreated && !_form.IsDisposed)
                {
                    _form.BeginInvoke(new Action(() =>
                    {
                        _form.Chromium.ExecuteJavascript("loadGroupUserList(" + JsonConvert.SerializeObject(obj) + ");");
                    }));
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("GetGroupUserList Error:" + ex.ToString());
            }
        }
        /// <summary>
        /// 设置客户信息
        /// </summary>
        /// <param name="filter"></param>
        public void SetGroupUserList(string filter)
        {
            new Thread(() =>
            {
                Dictionary<string, string> dicData = default;
                string url = default, result = default;
                bool hasResult = default;
                JObject obj = default;
                try
                {
                    bool success = false, isGiveUp = false;
                    dicData = JsonConvert.DeserializeObject<Dictionary<string, string>>(filter);
                    // A filter without an isGiveUp key throws here, and no message is shown. The
                    // key is removed so that it is not sent to the server.
                    isGiveUp = CheckData.Check_Bool(dicData["isGiveUp"]);
                    dicData.Remove("isGiveUp");
                    url = Config.ServerURL + "/WXService/SetGroupUserList" +
                        "?AccountID=" + Config.AccountID.ToString() +
                        "&date=" + DateTime.Now.Ticks.ToString();
                    result = RequestCommon.HttpGetData(url, "application/x-www-form-urlencoded", dicData);
                    success = false;
                    // An empty response leaves success false, so the page shows the failure
                    // message.
                    hasResult = string.Compare(string.Empty, result) != 0;
                    if (hasResult)
                    {
                        obj = JsonConvert.DeserializeObject(result) as JObject;
                        // A response whose Error field is true counts as a failure. A response
                        // that is not a JSON object makes obj null, and the access throws into the
                        // catch.
                        success = !CheckData.Check_Bool(obj["Error"]);
                    }
                    if (_form.IsHandleCreated && !_form.IsDisposed)
                    {
                        _form.BeginInvoke(new Action(() =>
                        {
                            if (success)
                            {
                                _form.Chromium.ExecuteJavascript("showMsg('" + TipMessage.SaveSuccess() + "');");
                                // After the success message, a give-up save calls giveUpSuccess.
                                // Any other save closes the loading indicator with
                                // closeloading('auto').
                                if (isGiveUp)
                                {
                                    _form.Chromium.ExecuteJavascript("giveUpSuccess();");
                                }
                                else
                                {
                                    _form.Chromium.ExecuteJavascript("closeloading('auto');");
                                }
                            }
                            else
                            {
                                _form.Chromium.ExecuteJavascript("showMsg('" + TipMessage.SaveFail() + "');");
                            }
                        }));
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Log("GetGroupUserList Error:" + ex.ToString());
                }
            }).Start();
        }
    }
}
