/*
 * Runs three calls from the embedded Chromium page (saving an article, saving an image, and
 * fetching the public account's profile) against the token-protected server endpoint. Each gets an
 * MP access token from SettingCacheManager and returns silently if there is none. It then sends
 * the token plus parameters through mainForm.WeChat_Token_HttpRequest with an action query string.
 * Finally it marshals the reply back to the UI thread with BeginInvoke and runs JavaScript in the
 * page. uploadImg and getMPInfo also parse the reply and route it to a no-response or failed
 * handler before touching the page.
 */
using System;
using System.Windows.Forms;
using Chromium;
using Chromium.WebBrowser;
using WCClient.Code.Common;
using WCClient.Code.Models;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;


namespace WCClient.Code.JSObjects
{
    public partial class JsWeChatMediaObject : JSObject
    {
        /// <summary>
        /// 保存文章到服务器
        /// </summary>
        /// <param name="msg_id"></param>
        /// <param name="desc"></param>
        /// <param name="thumb"></param>
        /// <param name="thumb_media_id"></param>
        /// <param name="content"></param>
        public void  uploadArticle(string msg_id, string desc, string thumb, string thumb_media_id, string content)
        {
            try
            {
                JObject data = new JObject();
                TokenItem tokenItem = SettingCacheManager.GetMPAccessToken(true);
                if (tokenItem == null) return;

                data.Add("token", tokenItem.token);
                data.Add("msg_id", msg_id);
                data.Add("desc", desc);
                data.Add("thumb", thumb);
                data.Add("thumb_media_id", thumb_media_id);
                data.Add("content", content);
                // The request runs on the calling thread; only the page update below is posted to
                // the UI thread.
                string result = mainForm.WeChat_Token_HttpRequest("?action=mp_savearticle", data, "");
                // BeginInvoke throws when the form has no window handle or is disposed, so the
                // update is dropped instead.
                if (mainForm.IsHandleCreated == false || mainForm.IsDisposed) return;
                 mainForm.BeginInvoke(new Action(() =>
                    {
                        // The server reply is executed verbatim as script in the frame.
                        mainForm.Chromium.Browser.GetFrame("").ExecuteJavaScript(result + "");
                    }));
            }
            catch (Exception ex) { LogHelper.Log("uploadArticle" + ex.ToString()); }
        }
        /// <summary>
        /// 保存图片到服务器
        /// </summary>
        /// <param name="data"></param>
        public void uploadImg(JObject data)
        {
            // Only one field of the incoming object is forwarded, under the same key, alongside
            // the token.
            string value = CheckData.Check_String(data[""]);
            JObject request = new JObject();
            request.Add("", value);
            TokenItem tokenItem = SettingCacheManager.GetMPAccessToken(true);
            if (tokenItem == null) return;

            request.Add("token", CheckData.Check_String(tokenItem.token));
            string result = mainForm.WeChat_Token_HttpRequest("?action=mp_saveimg", request, "");
            // An empty reply ends the call without notifying the page or any handler.
            if (string.Compare("", result) == 0) return;
            JObject jobj = null;
            try
            {
                // The "as JObject" cast yields null for arrays or scalar JSON, so those replies
                // take the no-response path just like malformed text.
                jobj = JsonConvert.DeserializeObject(result) as JObject;
            }
            catch (JsonException)
            {
                jobj = null;
            }
            if (mainForm.IsHandleCreated == false || mainForm.IsDisposed) return;
            if (jobj == null)
            {
                mainForm.BeginInvoke(new Action(UploadImageNoResponse));
                return;
            }
            // If the flag field is absent, Convert.ToBoolean receives null and returns false, so
            // the reply is treated as success.
            if (Convert.ToBoolean(jobj[""]))
            {
                mainForm.BeginInvoke(new Action(UploadImageFailed));
                return;
            }
            mainForm.BeginInvoke(new Action(() =>
            {
                mainForm.Chromium.Browser.GetFrame("").ExecuteJavaScript("" + jobj[""].ToString() + "");
            }));

        }

        /// <summary>
        /// 获取公众号公共资料
        /// </summary>
        public void  getMPInfo()
        {
            try
            {
                JObject data = new JObject();
                TokenItem tokenItem = SettingCacheManager.GetMPAccessToken(true);
                if (tokenItem == null) return;
                data.Add("token", tokenItem.token);
                string result = mainForm.WeChat_Token_HttpRequest("?action=mp_getmpinfo", data, "");
                if (mainForm.IsHandleCreated == false || mainForm.IsDisposed == true) return;
                mainForm.BeginInvoke(new Action(() =>
                  {
                      // Parsing happens here, on the UI thread, unlike uploadImg, which parses
                      // before posting.
                      if (string.Compare("", result) == 0) return;
                      JObject jobj = null;
                      try
                      {
                          jobj = JsonConvert.DeserializeObject(result) as JObject;
                      }
                      catch (JsonException)
                      {
                          jobj = null;
                      }
                      // The form may have closed between posting this callback and running it, so
                      // the handle check is repeated before posting again.
                      if (mainForm.IsHandleCreated == false || mainForm.IsDisposed) return;
                      if (jobj == null)
                      {
                          mainForm.BeginInvoke(new Action(GetMPInfoNoResponse));
                          return;
                      }
                      if (Convert.ToBoolean(jobj[""]))
                      {
                          mainForm.BeginInvoke(new Action(GetMPInfoFailed));
                          return;
                      }
                      mainForm.BeginInvoke(new Action(() =>
                      {
                          mainForm.Chromium.Browser.GetFrame("").ExecuteJavaScript("" + jobj[""].ToString() + "");
                      }));
                  }));
            }
            catch (Exception ex)
            {
                // Only exceptions raised before the callback is posted reach this log; failures
                // inside the posted callback surface on the UI thread instead.
                LogHelper.Log("getMPInfo" + ex.ToString());
            }
        }
    }
}
