/*
 * Two page-callable methods fetch WeChat material data over HTTP through t91mn9Y1bgq and hand the
 * results back to the page. Each first takes a cached MP access token and stops with no reply if
 * none is available. It then sends the request and parses the JSON reply. A reply whose "ret"
 * field is truthy is turned into an error status through Method_SetJson, and code 200002 also
 * resets the token cache. Results go to the "weichat_menu" frame as script. All work on
 * t91mn9Y1bgq is queued with BeginInvoke, and only after checking that its handle exists and it is
 * not disposed.
 */
using Chromium.Event;
using Chromium.Remote;
using System;
using Chromium.WebBrowser;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using WCClient.Code.Common;
using WCClient.Code.Models;
using WCClient.Code.Net;
using System.Windows.Forms;

namespace WCClient.Code.JSObjects
{
    public partial class JsWeChatMediaObject : Chromium.WebBrowser.JSObject
    {
        /// <summary>
        /// 获取媒体文件
        /// </summary>
        public void GetMedia(JObject data)
        {
            // The whole body, including the blocking HTTP request, runs on a worker thread,
            // so GetMedia returns to the page at once and the result comes back later.
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                string type = (string)CheckData.Check_String(data["type"]);
                string fileid = (string)CheckData.Check_String(data["fileid"]);
                TokenItem mpInfo = SettingCacheManager.GetMPAccessToken(true);
                // With no token the task just ends, so the page gets no status message.
                if (mpInfo == null)
                {
                    return;
                }
                JObject http_http_data = new JObject();
                http_http_data.Add("token", (string)CheckData.Check_String(mpInfo.token));
                http_http_data.Add("type", type);
                http_http_data.Add("fileid", fileid);
                string retString = t91mn9Y1bgq.WeChat_Token_HttpRequest((string)"/cgi-bin/materialmsgpage?", http_http_data, "");

                // An empty reply skips every branch below, so again the page is told nothing.
                if (string.Compare("", retString) != 0)
                {
                    // The cast gives null when the reply parses to an array or a bare value.
                    // Malformed text throws JsonReaderException here, outside the try block, and
                    // that ends the task.
                    JObject jobj = JsonConvert.DeserializeObject(retString) as JObject;
                    // This check runs before any BeginInvoke call, because BeginInvoke throws when
                    // the handle is not created or the control is disposed.
                    if (!t91mn9Y1bgq.IsHandleCreated || t91mn9Y1bgq.IsDisposed)
                    {
                        return;
                    }
                    if (jobj == null)
                    {
                        t91mn9Y1bgq.BeginInvoke(new Action(() =>
                        {
                            t91mn9Y1bgq.Method_SetJson("1", "200003", "失败");
                        }));
                        return;
                    }
                    // A truthy "ret" marks a failed call. "ret_code" then picks the message:
                    // 200002 means the token has expired, 200013 means the rate limit was hit, and
                    // any other code becomes 200004.
                    if (Convert.ToBoolean(jobj["ret"]))
                    {
                        if ((string)jobj["ret_code"].ToString() == "200002")
                        {
                            //过期了
                            SettingCacheManager.ResetMPAccessToken();
                            t91mn9Y1bgq.BeginInvoke(new Action(() =>
                            {
                                t91mn9Y1bgq.Method_SetJson("1", "200002", "重新获取凭证");
                            }));
                        }
                        else if ((string)jobj["ret_code"].ToString() == "200013")
                        {
                            //频率限制
                            t91mn9Y1bgq.BeginInvoke(new Action(() =>
                            {
                                t91mn9Y1bgq.Method_SetJson("1", "200013", "频率限制");
                            }));
                        }
                        else
                        {

                            t91mn9Y1bgq.BeginInvoke(new Action(() =>
                            {
                                t91mn9Y1bgq.Method_SetJson("1", "200004", "系统繁忙，请稍后再试");
                            }));
                        }
                        return;
                    }
                    // mediaArg is built on the worker thread, so a malformed "data" string is
                    // caught here rather than inside the UI callback.
                    string mediaArg;
                    try
                    {
                        mediaArg = ToJsonLiteral((string)CheckData.Check_String(jobj["data"]));
                    }
                    catch (JsonReaderException)
                    {
                        t91mn9Y1bgq.BeginInvoke(new Action(() =>
                        {
                            t91mn9Y1bgq.Method_SetJson("1", "200003", "失败");
                        }));
                        return;
                    }
                    // mediaArg is pasted directly as the call argument, so the page gets a real
                    // object, array or string. An empty "data" field produces
                    // OnMediaStatusLoaded() with no argument.
                    t91mn9Y1bgq.BeginInvoke(new Action(() =>
                    {
                        t91mn9Y1bgq.Chromium.Browser.GetFrame("weichat_menu").ExecuteJavaScript(
                            "OnMediaStatusLoaded(" + mediaArg + ")");
                    }));
                }
            });
        }
        /// <summary>
        /// Re-serializes a JSON text as one ASCII-only line, so it can be placed inside a script
        /// string as a literal.
        /// </summary>
        private static string ToJsonLiteral(string json)
        {
            // Empty or null input gives an empty string, not the literal null.
            if (string.IsNullOrEmpty(json))
            {
                return "";
            }
            // DateParseHandling.None keeps date-like strings as plain strings, so they come out
            // with the same text instead of being turned into DateTime values and written back in
            // another format.
            JToken token = JsonConvert.DeserializeObject<JToken>(json,
                new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });
            // A null token is written as the script literal null.
            if (token == null)
            {
                return "null";
            }
            return JsonConvert.SerializeObject(token, Formatting.None,
                new JsonSerializerSettings { StringEscapeHandling = StringEscapeHandling.EscapeNonAscii });
        }
        /// <summary>
        /// 获取素材列表
        /// </summary>
        public void GetUserMaterialList(JObject data)
        {
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                string type = (string)CheckData.Check_String(data["type"]);
                // number is a 1-based page index and pagesize is the page length. Together they
                // set the slice that is requested.
                int number = CheckData.Check_Int(data["number"]);
                int pagesize = CheckData.Check_Int(data["pagesize"]);
                string lang = (string)CheckData.Check_String(data["lang"]);
                string random = (string)CheckData.Check_String(data["random"]);
                string f = (string)CheckData.Check_String(data["f"]);
                string action = (string)CheckData.Check_String(data["action"]);
                JObject http_http_data = new JObject();
                // Example: number 3 with pagesize 10 gives begin 20 and count 10, which is items
                // 20 to 29.
                http_http_data.Add("begin", (number - 1) * pagesize);
                http_http_data.Add("count", pagesize);
                http_http_data.Add("type", type);
                http_http_data.Add("lang", lang);
                http_http_data.Add("random", random);
                http_http_data.Add("f", f);
                http_http_data.Add("action", action);
                // Here the token is fetched after the other fields are built, and it is added to
                // the request last.
                TokenItem mpInfo = SettingCacheManager.GetMPAccessToken(true);
                if (mpInfo == null)
                {
                    return;
                }
                http_http_data.Add("token", (string)CheckData.Check_String(mpInfo.token));
                // The request path already carries its own query part, "t=media/appmsg_list".
                var retString = t91mn9Y1bgq.WeChat_Token_HttpRequest((string)"/cgi-bin/appmsg?t=media/appmsg_list", http_http_data, "");

                if (string.Compare("", retString) != 0)
                {
                    JObject jObject = JsonConvert.DeserializeObject(retString) as JObject;
                    if (!t91mn9Y1bgq.IsHandleCreated || t91mn9Y1bgq.IsDisposed)
                    {
                        return;
                    }
                    if (jObject == null)
                    {
                        t91mn9Y1bgq.BeginInvoke(new Action(() =>
                        {
                            t91mn9Y1bgq.Method_SetJson("1", "200003", "失败");
                        }));
                        return;
                    }
                    // This method has no separate 200013 case, so every failure code other than
                    // 200002 is reported as 200004.
                    if (Convert.ToBoolean(jObject["ret"]))
                    {
                        if ((string)jObject["ret_code"].ToString() == "200002")
                        {
                            //过期了
                            SettingCacheManager.ResetMPAccessToken();
                            t91mn9Y1bgq.BeginInvoke(new Action(() =>
                            {
                                t91mn9Y1bgq.Method_SetJson("1", "200002", "重新获取凭证");
                            }));
                        }
                        else
                        {

                            t91mn9Y1bgq.BeginInvoke(new Action(() =>
                            {
                                t91mn9Y1bgq.Method_SetJson("1", "200004", "系统繁忙，请稍后再试");
                            }));
                        }
                        return;
                    }
                    // The "data" field is a second JSON document stored as a string, and it is
                    // parsed here. Malformed text throws and is not caught.
                    JObject obj_data = JsonConvert.DeserializeObject((string)CheckData.Check_String(jObject["data"])) as JObject;
                    if (obj_data != null)
                    {
                        int total = CheckData.Check_Int(obj_data["total_count"]);
                        // The division is done in double and rounded up. For example, total 25
                        // with pagesize 10 gives 2.5, which becomes 3.
                        int totalpage = (int)Math.Ceiling((double)total / (double)pagesize);
                        t91mn9Y1bgq.BeginInvoke(new Action(() =>
                        {
                            // The handler script gets the token from the page's own request data,
                            // not mpInfo.token. The success status is sent only after the script
                            // has run.
                            t91mn9Y1bgq.Chromium.Browser.GetFrame("weichat_menu").ExecuteJavaScript(
                                JsWeChatMediaObject.JS_WX_MATERIAL_HANDLER(obj_data, CheckData.Check_String(data["token"])));
                            t91mn9Y1bgq.Method_SetJson("0", "0", "加载列表成功");
                        }));
                    }
                    else
                    {
                        // If "data" parses to something that is not an object, such as an array or
                        // null, the page gets status 200003.
                        t91mn9Y1bgq.BeginInvoke(new Action(() =>
                        {
                            t91mn9Y1bgq.Method_SetJson("1", "200003", "失败");
                        }));
                    }
                }
            });
        }

    }
}
