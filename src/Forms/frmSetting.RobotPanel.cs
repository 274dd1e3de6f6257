/*
 * Serves the settings form's embedded HTML pages from the assembly's resources and passes data
 * between the form and the browser page. HandleResourceRequest intercepts any request whose path
 * contains "pages/" and creates one resource handler per request. That handler's bytes and read
 * position are kept in the two dictionaries until OnReadResponse has streamed everything. When the
 * main frame finishes loading, Browser_LoadEnd pushes account, configuration and cache data into
 * the page's render function. The remaining methods run page scripts, open developer tools on F12,
 * and build the server requests that read or update robot settings.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Chromium.WebBrowser;
using Chromium;
using Chromium.Event;
using WCClient.Code;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code.Models;
using System.Web;

namespace WCClient.Forms
{
    /// <summary>
    /// 微信机器人设置面板
    /// </summary>
    public partial class frmSetting : Net.HtmlUI.WinFormium
    {
        /// <summary>
        /// Page bytes for each live resource handler, keyed by the handler instance that is passed
        /// as the event sender. Each page request gets its own entry, so overlapping page loads do
        /// not share a buffer.
        /// </summary>
        private readonly Dictionary<object, byte[]> pageData = new Dictionary<object, byte[]>();
        /// <summary>
        /// Next byte to send for each handler in pageData. It starts at 0 and is removed together
        /// with the pageData entry once the page has been fully read.
        /// </summary>
        private readonly Dictionary<object, int> pageReadOffsets = new Dictionary<object, int>();

        /// <summary>
        /// Calls the page's changeGuidePage function. JavaScriptStringEncode escapes quotes and
        /// backslashes, so the argument stays inside the single-quoted literal it is spliced into.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void RunPageScriptWithArgA(string a)
        {

            string script = "changeGuidePage('" + HttpUtility.JavaScriptStringEncode(a) + "');";

            
Browser.
ExecuteScriptAsync(script);
        }

        /// <summary>
        /// Same pattern as RunPageScriptWithArgA, but calls UI_SetPageActive with the encoded
        /// argument.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void RunPageScriptWithArgB(string s)
        {

            string script = "UI_SetPageActive('" + HttpUtility.JavaScriptStringEncode(s) + "');";
            
Browser.
ExecuteScriptAsync(script);
        }


        /// <summary>
        /// Despite its name, this handler moves focus to btn_min, hides that button, waits 50 via
        /// Delay, and then closes the form.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void WaitForBrowserReady(object sender, EventArgs e)
        {
            btn_min.Focus();
            btn_min.Visible = false;
            Delay(50);
            this.Close();
        }

        /// <summary>
        /// Maps a request URL to a resource name and returns a handler that serves those bytes as
        /// HTML. Returning null lets the request go ahead without a custom handler.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void HandleResourceRequest(object sender, CfxGetResourceHandlerEventArgs e)
        {
            try
            {
                var filePath = new System.Uri(e.Request.Url).LocalPath;
                // 页面
                if (filePath.Contains("pages/"))
                {
                    var resourceManager = global::WCClient.Resources.Assets.ResourceManager;
                    // For example, a local path of "/pages/home.html" becomes "_pages_home.html",
                    // then "_pages_home", which is the name looked up in the resources.
                    var file = filePath.Replace("/", "_").Replace(".html", "");
                    // Data holds the bytes of the latest page request; the handlers below read the
                    // bytes kept for their own handler in pageData.
                    Data = (byte[])resourceManager.GetObject(file);
                    if (Data == null)
                    {
                        // If no resource has that name, no handler is created and no dictionary
                        // entries are added.
                        e.SetReturnValue(null);
                        return;
                    }

                    // Both dictionary entries are filled before the events are attached, because
                    // the header and read callbacks look them up by sender.
                    var resourceHandler = new Chromium.CfxResourceHandler();
                    pageData[resourceHandler] = Data;
                    pageReadOffsets[resourceHandler] = 0;

                    resourceHandler.ProcessRequest += OnProcessRequest;
                    resourceHandler.GetResponseHeaders += OnGetResponseHeaders;
                    resourceHandler.ReadResponse += OnReadResponse;

                    e.SetReturnValue(resourceHandler); // 返回我们制作好的 ResourceHandler 资源
                }
                else
                {
                    e.SetReturnValue(null);
                }

            }
            catch (Exception ex)
            {
                // Any failure in the URL parsing or resource lookup is shown to the user, and the
                // request then falls back to having no handler.
                MessageBox.Show("资源相应发生错误：" + ex.ToString());
                e.SetReturnValue(null);
            }
        }

        /// <summary>
        /// The page bytes are already in memory, so processing continues straight away with no
        /// asynchronous loading.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnProcessRequest(object sender, CfxProcessRequestEventArgs e)
        {
            e.Callback.Continue();
            e.SetReturnValue(true);
        }

        /// <summary>
        /// Called repeatedly by Chromium until it returns false. Each call copies the next chunk
        /// into the native buffer and advances the stored offset.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnReadResponse(object sender, CfxReadResponseEventArgs e)
        {
            var data = pageData[sender];
            int offset = pageReadOffsets[sender];
            // The page goes out in pieces no larger than the buffer Chromium supplies.
            int count = Math.Min(e.BytesToRead, data.Length - offset);
            if (count <= 0)
            {
                // The handler's entries are removed only when the data runs out. Any later lookup
                // for this sender would therefore fail.
                pageData.Remove(sender);
                pageReadOffsets.Remove(sender);
                e.BytesRead = 0;
                e.SetReturnValue(false);
                return;
            }
            System.Runtime.InteropServices.Marshal.Copy(data, offset, e.DataOut, count);
            pageReadOffsets[sender] = offset + count;
            e.BytesRead = count;
            e.SetReturnValue(true);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnGetResponseHeaders(object sender, CfxGetResponseHeadersEventArgs e)
        {
            // The length comes from the pageData entry, so this relies on the headers being
            // requested before OnReadResponse has removed that entry.
            e.ResponseLength = pageData[sender].Length;
            e.Response.MimeType = "text/html";
            e.Response.Status = 200;
        }

        /// <summary>
        /// Runs on every frame load, but only the main frame continues. Each main-frame load sends
        /// one compact JSON object literal to the page's render function.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void Browser_LoadEnd(object sender, CfxOnLoadEndEventArgs e)
        {
            try
            {
                if (!e.Frame.IsMain)
                {
                    return;
                }
                var _params = new Newtonsoft.Json.Linq.JObject();
                _params.Add("eq_status", DB.DataBase.GetLoginState());
                _params.Add("member_num", DB.DataBase.GetFriendNum());
                _params.Add("account_id", WCClient.Code.Config.AccountID);
                _params.Add("oper_id", WCClient.Code.Config.OperatorID);
                _params.Add("eq_name", WCClient.Code.Config.OperatorName);
                _params.Add("group_id", WCClient.Code.Config.GroupID);
                _params.Add("server_host", Config.ServerURL);
                _params.Add("web_url", Config.WebURL);
                _params.Add("static_host", Config.StaticHost);
                _params.Add("syn_time", DB.DataBase.GetLastSyncTime());
                _params.Add("system_name", GetSystemInfo.HostName);
                _params.Add("avatar", Config.Avatar);
                _params.Add("robot_mode", Config.WeChatMode);
                _params.Add("shield", Config.ShieldTencent);
                _params.Add("oper_roles", Config.AccountPermission);
                _params.Add("mp_host", Config.MPHost);
                _params.Add("wx_host", Config.WeChatHost);
                _params.Add("wb_host", Config.WeiboHost);
                _params.Add("media_host", Config.SMSHost);
                _params.Add("qy_host", Config.QYHost);
                var list = OperatorCacheManager.GetCacheList<OperatorGroupItem>(null, "");
                // A null cache list becomes a JSON null rather than an empty array.
                _params.Add("account_name", list == null ? null : JToken.FromObject(list));
                var operators = OperatorCacheManager.GetOperators();
                _params.Add("wx_operators", operators == null ? null : JToken.FromObject(operators));
                // The cache key is "eq_code" followed by the role ID. For example, role ID 5 gives
                // "eq_code5". If no role is found, both role fields are sent as empty strings.
                var roleItem = OperatorCacheManager.GetCacheModel<RoleItem>("eq_code" + WCClient.Code.Config.RoleID, "");
                _params.Add("oper_role", roleItem == null ? "" : roleItem.role_name);
                _params.Add("role_info", roleItem == null ? "" : roleItem.role_remark);
                Browser.
ExecuteScriptAsync("render(" + _params.ToString(Newtonsoft.Json.Formatting.None) + ")");
            }
            catch (Exception ex)
            {
                // Exceptions from the database, config or cache calls are shown in a message box,
                // and render is not called.
                MessageBox.Show("Chromium渲染发生错误：" + ex.ToString());
            }
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void WndProc(ref Message m)
        {
            // The base handler processes every message first. An F12 key-down message additionally
            // opens the browser's developer tools.
            base.WndProc(ref m);
            if (m.Msg == WindowMessages.KeyCodes.KeyDownMessage && m.WParam.ToInt32() == WindowMessages.KeyCodes.F12Key)
            {
                Browser.ShowDevTools();
            }
        }

        #region 设置保存
        /// <summary>
        /// 获取设置
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetSettings(List<SettingParam> parms, long groupid = 1)
        {
            // Each settings request sends group_id, defaulting to "1", and args, the compact JSON
            // array of the parameter list. The URL carries account_id and a tick count t, so the
            // query string differs on every call.
            var _params = new Dictionary<string, string>();
            _params.Add("group_id", groupid.ToString());
            _params.Add("args", JsonConvert.SerializeObject(parms, Newtonsoft.Json.Formatting.None));
            var url = Config.ServerURL + "/robot/getSetting?account_id=" + Config.AccountID + "&t=" + DateTime.Now.Ticks;
            // Unlike the other getters, which pass "GET", this one passes "POST" to HttpGetData.
            return Code.RequestCommon.HttpGetData(url, "POST", _params);
        }

        /// <summary>
        /// 获取留言回复设置
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetLMSettings(List<SettingParam> parms, long groupid = 1)
        {
            var _params = new Dictionary<string, string>();
            _params.Add("group_id", groupid.ToString());
            _params.Add("args", JsonConvert.SerializeObject(parms, Newtonsoft.Json.Formatting.None));
            var url = Config.ServerURL + "/robot/getLMRReplySetting?account_id=" + Config.AccountID + "&t=" + DateTime.Now.Ticks;
            return Code.RequestCommon.HttpGetData(url, "GET", _params);
        }

        /// <summary>
        /// 获取自动回复设置
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetAutoReplySettings(List<SettingParam> parms, long groupid = 1)
        {
            // Same fields as GetSettings, sent to getAutoReplySetting with "GET".
            var _params = new Dictionary<string, string>();
            _params.Add("group_id", groupid.ToString());
            _params.Add("args", JsonConvert.SerializeObject(parms, Newtonsoft.Json.Formatting.None));
            var url = Config.ServerURL + "/robot/getAutoReplySetting?account_id=" + Config.AccountID + "&t=" + DateTime.Now.Ticks;
            return Code.RequestCommon.HttpGetData(url, "GET", _params);
        }

        /// <summary>
        /// 获取多渠道设置
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetChannelSettings(List<SettingParam> parms, long groupid = 1)
        {
            // Same fields as GetSettings, sent to getChannelSetting with "GET".
            var _params = new Dictionary<string, string>();
            _params.Add("group_id", groupid.ToString());
            _params.Add("args", JsonConvert.SerializeObject(parms, Newtonsoft.Json.Formatting.None));
            var url = Config.ServerURL + "/robot/getChannelSetting?account_id=" + Config.AccountID + "&t=" + DateTime.Now.Ticks;
            return Code.RequestCommon.HttpGetData(url, "GET", _params);
        }

        /// <summary>
        /// 获取话术机器人设置
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetRobotSettings(List<SettingParam> parms, long groupid = 1)
        {
            // Same fields as GetSettings, sent to getRobotSetting with "GET".
            var _params = new Dictionary<string, string>();
            _params.Add("group_id", groupid.ToString());
            _params.Add("args", JsonConvert.SerializeObject(parms, Newtonsoft.Json.Formatting.None));
            var url = Config.ServerURL + "/robot/getRobotSetting?account_id=" + Config.AccountID + "&t=" + DateTime.Now.Ticks;
            return Code.RequestCommon.HttpGetData(url, "GET", _params);
        }

        /// <summary>
        /// 获取关键词模式设置
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetKeywordReplySettings(int accessway = 0)
        {
            // Sends only accessway, with no group_id or args.
            var _params = new Dictionary<string, string>();
            _params.Add("accessway", accessway.ToString());
            var url = Config.ServerURL + "/robot/getKeywordReplySetting?account_id=" + Config.AccountID + "&t=" + DateTime.Now.Ticks;
            return Code.RequestCommon.HttpGetData(url, "GET", _params);
        }

        /// <summary>
        /// 更新设置
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string UpdateSettings(List<object> parms, long groupid = 1)
        {
            var _params = new Dictionary<string, string>();
            _params.Add("group_id", groupid.ToString());
            // This is the only method that URL-encodes the args JSON before adding it to the
            // parameters.
            _params.Add("args", HttpUtility.UrlEncode(JsonConvert.SerializeObject(parms, Newtonsoft.Json.Formatting.None)));
            var url = Config.ServerURL + "/robot/updateSetting?account_id=" + Config.AccountID + "&t=" + DateTime.Now.Ticks;
            return Code.RequestCommon.HttpGetData(url, "POST", _params);
        }
        #endregion
    }
}
