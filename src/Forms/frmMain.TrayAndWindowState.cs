/*
 * Builds the tray icon, its status context menu, two timers and the main window's event wiring,
 * and pushes client data into the embedded HTML view. InitializeTrayUi creates the components,
 * attaches menu clicks and window events to handlers, and sets the window's size and state.
 * SyncState refills panel1 with message bars from state history. LoadOnlineSessions sends a JSON
 * list of sessions to the page. SendDictionaryData and SendReplyData send reply lists through
 * ShowHtml. All four pass their UI work as lambdas to ExecFunc, and all but SendReplyData return
 * early once IsClosed is set.
 */
namespace WCClient.Forms
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;
    using System.Threading;
    using System.Windows.Forms;
    using WCClient.Code;
    using WCClient.Code.Data;
    using WCClient.Code.Models;
    using WCClient.Code.WeiXin.Models;
    using WCClient.Code.WeiXin.Services;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    /// <summary>
    /// 主界面类。
    /// </summary>
    public partial class frmMain : Net.HtmlUI.Formium
    {
        /// <summary>
        /// 初始化托盘图标与状态菜单
        /// </summary>
        private void InitializeTrayUi()
        {
            // The tray icon, menu and both timers are registered in this container, so disposing
            // it releases them together.
            this.components = new System.ComponentModel.Container();
            this.trayIcon = new NotifyIcon(this.components);
            this.trayMenu = new ContextMenuStrip(this.components);
            this.onlineItem = new ToolStripMenuItem();
            this.leaveItem = new ToolStripMenuItem();
            this.busyItem = new ToolStripMenuItem();
            this.hideItem = new ToolStripMenuItem();
            this.primarySeparator = new ToolStripSeparator();
            this.statusLabel = new ToolStripMenuItem();
            this.secondarySeparator = new ToolStripSeparator();
            this.senaryMenuItem = new ToolStripMenuItem();
            this.loadTimer = new System.Windows.Forms.Timer(this.components);
            this.refreshTimer = new System.Windows.Forms.Timer(this.components);
            // Layout is suspended while properties are set and resumed at the end with false, so
            // no layout pass is forced when resuming.
            this.trayMenu.SuspendLayout();
            this.SuspendLayout();

            // trayIcon
            this.trayIcon.ContextMenuStrip = this.trayMenu;
            this.trayIcon.Text = "";
            // The icon becomes visible as soon as this method runs. Mouse clicks on it also go to
            // OnMainFormMouseClick, alongside the context menu assigned above.
            this.trayIcon.Visible = true;
            this.trayIcon.MouseClick += new MouseEventHandler(this.OnMainFormMouseClick);

            // trayMenu
            this.trayMenu.ImageScalingSize = new Size(20, 20);
            // Order here is display order: four status entries, a separator, statusLabel, a second
            // separator and senaryMenuItem.
            this.trayMenu.Items.AddRange(new ToolStripItem[]
            {
                this.onlineItem,
                this.leaveItem,
                this.busyItem,
                this.hideItem,
                this.primarySeparator,
                this.statusLabel,
                this.secondarySeparator,
                this.senaryMenuItem
            });
            this.trayMenu.Name = "";
            this.trayMenu.Size = new Size(154, 160);
            // OnStatusMenuOpening runs each time the menu is about to open and receives a
            // CancelEventArgs, so it can update items or stop the menu from showing.
            this.trayMenu.Opening += new System.ComponentModel.CancelEventHandler(this.OnStatusMenuOpening);

            // onlineItem
            this.onlineItem.Image = global::WCClient.Properties.Resources.StatusOnline;
            // ImageScaling None keeps each status icon at its resource size instead of scaling it
            // to the 20 by 20 ImageScalingSize; the other three status items do the same.
            this.onlineItem.ImageScaling = ToolStripItemImageScaling.None;
            this.onlineItem.Name = "";
            this.onlineItem.Size = new Size(153, 24);
            this.onlineItem.Text = "";
            this.onlineItem.Click += new EventHandler(this.SetOnlineStatus);

            // leaveItem
            this.leaveItem.Image = global::WCClient.Properties.Resources.StatusLeave;
            this.leaveItem.ImageScaling = ToolStripItemImageScaling.None;
            this.leaveItem.Name = "";
            this.leaveItem.Size = new Size(153, 24);
            this.leaveItem.Text = "";
            this.leaveItem.Click += new EventHandler(this.SetLeaveStatus);

            // busyItem
            this.busyItem.Image = global::WCClient.Properties.Resources.StatusBusy;
            this.busyItem.ImageScaling = ToolStripItemImageScaling.None;
            this.busyItem.Name = "";
            this.busyItem.Size = new Size(153, 24);
            this.busyItem.Text = "";
            this.busyItem.Click += new EventHandler(this.SetBusyStatus);

            // hideItem
            this.hideItem.Image = global::WCClient.Properties.Resources.StatusHide;
            this.hideItem.ImageScaling = ToolStripItemImageScaling.None;
            this.hideItem.Name = "";
            this.hideItem.Size = new Size(153, 24);
            this.hideItem.Text = "";
            this.hideItem.Click += new EventHandler(this.SetHideStatus);

            // primarySeparator
            this.primarySeparator.Name = "";
            this.primarySeparator.Size = new Size(150, 6);

            // statusLabel
            this.statusLabel.Name = "";
            this.statusLabel.Size = new Size(153, 24);
            this.statusLabel.Text = "";
            // Despite its name, this entry is clickable and calls ReinitializeOnLoad.
            this.statusLabel.Click += new EventHandler(this.ReinitializeOnLoad);

            // secondarySeparator
            this.secondarySeparator.Name = "";
            this.secondarySeparator.Size = new Size(150, 6);

            // senaryMenuItem
            this.senaryMenuItem.Name = "";
            this.senaryMenuItem.Size = new Size(153, 24);
            this.senaryMenuItem.Text = "";
            // senaryMenuItem calls OnFormLoad2 when clicked.
            this.senaryMenuItem.Click += new EventHandler(this.OnFormLoad2);

            // loadTimer
            this.loadTimer.Interval = 1000;
            // loadTimer calls OnFormLoad every 1000 ms once running, but Enabled is not set here,
            // so it stays stopped until something starts it. refreshTimer gets no Interval, so
            // when started it ticks at the WinForms default of 100 ms and calls OnSessionRefresh.
            this.loadTimer.Tick += new EventHandler(this.OnFormLoad);

            // refreshTimer
            this.refreshTimer.Tick += new EventHandler(this.OnSessionRefresh);

            // frmMain
            this.AutoScaleDimensions = new SizeF(8F, 15F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(1363, 982);
            this.Margin = new Padding(4, 4, 4, 4);
            this.Name = "";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "";
            // The form opens maximized. ClientSize 1363 by 982 and CenterScreen describe the
            // restored window.
            this.WindowState = FormWindowState.Maximized;
            // These handlers run every time focus enters or leaves the form, whatever the user is
            // doing.
            this.Activated += new EventHandler(this.OnSearchStarted);
            this.Deactivate += new EventHandler(this.OnSearchCompleted);
            // FormClosing runs first and can cancel the close. FormClosed runs only if closing
            // goes ahead.
            this.FormClosing += new FormClosingEventHandler(this.OnMainFormClosing);
            this.FormClosed += new FormClosedEventHandler(this.OnMainFormClosed);
            this.Load += new EventHandler(this.HandleLoad);
            this.Resize += new EventHandler(this.OnWindowResize);
            this.trayMenu.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// 显示任务状态消息
        /// </summary>
        private void SyncState()
        {
            try
            {
                // Declared outside the lambda and captured by it, stateitem holds only the item
                // most recently pulled in the loop.
                StateSynchItem stateitem;

                this.ExecFunc(() =>
                {
                    try
                    {
                        if (this.IsClosed)
                        {
                            return;
                        }
                        // Clearing first means the panel shows only what this pass retrieves.
                        this.panel1.Clear();
                        // The loop drains items until GetStateHistoryItem returns null or the form
                        // closes. Each item becomes a message bar appended in retrieval order.
                        while (!this.IsClosed)
                        {
                            stateitem = this.panel1.GetStateHistoryItem();
                            if (stateitem == null)
                            {
                                break;
                            }
                            var ucMsg = stateitem.GetMessageBar();
                            this.panel1.AddMessage(ucMsg);

                        }
                    }
                    catch (Exception ex)
                    {
                        // 弹框会失去焦点
                        FileLoger.Info("[FrmMain]ShowStateMessages-弹框会失去焦点:" + ex.ToString());
                    }
                });
            }
            catch (Exception ex)
            {
                // Errors inside the lambda are logged by the inner catch and never reach this
                // hint. Only failures while calling ExecFunc do.
                base.ShowHint("设置任务状态消息出现错误:" + ex.ToString());
            }
        }

        /// <summary>
        /// 显示聊天信息通知
        /// </summary>
        private void LoadOnlineSessions()
        {
            try
            {

                this.ExecFunc(() =>
                {
                    try
                    {
                        if (this.IsClosed)
                        {
                            return;
                        }

                        this.panel1.Clear();

                        // Contacts from every online chat context are merged into one untyped
                        // list, because entries may be WXUser or ChatUser objects.
                        List<ChatContext> list = GlobalContext.GetAllOnlineChatContexts();
                        List<object> items = new List<object>();

                        foreach (ChatContext item in list)
                        {
                            items.AddRange(item.GetLatestContacts());
                        }

                        // Nulls are dropped, then items sort ascending by WXUser.LastTime or
                        // ChatUser.LastMsgTime, so the oldest contact comes first. The sort runs
                        // lazily when the foreach below enumerates it.
                        var query = items.Where(e => e != null).OrderBy(e => (e is WXUser) ? (e as WXUser).LastTime : (e as ChatUser).LastMsgTime);

                        List<WXUser> wsessions = new List<WXUser>();
                        WXUser wxUser = null;
                        foreach (var user in query)
                        {
                            if (this.IsClosed)
                            {
                                break;
                            }
                            // Only WXUser entries are sent to the page. ChatUser entries take part
                            // in sorting but are skipped here.
                            wxUser = user as WXUser;
                            if (wxUser == null)
                            {
                                continue;
                            }

                            // IsHScroll users are inserted at the front, which reverses their
                            // relative order. For example, sorted A (IsHScroll), B, C (IsHScroll)
                            // yields C, A, B.
                            if (wxUser.IsHScroll)
                            {
                                wsessions.Insert(0, wxUser.SynchToUCSession());
                                continue;
                            }

                            wsessions.Add(wxUser.SynchToUCSession());
                        }
                        // If the form closed during the loop, the partial list built so far is
                        // still serialized and forwarded.
                        this.ForwardHistoryToWeb(WrapJsonObject(JsonConvert.SerializeObject(wsessions)));
                        panel1.Cursor = Cursors.Arrow;
                    }
                    catch (Exception)
                    {
                        // 弹框会失去焦点
                    }
                });
            }
            catch (Exception ex)
            {
                // Exceptions inside the lambda are swallowed without logging, so only errors from
                // the ExecFunc call itself are written here.
                FileLoger.Info("[FrmMain ShowHistoryMessges]" + ex.ToString());
            }
        }

        /// <summary>
        /// 显示常用语
        /// </summary>
        private void SendDictionaryData()
        {
            try
            {
                // Reads the cached DictionaryItem list through SettingCacheManager.GetCacheList.
                var query = WCClient.Code.SettingCacheManager.GetCacheList<WCClient.Code.Models.DictionaryItem>(WCClient.Code.Setting.QreryItem.Type.DictionaryItem, "");

                JObject data = new JObject();
                // A null list is stored as JSON null under replyTypes rather than an empty array.
                // SendReplyData uses the same key.
                data.Add("replyTypes", query == null ? null : JArray.FromObject(query));

                // This check comes after the data is built, so the cache read still happens when
                // the form has no handle or is disposed. In that case nothing is sent.
                if (!this.IsHandleCreated || this.IsDisposed)
                {
                    return;
                }

                this.ExecFunc(() =>
                {
                    try
                    {
                        if (this.IsClosed)
                        {
                            return;
                        }

                        this.panel1.Clear();
                        // The payload goes to ShowHtml under replyTypeMessages. Failures here open
                        // a warning box rather than a log entry.
                        ShowHtml("replyTypeMessages", data);
                    }
                    catch (Exception ex)
                    {
                        SysMessage.ShowWarning("ShowReplyTypeMessages出现错误:" + ex.ToString());
                    }
                });

            }
            catch (Exception ex)
            {
                base.ShowHint("设置常用语出现错误:" + ex.ToString());
            }
        }

        /// <summary>
        /// 显示常用回复
        /// </summary>
        private void SendReplyData()
        {
            try
            {
                ReplyData replyService = new ReplyData();
                // Both lists are loaded for the current Code.Config.OperatorID, reply types first
                // and then reply items.
                var replyTypes = replyService.GetReplyTypeItemList(Code.Config.OperatorID);

                var replyItems = replyService.GetReplyItemList(Code.Config.OperatorID);

                JObject data = new JObject();
                data.Add("replyTypes", replyTypes == null ? null : JArray.FromObject(replyTypes));
                // Each list becomes a JSON array under replyTypes and replyItems, or JSON null
                // when the service returns null.
                data.Add("replyItems", replyItems == null ? null : JArray.FromObject(replyItems));

                if (!this.IsHandleCreated || this.IsDisposed)
                {
                    return;
                }

                this.ExecFunc(() =>
                {
                    // Unlike the other three methods, this lambda neither checks IsClosed nor
                    // clears panel1 before sending replyMessages.
                    ShowHtml("replyMessages", data);
                });
            }
            catch (Exception ex)
            {
                base.ShowHint("设置常用回复出现错误:" + ex.ToString());
            }
        }

        /// <summary>
        /// SaveWindowState, SaveWindowLayout and SaveWindowBounds make the same call: each looks up
        /// a frame by name in the Chromium browser and runs a script string in it.
        /// </summary>
        private void SaveWindowState()
        {
            this.Chromium.GetBrowser().GetFrame("").ExecuteJavascript("");
        }

        private void SaveWindowLayout()
        {
            this.Chromium.GetBrowser().GetFrame("").ExecuteJavascript("");
        }

        private void SaveWindowBounds()
        {
            this.Chromium.GetBrowser().GetFrame("").ExecuteJavascript("");
        }
    }
}
