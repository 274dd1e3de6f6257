/*
 * Hosts a Chromium page in a WinForms window and wires the browser's events in the constructor.
 * Popups are cancelled and their target URLs are passed to CheckData.OpenBrowser. Resource
 * requests under two fixed URL prefixes are matched to files in the voice and video cache folders
 * and registered in WebResources under the request URL. When a load ends, the form gathers
 * configuration and cached data into one JSON object and hands it to the page's initGlobelObject
 * function. A custom window message or a context-menu item opens the developer tools.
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
using System.IO;
using System.Web;
using System.Windows.Forms;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.Models;

namespace WCClient.Forms
{
    public partial class frmLeaveMessage : WinFormium
    {
        public frmLeaveMessage()
        {
            this.InitializeComponent();

            // In CEF a true return from drag-enter cancels the drag, so anything dropped onto the
            // page is refused.
            this.DragHandler.OnDragEnter += (s, args) => args.SetReturnValue(true);

            this.Chromium.LifeSpanHandler.OnBeforePopup += new CfxOnBeforePopupEventHandler((s, e) =>
            {
                try
                {
                    // A true return cancels the popup in CEF, so no popup window is created here;
                    // an empty target URL is simply dropped.
                    e.SetReturnValue(true);
                    if (!string.IsNullOrEmpty(e.TargetUrl))
                        CheckData.OpenBrowser(e.TargetUrl);
                }
                catch (Exception ex)
                {
                    LogHelper.Log("OnBeforePopup error:" + ex.ToString());
                }

            });

            this.Chromium.ContextMenuHandler.OnBeforeContextMenu += delegate(object sender, CfxOnBeforeContextMenuEventArgs args)
            {
                // When DevToolsEnabled returns true, the default menu is left as it is.
                if (AppGlobal.DevToolsEnabled())
                    return;

                args.Model.BeginUpdate();
                // Removes the print, find, view-source, reload and stop entries, then appends one
                // item whose id is the cast WebBrowserMenuID value that OnContextMenuCommand
                // matches below.
                foreach (CfxMenuId id in new CfxMenuId[] { CfxMenuId.Print, CfxMenuId.Find, CfxMenuId.ViewSource, CfxMenuId.Reload, CfxMenuId.ReloadNoCache, CfxMenuId.StopLoad })
                    args.Model.Remove(id);

                args.Model.AddItem((CfxMenuId)WebBrowserMenuID.MENU_ID_OPEN_DEV_TOOLS, "检查");
                args.Model.EndUpdate();
            };
            this.Chromium.ContextMenuHandler.OnContextMenuCommand += delegate(object sender, CfxOnContextMenuCommandEventArgs args)
            {
                switch (args.CommandId)
                {
                    // Only the appended item is acted on; every other command reaches default and
                    // does nothing here.
                    case (CfxMenuId)WebBrowserMenuID.MENU_ID_OPEN_DEV_TOOLS:
                        this.Chromium.ShowDevTools();
                        break;
                    default:
                        break;
                }
            };

            this.RequestHandler.OnBeforeResourceLoad += new CfxOnBeforeResourceLoadEventHandler((s, e) =>
            {
                try
                {
                    // For a matching request, the part of the URL after the prefix is appended to
                    // Config.CacheVoiceDir; for example, a remainder of "a/b.woff" gives
                    // CacheVoiceDir combined with "a/b.woff".
                    bool bRes = e.Request.Url.StartsWith("https://res.wx.qq.com/t/wx_fed/microapp_operation/res/lib/iconfont/");
                    string strLocalFile;
                    if (bRes)
                    {
                        // WebResources is keyed by request URL, so this check skips the disk
                        // lookup for URLs already mapped and avoids adding a duplicate key.
                        if (!this.Chromium.WebResources.ContainsKey(e.Request.Url))
                        {
                            strLocalFile = Path.Combine(Config.CacheVoiceDir, e.Request.Url.Replace("https://res.wx.qq.com/t/wx_fed/microapp_operation/res/lib/iconfont/", ""));
                            // IsUnderDir rejects remainders containing ".." segments that resolve
                            // outside the cache folder; a missing file leaves nothing registered.
                            if (File.Exists(strLocalFile) && IsUnderDir(Config.CacheVoiceDir, strLocalFile))
                            {
                                WebResource resource = this.Chromium.GetLocalFile(Path.Combine(Config.CacheVoiceDir, strLocalFile));
                                if (resource != null)
                                    this.Chromium.WebResources.Add(e.Request.Url, resource);
                            }
                        }
                    }

                    // The !bRes test keeps the two prefixes exclusive; requests under this prefix
                    // are looked up in Config.CacheVideoDir.
                    bool mp3 = !bRes && e.Request.Url.StartsWith("https://u.wpn.qq.com/t/wx_fed/microapp_operation/audio/");
                    string strLocalFile2;
                    if (mp3)
                    {
                        if (!this.Chromium.WebResources.ContainsKey(e.Request.Url))
                        {
                            strLocalFile2 = Path.Combine(Config.CacheVideoDir, e.Request.Url.Replace("https://u.wpn.qq.com/t/wx_fed/microapp_operation/audio/", ""));
                            if (File.Exists(strLocalFile2) && IsUnderDir(Config.CacheVideoDir, strLocalFile2))
                            {
                                WebResource resource = this.Chromium.GetLocalFile(Path.Combine(Config.CacheVideoDir, strLocalFile2));
                                if (resource != null)
                                    this.Chromium.WebResources.Add(e.Request.Url, resource);
                            }
                        }
                    }

                    // Reached on every path that does not throw, whether or not a local file was
                    // registered.
                    e.Callback.Continue(true);
                    return;
                }
                catch (Exception ex)
                {
                    LogHelper.Log("OnBeforeResourceLoad error:" + ex.ToString());
                }
            });
            this.LoadHandler.OnLoadEnd += delegate
            {
                try
                {
                    // Runs each time a load ends, so the page's global object is sent again after
                    // every load.
                    InitGlobelObject();
                }
                catch (Exception ex)
                {
                    LogHelper.Log("OnLoadEnd error:" + ex.ToString());
                }
            };
        }

        //全局object
        private void InitGlobelObject()
        {
            // Builds a flat object of session and configuration values that becomes a JavaScript
            // object literal in the call below.
            JObject obj = new JObject();
            obj.Add("appTitle", RuntimeContextProvider.AppTitle);
            obj.Add("accountID", Config.AccountID);
            obj.Add("operatorID", Config.OperatorID);
            obj.Add("operatorName", Config.OperatorName);
            obj.Add("groupID", Config.GroupID);
            obj.Add("qrcodeRequestURL", Config.ServerURL);
            obj.Add("uploadURL", Config.UploadURL);
            obj.Add("faceURL", Config.FaceURL);
            obj.Add("avatarURL", Config.AvatarURL);
            obj.Add("avatar", Config.Avatar);
            obj.Add("MPHost", Config.MPHost);
            obj.Add("WeChatHost", Config.WeChatHost);

            // The cache key is the enum name followed by Config.RoleID; if no role is cached,
            // userPermission is an empty string.
            RoleItem role = OperatorCacheManager.GetCacheModel<RoleItem>(BigDataAPI.EntityID.role.ToString() + Config.RoleID, "");
            obj.Add("userPermission", role == null ? "" : PermissionHelper.GetOperatorPermissionString(role.permission));

            obj.Add("customerFieldsName", Config.CustomerFieldsName);
            obj.Add("customerVisibleFields", Config.CustomerVisibleFields);

            List<DictionaryItem> items = SettingCacheManager.GetCacheList<DictionaryItem>(BigDataAPI.SearchEntityID.dictionary.ToString(), "");
            obj.Add("DictionaryList", JToken.FromObject(items));

            List<SimpleOperatorItem> operators = OperatorCacheManager.GetOperators();
            // If no operator list is cached, OperatorList is sent as JSON null.
            obj.Add("OperatorList", operators == null ? null : JToken.FromObject(operators));

            // The window.initGlobelObject guard makes the call do nothing on pages that do not
            // define the function.
            this.ExecuteJavascript("window.initGlobelObject && initGlobelObject(" + JsonConvert.SerializeObject(obj, Formatting.None) + ")");
        }

        /// <summary>
        /// The trailing separator stops a sibling folder such as "cache2" from matching "cache",
        /// and the comparison ignores case; for example, dir C:\cache with file C:\cache\..\x.mp3
        /// resolves to C:\x.mp3, which does not start with C:\cache\, so the result is false.
        /// </summary>
        private static bool IsUnderDir(string dir, string file)
        {
            string root = Path.GetFullPath(dir).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(file).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Default message handling runs first; after it, only WM_SHOWME with a WParam of
        /// WP_SHOW_DEVTOOLS opens the developer tools.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
            if (m.Msg == Global.WM_SHOWME && (int)m.WParam == Global.WP_SHOW_DEVTOOLS)
                this.Chromium.ShowDevTools();
        }
        /// <summary>
        /// Disposes the designer component container before the base form's own cleanup.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets up a centred window that opens maximized with a 772 by 648 minimum size, and hooks
        /// Form1_Load.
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
            this.Load += new EventHandler(this.Form1_Load);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// The form registers with Global only when DevToolsEnabled returns true.
        /// </summary>
        private void Form1_Load(object sender, EventArgs e)
        {
            if (AppGlobal.DevToolsEnabled())
                Global.RegisterForm(this);
        }
    }
}
