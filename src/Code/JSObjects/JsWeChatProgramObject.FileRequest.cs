/*
 * Two page-callable methods send a request to the server off the calling thread and pass the reply
 * back to the page. Each fetches a fresh access token and adds it to the request object. It then
 * calls the form's WeChatProgramClientHttpRequest with an action name and an optional file path.
 * The result is marshalled back to the form's thread, where a helper script is injected and a
 * named frame's callback receives result_data. Errors are only logged, so the page gets no
 * callback on failure.
 */
using Chromium;
using Chromium.WebBrowser;
using ICSharpCode.SharpZipLib.Zip;
using Net.HtmlUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Text;
using WCClient.Code.Common;
using WCClient.Code.Models;

namespace WCClient.Code.JSObjects
{
    /// <summary>
    /// WeChatProgram 专用扩展JS接口
    /// </summary>
    public partial class JsWeChatProgramObject : JSObject
    {
        #region WeChatProgram 专用扩展JS接口

        /// <summary>
        /// 用户WeChatProgram客户端向公众号服务器HTTP请求
        /// </summary>
        /// <param name="data"></param>
        public void WeChatProgramClientHttpRequest(JObject data)
        {
            // The delegate runs asynchronously, so this method returns before the blocking request
            // finishes.
            new Action(delegate
            {
                try
                {
                    TokenItem token = SettingCacheManager.GetMPAccessToken(true);     // 拉取最新token
                    bool tokenMissing = token == null;
                    // Without a token the request is dropped and the page's callback never fires.
                    if (tokenMissing)
                        return;
                    // JObject.Add throws if data already has a "token" key, and that exception is
                    // logged by the catch below.
                    data.Add("token", token.token);
                    string result = this.wf.WeChatProgramClientHttpRequest("client_request", data, "");
                    // The result is discarded unless the form has a handle and is not disposed.
                    if (this.wf.IsHandleCreated && !this.wf.IsDisposed) this.wf.BeginInvoke(new Action(delegate
                    {
                        JObject response = ToJObject(result);
                        // A false or missing result_flag skips both the script injection and the
                        // callback.
                        if (!CheckData.Check_Bool(response["result_flag"]))
                            return;
                        wf.Chromium.ExecuteJavascript("script_begin" + ScriptResources.GetClientRequestScript() + "script_end");
                        // result_data is spliced in as raw JSON text, so the callback receives it
                        // as an object literal.
                        wf.Chromium.Browser.GetFrame("WeChatProgramcrrMR8V7mRx1Y4HUFn9F0Avzx2aL2gOT28").ExecuteJavaScript("client_request_callback(" + response["result_data"].ToString() + ")");
                    }));
                }
                catch (Exception e)
                {
                    // This catch covers only the worker thread, not exceptions raised inside the
                    // delegate later run on the form's thread.
                    LogHelper.Log("WeChatProgramClientHttpRequest: " + e.ToString());
                }
            }).BeginInvoke(null, null);
        }

        /// <summary>
        /// 用户WeChatProgram客户端向公众号服务器HTTP请求（可附带文件）
        /// </summary>
        /// <param name="data"></param>
        public void WeChatProgramClientFileRequest(JObject data)
        {
            new Action(delegate
            {
                try
                {
                    TokenItem token = SettingCacheManager.GetMPAccessToken(true);     // 拉取最新token
                    bool tokenMissing = token == null;
                    if (tokenMissing)
                        return;
                    data.Add("token", token.token);
                    string result = "";
                    // Any non-empty file_flag selects the file branch.
                    bool noFile = string.IsNullOrEmpty(CheckData.Check_String(data["file_flag"]));
                    if (noFile)
                    {
                        result = this.wf.WeChatProgramClientHttpRequest("client_file_request", data, "");
                    }
                    else
                    {
                        string filepath = CheckData.Check_String(data["file_path"]);
                        // file_path arrives as Base64 of UTF-8 text, and invalid Base64 throws
                        // FormatException, which is logged.
                        filepath = Encoding.UTF8.GetString(Convert.FromBase64String(filepath));
                        result = this.wf.WeChatProgramClientHttpRequest("client_file_request", data, filepath);
                    }
                    if (this.wf.IsHandleCreated && !this.wf.IsDisposed) this.wf.BeginInvoke(new Action(delegate
                    {
                        JObject response = ToJObject(result);
                        if (!CheckData.Check_Bool(response["result_flag"]))
                            return;
                        wf.Chromium.ExecuteJavascript("script_begin" + ScriptResources.GetClientFileRequestScript() + "script_end");
                        wf.Chromium.Browser.GetFrame("WeChatProgramcrrMR8V7mRx1Y4HUFn9F0Avzx2aL2gOT28").ExecuteJavaScript("client_file_request_callback(" + response["result_data"].ToString() + ")");
                    }));
                }
                catch (Exception e)
                {
                    LogHelper.Log("WeChatProgramClientFileRequest: " + e.ToString());
                }
            }).BeginInvoke(null, null);
        }
        #endregion
    }
}
