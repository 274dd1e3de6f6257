/*
 * Bridges page script and the native side for image and media uploads. Each public method parses
 * its JSON argument on the calling thread, then runs the rest on a background Task. UI work goes
 * back to the control thread through webBrowser.BeginInvoke. The two getUploadMedia methods load
 * an image from a path within a three-second wait and may replace it with base64 data from a local
 * "getAnchorLocalData" request. They then answer through WeChatCallback; the OpenWid variant also
 * records the image under anchor_id. The two upload methods send upload_params to "uploadMedia"
 * and either navigate or call a page script function, depending on the response.
 */
using Chromium.WebBrowser;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Drawing;
using System.IO;
using System.Threading.Tasks;
using WCClient.Code.Common;
using System.Windows.Forms;
using WCClient.Code.Data;

namespace WCClient.Code.JSObjects
{
    /// <summary>
    /// 图片上传接口
    /// </summary>
    public partial class JsWeChatMediaObject : JSObject
    {
        /// <summary>
        /// 异步获取网页上传的二进制数据
        /// </summary>
        /// <param name="jsondata">JSON数据</param>
        public void getUploadMediaDataAsync(string jsondata)
        {
            // Parsing happens before the task starts, so malformed JSON throws to the script
            // caller rather than inside the background task.
            JObject data = JObject.Parse(jsondata);
            // The task is created cold and started at the end of the method, so the body runs on
            // the thread pool and never blocks the calling thread.
            Task task = new Task(() =>
            {
                // Only the media type "image" is handled; any other value skips the load and
                // navigates to the load_mediatio page with 9406.
                if (CheckData.Check_String(data["media_type"]) == "image")
                {
                    // The file load runs as its own task so the wait below can bound it; on
                    // timeout that task keeps running, but its result is never read.
                    Task<Image> taskImage = Task.Factory.StartNew<Image>(() =>
                    {
                        string path = data["data"].ToString();
                        return webBrowser.GetObjectFromFile(path);
                    });
                    // Wait(3000) blocks this background thread for at most three seconds; if it
                    // returns false, the timeout branch further down picks the page to show.
                    if (taskImage.Wait(3000))
                    {
                        Image img = taskImage.Result;

                        // Request body for the local lookup: Key is set to the same path used for
                        // the file load, Value starts empty and Int carries LogLevel.None as an
                        // integer.
                        JObject jobj = new JObject()
                            {
                                {"Key",""},
                                {"Value",""},
                                {"Int",(int)LogLevel.None}
                            };
                        jobj["Key"] = data["data"].ToString();

                        // The literal string "Null" means there is no local entry, and the image
                        // read from the file is kept as is.
                        string result = webBrowser.LocalWeChatHttpRequest("getAnchorLocalData", jobj, "");
                        if (result != "Null")
                        {
                            result = CheckData.Check_String(result);
                            jobj = JObject.Parse(result);
                            if (jobj["Value"] != null)
                            {
                                string value = CheckData.Check_String(jobj["Value"].ToString());

                                // Value is base64 image bytes; when present, the decoded image
                                // replaces the one loaded from the file. The stream stays open
                                // because Image.FromStream needs it for the image's lifetime.
                                MemoryStream ms = new MemoryStream(Convert.FromBase64String(value));
                                img = Image.FromStream(ms);
                            }
                        }

                        JObject job = new JObject();
                        job.Add("id", CheckData.Check_String(data["id"]));
                        // The id from the request is echoed back so the page can match the answer;
                        // a null image is sent as a null result.
                        job.Add("result", img != null ? JToken.FromObject(img) : null);
                        webBrowser.WeChatCallback("getUploadMediaDataAsync", job);
                        return;
                    }
                    // Reached only when the load took longer than three seconds; which page is
                    // shown depends on whether the WeChat client exists.
                    bool IsWeChatClientExists = webBrowser.IsWeChatClientExists();
                    if (IsWeChatClientExists)
                    {
                        webBrowser.BeginInvoke(new Action(() =>
                        {
                            webBrowser.Navigate(CfrRoot.GetAbsolutePath(Language.load_overtime, 702));
                        }));
                    }
                    else
                    {
                        webBrowser.BeginInvoke(new Action(() =>
                        {
                            webBrowser.Navigate(CfrRoot.GetAbsolutePath(Language.navi_wx_maintop, 702));
                        }));
                    }
                    return;
                }
                // Non-image requests end here without any callback to the page.
                webBrowser.BeginInvoke(new Action(() =>
                {
                    webBrowser.Navigate(CfrRoot.GetAbsolutePath(Language.load_mediatio, 9406));
                }));
            });
            task.Start();
        }

