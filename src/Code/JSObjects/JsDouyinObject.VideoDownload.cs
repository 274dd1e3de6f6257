/*
 * Two page-callable methods fetch video data on a background task and hand the result back to the
 * page. Each does its network call off the UI thread and checks that the main form still has a
 * live handle. It then marshals back with BeginInvoke before touching the Chromium control. On
 * success it calls a page script function with the JSON object spliced into the call text; on
 * failure it shows an alert. Exceptions on the background task are only logged, so the page then
 * gets neither callback nor alert.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Forms;
using Chromium.Event;
using Chromium.WebBrowser;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code.Common;
using WCClient.Code.Models;
using Point = System.Drawing.Point;

namespace WCClient.Code.JSObjects
{
    public partial class JsDouyinObject : JSObject
    {
        public void downloadvideo(string mp4url, JObject obj)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    var redurl = RequestCommon.VideoGetUrl(mp4url);

                    // BeginInvoke needs a created, undisposed handle, so when the form is gone the
                    // result is dropped without any message.
                    if (!this.mainForm.IsHandleCreated || this.mainForm.IsDisposed)
                    {
                        return;
                    }
                    this.mainForm.BeginInvoke(new Action(() =>
                    {
                        // A null or empty resolved link is the only failure shown to the user
                        // here.
                        if (String.IsNullOrEmpty(redurl))
                        {
                            this.mainForm.Chromium.ExecuteJavascript("alert('" + VideoDownloadTip.FailedMessage() + "');");
                            return;
                        }
                        // The resolved link overwrites the caller's url key, and the whole object,
                        // rendered as JSON by ToString, becomes the argument literal of
                        // thbackdouyinmp4.
                        obj["url"] = (JToken) redurl;
                        this.mainForm.Chromium.Browser.GetFrame("window").ExecuteJavaScript("thbackdouyinmp4(" + obj + ");");
                    }));
                }
                catch (Exception e)
                {
                    LogHelper.Log("错误信息为：" + e.ToString());
                }
            });
        }
        public void DoYinVideoHuash(JObject jobj)
        {
            Task.Factory.StartNew(() =>
            {
                // Set on the background thread before BeginInvoke and read later inside the queued
                // delegate.
                var success = false;
                try
                {
                    var ret = new JObject();
                    Dictionary <string,string> dic = new Dictionary<string, string>();
                    // A missing key yields a null token whose ToString throws, which lands in the
                    // catch and is only logged.
                    dic.Add("type", jobj["type"].ToString());
                    dic.Add("userid", jobj["userid"].ToString());
                    dic.Add("mp4url", jobj["mp4url"].ToString());
                    dic.Add("vid", jobj["vid"].ToString());
                    dic.Add("isatlas", jobj["isatlas"].ToString());
                    var videoall = this.mainForm.DoYinHttpRequest("http://203.0.113.10:9876/douyin", dic, "");
                    if (!String.IsNullOrEmpty(videoall))
                    {
                        var returnObj = JsonConvert.DeserializeObject<JObject>(videoall);
                        // Only a code that Check_Bool treats as false counts as success.
                        if (!CheckData.Check_Bool(returnObj["code"]))
                        {
                            // The msg field carries a JSON string that must be parsed a second
                            // time.
                            var retobj = JsonConvert.DeserializeObject<JObject>(returnObj["msg"].ToString());
                            List<VideoComment> videocom = this.ParseVideoComments(retobj["comment"].ToString());
                            ret.Add("mp4url", retobj["mp4url"]);
                            ret.Add("title", retobj["title"]);
                            // An empty or null comment list is sent as null rather than an empty
                            // array.
                            ret.Add("videoComments", videocom != null && videocom.Count > 0 ? JToken.FromObject(videocom) : null);
                            success = true;
                        }
                        else
                        {
                            LogHelper.Log("get back:" + videoall);
                        }
                    }
                    if (!this.mainForm.IsHandleCreated || this.mainForm.IsDisposed)
                    {
                        return;
                    }
                    this.mainForm.BeginInvoke(new Action(() =>
                    {
                        if (success)
                        {
                            this.mainForm.Chromium.Browser.GetFrame("window").ExecuteJavaScript("thbackdouyinvideo(" + ret + ");");
                        }
                        else
                        {
                            // Reached when the response is empty or its code check fails.
                            this.mainForm.Chromium.ExecuteJavascript("alert('" + VideoParseTip.FailedMessage() + "');");
                        }
                    }));
                }
                catch (Exception e)
                {
                    LogHelper.Log("错误"+e.ToString());
                }
            });
        }
    }
}
