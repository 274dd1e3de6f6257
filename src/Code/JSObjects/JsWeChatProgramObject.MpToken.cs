/*
 * Three page-callable methods each send a request through the client window's HTTP helper off the
 * UI thread, then use BeginInvoke to return to the UI thread, parse the reply and, if its success
 * flag passes Check_Bool, show a message and call a setter function in the "contentFrame" frame.
 * GetMPAccessToken waits on a pool thread until the browser and window are ready and sends data
 * unchanged. GetMPToken and SaveSocialsAccessToken run on their own threads, first add a cached
 * token from SettingCacheManager to data, and stop if the window is gone after the request. Errors
 * on the worker are only logged; Callback is used only when starting the work throws.
 */
using System;
using System.Threading;
using System.Web;
using Chromium;
using Chromium.Remote;
using Chromium.WebBrowser;
using System.Data.SQLite;
using Newtonsoft.Json.Linq;
using WCClient.Code.Models;
using WCClient.Code.Common;
using System.Runtime.InteropServices;
using WCClient.Code.Controls;

namespace WCClient.Code.JSObjects
{
    /// <summary>
    /// 小程序
    /// </summary>
    public partial class JsWeChatProgramObject : JSObject
    {
        /// <summary>
        /// 获取微信公众平台AccessToken
        /// </summary>
        /// <param name="data">data参数</param>
        /// <param name="Callback">回调</param>
        public void GetMPAccessToken(JToken data, string Callback)
        {
            // Only exceptions thrown while queuing the work reach the outer catch; failures on the
            // pool thread are handled by the inner catch.
            try
            {
                ThreadPool.QueueUserWorkItem((_) =>
                {
                    string result;
                    // Polls every 100 ms until the browser exists and the window has a live
                    // handle, because BeginInvoke needs a created handle.
                    while (Browser == null || this.FormClientWindow == null || !this.FormClientWindow.IsHandleCreated || this.FormClientWindow.IsDisposed)
                    {
                        Thread.Sleep(100);
                    }
                    try
                    {
                    // The request runs on the pool thread, so the UI is not held while it waits
                    // for the reply.
                    result = this.FormClientWindow.WeChatProgramClientHttpRequest("passport.data.getMPAccessToken", data, "");
                    // BeginInvoke queues the handler on the window's UI thread, where the Chromium
                    // calls are made.
                    this.FormClientWindow.BeginInvoke(new Action(() =>
                    {
                        //先判断结果
                        JObject json = this.ParseResponse(result);
                        // A reply whose success flag fails Check_Bool ends quietly, so the page
                        // gets neither a message nor a setter call.
                        if (!CheckData.Check_Bool(json["success"]))
                        {
                            return;
                        }
                        //执行回调
                        this.FormClientWindow.Chromium.ExecuteJavascript("showMessage('" + LangResource.MPAccessTokenLoaded + "');");
                        // JavaScriptStringEncode escapes the result so that a quote or line break
                        // in it cannot end the single-quoted argument; for example, a ' in the
                        // value becomes \'.
                        this.FormClientWindow.Chromium.Browser.GetFrame("contentFrame").ExecuteJavaScript("setMPAccessToken('" + HttpUtility.JavaScriptStringEncode(json["result"].ToString()) + "')");
                    }));
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Log("GetMPAccessToken error: " + ex.ToString());
                    }
                });
            }
            catch (Exception ex)
            {
                // Reports a synchronous failure by calling the page function named by Callback
                // with an object whose success is false and whose message holds the exception
                // text.
                this.FormClientWindow.Chromium.ExecuteJavascript($"{Callback}({{\"success\":false,\"message\":\"{ ex.ToString()}\"}})");
            }
        }

