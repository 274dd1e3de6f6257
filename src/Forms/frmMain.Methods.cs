/*
 * Runs the main window's view switching, the loading of messages and tracks for the current
 * session, and the window's close handling. Cached messages and tracks are read for the visitor of
 * currentsession. They are wrapped in a JObject and passed as JSON to JavaScript in the
 * "frmMessages" or "frmTracks" browser frames. The loaders and the history-paging handlers share
 * currentsession and the cursors AppGlobal.CurrentSelectedMsgTicks and CurrentSelectedTrackTicks,
 * and they serialize on syncObj. LoadAllDataFirst is the entry that picks which view to fill. Most
 * UI work is marshalled to the form's thread with BeginInvoke, so it runs after the caller
 * returns.
 */
using System;
using System.Collections.Generic;
using System.Timers;
using System.Windows.Forms;
using Chromium;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using WCClient.Code;
using ICSharpCode.SharpZipLib.Zip;
using WCClient.Code.Models;
using WCClient.Code.Common;
using System.Windows.Forms.VisualStyles;
using WCClient.Code.Data;
using System.Media;
using WCClient.Code.Helper;

namespace WCClient.Forms
{
    public partial class frmMain
    {
        /// <summary>
        /// Forces a layout pass without changing the visible state: the window goes through the
        /// opposite state and straight back, so a maximized window ends maximized and a normal one
        /// ends normal.
        /// </summary>
        private void ResizeForm()
        {
            // Detaching the handler keeps the two temporary state changes from running
            // frmMain_SizeChanged; it is attached again once the final state is set.
            this.SizeChanged -= frmMain_SizeChanged;
            //如果最大化，则窗体变成最大化并还原
            if (this.WindowState == FormWindowState.Maximized)
            {
                this.WindowState = FormWindowState.Normal;
                this.WindowState = FormWindowState.Maximized;
            }
            else//如果为还原，则使其最大化，再还原
            {
                this.WindowState = FormWindowState.Maximized;
                this.WindowState = FormWindowState.Normal;
            }
            this.SizeChanged += frmMain_SizeChanged;
        }

        /// <summary>
        /// Closes the shared static action-manager form if one exists. From another thread the
        /// close is queued with BeginInvoke, so it happens later on that form's thread and this
        /// method returns at once. When the form was never created, nothing happens.
        /// </summary>
        private void CloseManageForm()
        {
            if (frmMain.GlobalActionManager != null)
            {
                if (frmMain.GlobalActionManager.InvokeRequired)
                {
                    frmMain.GlobalActionManager.BeginInvoke(new Action(() =>
                    {
                        frmMain.GlobalActionManager.Close();
                    }));
                }
                else
                {
                    frmMain.GlobalActionManager.Close();
                }
            }
        }
        /// <summary>
        /// Runs on close in a fixed order: disconnect from the transport SDK, write the
        /// close-software operating log, then save the normal-exit flag. The forced collection and
        /// the wait for pending finalizers let finalizers run while the form is still closing.
        /// </summary>
        private void frmMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            SdkManager.GetInstance().DisConnectFromTrans();
            OperatingLogManager.AddOperatingLogCloseSoftware();
            //表示正常关闭。
            LastCloseFlagManager.SaveLastCloseFlag(LastCloseFlagManager.EXITCODENORMAL);
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        /// <summary>
        /// 发送命令
        /// </summary>
        /// <param name="cmd"></param>
        private void SendCommand(VistorSendCommand cmd)
        {
            // BeginInvoke throws on a form whose handle does not exist yet or is disposed, so the
            // request is dropped in that case. The modal dialog is queued, so the caller is not
            // blocked while it is open.
            if (this.IsHandleCreated && !this.IsDisposed)
            {
                this.BeginInvoke(new Action(() =>
                {
                    // The form can be disposed between queueing and running, so disposal is
                    // checked again inside the queued action.
                    if (this != null && !this.IsDisposed)
                    {
                        USER_COMMAND();
                        IsCheckAutoLoing = false;
                        // The using block disposes the log helper when the dialog closes, so its
                        // scope covers the dialog's whole lifetime.
                        using (cslib.cls.AddInMenu.Cls.ClsMenuLogHelper ss = new cslib.cls.AddInMenu.Cls.ClsMenuLogHelper(@"SendCommandForm"))
                        {
                            frmSendCommand asendForm = new frmSendCommand();
                            asendForm.InitCommand(cmd);
                            // The current session is replaced and reloaded only when the dialog
                            // returns OK and supplies a session. A cancelled dialog, or OK without
                            // a session, leaves the current session untouched.
                            if (DialogResult.OK == asendForm.ShowDialog())
                            {
                                if (asendForm.GoingSession != null)
                                {
                                    CurrentSession = asendForm.GoingSession;
                                    ReloadCurrentSession();
                                }
                            }
                        }
                    }
                }));
            }
        }

