/*
 * Runs two browser-callable operations on a background task and reports their outcome back in the
 * page through the UI thread. ChatEvaluate submits a chat rating through SynchCommonData and shows
 * a success or error toast. WeChatProgramClientHttpRequest parses a JSON form, sends its post body
 * through a request overload and branches on the JSON reply. That branch either caches a config
 * model and pushes it to the "right" frame, or shows an error toast. Both methods share the form
 * fm for marshalling and log any exception raised on the background task.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using Chromium;
using Chromium.WebBrowser;
using WCClient.Code.Common;
using WCClient.Code.Models;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Formium = Net.HtmlUI.Formium;
using System.Runtime.CompilerServices;

namespace WCClient.Code.JSObjects
{
    public partial class JsMainRightObject : JSObject
    {
        #region 和客服进行评价接口
        /// <summary>
        /// 和客服进行评价接口
        /// </summary>
        /// <param name="visitorid"></param>
        /// <param name="sessionid"></param>
        /// <param name="evaluateid"></param>
        /// <param name="evaluateremark"></param>
        /// <param name="evaluate"></param>
        /// <returns></returns>
        public bool ChatEvaluate(string visitorid, long sessionid, int evaluateid, string evaluateremark, string evaluate)
        {
            // The submission runs off the calling thread, so the caller never waits on the network
            // call.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    bool success = SynchCommonData.ChatEvaluate(visitorid, sessionid, evaluateid, evaluateremark, evaluate, false);

                    //后续处理
                    if (fm.IsHandleCreated && !fm.IsDisposed)
                    {
                        // BeginInvoke needs a created window handle, which the guard above checks,
                        // and it marshals the toast onto the UI thread.
                        fm.BeginInvoke(new Action(() =>
                        {
                            if (success)
                            {
                                fm.ExecuteJavascript("showToast('" + "感谢您的评价" + "','success',1000);");
                            }
                            else
                            {
                                fm.ExecuteJavascript("showToast('" + "提交失败,服务器无响应" + "','error',1000);");
                            }

                        }));
                    }
                }
                catch (Exception exc)
                {
                    // A failure here is only logged, so the page gets no toast at all.
                    LogHelper.Log(@"ChatEvaluate executionerror:" + exc.ToString());
                }
            });

            // The method returns true before the submission finishes, so its result says nothing
            // about success; the toast carries the real outcome.
            return true;
        }
        #endregion


        #region 执行http请求
        /// <summary>
        /// 执行http请求的接口
        /// </summary>
        /// <param name="frm"></param>
        public void WeChatProgramClientHttpRequest(string frm)
        {
            // Invalid JSON throws here, on the caller's thread and before the task starts. Valid
            // JSON that is not an object gives null, and the first key lookup inside the task then
            // fails and is logged.
            JObject frmdata = JsonConvert.DeserializeObject(frm) as JObject;

            Task.Factory.StartNew(() =>
            {
                try
                {
                    string result = "";

                    // A base64 body in "postdata64" takes precedence over the plain "postdata"
                    // field.
                    if (!string.IsNullOrEmpty(CheckData.Check_String(frmdata["postdata64"])))
                    {
                        string postdata = CheckData.Check_String(frmdata["postdata64"]);
                        // Bad base64 throws FormatException, which the catch below logs, and no
                        // toast is shown.
                        postdata = Encoding.UTF8.GetString(Convert.FromBase64String(postdata));
                        result = this.WeChatProgramClientHttpRequest("getheadimage", frmdata, postdata);
                    }
                    else
                    {
                        result = this.WeChatProgramClientHttpRequest("getheadimage", frmdata, CheckData.Check_String(frmdata["postdata"]));
                    }

                    fm.BeginInvoke(new Action(() =>
                    {
                        // A reply that does not parse to an object falls back to an empty object,
                        // so the key lookups below find nothing.
                        JObject resobj = (JsonConvert.DeserializeObject(result) as JObject) ?? new JObject();
                        string code = CheckData.Check_String(resobj["code"]);

                        // A non-empty "data" field selects this branch, but the payload itself is
                        // read from the "dtci" field as a JSON string.
                        if (!string.IsNullOrEmpty(CheckData.Check_String(resobj["data"])))
                        {
                            DummyCloudTaskItem dtci = JsonConvert.DeserializeObject<DummyCloudTaskItem>(CheckData.Check_String(resobj["dtci"]));
                            // A null item skips both the cache update and the frame call without
                            // any toast.
                            if (dtci != null)
                            {
                                JObject model = new JObject();
                                model.Add("configmodel", dtci.ConfigModel);
                                var cacheModel = JsonConvert.DeserializeObject<Dictionary<string, object>>(dtci.ConfigModel);

                                // 将新内容写入缓存
                                SessionCacheManager.UpdateCacheModel<DummyCloudTaskItem>(cacheModel, "templefhalt" + this.frm + ".tmp");

                                // This runs the page function in the "right" frame, passing an
                                // object that holds only the raw configmodel string.
                                fm.Chromium.Browser.GetFrame("right").ExecuteJavascript("wechatprogram('getheadimage',"
                                    + JsonConvert.SerializeObject(model, Formatting.None, new JsonConverter[] { Consts.DateTimeConverter }) + ");true");
                            }
                        }
                        else if (code == "40001")
                        {
                            // Only the code "40001" resets the cached token before the error toast
                            // is shown.
                            SettingCacheManager.ResetMPAccessToken();
                            fm.ExecuteJavascript("showToast('" + "授权已失效,请重试" + "','error',1000);");
                        }
                        else if (code == "-1")
                        {
                            fm.ExecuteJavascript("showToast('" + "获取失败" + "','error',1000);");
                        }
                        else
                        {
                            fm.ExecuteJavascript("showToast('" + "请求失败" + "','error',1000);");
                        }
                    }));
                }
                catch (Exception exc)
                {
                    LogHelper.Log(@"WeChatProgramClientHttpRequest executionerror:" + exc.ToString());
                }
            });
        }
        #endregion


    }
}
