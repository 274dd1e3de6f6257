/*
 * Two handlers callable from the page each copy fields from the JSON object the page passes into
 * form data. They post it through the host settings form's HTTP helper on a new thread and judge
 * the reply. A reply that exactly equals a fixed JSON string counts as failure. Any other reply is
 * parsed, and success means Check_Bool returns false for its "code" field. The outcome is handed
 * to the UI thread with BeginInvoke, which runs a tip script in the main browser and, on success,
 * a callback in the frame named "dingding"; worker exceptions are only logged.
 */
using System;
using System.Collections.Generic;
using System.Management;
using System.Net.NetworkInformation;
using System.Windows.Forms;
using System.Threading;

using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Forms;

using Net.HtmlUI;
using Chromium;
using Chromium.WebBrowser;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;




namespace WCClient.JSObjects
{
    partial class DingTalkJSObject : JSObject
    {
        /// <summary>
        /// Runs on a new thread so the page call returns at once; it posts dd_url, access_token
        /// and, when not blank, msgtype to the read endpoint.
        /// </summary>
        public void Javascript2Csharp_isReceived(JObject obj)
        {
            new Thread(() =>
            {
                try
                {
                    bool success = false;
                    #region 获取参数
                    Dictionary<string, string> dicPostData = new Dictionary<string, string>();
                    // A missing key yields null and ToString throws; the catch logs it and the
                    // page gets no tip.
                    dicPostData.Add("dd_url", obj["dd_url"].ToString());
                    dicPostData.Add("access_token", obj["access_token"].ToString());
                    // A blank or whitespace msgtype is left out of the post rather than sent
                    // empty.
                    if (!string.IsNullOrWhiteSpace(obj["msgtype"].ToString()))
                        dicPostData.Add("msgtype", obj["msgtype"].ToString());
                    #endregion
                    #region 执行
                    // The cast assumes hostForm is a frmSetting; if it is not, the call throws
                    // into the catch.
                    string resultStr = (this.hostForm as frmSetting).MiniHttpRequest("http://www.dalmeria.example/dingding/api/read.php", dicPostData);

                    success = false;
                    JObject jData = null;
                    // Only an exact match keeps success false without parsing; a reply differing
                    // even in spacing is parsed as JSON.
                    int ret = string.Compare(resultStr, @"{""msg"":""接口请求成功"",""msgtype"":""text"",""text"":{""content"":""""}}");//返回0即表示两个字符串完全一样

                    if (ret != 0)
                    {
                        // A reply that is not valid JSON throws here, so it is logged and no tip
                        // is shown.
                        jData = JsonConvert.DeserializeObject<JObject>(resultStr);//将string转换为json对象
                        if (CheckData.Check_Bool(jData["code"]) == false)
                        {
                            success = true;
                        }
                    }

                    frmSetting form = this.hostForm as frmSetting;
                    // Without a handle, or after disposal, the result is dropped silently instead
                    // of calling BeginInvoke on a dead form.
                    if (form.IsHandleCreated && !form.IsDisposed)
                    {
                        // The browser is driven from the UI thread; success and jData are captured
                        // from this worker thread.
                        form.BeginInvoke(new Action(() =>
                        {
                            if (success == false)
                            {
                                (this.hostForm as frmSetting).Chromium.ExecuteJavascript("" + TipScripts.Failure() + "");
                            }
                            else
                            {
                                (this.hostForm as frmSetting).Chromium.Browser.GetFrame("dingding").ExecuteJavaScript("sendMsg_callBack(" + JsonConvert.SerializeObject(jData[""]) + ")");
                                (this.hostForm as frmSetting).Chromium.ExecuteJavascript("" + TipScripts.Success() + "");
                            }
                        }));
                    }
                    #endregion
                }
                catch (Exception ex)
                {
                    LogHelper.Log("[mainTabbed.js][发送钉钉信息][异常]" + ex.ToString());
                }
            }).Start();
        }

        /// <summary>
        /// Same flow against the sendMsg endpoint, but all five fields are required and always
        /// posted.
        /// </summary>
        public void Javascript2Csharp_sendMsg(JObject obj)
        {
            new Thread(() =>
            {
                try
                {
                    bool success = false;
                    #region 获取参数
                    Dictionary<string, string> dicPostData = new Dictionary<string, string>();
                    dicPostData.Add("dd_url", obj["dd_url"].ToString());
                    dicPostData.Add("access_token", obj["access_token"].ToString());
                    dicPostData.Add("msgtype", obj["msgtype"].ToString());//api分享类型text/markdown/image/link/...
                    dicPostData.Add("text", obj["text"].ToString());//发送内容
                    dicPostData.Add("atPhones", obj["atPhones"].ToString());//手机号
                    #endregion


                    #region 执行
                    string resultStr = (this.hostForm as frmSetting).MiniHttpRequest("http://www.dalmeria.example/dingding/api/sendMsg.php", dicPostData);

                    success = false;
                    JObject jData = null;
                    int ret = string.Compare(resultStr, @"{""msg"":""接口请求成功"",""msgtype"":""text"",""text"":{""content"":""""}}");//返回0即表示两个字符串完全一样

                    if (ret != 0)
                    {
                        jData = JsonConvert.DeserializeObject<JObject>(resultStr);//将string转换为json对象
                        if (CheckData.Check_Bool(jData["code"]) == false)
                        {
                            success = true;
                        }
                    }

                    frmSetting form = this.hostForm as frmSetting;
                    if (form.IsHandleCreated && !form.IsDisposed)
                    {
                        // On success the callback receives the original request object, not the
                        // server reply, and the success tip runs before it, the reverse of the
                        // other handler's order.
                        form.BeginInvoke(new Action(() =>
                        {
                            if (success == false)
                            {
                                (this.hostForm as frmSetting).Chromium.ExecuteJavascript("" + TipScripts.Failure() + "");
                            }
                            else
                            {
                                (this.hostForm as frmSetting).Chromium.ExecuteJavascript("" + TipScripts.Success() + "");
                                (this.hostForm as frmSetting).Chromium.Browser.GetFrame("dingding").ExecuteJavaScript("sendMsg_callBack(" + JsonConvert.SerializeObject(obj) + ")");
                            }
                        }));
                    }
                    #endregion
                }
                catch (Exception ex)
                {
                    // This uses the same log tag as the other handler, so its log lines can't be
                    // told apart by tag.
                    LogHelper.Log("[mainTabbed.js][发送钉钉信息][异常]" + ex.ToString());
                }
            }).Start();
        }
    }


}