        /// <summary>
        /// Puts the shared GlobalConst.FrmVisitor into panleftTop, unless the panel already shows a
        /// frmVisitor. Controls[0] is read before any count check, so the panel must already hold
        /// at least one control.
        /// </summary>
        private void ShowKbApp()
        {
            if (!(panleftTop.Controls[0] is frmVisitor))
            {
                if (this.InvokeRequired)
                {
                    this.BeginInvoke(new Action(() =>
                    {
                        // The old view is hidden before Controls.Clear removes it. Clear does not
                        // dispose the removed control, so the shared view instances survive and
                        // can be added back later.
                        panleftTop.Controls[0].Visible = false;
                        panleftTop.Controls.Clear();
                        panleftTop.Controls.Add(GlobalConst.FrmVisitor);
                        GlobalConst.FrmVisitor.Visible = true;
                    }));
                }
                else
                {
                    panleftTop.Controls[0].Visible = false;
                    panleftTop.Controls.Clear();
                    panleftTop.Controls.Add(GlobalConst.FrmVisitor);
                    GlobalConst.FrmVisitor.Visible = true;
                }
            }
        }
        /// <summary>
        /// Same switch as ShowKbApp, for panLeftMiddle and GlobalConst.FrmMessages, which is docked
        /// to fill the panel. The outer type test also indexes Controls[0] without a count check.
        /// </summary>
        private void ShowKbMessages()
        {
            if (!(panLeftMiddle.Controls[0] is frmMessages))
            {
                if (InvokeRequired)
                {
                    BeginInvoke(new Action(() =>
                    {
                        // The count check guards only the hide step inside the branch; an empty
                        // panel is still cleared and filled.
                        if (panLeftMiddle.Controls.Count > 0)
                            panLeftMiddle.Controls[0].Visible = false;
                        panLeftMiddle.Controls.Clear();
                        panLeftMiddle.Controls.Add(GlobalConst.FrmMessages);
                        GlobalConst.FrmMessages.Dock = DockStyle.Fill;
                        GlobalConst.FrmMessages.Visible = true;
                    }));
                }
                else
                {
                    if (panLeftMiddle.Controls.Count > 0)
                        panLeftMiddle.Controls[0].Visible = false;
                    panLeftMiddle.Controls.Clear();
                    panLeftMiddle.Controls.Add(GlobalConst.FrmMessages);
                    GlobalConst.FrmMessages.Dock = DockStyle.Fill;
                    GlobalConst.FrmMessages.Visible = true;
                }
            }
        }
        /// <summary>
        /// Same switch for GlobalConst.FrmTracks. It also shows pnlTrackControl; switching back to
        /// messages leaves that panel's visibility unchanged.
        /// </summary>
        private void ShowKbTrack()
        {
            if (!(panLeftMiddle.Controls[0] is frmTracks))
            {
                if (InvokeRequired)
                {
                    BeginInvoke(new Action(() =>
                    {
                        if (panLeftMiddle.Controls.Count > 0)
                            this.panLeftMiddle.Controls[0].Visible = false;
                        this.panLeftMiddle.Controls.Clear();
                        this.panLeftMiddle.Controls.Add(GlobalConst.FrmTracks);
                        this.pnlTrackControl.Visible = true;
                        GlobalConst.FrmTracks.Dock = DockStyle.Fill;
                        GlobalConst.FrmTracks.Visible = true;
                    }));
                }
                else
                {
                    if (panLeftMiddle.Controls.Count > 0)
                        this.panLeftMiddle.Controls[0].Visible = false;
                    this.panLeftMiddle.Controls.Clear();
                    this.panLeftMiddle.Controls.Add(GlobalConst.FrmTracks);
                    this.pnlTrackControl.Visible = true;
                    GlobalConst.FrmTracks.Dock = DockStyle.Fill;
                    GlobalConst.FrmTracks.Visible = true;
                }
            }
        }

