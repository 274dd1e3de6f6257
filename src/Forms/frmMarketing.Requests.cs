/*
 * Hosts a Chromium page in a WinForms window and links it to the server. After each main-frame
 * load, the form pushes a JSON configuration object into the page's initConfig function. The page
 * calls back through the CSharpEvent global, which is routed to WeChatHttpRequest. The request
 * helpers each build a URL from a Config host, the account ID and a tick stamp, put the
 * URL-encoded JSON payload under POST_VALUE, and hand off to RequestCommon. Get and Post are
 * standalone HttpWebRequest helpers, and developer tools open at construction and on F12 when
 * AppGlobal enables them.
 */
using Chromium;
using Chromium.Event;
using Chromium.WebBrowser;
using Net.HtmlUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using System.Windows.Forms;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.Models;

namespace WCClient.Forms
{
    public partial class frmMarketing : WinFormium
    {
        /// <summary>
        /// Designer container released in Dispose when it is non-null.
        /// </summary>
        private IContainer components = null;

        /// <summary>
        /// Chains to the bool constructor with false, so both constructors share the same setup.
        /// </summary>
        public frmMarketing() : this(false)
        {
        }

        public frmMarketing(bool isTaoBao)
        {
            this.InitializeComponent();
            // A failure to load the icon is swallowed, leaving the default form icon instead of
            // aborting construction.
            try
            {
                base.Icon = AppInfo.GetIcon();
            }
            catch
            {
            }
            if (AppGlobal.DevToolsEnabled())
            {
                base.Chromium.ShowDevTools(null);
            }
            // Subscribed before any page loads, so the first main-frame load also receives
            // initConfig.
            base.LoadHandler.OnLoadEnd += new CfxOnLoadEndEventHandler(this.Chromium_LoadEnd);
            // Exposes a global named CSharpEvent to page script; calling its function runs
            // ChromiumEvent with three strings and returns its string result to the page.
            base.Chromium.GlobalObject.Add("CSharpEvent", new JSProperty("C_H_ChromiumEvent", new Func<string, string, string, string>(this.ChromiumEvent)));
            // Sets the return value to true for every drag entering the browser, which in CEF's
            // drag handler cancels default drag handling.
            base.DragHandler.OnDragEnter += new CfxOnDragEnterEventHandler((a, args) => args.SetReturnValue(true));
        }

        /// <summary>
        /// 页面事件：act 为服务器命令，data 为参数(JSON)，file 为附带的本机文件，返回服务器结果
        /// </summary>
        private string ChromiumEvent(string act, string data, string file)
        {
            // Null or empty data yields a null payload, which later becomes a null POST_VALUE;
            // malformed JSON throws here and reaches the script caller.
            JObject obj = string.IsNullOrEmpty(data) ? null : JsonConvert.DeserializeObject<JObject>(data);
            // Every page event goes to the api/kf/set endpoint on ServerURL, with act passed as
            // the server command.
            return this.WeChatHttpRequest(act, obj, file);
        }