        /// <summary>
        /// 异步上传媒体文件
        /// </summary>
        /// <param name="jsondata">JSON数据</param>
        public void uploadMediaFileAsync(string jsondata)
        {
            JObject data = JObject.Parse(jsondata);
            Task task = new Task(() =>
            {
                string uploadParams = CheckData.Check_String(data["upload_params"]);
                JObject param = new JObject();
                param.Add("upload_params", uploadParams);
                // A "Null" reply ends the task silently: no navigation and no script call.
                string result = webBrowser.WeChatHttpRequest("uploadMedia", param, "");
                if (string.Compare("Null", result) == 0)
                {
                    return;
                }
                // The cast yields null when the reply is valid JSON but not an object, for example
                // an array, and that case is treated like a timeout below.
                JObject jobj = JsonConvert.DeserializeObject(result) as JObject;
                // BeginInvoke needs a live window handle, so every later UI step is skipped when
                // the control has no handle yet or has been disposed.
                if (!webBrowser.IsHandleCreated || webBrowser.IsDisposed)
                {
                    return;
                }
                if (jobj == null)
                {
                    webBrowser.BeginInvoke(new Action(() =>
                    {
                        webBrowser.Navigate(CfrRoot.GetAbsolutePath(Language.load_overtime, 702));
                    }));
                    return;
                }
                // Convert.ToBoolean reads a missing "success" as false, so only an explicit true
                // leads to navi_wx_maintop.
                if (Convert.ToBoolean(jobj["success"]))
                {
                    webBrowser.BeginInvoke(new Action(() =>
                    {
                        webBrowser.Navigate(CfrRoot.GetAbsolutePath(Language.navi_wx_maintop, 9406));
                    }));
                    return;
                }
                webBrowser.BeginInvoke(new Action(() =>
                {
                    // JsonConvert.ToString quotes and escapes msg into a JavaScript string literal
                    // before it is passed to uploadMediaFileAsyncFail in the "main" frame.
                    webBrowser.Chromium.Browser.GetFrame("main").ExecuteJavaScript("uploadMediaFileAsyncFail(" + JsonConvert.ToString(jobj["msg"].ToString()) + ")");
                }));
            });
            task.Start();
        }


