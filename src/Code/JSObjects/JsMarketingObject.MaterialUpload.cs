/*
 * Two helpers upload a chosen file through WX's HTTP request methods, parse the JSON reply and
 * report the outcome to the page in the Chromium view. Each one parses the reply first and then
 * checks that WX still has a live handle before it queues any UI work with BeginInvoke. It then
 * either queues a failure handler or runs a JavaScript call with escaped strings.
 * UploadMaterialFile builds a new request body from the page's fields, while UploadKfMaterialFile
 * adds a token to the caller's own object and posts it to a fixed plugin callback URL.
 */
using System;
using System.Windows.Forms;
using Chromium.WebBrowser;
using Net.HtmlUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code.Common;
using WCClient.Code.Models;
using System.Web;

namespace WCClient.Code.JSObjects
{
    public partial class JsMarketingObject : JSObject
    {
        private void UploadMaterialFile(JObject data, OpenFileDialog ofd, string filename)
        {
            string ticket = (string)CheckData.Check_String(data["ticket"]),
                href = (string)CheckData.Check_String(data["href"]),
                title = (string)CheckData.Check_String(data["title"]),
                scene = (string)CheckData.Check_String(data["scene"]),
                client_info = (string)CheckData.Check_String(data["client_info"]);
            string name = string.Empty;
            // The name is the file name up to its last dot, so "a.b.png" gives "a.b"; a name with
            // no dot leaves it empty.
            if (ofd.SafeFileName.LastIndexOf('.') > -1)
            {
                name = ofd.SafeFileName.Substring(0, ofd.SafeFileName.LastIndexOf('.'));
            }

            JObject jobj = new JObject();
            jobj.Add("ticket", new JValue(ticket));
            jobj.Add("href", new JValue(href));
            // The "size" field is filled with the full file name, extension included.
            jobj.Add("size", new JValue(ofd.SafeFileName));
            jobj.Add("name", new JValue(name));
            jobj.Add("title", new JValue(title));
            jobj.Add("scene", new JValue(scene));
            jobj.Add("client_info", new JValue(client_info));
            string data_1 = WX.WeChatHttpRequest("POST", jobj, filename);
            // The exact reply "Unknow file type." ends the method with no page callback; any other
            // reply is parsed as JSON.
            if (string.Compare("Unknow file type.", data_1) != 0)
            {
                JObject pdata = JsonConvert.DeserializeObject(data_1) as JObject;
                // This runs before any BeginInvoke, because BeginInvoke throws on a control with
                // no handle or one that is disposed.
                if (!WX.IsHandleCreated || WX.IsDisposed)
                {
                    return;
                }
                if (pdata == null)
                {
                    WX.BeginInvoke(new Action(OnMaterialUploadInvalidResponse));
                    return;
                }
                if (Convert.ToBoolean(pdata["error"]))
                {
                    WX.BeginInvoke(new Action(OnMaterialUploadError));
                    return;
                }

                // "&" must go first so "&nbsp;" becomes "nbsp;" for the next step;
                // "a&nbsp;b&#39;c" ends as "abc".
                string result = ((string)CheckData.Check_String(pdata["data"]))
                    .Replace("&", "")
                    .Replace("nbsp;", "")
                    .Replace("#39;", "");
                WX.BeginInvoke(new Action(delegate
                {
                    // The function name comes straight from the page's "jsfunction" field, and
                    // only the result is escaped to sit inside the single quotes.
                    WX.Chromium.ExecuteJavascript((string)CheckData.Check_String(data["jsfunction"]) + "('" + HttpUtility.JavaScriptStringEncode(result) + "');");
                }));
            }
        }

        private void UploadKfMaterialFile(JObject data, string filename)
        {
            // Without a token the method returns quietly, and the page gets no callback.
            TokenItem token = SettingCacheManager.GetWAccessToken(true);
            if (token == null)
            {
                return;
            }

            // This changes the caller's object, and JObject.Add throws if "access_token" is
            // already present, so the same object can't be passed twice.
            data.Add("access_token", new JValue((string)CheckData.Check_String(token.token)));
            string data_1 = WX.WeChatKfHttpRequest("https://mp.weixin.qq.com/wxopen/plugincallback?forbid_url=undefined", "POST", data, filename);
            if (string.Compare("Unknow file type.", data_1) != 0)
            {
                JObject pdata = JsonConvert.DeserializeObject(data_1) as JObject;
                if (!WX.IsHandleCreated || WX.IsDisposed)
                {
                    return;
                }
                if (pdata == null)
                {
                    WX.BeginInvoke(new Action(OnKfUploadInvalidResponse));
                    return;
                }
                if (Convert.ToBoolean(pdata["error"]))
                {
                    // An error with ret "0" goes to the known-error handler, and every other ret
                    // goes to the general one.
                    if (string.Compare("0", pdata["ret"].ToString()) == 0)
                    {
                        WX.BeginInvoke(new Action(OnKfUploadKnownError));
                    }
                    else
                    {
                        WX.BeginInvoke(new Action(OnKfUploadError));
                    }
                    return;
                }

                // On success, "ret" is read as the asset's name and "data" as the file.
                string file = (string)CheckData.Check_String(pdata["data"]),
                    name = (string)CheckData.Check_String(pdata["ret"]);
                WX.BeginInvoke(new Action(delegate
                {
                    WX.Chromium.ExecuteJavascript("insert_smallshop_asset('" + HttpUtility.JavaScriptStringEncode(file) + "','" + HttpUtility.JavaScriptStringEncode(name) + "');");
                }));
            }
        }
    }
}
