/*
 * Connects page script calls about store video groups to the server. Each exposed method queues
 * work on the thread pool and posts form fields to a server path through PostSvrData. It then
 * reads the reply's success field and marshals back to the host form's UI thread with BeginInvoke,
 * where it emits a page event or hands off the result. A reply of empty text or "error" counts as
 * failure, and failures raise onErrorGetSvrData with a resource message. Any exception in the work
 * item is only logged, and no event is sent.
 */
using System;
using System.Collections.Generic;
using WCClient.Code.Common;
using WCClient.Code.Data;
using Chromium.WebBrowser;
using Net.HtmlUI;
using Chromium.Event;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ThoughtWorks.QRCode.Codec;
using System.Drawing.Imaging;
using System.ComponentModel;
using System.Threading;
using System.Globalization;

namespace WCClient.Code.JSObjects
{
    public partial class JsInterFormObject : JSObject
    {
        [JSProperty]
        [Description("请求商店视频分组信息")]
        public void RequestVideoGroups(string groupid="-1")
        {
            // The server call runs off the UI thread, so this method returns at once. The outcome
            // reaches the page later, and only as an event.
            ThreadPool.QueueUserWorkItem(delegate {
                try
                {
                    Dictionary<string, string> parms;
                    string json;
                    parms = new Dictionary<string, string>();
                    parms.Add("groupid", groupid);
                    json = this.PostSvrData("/VIDEO/GETDAT", parms, "");
                    long numericGroupId;
                    // Builds a JavaScript literal for the event argument. A numeric id is written
                    // bare: the default "-1" becomes -1. Any other text is JSON-quoted: abc
                    // becomes "abc". The script stays valid either way.
                    string groupArg = long.TryParse(groupid, NumberStyles.Integer, CultureInfo.InvariantCulture, out numericGroupId)
                        ? numericGroupId.ToString(CultureInfo.InvariantCulture)
                        : JsonConvert.SerializeObject(groupid);
                    bool success = false;
                    // Only a non-empty reply other than the literal "error" is parsed. In every
                    // other case success stays false.
                    if (string.Compare("", json) != 0 && string.Compare("error", json) != 0)
                    {
                        JObject jData = JsonConvert.DeserializeObject(json) as JObject;
                        if (!CheckData.Check_Bool(jData["success"]))
                            success = true;
                    }
                    // The form may close while the request is in flight. BeginInvoke on a form
                    // that has no handle, or is already disposed, would throw, so the result is
                    // dropped.
                    if (!this.hostForm.IsHandleCreated || this.hostForm.IsDisposed)
                        return;
                    this.hostForm.BeginInvoke((Action)(() =>
                    {
                        if (success)
                            this.hostForm.Chromium.ExecuteJavascript("global.htmlui.event.emitEvent('$notification->\u4F9B\u5E94\u5546\u89C6\u9891\u5206\u7EC4\u5217\u8868', " + groupArg + ");");
                        else
                            this.hostForm.Chromium.ExecuteJavascript("global.htmlui.event.emitEvent('$app->onErrorGetSvrData', '" + Properties.Resources.ErrorGetSvrData + "');");
                    }));
                }
                catch (Exception ex)
                {
                    LogHelper.Log("JsInterFormObject->RequestVideoGroups:" + ex.ToString());
                }
            });
        }
        [JSProperty]
        [Description("请求商店视频分组信息")]
        public void VideoShopList(JObject data)
        {
            ThreadPool.QueueUserWorkItem(delegate {
                try
                {
                    Dictionary<string, string> parms;
                    string json;
                    parms = new Dictionary<string, string>();
                    // A missing groupid or groupname key makes the indexer return null, and
                    // ToString then throws. The catch below logs this, and no event reaches the
                    // page.
                    parms.Add("groupid", data["groupid"].ToString());
                    parms.Add("groupname", data["groupname"].ToString());
                    json = this.PostSvrData("/VIDEO/EDITGROUP", parms, "");
                    bool success = false;
                    if (string.Compare("", json) != 0 && string.Compare("error", json) != 0)
                    {
                        JObject jData = JsonConvert.DeserializeObject(json) as JObject;
                        if (!CheckData.Check_Bool(jData["success"]))
                            success = true;
                    }
                    if (!this.hostForm.IsHandleCreated || this.hostForm.IsDisposed)
                        return;
                    this.hostForm.BeginInvoke((Action)(() =>
                    {
                        // On success the page gets back the same data it sent, serialized on one
                        // line, rather than anything from the server reply.
                        if (success)
                            this.hostForm.Chromium.ExecuteJavascript("global.htmlui.event.emitEvent('$app->onVideStoreGroupList', " + JsonConvert.SerializeObject(data, Formatting.None) + ");");
                        else
                            this.hostForm.Chromium.ExecuteJavascript("global.htmlui.event.emitEvent('$app->onErrorGetSvrData', '" + Properties.Resources.ErrorGetSvrData + "');");
                    }));
                }
                catch (Exception ex)
                {
                    LogHelper.Log("JsInterFormObject->VideoShopList:" + ex.ToString());
                }
            });
        }
        [JSProperty]
        [Description("从服务器获取群组视频列表信息")]
        public void RequestVideoGroupList(JObject data)
        {
            ThreadPool.QueueUserWorkItem(delegate {
                try
                {
                    Dictionary<string, string> parms;
                    string json;
                    parms = new Dictionary<string, string>();
                    parms.Add("groupname", data["groupname"].ToString());
                    json = this.PostSvrData("/VIDEO/ADDGROUP", parms, "");
                    bool success = false;
                    // Declared outside the check so it can be captured for the UI thread. It is
                    // still null when the reply was empty or "error".
                    JObject jData = null;
                    if (string.Compare("", json) != 0 && string.Compare("error", json) != 0)
                    {
                        jData = JsonConvert.DeserializeObject(json) as JObject;
                        if (!CheckData.Check_Bool(jData["success"]))
                            success = true;
                    }
                    if (!this.hostForm.IsHandleCreated || this.hostForm.IsDisposed)
                        return;
                    // Unlike the other methods, this one leaves the choice of event to
                    // OnVideoGroupListResult, which receives both the flag and the parsed reply.
                    this.hostForm.BeginInvoke((Action)(() => this.OnVideoGroupListResult(success, jData)));
                }
                catch (Exception ex)
                {
                    LogHelper.Log("JsInterFormObject->RequestVideoGroupList:" + ex.ToString());
                }
            });
        }
    }
}
