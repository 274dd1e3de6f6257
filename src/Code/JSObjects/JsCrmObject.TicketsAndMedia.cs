/*
 * Exposes calls that the embedded browser page makes to the desktop host: fetching WeChat and
 * YiXin jsapi tickets, checking the global access token, reporting the web server address,
 * relaying remark updates and base64 image uploads to the token service, downloading library
 * material, and converting video and audio files. Each method reads its JSON request with
 * GetJObjectFromStdin and answers by running a named JavaScript callback through
 * hostForm.ExecuteJavascript. Some methods queue their whole body on the UI thread with
 * BeginInvoke and return at once. Others do the blocking work on the calling thread and marshal
 * only the callback.
 */
using System;
using Newtonsoft.Json.Linq;
using System.Windows.Forms;
using Chromium;
using System.IO;

using WCClient.Code;
using WCClient.Code.Models;
using WCClient.Code.Common;
using WCClient.Properties;
using WCClient.Forms;
using Newtonsoft.Json;
using ThoughtWorks.QRCode.Codec;

namespace WCClient.Code.JSObjects
{
    /// <summary>
    /// 新版的营销接口对接。
    /// </summary>
    public partial class JsCrmObject : Chromium.WebBrowser.JSObject
    {
        /// <summary>
        /// 获取jsapi_ticket
        /// </summary>
        public void GetJSAPI_Ticket()
        {
            // The whole body is queued on the UI thread, so the call returns at once. The result
            // reaches the page later through WeChatAPICallback, with the page's callback name as
            // the first argument.
            this.hostForm.BeginInvoke(new System.Action(delegate
            {
                System.Diagnostics.Trace.WriteLine("准备执行get jsapi_ticket");
                JObject data = GetJObjectFromStdin();
                string appid = CheckData.Check_String(data["appid"]);
                // This first request only acts as a gate. If it returns an empty string, no second
                // request is made and the page never receives a callback.
                string json = appid.AccessToken_RequestByAppId("jsapi_ticket");
                if (json != "")
                {
                    //修改2014-01-21 发现有时候token是过期的。所以必须刷新下。
                    json = appid.AccessToken_RequestByAppId("jsapi_ticket", true);
                    JObject jobj = JsonConvert.DeserializeObject(json) as JObject;
                    // The parsed object is rendered as JSON text straight into the script, so the
                    // page receives it as an object literal rather than as a string.
                    this.hostForm.ExecuteJavascript("window.parent.WeChatAPICallback('" + data["callback"] + "'," + jobj + ");");
                }
            }));
        }
        /// <summary>
        /// 易信获取jsapi_ticket
        /// </summary>
        public void GetYiXinJSAPI_Ticket()
        {
            this.hostForm.BeginInvoke(new System.Action(delegate
            {
                System.Diagnostics.Trace.WriteLine("准备执行get yixin jsapi_ticket");
                JObject data = GetJObjectFromStdin();
                string appid = CheckData.Check_String(data["appid"]);
                // This follows the same two-step flow as GetJSAPI_Ticket, but passes an extra true
                // argument to both token requests.
                string json = appid.AccessToken_RequestByAppId("jsapi_ticket", false, true);
                if (json != "")
                {
                    json = appid.AccessToken_RequestByAppId("jsapi_ticket", true, true);
                    JObject jobj = JsonConvert.DeserializeObject(json) as JObject;
                    this.hostForm.ExecuteJavascript("window.parent.WeChatAPICallback('" + data["callback"] + "'," + jobj + ");");
                }
            }));
        }
        
        /// <summary>
        /// 检查全局AccessToken的有效性
        /// </summary>
        public void CheckAccessTokenAsync()
        {
            this.hostForm.BeginInvoke(new System.Action(delegate
            {
                bool loginflag;
                string context = hostForm.WeChat_Token_HttpRequest("CheckTokenStatus.ashx", null);
                // A non-JSON reply, a null parse result or a missing "success" key all end up as
                // false. In every case the page still receives a boolean.
                try
                {
                    JObject jobj = JsonConvert.DeserializeObject(context) as JObject;
                    loginflag = Convert.ToBoolean(jobj["success"]);
                }
                catch
                {
                    loginflag = false;
                }
                // bool.ToString gives "True" or "False", so it is lowered to match the JavaScript
                // literals true and false.
                hostForm.ExecuteJavascript("window.parent.CheckTokenStatusChanged(" + loginflag.ToString().ToLower() +  ");");
            }));
        }
        
