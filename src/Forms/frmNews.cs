/*
 * Hosts a Chromium page in a WinFormium window and feeds it the client's login and host settings.
 * The constructor wires load-end, popup and resource-load handlers and exposes a jsNewsObject to
 * page script. Each time a load ends, OutputObject builds a JSON object of account, operator, host
 * and permission values and passes it to the page's PostMessage function. Popups are cancelled and
 * their target URL is handed to CheckData.OpenBrowser instead.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using WCClient.Code.Common;
using WCClient.Code;
using WCClient.Code.Models;
using Newtonsoft.Json.Linq;
using Chromium.Event;
using Net.HtmlUI;
using Newtonsoft.Json;
using WCClient.Code.JSObjects;

namespace WCClient.Forms
{
    public partial class frmNews : WinFormium
    {
        private System.ComponentModel.IContainer components = null;

        public frmNews()
        {
            InitializeComponent();
            this.LoadHandler.OnLoadEnd += Chromium_OnLoadEnd;
            this.Chromium.LifeSpanHandler.OnBeforePopup += Chromium_OnBeforePopup;
            this.RequestHandler.OnBeforeResourceLoad += Chromium_OnBeforeResourceLoad;
            // Registered in the constructor, before any page loads, so page script can reach it
            // under the name jsNewsObject.
            this.GlobalObject.Add("jsNewsObject", new JsNewsObject(this));
        }

        /// <summary>
        /// 控件初始化事件
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(frmNews));
            this.SuspendLayout();
            // 
            // frmNews
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoValidate = System.Windows.Forms.AutoValidate.EnablePreventFocusChange;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmNews";
            this.Load += new System.EventHandler(this.frmNews_Load);
            this.ResumeLayout(false);

        }
        /// <summary>
        /// 释放资源
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// 窗体过程处理(双击标题栏时打开开发者工具)
        /// </summary>
        /// <param name="m"></param>
        protected override void WndProc(ref Message m)
        {
            // The message goes to the base first, so default window handling still runs before the
            // caption double-click check.
            base.WndProc(ref m);
            if (m.Msg == NativeMethods.WM_LBUTTONDBLCLK && ((int)m.WParam == NativeMethods.HTCAPTION))
            {
                Chromium.ShowDevTools();
            }
        }

        private void Chromium_OnLoadEnd(object sender, Chromium.Event.CfxOnLoadEndEventArgs e)
        {
            try
            {
                // OutputObject can throw while reading cached settings. The exception is logged
                // here so it does not escape the Chromium event.
                OutputObject();
            }
            catch (Exception ex)
            {
                LogHelper.Log("frmNews.Chromium_OnLoadEnd " + ex.ToString());
            }
        }

        private void Chromium_OnBeforePopup(object sender, Chromium.Event.CfxOnBeforePopupEventArgs e)
        {
            try
            {
                // Returning true cancels the Chromium popup, so no second browser window opens. An
                // empty target URL is cancelled with nothing opened.
                e.SetReturnValue(true);
                if (!string.IsNullOrEmpty(e.TargetUrl))
                {
                    CheckData.OpenBrowser(e.TargetUrl);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("frmNews.Chromium_OnBeforePopup " + ex.ToString());
            }
        }

        /// <summary>
        /// 输出跳转功能所需要的参数
        /// </summary>
        private void OutputObject()
        {
            JObject jObject = new JObject();
            jObject.Add("NickName", AppInfo.AppTitle);
            jObject.Add("AccountID", Config.AccountID);
            jObject.Add("OperatorId", Config.OperatorID);
            jObject.Add("UserName", Config.OperatorName);
            jObject.Add("GroupID", Config.GroupID);
            jObject.Add("ServerURL", Config.ServerURL);
            jObject.Add("UploadURL", Config.UploadURL);
            jObject.Add("FaceURL", Config.FaceURL);
            jObject.Add("AvatarURL", Config.AvatarURL);
            jObject.Add("UserHead", Config.Avatar);
            jObject.Add("MPHost", Config.MPHost);
            jObject.Add("WebHost", Config.WeChatHost);

            // The cache key is "R" plus the role ID. For example, role 3 gives "R3".
            RoleItem role = OperatorCacheManager.GetCacheModel<RoleItem>($"R{Config.RoleID}", "");

            // The "RoleID" key carries the role's permission string, not the ID. When no role is
            // cached, the page receives an empty string.
            jObject.Add("RoleID", role == null ? "" : PermissionHelper.GetOperatorPermissionString(role.permission));

            string json = JsonConvert.SerializeObject(jObject, Newtonsoft.Json.Formatting.None);
            // Formatting.None yields one-line JSON that is inlined as the argument. The
            // script-side try/catch keeps a page without PostMessage from raising an error.
            ExecuteJavascript("try{PostMessage(" + json + ")}catch(err){}");
        }

        /// <summary>
        /// 资源加载事件(主要处理不能跨域的问题)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Chromium_OnBeforeResourceLoad(object sender, Chromium.Event.CfxOnBeforeResourceLoadEventArgs e)
        {
            try
            {
                // Continue(true) lets every request proceed unchanged.
                e.Callback.Continue(true);
            }
            catch (Exception ex)
            {
                LogHelper.Log("frmNews.Chromium_OnBeforeResourceLoad " + ex.ToString());
            }
        }

        private void frmNews_Load(object sender, EventArgs e)
        {
            // Developer tools are enabled only when AppGlobal.DevToolsEnabled returns true.
            if (AppGlobal.DevToolsEnabled())
            {
                NativeMethods.EnableDevTools(this);
            }
        }

    }
}
