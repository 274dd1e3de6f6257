/*
 * Fetches a cached access token on a background thread, calls the callback IP endpoint with it and
 * parses the JSON reply. The outcome is then sent back to the form's UI thread with BeginInvoke.
 * There it runs either a success handler or a JavaScript error call in the embedded browser. The
 * caller returns at once, and the page learns the result only through those later calls.
 */
using System;
using Chromium;
using Chromium.WebBrowser;
using System.Threading;
using Net.HtmlUI;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using WCClient.Code.Models;
using WCClient.Code.Common;
namespace WCClient.Code.JSObjects
{
    public partial class JsWeChatMediaObject : JSObject
    {
        public void CreatePic()
        {    
            // Request parameters; this object is filled only on the worker thread.
            JObject data = new JObject();
            new Thread(() =>
            {
                TokenItem token = SettingCacheManager.GetMPAccessToken(true);
                // With no token the thread ends and the page gets no message.
                if (token == null)
                {
                    return;
                }
                data.Add("access_token", CheckData.Check_String(token.token));
                string json = hostForm.WeChat_Token_HttpRequest("https://api.weixin.qq.com/cgi-bin/getcallbackip", data, "");
                // An empty reply also ends the thread silently, without notifying the page.
                if (json.Equals(""))
                {
                    return;
                }
                JObject jobj;
                // Malformed JSON becomes null so it is reported as an error instead of escaping
                // the worker thread.
                try
                {
                    jobj = JsonConvert.DeserializeObject(json) as JObject;
                }
                catch (JsonException)
                {
                    jobj = null;
                }
                // BeginInvoke needs a live window handle, so nothing is sent back once the form is
                // closed or not yet shown.
                if (!hostForm.IsHandleCreated || hostForm.IsDisposed)
                {
                    return;
                }
                if (jobj == null)
                {
                    hostForm.BeginInvoke(new Action(CreateErrorMessage));
                    return;
                }
                // Any nonzero errcode counts as failure; an absent errcode yields a null token,
                // which converts to false and is treated as success.
                if (Convert.ToBoolean(jobj["errcode"]))
                {
                    hostForm.BeginInvoke(new Action(() =>
                    {
                        // The chosen message is spliced into a single-quoted JavaScript string
                        // argument, and any unmatched code falls through to the unknown message.
                        if (CheckData.Check_String(jobj["errcode"]) == "ERR_CODE_1")
                        {
                            hostForm.Chromium.ExecuteJavascript("CreateErrorMessage('" + ErrorMessages.CredentialInvalid() + "')");
                        }
                        else if (CheckData.Check_String(jobj["errcode"]) == "ERR_CODE_2")
                        {
                            hostForm.Chromium.ExecuteJavascript("CreateErrorMessage('" + ErrorMessages.SecretInvalid() + "')");
                        }
                        else if (CheckData.Check_String(jobj["errcode"]) == "ERR_CODE_3")
                        {
                            hostForm.Chromium.ExecuteJavascript("CreateErrorMessage('" + ErrorMessages.CredentialInvalid() + "')");
                        }
                        else if (CheckData.Check_String(jobj["errcode"]) == "ERR_CODE_4")
                        {
                            hostForm.Chromium.ExecuteJavascript("CreateErrorMessage('" + ErrorMessages.IpNotWhitelisted() + "')");
                        }
                        else
                        {
                            hostForm.Chromium.ExecuteJavascript("CreateErrorMessage('" + ErrorMessages.Unknown() + "')");
                        }
                    }));
                    return;
                }
                hostForm.BeginInvoke(new Action(CreateSuccessMessage));
            }).Start();
        }
    }
}
