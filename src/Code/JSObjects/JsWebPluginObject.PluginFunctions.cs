/*
 * These partial members of the plugin object feed data to the embedded web page. They get it from
 * HTTP endpoints reached through dwebSite or from local caches, then pass the outcome to
 * ActionsHttpRequset under a fixed action key. Most of the HTTP methods share one flow: send the
 * request, parse the JSON, and treat a non-empty "result" field as success. On failure they clear
 * a cached token when "code" is "timeout", and they post the callback to the control's UI thread
 * only if its handle exists and it is not disposed. The V8 handlers parse their first JavaScript
 * argument and run ActionsHttpRequset on a thread-pool delegate. Exceptions are logged and never
 * rethrown.
 */
using Chromium.Remote.Event;
using Chromium.WebBrowser;
using NPOI.XSSF.UserModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Windows.Forms;
using WCClient.Code.Models;
using WCClient.Code.Models.MPMessage;

namespace WCClient.Code.JSObjects
{
    public partial class JsWebPluginObject : JSObject
    {
        /// <summary>
        /// Requests a token from /API_WeChat/GetToken. An empty response string skips parsing and
        /// the callback entirely.
        /// </summary>
        private void WeChat_Token()
        {
            try
            {
                JObject postData = new JObject();
                postData.Add("param", BuildRequestParam(""));
                string result = this.dwebSite.WeChat_Token_HttpRequest("/API_WeChat/GetToken", postData, "");

                if (string.Compare("", result) != 0)
                {
                    bool success = false;
                    JObject jData = JsonConvert.DeserializeObject(result) as JObject;
                    if (!BrarevelObject.isEmpty(BrarevelObject.getFieldValue(jData, "result")))
                        success = true;
                    else
                    {
                        string code = BrarevelObject.getFieldValue(jData, "code").ToString();
                        // A "timeout" code drops the cached MP token; the page gets no callback on
                        // any failure.
                        if (code == "timeout")
                            SettingCacheManager.ClearMPToken();
                    }

                    // Control.BeginInvoke needs a created window handle, so the post is skipped
                    // while the form is not yet shown or already disposed.
                    if (this.dwebSite.IsHandleCreated && !this.dwebSite.IsDisposed)
                        this.dwebSite.BeginInvoke(new Action(delegate
                        {
                            // success and jData are captured by the closure. On failure the posted
                            // delegate does nothing.
                            if (success)
                                this.ActionsHttpRequset("WeChat_Token", jData, jData.ToString());
                        }));
                }
            }
            catch (Exception ex) { ExceptionLogger.LogError("WeChat_Token出错：" + ex.ToString()); }

        }

