/*
 * Bridges page requests for file uploads and material sharing to background HTTP work and back
 * into the embedded Chromium page. Each upload runs on a thread-pool task. The task then sends its
 * outcome to the browser control's UI thread with BeginInvoke before touching any frame script.
 * Successful results go to a callback named by the page in the chathistory_body frame, passed as a
 * single-quoted JSON string.
 */
using Chromium;
using Chromium.WebBrowser;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Forms;
using WCClient.Code;
using WCClient.Code.Common;

namespace WCClient.Code.JSObjects
{
    /// <summary>
    /// 主页面进入后，初始化数据成功后的页面调用
    /// </summary>
    public partial class JsRecentChatOperationObject : JSObject
    {


        /// <summary>
        /// 网络图片/文件上传
        /// </summary>
        /// <param name="obj">上传参数</param>
        /// <param name="filename">需要上传的文件</param>
        /// <param name="successCallBack">方法</param>
        public void OnUploadNetFileData(Newtonsoft.Json.Linq.JObject obj, string filename, string successCallBack)
        {
            Task.Factory.StartNew(() =>
            {
                // The UI-thread lambda below reads this flag. It stays false when the response is
                // empty or reports no success, which selects the error message.
                bool success = false;
                try
                {
                    Dictionary<string, string> data = new Dictionary<string, string>();
                    data.Add("guid", obj["guid"].ToString());
                    string result = Browser.DoYinHttpRequest("uploadfile", data, filename);
                    if (!string.IsNullOrEmpty(result))
                    {
                        // obj is reused here, so from now on it holds the server response, and the
                        // success branch sends the response's data field rather than the request.
                        obj = JsonConvert.DeserializeObject<JObject>(result);
                        if (CheckData.Check_Bool(obj["success"]))
                        {
                            success = true;
                        }
                        else
                        {
                            LogHelper.Log("上传文件或图片失败：" + result);
                        }
                    }
                    // BeginInvoke needs a created window handle, so if the control has no handle
                    // or is disposed, the result is dropped.
                    if (!this.Browser.IsHandleCreated || this.Browser.IsDisposed)
                        return;
                    this.Browser.BeginInvoke(new Action(() =>
                    {
                        if (success)
                        {
                            // The data field is serialized twice, first to JSON text and then
                            // quoted as a JavaScript string literal, so {"a":1} reaches the
                            // callback as the string '{"a":1}' and the page must parse it.
                            this.Browser.Chromium.Browser.GetFrame("chathistory_body").ExecuteJavaScript(successCallBack + "(" + JsonConvert.ToString(JsonConvert.SerializeObject(obj["data"], Formatting.None), '\'') + ")");
                        }
                        else
                        {
                            this.Browser.Chromium.ExecuteJavascript("showErrorMessage('" + "上传过程出现异常，请稍后重试！" + "')");
                        }
                    }));
                }
                catch (Exception er)
                {
                    // An exception here only writes a log entry, and the page receives no message.
                    LogHelper.Log("上传文件或图片时出现异常：" + er.ToString());
                }
            });
        }

        /// <summary>
        /// 将选择的素材内容回传给聊天页面
        /// </summary>
        /// <param name="data">JSON参数：回调方法名</param>
        public void OnShareMaterialSelected(Newtonsoft.Json.Linq.JObject data)
        {
            // Invoke blocks the calling thread until the frame script call returns; the function
            // name comes from the page's callback field.
            this.Browser.Invoke(new Action(() =>
            {
                this.Browser.Chromium.Browser.GetFrame("chathistory_body").ExecuteJavaScript(CheckData.Check_String(data["callback"]) + "(" + JsonConvert.ToString(frmmp.MediaContent, '\'') + ")");
            }));
        }

        /// <summary>
        /// 选择文件并上传
        /// </summary>
        /// <param name="data"></param>
        /// <param name="successCallBack"></param>
        public void OnGetFileByFileKey(Newtonsoft.Json.Linq.JObject data, string successCallBack)
        {
            // The dialog runs on the calling thread and must close before the upload task starts;
            // any result other than OK ends the call without contacting the server.
            OpenFileDialog ofd = new OpenFileDialog() { Title = "选择文件" };
            if (ofd.ShowDialog() != DialogResult.OK)
                return;

            string filename = ofd.FileName;
            Task.Factory.StartNew(() =>
            {
                string guid = CheckData.Check_String(data["guid"]);
                string fileKey = CheckData.Check_String(data["filekey"]);
                string type = CheckData.Check_String(data["type"]);
                string title = string.Empty;
                // The title is the file name without its last extension, so report.v2.pdf gives
                // report.v2, while a name with no dot keeps an empty title.
                if (ofd.SafeFileName.LastIndexOf('.') > -1)
                {
                    title = ofd.SafeFileName.Substring(0, ofd.SafeFileName.LastIndexOf('.'));
                }

                JObject param = new JObject();
                param.Add("guid", guid);
                param.Add("filekey", fileKey);
                param.Add("type", type);
                param.Add("filename", ofd.SafeFileName);
                param.Add("title", title);
                param.Add("operatorid", Config.OperatorID);

                string result = this.Browser.QyHttpRequest("uploadqyfile", param, filename);
                // A result of exactly "cancel" ends the task silently, with nothing shown on the
                // page.
                if (string.Compare("cancel", result) == 0)
                    return;

                // The as-cast leaves jobj null when the text parses to something other than a JSON
                // object, such as an array.
                Newtonsoft.Json.Linq.JObject jobj = JsonConvert.DeserializeObject(result) as Newtonsoft.Json.Linq.JObject;
                if (!this.Browser.IsHandleCreated || this.Browser.IsDisposed)
                    return;

                // Each outcome goes to exactly one handler on the UI thread: unparsed result,
                // success, code 401, or any other failure.
                if (jobj == null)
                {
                    this.Browser.BeginInvoke(new Action(OnQyUploadResultEmpty));
                    return;
                }
                if (CheckData.Check_Bool(jobj["success"]))
                {
                    this.Browser.BeginInvoke(new Action(() => OnQyUploadSucceeded(jobj, successCallBack)));
                    return;
                }
                if (CheckData.Check_String(jobj["code"]) == "401")
                {
                    this.Browser.BeginInvoke(new Action(OnQyUploadLoginExpired));
                }
                else
                {
                    this.Browser.BeginInvoke(new Action(OnQyUploadFailed));
                }
            });
        }

    }
}
