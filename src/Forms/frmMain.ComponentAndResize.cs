/*
 * Builds, shows and tears down the main form: it resolves per-user profile data for chat sessions,
 * remembers the window state, passes sync state to the UI thread and wires up the tray menu,
 * timers and form events. HideVistorMsg checks the settings cache for a UserTag first and calls a
 * remote endpoint only on a cache miss. A successful response is cached, so later calls for the
 * same user skip the request.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code;
using WCClient.Code.Models;
using WCClient.Properties;
using Timer = System.Windows.Forms.Timer;

namespace WCClient.Forms
{
    public partial class frmMain : Net.HtmlUI.Formium
    {
        #region  屏蔽来自访客的消息
        /// <summary>
        /// The result goes into jobj[KeyConsts.ErrorString], which is reset to null first, so every
        /// early return leaves null there.
        /// </summary>
        private void HideVistorMsg(SessionItem session, ref JObject jobj)
        {
            UserTag tag;
            bool hastag;
            string tokenResult;
            TokenItem token;
            JObject reqObj;
            bool enableHide;
            JObject res;
            tag = null;
            jobj[KeyConsts.ErrorString] = null;
            tag = SettingCacheManager.GetCacheModel<UserTag>("usertag_" + session.UserName, "");
            hastag = (tag != null);
            if (hastag)
            {
                jobj[KeyConsts.ErrorString] = (tag.AuthenticationInfo == null) ? null : JToken.FromObject(JsonConvert.DeserializeObject(tag.AuthenticationInfo));
                return;
            }
            // Only session types 3 and 4 are fetched remotely; every other type keeps the null
            // value.
            if (session.SessionType != 3 && session.SessionType != 4)
                return;
            tokenResult = string.Empty;
            token = SettingCacheManager.GetMPAccessToken(true);
            if (token == null)
                return;
            reqObj = new JObject();
            reqObj.Add("AccessToken", token.access_token.DecryptConfigString());
            reqObj.Add("UserName", session.UserName);
            if (session.SessionType == 3)
            {
                tokenResult = SynchCommonData.WeChat_Token_HttpRequest(ApiRequestUrls.WeChat_TokenUserInfo, reqObj, "");
            }
            else
            {
                tokenResult = SynchCommonData.WeChatProgramClientHttpRequest(ApiRequestUrls.GetWeChatUserInfo, reqObj, "");
            }
            // The literal "err" marks a failed request; any other text is parsed as JSON.
            enableHide = string.Compare("err", tokenResult) != 0;
            if (!enableHide)
                return;
            res = JsonConvert.DeserializeObject(tokenResult) as JObject;
            if (res == null)
                return;
            // An error response writes no cache entry, so the next call sends the request again;
            // only the TokenExpired code also triggers a relogin.
            if ((bool)res["IsError"])
            {
                if (res["ErrorCode"].ToString() == "TokenExpired")
                    SynchCommonData.ReLogin();
                return;
            }
            tag = new UserTag();
            tag.UserName = session.UserName;
            // The Result is stored as compact JSON using the shared date converter; this is the
            // cached text that is deserialized on a later cache hit.
            tag.AuthenticationInfo = res["Result"] == null ? null : res["Result"].ToString(Newtonsoft.Json.Formatting.None, Consts.DateTimeConverter);
            SettingCacheManager.AddCacheModel<UserTag>(tag);
            jobj[KeyConsts.ErrorString] = (res["Result"] == null) ? null : JToken.FromObject(res["Result"]);
        }
        #endregion

        protected override void Dispose(bool disposing){
            if(disposing)
            {
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void frmMain_Resize(object sender, EventArgs e)
        {
            // Minimized is never stored, so LastFormWindowsState keeps the normal or maximized
            // state to restore to.
            if (WindowState != FormWindowState.Minimized)
                LastFormWindowsState = WindowState;
        }

        private void RefreshStateSynch()
        {
            try
            {
                StateSynchItem stateItem = SynchCommonData.GetStateSynchItem();
                // Invoke throws without a live handle, so this check prevents that exception in
                // the common case.
                if (!IsHandleCreated || IsDisposed)
                    return;
                // Invoke blocks the calling thread until ShowStateSynch finishes on the UI thread.
                Invoke(new Action(() => ShowStateSynch(stateItem)));
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("RefreshStateSynch error:" + ex.ToString());
            }
        }

        /// <summary>
        /// The tray icon, its menu and both timers are created with the components container, so
        /// Dispose releases them together.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.simulatedTrayIcon1 = new System.Windows.Forms.NotifyIcon(this.components);
            this.simulatedTrayIcon = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mi_Voice = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_Phone = new System.Windows.Forms.ToolStripMenuItem();
            this.notifyContentRemind = new System.Windows.Forms.ToolStripMenuItem();
            this.weworkhidemsg = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.configToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.exitCallIn = new System.Windows.Forms.ToolStripMenuItem();
            this.lblTimer = new System.Windows.Forms.Timer(this.components);
            this.webTimer = new System.Windows.Forms.Timer(this.components);
            this.simulatedTrayIcon.SuspendLayout();
            this.SuspendLayout();
            // 
            // simulatedTrayIcon1
            // 
            this.simulatedTrayIcon1.ContextMenuStrip = this.simulatedTrayIcon;
            this.simulatedTrayIcon1.Text = "客服易-企业版";
            this.simulatedTrayIcon1.Visible = true;
            this.simulatedTrayIcon1.MouseClick += new System.Windows.Forms.MouseEventHandler(this.simulatedTrayIcon_MouseClick);
            // 
            // simulatedTrayIcon
            // 
            this.simulatedTrayIcon.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.simulatedTrayIcon.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mi_Voice,
            this.mi_Phone,
            this.notifyContentRemind,
            this.weworkhidemsg,
            this.toolStripSeparator1,
            this.configToolStripMenuItem,
            this.toolStripSeparator3,
            this.exitCallIn});
            this.simulatedTrayIcon.Name = "simulatedTrayIcon";
            this.simulatedTrayIcon.Size = new System.Drawing.Size(154, 160);
            this.simulatedTrayIcon.Opening += new System.ComponentModel.CancelEventHandler(this.menuStrip_Opening);
            // 
            // mi_Voice
            // 
            this.mi_Voice.Image = Resources.voice;
            this.mi_Voice.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.mi_Voice.Name = "mi_Voice";
            this.mi_Voice.Size = new System.Drawing.Size(153, 24);
            this.mi_Voice.Text = "开启自动接听";
            this.mi_Voice.Click += new System.EventHandler(this.mi_Voice_Click);
            // 
            // mi_Phone
            // 
            this.mi_Phone.Image = Resources.phone;
            this.mi_Phone.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.mi_Phone.Name = "mi_Phone";
            this.mi_Phone.Size = new System.Drawing.Size(153, 24);
            this.mi_Phone.Text = "开启来电提醒";
            this.mi_Phone.Click += new System.EventHandler(this.mi_Phone_Click);
            // 
            // notifyContentRemind
            // 
            this.notifyContentRemind.Image = Resources.remind;
            this.notifyContentRemind.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.notifyContentRemind.Name = "notifyContentRemind";
            this.notifyContentRemind.Size = new System.Drawing.Size(153, 24);
            this.notifyContentRemind.Text = "来电语音提:请输入6位工号+分机！";
            this.notifyContentRemind.Click += new System.EventHandler(this.notifyContentRemind_Click);
            // 
            // weworkhidemsg
            // 
            this.weworkhidemsg.Image = Resources.wechat;
            this.weworkhidemsg.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.weworkhidemsg.Name = "weworkhidemsg";
            this.weworkhidemsg.Size = new System.Drawing.Size(153, 24);
            this.weworkhidemsg.Text = "微信消息可见";
            this.weworkhidemsg.Click += new System.EventHandler(this.weworkhidemsg_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(150, 6);
            // 
            // configToolStripMenuItem
            // 
            this.configToolStripMenuItem.Name = "configToolStripMenuItem";
            this.configToolStripMenuItem.Size = new System.Drawing.Size(153, 24);
            this.configToolStripMenuItem.Text = "配置";
            this.configToolStripMenuItem.Click += new System.EventHandler(this.configToolStripMenuItem_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(150, 6);
            // 
            // exitCallIn
            // 
            this.exitCallIn.Name = "exitCallIn";
            this.exitCallIn.Size = new System.Drawing.Size(153, 24);
            this.exitCallIn.Text = "退出";
            this.exitCallIn.Click += new System.EventHandler(this.exitCallIn_Click);
            // 
            // lblTimer
            // 
            this.lblTimer.Interval = 1000;
            this.lblTimer.Tick += new System.EventHandler(this.lblTimer_Tick);
            // 
            // webTimer
            // 
            this.webTimer.Tick += new System.EventHandler(this.webTimer_Tick);
            // 
            // frmMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1363, 982);
            this.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.Name = "客服易-企业版";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "客服易-企业版";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Load += new System.EventHandler(this.frmMain_Load);
            this.Shown += new System.EventHandler(this.frmMain_Shown);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmMain_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.frmMain_FormClosed);
            this.Activated += new System.EventHandler(this.frmMain_Activated);
            this.Resize += new System.EventHandler(this.frmMain_Resize);
            this.simulatedTrayIcon.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
