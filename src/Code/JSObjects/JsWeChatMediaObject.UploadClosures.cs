/*
 * Sends a media-upload request and reports its outcome in the embedded browser. glo reads two
 * values from the closure's data, gets an MP access token and posts a JSON body through
 * WeChat_Token_HttpRequest. It then posts one of three actions to the form's UI thread with
 * BeginInvoke. MediaUploadCallback carries the id and the owner, so that ShowUploadResult can run
 * scripts in the Chromium frames with the id escaped first.
 */
using Chromium.WebBrowser;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Text;
using WCClient.Code.Common;
using WCClient.Code.Models;

namespace WCClient.Code.JSObjects
{
    public partial class JsWeChatMediaObject : JSObject
    {
        private sealed partial class bhw
        {
            /// <summary>
            /// glo returns without queuing anything if there is no token, if the reply equals the
            /// lookup string 27596, or if the form has no live handle.
            /// </summary>
            internal void glo()
            {
                MediaUploadCallback callback = new MediaUploadCallback();
                callback.owner = this;
                callback.id = CheckData.Check_String(this.data[LookupString(32050)]);
                string value = CheckData.Check_String(this.data[LookupString(9410)]);
                TokenItem accessToken = SettingCacheManager.GetMPAccessToken(true);
                // With no token, no request is sent and the UI gets no action at all.
                bool flag = accessToken == null;
                if (flag)
                {
                    return;
                }
                JObject jobject = new JObject();
                jobject.Add(LookupString(27540), CheckData.Check_String(accessToken.token));
                jobject.Add(LookupString(9410), value);
                jobject.Add(LookupString(159562), callback.id);
                string text = this.gln.wcClientForm.WeChat_Token_HttpRequest(LookupString(174150), jobject, "");
                // Compare returns 0 for equal strings, so flag2 is false and the method stops when
                // the reply matches that value.
                bool flag2 = string.Compare(LookupString(27596), text) != 0;
                if (!flag2)
                {
                    return;
                }
                // The as cast gives null when the reply is JSON null or not an object, and that
                // case goes to cSbmGLetoNs.
                JObject result = JsonConvert.DeserializeObject(text) as JObject;
                // BeginInvoke needs a created handle that is not disposed, so the handle is
                // checked before any call is queued.
                if (!this.gln.wcClientForm.IsHandleCreated || this.gln.wcClientForm.IsDisposed)
                {
                    return;
                }
                bool flag3 = result == null;
                if (flag3)
                {
                    this.gln.wcClientForm.BeginInvoke(new Action(this.gln.cSbmGLetoNs));
                    return;
                }
                // A missing key gives a null token, and Convert.ToBoolean(null) is false, so that
                // reply falls through to ShowUploadResult.
                bool flag4 = Convert.ToBoolean(result[LookupString(27622)]);
                if (flag4)
                {
                    this.gln.wcClientForm.BeginInvoke(new Action(this.gln.mIpmGd00LBO));
                    return;
                }
                this.gln.wcClientForm.BeginInvoke(new Action(callback.ShowUploadResult));
            }

            /// <summary>
            /// Every key, path and script fragment in this file is resolved by numeric id through
            /// this call.
            /// </summary>
            internal static string LookupString(int id)
            {
                return (string)s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(id);
            }
        }

        private sealed class MediaUploadCallback
        {
            public string id;
            public JsWeChatMediaObject.bhw owner;

            internal void ShowUploadResult()
            {
                ChromiumWebBrowser chromium = this.owner.gln.wcClientForm.Chromium;
                chromium.ExecuteJavascript(bhw.LookupString(119420) + (string)LN8K0GDVoautjanoaK.ut9Du2WVWKguLglrjN.aYQJLogsEj() + bhw.LookupString(8526));
                // The id is escaped before it is joined into script text, so quotes or backslashes
                // cannot end the string literal early.
                chromium.Browser.GetFrame(bhw.LookupString(19246)).ExecuteJavaScript(bhw.LookupString(442826) + EncodeJsString(this.id) + bhw.LookupString(8526));
            }

            private static string EncodeJsString(string value)
            {
                if (string.IsNullOrEmpty(value))
                {
                    return value;
                }
                StringBuilder sb = new StringBuilder(value.Length);
                foreach (char c in value)
                {
                    if (char.IsLetterOrDigit(c) || c == '-' || c == '_' || c == '.' || c == ' ')
                    {
                        sb.Append(c);
                    }
                    else
                    {
                        sb.Append("\\u").Append(((int)c).ToString("x4"));
                    }
                }
                return sb.ToString();
            }
        }
    }
}
