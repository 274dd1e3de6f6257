/*
 * Runs WeChat material list and delete requests on background tasks and reports each result to the
 * embedded page on the UI thread. Each method gets an MP access token, sends a request through
 * mainForm.WeChat_Token_HttpRequest and parses the reply as a JObject. A missing token or an empty
 * reply ends the task without telling the page. Unparsable replies, nonzero errcode values and
 * successes each go to their own UI callback through BeginInvoke.
 */
using Chromium.WebBrowser;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Threading.Tasks;
using System.Web;
using WCClient;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.Models;

namespace WCClient.Code.JSObjects
{
    /// <summary>
    /// 微信素材JS方法
    /// </summary>
    public partial class JsWeChatMediaObject : JSObject
    {
        /// <summary>
        /// 获取素材列表
        /// </summary>
        /// <param name="data"></param>
        public void asyn_GetMaterialList(JObject data)
        {
            Task.Factory.StartNew(() =>
            {
                TokenItem token = SettingCacheManager.GetMPAccessToken(true);
                if (token == null)
                {
                    return;
                }
                // JObject.Add throws if the key already exists, so the caller's data must not
                // contain access_token; the caller's object is also changed in place.
                data.Add("access_token", CheckData.Check_String(token.token));
                string html = mainForm.WeChat_Token_HttpRequest("material/batchget_material", data, "");
                if (string.Compare(string.Empty, html) == 0)
                {
                    return;
                }
                JObject jobj = null;
                try
                {
                    // A reply that parses to a JSON array or scalar becomes null through the cast
                    // and takes the same path as unparsable text.
                    jobj = JsonConvert.DeserializeObject(html) as JObject;
                }
                catch (JsonException)
                {
                    jobj = null;
                }
                // BeginInvoke needs a live window handle, so results are dropped once the form is
                // closed or not yet created.
                if (!mainForm.IsHandleCreated || mainForm.IsDisposed)
                {
                    return;
                }
                if (jobj == null)
                {
                    mainForm.BeginInvoke(new Action(GetMaterialListNoResponse));
                    return;
                }
                // A reply like {"errcode":40001} gives true, {"errcode":0} gives false, and a
                // reply without errcode gives a null token, which converts to false and counts as
                // success.
                bool error = Convert.ToBoolean(jobj["errcode"]);
                if (error)
                {
                    mainForm.BeginInvoke((Action)(() =>
                    {
                        // The JSON is escaped so it fits inside the single-quoted JavaScript
                        // string literal.
                        mainForm.Chromium.ExecuteJavascript("window.WebObj.Cef.wechat.GetMaterialList_Events('" + HttpUtility.JavaScriptStringEncode(jobj.ToString(Formatting.None)) + "')");
                    }));
                    return;
                }
                mainForm.BeginInvoke(new Action(() => GetMaterialListSucceeded(jobj)));
            });
        }

        /// <summary>
        /// 删除微信素材
        /// </summary>
        /// <param name="data"></param>
        public void asyn_DeleteMaterial(JObject data)
        {
            Task.Factory.StartNew(() =>
            {
                // Both values come from the caller's data and are sent as media_id and type.
                string id = CheckData.Check_String(data["id"]);
                string type = CheckData.Check_String(data["type"]);
                TokenItem token = SettingCacheManager.GetMPAccessToken(true);
                if (token == null)
                {
                    return;
                }
                JObject jpram = new JObject();
                jpram.Add("access_token", CheckData.Check_String(token.token));
                jpram.Add("type", type);
                jpram.Add("media_id", id);
                string html = mainForm.WeChat_Token_HttpRequest("material/del_material", jpram, "");
                if (string.Compare(string.Empty, html) == 0)
                {
                    return;
                }
                JObject jobj = null;
                try
                {
                    jobj = JsonConvert.DeserializeObject(html) as JObject;
                }
                catch (JsonException)
                {
                    jobj = null;
                }
                if (!mainForm.IsHandleCreated || mainForm.IsDisposed)
                {
                    return;
                }
                if (jobj == null)
                {
                    mainForm.BeginInvoke(new Action(DeleteMaterialNoResponse));
                    return;
                }
                bool error = Convert.ToBoolean(jobj["errcode"]);
                if (error)
                {
                    mainForm.BeginInvoke(new Action(DeleteMaterialFailed));
                    return;
                }
                mainForm.BeginInvoke((Action)(() =>
                {
                    mainForm.Chromium.ExecuteJavascript("window.WebObj.Cef.wechat.DeleteMaterial_Events('" + Messages.DeleteSuccess() + "')");
                    // The deleted id is escaped and sent to the frame named main, so the page can
                    // drop the matching item.
                    mainForm.Chromium.Browser.GetFrame("main").ExecuteJavaScript("window.WebObj.Cef.wechat.RemoveMaterialItem('" + HttpUtility.JavaScriptStringEncode(id) + "')");
                }));
            });
        }
    }
}
