/*
 * Connects the main window to its embedded browser and to session life-cycle events. Browser
 * callbacks handle resize, load finished and browser close. JavaScript-facing methods fill the
 * session list, settings and search, and EndSession closes a session either through a local close
 * call or through SDK messages. LoadSingleSessionSync makes a session current: it clears the
 * message, track and work-order caches, starts a background query task for each, resets the tick
 * cursors, pushes context to the frames and, when asked, reloads data through LoadAllDataFirst.
 * State such as CurrentSession and the static GlobalActionManager is shared with the form's other
 * partial code.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Timers;
using System.Windows.Forms;
using Chromium;
using System.Text;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using WCClient.Code;
using ICSharpCode.SharpZipLib.Zip;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using WCClient.Code.Models;
using WCClient.Code.Common;
using System.Runtime.InteropServices;
using WCClient.Code.Data;
using WCClient.Properties;
using System.Media;
using WCClient.Code.Helper;

namespace WCClient.Forms
{
    public partial class frmMain : Net.HtmlUI.Formium
    {

        /// <summary>
        /// Sets a class on the body of the page that hosts frmTop: "normal" when the form has no
        /// parent, "max" when it is hosted inside a parent control. The window's maximized state
        /// plays no part, and a minimize does nothing.
        /// </summary>
        private void frmMain_Resize(object sender, EventArgs e)
        {
            if (this.WindowState == FormWindowState.Minimized)
            {
            }
            else
            {
                if (this.Parent == null)
                {
                    cDoc.GetFrame("frmTop").ExecuteJavaScript("window.parent.document.body.className ='normal';");
                }
                else
                {
                    cDoc.GetFrame("frmTop").ExecuteJavaScript("window.parent.document.body.className ='max';");
                }
            }
        }

        /// <summary>
        /// Creates the shared action manager only once. Show creates its window, and it is then
        /// minimized and hidden so it exists without being seen. The music player is likewise
        /// created only once, and only when music is enabled.
        /// </summary>
        private void OnLoadFinished(object sender, FrameLoadEndEventArgs e)
        {
            if (frmMain.GlobalActionManager == null)
            {
                frmMain.GlobalActionManager = new frmActionManager();
                frmMain.GlobalActionManager.Show();
                frmMain.GlobalActionManager.WindowState = FormWindowState.Minimized;
                frmMain.GlobalActionManager.Visible = false;
            }
            if (mPlayer == null && AppGlobal.IsPlayMusic)
            {
                mPlayer = new Player("1.mp3");
            }

            // Removing the handler before adding it keeps exactly one subscription even when
            // load-finished fires more than once.
            TrackCacheManager.SuccessFirstLoad -= TrackCacheManager_SuccessFirstLoad;
            TrackCacheManager.SuccessFirstLoad += TrackCacheManager_SuccessFirstLoad;
        }



        /// <summary>
        /// When activation fails, the license settings are packed up and a modal error is shown,
        /// and its callback opens the activation dialog in frmTop. Otherwise "currval" is read from
        /// param, e.g. {"currval":"x"}, and the session list is updated from page 1.
        /// </summary>
        public void FillSessions(WithHtmlUIObject withHtmlUIObject, string param)
        {
            if (!ActivationManager.IsActivation())
            {
                dynamic data = new JObject();
                data.licensesSettings = JObject.FromObject(ConnectOptions.Instance.Options.LicensesSetting);
                DialogHelper.ShowDialogModal(this, DordaDorStringProvider.GetString(StringKeys.frmMain_activation_is_failed), "开启软件失败", Net.UI.MsgIcon.Error, delegate
                {
                    cDoc.GetFrame("frmTop").ExecuteJavaScript("frmActivation.onShow(" + JsonConvert.SerializeObject(data) + ");");
                });
            }
            else
            {
                dynamic ps = JObject.Parse(param);
                UpdateSessions(1, (String)ps["currval"], 0);
            }
        }

        /// <summary>
        /// Gathers connection, app, license, user, company, skill and host data into one object for
        /// App.onshow_settings in frmTop. Most values are first turned into JSON text by
        /// JsonConvert.
        /// </summary>
        public void FillSettings(WithHtmlUIObject withHtmlUIObject, string param)
        {
            JObject o = new JObject();
            o.WriteValue("ConnectOptions", JsonConvert.SerializeObject(ConnectOptions.Instance.Basic));
            o.WriteValue("AppConfig", JsonConvert.SerializeObject(AppConfig.Instance));
            o.WriteValue("ConnectSettings", JsonConvert.SerializeObject(ConnectOptions.Instance.Options));
            o.WriteValue("basic", JsonConvert.SerializeObject(Settings.Default));
            o.WriteValue("UserInfo", JsonConvert.SerializeObject(ActivationManager.GetUserInfo()));
            o.WriteValue("CompanyName", ActivationManager.GetCompanyName());
            // In local mode the host strings at indexes 0, 8 and 9 are read, so Hosts needs at
            // least ten entries. Each keeps the text before the first '|', trimmed; "a | b" gives
            // "a". Outside local mode the login and service fields get a fixed placeholder literal
            // and the file field is empty.
            o.WriteValue("address_login", ConnectOptions.Instance.Options.IsLocal == true ? ConnectOptions.Instance.Options.Hosts[0].Split('|')[0].Trim() : "无");
            o.WriteValue("address_service", ConnectOptions.Instance.Options.IsLocal == true ? ConnectOptions.Instance.Options.Hosts[8].Split('|')[0].Trim() : "无");
            o.WriteValue("address_file", ConnectOptions.Instance.Options.IsLocal == true ? ConnectOptions.Instance.Options.Hosts[9].Split('|')[0].Trim() : "");
            o.WriteValue("skills", JsonConvert.SerializeObject(SkillManager.GetCurrentUserSkills()));
            cDoc.GetFrame("frmTop").ExecuteJavaScript("App.onshow_settings(" + o.ToString() + ");");
        }

        /// <summary>
        /// Stores the keyword from param and resets the search page to 1 before refreshing, so a
        /// new search always starts from the first page.
        /// </summary>
        public void SearchSessions(WithHtmlUIObject withHtmlUIObject, string param)
        {
            dynamic ps = JObject.Parse(param);
            SearchString = (string)ps["keyword"];
            IndexSearch = 1;
            UpdateSessions(IndexSearch, String.Empty);
        }

        public void UpdateProfile(WithHtmlUIObject withHtmlUIObject, string param)
        {
            UpdateSessions(1, String.Empty);
        }

        /// <summary>
        /// Reacts only when the closing browser is the main document browser cDoc. Application.Exit
        /// runs on a separate background thread, so it does not run inside the browser's close
        /// callback, and that thread does not keep the process alive.
        /// </summary>
        public void OnBrowserBeforeClose(object sender, Chromium.Event.CfxOnBeforeCloseEventArgs e)
        {
            if (e.Browser != null)
            {
                if (e.Browser.IdentifierEquals(cDoc))
                {
                    Thread t = new Thread(_ => Application.Exit());
                    t.IsBackground = true;
                    t.Start();
                }
            }
        }

        /// <summary>
        /// 用来滚动到底部
        /// </summary>
        public void ScrollToBottomMessage()
        {
            //两秒内只能滚动到底部
            if (ScrollBottomCount < 2)
            {
                // Scrolls only while ScrollBottomCount is below 2, and the count goes up once per
                // scroll, so at most two scroll requests pass until it is lowered. Stopping and
                // starting MessagesTimer restarts its interval from the latest scroll.
                MessagesTimer.Stop();
                cDoc.GetFrame("frmMessages").ExecuteJavaScript("gotoBottomStreamBegin();");
                ScrollBottomCount += 1;
                MessagesTimer.Start();
            }
        }
        /// <summary>
        ///  HTML验证码
        /// </summary>
        /// <param name="htmlcode"></param>
        private void ShowHTMLrCode(string htmlcode)
        {
            // The QR-code HTML is forwarded only when the top panel currently shows the visitor
            // view; otherwise it is ignored.
            if (this.panleftTop.Controls[0] is frmVisitor)
            {
                ((frmVisitor)this.panleftTop.Controls[0]).ShowHTMLQRCode(htmlcode);
            }
        }

        /// <summary>
        /// Raised by TrackCacheManager. Invoke runs the check synchronously on the UI thread, and
        /// the first-track hint is shown only when successCount is exactly 1.
        /// </summary>
        private void TrackCacheManager_SuccessFirstLoad(int successCount)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new MethodInvoker(() =>
                {
                    if (successCount == 1)
                    {
                        HintMoreTrack.HintFirstTrack(currentsession);
                    }
                }));
            }
            else
            {
                if (successCount == 1)
                {
                    HintMoreTrack.HintFirstTrack(currentsession);
                }
            }
        }

        /// <summary>
        /// Runs the message cache's timer routine by hand while holding a reader lock requested
        /// with a 1000 timeout; the lock is released when the using block ends.
        /// </summary>
        public void ReGetmessage()
        {
            using (var reg = MessageCacheManager.AcquireReaderLock(1000))
            {
                MessageCacheManager.OnTimer("", null);
            }
        }
        /// <summary>
        /// 关闭当前的会话。signType的意思:0默认，3表示顾客主动断开,4坐席主动断开
        /// </summary>
        private void EndSession(int signType, bool isothertypeclosesession = false)
        {
            // Local close path: taken when EnableLocalCloseSession is 1 and signType is none of 3,
            // 4, 7 or 16. It only calls SendCloseSession on the UI thread and never sets the
            // failure flag. Every other case goes through the SDK path below.
            bool failureflag = false;
            if (AppConfig.Instance.EnableLocalCloseSession == 1 && signType != 7 && signType != 16 && signType != 3 && signType != 4)
            {
                if (this.InvokeRequired)
                {
                    this.BeginInvoke(new Action(() =>
                    {
                        SendCloseSession(currentsession.regionid, currentsession.unid, signType);
                    }));
                }
                else
                {
                    SendCloseSession(currentsession.regionid, currentsession.unid, signType);
                }
            }
            else
            {
                dynamic stParam = new JObject();
                stParam.op = WebServices.CLOSE_SESSION;
                stParam.visitor = currentsession.visitorid;
                // The close reason is used once and then cleared, so a later close does not reuse
                // it.
                stParam.cause = this.EndSessionReason;
                stParam.clasfy = 10;//坐席结束
                this.EndSessionReason = string.Empty;
                // This test uses the original signType: typeee is set for every closure that is
                // neither a visitor disconnect (3), an agent disconnect (4) nor an other-type
                // close.
                if (!(signType == 3 || signType == 4) && !isothertypeclosesession)
                {
                    stParam.typeee = 1;
                }
                // An other-type close with signType 0 is counted as an agent disconnect (4). This
                // affects only the closeType mapping later; the message above is already built.
                if (isothertypeclosesession && signType == 0)
                {
                    signType = 4;
                }
                SendMsgObj sendobj = new SendMsgObj();
                sendobj.SetSenMsg(stParam);
                if (CEF.InvokeRequired)
                {
                    CEF.BeginInvoke(new Action(() =>
                    {
                        CEF.GetFrame("frmMessages").ExecuteJavaScript("SetCanShowFormMessage(false)");
                    }));
                }
                else
                {
                    CEF.GetFrame("frmMessages").ExecuteJavaScript("SetCanShowFormMessage(false)");
                }
                // A nonzero SDK result is a failure: the rest of the close sequence is skipped and
                // an error dialog is shown at the end.
                int num = SDK_SendMsg(sendobj.SenMsg);
                if (num != 0)
                {
                    failureflag = true;
                }
                else
                {
                    if (!isothertypeclosesession)
                    {
                        // Sends the configured closing text as a chat message (msgtype 1, clasfy
                        // 10, fromtype 0). The local named String is a dynamic JObject, not the
                        // string type.
                        dynamic String = new JObject();
                        String.unid = currentsession.unid;
                        String.msgtype = 1;
                        String.clasfy = 10;
                        String.ucontent = AppConfig.Instance.SessionColseMsg;
                        String.visitor = currentsession.visitorid;
                        String.fromtype = 0;
                        sendobj = new SendMsgObj();
                        sendobj.SetSenMsg(String);
                        int result = SDK_SendMsg(sendobj.SenMsg);//发送之后就要在本地消息附近添加表示。

                        if (result == 0)
                        {
                            // The cached session gets the closing text and timestamp only when
                            // this send returns 0. The in-memory currentsession is updated on the
                            // next lines whether or not the send succeeded.
                            SessionCacheManager.UpdateCacheModel<SessionItem>(new Dictionary<string, object>() { { "unreadcount", 0 }, { "lastmessage", AppConfig.Instance.SessionColseMsg }, { "lastmsgtime", DateTime.Now } }, currentsession.userid + "$" + currentsession.visitorid);
                        }
                        currentsession.lastmessage = AppConfig.Instance.SessionColseMsg;
                        currentsession.lastmsgtime = DateTime.Now;
                    }
                    else
                    {
                        if (signType == 0)
                        {
                            signType = 4;
                        }
                    }
                    int resultsignType = 0;

                    // Maps the close cause to the code shown in the close dialog. 0, 3, 5 and 6
                    // become 3; 4 stays 4; 7 and 8 become 7; 16 and 17 become 16; any other value
                    // stays 0. For example, signType 5 gives closeType 3.
                    switch (signType)
                    {
                        case 0://表示后端发现超时。

                            resultsignType = 3;//改为客户超时
                            break;
                        case 3://表示客户主动断开。
                            resultsignType = signType;
                            break;
                        case 4:
                            resultsignType = signType;//表示坐席主动断开
                            break;
                        case 5://表示客户超时
                            resultsignType = 3;//改为客户超时
                            break;
                        case 6://表示客户异常
                            resultsignType = 3;//改为客户超时
                            break;
                        case 7://表示坐席异常
                            resultsignType = 7;
                            break;
                        case 8://表示坐席长时间离开。
                            resultsignType = 7;
                            break;
                        case 16:
                            resultsignType = 16;
                            break;
                        case 17:
                            resultsignType = 16;
                            break;
                    }
                    dynamic DialogObject = new JObject();
                    DialogObject.openTime = currentsession.createtime;
                    DialogObject.closeTime = DateTime.Now;
                    DialogObject.staffName = currentsession.staffname;
                    DialogObject.visitorName = currentsession.nickname;
                    DialogObject.closeType = resultsignType;
                    // The session is marked not open (sessionstate 0) in the session cache,
                    // whichever side ended it.
                    SessionCacheManager.UpdateCacheModel<SessionItem>(new Dictionary<string, object>() { { "sessionstate", 0 } }, currentsession.userid + "$" + currentsession.visitorid);//对方主动断开连接使得坐席改变状态都为未开启
                    // These UI updates are queued with BeginInvoke, while ReloadCurrentSession
                    // below runs straight away on the calling thread and marshals onto CEF's
                    // thread itself.
                    if (this != null && !this.IsDisposed)
                    {
                        this.BeginInvoke(new Action(() =>
                        {
                            GlobalConst.FrmWorkOrder.EventEndSession(currentsession.visitorid);
                        }));
                    }
                    USER_COMMAND();

                    if (this != null && !this.IsDisposed)
                    {
                        this.BeginInvoke(new Action(() =>
                        {
                            cDoc.GetFrame("frmTop").ExecuteJavaScript("frmSessionCloseDialog.OnFrmMessageClose(" + JsonConvert.SerializeObject(DialogObject) + ")");
                        }));
                    }
                    ReloadCurrentSession();
                }
            }
            // Only the SDK path sets this flag, when the CLOSE_SESSION message fails to send.
            if (failureflag)
            {
                DialogHelper.ShowDialog(this, "会话断开失败", this.Text);
            }
        }

        /// <summary>
        /// 创建/加载窗口方法。
        /// </summary>
        /// <param name="form"></param>
        private void LoadControl(Form form)
        {
            // Embeds a Form inside panleftTop. WinForms rejects adding a top-level form to a
            // Controls collection, so TopLevel must be false before the Add. Invoke is synchronous
            // and needs the form's handle. The cleared previous controls are removed but not
            // disposed.
            if (panleftTop != null)
            {
                this.Invoke(new Action(() =>
                {
                    panleftTop.Controls.Clear();
                    form.TopLevel = false;
                    form.WindowState = FormWindowState.Normal;
                    form.FormBorderStyle = FormBorderStyle.None;
                    form.Dock = DockStyle.Fill;
                    this.panleftTop.Controls.Add(form);
                    form.Show();
                }));
            }
        }

        /// <summary>
        /// 用来创建另外一个窗口。
        /// </summary>
        /// <param name="frm"></param>
        private void OpenForm(Form frm)
        {
            // Disposed forms are skipped. Setting Normal after Show restores a form that was left
            // minimized.
            if (!frm.IsDisposed)
            {
                frm.ShowInTaskbar = false;
                frm.Show();
                frm.WindowState = FormWindowState.Normal;
            }
        }

        /// <summary>
        /// The counter always goes up, but the service tip sound plays only while the visitor view
        /// is showing.
        /// </summary>
        private void AddVisitor()
        {
            VisitorAsAgentCount++;
            if (panleftTop.Controls[0] is frmVisitor)
            {
                CloseSoundManager.PlaySound(Resources.ServiceTip);
            }
        }

        /// <summary>
        /// The counter always goes down. Only while the visitor view is showing is the current
        /// session marked inactive in the cache (sessionstate 0, actived 0) and removed from the
        /// frmVisitors page. That removal uses a PUSH_VISITOR message whose loginid is the visitor
        /// id.
        /// </summary>
        public void EndVisitor()
        {
            VisitorAsAgentCount--;
            if (panleftTop.Controls[0] is frmVisitor)
            {
                SessionCacheManager.UpdateCacheModel<SessionItem>(new Dictionary<string, object>() { { "sessionstate", 0 }, { "actived", 0 } }, currentsession.userid + "$" + currentsession.visitorid);
                dynamic stParam = new JObject();
                stParam.op = WebServices.PUSH_VISITOR;
                stParam.data = new JObject();

                stParam.data.loginid = currentsession.visitorid;

                cDoc.GetFrame("frmVisitors").ExecuteJavaScript("removeSessionForAgent(" + JsonConvert.SerializeObject(stParam) + ");");
            }
        }

        /// <summary>
        /// 用来推送到服务器端  要么点击断开按钮。要么已经收到坐席离开的消息。
        /// </summary>
        public void EndSessionToIM()
        {
            // Removes the session's skill group from the current user first, then pushes the
            // session to IM with code 2. If the push returns false, a failure dialog is shown.
            SkillManager.RemoveCurrentUserSkill(currentsession.visitorskillgroupcode);
            if (!PushManager.TryPushToIM(2, currentsession.userid, currentsession.visitorid, "", currentsession.subject, currentsession.sessionunid, currentsession.skillscode, currentsession.fromtype, currentsession.regionid, currentsession.unid, this.AddSubForm))
            {
                DialogHelper.ShowDialog(this, "推送失败", this.Text);
            }
        }
        /// <summary>
        /// 加载置顶切换聊天
        /// </summary>
        /// <param name="userid"></param>
        /// <param name="visitorid"></param>
        /// <returns></returns>
        public bool LoadSessionByUseridVisitorId(string userid, string visitorid)
        {
            // If an active session exists for the pair, it is made current and loaded without a
            // data reload. ReloadCurrentSession then loads it again with a reload, so the setup in
            // LoadSingleSessionSync runs twice.
            SessionItem item = SessionCacheManager.LoadActiveSessionByUseridVisitorid(userid, visitorid);
            if (item != null)
            {
                CurrentSession = item;
                LoadSingleSession(CurrentSession, false);
                ReloadCurrentSession();
                return true;
            }
            return false;
        }
        /// <summary>
        /// 用来加载指定的会话。
        /// </summary>
        /// <param name="session"></param>
        public void LoadSingleSession(SessionItem session, bool isReloadData)
        {
            // All session loading runs on the browser control's thread; from another thread it is
            // queued, and this call returns before the load is done.
            if (CEF.InvokeRequired)
            {
                CEF.BeginInvoke(new Action(() =>
                {
                    LoadSingleSessionSync(session, isReloadData);
                }));
            }
            else
            {
                LoadSingleSessionSync(session, isReloadData);
            }
        }
        /// <summary>
        /// Each of the three caches is cleared before its query task starts, so the task fills an
        /// empty cache. Each task is created and started separately and runs on the thread pool.
        /// Only the message task is given a cancellation token; the track and work-order tasks
        /// receive the session and the visitor id.
        /// </summary>
        private void LoadSingleSessionSync(SessionItem session, bool isReloadData)
        {
            if (frmMain.GlobalActionManager != null)
            {
                if (frmMain.GlobalActionManager.InvokeRequired)
                {
                    frmMain.GlobalActionManager.BeginInvoke(new Action(() =>
                    {
                        frmMain.GlobalActionManager.UpdateSession(session);
                    }));
                }
                else
                {
                    frmMain.GlobalActionManager.UpdateSession(session);
                }
            }
            MessageCacheManager.Clear();
            MsgId_cts = new CancellationTokenSource();
            RecMsgTask = new Task(() => QueryMessageTask(MsgId_cts.Token));
            RecMsgTask.Start();

            TrackCacheManager.Clear();
            Track_cts = new CancellationTokenSource();
            RecTrackTask = new Task(() => QueryTrackTask(session));
            RecTrackTask.Start();

            WorkOrderCacheManager.Clear();
            WorkOrder_cts = new CancellationTokenSource();
            RecWorkOrderTask = new Task(() => QueryWorkOrderTask(session.visitorid));
            RecWorkOrderTask.Start();

            // The cursors go back to 0, so the next lookups use keys like "visitorid$0" and start
            // from the first page.
            AppGlobal.CurrentSelectedMsgTicks = 0;
            AppGlobal.CurrentSelectedTrackTicks = 0;
            AppGlobal.CurrentSelectedWorkOrderTicks = 0;

            // A session with no id gives an empty sequence id rather than null.
            AppGlobal.MsgSequenceId = session.sessionid == null ? "" : session.sessionid;

            CurrentSession = session;
            // While the software is open, the messages page goes into live mode. The agent's
            // online state is pushed to the visitor list only when this window has a visitor frame
            // and that frame is found.
            if (IsSoftOpenStatus)
            {
                cDoc.GetFrame("frmMessages").ExecuteJavaScript("SetMessageStatus('live');");

                if (this.HasVisitorFrame)
                {
                    //更新上线状态
                    if (this.cDoc.GetFrame("frmVisitors") != null)
                    {
                        dynamic data = new JObject();
                        data.op = WebServices.UPDATE_ONLINE;
                        data.data = new JObject();
                        data.data.loginid = AppGlobal.CurrentUserJsonModel.userid;//坐席id是唯一了。
                        data.data.tag = AppGlobal.CurrentUserJsonModel.staffname;
                        data.data.online = session.onlinestatus;
                        data.data.usertype = 0;
                        cDoc.GetFrame("frmVisitors").ExecuteJavaScript("updateOnlineStatus(" + JsonConvert.SerializeObject(data) + ");");
                    }
                }
            }
            // Contact and company fields are sent to the tracks page as {msgtype:"tr",
            // track:{...}}; the email appears twice, as email and as vemail.
            dynamic trackdialogs = new JObject();
            trackdialogs.phone = CurrentSession.phone;
            trackdialogs.email = CurrentSession.email;
            trackdialogs.qq = CurrentSession.qq;
            trackdialogs.unid = CurrentSession.unid;
            trackdialogs.regionid = CurrentSession.regionid;
            trackdialogs.staffid = CurrentSession.userid;
            trackdialogs.vtel = CurrentSession.telephone;
            trackdialogs.vname = CurrentSession.nickname;
            trackdialogs.vemail = CurrentSession.email;
            trackdialogs.companyname = CurrentSession.companyname;
            trackdialogs.companyaddress = CurrentSession.companyaddress;
            dynamic listdata = new JObject();
            listdata.msgtype = "tr";
            listdata.track = JObject.FromObject(trackdialogs);
            cDoc.GetFrame("frmTracks").ExecuteJavaScript("CEF_frmTracks_ContextUpdate(" + JsonConvert.SerializeObject(listdata) + ")");
            LastSession = session; //保留最后一个会话。

            BindSessionToAction(session);
            //如果 & 当前的会话不是在会话激活状态。
            if (!CurrentSession.IsAgentOnline)
            {
                // When the agent is not online in this session, the rejection state is reset to
                // null.
                AppGlobal.HasRejected = null;
            }

            // With isReloadData, the page shows its loading indicator and sets up its listener
            // first. LoadAllDataFirst is only queued, so the data arrives after this method and
            // InitScrollTimer have run.
            if (isReloadData)
            {
                cDoc.GetFrame("frmMessages").ExecuteJavaScript("ShowLoading();frmMessages.initTranListener();");
                LoadAllDataFirst();
                InitScrollTimer();
            }
        }

        /// <summary>
        /// 用来重新加载某个会话。
        /// </summary>
        public void ReloadCurrentSession()
        {
            // Does nothing without a current session; otherwise the whole session setup runs again
            // with a data reload.
            if (CurrentSession != null)
            {
                LoadSingleSession(CurrentSession, true);
            }
        }

        /// <summary>
        /// The argument is cast to Icon on the UI thread, so any other type throws there, not in
        /// the caller.
        /// </summary>
        private void FrmMain_OnLoadIcon(object o)
        {
            if (this != null && !this.IsDisposed && this.IsHandleCreated)
            {
                this.BeginInvoke(new Action(() =>
                {
                    this.Icon = (Icon)o;
                }));
            }
        }


        /// <summary>
        /// 讲文件拷贝到指定目录下
        /// 支持的文件类型：html,htm,txt,xml
        /// </summary>
        /// <param name="unid"></param>
        /// <param name="stype"></param>
        private void CopyTemplateToDest(string unid, string stype)
        {
            // Copies every file from the application's template\<stype> folder into
            // <documents>\template_<unid>\<stype>, creating folders as needed and overwriting
            // same-named files. For example, unid "u1" and stype "msg" copy template\msg into
            // template_u1\msg.
            string destdir = AppGlobal.DocumentsFolder + @"\template_" + unid;
            if (!Directory.Exists(destdir))
            {
                Directory.CreateDirectory(destdir);
            }
            string current = AppGlobal.ApplicationBaseDirectory + @"\template\" + stype;
            string destpath = Path.Combine(destdir, stype);
            if (!Directory.Exists(destpath))
            {
                Directory.CreateDirectory(destpath);
            }
            // GetFiles throws when the source template folder does not exist; no check is made
            // before it.
            var filelist = Directory.GetFiles(current);
            foreach (var file in filelist)
            {
                string ext = Path.GetExtension(file);
                // The listed extensions all fall through to default, so every file is copied
                // whatever its extension.
                switch (ext)
                {
                    case ".htm":
                    case ".html":
                    case ".txt":
                    case ".ini":
                    case ".js":
                    case ".xml":
                    default:
                        string name = Path.GetFileName(file);
                        File.Copy(file, Path.Combine(destpath, name), true);
                        break;
                }

            }


            // Only for "msg", compared case-insensitively, files created more than 7 days ago are
            // deleted. A file created 8 days ago has CreationTime plus 7 days before now, so it
            // goes. A failed delete is logged and the loop goes on.
            if (stype.ToLower() == "msg")
            {
                DirectoryInfo root = new DirectoryInfo(destpath);
                foreach (FileInfo file in root.GetFiles())
                {
                    if (file.CreationTime.AddDays(7) < DateTime.Now)
                    {
                        try
                        {
                            file.Delete();
                        }
                        catch (Exception ex)
                        {
                            LogHelper.Log("删除临时文件发生异常：" + ex.ToString());
                        }
                    }
                }
            }

        }
    }
}
