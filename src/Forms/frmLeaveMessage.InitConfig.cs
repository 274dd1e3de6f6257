/*
 * Hosts the leave-message page in an embedded Chromium browser. Popups are cancelled and their URL
 * is handed to CheckData.OpenBrowser, and requests to the wcvoice and wcvideo pseudo-hosts are
 * served from local cache directories. When a page finishes loading, the operator and server
 * settings are pushed into the page script as one JSON object. A cached file is registered in
 * Chromium.WebResources keyed by its request URL, so once found it is not looked up on disk again.
 * If DevTools are enabled, loading the form registers a hotkey, and WndProc then opens DevTools on
 * an F12 key-down.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Net.HtmlUI;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.Models;
using WCClient.Properties;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Management;
namespace WCClient.Forms
{
    public partial class frmLeaveMessage : WinFormium
    {
        private void Chromium_OnBeforePopup(object sender, Chromium.Event.CfxOnBeforePopupEventArgs args)
        {
            try
            {
                // Returning true from the before-popup handler cancels the popup window in CEF, so
                // no second Chromium window is ever created from this page.
                args.SetReturnValue(true);
                bool bSucesse = !string.IsNullOrEmpty(args.TargetUrl);
                if (bSucesse)
                {
                    CheckData.OpenBrowser(args.TargetUrl);
                }
            }
            catch(Exception ex)
            {
                LogHelper.Log("Chromium_OnBeforeContextMenu:" + ex.ToString());
            }
        }
        private void Chromium_OnBeforeResourceLoad(object sender, Chromium.Event.CfxOnBeforeResourceLoadEventArgs e)
        {
            try
            {
                bool bVoicePath = e.Request.Url.StartsWith(@"http://wcvoice");
                if (bVoicePath)
                {
                    if (!Chromium.WebResources.ContainsKey(e.Request.Url))
                    {
                        string file_path = GetCacheFilePath(Config.CacheVoiceDir, e.Request.Url.Replace(@"http://wcvoice", ""));
                        // A null path means the request resolved outside the cache directory; a
                        // missing file leaves the request unregistered, so it is tried again on
                        // the next request.
                        if (file_path != null && File.Exists(file_path))
                        {
                            var resource = Chromium.GetLocalFile(file_path);
                            if (resource != null)
                            {
                                Chromium.WebResources.Add(e.Request.Url, resource);
                            }
                        }
                    }
                }
                else
                {
                    bool bVideoPath = e.Request.Url.StartsWith(@"http://wcvideo");
                    if(bVideoPath)
                    {
                        if (!Chromium.WebResources.ContainsKey(e.Request.Url))
                        {
                            // Same lookup as the voice branch, but rooted at CacheVideoDir.
                            string file_path = GetCacheFilePath(Config.CacheVideoDir, e.Request.Url.Replace(@"http://wcvideo", ""));
                            if (file_path != null && File.Exists(file_path))
                            {
                                var resource = Chromium.GetLocalFile(file_path);
                                if (resource != null)
                                {
                                    Chromium.WebResources.Add(e.Request.Url, resource);
                                }
                            }
                        }
                    }
                }
                e.Callback.Continue(true);
            }
            catch (Exception ex)
            {
                LogHelper.Log("Chromium_OnBeforeResourceLoad:" + ex.ToString());
            }
        }
        /// <summary>
        /// Resolves relativePath under baseDir, or under the current directory when baseDir is
        /// empty, and returns the full path only if it stays inside that root. Otherwise it returns
        /// null. For example, with root "C:\cache\voice" and relative "/../x", the leading slash is
        /// trimmed and "..\x" resolves to "C:\cache\x", which fails the prefix test and yields
        /// null.
        /// </summary>
        private static string GetCacheFilePath(string baseDir, string relativePath)
        {
            string root = Path.GetFullPath(string.IsNullOrEmpty(baseDir) ? "." : baseDir);
            string full = Path.GetFullPath(Path.Combine(root, relativePath.TrimStart('/', '\\')));
            // The trailing separator keeps a sibling such as "C:\cache\voice2" from matching the
            // root "C:\cache\voice".
            string prefix = root.EndsWith(Path.DirectorySeparatorChar.ToString()) ? root : root + Path.DirectorySeparatorChar;
            return full.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) ? full : null;
        }
        private void BindInitConfig()
        {
            JObject jInitConfig = new JObject();
            jInitConfig.Add(@"AppTitle", Code.Common.AppInfo.AppTitle);
            jInitConfig.Add(@"AccountID", Config.AccountID);
            jInitConfig.Add(@"OperatorID", Config.OperatorID);
            jInitConfig.Add(@"LoginName", Config.OperatorName);
            jInitConfig.Add(@"GroupID", Config.GroupID);
            jInitConfig.Add(@"ServerURL", Config.ServerURL);
            jInitConfig.Add(@"UploadURL", Config.UploadURL);
            jInitConfig.Add(@"FaceURL", Config.FaceURL);
            jInitConfig.Add(@"AvatarURL", Config.AvatarURL);
            jInitConfig.Add(@"Avatar", Config.Avatar);
            jInitConfig.Add(@"MPHost", Config.MPHost);
            jInitConfig.Add(@"WeChatHost", Config.WeChatHost);
            // If the role is not found in the cache, PermissionName is sent as an empty string
            // rather than failing.
            var role_item = OperatorCacheManager.GetCacheModel<RoleItem>("RoleID" + Config.RoleID, "");
            jInitConfig.Add(@"PermissionName", role_item == null ? "" : PermissionHelper.GetOperatorPermissionString(role_item.permission));
            jInitConfig.Add(@"CustomerPubFieldsName", Config.CustomerFieldsName);
            jInitConfig.Add(@"CustomerVisibleFields", Config.CustomerVisibleFields);
            var list_staff = SettingCacheManager.GetCacheList<DictionaryItem>("dict" + 4, "");
            jInitConfig.Add(@"CustomerStaffStatusList", JToken.FromObject(list_staff));
            // The object is serialized without indentation into a single call, so the loaded page
            // must define a global BindInitConfig function to receive it.
            this.ExecuteJavascript("BindInitConfig(" + JsonConvert.SerializeObject(jInitConfig, Formatting.None) + ");");
        }
        private void Chromium_OnLoadEnd(object sender, Chromium.Event.CfxOnLoadEndEventArgs e)
        {
            try
            {
                // Runs each time a load ends, so a reloaded page receives the settings again.
                BindInitConfig();
            }
            catch (Exception ex)
            {
                LogHelper.Log("Chromium_OnLoadEnd:" + ex.ToString());
            }
        }
        private void frmLeaveMessage_Load(object sender, EventArgs e)
        {
            bool bSucesse = AppGlobal.DevToolsEnabled();
            if (bSucesse)
            {
                WindowMessages.KeyCodes.RegisterDevToolsHotKey(this);
            }
        }

        protected override void WndProc(ref Message m)
        {
            // The base handler runs first, so normal message processing is unchanged and the F12
            // check only adds DevTools on top of it.
            base.WndProc(ref m);
            bool isSuccess = m.Msg == WindowMessages.KeyCodes.KeyDownMessage
                && (int)m.WParam == WindowMessages.KeyCodes.F12Key;
            if (isSuccess)
            {
                Chromium.ShowDevTools(null);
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
    }
}
