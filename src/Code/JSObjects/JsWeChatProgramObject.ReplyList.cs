/*
 * Pages a list of reply rules and uploads a user-chosen file, reporting upload results back to
 * page JavaScript. GetReplyList slices the full rule list by page and returns code, total size,
 * the page items and a page count. UploadWeChatProgramFile shows a file dialog, posts the file
 * through mainForm.IWxCore, and calls the JavaScript function named by tojsfunc in the
 * "wechatprogram" frame. ToJsString and ToJsValue turn values into JSON text that is embedded in
 * that call.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Chromium.WebBrowser;
using WCClient.Code.Common;
using Net.HtmlUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code.Models;

namespace WCClient.Code.JSObjects
{
    public partial class JsWeChatProgramObject : JSObject
    {
        /// <summary>
        /// Any exception while reading the paging fields or building the result makes the method
        /// return null.
        /// </summary>
        public JObject GetReplyList(JObject data)
        {
            try
            {
                int pageNum = CheckData.Check_Int(data["pageNum"]);
                int pageSize = CheckData.Check_Int(data["pageSize"]);
                // pageNum is 1-based: pageNum 2 with pageSize 10 skips 10 rules and takes the next
                // 10.
                var pageItems = GetReplyRuleList().Skip((pageNum-1)* pageSize).Take(pageSize);
                JObject jObject = new JObject
                {
                    { "code" , 0 },
                    { "size" , WeChatReplySQLite.GetrReplyRuleCount() },
                    { "data" , JToken.FromObject(pageItems) }
                };
                if (GetReplyRuleList().Count>0)
                {
                    // The page count rounds up: 25 rules with pageSize 10 gives Ceiling(2.5) = 3.
                    int pagecount = (int)Math.Ceiling((double)GetReplyRuleList().Count / (double)pageSize);
                    jObject.Add("pageCount", JToken.FromObject(pagecount));
                }
                else
                {
                    // An empty rule list still reports one page.
                    jObject.Add("pageCount", JToken.FromObject(1));
                }
                return jObject;
            }
            catch (Exception)
            {}

            return null;
        }

        public string UploadWeChatProgramFile(JObject data)
        {
            // If the dialog is not confirmed, the callback receives 'empty' with a no-file
            // message.
            OpenFileDialog ofd = new OpenFileDialog();
            if (ofd.ShowDialog() == DialogResult.OK)
            {
                JObject jObject = new JObject();
                jObject.Add("filename", JToken.FromObject(ofd.SafeFileName));
                jObject.Add("cookie", JToken.FromObject(data["cookie"]));
                // testmode chooses whether url or testurl is sent. It also chooses whether the
                // response's final or test field becomes the reported url.
                if (CheckData.Check_Bool(data["testmode"]) == false)
                {
                    jObject.Add("url", JToken.FromObject(data["url"]));
                }
                else
                {
                    jObject.Add("testurl", JToken.FromObject(data["testurl"]));
                }
                string result = mainForm.IWxCore.WeChatHttpRequest("fileuploadimage", jObject, ofd.FileName);

                // A null result triggers the error-1 callback. A response without a data object
                // triggers error-2.
                if (result != null)
                {
                    JObject json = JsonConvert.DeserializeObject(result) as JObject;
                    if (json != null && json["data"] is JObject)
                    {
                        var name = CheckData.Check_String(json["data"]["name"]);
                        var file = CheckData.Check_String(json["data"]["file"]);
                        string url = string.Empty;
                        if (CheckData.Check_Bool(data["testmode"]) == false)
                        {
                            url = CheckData.Check_String(json["data"]["final"]);
                        }
                        if (CheckData.Check_Bool(data["testmode"]) == true)
                        {
                            url = CheckData.Check_String(json["data"]["test"]);
                        }

                        // BeginInvoke queues the script on the form's UI thread, so this method
                        // returns its empty string without waiting for the callback.
                        mainForm.BeginInvoke(new Action(() =>
                        {
                            // file goes through ToJsValue, so JSON text is embedded as a JS value.
                            // name and url are always embedded as quoted strings.
                            mainForm.BrowserForUI.Chromium.GetFrame("wechatprogram").ExecuteJavaScript(CheckData.Check_String(data["tojsfunc"]) + "('success','上传图片成功'," + ToJsValue(file) + "," + ToJsString(name) + "," + ToJsString(url) + ");");
                        }));
                    }
                    else
                    {
                        mainForm.BeginInvoke(new Action(() =>
                        {
                            mainForm.BrowserForUI.Chromium.GetFrame("wechatprogram").ExecuteJavaScript(CheckData.Check_String(data["tojsfunc"]) + "('empty','上传gif图片失败,error-2');");
                        }));
                    }
                }
                else
                {
                    mainForm.BeginInvoke(new Action(() =>
                    {
                        mainForm.BrowserForUI.Chromium.GetFrame("wechatprogram").ExecuteJavaScript(CheckData.Check_String(data["tojsfunc"]) + "('empty','上传gif图片失败,error-1');");
                    }));
                }
            }
            else
            {
                mainForm.BeginInvoke(new Action(() =>
                {
                    mainForm.BrowserForUI.Chromium.GetFrame("wechatprogram").ExecuteJavaScript(CheckData.Check_String(data["tojsfunc"]) + "('empty','没有选择上传文件');");
                }));
            }
            return string.Empty;
        }

        private static string ToJsString(object value)
        {
            return JsonConvert.SerializeObject(value, new JsonSerializerSettings { StringEscapeHandling = StringEscapeHandling.EscapeHtml });
        }

        /// <summary>
        /// null becomes null. Text that parses as JSON, such as {"a":1} or 123, is embedded as that
        /// value. Text that fails to parse, such as abc, becomes the quoted string "abc".
        /// </summary>
        private static string ToJsValue(string value)
        {
            if (value == null)
            {
                return ToJsString(null);
            }
            try
            {
                return ToJsString(JToken.Parse(value));
            }
            catch (Exception)
            {
                return ToJsString(value);
            }
        }

    }
}
