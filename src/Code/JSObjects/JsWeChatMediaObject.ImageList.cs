/*
 * Fetches a media list or a single media item from the WeChat MP web endpoints with the cached MP
 * access token, and reports the outcome to the UI. RequestImageList and RequestMediaItem each add
 * the token to the request and stop silently when no token exists or the response is the literal
 * "Login". Otherwise they parse the JSON and queue one result handler onto the form thread with
 * BeginInvoke. ShowImageList passes list data into the browser's "master" frame by calling a
 * JavaScript callback.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code.Common;
using WCClient.Code.Models;

namespace WCClient.Code.JSObjects
{
    public partial class JsWeChatMediaObject : Chromium.WebBrowser.JSObject
    {
        private void ShowImageList(JObject obj_data, int totalpage, int total, int number)
        {
            // The item value goes between the parentheses unquoted, so it must already be valid
            // JavaScript such as a JSON array; with totalpage 3, total 25 and number 10 the script
            // ends with ",3,25,10)".
            string script = string.Concat(new string[] { "SaveImageListToCache_Callback(", CheckData.Check_String(obj_data["item"]), ",", totalpage.ToString(), ",", total.ToString(), ",", number.ToString(), ")" });
            hostForm.Chromium.Browser.GetFrame("master").ExecuteJavaScript(script);
        }

        private void RequestImageList(JObject data)
        {
            TokenItem access_token = SettingCacheManager.GetMPAccessToken(true);
            if (access_token == null)
            {
                return;
            }
            // The caller's object is changed in place, and JObject.Add throws if the same object
            // already has a "token" key.
            data.Add("token", CheckData.Check_String(access_token.token));
            string img_data = hostForm.WeChat_Token_HttpRequest("https://mp.weixin.qq.com/cgi-bin/appmsg", data, "");
            if (string.Compare("Login", img_data) == 0)
            {
                return;
            }
            JObject img_json = JsonConvert.DeserializeObject(img_data) as JObject;
            // Checked after the request returns, because BeginInvoke fails on a form with no
            // handle or one already disposed; in that case the result is dropped.
            if (!hostForm.IsHandleCreated || hostForm.IsDisposed)
            {
                return;
            }
            if (img_json == null)
            {
                hostForm.BeginInvoke(new Action(OnImageListParseFailed));
                return;
            }
            // A missing "ret" gives a null token, which Convert.ToBoolean turns into false, so it
            // takes the failure path.
            bool ret = Convert.ToBoolean(img_json["ret"]);
            if (ret == false)
            {
                hostForm.BeginInvoke(new Action(OnImageListFailed));
                return;
            }
            hostForm.BeginInvoke(new Action(OnImageListLoaded));
        }

        private void RequestMediaItem(JObject data)
        {
            string id = CheckData.Check_String(data["id"]);
            string type = CheckData.Check_String(data["type"]);
            // A new object is built here, so unlike the list request the caller's data is left
            // unchanged.
            JObject item_data = new JObject();
            TokenItem access_token = SettingCacheManager.GetMPAccessToken(true);
            if (access_token == null)
            {
                return;
            }
            item_data.Add("token", access_token.token);
            item_data.Add("id", id);
            item_data.Add("type", type);
            string item_text = hostForm.WeChat_Token_HttpRequest("https://mp.weixin.qq.com/cgi-bin/getmessage", item_data, "");
            if (string.Compare("Login", item_text) == 0)
            {
                return;
            }
            JObject item_json = JsonConvert.DeserializeObject(item_text) as JObject;
            if (!hostForm.IsHandleCreated || hostForm.IsDisposed)
            {
                return;
            }
            if (item_json == null)
            {
                hostForm.BeginInvoke(new Action(OnMediaItemParseFailed));
                return;
            }
            bool ret = Convert.ToBoolean(item_json["ret"]);
            if (ret == false)
            {
                hostForm.BeginInvoke(new Action(OnMediaItemFailed));
                return;
            }
            hostForm.BeginInvoke(new Action(OnMediaItemLoaded));
        }
    }
}
