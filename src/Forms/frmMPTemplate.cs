/*
 * Hosts a browser page for choosing a template message. When the main frame finishes loading, it
 * passes the OpenID and AppID into the page through window.initData, and it registers a script
 * object so the page can call back into the form. WeChat_Token_HttpRequest gets an access token
 * and sends a JSON-encoded "param" request to the configured host. When dev tools are enabled, a
 * system menu item opens them.
 */
using Chromium;
using Chromium.Event;
using Chromium.WebBrowser;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Web;
using System.Windows.Forms;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.Models;

namespace WCClient.Forms
{
    public class frmMPTemplate : Net.HtmlUI.WinFormium
    {
        public string AppID { get; set; }

        public string OpenID { get; set; }

        public int ID { get; set; }
        public int Contenttype { get; set; }
        public string Content { get; set; }

        public string AppData { get; set; }

        public frmMPTemplate()
        {
            InitializeComponent();
            this.LoadHandler.OnLoadEnd += LoadHandler_OnLoadEnd;
            // 页面选择模板消息并回传
            this.GlobalObject.AddObject("jsMPTemplateObject", new Code.JSObjects.JsMPTemplateObject(this));
        }

        private void frmMPTemplate_Load(object sender, EventArgs e)
        {
            if (AppGlobal.DevToolsEnabled())
            {
                SystemMenuHelper.AddDevToolsMenu(this);
            }
        }

        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            base.WndProc(ref m);

            // The base handler runs first. A WM_SYSCOMMAND carrying the dev tools menu id then
            // opens the browser's dev tools.
            if (m.Msg == SystemMenuHelper.WM_SYSCOMMAND && (int)m.WParam == SystemMenuHelper.IDM_DEVTOOLS)
            {
                this.Chromium.ShowDevTools();
            }
        }

        private void LoadHandler_OnLoadEnd(object sender, CfxOnLoadEndEventArgs e)
        {
            try
            {
                // Sub-frames also raise OnLoadEnd, so this check keeps initData to one call per
                // main page load.
                if (!e.Frame.IsMain)
                    return;

                // Runs InitPageData on a background thread through the delegate's BeginInvoke.
                new Action(InitPageData).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.Log("蜗牛：" + ex.ToString());
            }
        }

        private void InitPageData()
        {
            try
            {
                JObject data = new JObject();
                data.Add("openid", OpenID);
                data.Add("appid", AppID);
                // Control.BeginInvoke fails without a window handle, so a form that is closed or
                // not yet shown is skipped.
                if (!this.IsHandleCreated || this.IsDisposed)
                    return;
                this.BeginInvoke(new Action(() =>
                {
                    // With OpenID "o1" and AppID "a1", this runs
                    // window.initData({"openid":"o1","appid":"a1"}).
                    this.ExecuteJavascript($"window.initData({JsonConvert.SerializeObject(data, Formatting.None)});");
                }));
            }
            catch (Exception ex)
            {
                LogHelper.Log("蜗牛：" + ex.ToString());
            }
        }

        public string WeChat_Token_HttpRequest (string act, JObject obj, string file = "")
        {
            TokenItem token = SettingCacheManager.GetMPAccessToken(false);

            // If the call with false returns null, it is retried once with true.
            if (token == null)
                token = SettingCacheManager.GetMPAccessToken(true);
            // An empty string tells the caller that no token could be obtained.
            if (token == null)
                return "";

            Dictionary<string, string> parameters = new Dictionary<string, string>();
            // A null obj adds "param" with a null value instead of leaving the key out.
            parameters.Add("param", obj == null ? null : HttpUtility.UrlEncode(JsonConvert.SerializeObject(obj, Formatting.None)));//请求参数

            // The current tick count makes each request URL different.
            string url = string.Concat("http://", Config.MPHost,
                "?accountId=", Config.AccountID.ToString(),
                "&used_t=", DateTime.Now.Ticks.ToString(),
                "&access_token=", token.token);

            return RequestCommon.HttpGetData(url, act, parameters, file);
        }

        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1006, 721);
            this.Location = new System.Drawing.Point(0, 0);
            this.Name = "frmMPTemplate";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Load += (sender, e) => frmMPTemplate_Load(sender, e);
            this.ResumeLayout(false);
        }
    }
}
