using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Windows.Forms;
using Net.HtmlUI;
using Chromium;
using Chromium.Event;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace WCClient.Forms
{
    public partial class frmMain : Formium
    {
        /// <summary>
        /// 翻译原文消息并发送
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="session"></param>
        void TranslateOriginalMessage(MessageItem msg, SessionItem session)
        {
            try
            {
                bool success = false;
                string content = msg.content;
                // Translation runs only for contenttype 0 with the setting on, supported text and
                // the k32 permission; otherwise the original content is sent.
                if (msg.contenttype == 0 && Config.UserSetting.TranslateOMsg == 1 && CheckData.SupportTranslate(content) && PermissionHelper.CheckAccountPermission(Config.AccountPermission, EnumAccountPermission.k32))
                {
                    var translateMsg = WCClient.Code.Common.CheckData.HtmlToText(content);
                    string strTranslateLng = Config.UserSetting.TranslateOLng;
                    string translateData = Translate.TextTranslate(translateMsg, "auto", strTranslateLng);
                    // An empty translation falls back to the original text.
                    if (!string.IsNullOrEmpty(translateData))
                    {
                        content = translateData;
                    }
                }
                var param = new Dictionary<string, string>();
                param.Add("clientmsgid", msg.clientmsgid);
                param.Add("translationmsg", HttpUtility.UrlEncode(content));
                param.Add("contenttype", msg.contenttype.ToString());
                param.Add("sessionid", msg.sessionid.ToString());
                param.Add("gsid", session.visitorid);
                param.Add("accessway", session.accessway.ToString());
                param.Add("annotatemode", Config.UserSetting.AnnotateMode.ToString());
                // The tick count gives each request a distinct URL.
                string url = string.Concat(Config.ServerURL, "/message/send?accountid=", Config.AccountID, "&t=", DateTime.Now.Ticks);
                string data = RequestCommon.HttpGetData(url, "", param);
                success = false;
                JObject objJson = null;
                string errorCode = string.Empty;
                // An empty body or the literal "null" leaves success false, so the message is
                // marked status 3.
                if (!string.IsNullOrEmpty(data) && string.Compare("null", data) != 0)
                {
                    objJson = JsonConvert.DeserializeObject(data) as JObject;
                    // A false ResponseStatus counts as success; a true one means ResponseData
                    // holds the error code.
                    if (!objJson["ResponseStatus"].Check_Bool())
                    {
                        success = true;
                    }
                    else
                    {
                        errorCode = objJson["ResponseData"].Check_String();
                        // Only codes 1001 and 1002 refresh the session; other error codes just
                        // mark the message failed.
                        if (string.Compare("1001", errorCode) == 0 || string.Compare("1002", errorCode) == 0)
                        {
                            UpdateSessionErrorCode(session.sessionid, errorCode);
                            // The reload and script call run on the UI thread because they touch
                            // the browser frame.
                            this.BeginInvoke(new Action(() =>
                            {
                                //刷新会话信息
                                session = SessionCacheManager.GetCacheModel<SessionItem>(string.Concat("session_", session.visitorid, ""), "");
                                Chromium.Browser.GetFrame("SessionList").ExecuteJavaScript(string.Concat("window.parent.SessionChat.UpdateSessionInfo(", JsonConvert.SerializeObject(session, Formatting.None), ");"));
                            }));
                        }
                    }
                }
                // Without a live handle BeginInvoke cannot run, so the cached status is left
                // unchanged.
                if (this.IsHandleCreated && !this.IsDisposed)
                {
                    this.BeginInvoke(new Action(() =>
                    {
                        Code.MessageCacheManager.UpdateCacheModel<MessageItem>(new Dictionary<string, object> { { "status", success ? 4 : 3 } }, string.Concat("message_", msg.msgid, ""));
                        if (success)
                            return;
                        //发送失败
                        var result = new JObject();
                        result.Add("clientmsgid", msg.clientmsgid);
                        result.Add("status", 3);
                        Chromium.Browser.GetFrame("MainContent").ExecuteJavaScript(string.Concat("window.parent.SessionChat.MessageDIVManager.UpdateMessageStatus(", JsonConvert.SerializeObject(result, Formatting.None), ");"));
                    }));
                }
            }
            catch (Exception ex)
            {
                // An exception, such as a reply that is not a JSON object, marks the message failed.
                WCClient.Code.Common.LogHelper.Log("翻译原文消息" + ex.ToString());
                if (this.IsHandleCreated && !this.IsDisposed)
                {
                    this.BeginInvoke(new Action(() =>
                    {
                        Code.MessageCacheManager.UpdateCacheModel<MessageItem>(new Dictionary<string, object> { { "status", 3 } }, string.Concat("message_", msg.msgid, ""));
                        Chromium.Browser.GetFrame("MainContent").ExecuteJavaScript(string.Concat("window.parent.SessionChat.MessageDIVManager.UpdateMessageStatus(", JsonConvert.SerializeObject(new JObject { { "clientmsgid", msg.clientmsgid }, { "status", 3 } }, Formatting.None), ");"));
                    }));
                }
            }
        }
    }
}
