/*
 * Hosts a Chromium-based HTML form and bridges it to the desktop. Popups are cancelled in the
 * browser and their URLs are passed to CheckData.OpenBrowser. Requests under the upload and face
 * URL prefixes are mapped to files in local cache folders. Each time a load ends, a Global
 * JavaScript object is built from configuration and cache data and injected into the page. A
 * system menu entry, added on load when dev tools are enabled, is caught in WndProc to open the
 * developer tools.
 */
using Chromium;
using Chromium.Event;
using Chromium.WebBrowser;
using Net.HtmlUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Configuration;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.Models;

namespace WCClient.Forms
{
    public partial class frmLeaveMessage : WinFormium
    {


        private void Chromium_OnBeforePopup(object sender, CfxOnBeforePopupEventArgs args)
        {
            try
            {
                // Returning true cancels the popup inside the browser. The target URL is opened
                // through CheckData.OpenBrowser instead.
                args.SetReturnValue(true);

                var targetUrl = args.TargetUrl;

                if (!string.IsNullOrEmpty(targetUrl))
                {
                    CheckData.OpenBrowser(targetUrl);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("Chromium_OnBeforePopup" + ex.ToString());
            }
        }

        private void Chromium_OnBeforeResourceLoad(object sender, CfxOnBeforeResourceLoadEventArgs args)
        {
            try
            {
                var isUploadImage = args.Request.Url.StartsWith(Config.UploadURL);
                if (isUploadImage)
                {
                    // URLs already in WebResources are skipped, so each URL is registered only
                    // once.
                    if (!Chromium.WebResources.ContainsKey(args.Request.Url))
                    {
                        // The prefix is stripped to form a relative key. For example, UploadURL
                        // followed by "a/b.png" becomes "a/b.png", which is then combined with
                        // CacheVoiceDir.
                        var uploadLocalFileKey = args.Request.Url.Replace(Config.UploadURL, "");

                        var uploadLocalFilePath = Path.Combine(Config.CacheVoiceDir, uploadLocalFileKey);
                        // The file is served only if the combined path stays inside the cache
                        // folder and exists, so a key such as "../x" is ignored.
                        if (IsWithinFolder(Config.CacheVoiceDir, uploadLocalFilePath) && File.Exists(uploadLocalFilePath))
                        {
                            var file = Chromium.GetLocalFile(Path.Combine(Config.CacheVoiceDir, uploadLocalFilePath));
                            if (file != null)
                            {
                                Chromium.WebResources.Add(args.Request.Url, file);
                            }
                        }
                    }
                }
                // The isUploadImage test makes the two prefixes exclusive. Face requests resolve
                // against CacheVideoDir.
                var isFaceURL = !isUploadImage && args.Request.Url.StartsWith(Config.FaceURL);
                if (isFaceURL)
                {
                    if (!Chromium.WebResources.ContainsKey(args.Request.Url))
                    {
                        var faceKey = args.Request.Url.Replace(Config.FaceURL, "");

                        var faceLocalFilePath = Path.Combine(Config.CacheVideoDir, faceKey);
                        if (IsWithinFolder(Config.CacheVideoDir, faceLocalFilePath) && File.Exists(faceLocalFilePath))
                        {
                            var file = Chromium.GetLocalFile(Path.Combine(Config.CacheVideoDir, faceLocalFilePath));
                            if (file != null)
                            {
                                Chromium.WebResources.Add(args.Request.Url, file);
                            }
                        }
                    }
                }
                // The request always continues, whether or not a local file was registered for it.
                args.Callback.Continue(true);
            }
            catch (Exception ex)
            {
                LogHelper.Log("Chromium_OnBeforeResourceLoad" + ex.ToString());
            }
        }

        /// <summary>
        /// Both paths are normalised with GetFullPath before comparing. A trailing separator is
        /// added to the base, so "C:\cache" does not match "C:\cache2\x". An empty base means the
        /// current directory, with the path resolved relative to it. Any exception, such as one
        /// from invalid path characters, returns false.
        /// </summary>
        private static bool IsWithinFolder(string baseDir, string path)
        {
            try
            {
                var basePath = Path.GetFullPath(string.IsNullOrEmpty(baseDir) ? "." : baseDir);
                if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
                {
                    basePath += Path.DirectorySeparatorChar;
                }
                var fullPath = Path.GetFullPath(string.IsNullOrEmpty(baseDir) ? Path.Combine(".", path) : path);
                return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                return false;
            }
        }

        private void InitGlobalObject()
        {
            // A dynamic JObject turns each assigned property into a JSON field of the same name.
            dynamic globalObject = new JObject();
            globalObject.AppTitle = Code.Common.AppInfo.AppTitle;
            globalObject.AccountID = Config.AccountID;
            globalObject.OperatorID = Config.OperatorID;
            globalObject.OperatorName = Config.OperatorName;
            globalObject.GroupID = Config.GroupID;
            globalObject.ServerURL = Config.ServerURL;
            globalObject.UploadURL = Config.UploadURL;
            globalObject.FaceURL = Config.FaceURL;
            globalObject.AvatarURL = Config.AvatarURL;
            globalObject.Avatar = Config.Avatar;
            globalObject.MPHost = Config.MPHost;
            globalObject.WeChatHost = Config.WeChatHost;
            var role = OperatorCacheManager.GetCacheModel<RoleItem>($"Role.{Config.RoleID}", "");
            // Permission is an empty string when no role is cached for the configured RoleID.
            globalObject.Permission = role == null ? "" : PermissionHelper.GetOperatorPermissionString(role.permission);
            globalObject.CustomerFieldsName = Config.CustomerFieldsName;
            globalObject.CustomerVisibleFields = Config.CustomerVisibleFields;
            globalObject.CustomerFields = JToken.FromObject(SettingCacheManager.GetCacheList<DictionaryItem>($"Setting.{(int)SettingCategory.CustomerFields}", ""));

            var operators = OperatorCacheManager.GetOperators();
            // A missing operator list is serialised as JSON null rather than an empty array.
            globalObject.Operators = operators == null ? null : JToken.FromObject(operators);
            // Assigns the page-level variable Global as compact JSON. Page scripts read
            // configuration from this variable.
            this.ExecuteJavascript($"Global={JsonConvert.SerializeObject(globalObject, Formatting.None)};");
        }

        private void Chromium_OnLoadEnd(object sender, CfxOnLoadEndEventArgs args)
        {
            try
            {
                // Runs every time a load ends, so Global is set again after each page load. Errors
                // are logged rather than propagated.
                InitGlobalObject();
            }
            catch (Exception ex)
            {
                LogHelper.Log("Chromium_OnLoadEnd" + ex.ToString());
            }
        }

        private void frmLeaveMessage_Load(object sender, EventArgs e)
        {
            // The dev tools menu item is added only when AppGlobal.DevToolsEnabled allows it.
            if (AppGlobal.DevToolsEnabled())
            {
                SystemMenuHelper.AddDevToolsMenu(this);
            }
        }

        protected override void WndProc(ref Message m)
        {
            // The base handler processes the message first. After that, the custom system menu ID
            // is checked to open the developer tools.
            base.WndProc(ref m);

            if (m.Msg == SystemMenuHelper.WM_SYSCOMMAND)
            {
                if ((int)m.WParam == SystemMenuHelper.IDM_DEVTOOLS)
                {
                    Chromium.ShowDevTools();
                }
            }
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Sets up the form to start maximized with a minimum size of 772 by 648. It also wires the
        /// Load event to frmLeaveMessage_Load.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            //
            // frmLeaveMessage
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1008, 729);
            this.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.MinimumSize = new System.Drawing.Size(772, 648);
            this.Name = "frmLeaveMessage";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "frmLeaveMessage";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Load += new System.EventHandler(this.frmLeaveMessage_Load);
            this.ResumeLayout(false);

        }
    }
}
