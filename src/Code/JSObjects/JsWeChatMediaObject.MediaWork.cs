/*
 * Handles save and fetch requests for media items coming from the embedded page. Each worker gets
 * an access token, posts to a web API, parses the JSON reply and queues the UI work on the host
 * form with BeginInvoke. Results go back to the page through ExecuteRunFrameScript. Both workers
 * return without any callback when the token is missing or the response is empty.
 */
using System;
using System.Web;
using Net.HtmlUI;
using Chromium;
using WCClient.Code.Common;
using Chromium.WebBrowser;
using Newtonsoft.Json;
using WCClient.Code.Models;
using Newtonsoft.Json.Linq;


namespace WCClient.Code.JSObjects
{
    //订阅号图文获取的JS交互
    public partial class JsWeChatMediaObject:JSObject
    {
        private void SaveWeChatMediaWork(JObject data)
        {
            TokenItem token = SettingCacheManager.GetMPAccessToken(true);
            // Without a token nothing is sent and the page gets no callback.
            if (token == null)
            {
                return;
            }

            string menu = CheckData.Check_String(data["menu"]);
            string menuinfo = CheckData.Check_String(data["menuinfo"]);
            string action = CheckData.Check_String(data["action"]);
            string type = CheckData.Check_String(data["type"]);
            string datainfo = CheckData.Check_String(data["datainfo"]);

            // Any action other than "save", including an empty one, skips the API and echoes
            // datainfo back. Type "1" selects SaveWeChatMedia_callback and any other type selects
            // SaveWeChatMedia2_callback.
            if (action != "save")
            {
                if (type == "1")
                {
                    this.HostForm.BeginInvoke((Action)(() =>
                    {
                        // datainfo is a string, so SerializeObject wraps it in JSON quotes, and
                        // JavaScriptStringEncode escapes it again for the single-quoted literal.
                        // For example, abc becomes "abc" and then \"abc\", so the page receives
                        // the JSON text of the string.
                        ExecuteRunFrameScript("SaveWeChatMedia_callback('" + HttpUtility.JavaScriptStringEncode(JsonConvert.SerializeObject(datainfo)) + "')");
                    }));
                }
                else
                {
                    this.HostForm.BeginInvoke((Action)(() =>
                    {
                        ExecuteRunFrameScript("SaveWeChatMedia2_callback('" + HttpUtility.JavaScriptStringEncode(JsonConvert.SerializeObject(datainfo)) + "')");
                    }));
                }
                return;
            }

            // Only menu, menuinfo, action and the token are posted; type and datainfo are used
            // only to choose and fill the callback.
            JObject param = new JObject();
            param.Add("menu", (JToken)menu);
            param.Add("menuinfo", (JToken)menuinfo);
            param.Add("action", (JToken)action);
            param.Add("token", (JToken)CheckData.Check_String(token.token));
            string apiResponse = this.HostForm.WeChat_Token_HttpRequest(WebAPIUrl.GetUrlString(WEBAPIENUM.MEDIA_SILENCE_SAVE), param, "");
            if (string.Compare("", apiResponse) == 0)
            {
                return;
            }

            JObject jobj = JsonConvert.DeserializeObject(apiResponse) as JObject;
            // Checked after the request because the form may have closed while waiting, and
            // BeginInvoke on a form without a handle throws.
            if (!this.HostForm.IsHandleCreated || this.HostForm.IsDisposed)
            {
                return;
            }
            if (jobj == null)
            {
                this.HostForm.BeginInvoke(new Action(this.OnSaveMediaNoResponse));
                return;
            }
            // A missing flag converts to false, so it takes the callback path below; only a true
            // flag goes to OnSaveMediaFlagged.
            if (Convert.ToBoolean(jobj["flag"]))
            {
                this.HostForm.BeginInvoke(new Action(this.OnSaveMediaFlagged));
                return;
            }

            string msg = CheckData.Check_String(jobj["msg"]);
            if (CheckData.Check_String(data["type"]) == "1")
            {
                this.HostForm.BeginInvoke((Action)(() =>
                {
                    // msg gets only JavaScriptStringEncode, so the page receives it as plain text,
                    // unlike the JSON-encoded first argument.
                    ExecuteRunFrameScript("SaveWeChatMedia_callback('" + HttpUtility.JavaScriptStringEncode(JsonConvert.SerializeObject(datainfo)) + "','" + HttpUtility.JavaScriptStringEncode(msg) + "')");
                }));
            }
            else
            {
                this.HostForm.BeginInvoke((Action)(() =>
                {
                    ExecuteRunFrameScript("SaveWeChatMedia2_callback('" + HttpUtility.JavaScriptStringEncode(JsonConvert.SerializeObject(datainfo)) + "','" + HttpUtility.JavaScriptStringEncode(msg) + "')");
                }));
            }
        }

        private void GetWeChatMediaWork(JObject data)
        {
            TokenItem token = SettingCacheManager.GetMPAccessToken(true);
            if (token == null)
            {
                return;
            }
            // This adds the token to the caller's JObject, and JObject.Add throws if a "token"
            // property is already present.
            data.Add("token", (JToken)CheckData.Check_String(token.token));

            string apiResponse = this.HostForm.WeChat_Token_HttpRequest(WebAPIUrl.GetUrlString(WEBAPIENUM.GET_WEICHAT_MEDIA_SILENCE), data, "");
            if (string.Compare("", apiResponse) == 0)
            {
                return;
            }

            JObject jobj = JsonConvert.DeserializeObject(apiResponse) as JObject;
            if (!this.HostForm.IsHandleCreated || this.HostForm.IsDisposed)
            {
                return;
            }
            if (jobj == null)
            {
                this.HostForm.BeginInvoke(new Action(this.OnGetMediaNoResponse));
                return;
            }
            // Convert.ToBoolean returns false for a missing flag, which leads to OnGetMediaFailed.
            if (Convert.ToBoolean(jobj["flag"]))
            {
                // The whole parsed response is captured and passed to OnGetMediaLoaded on the UI
                // thread.
                this.HostForm.BeginInvoke((Action)(() => this.OnGetMediaLoaded(jobj)));
            }
            else
            {
                this.HostForm.BeginInvoke(new Action(this.OnGetMediaFailed));
            }
        }

        /// <summary>
        /// Casts HostForm to WinFormium and runs the script in the frame named "runframe". In this
        /// file it is only called from delegates queued with BeginInvoke.
        /// </summary>
        private void ExecuteRunFrameScript(string script)
        {
            WinFormium Form_wf = (this.HostForm as WinFormium);
            CfxBrowser ChormBrowser = (Form_wf.Chromium.Browser as CfxBrowser);
            CfxFrame frame = ChormBrowser.GetFrame("runframe");
            frame.ExecuteJavaScript(script);
        }
    }
}
