/*
 * Builds the main window's tray icon, its context menu and two timers, and pushes user, session,
 * dictionary and quick-reply data into the hosted HTML page by evaluating script strings.
 * PrepareUser shows the stored user name, defines the page's user object, then runs
 * RefreshSessions and the reply-list refresh on the UI thread and clears the pending notice.
 * RefreshSessions gathers the latest contacts of every online chat context and reduces them to two
 * recent, non-repeated messages. LoadDictionaryItems and LoadReply assign lists to the page's Data
 * object, writing null when a list is missing. PrepareUser, RefreshSessions, LoadDictionaryItems
 * and LoadReply log exceptions instead of rethrowing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Net.HtmlUI;
using System.Drawing.Imaging;

using WCClient.Code;
using WCClient.Code.Data;
using WCClient.Code.Models;
using WCClient.Code.WeiXin;
using WCClient.Code.WeiXin.Services;
using System.Reflection;

using Newtonsoft.Json.Linq;
using WCClient.Code.WeiXin.Models;
using System.Web;

namespace WCClient.Forms
{
    public partial class frmMain : Formium
    {
        /// <summary>
        /// Creates the tray icon, its menu and both timers inside the components container, so
        /// disposing the container disposes them too. Timer1 ticks every 1000 ms once started;
        /// timer2 keeps the default interval.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.notifyIcon1 = new System.Windows.Forms.NotifyIcon(this.components);
            this.contextMenuStripNotify = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripMenuItemMinimize = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemNormal = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemMaximize = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemDetail = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripMenuItemRefresh = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemExit = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripMenuItemAbout = new System.Windows.Forms.ToolStripMenuItem();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.timer2 = new System.Windows.Forms.Timer(this.components);
            this.contextMenuStripNotify.SuspendLayout();
            this.SuspendLayout();
            // 
            // notifyIcon1
            // 
            this.notifyIcon1.ContextMenuStrip = this.contextMenuStripNotify;
            this.notifyIcon1.Text = "录入系统";
            this.notifyIcon1.Visible = true;
            this.notifyIcon1.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.notifyIcon1_MouseDoubleClick);
            // 
            // contextMenuStripNotify
            // 
            this.contextMenuStripNotify.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.contextMenuStripNotify.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItemMinimize,
            this.toolStripMenuItemNormal,
            this.toolStripMenuItemMaximize,
            this.toolStripMenuItemDetail,
            this.toolStripSeparator1,
            this.toolStripMenuItemRefresh,
            this.toolStripMenuItemExit,
            this.toolStripSeparator2,
            this.toolStripMenuItemAbout});
            this.contextMenuStripNotify.Name = "contextMenuStripNotify";
            this.contextMenuStripNotify.Size = new System.Drawing.Size(154, 160);
            this.contextMenuStripNotify.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStripNotify_Opening);
            // 
            // toolStripMenuItemMinimize
            // 
            this.toolStripMenuItemMinimize.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.toolStripMenuItemMinimize.Name = "toolStripMenuItemMinimize";
            this.toolStripMenuItemMinimize.Size = new System.Drawing.Size(153, 24);
            this.toolStripMenuItemMinimize.Text = "最小化";
            this.toolStripMenuItemMinimize.Click += new System.EventHandler(this.toolStripMenuItemMinimize_Click);
            // 
            // toolStripMenuItemNormal
            // 
            this.toolStripMenuItemNormal.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.toolStripMenuItemNormal.Name = "toolStripMenuItemNormal";
            this.toolStripMenuItemNormal.Size = new System.Drawing.Size(153, 24);
            this.toolStripMenuItemNormal.Text = "普通状态";
            this.toolStripMenuItemNormal.Click += new System.EventHandler(this.toolStripMenuItemNormal_Click);
            // 
            // toolStripMenuItemMaximize
            // 
            this.toolStripMenuItemMaximize.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.toolStripMenuItemMaximize.Name = "toolStripMenuItemMaximize";
            this.toolStripMenuItemMaximize.Size = new System.Drawing.Size(153, 24);
            this.toolStripMenuItemMaximize.Text = "最大化";
            this.toolStripMenuItemMaximize.Click += new System.EventHandler(this.toolStripMenuItemMaximize_Click);
            // 
            // toolStripMenuItemDetail
            // 
            this.toolStripMenuItemDetail.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.toolStripMenuItemDetail.Name = "toolStripMenuItemDetail";
            this.toolStripMenuItemDetail.Size = new System.Drawing.Size(153, 24);
            this.toolStripMenuItemDetail.Text = "未知";
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(150, 6);
            // 
            // toolStripMenuItemRefresh
            // 
            this.toolStripMenuItemRefresh.Name = "toolStripMenuItemRefresh";
            this.toolStripMenuItemRefresh.Size = new System.Drawing.Size(153, 24);
            this.toolStripMenuItemRefresh.Text = "刷新界面";
            this.toolStripMenuItemRefresh.Click += new System.EventHandler(this.toolStripMenuItemRefresh_Click);
            // 
            // toolStripMenuItemExit
            // 
            this.toolStripMenuItemExit.Name = "toolStripMenuItemExit";
            this.toolStripMenuItemExit.Size = new System.Drawing.Size(153, 24);
            this.toolStripMenuItemExit.Text = "退出软件";
            this.toolStripMenuItemExit.Click += new System.EventHandler(this.toolStripMenuItemExit_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(150, 6);
            // 
            // toolStripMenuItemAbout
            // 
            this.toolStripMenuItemAbout.Name = "toolStripMenuItemAbout";
            this.toolStripMenuItemAbout.Size = new System.Drawing.Size(153, 24);
            this.toolStripMenuItemAbout.Text = "关于";
            this.toolStripMenuItemAbout.Click += new System.EventHandler(this.toolStripMenuItemAbout_Click);
            // 
            // timer1
            // 
            this.timer1.Interval = 1000;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // timer2
            // 
            this.timer2.Tick += new System.EventHandler(this.timer2_Tick);
            // 
            // frmMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1363, 982);
            this.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.Name = "frmMain";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "frmMain";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmMain_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.frmMain_FormClosed);
            this.Resize += new System.EventHandler(this.frmMain_Resize);
            this.contextMenuStripNotify.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Stays null until InitializeComponent runs, and PrepareUser writes its Text, so
        /// PrepareUser must be called afterwards.
        /// </summary>
        NotifyIcon notifyIcon1 = null;
        IContainer components;
        System.Windows.Forms.ContextMenuStrip contextMenuStripNotify;

        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemMinimize;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemNormal;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemMaximize;
        /// <summary>
        /// Has no click handler; PrepareUser replaces its placeholder text with the current user
        /// name.
        /// </summary>
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemDetail;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemRefresh;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemExit;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemAbout;

        System.Windows.Forms.Timer timer1;
        System.Windows.Forms.Timer timer2;

        private void PrepareUser()
        {
            try
            {
                string username = this.GetStorage("UserName");
                this.notifyIcon1.Text = "微信消息录入系统 v" + Setting.CurrentVersion + " 当前用户:" + username;
                this.toolStripMenuItemDetail.Text = "当前用户:" + username;


                // Serialized to "[]" and placed inside single quotes, so the page receives the
                // permissions as a string, not an array.
                string[] permissionItemCodes = { };


                // The user name goes through the JSON serializer so quotes in it are escaped
                // inside the script, while OperatorID is inserted as it stands.
                this.InvokeEval("D.define(\"user\",{username:" + Newtonsoft.Json.JsonConvert.SerializeObject(username) + ",operatorid:'" + WCClient.Code.Config.OperatorID + "',permissions:'" + Newtonsoft.Json.JsonConvert.SerializeObject(permissionItemCodes) + "'});");

                // Invoke runs the call synchronously on the UI thread, so the sessions are defined
                // before the reply list is refreshed.
                if (this.InvokeRequired)
                {
                    this.Invoke(new Action(RefreshSessions));
                }
                else
                    RefreshSessions();

                if (this.InvokeRequired)
                {
                    this.Invoke(new Action(RefreshReplyTypeAndReplyList));
                }
                else
                    RefreshReplyTypeAndReplyList();

                
                //重置提示
                this.timer1.Stop();
                this.HideNotice();
            }
            catch(Exception ex)
            {
                OutputLog(String.Concat("名称: 初始化用户界面失败", " 描述: ", ex.ToString()));
            }

        }

        private void RefreshSessions()
        {
            try
            {
                List<ChatContext> chatcontexts = GlobalContext.GetAllOnlineChatContexts();

                List<WXUser> allusers = new List<WXUser>();
                foreach (var chatcontext in chatcontexts)
                {
                    allusers.AddRange(chatcontext.GetLatestContacts());
                }
                // Keeps only WXMsg entries, oldest first, so later inserts at index 0 leave the
                // newest message at the front.
                var users = allusers.Where(u => u is WXMsg).OrderBy(u => ((WXMsg)u).CreateTime);


                List<WXUser> wsessions = new List<WXUser>();

                WXUser omsg = null;
                bool isRepeated = false, isValid = false;
                foreach (var _user in users)
                {
                    // The first message in time order is kept and seeds the comparison.
                    if (omsg == null)
                    {
                        wsessions.Insert(0, (WXUser)_user);
                        omsg = _user;
                    }
                    else
                    {
                        // A message counts as repeated only when it matches the last kept message
                        // on all six fields; earlier kept messages are not compared.
                        isRepeated = ((WXMsg)_user).HandleType == ((WXMsg)omsg).HandleType && ((WXMsg)_user).Type == ((WXMsg)omsg).Type && ((WXMsg)_user).WeMessage == ((WXMsg)omsg).WeMessage && ((WXMsg)_user).Cost == ((WXMsg)omsg).Cost && ((WXMsg)_user).Voice == ((WXMsg)omsg).Voice && ((WXMsg)_user).Picture == ((WXMsg)omsg).Picture;
                        // A message with MsgId 0 is kept even when repeated. A dropped message
                        // leaves omsg unchanged, so the next one is still compared with the last
                        // kept.
                        isValid = ((WXMsg)_user).MsgId == 0 || isRepeated == false;
                        if (isValid)
                        {
                            wsessions.Insert(0, (WXUser)_user);
                            omsg = _user;
                        }
                    }

                    // Caps the list at the two newest kept messages. Example: distinct A, B, C
                    // give [A], then [B, A], then [C, B, A], trimmed to [C, B].
                    if (wsessions.Count > 2)
                    {
                        wsessions.RemoveAt(2);
                    }
                }

                // The page always receives exactly two session entries, padded with empty
                // WXUser objects. With one kept message, one blank entry is added.
                if (wsessions.Count < 2)
                {
                    for (int i = wsessions.Count; i < 2; i++)
                    {
                        wsessions.Add(new WXUser());
                    }
                }

                this.InvokeEval("D.define(\"sessions\"," + Newtonsoft.Json.JsonConvert.SerializeObject(wsessions) + ");");

            }
            catch(Exception ex)
            {
                OutputLog(String.Concat("名称: 读取微信会话消息失败", " 描述: ", ex.ToString()));
            }
        }

        /// <summary>
        /// Returns a new empty list on every call.
        /// </summary>
        private List<string> GetPermissionItemCodes()
        {
            return new List<string>();
        }

        private void LoadDictionaryItems()
        {
            try
            {
                JObject data = new JObject();

                // The cache key is the string of Setting.AssemblyVersion(4), with an empty second
                // argument.
                List<DictionaryItem> dlist = SettingCacheManager.GetCacheList<DictionaryItem>(Setting.AssemblyVersion(4).ToString(), "");

                this.InvokeEval(" Data.dictionaryitemlist = " + (dlist == null ? "null" : Newtonsoft.Json.JsonConvert.SerializeObject(dlist))+";");
            }
            catch(Exception ex)
            {
                OutputLog(String.Concat("名称: 读取分类信息失败", " 描述: ", ex.ToString()));
            }
        }

        private void LoadReply()
        {
            try
            {
                ReplyData rdata = new ReplyData();

                List<ReplyItem> ilist = rdata.GetReplyItemList(Config.OperatorID);
                List<ReplyTypeItem> tlist = rdata.GetReplyTypeItemList(Config.OperatorID);

                // Assigns the reply types before the replies in one script.
                this.InvokeEval(" Data.replytypelist = " + (tlist == null ? "null" : Newtonsoft.Json.JsonConvert.SerializeObject(tlist))+"; Data.replylist = " +(ilist == null ? "null" : Newtonsoft.Json.JsonConvert.SerializeObject(ilist))+";");
            }
            catch (Exception ex)
            {
                OutputLog(String.Concat("名称: 读取分类信息失败", " 描述: ", ex.ToString()));
            }
        }


        private void RefreshReplyTypeAndReplyList()
        {
            // Only asks the page to run its own refresh; it has no exception handler, so when
            // called from PrepareUser any error reaches PrepareUser's catch.
            this.InvokeEval("D.execRefreshReplyList();");
        }
    }
}