        /// <summary>
        /// 异步获取网页上传的二进制数据
        /// </summary>
        /// <param name="jsondata">JSON数据</param>
        public void getUploadMediaDataOpenWid(string jsondata)
        {
            // Same flow as getUploadMediaDataAsync, but it also stores the result under anchor_id
            // and answers under its own callback name.
            JObject data = JObject.Parse(jsondata);
            Task task = new Task(() =>
            {
                if (CheckData.Check_String(data["media_type"]) == "image")
                {
                    Task<Image> taskImage = Task.Factory.StartNew<Image>(() =>
                    {
                        string path = data["data"].ToString();
                        
                        return webBrowser.GetObjectFromFile(path);
                    });
                    if (taskImage.Wait(3000))
                    {
                        Image img = taskImage.Result;
                        JObject jobj = new JObject()
                            {
                                {"Key",""},
                                {"Value",""},
                                {"Int",Convert.ToInt32(LogLevel.None) }
                            };
                        jobj["Key"] = data["data"].ToString();

                        string result = webBrowser.LocalWeChatHttpRequest("getAnchorLocalData", jobj, "");
                        if (result != "Null")
                        {
                            result = CheckData.Check_String(result);
                            jobj = JObject.Parse(result);
                            if (jobj["Value"] != null)
                            {
                                string value = CheckData.Check_String(jobj["Value"].ToString());
                                MemoryStream ms = new MemoryStream(Convert.FromBase64String(value));
                                img = Image.FromStream(ms);
                            }
                        }

                        JObject job = new JObject();
                        job.Add("id", CheckData.Check_String(data["id"]));
                        // The image is stored under anchor_id before the callback, including when
                        // img is null.
                        JsonData.AddWidResult(data["anchor_id"].ToString(), img);
                        job.Add("result", img != null ? JToken.FromObject(img) : null);
                        webBrowser.WeChatCallback("getUploadMediaDataOpenWid", job);
                        return;
                    }
                    bool IsWeChatClientExists = webBrowser.IsWeChatClientExists();
                    if (IsWeChatClientExists)
                    {
                        webBrowser.BeginInvoke(new Action(() =>
                        {
                            webBrowser.Navigate(CfrRoot.GetAbsolutePath(Language.load_overtime, 702));
                        }));
                    }
                    else
                    {
                        webBrowser.BeginInvoke(new Action(() =>
                        {
                            webBrowser.Navigate(CfrRoot.GetAbsolutePath(Language.navi_wx_maintop, 702));
                        }));
                    }
                    return;
                }
                webBrowser.BeginInvoke(new Action(() =>
                {
                    webBrowser.Navigate(CfrRoot.GetAbsolutePath(Language.load_mediatio, 9406));
                }));
            });
            task.Start();
        }


        /// <summary>
        /// 异步上传媒体文件
        /// </summary>
        /// <param name="jsondata">JSON数据</param>
        public void uploadMediaFileOpenWid(string jsondata)
        {
            JObject data = JObject.Parse(jsondata);
            Task task = new Task(() =>
            {
                string uploadParams = CheckData.Check_String(data["upload_params"]);
                JObject param = new JObject();
                param.Add("upload_params", uploadParams);
                // anchor_id is forwarded as the raw token from the request, unlike upload_params,
                // which first passes through Check_String.
                param.Add("anchor_id", data["anchor_id"]);
                string result = webBrowser.WeChatHttpRequest("uploadMedia", param, "");
                if (string.Compare("Null", result) == 0)
                {
                    return;
                }
                JObject jobj = JsonConvert.DeserializeObject(result) as JObject;
                if (!webBrowser.IsHandleCreated || webBrowser.IsDisposed)
                {
                    return;
                }
                if (jobj == null)
                {
                    webBrowser.BeginInvoke(new Action(() =>
                    {
                        webBrowser.Navigate(CfrRoot.GetAbsolutePath(Language.load_overtime, 702));
                    }));
                    return;
                }
                // A false or missing "success" navigates to navi_wx_maintop with 9406 and stops
                // there.
                if (!Convert.ToBoolean(jobj["success"]))
                {
                    webBrowser.BeginInvoke(new Action(() =>
                    {
                        webBrowser.Navigate(CfrRoot.GetAbsolutePath(Language.navi_wx_maintop, 9406));
                    }));
                    return;
                }
                // A successful reply with an empty "data" value navigates to load_mediatio instead
                // of calling the page.
                if (string.IsNullOrEmpty(CheckData.Check_String(jobj["data"])))
                {
                    webBrowser.BeginInvoke(new Action(() =>
                    {
                        webBrowser.Navigate(CfrRoot.GetAbsolutePath(Language.load_mediatio, 9406));
                    }));
                    return;
                }
                webBrowser.BeginInvoke(new Action(() =>
                {
                    // The data string is escaped as a JavaScript literal and passed to
                    // uploadMediaFileOpenWidCallback through Chromium.ExecuteJavascript.
                    webBrowser.Chromium.ExecuteJavascript("uploadMediaFileOpenWidCallback(" + JsonConvert.ToString(CheckData.Check_String(jobj["data"])) + ");");
                }));
            });
            task.Start();
        }

    }
}