        /// <summary>
        /// 获取微信公众平台Token
        /// </summary>
        /// <param name="data">data参数</param>
        /// <param name="Callback">回调</param>
        public void GetMPToken(JObject data, string Callback)
        {
            try
            {
                // Uses a dedicated thread rather than the pool, and does not wait for the window
                // first; the window is checked only after the request returns.
                new Thread(() =>
                {
                    try
                    {
                        string result;
                        //获取Token
                        TokenItem MPToken = SettingCacheManager.GetMPAccessToken(true);
                        if (MPToken == null)
                        {
                            return;
                        }
                        // JObject.Add throws if data already holds access_token; that exception is
                        // caught and logged below.
                        data.Add("access_token", MPToken.token);
                        result = this.FormClientWindow.WeChatProgramClientHttpRequest("passport.data.getMPAccessToken", data, "");
                        // The window may close while the request is running, and BeginInvoke on a
                        // disposed or handle-less control throws, so the thread stops here.
                        if (!this.FormClientWindow.IsHandleCreated || this.FormClientWindow.IsDisposed)
                        {
                            return;
                        }
                        this.FormClientWindow.BeginInvoke(new Action(() =>
                        {
                            //先判断结果
                            JObject json = this.ParseResponse(result);
                            if (!CheckData.Check_Bool(json["success"]))
                            {
                                return;
                            }
                            //执行回调
                            this.FormClientWindow.Chromium.ExecuteJavascript("showMessage('" + LangResource.MPTokenLoaded + "');");
                            // Same escaping as the setter call in GetMPAccessToken, but it calls
                            // setMPToken with the parsed result.
                            this.FormClientWindow.Chromium.Browser.GetFrame("contentFrame").ExecuteJavaScript("setMPToken('" + HttpUtility.JavaScriptStringEncode(json["result"].ToString()) + "')");
                        }));
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Log("GetMPToken error: " + ex.ToString());
                    }
                }).Start();
            }
            catch (Exception ex)
            {
                this.FormClientWindow.Chromium.ExecuteJavascript($"{Callback}({{\"success\":false,\"message\":\"{ ex.ToString()}\"}})");
            }
        }

        /// <summary>
        /// 保存获取到的Opid
        /// </summary>
        /// <param name="data">data参数</param>
        /// <param name="Callback">回调</param>
        public void SaveSocialsAccessToken(JObject data, string Callback)
        {
            try
            {
                new Thread(() =>
                {
                    try
                    {
                        string result;
                        //获取Token
                        TokenItem MPToken = SettingCacheManager.GetMPAccessToken(true);
                        // If no cached token is returned, the thread ends without sending a
                        // request, logging or calling the page.
                        if (MPToken == null)
                        {
                            return;
                        }
                        data.Add("access_token", MPToken.token);
                        result = this.FormClientWindow.WeChatProgramClientHttpRequest("passport.data.saveSocialsAccessToken", data, "");
                        if (!this.FormClientWindow.IsHandleCreated || this.FormClientWindow.IsDisposed)
                        {
                            return;
                        }
                        this.FormClientWindow.BeginInvoke(new Action(() =>
                        {
                            //先判断结果
                            JObject json = this.ParseResponse(result);
                            if (!CheckData.Check_Bool(json["success"]))
                            {
                                return;
                            }
                            //执行回调
                            this.FormClientWindow.Chromium.ExecuteJavascript("showMessage('" + LangResource.SocialsAccessTokenSaved + "');");
                            // The page receives two escaped arguments, result and openid, taken
                            // from the same parsed reply.
                            this.FormClientWindow.Chromium.Browser.GetFrame("contentFrame").ExecuteJavaScript("setSocialsAccessToken('" + HttpUtility.JavaScriptStringEncode(json["result"].ToString()) + "','" + HttpUtility.JavaScriptStringEncode(json["openid"].ToString()) + "')");
                        }));
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Log("SaveSocialsAccessToken error: " + ex.ToString());
                    }
                }).Start();
            }
            catch (Exception ex)
            {
                // Same synchronous error report as in the other two methods.
                this.FormClientWindow.Chromium.ExecuteJavascript($"{Callback}({{\"success\":false,\"message\":\"{ ex.ToString()}\"}})");
            }
        }
    }
}