        /// <summary>
        /// V8 handler that pushes a page access URL into the "main" frame, built from the cached MP
        /// access token.
        /// </summary>
        private void GetMPAccessToken(object sender, CfrV8HandlerExecuteEventArgs args)
        {
            try
            {
                TokenItem token = SettingCacheManager.GetMPAccessToken(true);

                // With no cached token the page is never called, so setAccessToken is not invoked.
                if (token != null)
                {
                    StringBuilder sb = new StringBuilder();
                    // The account, operator, SID and token become path segments. For example, 5,
                    // 7, S and T give MPHost + "/API_WeChat/GetPageAccessToken/5/7/S/T".
                    sb.AppendFormat(Config.MPHost + "/API_WeChat/GetPageAccessToken/" +"{0}/{1}/{2}/{3}", Config.AccountID, Config.OperatorID, Config.SID, token.AccessToken);

                    string result = sb.ToString();

                    // Runs the script in the frame named "main", passing the literal 'AccessToken'
                    // as the first argument and the built URL as the second.
                    this.dwebSite.WebBrowser.Browser.GetFrame("main").LoadUrl("javascript:setAccessToken('AccessToken','" + result + "');");
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.LogError("GetMPAccessToken出错：" + ex.ToString());
            }
        }

        /// <summary>
        /// Loads the bind list JSON from dwebSite and, on success, sends the "mplist" entries to
        /// the page. Unlike the token calls, failure only logs the raw response and clears no
        /// token.
        /// </summary>
        private void GetMPBindList()
        {
            try
            {
                string result = this.dwebSite.GetMPBindListJson();
                JObject json = null;
                bool success = false;
                List<MPBindItem> mplist = null;

                if (string.Compare("", result) != 0)
                {
                    json = JsonConvert.DeserializeObject(result) as JObject;
                    if (!BrarevelObject.isEmpty(BrarevelObject.getFieldValue(json, "result")))
                    {
                        success = true;
                        // The "mplist" field is converted to MPBindItem objects and serialized
                        // again below. The page therefore receives only the fields MPBindItem
                        // maps.
                        mplist = JsonConvert.DeserializeObject<List<MPBindItem>>(BrarevelObject.getFieldValue(json, "mplist").ToString());
                    }
                    else
                    {
                        ExceptionLogger.LogError("GetMPBindList出错：" + result);
                    }
                }

                // Runs even when the response was empty, but the posted delegate acts only when
                // success is true.
                if (this.dwebSite.IsHandleCreated && !this.dwebSite.IsDisposed)
                    this.dwebSite.BeginInvoke(new Action(delegate
                    {
                        if (success)
                            this.ActionsHttpRequset("GetMPBindList", new JObject(), JsonConvert.SerializeObject(mplist));
                    }));
            }
            catch (Exception ex) { ExceptionLogger.LogError("GetMPBindList出错：" + ex.ToString()); }
        }

        /// <summary>
        /// Parses the first JS argument as a JSON object. The JSON literal null gives a null object
        /// and returns early.
        /// </summary>
        private void FunPluginSendWxMessage(object sender, CfrV8HandlerExecuteEventArgs args)
        {
            try
            {
                JObject data = JsonConvert.DeserializeObject<JObject>(args.Arguments[0].ToString());
                if (data == null)
                    return;
                // Action.BeginInvoke runs the request on the thread pool, so the V8 callback
                // returns without waiting for it.
                new Action(delegate
                {
                    // Sends the page's current URL as the result string alongside the parsed data.
                    this.ActionsHttpRequset("fun_plugin_send_wx_message", data, this.dwebSite.Url);
                }).BeginInvoke(null, null);
            }
            catch (Exception ex) { ExceptionLogger.LogError(TipInfo.ExceptionsParsing + ex.ToString()); }
        }

        /// <summary>
        /// Same flow as FunPluginSendWxMessage under the "fun_plugin_send_invite" key, but with an
        /// empty result string instead of the page URL.
        /// </summary>
        private void FunPluginSendInvite(object sender, CfrV8HandlerExecuteEventArgs args)
        {
            try
            {
                JObject data = JsonConvert.DeserializeObject<JObject>(args.Arguments[0].ToString());
                if (data == null)
                    return;

                new Action(delegate
                {
                    this.ActionsHttpRequset("fun_plugin_send_invite", data, "");
                }).BeginInvoke(null, null);
            }
            catch (Exception ex) { ExceptionLogger.LogError(TipInfo.ExceptionsParsing + ex.ToString()); }

        }

        /// <summary>
        /// Same background dispatch as the other V8 handlers, using the "fun_plugin_use_service"
        /// key and the current page URL.
        /// </summary>
        private void FunPluginUserService(object sender, CfrV8HandlerExecuteEventArgs args)
        {
            try
            {
                JObject data = JsonConvert.DeserializeObject<JObject>(args.Arguments[0].ToString());
                if (data == null)
                    return;
                new Action(delegate
                {
                    this.ActionsHttpRequset("fun_plugin_use_service", data, this.dwebSite.Url);
                }).BeginInvoke(null, null);
            }
            catch (Exception ex) { ExceptionLogger.LogError(TipInfo.ExceptionsParsing + ex.ToString()); }
        }

        /// <summary>
        /// Uses the two-argument ActionsHttpRequset call with the key "fun_plugin_favorites".
        /// </summary>
        private void FunPluginWXProgram(object sender, CfrV8HandlerExecuteEventArgs args)
        {
            try
            {
                JObject data = JsonConvert.DeserializeObject<JObject>(args.Arguments[0].ToString());
                if (data == null)
                    return;
                new Action(delegate
                {
                    this.ActionsHttpRequset("fun_plugin_favorites", data);
                }).BeginInvoke(null, null);
            }
            catch (Exception ex) { ExceptionLogger.LogError(TipInfo.ExceptionsParsing + ex.ToString()); }
        }

        /// <summary>
        /// Same flow as WeChat_Token, but the request goes to /API_Order/GetSellerShipList through
        /// the program client. A "timeout" code here also clears the MP token.
        /// </summary>
        private void mian_get_seller_freight_list()
        {
            try
            {
                JObject postData = new JObject();
                postData.Add("param", BuildRequestParam(""));
                string result = this.dwebSite.WeChatProgramClientHttpRequest("/API_Order/GetSellerShipList", postData, "");

                if (string.Compare("", result) != 0)
                {
                    bool success = false;
                    JObject jData = JsonConvert.DeserializeObject(result) as JObject;
                    if (!BrarevelObject.isEmpty(BrarevelObject.getFieldValue(jData, "result")))
                        success = true;
                    else
                    {
                        string code = BrarevelObject.getFieldValue(jData, "code").ToString();
                        if (code == "timeout")
                            SettingCacheManager.ClearMPToken();
                    }

                    if (this.dwebSite.IsHandleCreated && !this.dwebSite.IsDisposed)
                        this.dwebSite.BeginInvoke(new Action(delegate
                        {
                            if (success)
                                this.ActionsHttpRequset("main_get_seller_freight_list", data: jData, result: jData.ToString());
                        }));
                }
            }
            catch (Exception ex) { ExceptionLogger.LogError("main_get_seller_freight_list出错：" + ex.ToString()); }
        }

        /// <summary>
        /// Fetches the share link through the customer-service client with a null body. Unlike the
        /// other HTTP methods, it parses the response without first checking for an empty string.
        /// </summary>
        void main_getShareLink()
        {
            try
            {
                string result = this.dwebSite.WXKFHttpRequest("/API_WeChat/GetShareLink", null, "");
                bool success = false;
                JObject jData = JsonConvert.DeserializeObject(result) as JObject;
                if (!BrarevelObject.isEmpty(BrarevelObject.getFieldValue(jData, "result")))
                    success = true;
                else
                {
                    string code = BrarevelObject.getFieldValue(jData, "code").ToString();
                    // A timeout here clears the customer-service token rather than the MP token.
                    if (code == "timeout")
                        SettingCacheManager.ClearKefuToken();
                }

                if (this.dwebSite.IsHandleCreated && !this.dwebSite.IsDisposed)
                    this.dwebSite.BeginInvoke(new Action(delegate
                    {
                        if (success)
                            this.ActionsHttpRequset("main_getShareLink", jData, jData.ToString());
                    }));
            }
            catch (Exception ex) { ExceptionLogger.LogError("main_getShareLink出错：" + ex.ToString()); }
        }

        /// <summary>
        /// Reads operator groups from the local cache, with no network call, and sends them to the
        /// page.
        /// </summary>
        void group_get_group_list()
        {
            try
            {
                var group = OperatorCacheManager.GetCacheList<OperatorGroupItem>(funString.operatorGroup, "");
                // There is no success flag here: whenever the handle is valid, the cached list is
                // posted, even if it is null or empty.
                if (this.dwebSite.IsHandleCreated && !this.dwebSite.IsDisposed)
                    this.dwebSite.BeginInvoke(new Action(delegate
                    {
                        // An empty DataTable is passed as data, and the serialized group list is
                        // the result.
                        this.ActionsHttpRequset("group_get_group_list", new DataTable(), JsonConvert.SerializeObject(group));

                    }));

            }
            catch (Exception ex) { ExceptionLogger.LogError("group_get_group_list出错：" + ex.ToString()); }
        }
    }
}
