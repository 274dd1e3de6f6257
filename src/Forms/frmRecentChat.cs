/*
 * Hosts the recent-chat page in a Chromium-based WinFormium form and gives it both its start-up
 * data and a set of HTTP request helpers. The constructor registers two script objects and a
 * load-end handler. When the main frame finishes loading, LoadInitData serializes account, host
 * and operator settings into one init(...) call on the page. The public request methods each build
 * a service URL from Config, mostly gated on an access token from SettingCacheManager, and pass it
 * to RequestCommon or AdvHttpHelper. WndProc opens the developer tools when the registered hotkey
 * message arrives.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using Chromium;
using Chromium.Event;
using Chromium.WebBrowser;
using ChromiumJSObject = Chromium.WebBrowser.JSObject;
using Net.HtmlUI;
using WCClient.Code.Models;
using WCClient.Code.Common;
using WCClient.Code;
using Newtonsoft.Json.Linq;
using System.Web;
using Newtonsoft.Json;
using WCClient.Code.JSObjects;

namespace WCClient.Forms
{
    public partial class frmRecentChat : WinFormium
    {
        public frmRecentChat()
        {
            InitializeComponent();
            // OnLoadEnd fires for every frame that loads, not just the page itself, so the handler
            // filters on the main frame before doing anything.
            this.LoadHandler.OnLoadEnd += Chromium_LoadEnd;
            // Both objects receive this form and are published under fixed global names, which is
            // how page script reaches them.
            this.GlobalObject.Add("jsRecentChatObject", new JsRecentChatObject(this));
            this.GlobalObject.Add("jsRecentChatOperationObject", new JsRecentChatOperationObject(this));
        }

        private void frmRecentChat_Load(object sender, EventArgs e)
        {
            // The hotkey is registered only when dev tools are enabled; without it the message
            // that WndProc waits for is never posted.
            if (AppGlobal.DevToolsEnabled())
            {
                WinAPI.RegisterDevToolsHotKey(this);
            }
        }

        /// <summary>
        /// 页面初始化
        /// </summary>
        private void LoadInitData()
        {
            // The key names below form the contract with the page's init function, so renaming one
            // means changing the script as well.
            JObject jsonobj = new JObject();
            jsonobj.Add("productName", AppInfo.AppTitle);
            jsonobj.Add("aid", Code.Config.AccountID);
            jsonobj.Add("orgID", Code.Config.OperatorID);
            jsonobj.Add("username", Code.Config.OperatorName);
            jsonobj.Add("groupID", Code.Config.GroupID);
            jsonobj.Add("serverUrl", Code.Config.ServerURL);
            jsonobj.Add("uploadUrl", Code.Config.UploadURL);
            jsonobj.Add("faceUrl", Code.Config.FaceURL);
            jsonobj.Add("avatarUrl", Code.Config.AvatarURL);
            jsonobj.Add("OpAvatar", Code.Config.Avatar);
            jsonobj.Add("MPHost", Code.Config.MPHost);
            jsonobj.Add("WeChatHost", Code.Config.WeChatHost);
            jsonobj.Add("QYHost", Code.Config.QYHost);
            jsonobj.Add("customFieldsName", Code.Config.CustomerFieldsName);
            // The numeric account permission is passed to the page as the string built by
            // PermissionHelper, not as the raw value.
            jsonobj.Add("aethority", Code.PermissionHelper.GetAccountPermissionString(Code.Config.AccountPermission));

            var operators= Code.OperatorCacheManager.GetOperators();
            // A null operator list is still added, as a JSON null, so the key is always present
            // for the page.
            jsonobj.Add("operators", operators==null? null: JToken.FromObject(operators));
            // The compact JSON is a valid script literal, so the call comes out as
            // init({"productName":...,"operators":[...]}); with no escaping step.
            ExecuteJavascript($"init({JsonConvert.SerializeObject(jsonobj, Formatting.None)});");
        }

        private void Chromium_LoadEnd(object sender, CfxOnLoadEndEventArgs e)
        {
            try
            {
                // Ignoring child-frame loads keeps init from running once per iframe; every
                // main-frame load or reload runs it again.
                if (e.Frame.IsMain == false)
                    return;
                //加载完首页后初始化
                LoadInitData();
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed so that nothing is thrown back into the
                // browser's load callback.
                LogHelper.Log("frmMain.Chromium_LoadEnd():" + ex.ToString());
            }
        }

        protected override void WndProc(ref Message m)
        {
            // The base handler runs first; only afterwards is the message checked against the
            // dev-tools message and key.
            base.WndProc(ref m);
            if (m.Msg == WinAPI.DevToolsMessage && (int)m.WParam == WinAPI.DevToolsKey)
            {
                this.Chromium.ShowDevTools(null);
            }
        }

        public string RecentChatHttpRequest(string act, Dictionary<string, string> dicdata)
        {

            // Appending the current tick count gives every request a distinct query string, so two
            // otherwise identical GETs never share a URL.
            string URL = Code.Config.ServerURL + "app/recentChat.do?accountId=" + Code.Config.AccountID + "&_rts=" + DateTime.Now.Ticks;

            return Code.RequestCommon.HttpGetData(URL, act, dicdata);
        }

        /// <summary>
        /// 发送微信上的请求
        /// </summary>
        public string WeChatProgramClientHttpRequest(string act, JObject obj, string file = "")
        {
            // The token is first requested with false; only if that yields null is the default
            // overload tried. If both return null, the method returns an empty string without
            // sending anything.
            TokenItem token = Code.SettingCacheManager.GetMPAccessToken(false);
            if (token == null)
            {
                token = Code.SettingCacheManager.GetMPAccessToken();
            }
            if (token == null)
            {
                return "";
            }
            Dictionary<string, string> dicData = new Dictionary<string, string>();
            // The payload is compact JSON, URL-encoded into the single "data" field; a null obj
            // still adds the key, with a null value.
            dicData.Add("data", obj == null ? null : HttpUtility.UrlEncode(JsonConvert.SerializeObject(obj, Formatting.None)));

            // Unlike the recent-chat URL, this one carries the access token as a query parameter.
            string URL = "https://" + Code.Config.MPHost + "/wechatprogram/help.do?accountId=" + Code.Config.AccountID + "&_rts=" + DateTime.Now.Ticks + "&accesstoken=" + token.token;
            return Code.RequestCommon.HttpGetData(URL, act, dicData, file);
        }

        /// <summary>
        /// 发送微信上的请求
        /// </summary>
        public string WeChatKfHttpRequest(string method, string act, JObject obj, string file = "")
        {
            // The token here only decides whether the request goes out; it is not added to the
            // URL, and the caller's method becomes the action parameter.
            TokenItem token = Code.SettingCacheManager.GetWAccessToken();
            if (token == null)
            {
                return "";
            }
            Dictionary<string, string> dicData = new Dictionary<string, string>();
            dicData.Add("data", obj == null ? null : HttpUtility.UrlEncode(JsonConvert.SerializeObject(obj, Formatting.None)));
            string URL = "https://" + Code.Config.WeChatHost + "/wechatservice/wxquery.do?action=" + method + "&accountId=" + Code.Config.AccountID + "&_rts=" + DateTime.Now.Ticks;
            return Code.RequestCommon.HttpGetData(URL, act, dicData, file);
        }

        /// <summary>
        /// 发送抖音上的请求
        /// </summary>
        public string DoYinHttpRequest(string method, string act, JObject obj, string file = "")
        {
            TokenItem token = Code.SettingCacheManager.GetDYAccessToken();
            if (token == null)
            {
                return "";
            }
            Dictionary<string, string> dicData = new Dictionary<string, string>();
            dicData.Add("data", obj == null ? null : HttpUtility.UrlEncode(JsonConvert.SerializeObject(obj, Formatting.None)));
            // The URL has the same wxquery.do path as the WeChat service but is sent to DYHost,
            // with the token in the query.
            string URL = "https://" + Code.Config.DYHost + "/wechatservice/wxquery.do?action=" + method + "&accountId=" + Code.Config.AccountID + "&_rts=" + DateTime.Now.Ticks + "&accesstoken=" + token.token;
            return Code.RequestCommon.HttpGetData(URL, act, dicData, file);
        }
        /// <summary>
        /// This overload hands the caller's dictionary through unchanged, so it may be null, and it
        /// targets the help.do path instead of wxquery.do.
        /// </summary>
        public string DoYinHttpRequest(string act, Dictionary<string, string> dicdata=null, string file = "")
        {
            TokenItem token = Code.SettingCacheManager.GetDYAccessToken();
            if (token == null)
            {
                return "";
            }
            string URL = "https://" + Code.Config.DYHost + "/doyinservice/help.do?accountId=" + Code.Config.AccountID + "&_rts=" + DateTime.Now.Ticks + "&accesstoken=" + token.token;
            return Code.RequestCommon.HttpGetData(URL, act, dicdata, file);
        }
        /// <summary>
        /// 发送新浪微艇服务器的请求
        /// </summary>
        public string WeChatWbHttpRequest(string method, string act, JObject obj, string file = "")
        {
            TokenItem token = Code.SettingCacheManager.GetWeiboAccessToken();
            if (token == null)
            {
                return "";
            }
            Dictionary<string, string> dicData = new Dictionary<string, string>();
            dicData.Add("data", obj == null ? null : HttpUtility.UrlEncode(JsonConvert.SerializeObject(obj, Formatting.None)));
            // The same wxquery.do pattern, with the method as the action, is sent to WeiboHost
            // along with its token.
            string URL = "https://" + Code.Config.WeiboHost + "/wechatservice/wxquery.do?action=" + method + "&accountId=" + Code.Config.AccountID + "&_rts=" + DateTime.Now.Ticks + "&accesstoken=" + token.token;
            return Code.RequestCommon.HttpGetData(URL, act, dicData, file);
        }
        /// <summary>
        /// 发送新浪微艇服务器的请求
        /// </summary>
        public string WeChat_Token_WbHttpRequest(string act, JObject obj, string file = "")
        {
            TokenItem token = Code.SettingCacheManager.GetWeiboAccessToken();
            if (token == null)
            {
                return "";
            }
            Dictionary<string, string> dicData = new Dictionary<string, string>();
            dicData.Add("data", obj == null ? null : HttpUtility.UrlEncode(JsonConvert.SerializeObject(obj, Formatting.None)));
            // Unlike the other token helpers, this URL also includes operatorId, and it is sent
            // through RequestCommon.HttpGet, not HttpGetData.
            string URL = "https://" + Code.Config.WeiboHost + "/doyinservice/help.do?accountId=" + Code.Config.AccountID + "&operatorId=" + Code.Config.OperatorID + "&_rts=" + DateTime.Now.Ticks + "&accesstoken=" + token.token;
            return Code.RequestCommon.HttpGet(URL, act, dicData, file);
        }
        /// <summary>
        /// 企业微信请求
        /// </summary>
        public HttpResult Http_Qy_Post( string cmd, JObject data = null)
        {
            // This helper returns null, not an empty string, when no token is available, so
            // callers must check for null.
            TokenItem token = Code.SettingCacheManager.GetQYAccessToken();
            if (token == null)
            {
                return null;
            }
            AdvHttpHelper http = new AdvHttpHelper();
            HttpItem httpItem = new HttpItem();
            // cmd is appended as the last path segment, so its value selects the endpoint under
            // qyprograms.
            httpItem.URL = "https://" + Code.Config.QYHost + "/qyservice/qyprograms/" + cmd;
            httpItem.Method = "POST";
            httpItem.PostDataType = PostDataType.String;
            if (data != null)
            {
                // With no data the request goes out as a POST with no body; otherwise the body is
                // compact JSON, not URL-encoded.
                httpItem.Postdata = JsonConvert.SerializeObject(data, Formatting.None);
            }
            httpItem.Accept = "*/*";
            httpItem.ContentType = "application/x-www-form-urlencoded";
            httpItem.ResultType = ResultType.String;
            // Redirects are not followed, so a redirect response is returned to the caller as is.
            httpItem.Allowautoredirect = false;
            httpItem.Encoding = Encoding.UTF8;
            httpItem.PostEncoding = Encoding.UTF8;
            WebHeaderCollection headers = new WebHeaderCollection();
            // Account, token and operator are sent as request headers here instead of in the query
            // string.
            headers.Add("accountId", Code.Config.AccountID.ToString());
            headers.Add("accToken", token.token);
            headers.Add("operatorId", Code.Config.OperatorID.ToString());
            httpItem.Header = headers;
            return http.GetHtml(httpItem);
        }
        /// <summary>
        /// 企业微信请求
        /// </summary>
        public string QyHttpRequest(string act, JObject obj, string file = "")
        {
            // This helper checks for no token and adds none to the URL; it always sends the
            // request and uses HttpGet.
            Dictionary<string, string> dicData = new Dictionary<string, string>();
            dicData.Add("data", obj == null ? null : HttpUtility.UrlEncode(JsonConvert.SerializeObject(obj, Formatting.None)));
            string URL = "https://" + Code.Config.QYHost + "/qyservice/query.do?accountId=" + Code.Config.AccountID + "&_rts=" + DateTime.Now.Ticks;
            return Code.RequestCommon.HttpGet(URL, act, dicData, file);
        }

        /// <summary>
        /// 发送微客服请求
        /// </summary>
        public string WXKFHttpRequest(string act, JObject obj, string file = "")
        {
            // Same token gate and "data" encoding as the other helpers, sent to WXKFHost on the
            // help.do path.
            TokenItem token = Code.SettingCacheManager.GetWXKFAccessToken();
            if (token == null)
            {
                return "";
            }
            Dictionary<string, string> dicData = new Dictionary<string, string>();
            dicData.Add("data", obj == null ? null : HttpUtility.UrlEncode(JsonConvert.SerializeObject(obj, Formatting.None)));
            string URL = "https://" + Code.Config.WXKFHost + "/doyinservice/help.do?accountId=" + Code.Config.AccountID + "&_rts=" + DateTime.Now.Ticks + "&accesstoken=" + token.token;
            return Code.RequestCommon.HttpGetData(URL, act, dicData, file);
        }
    }
}
