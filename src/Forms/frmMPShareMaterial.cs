/*
 * Hosts a Chromium page in a WinFormium window and passes it the operator's settings. When the
 * main frame finishes loading, a background call puts configuration values and the AppID,
 * Media_type and Replytype properties into JSON, then hands that to the page's
 * cef.WeChat_Token_CallRequest_Data on the UI thread. WeChat_Token_HttpRequest sends requests to
 * the MPHost filetransfer endpoint using a cached MP access token.
 */
using Chromium;
using Chromium.Event;
using Chromium.WebBrowser;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Net.HtmlUI;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Web;
using System.Windows.Forms;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.Models;

namespace WCClient.Forms
{
    public class frmMPShareMaterial : WinFormium
    {
        private System.ComponentModel.IContainer components = null;

        public string AppID { get; set; }

        public int Media_type { get; set; }

        public int Replytype { get; set; }

        public string MediaContent { get; set; }

        public frmMPShareMaterial()
        {
            InitializeComponent();
            // Subscribed in the constructor so the handler is attached before any page load can
            // end.
            this.LoadHandler.OnLoadEnd += Chromium_LoadEnd;
        }


        private void frmMPShareMaterial_Load(object sender, EventArgs e)
        {
            if (AppGlobal.DevToolsEnabled())
            {
                HotKeyHelper.Register(this);
            }
        }

        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
            // The base handler runs first, and only a hot key message carrying the dev-tools key
            // opens the inspector; the form registers that hot key on load only when dev tools are
            // enabled.
            if (m.Msg == HotKeyHelper.WM_KEYDOWN)
            {
                if ((int)m.WParam == HotKeyHelper.VK_DEVTOOLS)
                {
                    base.Chromium.ShowDevTools(null);
                }
            }
        }

        private void Chromium_LoadEnd(object sender, CfxOnLoadEndEventArgs e)
        {
            try
            {
                // Sub-frames also raise load-end; skipping them means the data is sent once for
                // each main-frame load.
                if (!e.Frame.IsMain)
                    return;
                // Runs SendInitData on a thread-pool thread so the load callback returns at once.
                new Action(this.SendInitData).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                WCClient.Code.Common.LogHelper.Log("frmMPShareMaterial OnLoadEnd: " + ex.ToString());
            }
        }

        private void SendInitData()
        {
            try
            {
                var data = new Newtonsoft.Json.Linq.JObject();
                data.Add("OperatorID", WCClient.Code.Config.OperatorID);
                data.Add("OperatorName", WCClient.Code.Config.OperatorName);
                data.Add("GroupID", WCClient.Code.Config.GroupID);
                data.Add("ServerURL", WCClient.Code.Config.ServerURL);
                data.Add("UploadURL", WCClient.Code.Config.UploadURL);
                data.Add("FaceURL", WCClient.Code.Config.FaceURL);
                data.Add("AvatarURL", WCClient.Code.Config.AvatarURL);
                data.Add("Avatar", WCClient.Code.Config.Avatar);
                data.Add("AccountID", WCClient.Code.Config.AccountID);
                data.Add("MPHost", WCClient.Code.Config.MPHost);
                data.Add("AppID", AppID);
                data.Add("Media_type", Media_type);
                data.Add("Replytype", Replytype);
                // Control.BeginInvoke needs a live window handle, so if the form has closed in the
                // meantime the data is dropped.
                if (!IsHandleCreated || IsDisposed)
                    return;
                base.BeginInvoke(new Action(() =>
                {
                    // The compact JSON is inserted directly into the script as a JavaScript object
                    // literal argument.
                    ExecuteJavascript("cef.WeChat_Token_CallRequest_Data(" + JsonConvert.SerializeObject(data, Formatting.None) + ")");
                }));
            }
            catch (Exception ex)
            {
                WCClient.Code.Common.LogHelper.Log("frmMPShareMaterial OnLoadEnd: " + ex.ToString());
            }
        }

        /// <summary>
        /// 为了优化性能，优先从设置页创建的旧令牌获取，如果无效就重新获取
        /// </summary>
        public string WeChat_Token_HttpRequest(string act, JObject obj, string file = "")
        {
            TokenItem tokenItem = SettingCacheManager.GetMPAccessToken(false);
            // Reached only when the first lookup yields null; if the second lookup is also null,
            // the method returns an empty string without sending a request.
            if (tokenItem == null)
            {
                tokenItem = SettingCacheManager.GetMPAccessToken(true);
            }
            if (tokenItem == null)
            {
                return "";
            }
            string url;
            Dictionary<string, string> kvData = new Dictionary<string, string>();
            // For example, {"a":1} is sent as %7b%22a%22%3a1%7d, and a null obj puts a null value
            // under the same key.
            kvData.Add("form_data", (obj == null) ? null : HttpUtility.UrlEncode(JsonConvert.SerializeObject(obj, Formatting.None)));
            // The random ticks value changes between calls, so each URL differs.
            url = string.Concat(new string[]
            {
                    "http://",
                    WCClient.Code.Config.MPHost,
                    "/cgi-bin/filetransfer?account_id=",
                    WCClient.Code.Config.AccountID.ToString(),
                    "&random=",
                    DateTime.Now.Ticks.ToString(),
                    "&token=",
                    tokenItem.token
            });
            // The act, form data and optional file go to RequestCommon.HttpGetData, and its string
            // result is returned unchanged.
            return RequestCommon.HttpGetData(url, act, kvData, file);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets a 1006 by 721 client area centred on screen and attaches the Load handler that
        /// registers the hot key.
        /// </summary>
        private void InitializeComponent()
        {
            base.SuspendLayout();
            base.AutoScaleDimensions = new System.Drawing.SizeF(8F, 15F);
            base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            base.ClientSize = new System.Drawing.Size(1006, 721);
            base.Location = new System.Drawing.Point(0, 0);
            base.Name = "frmMPShareMaterial";
            base.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Load += new System.EventHandler(this.frmMPShareMaterial_Load);
            base.ResumeLayout(false);
        }
    }
}
