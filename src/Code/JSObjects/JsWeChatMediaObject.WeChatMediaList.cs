/*
 * Fetches a platform access token, posts it with the operator ID through the host form's HTTP
 * helper, and turns the JSON reply into a message shown in the Chromium page. Work after the
 * request runs on the UI thread through BeginInvoke, and only while the form's handle exists and
 * the form is not disposed.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code.Common;
using WCClient.Code.JSObjects;
using Chromium.WebBrowser;
using Chromium;
using WCClient.Code.Models;
using System.Windows.Forms;
using WCClient.Code;

namespace WCClient.Code.JSObjects
{
    public partial class JsWeChatMediaObject : JSObject
    {
        #region 与微信开发者平台相关的功能(上传/下载微信用永久素材、临时素材)
        /// <summary>
        /// Returns the request payload built here, not the server reply; when no token is available
        /// it is an empty JObject.
        /// </summary>
        public JObject getWeChatMediaList(string mediatype, int offset, int count)
        {
            TokenItem mpaccesstoken = SettingCacheManager.GetMPAccessToken(true);
            JObject data = new JObject();
            if (mpaccesstoken != null)
            {
                data.Add("access_token", CheckData.Check_String(mpaccesstoken.token));
                data.Add("OperatorID", Config.OperatorID);
                string strResult = hostForm.WeChat_Token_HttpRequest(APIAddrHelper.URL_MPAccessToken_Get(), data, "");
                // A reply equal to the refresh-token constant skips all parsing and UI feedback.
                if (string.Compare(APIAddrHelper.URLAPI_RefreshToken, strResult) != 0)
                {
                    // The as-cast leaves jobj null when the reply deserializes to something other
                    // than a JSON object, which leads to OnMediaResponseInvalid.
                    JObject jobj = JsonConvert.DeserializeObject(strResult) as JObject;
                    if (hostForm.IsHandleCreated && !hostForm.IsDisposed)
                    {
                        if (jobj != null)
                        {
                            bool isOK = Convert.ToBoolean(jobj[Key.IsOk]);
                            if (isOK)
                            {
                                // BeginInvoke queues the script on the UI thread without blocking
                                // this call, and the result code is compared there.
                                hostForm.BeginInvoke(new Action(() =>
                                {
                                    if (CheckData.Check_String(jobj[Key.ResultCode]) == Key.ExpectedResultCode)
                                    {
                                        hostForm.Chromium.ExecuteJavascript(string.Concat(JsScript.MessagePrefix, MessageText.GetMatchedCodeMessage(), JsScript.MessageSuffix));
                                    }
                                    else
                                    {
                                        hostForm.Chromium.ExecuteJavascript(string.Concat(JsScript.MessagePrefix, MessageText.GetDefaultMessage(), JsScript.MessageSuffix));
                                    }
                                }));
                            }
                            else
                            {
                                hostForm.BeginInvoke(new Action(OnMediaRequestFailed));
                            }
                        }
                        else
                        {
                            hostForm.BeginInvoke(new Action(OnMediaResponseInvalid));
                        }
                    }
                }
            }
            return data;
        }
        #endregion
    }
}
