/*
 * Hosts a Chromium browser window that switches between HTML modules and lets the page reach the
 * server and the desktop. LoadModule clears the page's global JavaScript objects, registers one
 * "winAPI" bridge object that holds a reference back to this form, and then loads the module's
 * page, in that order. ApplyOpen builds a redirect address and hands it to the external browser.
 * The two token methods add an access token and a serialized entity to a GET request and return ""
 * when no token can be obtained. When developer tools are enabled, the Load handler registers an
 * F12 hotkey and WndProc answers it by showing the dev tools.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Web;
using WCClient.Properties;
using WCClient.Code.Common;
using WCClient.Code;
using WCClient.Code.Models;
using WCClient.Code.JSObjects;
using Net.HtmlUI;
using Chromium.Event;

namespace WCClient.Forms
{
    /// <summary>
    /// 浏览器主窗口对象
    /// </summary>
    public partial class frmInteractive : WinFormium
    {
        #region 模块功能

        /// <summary>
        /// 『必须方法』：各个模块窗口之间的跳转功能实现
        /// </summary>
        /// <param name="module">跳转目标模块</param>
        public void LoadModule(string module)
        {
            // Module keys must match exactly and case-sensitively. An unrecognised key still
            // clears the global objects but loads no page. Any exception is logged and swallowed,
            // so the caller gets no signal of failure.
            try
            {
                //清除数据再建立所有功能对象，如果不初始化对象，则页面上的对象都将不存在
                Chromium.GlobalObject.Clear();
                if (string.Compare(module, "@MODULE_HOME") == 0)
                {
                    // The bridge receives this form, so script calls made through winAPI act on
                    // this window. A bridge is only visible to pages loaded after it is added.
                    this.Chromium.GlobalObject.Add("winAPI", new JsInterHomeObject(this));
                    // The language setting is concatenated straight after the file name. An empty
                    // setting loads the plain "index.html".
                    LoadUrl("index.html" + Settings.Default.Language); //新界面功能
                }
                else if (string.Compare(module, "@MODULE_REDPAPER") == 0)
                {
                    this.Chromium.GlobalObject.Add("winAPI", new JsInterRedObject(this)); //红包功能
                    LoadUrl("red_index.html" + Settings.Default.Language);
                }
                else if (string.Compare(module, "@MODULE_FORM") == 0)
                {
                    this.Chromium.GlobalObject.Add("winAPI", new JsInterFormObject(this)); //微调查功能
                    LoadUrl("form_index.html" + Settings.Default.Language);
                }
                else if (string.Compare(module, "@MODULE_PLAN") == 0)
                {
                    //实时竞猜功能
                    this.Chromium.GlobalObject.Add("winAPI", new JsInterPlanObject(this));
                    LoadUrl("module_plan.html" + Settings.Default.Language);
                }
                else if (string.Compare(module, "@MODULE_TURNTABLE") == 0)
                {
                    //大转盘功能
                    this.Chromium.GlobalObject.Add("winAPI", new JsInterTurntableObject(this));
                    LoadUrl("play_index.html" + Settings.Default.Language);
                }
                else if (string.Compare(module, "@MODULE_GAME_SHAKE") == 0)
                {
                    //摇一摇功能
                    this.Chromium.GlobalObject.Add("winAPI", new JsInterTurntableObject(this));
                    // The shake, ranking, money, forward, interest and customer-service modules
                    // all register the same JsInterTurntableObject bridge as the turntable module.
                    // They differ only in the page they load.
                    LoadUrl("play_shake.html" + Settings.Default.Language);
                }
                else if (string.Compare(module, "@MODULE_PHB") == 0)
                {
                    //关注排行榜功能
                    this.Chromium.GlobalObject.Add("winAPI", new JsInterTurntableObject(this));
                    LoadUrl("user_info.html" + Settings.Default.Language);
                }
                else if (string.Compare(module, "@MODULE_MONEY") == 0)
                {
                    //充值提取积分功能
                    this.Chromium.GlobalObject.Add("winAPI", new JsInterTurntableObject(this));
                    LoadUrl("account_money.html" + Settings.Default.Language);
                }
                else if (string.Compare(module, "@MODULE_FORWARD") == 0)
                {
                    //栏目转播功能
                    this.Chromium.GlobalObject.Add("winAPI", new JsInterTurntableObject(this));
                    LoadUrl("forward.html" + Settings.Default.Language);
                }
                else if (string.Compare(module, "@MODULE_OPENLIXI") == 0)
                {
                    //活动利息设置页面
                    this.Chromium.GlobalObject.Add("winAPI", new JsInterTurntableObject(this));
                    LoadUrl("openlixi.html" + Settings.Default.Language);
                }
                else if (string.Compare(module, "@MODULE_OPENKEFU") == 0)
                {
                    //活动客服设置页面
                    this.Chromium.GlobalObject.Add("winAPI", new JsInterTurntableObject(this));
                    LoadUrl("openkefu.html" + Settings.Default.Language);
                }
            }
            catch (Exception ex)
            {
                // The full exception text, including the stack trace, goes to the log and is not
                // rethrown.
                LogHelper.Log("作者Email：author@mail.example 微信:author_wx 错误信息：" + ex.ToString());
            }
        }
        /// <summary>
        /// 『必须方法』：在外部浏览器中打开指定的视图连接页面
        /// </summary>
        /// <param name="data">需要打开的一个链接地址</param>
        public void ApplyOpen(string data)
        {
            // Failures are logged and swallowed, so the method either opens a browser or does
            // nothing visible.
            try
            {
                bool isback = string.Compare(data, "#BACK") == 0;
                // "#BACK", "#HOME" and "#Version" map to local page names and "#NEW" maps to an
                // absolute address. Any other value is used as given. For example, "#HOME" with
                // account 5 and operator "op" becomes "index.html?isback=5&appname=op".
                if (isback)
                    data = "back.html";
                else if (string.Compare(data, "#NEW") == 0)
                    data = "http://www.client.example";
                else if (string.Compare(data, "#HOME") == 0)
                    data = "index.html";
                else if (string.Compare(data, "#Version") == 0)
                    data = "version.html";
                //增加URL参数，以标识账户和操作员
                data += "?isback=" + Config.AccountID + "&appname=" + Config.OperatorName;
                // The whole target, including its own query, is URL-encoded. Its ? and & then stay
                // inside the single url parameter, as in "index.html%3fisback%3d5%26appname%3dop".
                string url = "http://www.client.example/?url=" + HttpUtility.UrlEncode(data);
                // Unless the version is exactly "release", the built address is replaced by
                // GlobalEvents.GetBrowserUrl(). The empty check below then decides whether
                // anything opens.
                if (string.Compare(GlobalEvents.Version, "release") != 0)
                    url = GlobalEvents.GetBrowserUrl();
                //打开外部浏览器窗口
                if (!string.IsNullOrEmpty(url))
                    CheckData.OpenBrowser(url);
            }
            catch (Exception ex)
            {
                LogHelper.Log("作者Email：author@mail.example 微信:author_wx 错误信息：" + ex.ToString());
            }
        }

        #endregion

        #region 其他CEF事件
        /// <summary>
        /// 页面加载完成事件
        /// </summary>
        private void Chromium_OnLoadEnd(object sender, Chromium.Event.CfxOnLoadEndEventArgs e)
        {
            try
            {
            }
            catch (Exception ex)
            {
                LogHelper.Log("作者Email：author@mail.example 微信:author_wx 错误信息：" + ex.ToString());
            }
        }

        /// <summary>
        /// 启用开发者工具时注册F12热键
        /// </summary>
        private void frmInteractive_Load(object sender, EventArgs e)
        {
            // The hotkey exists only when dev tools are enabled, so in other cases F12 never
            // reaches WndProc.
            if (AppGlobal.DevToolsEnabled())
                MSGFLT.WINMSG.RegisterHotKey(this);
        }
        #endregion

        #region 自定义窗口边框、按钮、大小事件
        /// <summary>
        /// 按下F12热键时显示开发者工具
        /// </summary>
        /// <param name="m"></param>
        protected override void WndProc(ref Message m)
        {
            // The base handler runs first so normal window processing is unchanged. Dev tools open
            // only for a hotkey message whose wParam equals VK_F12.
            base.WndProc(ref m);
            if (m.Msg == (int)MSGFLT.WINMSG.WM_HOTKEY && (int)m.WParam == (int)MSGFLT.WINMSG.VK_F12)
                this.Chromium.ShowDevTools();
        }
        #endregion

        #region 传递TOKEN进行HTTP服务器交互
        /// <summary>
        /// 传递TOKEN进行HTTP服务器交互
        /// </summary>
        /// <param name="api">接口路径</param>
        /// <param name="act">调用的命令</param>
        /// <param name="obj">参数对象</param>
        /// <param name="file">可附带的本机文件路径</param>
        /// <returns></returns>
        public string Inter_Token_HttpRequest(string api, string act, JObject obj, string file = "")
        {
            // Requests go to the IPlatform host under /token/{api}. If no token is returned, the
            // method sends nothing and returns "", so callers must treat "" as failure.
            TokenItem token = null;
            Dictionary<string, string> parames = new Dictionary<string, string>();
            token = SettingCacheManager.GetIPlatformAccessToken(true);
            if (token == null)
                return "";
            // The entity is compact JSON that is then URL-encoded, so {"a":1} becomes
            // "%7b%22a%22%3a1%7d". A null obj stores a null ENTITY value.
            parames.Add("ENTITY", obj == null ? null : HttpUtility.UrlEncode(JsonConvert.SerializeObject(obj, Formatting.None)));
            // The time parameter uses the current tick count, so consecutive calls build different
            // URLs. The act and parameter dictionary are passed to HttpGet separately, not
            // appended to this URL.
            string url = "http://" + Config.IPlatformHost + "/token/" + api + "?" + "AccountId=" + Config.AccountID + "&OperatorId=" + Config.OperatorID +
                "&time=" + DateTime.Now.Ticks + "&token=" + token.token;
            return RequestCommon.HttpGet(url, act, parames, file);
        }
        /// <summary>
        /// 传递TOKEN进行HTTP服务器交互
        /// </summary>
        /// <param name="act">调用的命令</param>
        /// <param name="obj">参数对象</param>
        /// <param name="file">可附带的本机文件路径</param>
        /// <returns></returns>
        public string WeChat_Token_HttpRequest(string act, JObject obj, string file = "")
        {
            // This variant uses the MP access token and host. It has no api path segment and no
            // OperatorId, and it sends through HttpGetData instead of HttpGet.
            TokenItem token = null;
            token = SettingCacheManager.GetMPAccessToken(true);
            if (token == null)
                return "";
            Dictionary<string, string> parames = new Dictionary<string, string>();
            // The entity is encoded the same way as in Inter_Token_HttpRequest, so both servers
            // receive identical ENTITY formatting.
            parames.Add("ENTITY", obj == null ? null : HttpUtility.UrlEncode(JsonConvert.SerializeObject(obj, Formatting.None)));
            string url = "http://" + Config.MPHost + "/token/" + "?" + "AccountId=" + Config.AccountID +
                "&time=" + DateTime.Now.Ticks + "&token=" + token.token;
            return RequestCommon.HttpGetData(url, act, parames, file);
        }
        #endregion

        #region 初始化窗口界面处理
        /// <summary>
        /// 必须方法:释放窗口
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Designer components are released only on the explicit disposing path. The base form
            // is disposed in every case.
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// 必须方法:窗口初始化
        /// </summary>       
        private void InitializeComponent()
        {            
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1344, 701);
            this.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            //初始窗口的大小
            this.MinimumSize = new System.Drawing.Size(1359, 738);
            this.Name = "frmInteractive";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "frmInteractive";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Load += new System.EventHandler(frmInteractive_Load);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
