/*
 * Hosts embedded Chromium pages for a set of interactive modules inside a WinForms window and
 * connects them to remote services. LoadModule picks a bundled page from a module name and
 * registers one script-facing object, built with this form, under a single global name. ApplyOpen
 * builds an external address and hands it to CheckData.OpenBrowser. The two token request methods
 * fetch an access token from SettingCacheManager and send JSON data to one of two hosts. The Load
 * handler and WndProc together add and answer a developer tools menu item.
 */
namespace WCClient.Forms
{
    using WCClient.Properties;
    using Chromium;
    using Chromium.Event;
    using Chromium.WebBrowser;
    using Net.HtmlUI;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Web;
    using System.Windows.Forms;
    using WCClient.Code;
    using WCClient.Code.Common;
    using WCClient.Code.JSObjects;
    using WCClient.Code.Models;

    public class frmInteractive : WinFormium
    {
        /// <summary>
        /// Designer container; it stays null unless components are added, which is why Dispose
        /// checks it before disposing.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Names are matched exactly with a case-sensitive string.Compare. Turntable, GuaGuaLe,
        /// LiquorExtra, GoldenClaw, FortuneBag, GrandPrix and Raffle all register
        /// JsInterTurntableObject and differ only in page folder. Inter.Turntable loads from the
        /// Turntable_New folder.
        /// </summary>
        public void LoadModule(string module)
        {
            try
            {
                // Clearing runs before the name is checked, so an unrecognized name still leaves
                // the page with no global object at all.
                base.Chromium.GlobalObject.Clear();
                if (string.Compare(module, "Inter.Entrance") == 0)
                {
                    base.Chromium.GlobalObject.Add("leubujdoOieex", new JsInterHomeObject(this));
                    base.LoadUrl("res://Web/Inter/Entrance/index.html" + Settings.Default.Language);
                }
                else if (string.Compare(module, "Inter.RedPackage") == 0)
                {
                    base.Chromium.GlobalObject.Add("leubujdoOieex", new JsInterRedObject(this));
                    base.LoadUrl("res://Web/Inter/RedPackage/index.html" + Settings.Default.Language);
                }
                else if (string.Compare(module, "Inter.Form") == 0)
                {
                    base.Chromium.GlobalObject.Add("leubujdoOieex", new JsInterFormObject(this));
                    base.LoadUrl("res://Web/Inter/Form/index.html" + Settings.Default.Language);
                }
                else if (string.Compare(module, "Inter.Plan") == 0)
                {
                    base.Chromium.GlobalObject.Add("leubujdoOieex", new JsInterPlanObject(this));
                    base.LoadUrl("res://Web/Inter/Plan/index.html" + Settings.Default.Language);
                }
                else if (string.Compare(module, "Inter.Turntable") == 0)
                {
                    base.Chromium.GlobalObject.Add("leubujdoOieex", new JsInterTurntableObject(this));
                    base.LoadUrl("res://Web/Inter/Turntable_New/index.html" + Settings.Default.Language);
                }
                else if (string.Compare(module, "Inter.GuaGuaLe") == 0)
                {
                    base.Chromium.GlobalObject.Add("leubujdoOieex", new JsInterTurntableObject(this));
                    base.LoadUrl("res://Web/Inter/GuaGuaLe/index.html" + Settings.Default.Language);
                }
                else if (string.Compare(module, "Inter.LiquorExtra") == 0)
                {
                    base.Chromium.GlobalObject.Add("leubujdoOieex", new JsInterTurntableObject(this));
                    base.LoadUrl("res://Web/Inter/LiquorExtra/index.html" + Settings.Default.Language);
                }
                else if (string.Compare(module, "Inter.GoldenClaw") == 0)
                {
                    base.Chromium.GlobalObject.Add("leubujdoOieex", new JsInterTurntableObject(this));
                    base.LoadUrl("res://Web/Inter/GoldenClaw/index.html" + Settings.Default.Language);
                }
                else if (string.Compare(module, "Inter.FortuneBag") == 0)
                {
                    base.Chromium.GlobalObject.Add("leubujdoOieex", new JsInterTurntableObject(this));
                    base.LoadUrl("res://Web/Inter/FortuneBag/index.html" + Settings.Default.Language);
                }
                else if (string.Compare(module, "Inter.GrandPrix") == 0)
                {
                    base.Chromium.GlobalObject.Add("leubujdoOieex", new JsInterTurntableObject(this));
                    base.LoadUrl("res://Web/Inter/GrandPrix/index.html" + Settings.Default.Language);
                }
                else
                {
                    if (string.Compare(module, "Inter.Raffle") != 0)
                    {
                        // Any name outside the list ends here with nothing loaded and nothing
                        // reported to the caller.
                        return;
                    }
                    base.Chromium.GlobalObject.Add("leubujdoOieex", new JsInterTurntableObject(this));
                    base.LoadUrl("res://Web/Inter/Raffle/index.html" + Settings.Default.Language);
                }
            }
            catch (Exception EX)
            {
                // Failures in registration or loading are only logged, never rethrown, so callers
                // cannot tell whether a module opened.
                LogHelper.Log("LoadModule:" + EX.ToString());
            }
        }