        /// <summary>
        /// 获取WEB服务器地址（必须放到Invoke里，否则访问时可能此时还未初始化好服务）
        /// </summary>
        /// <returns></returns>
        public void GetWebServer()
        {
            this.hostForm.BeginInvoke(new System.Action(delegate
            {
                JObject data = GetJObjectFromStdin();
                // The server URL arrives URL-encoded and comes first, with the callback name
                // second. This is the reverse of the order that WeChatAPICallback uses.
                hostForm.ExecuteJavascript("window.parent.GetWebServerCallback('" + System.Web.HttpUtility.UrlEncode(WebServerManager.ServerUrl) + "','" + data["callback"] + "');");
            }));
        }
        /// <summary>
        /// 修改客户备注名称
        /// </summary>
        public void UpdateRemark()
        {
            // The HTTP request runs on the calling thread; only the callback is marshalled to the
            // UI thread. JObject.Add throws if the page already sent an OperatorID key.
            JObject data = GetJObjectFromStdin();
            data.Add("OperatorID", Config.OperatorID);
            string context = hostForm.WeChat_Token_HttpRequest("Customer/UpdateRemark.ashx", null, data.ToString());
            this.hostForm.BeginInvoke(new System.Action(delegate
            {
                // The server reply is inserted unquoted, so it must be valid JavaScript, such as a
                // JSON object.
                hostForm.ExecuteJavascript("window.WeChatCallback(" + context + ");");
            }));
        }
        /// <summary>
        /// 上传base64
        /// </summary>
        public void UploadBase64Image()
        {
            // This uses the same pattern as UpdateRemark, with a different service endpoint.
            JObject data = GetJObjectFromStdin();
            data.Add("OperatorID", Config.OperatorID);
            string context = hostForm.WeChat_Token_HttpRequest("Common/Base64ImageUpload.ashx", null, data.ToString());
            this.hostForm.BeginInvoke(new System.Action(delegate
            {
                hostForm.ExecuteJavascript("window.WeChatCallback(" + context + ");");
            }));
        }
        /// <summary>
        /// 下载素材库文件
        /// </summary>
        public void DownloadMaterial()
        {
            JObject data = GetJObjectFromStdin();
            bool success = false;
            string context = "";
            // A request without media_link or entity throws here, before any dialog is shown.
            string media_link = data["media_link"].ToString();
            string entity = data["entity"].ToString();
            // The confirmation dialog must run on the UI thread. From another thread, Invoke
            // blocks until the user answers.
            DialogResult dr = hostForm.InvokeRequired ?
                    (DialogResult)hostForm.Invoke(new Func<DialogResult>(delegate { return frmMain.ShowEventWindow(String.Format("确定要将素材库的文件 \"{0}\" 下载到本地吗？", data["entityname"])); })) :
                    frmMain.ShowEventWindow(String.Format("确定要将素材库的文件 \"{0}\" 下载到本地吗？", data["entityname"]));
            // Any answer other than Yes leaves context empty, so the page gets WeChatCallback()
            // with no argument.
            if (dr == System.Windows.Forms.DialogResult.Yes)
            {
                HttpHelper http = new HttpHelper();
                success = http.Download(media_link, entity);
                context = success ? "true" : "false";
            }
            this.hostForm.BeginInvoke(new System.Action(delegate { hostForm.ExecuteJavascript("window.WeChatCallback(" + context + ");"); }));
        }
        /// <summary>
        /// 转换视频
        /// w=300&h=300
        /// x=0&y=0&w=200&h=200
        /// 后两个是裁剪用
        /// </summary>
        public void TransformVideo()
        {
            JObject data = GetJObjectFromStdin();
            JObject formdata = data["data"] as JObject;
            int w = CheckData.Check_Int(formdata["w"]);
            int h = CheckData.Check_Int(formdata["h"]);
            int x = CheckData.Check_Int(formdata["x"]);
            int y = CheckData.Check_Int(formdata["y"]);

            string inputFile = data["entity_path"].ToString();
            string outputFile = data["entity_output"].ToString();
            WCClient.Code.Common.VAFile vafile = new WCClient.Code.Common.VAFile(inputFile);
            double rate = vafile.Width / (double)vafile.Height;
            // The requested width and height, when the page gives them; else the source's own.
            string dimension = w > 0 && h > 0 ? w + "x" + h : vafile.Width + "x" + vafile.Height;
            // Any file already at the output path is removed before conversion starts.
            if (File.Exists(outputFile))
            {
                File.Delete(outputFile);
            }
            WCClient.Code.Common.QuickVideoEncoder encoder = new WCClient.Code.Common.QuickVideoEncoder();
            // ffmpeg.exe is expected in Resources\FFMpeg under the application's startup folder.
            encoder.FFMpegPath = System.Windows.Forms.Application.StartupPath + @"\Resources\FFMpeg\";
            encoder.FFMpegTool = "ffmpeg.exe";
            // The dimension string depends on the request. For example, w=300 and h=300 give
            // "300x300". If w=300 and h=0, the source size is used instead, such as "1280x720" for
            // a 1280 by 720 source.
            bool success = encoder.QuickConvert(vafile, outputFile, dimension, QuickVideoEncodingCommands.MP4_720P, null);
            JObject query = new JObject();
            query.Add("success", success);
            query.Add("entity_output", outputFile);
            this.hostForm.BeginInvoke(new System.Action(delegate {
                // Compact formatting keeps the JSON on one line inside the single-quoted argument.
                // The success flag is sent twice: once as the string 'true' or 'false', and once
                // inside the JSON.
                hostForm.ExecuteJavascript("window.TransformVideoCallback('" + success.ToString().ToLower() + "','" + query.ToString(Newtonsoft.Json.Formatting.None) + "');");
            }));
        }
        /// <summary>
        /// 转换音频,生成的文件hash临时记录到data["hash"]上。因为如果单纯提交上去的话，文件可能会丢失。
        /// //文件夹。两种命名方式：UUID和MD5（文件hash）
        /// //两个区别，MD5方式在同一个操作员和服务器上，相同的文件不会重复上传，这有效的控制了操作员重复上传同文本文件。
        /// //而UUID就不会了。数据量会比较大。
        /// </summary>
        public void TransformAudio()
        {
            JObject data = GetJObjectFromStdin();
            string entity_path = data["entity_path"].ToString();
            string hash = "";
            string entity_output = "";
            string context;
            bool success;
            JObject query;
            // When the source is missing, the page receives success false and an empty
            // entity_output.
            if(!File.Exists(entity_path))
            {
                success = false;
                context = "source file not found";
            }
            else
            {
                // The hash is taken from the source file, and the output path is derived from the
                // source path by GetTempFile.
                hash = HashCheckSum.HashCheckSum_File(entity_path);
                entity_output = HashCheckSum.GetTempFile(entity_path);
                // If a file already exists at the derived path, the flag comes from
                // FileToMP3.CopyFile. Otherwise, success is set to true once ConvertToMp3File
                // returns.
                if(File.Exists(entity_output))
                {
                    success = FileToMP3.CopyFile(entity_path, entity_output);
                    context = success.ToString();
                }
                else
                {
                    FileToMP3.ConvertOperator co = new FileToMP3.ConvertOperator();
                    co.ConvertToMp3File(entity_path, entity_output);
                    success = true;
                }
            }
            data.Add("hash", hash);
            query = new JObject();
            query.Add("success", success);
            query.Add("entity_output", entity_output);
            this.hostForm.BeginInvoke(new System.Action(delegate
            {
                // The callback has the same shape as TransformVideoCallback: a lowered success
                // string plus compact JSON holding success and entity_output.
                hostForm.ExecuteJavascript("window.TransformAudioCallback('" + success.ToString().ToLower() + "','" + query.ToString(Newtonsoft.Json.Formatting.None) + "');");
            }));
        }
    }
}