        /// <summary>
        /// 用来加载第一次进来的数据。
        /// </summary>
        private void LoadAllDataFirst()
        {
            // Queued on the UI thread. It stops any sound and refreshes the full visitor list,
            // then chooses a view. If the message cache has display messages for key
            // "visitorid$ticks", messages load. Otherwise tracks load if the track cache has them,
            // and messages load if neither does. For example, visitor "v1" with
            // CurrentSelectedMsgTicks 0 probes key "v1$0". Exceptions are logged and swallowed.
            if (this != null && !this.IsDisposed && this.IsHandleCreated)
            {
                this.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        if (this != null && !this.IsDisposed)
                        {
                            TryStopSound();
                            GetVistors("full");
                            var aslist = MessageCacheManager.GetDisplayMessages(currentsession.visitorid + "$" +
                                                                                AppGlobal.CurrentSelectedMsgTicks);
                            if (aslist != null)
                            {
                                LoadAllMessages();
                            }
                            else
                            {
                                var ats = TrackCacheManager.GetDisplayTracks(currentsession.visitorid + "$" +
                                                                             AppGlobal.CurrentSelectedTrackTicks);
                                if (ats != null)
                                {
                                    LoadAllTacks();
                                }
                                else
                                {
                                    // Neither cache has display data, so the messages view is
                                    // still given a load call.
                                    LoadAllMessages();
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Log("LoadAllDataFirst:error" + ex.ToString());
                    }
                }));
            }
        }
        /// <summary>
        /// 加载消息
        /// </summary>
        private void LoadAllMessages()
        {
            // syncObj serializes this with track loading and history paging. The page receives a
            // payload of sessionid, the visitor session object, the display messages and
            // morehasdata through frmMessages.OnLoad. The session's unread count is then reset to
            // 0 in the session cache under "userid$visitorid".
            lock (syncObj)
            {
                try
                {
                    dynamic data;
                    // Returning inside the lock releases it, and nothing is sent to the page when
                    // there is no session.
                    if (currentsession == null)
                    {
                        return;
                    }
                    else
                    {
                        data = new JObject();
                        data.sessionid = currentsession.sessionid;
                        data.visitor = currentsession;
                        cDoc.GetFrame("frmMessages").ExecuteJavaScript("HiddenLoading();");
                        var list = MessageCacheManager.GetDisplayMessages(currentsession.visitorid + "$" +
                                                                          AppGlobal.CurrentSelectedMsgTicks);
                        data.msg = JToken.FromObject(list);
                        // morehasdata becomes JSON null when the cache has no further history for
                        // the visitor; otherwise it is the cache's result converted to a token.
                        data.morehasdata = MessageCacheManager.GetMoreMesages(currentsession.visitorid) == null ? null : JToken.FromObject(MessageCacheManager.GetMoreMesages(currentsession.visitorid));
                    }
                    // The serialized JObject is spliced in as a JavaScript object literal, so the
                    // page's OnLoad receives an object, not a string.
                    cDoc.GetFrame("frmMessages").ExecuteJavaScript("frmMessages.OnLoad(" + JsonConvert.SerializeObject(data) + ");");
                    SessionCacheManager.UpdateCacheModel<SessionItem>(new Dictionary<string, object>() { { "unreadcount", 0 } }, currentsession.userid + "$" + currentsession.visitorid);
                    OnSearchListIsFill(0);
                }
                catch (Exception ex)
                {
                    LogHelper.Log("加载消息错误：" + ex.ToString());
                }
            }
        }
        /// <summary>
        /// 加载轨迹信息
        /// </summary>
        private void LoadAllTacks()
        {
            // Hides the loading indicator, calls OnDataLoadComplete only if the page defines it,
            // and then gives the newest-first display tracks to HintMoreTrack. The ref argument
            // lets the cache move AppGlobal.CurrentSelectedTrackTicks while it reads.
            lock (syncObj)
            {
                try
                {
                    cDoc.GetFrame("frmTracks").ExecuteJavaScript("HiddenLoading();");
                    cDoc.GetFrame("frmTracks").ExecuteJavaScript("if(frmTracks.OnDataLoadComplete)frmTracks.OnDataLoadComplete();");
                    HintMoreTrack.HintTrackMore(TrackCacheManager.GetDisplayTracks(currentsession.visitorid + "$" + AppGlobal.CurrentSelectedTrackTicks, ref AppGlobal.CurrentSelectedTrackTicks, SortOrder.Descending.ToString()));
                    OnSearchListIsFill(0);
                }
                catch (Exception ex)
                {
                    LogHelper.Log("加载轨迹错误：" + ex.ToString());
                }
            }
        }
        /// <summary>
        /// 用来加载重新加载消息信息
        /// </summary>
        private void LoadAllMessagesAgain()
        {
            // Queued to the UI thread, and unlike LoadAllDataFirst it does not check
            // IsHandleCreated. With no session, data stays null and the page receives
            // OnLoad(null), since null serializes to "null". Both IsSoftOpenStatus branches send
            // the same two scripts, so the flag does not change what the page gets here.
            if (this != null && !this.IsDisposed)
            {
                this.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        dynamic data;
                        if (currentsession != null)
                        {
                            data = new JObject();
                            data.sessionid = currentsession.sessionid;
                            data.visitor = currentsession;

                            // Passing the cursor by ref lets the cache update
                            // CurrentSelectedMsgTicks while it builds this page of messages.
                            data.msg = JToken.FromObject(MessageCacheManager.GetDisplayMessages(currentsession.visitorid + "$" + AppGlobal.CurrentSelectedMsgTicks, ref AppGlobal.CurrentSelectedMsgTicks));
                        }
                        else
                        {
                            data = null;
                        }
                        if (currentsession != null)
                            HintMoreMsg.HintMsgMore(MessageCacheManager.GetMoreMesages(currentsession.visitorid));
                        if (!AppGlobal.IsSoftOpenStatus)
                        {
                            cDoc.GetFrame("frmMessages").ExecuteJavaScript("frmMessages.OnLoad(" + JsonConvert.SerializeObject(data) + ");");
                            //还要初始化更多历史。
                            cDoc.GetFrame("frmMessages").ExecuteJavaScript("InitMoreActionButtons();");
                        }
                        else
                        {
                            cDoc.GetFrame("frmMessages").ExecuteJavaScript(" frmMessages.OnLoad(" + JsonConvert.SerializeObject(data) + ");");
                            //还要初始化更多历史。
                            cDoc.GetFrame("frmMessages").ExecuteJavaScript("InitMoreActionButtons();");
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Log("LoadAllMessagesAgain Error:" + ex.ToString());
                    }
                }));
            }
        }

        /// <summary>
        /// 更多消息
        /// </summary>
        /// <param name="withHtmlUIObject"></param>
        /// <param name="param"></param>
        public void MoreMessages(WithHtmlUIObject withHtmlUIObject, string param)
        {
            // Handles the page's "more history" request for messages. param is JSON whose
            // "createtime" field is parsed with DateTime.Parse under the current culture; an empty
            // param uses the session start time instead. The resulting ticks go to the cache as
            // minticks. The list, or null, goes with morehasdata to InsertHistroyMessages. Bad
            // JSON, a missing field or no current session raise exceptions that are logged.
            lock (syncObj)
            {
                try
                {

                    long minticks = string.IsNullOrEmpty(param) ? currentsession.sessionstarttime.Ticks : DateTime.Parse(JObject.Parse(param)["createtime"].ToString()).Ticks;
                    var list = MessageCacheManager.GetMoreMesages(currentsession.visitorid, minticks);
                    var morehasdata = MessageCacheManager.GetMoreMesages(currentsession.visitorid) == null ? null : JToken.FromObject(MessageCacheManager.GetMoreMesages(currentsession.visitorid));

                    dynamic data = new JObject();
                    data.msg = list == null ? null : JToken.FromObject(list);
                    data.morehasdata = morehasdata;
                    cDoc.GetFrame("frmMessages").ExecuteJavaScript("InsertHistroyMessages(" + JsonConvert.SerializeObject(data) + ");");
                }
                catch (Exception ex)
                {
                    LogHelper.Log("更多消息：" + ex.ToString());
                }
            }
        }

        /// <summary>
        /// 更多轨迹
        /// </summary>
        /// <param name="withHtmlUIObject"></param>
        /// <param name="param"></param>
        public void MoreTracks(WithHtmlUIObject withHtmlUIObject, string param)
        {
            // Track counterpart of MoreMessages. The timestamp is read from the nested
            // "track"."createtime" field of param, and an empty param falls back to the session's
            // createtime rather than its start time. The result goes to InsertHistroyTracks.
            lock (syncObj)
            {
                try
                {
                    long minticks = string.IsNullOrEmpty(param)
                        ? currentsession.createtime.Ticks
                        : DateTime.Parse(JObject.Parse(param)["track"]["createtime"].ToString()).Ticks;
                    var list = TrackCacheManager.GetMoreTrack(currentsession.visitorid, minticks);
                    var morehasdata = TrackCacheManager.GetMoreTrack(currentsession.visitorid) == null ? null : JToken.FromObject(TrackCacheManager.GetMoreTrack(currentsession.visitorid));

                    dynamic data = new JObject();
                    data.track = list == null ? null : JToken.FromObject(list);
                    data.morehasdata = morehasdata;
                    cDoc.GetFrame("frmTracks").ExecuteJavaScript("InsertHistroyTracks(" + JsonConvert.SerializeObject(data) + ");");
                }
                catch (Exception ex)
                {
                    LogHelper.Log("更多轨迹:" + ex.ToString());
                }
            }
        }
        /// <summary>
        /// Invoke is synchronous, so a caller on a worker thread blocks until the dialog closes.
        /// The using block disposes the dialog form on either path.
        /// </summary>
        public void ShowUserDeleteMessagePanel(string ucontentUnid, string deleteTime)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new MethodInvoker(() =>
                {
                    using (frmUserDeleteAction frmDetail = new frmUserDeleteAction())
                    {
                        frmDetail.ShowMyDialog(ucontentUnid, deleteTime);
                    }
                }));
            }
            else
            {
                using (frmUserDeleteAction frmDetail = new frmUserDeleteAction())
                {
                    frmDetail.ShowMyDialog(ucontentUnid, deleteTime);
                }
            }
        }
    }
}
