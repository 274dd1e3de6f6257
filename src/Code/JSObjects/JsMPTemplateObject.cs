/*
 * Bridges a Chromium page hosted in frmMPTemplate to C# handlers that page script calls by name.
 * ChangeMPEvent, ChangeMP, ChangeMPSubEvent and ViewSelMPEvent share one pattern. Each parses the
 * page's JSON argument (where one is taken) and requires the form's AppID. It then adds a cached
 * access token and sends a named request through frm.WeChat_Token_HttpRequest on a pool thread.
 * The reply is sent back to the UI thread with frm.BeginInvoke, where page script shows a tip, a
 * success message, a URL or a list. JSMethod makes no request: it copies the chosen content onto
 * the form and closes it with DialogResult.OK.
 */
#region

using System;
using System.Windows.Forms;
using Chromium.WebBrowser;
using Chromium.Remote.Event;
using WCClient.Code.Common;
using WCClient.Code.Models;
using WCClient.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

#endregion

namespace WCClient.Code.JSObjects
{
    /// <summary>
    ///     历史消息
    /// </summary>
    public class JsMPTemplateObject : JSObject
    {
        /// <summary>
        /// The owning form supplies AppID, the browser, the request helper and the result fields,
        /// and receives every UI update. The handlers hold no other state.
        /// </summary>
        private readonly frmMPTemplate frm;

        /// <summary>
        ///     构造函数
        /// </summary>
        internal JsMPTemplateObject(frmMPTemplate frm)
        {
            this.frm = frm;

            //方法定义，javascript中执行时，CefRuntime会根据这里的定义去调用C#中对应的方法
            AddFunction("ViewSelMPEvent").Execute += new CfrV8HandlerExecuteEventHandler(ViewSelMPEvent);
            AddFunction("ChangeMPSubEvent").Execute += new CfrV8HandlerExecuteEventHandler(ChangeMPSubEvent);
            AddFunction("ChangeMP").Execute += new CfrV8HandlerExecuteEventHandler(ChangeMP);
            AddFunction("ChangeMPEvent").Execute += new CfrV8HandlerExecuteEventHandler(ChangeMPEvent);
            // JSMethod is the only registered handler that ends the dialog rather than starting a
            // request.
            AddFunction("JSMethod").Execute += new CfrV8HandlerExecuteEventHandler(JSMethod);
        }

        /// <summary>
        ///     获取素材信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ChangeMPEvent(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            // This catch covers only the synchronous part (argument parsing, for example JSON that
            // is not an object). Work started with BeginInvoke runs later, outside it.
            try
            {
                // A null or empty argument array ends with nothing shown. Only the first argument
                // is read.
                if (e.Arguments == null) return;

                if (e.Arguments.Length > 0)
                {
                    //更换素材
                    var Temp =
                        new
                        {
                            data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString())
                        };
                    // The JSON text null deserializes to a null JObject, so it also ends silently.
                    if (Temp.data == null) return;

                    // Checked on the calling thread before any background work, so no token is
                    // fetched while AppID is empty or null.
                    if (frm.AppID == "" || frm.AppID == null) return;

                    // Action.BeginInvoke runs the lambda on a thread-pool thread so the browser
                    // callback returns at once. The result is never awaited.
                    new Action(() =>
                    {
                        // With no token there is no request and no tip, so the page gets no
                        // feedback.
                        TokenItem result = SettingCacheManager.GetMPAccessToken(true);
                        if (result == null) return;

                        // The token is added to the same object the page sent. JObject.Add throws
                        // if the page already supplied a "token" property.
                        Temp.data.Add("token", CheckData.Check_String(result.token));
                        string json = frm.WeChat_Token_HttpRequest(
                            "ChangeMPEvent", Temp.data, "");

                        // A reply that is exactly the text null ends silently, unlike an
                        // unparsable or non-object reply.
                        if (string.Compare(@"null", json) == 0) return;

                        // A reply that parses to an array or scalar gives null here and is
                        // reported as a failure below.
                        JObject loginObj = JsonConvert.DeserializeObject(json) as JObject;
                        // Control.BeginInvoke throws without a window handle or after disposal.
                        // Checking here stops a form closed during the request from receiving UI
                        // work.
                        if (!frm.IsHandleCreated || frm.IsDisposed) return;

                        if (loginObj == null)
                        {
                            frm.BeginInvoke(new Action(ShowChangeMPEventEmptyResult));
                            return;
                        }

                        // A missing "iserr" yields a null token, and Convert.ToBoolean(null) is
                        // false. A reply such as {"data":…} is therefore treated as success.
                        bool isErr = Convert.ToBoolean(loginObj["iserr"]);
                        if (isErr)
                        {
                            // This url value marks an expired token. The cached token is reset
                            // before the expiry tip, so the user can simply retry.
                            if (loginObj["url"].ToString() == @"token?rt=urlToken")
                            {
                                SettingCacheManager.ResetMPAccessToken();
                                frm.BeginInvoke(new Action(ShowChangeMPEventTokenExpired));
                                return;
                            }

                            frm.BeginInvoke(new Action(ShowChangeMPEventError));
                            return;
                        }

                        JsonConvert.DeserializeObject(CheckData.Check_String(loginObj["data"]));
                        // Uses the same change-success tip as ChangeMP.
                        frm.BeginInvoke(new Action(ShowChangeMPSuccess));
                    }).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                //写异常日志
                LogHelper.Log("素材地址：" + ex);
            }
        }

