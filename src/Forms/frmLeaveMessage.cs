using Chromium.Event;
using Chromium.WebBrowser;
using Net.HtmlUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.JSObjects;
using WCClient.Code.Models;
using WCClient.Properties;

namespace WCClient.Forms
{
    public class frmLeaveMessage : WinFormium
    {
        private System.ComponentModel.IContainer components = null;

        public frmLeaveMessage()
        {
            InitializeComponent();

            //注册页面对象
            this.GlobalObject.Add("jsLeaveMessageObject", new JsLeaveMessageObject(this));

            this.Chromium.ContextMenuHandler.OnBeforeContextMenu += (s, args) =>
            {
            };

            this.Chromium.ContextMenuHandler.OnContextMenuCommand += (s, args) =>
            {
                //右键菜单动作回调
            };

            this.DragHandler.OnDragEnter += (o, args) =>
            {
                // 禁止拖拽
                args.SetReturnValue(true);
            };

            this.Chromium.LifeSpanHandler.OnBeforePopup += Chromium_BeforePopup;

            this.RequestHandler.OnBeforeResourceLoad += Chromium_BeforeResourceLoad;

            // 加载页面完成
            this.LoadHandler.OnLoadEnd += Chromium_LoadEnd;
        }

        /// <summary>
        /// Any exception is logged and swallowed, so a failed external launch never reaches the
        /// browser.
        /// </summary>
        void Chromium_BeforePopup(object sender, CfxOnBeforePopupEventArgs args)
        {
            try
            {
                //禁止广告弹出
                args.SetReturnValue(true);

                //处理弹出链接，打开外部浏览器
                if (!string.IsNullOrEmpty(args.TargetUrl))
                    CheckData.OpenBrowser(args.TargetUrl);

            }
            catch (Exception ex)
            {
                LogHelper.Log("Chromium_BeforePopup发生异常:" + ex.ToString());
            }
        }
        void Chromium_BeforeResourceLoad(object sender, CfxOnBeforeResourceLoadEventArgs args)
        {
            try
            {

                if (args.Request.Url.StartsWith("http://localhost/"))
                {
                    if (!Chromium.WebResources.ContainsKey(args.Request.Url))
                    {
                        // ResolveCachePath returns null for paths that fall outside the folder.
                        // Those are skipped, as are files that do not exist.
                        var fullPath = ResolveCachePath(Config.CacheVoiceDir, args.Request.Url.Replace("http://localhost/", ""));
                        if (fullPath != null && System.IO.File.Exists(fullPath))
                        {
                            var resource = Chromium.GetLocalFile(fullPath);
                            if (resource != null)
                            {
                                Chromium.WebResources.Add(args.Request.Url, resource);
                            }
                        }
                    }
                }
                // The voice folder is tried first. If that lookup already added the URL, the
                // ContainsKey check below skips the video folder, so a voice file wins when both
                // folders hold the same name.
                if (args.Request.Url.StartsWith("http://localhost/"))
                {
                    if (!Chromium.WebResources.ContainsKey(args.Request.Url))
                    {
                        var fullPath = ResolveCachePath(Config.CacheVideoDir, args.Request.Url.Replace("http://localhost/", ""));
                        if (fullPath != null && System.IO.File.Exists(fullPath))
                        {
                            var resource = Chromium.GetLocalFile(fullPath);
                            if (resource != null)
                            {
                                Chromium.WebResources.Add(args.Request.Url, resource);
                            }
                        }

                    }
                }

                // The request continues whether or not a local file was mapped. This call sits
                // inside the try, so it is not reached if an earlier step throws.
                args.Callback.Continue(true);

            }
            catch (Exception ex)
            {
                LogHelper.Log("Chromium_BeforeResourceLoad发生异常:" + ex.ToString());
            }
        }
        /// <summary>
        /// Returns the absolute path of relativePath under baseDir, or null if it resolves
        /// elsewhere. An empty baseDir means the current directory. GetFullPath collapses "..", so
        /// base C:\cache with "..\x.txt" gives C:\x.txt, and null is returned.
        /// </summary>
        private static string ResolveCachePath(string baseDir, string relativePath)
        {
            var basePath = System.IO.Path.GetFullPath(string.IsNullOrEmpty(baseDir) ? "." : baseDir);
            var fullPath = System.IO.Path.GetFullPath(System.IO.Path.Combine(basePath, relativePath));
            // Adding the trailing separator keeps a sibling such as C:\cache2\x from passing the
            // prefix test for C:\cache. The comparison ignores case.
            if (!basePath.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
                basePath += System.IO.Path.DirectorySeparatorChar;
            if (!fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
                return null;
            return fullPath;
        }
        void Chromium_LoadEnd(object sender, CfxOnLoadEndEventArgs args)
        {
            try
            {
                // Runs on every load end event, so the page receives its data again each time
                // content finishes loading.
                onInitPageInfo();
            }
            catch (Exception ex)
            {
                LogHelper.Log("Chromium_LoadEnd发生异常:" + ex.ToString());
            }
        }


        private void frmLeaveMessage_Load(object sender, EventArgs e)
        {
            // The hot key is registered only when dev tools are enabled. Its message is handled in
            // WndProc.
            if (AppGlobal.DevToolsEnabled())
                WinAPI.RegisterDevToolsHotKey(this);
        }

        /// <summary>
        /// 	传递初始化信息给网页端
        /// </summary>
        private void onInitPageInfo()
        {
            // The cache key joins the settings prefix with the supplier cache type's integer
            // value.
            List<DictionaryItem> supplyers = SettingCacheManager.GetCacheList<DictionaryItem>(SettingCacheManager.KEY_SETTING + (int)SETTING_CACHE_TYPE.WECHAT_TALK_SUPPLIER, "");

            JObject res = new JObject();

            res.Add("Avatar", Config.Avatar);

            res.Add("operatorName", Config.OperatorName);
            var roleItem = OperatorCacheManager.GetCacheModel<RoleItem>(OperatorCacheManager.KEY_ROLE + Config.RoleID, "");
            // A role missing from the cache sends an empty permission string instead of failing.
            res.Add("permission", roleItem == null ? "" : PermissionHelper.GetOperatorPermissionString(roleItem.permission));
            //接口地址配置
            res.Add("serverHost", Config.ServerURL);

            res.Add("microhost", Config.MPHost);

            res.Add("uploadURL", Config.UploadURL);
            res.Add("avatarURL", Config.AvatarURL);
            res.Add("faceURL", Config.FaceURL);

            res.Add("weChatHost", Config.WeChatHost);

            res.Add("groupId", Config.GroupID);
            res.Add("accountId", Config.AccountID);

            res.Add("operatorID", Config.OperatorID);
            var operators = OperatorCacheManager.GetOperators();
            // A null operator list is sent as JSON null.
            res.Add("operators", operators == null ? null : JToken.FromObject(operators));
            res.Add("appTitle", AppInfo.AppTitle);
            res.Add("customerFieldsName", Config.CustomerFieldsName);

            res.Add("customerVisibleFields", Config.CustomerVisibleFields);

            res.Add("supplyers", JToken.FromObject(supplyers));

            // The compact JSON is a valid script literal, so it is passed directly as the
            // argument. The page must define setData before this runs.
            ExecuteJavascript("setData(" + JsonConvert.SerializeObject(res, Formatting.None) + ")");

        }

        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);

            // Developer tools open only on the dev-tools hot key message, after normal processing.
            if (m.Msg == WinAPI.DevToolsMessage && m.WParam.ToInt32() == WinAPI.DevToolsKey)
            {
                Chromium.ShowDevTools();
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Releases designer components before base disposal.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The window opens maximized and centered, and cannot shrink below 772 by 648.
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