        private void Chromium_LoadEnd(object sender, CfxOnLoadEndEventArgs e)
        {
            try
            {
                // Subframe loads are ignored, so initConfig runs once per main-document load
                // rather than once per iframe.
                if (!e.Frame.IsMain)
                {
                    return;
                }
                JObject obj = new JObject();
                obj.Add("appTitle", AppInfo.AppTitle);
                obj.Add("accountID", Config.AccountID);
                obj.Add("operatorID", Config.OperatorID);
                obj.Add("operatorName", Config.OperatorName);
                obj.Add("groupID", Config.GroupID);
                obj.Add("serverUrl", Config.ServerURL);
                obj.Add("webURL", Config.WebURL);
                obj.Add("staticHost", Config.StaticHost);
                obj.Add("serverProvider", Config.ServerDomain);
                obj.Add("uploadURL", Config.UploadURL);
                obj.Add("styleURL", Config.StyleURL);
                obj.Add("faceURL", Config.FaceURL);
                obj.Add("avatarURL", Config.AvatarURL);
                obj.Add("avatar", Config.Avatar);
                // UserSetting is converted to a JSON token so the page receives it as a nested
                // object rather than a string.
                obj.Add("viewStatus", JToken.FromObject(Config.UserSetting));
                obj.Add("rightFunction", PermissionHelper.GetAccountPermissionString(Config.AccountPermission));
                obj.Add("googleApiKey", Config.MPHost);
                obj.Add("wechatHost", Config.WeChatHost);
                obj.Add("weiboHost", Config.WeiboHost);
                // Cached dictionary items are read under a key formed by appending 4 to
                // WSourceData and sent as oauthData.
                List<DictionaryItem> cacheList = SettingCacheManager.GetCacheList<DictionaryItem>("WSourceData" + 4, "");
                obj.Add("oauthData", JToken.FromObject(cacheList));
                // The page must define a global initConfig; the configuration is serialized
                // compactly so it fits inside a single script call.
                base.ExecuteJavascript("initConfig(" + JsonConvert.SerializeObject(obj, Formatting.None) + ")");
            }
            catch (Exception ex)
            {
                // Errors are logged rather than rethrown, so a bad config value never escapes the
                // CEF load callback.
                LogHelper.Log("ChromiumEvent_" + ex.ToString());
            }
        }

        /// <summary>
        /// The hotkey is registered only when dev tools are enabled, so the F12 check in WndProc
        /// has no effect otherwise.
        /// </summary>
        private void frmMarketing_Load(object sender, EventArgs e)
        {
            if (AppGlobal.DevToolsEnabled())
            {
                WindowMessages.KeyCodes.RegisterDevToolsHotKey(this);
            }
        }

        protected override void WndProc(ref Message m)
        {
            // The base handler runs first so normal message processing is unchanged before F12 is
            // checked.
            base.WndProc(ref m);
            if (m.Msg == WindowMessages.KeyCodes.KeyDownMessage && (int)m.WParam == WindowMessages.KeyCodes.F12Key)
            {
                base.Chromium.ShowDevTools(null);
            }
        }

        /// <summary>
        /// Same payload format as WeChatHttpRequest but uses the read endpoint api/kf/get on
        /// MPHost.
        /// </summary>
        public string WeChat_Token_HttpRequest(string act, JObject obj, string file = "")
        {
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            string mpHost = Config.MPHost;
            // A null obj gives a null value; otherwise compact JSON is URL-encoded, e.g. {"a":1}
            // becomes %7b%22a%22%3a1%7d.
            dictionary.Add("POST_VALUE", obj == null ? null : HttpUtility.UrlEncode(JsonConvert.SerializeObject(obj, Formatting.None)));

            // The tick stamp changes on every call, so no two request URLs are identical.
            var url = $"{mpHost}api/kf/get?operatorid={Config.AccountID}&t={DateTime.Now.Ticks}";
            return RequestCommon.HttpGetData(url, act, dictionary, file);
        }

        public string WeChatHttpRequest(string act, JObject obj, string file = "")
        {
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            dictionary.Add("POST_VALUE", obj == null ? null : HttpUtility.UrlEncode(JsonConvert.SerializeObject(obj, Formatting.None)));
            // Uses ServerURL, unlike the other helpers that use MPHost or WeChatHost.
            string m_url = $"{Config.ServerURL}api/kf/set?operatorid={Config.AccountID}&t={DateTime.Now.Ticks}";
            return RequestCommon.HttpGetData(m_url, act, dictionary, file);
        }

        public string WeChatKfHttpRequest(string method, string act, JObject obj, string file = "")
        {
            // Returns an empty string without any request when no token is available.
            TokenItem wAccessToken = SettingCacheManager.GetWAccessToken(true);
            if (wAccessToken == null)
            {
                return "";
            }
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            dictionary.Add("POST_VALUE", obj == null ? null : HttpUtility.UrlEncode(JsonConvert.SerializeObject(obj, Formatting.None)));
            var m_url = $"{Config.WeChatHost}api/get?method={method}&operatorid={Config.AccountID}&t={DateTime.Now.Ticks}&accessToken={wAccessToken.token}";
            // Goes through RequestCommon.HttpGet rather than HttpGetData, and the token travels in
            // the query string.
            return RequestCommon.HttpGet(m_url, act, dictionary, file);
        }

