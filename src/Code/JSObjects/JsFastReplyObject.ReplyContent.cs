/*
 * Fetches the account's fast-reply content from the server on a thread-pool thread and keeps the
 * parsed result in the shared replyContent field. It then hands the page a payload of the caller's
 * index, the reply types and the reply items through setReplyContent, switching back to the form's
 * UI thread to do so. GetReplyContent runs its work synchronously on the UI thread through Invoke
 * and reports through getReplyContent and showMessage.
 */
using System;
using System.Windows.Forms;
using Net.HtmlUI;
using Chromium;
using Chromium.WebBrowser;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using WCClient.Code.Common;
using WCClient.Code.Models;

namespace WCClient.Code.JSObjects
{
    /// <summary>
    /// 快捷回复相关JS接口对象
    /// </summary>
    public partial class JsFastReplyObject : JSObject
    {
        public void GetReplyContent(object param)
        {
            // Invoke needs a window handle, so nothing runs before the form is created.
            if (!this.hostForm.IsHandleCreated) return;
            this.hostForm.Invoke(new Action(delegate ()
            {
                bool success = false;
                JObject jData = null;

                if (success)
                {
                    string sCallbackJS = "getReplyContent({data:" + JsonConvert.SerializeObject(jData["data"], Formatting.None) + "})";

                    hostForm.Chromium.Browser
                               .GetFrame(null)
                               .ExecuteJavaScript(sCallbackJS);

                    hostForm.Chromium.ExecuteJavascript("showMessage('" + MessageText.Success + "')");
                }
                else
                {
                    hostForm.Chromium.ExecuteJavascript("showMessage('" + MessageText.Failed() + "')");
                }
            }));
        }

        /// <summary>
        /// 获取企业微信当前的回复内容
        /// </summary>
        public void RequestReplyContent(int index)
        {
            if (!this.hostForm.IsHandleCreated) return;
            System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(delegate (object state)
            {
                try
                {
                    // The tick count makes each request URL distinct.
                    string url = Config.ServerURL + "/WXFastReply/GetReplyContent?uid=" + Config.AccountID.ToString() + "&time=" + DateTime.Now.Ticks.ToString();
                    string dataStr = RequestCommon.HttpGetData(url);
                    bool success = false;
                    JObject jData = null;
                    JObject data = null;
                    // A response equal to Config.WXReplyRefuse is not parsed and ends in the
                    // load-failed message.
                    bool check = string.Compare(Config.WXReplyRefuse, dataStr) == 0;
                    if (!check)
                    {
                        // A response that is not a JSON object leaves jData null, so the next line
                        // throws and the catch below logs it.
                        jData = JsonConvert.DeserializeObject(dataStr) as JObject;
                        if (CheckData.Check_Bool(jData["success"]))
                        {
                            // The parsed content stays in replyContent, where other members of
                            // this partial class can read it.
                            this.replyContent = JsonConvert.DeserializeObject<ReplyContent>(jData["data"].ToString());
                            success = true;
                            data = new JObject();
                            data.Add("index", index);
                            data.Add("replyTypeList", JToken.FromObject(this.replyContent.ReplyTypeList));
                            data.Add("replyData", JToken.FromObject(this.replyContent.ReplyItemList));
                        }
                    }

                    // The form may close while the request runs, and marshalling to a disposed
                    // form would throw.
                    if (!this.hostForm.IsHandleCreated || this.hostForm.IsDisposed) return;

                    this.hostForm.BeginInvoke(new Action(delegate ()
                    {
                        if (success)
                        {
                            // For index 2 this yields
                            // setReplyContent({data:{"index":2,"replyTypeList":[...],"replyData":[...]}}).
                            string sCallbackJS = "setReplyContent({data:" + JsonConvert.SerializeObject(data, Formatting.None) + "})";

                            hostForm.Chromium.Browser
                                       .GetFrame(null)
                                       .ExecuteJavaScript(sCallbackJS);
                        }
                        else
                        {
                            hostForm.Chromium.ExecuteJavascript("showMessage('" + MessageText.LoadFailed() + "')");
                        }
                    }));
                }
                catch (Exception ex)
                {
                    // Network and parse errors are only logged, so the page gets no message in
                    // this case.
                    LogHelper.Log("[RequestReplyContent] err:" + ex.ToString());
                }
            }));
        }
    }
}
