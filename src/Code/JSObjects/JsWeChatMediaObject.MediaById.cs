/*
 * Lets page script fetch an image, voice or video media item by its id without blocking the UI
 * thread. Each method builds a JSON request from the id, then on a pool task gets an MP access
 * token, posts to a media endpoint through mainForm and parses the reply. Every outcome that
 * reaches the page is marshalled back to the form with BeginInvoke. The image method also answers
 * the page directly through getMediaCallBack, while voice and video hand off to named callbacks.
 */
using Chromium.WebBrowser;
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
        /// 获取媒体文件
        /// </summary>
        /// <param name="obj"></param>
        public void GetMediaImageAsync(JsObject obj)
        {
            // The request object is built on the calling thread, and the task adds the token
            // fields to it later.
            var data = new JObject();
            data.Add("media_id", CheckData.Check_String(obj.Params));
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                // If no token comes back the task ends silently, and the page never gets a
                // callback.
                TokenItem token = SettingCacheManager.GetMPAccessToken(true);
                if (token == null) return;

                data.Add("token", CheckData.Check_String(token.token));
                data.Add("operator_id", Config.OperatorID);

                var result = mainForm.WeChat_Token_HttpRequest("media/getmediaimage", data, "");
                // A reply that is exactly the string "60036" ends the task before parsing, with no
                // callback.
                if (String.Compare("60036", result) == 0) return;

                // A reply that parses to something other than a JSON object, such as an array,
                // becomes null through the cast and takes the empty branch.
                var jobj = JsonConvert.DeserializeObject(result) as JObject;
                // BeginInvoke needs a live window handle, so a form that is not yet created or
                // already disposed drops the result instead of throwing.
                if (mainForm.IsHandleCreated == false || mainForm.IsDisposed) return;

                if (jobj == null)
                {
                    mainForm.BeginInvoke(new Action(MediaImageEmptyCallBack));
                    return;
                }
                else if (Convert.ToBoolean(jobj["success"]) == false)
                {
                    mainForm.BeginInvoke(new Action(MediaImageFailCallBack));
                    return;
                }

                mainForm.BeginInvoke(new Action(() =>
                {
                    // Even with success true, only an errcode that reads as "0" counts as success,
                    // and any other value, including a missing field, reports Fail.
                    if (CheckData.Check_String(jobj["errcode"]) == "0")
                    {
                        mainForm.Chromium.ExecuteJavascript("getMediaCallBack(" + ResultMessage.Success() + ");");
                    }
                    else
                    {
                        mainForm.Chromium.ExecuteJavascript("getMediaCallBack(" + ResultMessage.Fail() + ");");
                    }
                }));
            });
        }

        /// <summary>
        /// 获取媒体文件
        /// </summary>
        /// <param name="obj"></param>
        public void GetMediaVoiceAsync(JsObject obj)
        {
            var data = new JObject();
            data.Add("media_id", CheckData.Check_String(obj.Params));
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                TokenItem token = SettingCacheManager.GetMPAccessToken(true);
                if (token == null) return;

                // Unlike the image and video requests, this one sends no operator_id.
                data.Add("token", CheckData.Check_String(token.token));

                var result = mainForm.WeChat_Token_HttpRequest("media/getmediavoice", data, "");
                if (String.Compare("60036", result) == 0) return;

                var jobj = JsonConvert.DeserializeObject(result) as JObject;
                if (mainForm.IsHandleCreated == false || mainForm.IsDisposed) return;

                if (jobj == null)
                {
                    mainForm.BeginInvoke(new Action(MediaVoiceEmptyCallBack));
                    return;
                }
                else if (Convert.ToBoolean(jobj["success"]) == false)
                {
                    mainForm.BeginInvoke(new Action(MediaVoiceFailCallBack));
                    return;
                }

                // The voice success callback is reached only after both the null check and the
                // success check pass.
                mainForm.BeginInvoke(new Action(MediaVoiceSuccessCallBack));
            });
        }

        /// <summary>
        /// 获取媒体文件
        /// </summary>
        /// <param name="obj"></param>
        public void GetMediaVideoAsync(JsObject obj)
        {
            var data = new JObject();
            data.Add("media_id", CheckData.Check_String(obj.Params));
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                TokenItem token = SettingCacheManager.GetMPAccessToken(true);
                if (token == null) return;

                data.Add("token", CheckData.Check_String(token.token));
                data.Add("operator_id", Config.OperatorID);

                var result = mainForm.WeChat_Token_HttpRequest("media/getmediavideo", data, "");
                if (String.Compare("60036", result) == 0) return;

                var jobj = JsonConvert.DeserializeObject(result) as JObject;
                if (mainForm.IsHandleCreated == false || mainForm.IsDisposed) return;

                if (jobj == null)
                {
                    mainForm.BeginInvoke(new Action(MediaVideoEmptyCallBack));
                    return;
                }
                else if (Convert.ToBoolean(jobj["success"]) == false)
                {
                    mainForm.BeginInvoke(new Action(MediaVideoFailCallBack));
                    return;
                }

                // Unlike the image path, video success does not look at errcode before invoking
                // its callback.
                mainForm.BeginInvoke(new Action(MediaVideoSuccessCallBack));
            });
        }
    }
}