        public string WeChatProgramClientHttpRequest(string act, JObject obj, string file = "")
        {
            // The token is first fetched with false and, only if that yields null, fetched again
            // with true.
            TokenItem mPAccessToken = SettingCacheManager.GetMPAccessToken(false);
            if (mPAccessToken == null)
            {
                mPAccessToken = SettingCacheManager.GetMPAccessToken(true);
            }
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            dictionary.Add("POST_VALUE", obj == null ? null : HttpUtility.UrlEncode(JsonConvert.SerializeObject(obj, Formatting.None)));
            string m_url = $"{Config.MPHost}MP/get?operatorid={Config.AccountID}&t={DateTime.Now.Ticks}&accessToken={mPAccessToken.token}";
            return RequestCommon.HttpGetData(m_url, act, dictionary, file);
        }

        /// <summary>
        /// 向指定URL发送GET方法的请求
        /// </summary>
        /// <param name="url">发送请求的URL</param>
        /// <returns>URL所代表远程资源的响应</returns>
        public string Get(string url)
        {
            string result = "";
            HttpWebRequest request = null;
            HttpWebResponse httpWebResponse = null;
            Stream responseStream = null;
            // Exceptions from creating the request or from GetResponse, including non-success
            // status codes, propagate to the caller.
            request = (HttpWebRequest)WebRequest.Create(url);
            httpWebResponse = (HttpWebResponse)request.GetResponse();
            responseStream = httpWebResponse.GetResponseStream();
            try
            {
                using (StreamReader streamReader = new StreamReader(responseStream))
                {
                    result = streamReader.ReadToEnd();
                }
            }
            finally
            {
                // Only the response stream is closed here, even if reading fails.
                responseStream.Close();
            }
            return result;
        }


        /// <summary>
        /// 向指定URL发送POST方法的请求
        /// </summary>
        /// <param name="posturl">发送请求的URL</param>
        /// <param name="strParam">发送请求的参数</param>
        /// <returns>URL所代表远程资源的响应</returns>
        public string Post(string posturl, string strParam)
        {
            Encoding encoding = Encoding.GetEncoding("utf-8");

            WebRequest request = null;
            Stream requestStream = null;
            HttpWebResponse httpWebResponse = null;
            StreamReader streamReader = null;

            // ContentLength must be the UTF-8 byte count, not the character count: for "a=中" it is
            // 2 + 3 = 5 bytes.
            byte[] datas = encoding.GetBytes(strParam);

            request = WebRequest.Create(posturl);
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";
            request.ContentLength = datas.Length;

            try
            {
                // The body is written before GetResponse, because the request is sent only when
                // the response is requested.
                requestStream = request.GetRequestStream();
                requestStream.Write(datas, 0, datas.Length);
                httpWebResponse = (HttpWebResponse)request.GetResponse();
                streamReader = new StreamReader(httpWebResponse.GetResponseStream(), encoding);
                return streamReader.ReadToEnd();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                // Each resource is closed only if it was created, so a failure at an earlier step
                // skips the later closes.
                if (streamReader != null)
                {
                    streamReader.Close();
                }
                if (httpWebResponse != null)
                {
                    httpWebResponse.Close();
                }
                if (requestStream != null)
                {
                    requestStream.Close();
                }
            }
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要修改
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // frmMarketing
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1008, 561);
            this.MinimumSize = new System.Drawing.Size(1024, 600);
            this.Name = "frmMarketing";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "frmMarketing";
            this.Load += new System.EventHandler(this.frmMarketing_Load);
            this.ResumeLayout(false);

        }

        #endregion

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // components is disposed only on an explicit Dispose call, not during finalization.
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            // The base call always runs, releasing the browser and form resources even when
            // components is null.
            base.Dispose(disposing);
        }
    }
}
