/*
 * Lets the page fetch and remove quick replies without blocking the window. Each call sends a
 * request on a pool thread, reads the JSON result flag, then marshals back to the host form's UI
 * thread to update the page and show a success or error tip. After a success, both calls resync
 * the shared reply data.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Windows.Forms;
using WCClient.Code.Common;
using Net.HtmlUI;

namespace WCClient.Code.JSObjects
{
    /// <summary>
    /// 快捷回复接口
    /// </summary>
    public partial class JsFastReplyObject : Chromium.WebBrowser.JSObject
    {
        /// <summary>
        /// The kind value travels to the server only in the "kind" header. Locally, kind 0 is what
        /// makes RefreshReplies receive true.
        /// </summary>
        public void Get(int kind)
        {
            // The HTTP call runs off the UI thread. The method returns at once, and the page
            // learns the outcome only through the callback and tips.
            ThreadPoolExec.ThreadPoolRun(() =>
            {
                try
                {
                    Dictionary<string, string> headers;
                    string url;
                    string str_ret = null;
                    JObject jRet;
                    bool success = false;

                    headers = new Dictionary<string, string>();
                    headers.Add("kind", kind.ToString());

                    url = Config.ServerURL + "/chat/get_fast_reply?account_id=" +
                        Config.AccountID.ToString() + "&kind=" + DateTime.Now.Ticks.ToString();

                    // HttpGetData signals failure by returning RequestCommon.ErrorResult. In that
                    // case parsing is skipped and success stays false, so the error tip is shown.
                    str_ret = RequestCommon.HttpGetData(url, JUrl.Chat_Fast_Reply_Get, headers);
                    if (string.Compare(RequestCommon.ErrorResult, str_ret) != 0)
                    {
                        // If the body is not a JSON object, jRet is null and the next line throws.
                        // The catch below logs it and no tip appears.
                        jRet = JsonConvert.DeserializeObject(str_ret) as JObject;
                        // The result element counts as success when Check_Bool returns false for
                        // it.
                        success = !Common.CheckData.Check_Bool(jRet[RootElement.Result]);
                    }

                    // If the form has no handle yet or is disposed, the outcome is dropped
                    // silently, because BeginInvoke needs a live window handle.
                    if (hostForm.IsHandleCreated && !hostForm.IsDisposed)
                    {
                        // The page and Chromium may only be touched on the UI thread. The
                        // surrounding try does not cover this lambda, which runs later.
                        hostForm.BeginInvoke(new Action(() =>
                        {
                            if (success)
                            {
                                RefreshReplies(kind == 0);
                                // The "main" frame gets the callback first, before the tip and the
                                // resync below.
                                hostForm.Chromium.Browser.GetFrame("main").ExecuteJavaScript("window.FastReply.Get_Callback(true);");
                                hostForm.Chromium.ExecuteJavascript("window.Tips.Success('" + Messages.OperationSucceeded + "');");
                                SynchCommonData.SynchReply();
                            }
                            else
                            {
                                hostForm.Chromium.ExecuteJavascript("window.Tips.Error('" + Messages.OperationFailed() + "');");
                            }
                        }));
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Log("快捷回复 接口 JsFastReplyObject 中" + ex.ToString());
                }
            });
        }

        /// <summary>
        /// The pairs id1/seq1 and id2/seq2 are sent as headers alongside kind.
        /// </summary>
        public void Remove(long id1, int seq1, long id2, int seq2, int kind)
        {
            ThreadPoolExec.ThreadPoolRun(() =>
            {
                try
                {
                    Dictionary<string, string> headers;
                    string url;
                    string str_ret = null;
                    JObject jRet;
                    bool success = false;

                    headers = new Dictionary<string, string>();
                    headers.Add("kind", kind.ToString());
                    headers.Add("id1", id1.ToString());
                    headers.Add("seq1", seq1.ToString());
                    headers.Add("id2", id2.ToString());
                    headers.Add("seq2", seq2.ToString());

                    url = Config.ServerURL + "/chat/get_fast_reply?account_id=" +
                        Config.AccountID.ToString() + "&kind=" + DateTime.Now.Ticks.ToString();

                    str_ret = RequestCommon.HttpGetData(url, JUrl.Chat_Fast_Reply_Remove, headers);
                    if (string.Compare(RequestCommon.ErrorResult, str_ret) != 0)
                    {
                        jRet = JsonConvert.DeserializeObject(str_ret) as JObject;
                        success = !Common.CheckData.Check_Bool(jRet[RootElement.Result]);
                    }

                    if (hostForm.IsHandleCreated && !hostForm.IsDisposed)
                    {
                        hostForm.BeginInvoke(new Action(() =>
                        {
                            // Unlike Get, a successful remove skips RefreshReplies and the page
                            // callback. It only shows the tip and resyncs.
                            if (success)
                            {
                                hostForm.Chromium.ExecuteJavascript("window.Tips.Success('" + Messages.OperationSucceeded + "');");
                                SynchCommonData.SynchReply();
                            }
                            else
                            {
                                hostForm.Chromium.ExecuteJavascript("window.Tips.Error('" + Messages.OperationFailed() + "');");
                            }
                        }));
                    }
                }
                catch (Exception ex)
                {
                    // Failures end only in the log, and the page receives no error tip.
                    LogHelper.Log("快捷回复 接口 JsFastReplyObject 中" + ex.ToString());
                }
            });
        }
    }
}
