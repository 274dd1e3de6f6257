/*
 * Sends a reply message for a session to the server on a background task and reports the outcome
 * to the UI thread through SyncMessageCache. Plain text is machine-translated first when four
 * conditions all hold: the content type is 0, the TranslateOMsg setting is 1, CheckData supports
 * the text, and the account holds permission k32. If translation returns an empty result, the
 * original text is kept. For two specific response codes, the session cache is refreshed and the
 * updated session is passed to a browser frame by script. Any exception is logged and reported as
 * a failed send.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Web;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.Models;

namespace WCClient.Forms
{
    /// <summary>
    /// 主窗口的浏览器
    /// </summary>
    partial class frmMain
    {
        /// <summary>
        /// 发送回复消息
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="session"></param>
        public void SetReplyText(MessageItem msg, SessionItem session)
        {
            // StartNew moves the whole send off the UI thread. The task is not awaited, so the
            // caller gets no result and the outcome arrives only through SyncMessageCache.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    string message = msg.content;

                    if (msg.contenttype == 0
                        && WCClient.Code.Config.UserSetting.TranslateOMsg == 1
                        && CheckData.SupportTranslate(message)
                        && PermissionHelper.CheckAccountPermission(WCClient.Code.Config.AccountPermission, EnumAccountPermission.k32))
                    {
                        // Markup is stripped before translating. The source language comes from a
                        // looked-up text and the target from the user's TranslateOLng setting.
                        string text = CheckData.HtmlToText(message);
                        string from = LanguageHelper.GetLanguageText("Tr6FhYq1Mz");
                        string to = WCClient.Code.Config.UserSetting.TranslateOLng;
                        string translated = Translate.TextTranslate(text, from, to);

                        if (!string.IsNullOrEmpty(translated))
                        {
                            message = translated;
                        }
                    }

                    Dictionary<string, string> data = new Dictionary<string, string>();
                    data.Add(LanguageHelper.GetLanguageText("NJ9eXEWoxqtqqJogu6"), msg.clientmsgid);
                    // Only the message content is URL-encoded; every other field is sent as plain
                    // text.
                    data.Add(LanguageHelper.GetLanguageText("qYvNjQq8"), HttpUtility.UrlEncode(message));
                    data.Add(LanguageHelper.GetLanguageText("k8ZtPq2WcDm"), msg.contenttype.ToString());
                    data.Add(LanguageHelper.GetLanguageText("SAqQybFqHpkW4a"), msg.sessionid.ToString());
                    data.Add(LanguageHelper.GetLanguageText("pUtgbIuUh8"), session.visitorid);
                    data.Add(LanguageHelper.GetLanguageText("bREfPicRr59cfnDiq"), session.accessway.ToString());
                    data.Add(LanguageHelper.GetLanguageText("Aw3nTmKo7Rd"), WCClient.Code.Config.UserSetting.AnnotateMode.ToString());

                    string url = string.Concat(WCClient.Code.Config.ServerURL, LanguageHelper.GetLanguageText("Xq5bLs0UeV"), WCClient.Code.Config.AccountID, LanguageHelper.GetLanguageText("loginmainframe97"), DateTime.Now.Ticks);
                    string responseHtml = RequestCommon.HttpGetData(url, LanguageHelper.GetLanguageText("CfETVHtU4W598UPQCv"), data);

                    // success stays false in three cases: an empty reply, a reply matching the
                    // looked-up text, or a set flag field. Only a JSON reply whose flag field is
                    // false counts as sent.
                    bool success = false;
                    JObject responseObj = null;
                    string responseCode = string.Empty;

                    if (!string.IsNullOrEmpty(responseHtml) && string.Compare(LanguageHelper.GetLanguageText("loginmainframe98"), responseHtml) != 0)
                    {
                        responseObj = JsonConvert.DeserializeObject(responseHtml) as JObject;

                        if (!CheckData.Check_Bool(responseObj[LanguageHelper.GetLanguageText("logo20")]))
                        {
                            success = true;
                        }
                        else
                        {
                            responseCode = CheckData.Check_String(responseObj[LanguageHelper.GetLanguageText("logo21")]);

                            // Only these two response codes trigger the session refresh. Any other
                            // code is treated as a failed send with no further handling.
                            if (string.Compare(LanguageHelper.GetLanguageText("Er4KdW9pLs"), responseCode) == 0
                                || string.Compare(LanguageHelper.GetLanguageText("Er7QvN2xHc"), responseCode) == 0)
                            {
                                // This refresh runs before the UI step below, which reads the
                                // session back from SessionCacheManager and passes it as JSON into
                                // a script on a named frame.
                                this.RefreshSessionCache(session.sessionid, responseCode);

                                this.BeginInvoke(new Action(() =>
                                {
                                    // Reassigning the captured session means the script receives
                                    // the cached copy, keyed by visitor id, rather than the object
                                    // passed into SetReplyText.
                                    session = SessionCacheManager.GetCacheModel<SessionItem>(LanguageHelper.GetLanguageText("Sc2MpV8kRe") + session.visitorid + LanguageHelper.GetLanguageText("3477"), "");
                                    this.Chromium.BrowserCore.GetFrame(LanguageHelper.GetLanguageText("Fr9JzK3tBn")).ExecuteJavaScript(LanguageHelper.GetLanguageText("Js5WqA1rYo") + JsonConvert.SerializeObject(session, Formatting.None) + LanguageHelper.GetLanguageText("Js8NcE4uGi"));
                                }));
                            }
                        }
                    }

                    // The message cache is synced on the UI thread with the result whether the
                    // send succeeded or failed.
                    if (this.IsHandleCreated && !this.IsDisposed)
                    {
                        this.BeginInvoke(new Action(() => this.SyncMessageCache(msg, success)));
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Log(LanguageHelper.GetLanguageText("YTPVaq") + ex.ToString());

                    // A failure during translation, the request or JSON parsing still syncs the
                    // message as unsent, provided the form still has a live window.
                    if (this.IsHandleCreated && !this.IsDisposed)
                    {
                        this.BeginInvoke(new Action(() => this.SyncMessageCache(msg, false)));
                    }
                }
            });
        }
    }
}