        /// <summary>
        /// Nothing is returned; the result is either a browser opening or a log entry.
        /// </summary>
        public void ApplyOpen(string data)
        {
            string url = null;
            try
            {
                // Four short codes are replaced by longer names and anything else passes through
                // unchanged; for example "mini" becomes "miniapp".
                if (string.Compare(data, "unini") == 0)
                {
                    data = "leju";
                }
                else if (string.Compare(data, "xiezixing") == 0)
                {
                    data = "xingzi";
                }
                else if (string.Compare(data, "h5") == 0)
                {
                    data = "h5client";
                }
                else if (string.Compare(data, "mini") == 0)
                {
                    data = "miniapp";
                }
                // The account parameters are joined to data before encoding, so the ampersands
                // become %26 and the whole string is the single client query value. With data "h5"
                // the encoded text is "h5client&aid=…&oname=…&client=win".
                data = data + "&aid=" + Config.AccountID + "&oname=" + Config.OperatorName + "&client=win";
                url = "https://interact.example/module/index?client=" + HttpUtility.UrlEncode(data);
                // When Version is anything but "1" the built address is discarded in favour of
                // GetDefaultUrl. The empty check below then skips opening if that returns null or
                // empty.
                if (string.Compare(UtilsCommon.Utils.Version, "1") != 0)
                {
                    url = UtilsCommon.Utils.GetDefaultUrl();
                }
                if (!string.IsNullOrEmpty(url))
                {
                    CheckData.OpenBrowser(url);
                }
            }
            catch (Exception EX)
            {
                LogHelper.Log("ApplyOpen:" + EX.ToString());
            }
        }

        private void LoadHandler_OnLoadEnd(object sender, CfxOnLoadEndEventArgs e)
        {
            try
            {
            }
            catch (Exception EX)
            {
                LogHelper.Log("frmERP_BeforeResourceLoadEvent:" + EX.ToString());
            }
        }

        /// <summary>
        /// The item is added only when AppGlobal.DevToolsEnabled allows it; its command later
        /// reaches WndProc as WM_SYSCOMMAND with IDM_DEVTOOLS.
        /// </summary>
        private void frmInteractive_Load(object sender, EventArgs e)
        {
            if (AppGlobal.DevToolsEnabled())
            {
                NativeMethods.AddDevToolsMenu(this);
            }
        }

        protected override void WndProc(ref Message m)
        {
            // The base handler runs first, so system commands behave as usual. The dev tools check
            // is extra and does not consume the message.
            base.WndProc(ref m);
            if (m.Msg == NativeMethods.WM_SYSCOMMAND && (int)m.WParam == NativeMethods.IDM_DEVTOOLS)
            {
                base.Chromium.ShowDevTools(null);
            }
        }

        /// <summary>
        /// Returns an empty string without sending anything when no token is available, which a
        /// caller cannot tell apart from an empty reply. The query carries the api name, account,
        /// operator, the current tick count and the token. The JSON body is sent compact and
        /// URL-encoded under the single data key, or as a null value when obj is null. act and file
        /// pass through to RequestCommon.HttpGet.
        /// </summary>
        public string Inter_Token_HttpRequest(string api, string act, JObject obj, string file = "")
        {
            TokenItem access_token_item = SettingCacheManager.GetIPlatformAccessToken(true);
            if (access_token_item == null)
                return "";
            Dictionary<string, string> postData = new Dictionary<string, string>();
            string url = "http://" + Config.IPlatformHost + "?api=" + api + "&aid=" + Config.AccountID + "&opeid=" + Config.OperatorID + "&timpstamp=" + DateTime.Now.Ticks + "&token=" + access_token_item.token;
            postData.Add("data", obj == null ? null : HttpUtility.UrlEncode(JsonConvert.SerializeObject(obj, Newtonsoft.Json.Formatting.None)));
            return RequestCommon.HttpGet(url, act, postData, file);
        }

        /// <summary>
        /// Follows the same pattern as Inter_Token_HttpRequest, but for the MP host. It takes its
        /// token from GetMPAccessToken, omits the api and operator parameters, and sends through
        /// RequestCommon.HttpGetData.
        /// </summary>
        public string WeChat_Token_HttpRequest(string act, JObject obj, string file = "")
        {
            TokenItem access_token_item = SettingCacheManager.GetMPAccessToken(true);
            if (access_token_item == null)
                return "";
            Dictionary<string, string> postData = new Dictionary<string, string>();
            string url = "http://" + Config.MPHost + "?aid=" + Config.AccountID + "&timpstamp=" + DateTime.Now.Ticks + "&token=" + access_token_item.token;
            postData.Add("data", obj == null ? null : HttpUtility.UrlEncode(JsonConvert.SerializeObject(obj, Newtonsoft.Json.Formatting.None)));
            return RequestCommon.HttpGetData(url, act, postData, file);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer setup: the form opens maximized and centred, keeps at least 1359 by 738 pixels,
        /// and wires Load to frmInteractive_Load, where the dev tools menu is added.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1344, 701);
            this.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.MinimumSize = new System.Drawing.Size(1359, 738);
            this.Name = "frmInteractive";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "frmInteractive";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Load += new System.EventHandler(this.frmInteractive_Load);
            this.ResumeLayout(false);
        }
    }
}
