/*
 * Hands data to the settings browser frame by calling its get-value script function as (null, 0,
 * value). WeChat_GetToken adds the cached access token to the caller's JObject and sends it to the
 * home URL. A parsed reply goes back to the UI thread through BeginInvoke. There, the frame gets
 * the reply's data, or an error notifier runs.
 */
using System;
using Chromium;
using WCClient.Code.Common;
using WCClient.Code.Models;
using WCClient.Forms;
using Chromium.WebBrowser;
using ICSharpCode.SharpZipLib.Zip;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Net.HtmlUI;

namespace WCClient.Code.JSObjects
{
    public partial class JsWeChatMediaObject : JSObject
    {
        private void WeChat_MassTagList(frmMassLabel frm)
        {
            string taglist = frm.TagList;
            // The tag list is inserted unquoted, so it must already be valid JavaScript text.
            string result = string.Format("{0}.{1}(null,0,{2});", configs.SettingJavaScript, Constant.JSMETHOD_WE_GETVALUE, taglist);
            hostForm.Chromium.Browser.GetFrame(configs.SettingJavaScript).ExecuteJavaScript(result);
        }

        //获取上传凭证
        private void WeChat_GetToken(JObject data)
        {
            TokenItem token = SettingCacheManager.GetMPAccessToken(true);

            if (token == null)
            { return; }

            // JObject.Add throws if data already holds an access_token key.
            data.Add("access_token", CheckData.Check_String(token.token));

            //访问接口
            string returndata = hostForm.WeChat_Token_HttpRequest(Constant.MP_HOME_URL, data, "");

            if (string.Compare(string.Empty, returndata) == 0)
            { return; }

            JObject jobj = JsonConvert.DeserializeObject(returndata) as JObject;

            // BeginInvoke needs a live handle, so a closed form drops the result.
            if (!hostForm.IsHandleCreated || hostForm.IsDisposed)
            {
                return;
            }

            // A missing success key converts to false, so such replies take the request-error
            // branch.
            if (jobj == null)
            {
                hostForm.BeginInvoke(new Action(NotifyDeserializeError));
            }
            else if (Convert.ToBoolean(jobj["success"]))
            {
                hostForm.BeginInvoke(new Action(() =>
                {
                    // The data node is serialized on one line so it forms the script's third
                    // argument.
                    string result = string.Format("{0}.{1}(null,0,{2});", configs.SettingJavaScript, Constant.JSMETHOD_WE_GETVALUE, JsonConvert.SerializeObject(jobj["data"], Newtonsoft.Json.Formatting.None));
                    hostForm.Chromium.Browser.GetFrame(configs.SettingJavaScript).ExecuteJavaScript(result);
                }));
            }
            else
            {
                hostForm.BeginInvoke(new Action(NotifyRequestError));
            }
        }
    }
}