        #region 选择素材列表（公众号平台默认整体相关）

        /// <summary>
        /// 查看公众号订阅号的消息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ChangeMP(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                // Same argument rules as ChangeMPEvent: a null or empty array, or a null first
                // argument, ends with no request.
                if (e.Arguments == null) return;

                if (e.Arguments.Length > 0)
                {
                    //更换素材
                    var Temp = new
                    {
                        jobj = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString())
                    };
                    if (Temp.jobj == null) return;

                    if (frm.AppID == "" || frm.AppID == null) return;

                    new Action(() =>
                    {
                        //获取token信息
                        TokenItem result = SettingCacheManager.GetMPAccessToken(true);
                        if (result == null) return;

                        Temp.jobj.Add("token", CheckData.Check_String(result.token));
                        // The request name is "ChangeMP", and the body is the page object plus the
                        // token.
                        string json = frm.WeChat_Token_HttpRequest("ChangeMP", Temp.jobj, "");

                        if (string.Compare(@"null", json) == 0) return;

                        JObject loginObj = JsonConvert.DeserializeObject(json) as JObject;
                        // Same handle and disposal guard as the other handlers; it must precede
                        // every frm.BeginInvoke below.
                        if (!frm.IsHandleCreated || frm.IsDisposed) return;

                        if (loginObj == null)
                        {
                            frm.BeginInvoke(new Action(ShowChangeMPEmptyResult));
                            return;
                        }

                        //判断链接是否出错
                        bool isErr = Convert.ToBoolean(loginObj["iserr"]);
                        if (isErr)
                        {
                            if (loginObj["url"].ToString() == @"token?rt=urlToken")
                            {
                                SettingCacheManager.ResetMPAccessToken();
                                frm.BeginInvoke(new Action(ShowChangeMPTokenExpired));
                                return;
                            }

                            frm.BeginInvoke(new Action(ShowChangeMPError));
                            return;
                        }

                        // On success nothing from the reply is passed to the page, only the fixed
                        // change-success tip.
                        frm.BeginInvoke(new Action(ShowChangeMPSuccess));
                    }).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                // 写异常日志
                LogHelper.Log("查看公众号订阅号的消息：" + ex);
            }
        }

        #endregion

        #region 选中列表（子整体相关）

        /// <summary>
        /// 选中
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ChangeMPSubEvent(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments == null) return;

                if (e.Arguments.Length > 0)
                {
                    //更换素材
                    var Temp = new
                    {
                        jobj = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString())
                    };
                    if (Temp.jobj == null) return;

                    // AppID is required even though it is not added to the request body here.
                    if (frm.AppID == "" || frm.AppID == null) return;

                    new Action(() =>
                    {
                        //获取token信息
                        TokenItem result = SettingCacheManager.GetMPAccessToken(true);
                        if (result == null) return;

                        Temp.jobj.Add("token", CheckData.Check_String(result.token));
                        string json = frm.WeChat_Token_HttpRequest(
                            "ChangeMPSubEvent", Temp.jobj, "");

                        if (string.Compare(@"null", json) == 0) return;

                        JObject loginObj = JsonConvert.DeserializeObject(json) as JObject;
                        // Guard against queuing UI work on a form that was closed during the
                        // request.
                        if (!frm.IsHandleCreated || frm.IsDisposed) return;

                        if (loginObj == null)
                        {
                            frm.BeginInvoke(new Action(ShowChangeMPSubEmptyResult));
                            return;
                        }

                        //判断链接是否出错
                        bool isErr = Convert.ToBoolean(loginObj["iserr"]);
                        if (isErr)
                        {
                            // The url is read once because an error reply is tested against two
                            // different values.
                            string url = loginObj["url"].ToString();
                            if (url == @"token?rt=urlToken")
                            {
                                SettingCacheManager.ResetMPAccessToken();
                                frm.BeginInvoke(new Action(ShowChangeMPSubTokenExpired));
                                return;
                            }

                            // An error whose url equals this article address prefix gets the
                            // article tip instead of the generic failure tip.
                            if (url == "mp.weixin.qq.com/s?")
                            {
                                frm.BeginInvoke(new Action(ShowChangeMPSubArticleTip));
                                return;
                            }

                            frm.BeginInvoke(new Action(ShowChangeMPSubError));
                            return;
                        }

                        // On success the two scripts run in order on the UI thread: first the
                        // success tip, then the page opens the returned url.
                        frm.BeginInvoke(new Action(() =>
                        {
                            frm.Chromium.ExecuteJavascript("showSuccess('" + TipMessages.GetSubSuccessTip() + "')");
                            // JsonConvert.ToString turns the url into a double-quoted, escaped
                            // JavaScript string. For example, a"b becomes "a\"b", so the url
                            // cannot end the openUrl call early.
                            frm.Chromium.ExecuteJavascript("openUrl(" + JsonConvert.ToString(loginObj["url"].ToString()) + ")");
                        }));
                    }).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                //写异常日志
                LogHelper.Log("素材地址：" + ex);
            }
        }

        #endregion

        #region 返回选中素材列表（子整体相关）

        /// <summary>
        /// 查看公众号订阅号的消息 从 选择素材列表 切换到 素材列表
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ViewSelMPEvent(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                // Takes no page argument. The only precondition is a non-empty AppID.
                if (frm.AppID == "" || frm.AppID == null) return;

                // The request runs on a pool thread. Exceptions inside ViewSelMP are outside this
                // catch.
                new Action(ViewSelMP).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                // 写异常日志
                LogHelper.Log("查看公众号订阅号的消息：" + ex);
            }
        }

        /// <summary>
        ///     获取素材列表
        /// </summary>
        private void ViewSelMP()
        {
            // Unlike the other requests, the body is built here from AppID rather than taken from
            // the page.
            string appId = frm.AppID;
            JObject jobj = new JObject();
            jobj.Add("appid", appId);

            //获取token信息
            TokenItem result = SettingCacheManager.GetMPAccessToken(true);
            if (result == null) return;

            jobj.Add("token", CheckData.Check_String(result.token));
            // The request name is "sendmsginfo", and the body has only appid and token.
            string json = frm.WeChat_Token_HttpRequest(
                "sendmsginfo", jobj, "");

            if (string.Compare(@"null", json) == 0) return;

            JObject loginObj = JsonConvert.DeserializeObject(json) as JObject;
            // The form may have closed during the request, and BeginInvoke on it would throw.
            if (!frm.IsHandleCreated || frm.IsDisposed) return;

            if (loginObj == null)
            {
                frm.BeginInvoke(new Action(ShowViewSelMPEmptyResult));
                return;
            }

            // As in the other handlers, a missing "iserr" counts as success.
            bool isErr = Convert.ToBoolean(loginObj["iserr"]);
            if (isErr)
            {
                if (loginObj["url"].ToString() == @"token?rt=urlToken")
                {
                    SettingCacheManager.ResetMPAccessToken();
                    frm.BeginInvoke(new Action(ShowViewSelMPTokenExpired));
                    return;
                }

                frm.BeginInvoke(new Action(ShowViewSelMPError));
                return;
            }

            frm.BeginInvoke(new Action(() =>
            {
                // The text of data is inserted unquoted, so the page reads it as script. A JSON
                // array text such as [1,2] becomes loadMPList([1,2]).
                frm.Chromium.ExecuteJavascript("loadMPList(" + CheckData.Check_String(loginObj["data"]) + ")");
            }));
        }

        #endregion

        #region 页面提示

        /// <summary>
        /// Each Show* method runs page script, so it is only queued through frm.BeginInvoke.
        /// Several produce the same script but stay separate per handler and outcome.
        /// </summary>
        private void ShowChangeMPEventEmptyResult()
        {
            frm.Chromium.ExecuteJavascript("showTips('" + TipMessages.GetFailedTip() + "')");
        }

        private void ShowChangeMPEventTokenExpired()
        {
            frm.Chromium.ExecuteJavascript("showTips('" + TipMessages.GetTokenExpiredTip() + "')");
        }

        private void ShowChangeMPEventError()
        {
            frm.Chromium.ExecuteJavascript("showTips('" + TipMessages.GetFailedTip() + "')");
        }

        private void ShowChangeMPEmptyResult()
        {
            frm.Chromium.ExecuteJavascript("showTips('" + TipMessages.GetFailedTip() + "')");
        }

        private void ShowChangeMPTokenExpired()
        {
            frm.Chromium.ExecuteJavascript("showTips('" + TipMessages.GetTokenExpiredTip() + "')");
        }

        private void ShowChangeMPError()
        {
            frm.Chromium.ExecuteJavascript("showTips('" + TipMessages.GetFailedTip() + "')");
        }

        /// <summary>
        /// Shared by ChangeMPEvent and ChangeMP on success.
        /// </summary>
        private void ShowChangeMPSuccess()
        {
            frm.Chromium.ExecuteJavascript("showSuccess('" + TipMessages.GetChangeSuccessTip() + "')");
        }

        private void ShowChangeMPSubEmptyResult()
        {
            frm.Chromium.ExecuteJavascript("showTips('" + TipMessages.GetFailedTip() + "')");
        }

        private void ShowChangeMPSubTokenExpired()
        {
            frm.Chromium.ExecuteJavascript("showTips('" + TipMessages.GetTokenExpiredTip() + "')");
        }

        /// <summary>
        /// Used only for the ChangeMPSubEvent error whose url is the article address prefix.
        /// </summary>
        private void ShowChangeMPSubArticleTip()
        {
            frm.Chromium.ExecuteJavascript("showTips('" + TipMessages.GetArticleTip() + "')");
        }

        private void ShowChangeMPSubError()
        {
            frm.Chromium.ExecuteJavascript("showTips('" + TipMessages.GetFailedTip() + "')");
        }

        private void ShowViewSelMPEmptyResult()
        {
            frm.Chromium.ExecuteJavascript("showTips('" + TipMessages.GetFailedTip() + "')");
        }

        /// <summary>
        /// Shown after the token cache has already been reset by ViewSelMP.
        /// </summary>
        private void ShowViewSelMPTokenExpired()
        {
            frm.Chromium.ExecuteJavascript("showTips('" + TipMessages.GetTokenExpiredTip() + "')");
        }

        private void ShowViewSelMPError()
        {
            frm.Chromium.ExecuteJavascript("showTips('" + TipMessages.GetFailedTip() + "')");
        }

        #endregion


        /// <summary>
        ///     显示素材列表
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void JSMethod(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                // A null or empty argument array leaves the form open.
                if (e.Arguments == null) return;

                if (e.Arguments.Length > 0)
                {
                    var Temp = new
                    {
                        data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString())
                    };
                    // A null first argument also leaves the form open and its fields unchanged.
                    if (Temp.data == null) return;

                    // Missing "appdata" or "content" properties give null tokens, which are passed
                    // to CheckData.Check_String as they are.
                    frm.AppData = CheckData.Check_String(Temp.data["appdata"]);
                    frm.Content = CheckData.Check_String(Temp.data["content"]);
                    // Every selection through this handler sets the same fixed content type, 11,
                    // whatever the page sent.
                    frm.Contenttype = 11;

                    // The result fields are set before DialogResult, so a ShowDialog caller sees
                    // OK only after AppData, Content and Contenttype hold the selection.
                    frm.DialogResult = DialogResult.OK;
                    frm.Close();
                }
            }
            catch (Exception ex)
            {
                //写异常日志
                LogHelper.Log("素材地址：" + ex);
            }
        }
    }
}
