/*
 * Runs turntable requests for the embedded Chromium page and reports the outcome back to it. Each
 * Run method (sf, sh) posts a dictionary to a Turntable endpoint through owner.UKgm39aAsDp and
 * fills a result object (sg, si) whose success flag starts false. The result's ShowResult is
 * queued with BeginInvoke onto the thread that owns the control's handle, where it calls global W
 * functions in the page through ExecuteJavascript. sd.ShowResult uses the same success-or-error
 * tip pattern and then calls the page's turntable refresh.
 */
using Chromium.Remote.Event;
using Chromium.WebBrowser;
using Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Net.HtmlUI;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Web;
using System.Windows.Forms;
using WCClient.Code.Common;
using WCClient.Properties;

namespace WCClient.Code.JSObjects
{
    public partial class JsInterTurntableObject : JSObject
    {
        private sealed partial class sd
        {
            /// <summary>
            /// 在界面上显示操作结果
            /// </summary>
            internal void ShowResult()
            {
                // Failure shows only the error tip, and W.RefreshTurntable is not called.
                if (success)
                {
                    dhw.dhu.mydm30F23Pl.Chromium.ExecuteJavascript(
                        "W.ShowSuccessTip('" + MessageTip.Success() + "')");
                    dhw.dhu.mydm30F23Pl.Chromium.ExecuteJavascript("W.RefreshTurntable()");
                }
                else
                {
                    dhw.dhu.mydm30F23Pl.Chromium.ExecuteJavascript(
                        "W.ShowErrorTip('" + MessageTip.Error() + "')");
                }
            }
        }

        private sealed class sf
        {
            /// <summary>
            /// Only the openId field of this page object is sent, read through
            /// CheckData.Check_String.
            /// </summary>
            public JObject data;
            public JsInterTurntableObject owner;

            /// <summary>
            /// 获取转盘设置
            /// </summary>
            internal void Run()
            {
                try
                {
                    sg result = new sg();
                    result.parent = this;
                    Dictionary<string, string> postData = new Dictionary<string, string>();
                    postData.Add("openId", CheckData.Check_String(data["openId"]));
                    string res = owner.UKgm39aAsDp("Turntable/GetTurntableConfigInfo", postData, "");
                    // Presetting failure means any reply that skips the parse block reports the
                    // error tip.
                    result.success = false;
                    result.jData = null;
                    // A reply of exactly "null" or "" stays a failure. Any other reply must parse
                    // as a JSON object, or jData["ischeck"] throws into the catch. Example:
                    // {"ischeck":false,"data":{}} gives success, while {"ischeck":true} keeps it
                    // false but still stores jData.
                    if (string.Compare("null", res) != 0 && string.Compare("", res) != 0)
                    {
                        result.jData = JsonConvert.DeserializeObject(res) as JObject;
                        if (!CheckData.Check_Bool(result.jData["ischeck"]))
                        {
                            result.success = true;
                        }
                    }
                    // If the control has no handle yet or is disposed, the result is dropped and
                    // the page gets no tip. BeginInvoke returns without waiting for ShowResult.
                    if (owner.mydm30F23Pl.IsHandleCreated && !owner.mydm30F23Pl.IsDisposed)
                    {
                        owner.mydm30F23Pl.BeginInvoke(new Action(result.ShowResult));
                    }
                }
                catch (Exception ex)
                {
                    // Failures in the request, the parse or BeginInvoke end here with a log entry,
                    // and no ShowResult call reaches the page.
                    LogHelper.Log("调用GetTurntableConfigInfo方法异常：" + ex.ToString());
                }
            }
        }

        private sealed class sg
        {
            public bool success;
            public JObject jData;
            public sf parent;

            internal void ShowResult()
            {
                if (success)
                {
                    // Only the data member is forwarded, serialized compactly with
                    // Consts.DateTimeConverter. JavaScriptStringEncode escapes quotes and
                    // backslashes so the JSON stays inside the single-quoted argument, and the
                    // page receives it as a string.
                    string json = JsonConvert.SerializeObject(jData["data"],
                        Formatting.None, Consts.DateTimeConverter);
                    parent.owner.mydm30F23Pl.Chromium.ExecuteJavascript(
                        "W.GetTurntableConfigInfoFunc('" +
                        HttpUtility.JavaScriptStringEncode(json) + "')");
                }
                else
                {
                    parent.owner.mydm30F23Pl.Chromium.ExecuteJavascript(
                        "W.ShowErrorTip('" + MessageTip.Error() + "')");
                }
            }
        }

        private sealed class sh
        {
            public JObject data;
            public JsInterTurntableObject owner;

            /// <summary>
            /// 操作用户转盘次数
            /// </summary>
            internal void Run()
            {
                try
                {
                    si result = new si();
                    result.parent = this;
                    Dictionary<string, string> postData = new Dictionary<string, string>();
                    // Unlike sf, the whole page object is re-serialized into one jsonData field
                    // instead of picking fields.
                    postData.Add("jsonData", JsonConvert.SerializeObject(data));
                    string res = owner.UKgm39aAsDp("Turntable/OperationTurntableNumber", postData, "");
                    result.success = false;
                    result.jData = null;
                    if (string.Compare("null", res) != 0 && string.Compare("", res) != 0)
                    {
                        result.jData = JsonConvert.DeserializeObject(res) as JObject;
                        // As in sf, an ischeck value of true counts as failure.
                        if (!CheckData.Check_Bool(result.jData["ischeck"]))
                        {
                            result.success = true;
                        }
                    }
                    if (owner.mydm30F23Pl.IsHandleCreated && !owner.mydm30F23Pl.IsDisposed)
                    {
                        owner.mydm30F23Pl.BeginInvoke(new Action(result.ShowResult));
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Log("调用OperationTurntableNumber方法异常：" + ex.ToString());
                }
            }
        }

        private sealed partial class si
        {
            public bool success;
            public JObject jData;
            public sh parent;

            internal void ShowResult()
            {
                if (success)
                {
                    // Two scripts run in this order: the success tip, then
                    // OperationTurntableNumberFunc with the reply's message escaped for the
                    // single-quoted literal.
                    parent.owner.mydm30F23Pl.Chromium.ExecuteJavascript(
                        "W.ShowSuccessTip('" + MessageTip.Success() + "')");
                    parent.owner.mydm30F23Pl.Chromium.ExecuteJavascript(
                        "W.OperationTurntableNumberFunc('" +
                        HttpUtility.JavaScriptStringEncode(CheckData.Check_String(jData["message"])) + "')");
                }
                else
                {
                    parent.owner.mydm30F23Pl.Chromium.ExecuteJavascript(
                        "W.ShowErrorTip('" + MessageTip.Error() + "')");
                }
            }
        }
    }
}
