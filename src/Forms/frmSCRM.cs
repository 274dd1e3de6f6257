/*
 * Hosts a page in an embedded Chromium browser and gives the page a script object, registered as
 * jsSCrmObject, for calling back into this form. Each time a load ends, it pushes session,
 * permission and cached list data to the page through onClientLoaded. Popups never open inside the
 * browser: their target URL goes to CheckData.OpenBrowser. Dev tools open through a hot key that
 * is registered on Load and caught in WndProc. Three request helpers build the same account client
 * URL, with a tick-count ts value, and pass an action name and form fields to
 * RequestCommon.HttpGetData.
 */
using Chromium;
using Chromium.Event;
using Chromium.Remote.Event;
using Chromium.WebBrowser;
using ICSharpCode.SharpZipLib.Zip;
using Net.HtmlUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Media;
using System.Windows.Forms;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.JSObjects;
using WCClient.Code.Models;
using ThoughtWorks.QRCode.Codec;
using System.Drawing.Imaging;
using NPOI.XSSF.UserModel;
using System.Web;
using NPOI.SS.UserModel;
using NPOI.HSSF.UserModel;
using System.Management;

namespace WCClient.Forms
{
    public class frmSCRM : WinFormium
    {
        private IContainer components = null;

        /// <summary>
        /// InitializeComponent runs before any handler is attached. The page finds the script
        /// object by the registered name, so renaming it breaks the page's calls.
        /// </summary>
        public frmSCRM()
        {
            InitializeComponent();
            this.Load += frmSCRM_Load;

            //注册页面对象
            this.GlobalObject.Add("jsSCrmObject", new JsSCrmObject(this));

            this.Chromium.LifeSpanHandler.OnBeforePopup += OnBeforePopup;
            this.LoadHandler.OnLoadEnd += OnLoadEnd;
        }

        private void frmSCRM_Load(object sender, EventArgs e)
        {
            // The hot key is registered only when dev tools are enabled, so in other sessions the
            // key combination has nothing bound to it.
            if (AppGlobal.DevToolsEnabled())
            {
                WinAPI.RegisterDevToolsHotKey(this);
            }
        }

        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
            // base.WndProc runs first, so normal message handling is kept. Dev tools open only
            // when both the message id and the hot-key id in WParam match.
            if (m.Msg == WinAPI.DevToolsMessage && (int)m.WParam == WinAPI.DevToolsKey)
            {
                Chromium.ShowDevTools(null);
            }
        }

