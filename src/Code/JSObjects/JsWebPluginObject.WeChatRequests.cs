/*
 * Two entry points each take a JObject, post it to the order endpoint on a background task through
 * the doc form's request helpers, parse the JSON reply, and hop back to the UI thread with
 * BeginInvoke to run script in the embedded Chromium page. On success the page shows a success
 * tip, gets a callback with a payload, and an action log is reported. On failure it calls
 * WeChatClient.httpFail with a tip. Worker exceptions are caught and logged, so the caller never
 * sees them.
 */
using System;
using System.Web;
using System.Drawing.Printing;
using System.Windows;
using System.Windows.Forms;
using System.Threading.Tasks;
using Net.HtmlUI;
using Chromium;
using Chromium.WebBrowser;
using Chromium.Event;
using Chromium.Remote;
using Chromium.Remote.Event;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Properties;
using WCClient.Code;
using WCClient.Code.Ctrl;
using WCClient.Code.Common;
using WCClient.Code.BLL;

namespace WCClient.Code.JSObjects
{
    public partial class JsWebPluginObject : JSObject
    {
        /// <summary>
        /// 手持录单发送HTTP请求
        /// </summary>
        public void WeChatHttpWebRequest(JObject data)
        {
            // The method returns at once; the request runs on a thread-pool task, so no result or
            // error flows back to the caller.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    bool success = false;
                    String result = "";
                    JObject jData = null;
                    //请求API数据
                    result = doc.WeChatHttpRequest(EnumWebAPI.WeChatDishOrder.ToString(), data, "");
                    jData = JsonConvert.DeserializeObject(result) as JObject;
                    // A reply that parses to something other than a JSON object, such as an array
                    // or null, ends the task silently with no tip, callback or log.
                    if (jData == null) return;
                    success = CheckData.Check_Bool(jData[Msg.success]);
                    // BeginInvoke needs a live window handle, so the UI update is skipped once the
                    // form is closed or disposed.
                    if (doc.IsHandleCreated && !doc.IsDisposed)
                    {
                        // Windows Forms controls are touched only on their owning thread, so the
                        // script calls are queued there without waiting.
                        doc.BeginInvoke(new Action(() =>
                        {
                            if (success)
                            {
                                doc.Chromium.ExecuteJavascript("showTip('" + TipMessage.GetSuccessTip() + "')");
                                // The success callback receives the original request data
                                // re-serialized on one line, not the server reply.
                                doc.Chromium.Browser.GetFrame(null).ExecuteJavaScript("WXListenClientCollection.httpSuccess(" + JsonConvert.SerializeObject(data, Formatting.None) + ")");
                                SynchCommonData.ReportActionLog(EnumActionModule.szzx, EnumActionKind.szzx_qdjr, EnumActionSub.update, "手持录单:", "");
                            }
                            else
                            {
                                // The tip is spliced inside single quotes, so it must contain no
                                // single quote for the script to stay valid.
                                doc.Chromium.ExecuteJavascript("WeChatClient.httpFail('" + TipMessage.GetFailTip() + "')");
                            }
                        }));
                    }
                }
                catch (Exception e)
                {
                    LogHelper.Log("手持录单HTTP请求异常：" + e.ToString());
                }
            });
        }

        /// <summary>
        /// 向微信小程序发送请求
        /// </summary>
        public void WeChatProgramHttpWebRequest(JObject data)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    bool success;
                    string error;
                    var result = doc.WeChatProgramHttpRequest(EnumWebAPI.WeChatDishOrder.ToString(), data, "");
                    // There is no null check here, so a non-object reply leaves jData null and the
                    // next indexer throws into the catch below.
                    var jData = JsonConvert.DeserializeObject(result) as JObject;
                    success = CheckData.Check_Bool(jData[Msg.success]);
                    if (success) error = string.Empty;
                    else error = CheckData.Check_String(jData[Msg.error]);
                    if (doc.IsHandleCreated && !doc.IsDisposed)
                    {
                        doc.BeginInvoke(new Action(() =>
                        {
                            if (success)
                            {
                                doc.Chromium.ExecuteJavascript("showTip('" + TipMessage.GetSuccessTip() + "')");
                                // Here the callback gets the reply's data token as a script
                                // literal, e.g. {"id":1} runs WeChatClient.httpSuccess({"id":1}).
                                doc.Chromium.Browser.GetFrame(null).ExecuteJavaScript("WeChatClient.httpSuccess(" + jData["data"].ToString() + ")");
                                SynchCommonData.ReportActionLog(EnumActionModule.szzx, EnumActionKind.szzx_qdjr, EnumActionSub.update, "小程序下单:", "");
                            }
                            else
                            {
                                // Only the exact error text offline selects the known-error tip;
                                // any other or missing error gets the generic fail tip.
                                if (Convert.ToString(jData[Msg.error]) == "offline")
                                {
                                    doc.Chromium.ExecuteJavascript("WeChatClient.httpFail('" + TipMessage.GetKnownErrorTip() + "')");
                                }
                                else
                                {
                                    doc.Chromium.ExecuteJavascript("WeChatClient.httpFail('" + TipMessage.GetFailTip() + "')");
                                }
                                // This runs after either failure script, so the offline case is
                                // logged too.
                                LogHelper.Log("向微信小程序发送请求异常：" + error);
                            }
                        }));
                    }
                }
                catch (Exception e)
                {
                    LogHelper.Log("向微信小程序发送请求异常：" + e);
                }
            });
        }
    }
}
