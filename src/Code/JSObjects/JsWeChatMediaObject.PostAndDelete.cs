/*
 * Runs two browser-facing commands, creating a post from an uploaded image path and deleting a
 * media item, each on a background task so the HTTP round trip stays off the calling thread. Each
 * one reads its arguments from the incoming JObject, fetches an access token from
 * SettingCacheManager and gives up silently if none is returned. It then sends a named request
 * through hostForm.WeChat_Token_HttpRequest and parses the reply as a JSON object. The outcome
 * goes back to the UI thread through hostForm.BeginInvoke, choosing the invalid-response, success
 * or failure handler.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using System.Web;
using Chromium.Remote;
using Chromium.Remote.Event;
using Chromium.Event;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Net.HtmlUI;
using System.Data.SQLite;
using WCClient;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.Models;


namespace WCClient.Code.JSObjects
{
    #region WeChat Object
    public partial class JsWeChatMediaObject : Chromium.WebBrowser.JSObject
    {
        /// <summary>
        /// Expects unique_id, path and can_reply in data; the other keys are optional and only
        /// forwarded when present.
        /// </summary>
        public void UploadImageAndCreatePost (JObject data)
        {
            Task.Factory.StartNew (() => {
                int unique_id = CheckData.Check_Int (data ["unique_id"]);
                string path = (string)CheckData.Check_String (data ["path"]);
                int can_reply = CheckData.Check_Int (data ["can_reply"]);

                // A null token ends the task with no callback, so the page gets no signal either
                // way.
                TokenItem token = SettingCacheManager.GetMPAccessToken (true);
                bool token_caution = (token == null);
                if (token_caution)
                    return;

                JObject Param = new JObject();
                Param.Add("token", (string)CheckData.Check_String (token.token));
                Param.Add("unique_id", unique_id);
                Param.Add("path", path);
                Param.Add("can_reply", can_reply);

                // Optional keys missing from data are left out of Param entirely rather than sent
                // empty.
                bool content_caution = (data ["content"] != null);
                if(content_caution){
                    string content = (string)CheckData.Check_String (data ["content"]);
                    Param.Add("content", content);
                }
                bool source_url_caution = (data ["source_url"] != null);
                if(source_url_caution){
                    string source_url = (string)CheckData.Check_String (data ["source_url"]);
                    Param.Add("source_url", source_url);
                }
                bool is_author_top_caution = (data ["is_author_top"] != null);
                if(is_author_top_caution){
                    // is_author_top is forwarded as a string, not converted to a boolean.
                    string is_author_top = (string)CheckData.Check_String (data ["is_author_top"]);
                    Param.Add("is_author_top", is_author_top);
                }
                bool extra_field_1_caution = (data ["extra_field_1"] != null);
                if(extra_field_1_caution){
                    string extra_field_1 = (string)CheckData.Check_String (data ["extra_field_1"]);
                    Param.Add("extra_field_1", extra_field_1);
                }
                bool extra_field_2_caution = (data ["extra_field_2"] != null);
                if(extra_field_2_caution){
                    string extra_field_2 = (string)CheckData.Check_String (data ["extra_field_2"]);
                    Param.Add("extra_field_2", extra_field_2);
                }

                string publish_jsonData = this.hostForm.WeChat_Token_HttpRequest ("UploadImageAndCreatePost", Param, "");

                // A reply of exactly "0" ends the task with no callback.
                if (string.Compare ("0", publish_jsonData) == 0)
                    return;

                // Using as means a reply that parses to an array or a scalar becomes null and is
                // routed to the invalid-response handler below.
                JObject jobj = JsonConvert.DeserializeObject (publish_jsonData) as JObject;

                // BeginInvoke needs a live window handle, so a closed or not yet created form ends
                // the task here.
                if (!this.hostForm.IsHandleCreated || this.hostForm.IsDisposed)
                    return;

                if (jobj == null) {
                    this.hostForm.BeginInvoke (new Action (this.OnUploadResponseInvalid));
                    return;
                }

                // If result_flag is absent, the indexer yields null and Convert.ToBoolean returns
                // false, so the reply counts as a failed post.
                if (Convert.ToBoolean (jobj ["result_flag"])) {
                    this.hostForm.BeginInvoke (new Action (this.OnPostCreated));
                    return;
                }

                this.hostForm.BeginInvoke (new Action (this.OnPostFailed));
            });
        }

        public void DeleteMediaById(JObject data)
        {
            Task.Factory.StartNew (() => {
                // unique_id is read as a string here, unlike the int in the upload path, and is
                // sent under the key id.
                string id = (string)CheckData.Check_String(data["unique_id"]);
                string extra_param = (string)CheckData.Check_String(data["extra_param"]);

                TokenItem token = SettingCacheManager.GetMPAccessToken (true);

                bool token_caution = (token == null);
                if (token_caution)
                    return;

                JObject sParam = new JObject();
                sParam.Add("token", (string)CheckData.Check_String (token.token));
                sParam.Add("extra_param", extra_param);
                sParam.Add("id", id);

                string jsonData = this.hostForm.WeChat_Token_HttpRequest ("DeleteMedia", sParam, "");

                // As in the upload path, "0" ends the task with no UI update.
                if (string.Compare ("0", jsonData) == 0)
                    return;

                {
                    JObject jobj = JsonConvert.DeserializeObject (jsonData) as JObject;

                    if (!this.hostForm.IsHandleCreated || this.hostForm.IsDisposed)
                        return;

                    if (jobj == null) {
                        this.hostForm.BeginInvoke (new Action (this.OnDeleteResponseInvalid));
                        return;
                    }

                    if (Convert.ToBoolean (jobj ["result_flag"])) {
                        // The parsed reply is captured by the closure and handed to OnMediaDeleted
                        // on the UI thread.
                        this.hostForm.BeginInvoke (new Action (() => {
                            this.OnMediaDeleted (jobj);
                        }));
                        return;
                    }

                    // On failure the main page shows a notice and the data-frame-js frame is told
                    // to finish for this id; JavaScriptStringEncode keeps quotes in id from ending
                    // the single-quoted literal.
                    this.hostForm.BeginInvoke (new Action (() => {
                        this.hostForm.Chromium.ExecuteJavascript ("showNotice('" + AppText.GetDeleteNotice () + "');");
                        this.hostForm.Chromium.GetBrowser ().GetFrame ("data-frame-js").ExecuteJavaScript ("WCFinish('" + HttpUtility.JavaScriptStringEncode (id) + "');");
                    }));
                }
            });
        }
    }
    #endregion
}
