/*
 * Handles two requests from the page. The first decodes a local file path, checks the file size,
 * posts the file with the request fields to a server endpoint, and passes the server's data back
 * into the page's "wxmp" frame. The second opens a file dialog and sends the chosen JPG path back
 * to the page. Both run their work through EnsureInvokeOnUIThread. Results reach the page either
 * by JavaScript run in the host browser or through HostForm.SendToPage.
 */
using System;
using System.Text;
using Net.HtmlUI;
using System.IO;
using WCClient.Code.Common;
using System.Windows.Forms;
using Newtonsoft.Json;
using Chromium;
using Chromium.Remote;
using Chromium.WebBrowser;
using Newtonsoft.Json.Linq;

namespace WCClient.Code.JSObjects
{
    /// <summary>
    /// 小程序原生类
    /// </summary>
    public partial class JsWeChatProgramObject : JSObject
    {
        /// <summary>
        /// 请求小程序API
        /// </summary>
        /// <param name="data"></param>
        public void WeChatProgramHttpRequest(JObject data)
        {
            this.EnsureInvokeOnUIThread(() =>
            {
                string appId = (string)CheckData.Check_String(data["appId"]);
                string scene = (string)CheckData.Check_String(data["scene"]);
                string page = (string)CheckData.Check_String(data["page"]);
                string callback = (string)CheckData.Check_String(data["callback"]);
                string method = (string)CheckData.Check_String(data["method"]);
                string title = (string)CheckData.Check_String(data["title"]);
                string type = (string)CheckData.Check_String(data["type"]);
                string URL = (string)CheckData.Check_String(data["url"]);
                string path = (string)CheckData.Check_String(data["path"]);

                // The url field arrives as Base64-encoded UTF-8 text. Decoded, it is the local
                // file path that is checked here and then handed to the upload call.
                URL = Encoding.UTF8.GetString(Convert.FromBase64String(URL));
                FileInfo fi = new FileInfo(URL);
                // A file larger than Config.Poster_Size_Max bytes stops the request here. The page
                // shows a too-large toast and nothing is sent.
                if (fi.Length > Config.Poster_Size_Max)
                {
                    HostForm.Chromium.ExecuteJavascript("DWIM.ShowToast(\"" + PosterPrompt.TooLarge() + "\");");
                    return;
                }

                JObject requestData = new JObject();
                requestData.Add("appId", appId);
                requestData.Add("scene", scene);
                requestData.Add("callback", callback);
                requestData.Add("page", page);
                requestData.Add("type", type);
                // Cuts the path at its last dot, so "img/a.b.jpg" becomes "img/a.b". A path
                // without a dot is sent unchanged.
                if (path.LastIndexOf('.') > -1)
                {
                    path = path.Substring(0, path.LastIndexOf('.'));
                }
                requestData.Add("path", path);
                requestData.Add("method", method);
                requestData.Add("title", title);
                // The operator ID comes from local config, not from the page data.
                requestData.Add("operator", Config.OperatorID);

                // The helper's result is compared with the literal string "error". Any other
                // string is parsed as a JSON object, and the request counts as a success only when
                // that object's "error" flag is false.
                string p = HostForm.WeChatProgramHttpRequest("mmckxcx/api/mini_cnx_interface/", requestData, URL);
                bool success = false;
                JObject result = null;
                if (string.Compare("error", p) != 0)
                {
                    result = JsonConvert.DeserializeObject(p) as JObject;
                    if (!CheckData.Check_Bool(result["error"]))
                    {
                        success = true;
                    }
                }

                // The outcome is posted back to the form with BeginInvoke, but only while the
                // form's handle exists and the form is not disposed. Otherwise neither the
                // callback nor the toast runs.
                if (HostForm.IsHandleCreated && !HostForm.IsDisposed)
                {
                    HostForm.BeginInvoke(new Action(() =>
                    {
                        if (success)
                        {
                            if (!string.IsNullOrEmpty((string)CheckData.Check_String(data["callback"])))
                            {
                                // The response's data field is placed as-is into the JavaScript
                                // call, so it runs as a literal argument in the "wxmp" frame. This
                                // happens only when the request carried a non-empty callback.
                                HostForm.Chromium.Browser.GetFrame("wxmp").ExecuteJavaScript("DWIM.OnMiniProgramResponse(" + result["data"].ToString() + ");");
                            }
                        }
                        else
                        {
                            HostForm.Chromium.ExecuteJavascript("DWIM.ShowToast(\"" + RequestPrompt.Failed() + "\");");
                        }
                    }));
                }
            });
        }

        /// <summary>
        /// 打开本机图片
        /// </summary>
        /// <param name="data"></param>
        public void SelectLocalImg(JObject data)
        {
            // These are declared outside the lambda, so the closure captures them. If the dialog
            // is cancelled, filename stays null.
            OpenFileDialog ofd = null;
            string filename = null;

            this.EnsureInvokeOnUIThread(() =>
            {
                string title = (string)CheckData.Check_String(data["title"]);
                string method = (string)CheckData.Check_String(data["method"]);
                string defaultFileName = (string)CheckData.Check_String(data["defaultFileName"]);

                JObject jReturn = new JObject();
                bool success = false;
                try
                {
                    ofd = new OpenFileDialog();
                    ofd.RestoreDirectory = true;
                    ofd.Multiselect = false;
                    ofd.Title = title;
                    ofd.CheckFileExists = true;
                    // Preselects the file name sent by the page, and the filter below limits the
                    // choice to .jpg files.
                    ofd.FileName = defaultFileName;
                    ofd.Filter = "Images Files(*.jpg)|*.jpg";
                    if (ofd.ShowDialog() == DialogResult.OK)
                    {
                        filename = ofd.FileName;
                    }
                    success = true;
                    if (success)
                    {
                        // After a cancel, filename is null, so the page receives "filename" with a
                        // JSON null value.
                        jReturn.Add("filename", filename);
                        // The JSON is delivered to the page as the "om_send_local_img" event,
                        // tagged "response".
                        HostForm.SendToPage("om_send_local_img", jReturn.ToString(), "response");
                    }
                    else
                    {
                        jReturn.Add("error", "error");
                        HostForm.SendToPage("om_show_toast", jReturn.ToString(), "response");
                    }
                }
                catch (Exception ex)
                {
                }
            });
        }
    }
}
