/*
 * Builds the tray icon, its status context menu, two timers and the maximized main window, and
 * wires their events to handlers elsewhere in the form. It also pushes chat sessions, cached
 * device dictionary items and reply templates into the embedded Chromium page. Each loader gathers
 * its data on the calling thread and uses Invoke only for the page call, so that call runs on the
 * UI thread. The remaining helpers run scripts inside named browser frames.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Timers;
using System.Windows.Forms;
using Newtonsoft.Json;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.Data;
using WCClient.Code.Models;
using WCClient.Code.WeiXin.Models;
using WCClient.Code.WeiXin.Services;
using WCClient.Properties;
using Newtonsoft.Json.Linq;
using Net.HtmlUI;

namespace WCClient.Forms
{
    public partial class frmMain : Formium
    {
        /// <summary>
        /// Container passed to the notify icon, the menu strip and both timers, so disposing it
        /// releases them together.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.NotifyIcon notifyIcon;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem mOnline;
        private System.Windows.Forms.ToolStripMenuItem mLeave;
        private System.Windows.Forms.ToolStripMenuItem mBusy;
        private System.Windows.Forms.ToolStripMenuItem mHide;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem mMain;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem mExit;
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.Timer timer2;

        /// <summary>
        /// Must run before any of the wired handlers can fire; layout is suspended while items are
        /// added and resumed once at the end.
        /// </summary>
        void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.notifyIcon = new System.Windows.Forms.NotifyIcon(this.components);
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mOnline = new System.Windows.Forms.ToolStripMenuItem();
            this.mLeave = new System.Windows.Forms.ToolStripMenuItem();
            this.mBusy = new System.Windows.Forms.ToolStripMenuItem();
            this.mHide = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.mMain = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.mExit = new System.Windows.Forms.ToolStripMenuItem();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.timer2 = new System.Windows.Forms.Timer(this.components);
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // notifyIcon
            // 
            this.notifyIcon.ContextMenuStrip = this.contextMenuStrip1;
            this.notifyIcon.Text = GetLocalizedString(25786);
            this.notifyIcon.Visible = true;
            this.notifyIcon.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnTrayMouseDown);
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mOnline,
            this.mLeave,
            this.mBusy,
            this.mHide,
            this.toolStripSeparator1,
            this.mMain,
            this.toolStripSeparator2,
            this.mExit});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(154, 160);
            this.contextMenuStrip1.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip1_Opening);
            // 
            // mOnline
            // 
            this.mOnline.Image = Resources.online;
            this.mOnline.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.mOnline.Name = GetLocalizedString(25834);
            this.mOnline.Size = new System.Drawing.Size(153, 24);
            this.mOnline.Text = GetLocalizedString(25858);
            this.mOnline.Click += new System.EventHandler(this.SetStatusOnline);
            // 
            // mLeave
            // 
            this.mLeave.Image = Resources.leave;
            this.mLeave.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.mLeave.Name = GetLocalizedString(25866);
            this.mLeave.Size = new System.Drawing.Size(153, 24);
            this.mLeave.Text = GetLocalizedString(25888);
            this.mLeave.Click += new System.EventHandler(this.SetStatusLeave);
            // 
            // mBusy
            // 
            this.mBusy.Image = Resources.busy;
            this.mBusy.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.mBusy.Name = GetLocalizedString(25896);
            this.mBusy.Size = new System.Drawing.Size(153, 24);
            this.mBusy.Text = GetLocalizedString(25916);
            this.mBusy.Click += new System.EventHandler(this.SetStatusBusy);
            // 
            // mHide
            // 
            this.mHide.Image = Resources.hide;
            this.mHide.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.mHide.Name = GetLocalizedString(25924);
            this.mHide.Size = new System.Drawing.Size(153, 24);
            this.mHide.Text = GetLocalizedString(25944);
            this.mHide.Click += new System.EventHandler(this.SetStatusHide);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(150, 6);
            // 
            // mMain
            // 
            this.mMain.Name = GetLocalizedString(25992);
            this.mMain.Size = new System.Drawing.Size(153, 24);
            this.mMain.Text = GetLocalizedString(26020);
            this.mMain.Click += new System.EventHandler(this.mMain_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(150, 6);
            // 
            // mExit
            // 
            this.mExit.Name = GetLocalizedString(26074);
            this.mExit.Size = new System.Drawing.Size(153, 24);
            this.mExit.Text = GetLocalizedString(26098);
            this.mExit.Click += new System.EventHandler(this.OnFormLoad2);
            // 
            // timer1
            // 
            this.timer1.Interval = 1000;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // timer2
            // 
            this.timer2.Tick += new System.EventHandler(this.FlashNotifyIcon);
            // 
            // frmMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1363, 982);
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "frmMain";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "frmMain";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Activated += new System.EventHandler(this.frmMain_Activated);
            this.Deactivate += new System.EventHandler(this.frmMain_Deactivate);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.OnFormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.OnFormClosed);
            this.Load += new System.EventHandler(this.frmMain_Load);
            this.SizeChanged += new System.EventHandler(this.TrackWindowState);
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #region 加载聊天记录
        /// <summary>
        /// 加载聊天记录
        /// </summary>
        void LoadChatSessions()
        {
            // Any failure is logged and swallowed, so the page keeps whatever it showed before.
            try
            {
                List<WXUser> wsessions = new List<WXUser>();

                var contexts = GlobalContext.GetAllOnlineChatContexts();

                List<object> users = new List<object>();

                foreach (var context in contexts)
                {
                    // Contacts from every online chat context are merged into one list, with no
                    // de-duplication across contexts.
                    users.AddRange(context.GetLatestContacts());
                }

                // Messages are dropped first, so only users remain, sorted by last talk date with
                // the oldest first.
                var orderUsers = users.Where(i => !(i is WXMsg)).OrderBy(i => (i is WXMsg) ? ((WXMsg)i).CreateTime : WXUser.GetLastTalkDate((WXUser)i));

                foreach (var user in orderUsers)
                {
                    var u = user as WXUser;

                    if (u == null)
                    {
                        continue;
                    }

                    // The "filehelper" entry is moved to the front instead of keeping its date
                    // position.
                    if (u.UserName == "filehelper")
                    {
                        // Stores a copy made by the WXUser constructor rather than the context's
                        // own instance.
                        wsessions.Insert(0, new WXUser(u));
                    }
                    else
                    {
                        wsessions.Add(new WXUser(u));
                    }
                }

                // Invoke blocks until the UI thread runs this; the page URL is loaded before the
                // session JSON is forwarded.
                this.Invoke(new Action(() => 
                {
                    this.LoadUrl(Application.StartupPath + "\\content\\Chatlog.html#/sesstionInfo");

                    string json = JsonConvert.SerializeObject(wsessions);
                    LogHelper.WriteDebug("--sesstionInfo json=" + json);

                    this.ForwardHistoryToWeb(WrapJsonObject(JsonConvert.SerializeObject(wsessions)));

                }));
            }
            catch (Exception ex)
            {
                LogHelper.Error(GetLocalizedString(26176) + ex.ToString());
            }
        }
        #endregion

        void ExecuteHostScript()
        {
            this.Chromium.Browser.GetFrame(GetLocalizedString(17536)).ExecuteJavascript(GetLocalizedString(26242));
        }

        void ExecuteUiScript()
        {
            this.Chromium.Browser.GetFrame(GetLocalizedString(17536)).ExecuteJavascript(GetLocalizedString(26290));
        }

        #region 获取设备的DictionaryItem列表
        /// <summary>
        /// 获取设备的DictionaryItem列表
        /// </summary>
        void LoadDictionaryData()
        {
            try
            {
                JObject data = new JObject();
                // Cache key is built from a localized format string with the argument 4.
                var list = SettingCacheManager.GetCacheList<DictionaryItem>(string.Format(GetLocalizedString(8894), 4), "");
                // The list is stored as a JSON string inside the object, so the page receives a
                // string to parse; a missing list yields null.
                data.Add(GetLocalizedString(26338), list == null ? null : JsonConvert.SerializeObject(list));
                // Skips the UI call when the form has no window handle yet or is already disposed.
                if (this.IsHandleCreated && !this.IsDisposed)
                {
                    this.Invoke(new Action(() =>
                    {
                        this.ExecuteJavascript("getFriends(" + data.ToString() + ")");
                    }));
                }
              

            }
            catch (Exception ex)
            {
                LogHelper.Error("--加载设备出错" + ex.ToString());
            }
        }
        #endregion
        #region 获取回复信息列表
        /// <summary>
        /// 获取回复信息列表
        /// </summary>
        void LoadReplyData()
        {
            try
            {
                JObject data = new JObject();
                var repose = new ReplyData();
                // Both lists are fetched for the current operator.
                var rptypes = repose.GetReplyTypeItemList(Config.OperatorID);
                var rpitems = repose.GetReplyItemList(Config.OperatorID);
                // Types and items go under separate keys, each as a JSON string or null.
                data.Add(GetLocalizedString(26338), rptypes == null ? null : JsonConvert.SerializeObject(rptypes));
                data.Add(GetLocalizedString(26432), rpitems == null ? null : JsonConvert.SerializeObject(rpitems));
                if (this.IsHandleCreated && !this.IsDisposed)
                {
                    this.Invoke(new Action(() =>
                    {
                        this.ExecuteJavascript("receiveReply(" + data.ToString() + ")");
                    }));
                }


            }
            catch (Exception ex)
            {
                LogHelper.Error("--加载回复出错" + ex.ToString());
            }
        }
        #endregion

        void ExecuteSettingsScript()
        {
            this.Chromium.Browser.GetFrame(GetLocalizedString(17580)).ExecuteJavascript(GetLocalizedString(26446));
        }
    }
}
