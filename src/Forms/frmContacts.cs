/*
 * A WinFormium window that hosts a Chromium page and, each time the main frame finishes loading,
 * injects a JavaScript global named AppGlobal built from Config values, the account permission
 * string and the cached operator list. WeChatKfHttpRequest sends a GET to the WeChat host with a
 * freshly fetched access token and a URL-encoded JSON header. When DevTools are enabled, Load adds
 * a system-menu item, and WndProc opens DevTools when that item is chosen.
 */
using Chromium;
using Chromium.Event;
using Chromium.WebBrowser;
using Net.HtmlUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Web;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.Models;

namespace WCClient.Forms
{
    public class frmContacts : WinFormium
    {
        private System.ComponentModel.IContainer components = null;

        public frmContacts()
        {
            InitializeComponent();
            this.Icon = Properties.Resources.icon;

            // Every load end is routed here, so AppGlobal is rebuilt after each navigation or
            // reload.
            this.LoadHandler.OnLoadEnd += chromiumWebBrowser_LoadEnd;
            // Returning true for every drag-enter event accepts all drags over the browser.
            this.DragHandler.OnDragEnter += (s, args) => args.SetReturnValue(true);
        }

        void frmContacts_Load(object sender, EventArgs e)
        {
            // Load runs after InitializeComponent, so this 1237x768 minimum replaces the 1024x622
            // one set there.
            this.MinimumSize = new Size(1237, 768);
            if (AppGlobal.DevToolsEnabled())
                SystemMenuHelper.AddDevToolsMenu(this);
        }

        private void InitAppGlobal()
        {
            JObject appGlobal = new JObject();
            appGlobal.Add("title", AppInfo.AppTitle);
            appGlobal.Add("accountid", Config.AccountID);
            appGlobal.Add("operatorid", Config.OperatorID);
            appGlobal.Add("name", Config.OperatorName);
            appGlobal.Add("groupid", Config.GroupID);
            appGlobal.Add("serverurl", Config.ServerURL);
            appGlobal.Add("uploadurl", Config.UploadURL);
            appGlobal.Add("faceurl", Config.FaceURL);
            appGlobal.Add("avatarurl", Config.AvatarURL);
            appGlobal.Add("avatar", Config.Avatar);
            appGlobal.Add("mphost", Config.MPHost);
            appGlobal.Add("path", Config.WeChatHost);
            appGlobal.Add("wechatmode", Config.WeChatMode);
            appGlobal.Add("cfname", Config.CustomerFieldsName);
            appGlobal.Add("permission", PermissionHelper.GetAccountPermissionString(Config.AccountPermission));

            var operators = OperatorCacheManager.GetOperators();
            // A missing operator cache becomes an explicit JSON null rather than an absent key.
            appGlobal.Add("operators", operators == null ? null : JToken.FromObject(operators));

            // The object is serialized to JSON text, then JsonConvert.ToString turns that text
            // into a quoted, escaped JavaScript string literal for JSON.parse. A quote inside a
            // config value therefore stays inside the literal and cannot end the script early.
            ExecuteJavascript("AppGlobal = JSON.parse(" + JsonConvert.ToString(JsonConvert.SerializeObject(appGlobal, Formatting.None)) + ");");
        }

        public string WeChatKfHttpRequest(string method, string act, JObject obj, string file = "")
        {
            string result = "";
            // Without a token no request is made and the empty string is returned.
            TokenItem tokenItem = SettingCacheManager.GetWAccessToken(true);
            if (tokenItem != null)
            {
                Dictionary<string, string> headers = new Dictionary<string, string>();
                headers.Add("kfdata", obj == null ? null : HttpUtility.UrlEncode(JsonConvert.SerializeObject(obj)));

                string url = Config.WeChatHost + "/api/" + method
                    + "?groupid=" + Config.AccountID
                    + "&tmts=" + DateTime.Now.Ticks
                    + "&token=" + tokenItem.token;

                result = RequestCommon.HttpGet(url, act, headers, file);
            }
            return result;
        }

        private void chromiumWebBrowser_LoadEnd(object sender, CfxOnLoadEndEventArgs args)
        {
            try
            {
                // Subframe loads are skipped so only the main document receives AppGlobal.
                if (args.Frame.IsMain)
                {
                    InitAppGlobal();
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown to the browser callback.
                LogHelper.Log("chromiumWebBrowser_LoadEnd:" + ex.ToString());
            }

       }

        protected override void WndProc(ref Message m)
        {
            // The base handler runs first, so standard system commands keep working.
            base.WndProc(ref m);

            if (m.Msg == SystemMenuHelper.WM_SYSCOMMAND && m.WParam.ToInt32() == SystemMenuHelper.IDM_DEVTOOLS)
            {
                this.Chromium.ShowDevTools();
            }
        }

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
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1008, 630);
            this.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.MinimumSize = new System.Drawing.Size(1024, 622);
            this.Name = "frmContacts";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "frmContacts";
            this.Load += new System.EventHandler(this.frmContacts_Load);
            this.ResumeLayout(false);
        }
    }
}
