using Chromium.Event;
using Net.HtmlUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Windows.Forms;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.JSObjects;

namespace WCClient.Forms
{
    /// <summary>
    /// 云任务(群发任务)窗口
    /// </summary>
    public partial class frmCloudTask : WinFormium
    {
        private System.ComponentModel.IContainer components = null;

        public frmCloudTask()
        {
            InitializeComponent();
            this.Icon = AppInfo.GetIcon();
            this.LoadHandler.OnLoadEnd += Chromium_LoadEnd;
            this.GlobalObject.Add("jsMPCloudTaskObject", new JsMPCloudTaskObject(this));
            // Returning true cancels the drag, so nothing dragged onto the page is taken.
            this.DragHandler.OnDragEnter += (s, args) => args.SetReturnValue(true);
        }

        private void frmCloudTask_Load(object sender, EventArgs e)
        {
            if (AppGlobal.DevToolsEnabled())
                SystemMenuHelper.AddDevToolsMenu(this);
        }

        /// <summary>
        /// 页面初始化
        /// </summary>
        private void Chromium_LoadEnd(object sender, CfxOnLoadEndEventArgs e)
        {
            try
            {
                if (!e.Frame.IsMain)
                    return;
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
                appGlobal.Add("permission", PermissionHelper.GetAccountPermissionString(Config.AccountPermission));
                ExecuteJavascript("AppGlobal = JSON.parse(" + JsonConvert.ToString(JsonConvert.SerializeObject(appGlobal, Formatting.None)) + ");");
            }
            catch (Exception ex)
            {
                LogHelper.Log("frmCloudTask.Chromium_LoadEnd:" + ex.ToString());
            }
        }

        protected override void WndProc(ref Message m)
        {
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
            this.MinimumSize = new System.Drawing.Size(1024, 622);
            this.Name = "frmCloudTask";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "frmCloudTask";
            this.Load += new System.EventHandler(this.frmCloudTask_Load);
            this.ResumeLayout(false);
        }
    }
}
