/*
 * Uploads an image through the access-token HTTP helper and reports the outcome to the embedded
 * browser page. uploadImage runs on a background task: it reads local_id, kind and src, obtains an
 * access token, calls "cgi-bin/getmedia", and on success sends the returned url to
 * MyMedia.uploadCallback in the "wx_img_frame" frame. ShowMediaResult calls MyMedia.prepare, then
 * sends obj_data to one of three frame callbacks chosen by active_func. All form and browser work
 * is queued to the UI thread with BeginInvoke.
 */
namespace WCClient.Code.JSObjects
{
    using System;
    using System.Windows.Forms;

    using Chromium;
    using Chromium.Remote;
    using Chromium.WebBrowser;

    using Net.HtmlUI;
    using Models;
    using Common;

    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    public partial class JsWeChatMediaObject : JSObject
    {
        public void uploadImage(JObject data)
        {
            // The body, including the HTTP request, runs on a background task so the UI thread
            // and the caller are not blocked.
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                string local_id = (string)CheckData.Check_String(data["local_id"]);
                string kind = (string)CheckData.Check_String(data["kind"]);
                string src = (string)CheckData.Check_String(data["src"]);
                JObject args = new JObject();
                TokenItem token = SettingCacheManager.GetMPAccessToken(true);
                // If no token is available the task ends quietly, with no message shown to the
                // user.
                if (token == null)
                {
                    return;
                }
                args.Add("local_id", new JValue(local_id));
                args.Add("token", new JValue((string)CheckData.Check_String(token.token)));
                args.Add("src", new JValue(src));
                args.Add("kind", new JValue(kind));
                string respon_content = this.WinFormium.WeChat_Token_HttpRequest("cgi-bin/getmedia", args, "");
                // The request helper signals failure with the exact string "error" rather than an
                // exception, so that case also ends without any message.
                if (string.Compare("error", respon_content) == 0)
                {
                    return;
                }
                JObject result = JsonConvert.DeserializeObject(respon_content) as JObject;
                // Control.BeginInvoke throws when the form has no handle or is disposed, so every
                // later branch depends on this check.
                if (!this.WinFormium.IsHandleCreated || this.WinFormium.IsDisposed)
                {
                    return;
                }
                if (result == null)
                {
                    this.WinFormium.BeginInvoke(new Action(this.ShowUploadNoResponse));
                    return;
                }
                // A missing "is_error" gives a null token, which Convert.ToBoolean turns into
                // false, so the response is treated as a success.
                if (Convert.ToBoolean(result["is_error"]))
                {
                    if (result["code"].ToString() == "no_login")
                    {
                        this.WinFormium.BeginInvoke(new Action(this.ShowNotLoggedIn));
                    }
                    else
                    {
                        this.WinFormium.BeginInvoke(new Action(this.ShowUploadError));
                    }
                    return;
                }
                // obj_data holds JSON text inside the response and is parsed a second time; if it
                // is not a JSON object, the page gets no callback.
                JObject obj_data = JsonConvert.DeserializeObject((string)CheckData.Check_String(result["obj_data"])) as JObject;
                if (obj_data != null)
                {
                    // JsonConvert.ToString turns each value into a quoted, escaped JavaScript
                    // string literal, so a url containing quotes cannot break the generated call.
                    this.WinFormium.BeginInvoke(new Action(() =>
                        this.WinFormium.Chromium.Browser.GetFrame("wx_img_frame").ExecuteJavaScript(
                            "MyMedia.uploadCallback(" + JsonConvert.ToString((string)CheckData.Check_String(obj_data["url"])) + "," + JsonConvert.ToString(kind) + ")")));
                }
            });
        }

        private void ShowMediaResult(JObject data, JObject jobj)
        {
            this.WinFormium.BeginInvoke(new Action(() =>
            {
                this.WinFormium.Chromium.ExecuteJavascript("MyMedia.prepare('" + (string)ScriptHelper.GetScriptArgument() + "')");
                string active_func = (string)CheckData.Check_String(data["active_func"]);
                var frame = this.WinFormium.Chromium.Browser.GetFrame("wx_img_frame");
                // Any other active_func value, including a missing one, falls through to
                // mediaCallback.
                if (active_func == "uploadHeadImg")
                {
                    frame.ExecuteJavaScript("MyMedia.headImgCallback(" + ToScriptValue((string)CheckData.Check_String(jobj["obj_data"])) + ")");
                }
                else if (active_func == "uploadVoice")
                {
                    frame.ExecuteJavaScript("MyMedia.voiceCallback(" + ToScriptValue((string)CheckData.Check_String(jobj["obj_data"])) + ")");
                }
                else
                {
                    frame.ExecuteJavaScript("MyMedia.mediaCallback(" + ToScriptValue((string)CheckData.Check_String(jobj["obj_data"])) + ")");
                }
            }));
        }

        /// <summary>
        /// Compacts JSON text so it can be embedded as a literal, e.g. "{ \"a\" : 1 }" becomes
        /// {"a":1}. Null or empty input is returned unchanged, which produces a call with no
        /// argument, such as MyMedia.voiceCallback().
        /// </summary>
        private static string ToScriptValue(string json)
        {
            if (string.IsNullOrEmpty(json))
            {
                return json;
            }
            return JToken.Parse(json).ToString(Formatting.None);
        }
    }
}
