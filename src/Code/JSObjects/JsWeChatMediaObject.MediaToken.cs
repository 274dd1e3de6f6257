/*
 * Both methods fetch the cached MP access token, send it with a JObject request through
 * t91mn9Y1bgq.WeChat_Token_HttpRequest, parse the JSON reply and hand the outcome to t91mn9Y1bgq's
 * thread with BeginInvoke. The request and the parsing run on the calling thread, and only the
 * handling of the result is queued. CheckRoamingToken reports back to page script by running
 * wcCallbackQueue's CallbackRoamingFileReady. RequestMediaToken picks a handler from the reply's
 * status and type fields. Both methods return without any callback when no token is cached, when
 * the request returns the failure marker, or when t91mn9Y1bgq has no handle or is disposed.
 */
using Chromium;
using Chromium.WebBrowser;
using Net.HtmlUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using WCClient.Code.Common;
using WCClient.Code.Models;

namespace WCClient.Code.JSObjects
{
    public partial class JsWeChatMediaObject : JSObject
    {
        /// <summary>
        /// Sends a check-token action with the token, and only a true status in the reply leads to
        /// a script call into the page.
        /// </summary>
        public void CheckRoamingToken()
        {
            JObject data = new JObject();
            data.Add(Definition.WeChat_Token_Action, (JToken)Definition.WeChat_Token_Action_CheckToken);

            TokenItem tokenItem = SettingCacheManager.GetMPAccessToken(true);
            // With no cached token nothing is sent, and neither the page nor any handler is told.
            if (tokenItem == null) return;
            data.Add(Definition.WeChat_Token_Key, (JToken)Common.CheckData.Check_String(tokenItem.token));

            string responseInfo = t91mn9Y1bgq.WeChat_Token_HttpRequest(Definition.WeChat_Token_URL, data, "");
            // A reply equal to the failure marker stops here, before parsing or dispatch.
            if (string.Compare(Definition.WeChat_Request_Fail, responseInfo) == 0) return;

            JObject jobj = JsonConvert.DeserializeObject(responseInfo) as JObject;

            // Checked before every BeginInvoke below, since queuing onto a control without a
            // handle, or one already disposed, would throw.
            if (!t91mn9Y1bgq.IsHandleCreated || t91mn9Y1bgq.IsDisposed) return;

            if (jobj == null)
            {
                t91mn9Y1bgq.BeginInvoke(new Action(qrwmVByiiMF));
                return;
            }

            // A status entry that is missing converts to false, so it takes this branch too.
            if (!Convert.ToBoolean(jobj[Definition.WeChat_Token_Status]))
            {
                t91mn9Y1bgq.BeginInvoke(new Action(wHQmVff0JyA));
                return;
            }

            t91mn9Y1bgq.BeginInvoke(new Action(
                delegate
                {
                    string fileType = CheckData.Check_String(jobj[Definition.WeChat_Token_Type]);
                    string script;
                    // Only these four types are formatted into the template, so if fileType equals
                    // WeChat_MediaType_Voice that value fills the format's placeholder, while any
                    // other value, including empty, gets the default payload.
                    if (fileType == Definition.WeChat_MediaType_Image
                        || fileType == Definition.WeChat_MediaType_Voice
                        || fileType == Definition.WeChat_MediaType_Video
                        || fileType == Definition.WeChat_MediaType_Thumb)
                    {
                        script = "wcCallbackQueue.call('CallbackRoamingFileReady', " + string.Format(ScriptTemplates.GetRoamingFileFormat(), fileType) + ")";
                    }
                    else
                    {
                        script = "wcCallbackQueue.call('CallbackRoamingFileReady', " + ScriptTemplates.GetRoamingFileDefault() + ")";
                    }
                    t91mn9Y1bgq.Chromium.ExecuteJavascript(script);
                }
            ));
        }

        /// <summary>
        /// Sends the page's media data together with the access token to the media URL, then
        /// dispatches on the parsed reply.
        /// </summary>
        public void RequestMediaToken(JObject data)
        {
            string mediaData = (string)CheckData.Check_String(data[Definition.WeChat_Media_Data]);

            TokenItem tokenItem = SettingCacheManager.GetMPAccessToken(true);
            if (tokenItem == null) return;

            JObject requestData = new JObject();
            requestData.Add(Definition.WeChat_Token_Key, (JToken)CheckData.Check_String(tokenItem.token));
            requestData.Add(Definition.WeChat_Media_Data, (JToken)mediaData);

            string responseInfo = t91mn9Y1bgq.WeChat_Token_HttpRequest(Definition.WeChat_Media_URL, requestData, "");
            if (string.Compare(Definition.WeChat_Request_Fail, responseInfo) == 0) return;

            JObject jobj = JsonConvert.DeserializeObject(responseInfo) as JObject;

            if (!t91mn9Y1bgq.IsHandleCreated || t91mn9Y1bgq.IsDisposed) return;

            if (jobj == null)
            {
                t91mn9Y1bgq.BeginInvoke(new Action(OSJmVGSAV3m));
                return;
            }

            // A false or missing status passes the whole reply to HandleMediaResponse, which the
            // delegate runs on t91mn9Y1bgq's thread.
            if (!Convert.ToBoolean(jobj[Definition.WeChat_Token_Status]))
            {
                t91mn9Y1bgq.BeginInvoke(new Action(
                    delegate
                    {
                        HandleMediaResponse(jobj);
                    }
                ));
                return;
            }

            // With a true status, the type string selects the file-type handler, the script-type
            // handler, or the fallback for any other value.
            string errorType = jobj[Definition.WeChat_Token_Type].ToString();
            if (errorType == Definition.WeChat_Error_FileType)
            {
                t91mn9Y1bgq.BeginInvoke(new Action(wfZmVVKWwUQ));
            }
            else if (errorType == Definition.WeChat_Error_JsType)
            {
                t91mn9Y1bgq.BeginInvoke(new Action(CqMmVDNLD5H));
            }
            else
            {
                t91mn9Y1bgq.BeginInvoke(new Action(yIvmVbDT0eS));
            }
        }
    }
}
