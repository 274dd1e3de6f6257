/*
 * Fetches material-library lists from mp.weixin.qq.com admin endpoints for page script and reports
 * the results back into the embedded Chromium browser. Each public method builds or forwards a
 * JObject request, sends it through hostForm.WeChat_Token_HttpRequest and parses the reply as a
 * JObject. The outcome is handed to the UI thread with BeginInvoke, and only while the host form
 * still has a live handle. Failures go to handler methods or error scripts, and successes run
 * JavaScript in the WeChat_Group frame. ToScriptValue turns reply fields into script literals for
 * that last step.
 */
using System;
using Chromium;
using Chromium.Remote;
using Chromium.WebBrowser;
using System.Windows.Forms;
using WCClient.Code.Models;
using System.Web.Script.Serialization;
using WCClient.Code.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;



namespace WCClient.Code.JSObjects
{
    //素材库相关
    public partial class JsWeChatMediaObject : JSObject
    {

        /// <summary>
        /// The page's request object is posted as it is; its callback field names the script
        /// function that receives the result.
        /// </summary>
        public void GetMediaList(JObject data)
        {
            string response = hostForm.WeChat_Token_HttpRequest("https://mp.weixin.qq.com/misc/appmsg?t=material/get_voice_list", data, "");
            // A reply equal to the literal text base_resp counts as no usable response, and
            // nothing is reported to the page.
            bool hasResponse = string.Compare("base_resp", response) != 0;
            if (hasResponse == true)
            {
                var jobj = JsonConvert.DeserializeObject(response) as JObject;
                // BeginInvoke needs a created, undisposed handle; without this check a reply
                // arriving after the form closes would throw instead of being dropped.
                if (hostForm.IsHandleCreated == true && !hostForm.IsDisposed)
                {
                    if (jobj == null)
                    {
                        hostForm.BeginInvoke(new Action(OnMediaListInvalidResponse));
                    }
                    else if (Convert.ToBoolean(jobj["ret"]))
                    {
                        // Convert.ToBoolean turns a missing ret into false, so such a reply falls
                        // through to the success branch.
                        hostForm.BeginInvoke(new Action(OnMediaListFailed));
                    }
                    else
                    {
                        hostForm.BeginInvoke(new Action(() =>
                        {
                            // JsonConvert.ToString quotes and escapes errcode, so the callback
                            // gets exactly one string argument, which is empty when errcode is
                            // absent.
                            hostForm.Chromium.Browser.GetFrame("WeChat_Group").ExecuteJavaScript(CheckData.Check_String(data["callback"]) + "(" + JsonConvert.ToString(jobj["errcode"]?.ToString() ?? "") + ")");
                        }));
                    }
                }
            }
        }