        private void OnBeforePopup(object sender, CfxOnBeforePopupEventArgs e)
        {
            try
            {
                // Returning true cancels the browser's own popup window. An empty target URL means
                // the popup is simply dropped.
                e.SetReturnValue(true);
                if (!string.IsNullOrEmpty(e.TargetUrl))
                {
                    CheckData.OpenBrowser(e.TargetUrl);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("打开新窗口失败！" + ex.ToString());
            }
        }

        private void OnLoadEnd(object sender, CfxOnLoadEndEventArgs e)
        {
            try
            {
                // The keys of this object are the names the page script reads, so a renamed key
                // reaches the page as missing.
                JObject jObject = new JObject();
                jObject.Add("appTitle", AppInfo.AppTitle);
                jObject.Add("accountID", WCClient.Code.Config.AccountID);
                jObject.Add("operatorID", WCClient.Code.Config.OperatorID);
                jObject.Add("accountName", WCClient.Code.Config.OperatorName);
                jObject.Add("groupID", WCClient.Code.Config.GroupID);
                jObject.Add("serverURL", WCClient.Code.Config.ServerURL);
                jObject.Add("updateURL", WCClient.Code.Config.UploadURL);
                jObject.Add("faceURL", WCClient.Code.Config.FaceURL);
                jObject.Add("avatarURL", WCClient.Code.Config.AvatarURL);
                jObject.Add("mpHost", WCClient.Code.Config.MPHost);
                jObject.Add("weChatHost", WCClient.Code.Config.WeChatHost);
                jObject.Add("avatar", WCClient.Code.Config.Avatar);
                RoleItem roleItem =
                    WCClient.Code.OperatorCacheManager.GetCacheModel<RoleItem>("operatorRole" + WCClient.Code.Config.RoleID.ToString(), "");
                jObject.Add("accountPermission", WCClient.Code.PermissionHelper.GetAccountPermissionString(WCClient.Code.Config.AccountPermission));
                // A role that isn't in the cache sends an empty permission string, not a null.
                jObject.Add("operatorPermission", roleItem == null ? "" :
                    WCClient.Code.PermissionHelper.GetOperatorPermissionString(roleItem.permission));
                List<SimpleOperatorItem> operators =
                    WCClient.Code.OperatorCacheManager.GetCacheList<SimpleOperatorItem>(null, "");
                // An empty or missing operator list is sent as null, not as an empty array.
                jObject.Add("operatorVisibleFields", (operators != null && operators.Count != 0) ?
                    JToken.FromObject(operators) : null);
                jObject.Add("customerVisibleFields", WCClient.Code.Config.CustomerVisibleFields);
                jObject.Add("accountInfo", WCClient.Properties.Settings.Default.HideClueFunctionTip);
                jObject.Add("customerFieldsName", WCClient.Code.Config.CustomerFieldsName);
                List<DictionaryItem> followTypes =
                    WCClient.Code.SettingCacheManager.GetCacheList<DictionaryItem>("_follow" + 4.ToString(), "");
                jObject.Add("followTypes", JToken.FromObject(followTypes));
                // Formatting.None keeps the JSON on one line. A JSON object is a valid script
                // literal, so it can be passed directly as the argument.
                this.ExecuteJavascript("onClientLoaded(" + JsonConvert.SerializeObject(jObject, Formatting.None) + ")");
            }
            catch (Exception ex)
            {
                LogHelper.Log("页面初始化失败！" + ex.ToString());
            }
        }

        /// <summary>
        /// No request is made without a token: the method returns an empty string instead. The host
        /// comes from MPHost over http, and the token is added as a query parameter. The data field
        /// is URL-encoded JSON, or null when obj is null.
        /// </summary>
        public string WeChat_Token_HttpRequest(string act, JObject obj, string file = "")
        {
            TokenItem accessToken = SettingCacheManager.GetMPAccessToken(true);
            if (accessToken == null)
            {
                return "";
            }
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            dictionary.Add("data", (obj == null) ? null : HttpUtility.UrlEncode(JsonConvert.SerializeObject(obj, Formatting.None)));
            string url = "http://" + WCClient.Code.Config.MPHost + "/sale/v4/web/account/" + WCClient.Code.Config.AccountID.ToString() + "/client?ts=" + System.DateTime.Now.Ticks.ToString() + "&token=" + accessToken.token;
            return RequestCommon.HttpGetData(url, act, dictionary, file);
        }

        /// <summary>
        /// Works like the token variant, but uses ServerURL as the base and sends no token.
        /// </summary>
        public string WeChatHttpRequest(string act, JObject obj, string file = "")
        {
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            dictionary.Add("data", (obj == null) ? null : HttpUtility.UrlEncode(JsonConvert.SerializeObject(obj, Formatting.None)));
            string url = WCClient.Code.Config.ServerURL + "/sale/v4/web/account/" + WCClient.Code.Config.AccountID.ToString() + "/client?ts=" + System.DateTime.Now.Ticks.ToString();
            return RequestCommon.HttpGetData(url, act, dictionary, file);
        }

        /// <summary>
        /// The settings list is serialized without URL encoding, unlike the data field of the other
        /// two helpers. The action is fixed, and the group id defaults to 1.
        /// </summary>
        public string GetSettings(List<SettingParam> parms, long groupid = 1L)
        {
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            dictionary.Add("groupID", groupid.ToString());
            dictionary.Add("data", JsonConvert.SerializeObject(parms, Formatting.None));
            string url = WCClient.Code.Config.ServerURL + "/sale/v4/web/account/" + WCClient.Code.Config.AccountID.ToString() + "/client?ts=" + System.DateTime.Now.Ticks.ToString();
            return RequestCommon.HttpGetData(url, "SettingService.GetWebSetting", dictionary);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            base.SuspendLayout();
            this.AutoScaleDimensions = new SizeF(6f, 12f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(756, 609);
            this.MinimumSize = new Size(772, 648);
            this.Name = "";
            base.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "";
            base.WindowState = FormWindowState.Maximized;
            base.ResumeLayout(false);
        }
    }
}