        public void GetMediaList2(JObject data)
        {
            string sType = CheckData.Check_String(data["type"]);
            int number = CheckData.Check_Int(data["number"]);
            int pagesize = CheckData.Check_Int(data["size"]);

            //搜索关键字
            string sKey = CheckData.Check_String(data["key"]);
            string sMediaType = CheckData.Check_String(data["media_type"]);
            string sQuery = CheckData.Check_String(data["query"]);

            var obj = new JObject();

            //比如，每页8项，那么第一页就是0，第二页就是8...
            obj["begin"] = (number - 1) * pagesize;

            obj["count"] = pagesize;

            obj["type"] = sType;
            obj["key"] = sKey;
            obj["media_type"] = sMediaType;
            obj["query"] = sQuery;

            // The token is fetched after the body is built; if there is no token, the method
            // returns silently and the page gets no reply.
            var token = Common.SettingCacheManager.GetMPAccessToken(true);
            if (token == null) return;

            obj["token"] = CheckData.Check_String(token.Token);

            string jobj = hostForm.WeChat_Token_HttpRequest("https://mp.weixin.qq.com/cgi-bin/appmsg?t=media/appmsg_list2&action=list_ex", obj, "");

            if (string.Compare("base_resp", jobj) != 0)
            {
                var tl = JsonConvert.DeserializeObject(jobj) as JObject;
                if (hostForm.IsHandleCreated == true && !hostForm.IsDisposed)
                {
                    if (tl == null)
                    {
                        hostForm.BeginInvoke(new Action(OnMediaList2InvalidResponse));
                    }
                    else if (CheckData.Check_Bool(tl["ret"]))
                    {
                        // Among failed replies, an errcode of expired is reported separately from
                        // all other errors.
                        if (tl["errcode"].ToString() == "expired")
                        {
                            hostForm.BeginInvoke(new Action(OnMediaList2Expired));
                        }
                        else
                        {
                            hostForm.BeginInvoke(new Action(OnMediaList2Failed));
                        }
                    }
                    else
                    {
                        // app_msg_cnt holds JSON text rather than an object, so it is parsed a
                        // second time to reach total_count.
                        var obj_data = JsonConvert.DeserializeObject(CheckData.Check_String(tl["app_msg_cnt"])) as JObject;
                        if (obj_data != null)
                        {
                            int total = CheckData.Check_Int(obj_data["total_count"]);
                            // Pages are rounded up: 17 items with size 8 give 17/8 = 2.125, so
                            // totalpage is 3.
                            int totalpage = (int)Math.Ceiling((double)((double)total / (double)pagesize));
                            hostForm.BeginInvoke(new Action(() =>
                            {
                                var js = new
                                {
                                    total = total,
                                    totalpage = totalpage
                                };
                                // The media_type from the original request is passed back to the
                                // page alongside the counts.
                                ExecuteScript("WeChat_Group", "Group_Media_Load", CEFR_Sevice.Chromium.JSSerialize(js), CheckData.Check_String(data["media_type"]));
                            }));
                        }
                    }
                }
            }
        }

        public void GetMediaAppMsgEx(JObject data)
        {
            // Returns before any network call if the browser control has already been disposed.
            if (hostForm.Chromium.IsDisposed) return;
            var token = Common.SettingCacheManager.GetMPAccessToken();
            if (token == null) return;

            string fakeid = (string)data["fakeid"];

            var obj = new JObject();
            obj["token"] = token.Token;
            obj["action"] = "list_ex";
            obj["begin"] = 0;
            obj["count"] = 100;
            obj["fakeid"] = fakeid;
            obj["type"] = "9";
            // fakeid and token are joined into the query string exactly as given, and the body
            // object is sent with the request as well.
            string response = hostForm.WeChat_Token_HttpRequest("https://mp.weixin.qq.com/cgi-bin/appmsg?begin=0&count=5&action=list_ex&fakeid=" + fakeid + "&type=9&token=" + token.Token + "&requestId=0.785721981049356", obj, "");

            if (response != null)
            {
                var jobj = JsonConvert.DeserializeObject(response) as JObject;
                if (jobj != null && hostForm.IsHandleCreated == true && !hostForm.IsDisposed)
                {
                    hostForm.BeginInvoke(new Action(() =>
                    {
                        // A false or missing ret means success: the main frame shows the loaded
                        // tip before the group frame receives the message data.
                        if (!CheckData.Check_Bool(jobj["ret"]))
                        {
                            hostForm.Chromium.ExecuteJavascript("Media_Tip('" + UiMessages.LoadedText() + "');");
                            hostForm.Chromium.Browser.GetFrame("WeChat_Group").ExecuteJavaScript("Group_Media_AppMsg(" + ToScriptValue(jobj["app_msg_cnt"]) + ")");
                        }
                        else
                        {
                            hostForm.Chromium.ExecuteJavascript("Media_Error('" + UiMessages.FailedText() + "');");
                        }
                    }));
                }
            }
        }

        /// <summary>
        /// Turns a reply field into text usable as a JavaScript argument. A string holding JSON,
        /// such as "{\"total_count\":3}", is parsed and emitted compactly as {"total_count":3}. A
        /// string that fails to parse, such as abc, becomes the quoted literal "abc". Other token
        /// types are serialized compactly as they are.
        /// </summary>
        private static string ToScriptValue(JToken token)
        {
            if (token.Type == JTokenType.String)
            {
                string text = (string)token;
                try
                {
                    return JToken.Parse(text).ToString(Newtonsoft.Json.Formatting.None);
                }
                catch (JsonReaderException)
                {
                    return JsonConvert.ToString(text);
                }
            }
            return token.ToString(Newtonsoft.Json.Formatting.None);
        }
    }
}
