/*
 * Prepares the main form once it loads. The window is maximized, the tray icon and title are set
 * from Config, and InitializeMain then wires this form to events from SynchData, EventCenter,
 * AppGlobal and, when bound, WeiXinApp. After that it starts the two timers, the optional update
 * check, the guide and background loading. The event handlers forward counts, settings, tips,
 * visitor selection and translations into the embedded page, through ExecuteJavascript or a
 * Chromium frame. Every handler catches its own exceptions and writes them to LogHelper instead of
 * letting them reach the raising event.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code;
using WCClient.Code.Models;
using WCClient.Code.WeiXin;

namespace WCClient.Forms
{
    public partial class frmMain : Net.HtmlUI.Formium
    {
        /// <summary>
        /// The tray icon is set through RefreshLoginStatus before the title and tray text are
        /// formatted. InitializeMain comes last, so the icon already matches Config.LoginStatus
        /// while handlers are being attached.
        /// </summary>
        private void frmMain_Load(object sender, EventArgs e)
        {
            this.WindowState = FormWindowState.Maximized;
            RefreshLoginStatus();
            this.Text = string.Format(Properties.Resources.TitleFormat, Properties.Resources.AppName, Config.AccountID, Config.OperatorName);
            notifyIcon.Text = string.Format(Properties.Resources.TrayTextFormat, Properties.Resources.AppName, Config.AccountID, Config.OperatorName);
            InitializeMain();
        }

        private void RefreshLoginStatus()
        {
            UpdateStatusIcon();
        }

        private void UpdateStatusIcon()
        {
            try
            {
                // Casting an int to an enum never fails. A LoginStatus value that matches none of
                // the five members reaches the final else and shows the online icon.
                EnumOperatorStatus status = (EnumOperatorStatus)Config.LoginStatus;
                if (status == EnumOperatorStatus.online)
                {
                    notifyIcon.Icon = Properties.Resources.StatusOnline;
                }
                else if (status == EnumOperatorStatus.busy)
                {
                    notifyIcon.Icon = Properties.Resources.StatusBusy;
                }
                else if (status == EnumOperatorStatus.leave)
                {
                    notifyIcon.Icon = Properties.Resources.StatusLeave;
                }
                else if (status == EnumOperatorStatus.offline)
                {
                    notifyIcon.Icon = Properties.Resources.StatusOffline;
                }
                else if (status == EnumOperatorStatus.hide)
                {
                    notifyIcon.Icon = Properties.Resources.StatusHide;
                }
                else
                {
                    notifyIcon.Icon = Properties.Resources.StatusOnline;
                }

                // The page gets the integer form of status, not the chosen icon. A value outside
                // the enum is therefore passed through unchanged even though the online icon is
                // shown.
                ExecuteJavascript(string.Concat("", (int)status, ""));
            }
            catch (Exception ex)
            {
                LogHelper.WriteError(string.Concat("", ex.ToString()));
            }
        }

        private void InitializeMain()
        {
            try
            {
                // The null check keeps a single SynchData and attaches its success and error
                // handlers only once. The subscriptions further down have no such guard, so each
                // call of InitializeMain adds them again.
                if (synchData == null)
                {
                    synchData = new SynchData();
                    synchData.OnSynchDataSuccess += new OnSynchDataSuccessHandler(SynchData_OnSuccess);
                    synchData.OnSynchDataError += new OnSynchDataErrorHandler(SynchData_OnError);
                }

                tsmiOnline.Image = Properties.Resources.MenuOnline;
                tsmiBusy.Image = Properties.Resources.MenuBusy;
                tsmiLeave.Image = Properties.Resources.MenuLeave;
                tsmiOffline.Image = Properties.Resources.MenuOffline;
                tsmiHide.Image = Properties.Resources.MenuHide;

                InitTrayMenu();
                InitChatManager();

                // Both synch-completed handlers are attached before StartService, so completions
                // raised once the service runs reach this form.
                EventCenter.OnContactSynchCompleted += new SynchCompletedHandler(OnContactSynchCompleted);
                EventCenter.OnChatSynchCompleted += new SynchCompletedHandler(OnChatSynchCompleted);
                EventCenter.StartService();
                InitUnreadCount();
                SysShutDown = false;

                AppGlobal.OnNetworkError += new NetworkErrorHandler(OnNetworkError);
                EventCenter.OnUntreatedCountNotify += new UntreatedNotifyHandler(OnUntreatedCountNotify);
                EventCenter.OnUntreatedNotify += new UntreatedNotifyHandler(OnUntreatedNotify);
                AppGlobal.OnUnreadNotify += new UnreadNotifyHandler(OnUnreadNotify);
                AppGlobal.OnDisplayTip += new DisplayTipHandler(OnDisplayTip);
                AppGlobal.OnSettingUpdate += new SettingUpdateHandler(OnSettingUpdate);
                AppGlobal.OnIgnoreAllUnread += new IgnoreAllUnreadHandler(OnIgnoreAllUnread);
                AppGlobal.OnSelectVisitorChat += new SelectVisitorChatHandler(OnSelectVisitorChat);
                AppGlobal.OnAutoTranslateCompleted += new TranslateCompletedHandler(OnTranslateCompleted);

                // timerSync fires every 120000 ms, which is two minutes, and timerRefresh every
                // 500 ms, which is twice a second.
                timerSync.Interval = 120000;
                timerSync.Start();
                timerRefresh.Interval = 500;
                timerRefresh.Start();

                // Only when Config.TelsaRenBind is set are these eleven handlers attached. They
                // come before Init, Start and Connect so that events raised during startup already
                // have a listener.
                if (Config.TelsaRenBind)
                {
                    WeiXinApp.Instance.OnTelsaRenLoginFail += new OnTelsaRenLoginFailHandler(TelsaRen_LoginFail);
                    WeiXinApp.Instance.OnTelsaRenLoginSuccess += new OnTelsaRenLoginSuccessHandler(TelsaRen_LoginSuccess);
                    WeiXinApp.Instance.OnTelsaRenContactUpdate += new OnTelsaRenContactUpdateHandler(TelsaRen_ContactUpdate);
                    WeiXinApp.Instance.OnTelsaRenLogout += new OnTelsaRenLogoutHandler(TelsaRen_Logout);
                    WeiXinApp.Instance.OnTelsaRenMsgSent += new OnTelsaRenMsgSentEventHandler(TelsaRen_MsgSent);
                    WeiXinApp.Instance.OnTelsaRenMsgRecved += new OnTelsaRenMsgRecvedEventHandler(TelsaRen_MsgRecved);
                    WeiXinApp.Instance.OnTelsaRenMsgSentResult += new OnTelsaRenMsgSentResultEventHandler(TelsaRen_MsgSentResult);
                    WeiXinApp.Instance.OnTelsaRenWXSync += new OnTelsaRenWXSyncEventHandler(TelsaRen_WXSync);
                    WeiXinApp.Instance.OnTelsaRenChatListUpdate += new OnTelsaRenChatListUpdateHandler(TelsaRen_ChatListUpdate);
                    WeiXinApp.Instance.OnTelsaRenWXOffline += new OnTelsaRenWXOfflineHandler(TelsaRen_WXOffline);
                    WeiXinApp.Instance.OnTelsaRenChatUpdate += new OnTelsaRenChatUpdateEventHandler(TelsaRen_ChatUpdate);
                    TelsaRenClient.Init();
                    WeiXinApp.Instance.Start();
                    TelsaRenManager.Current.Connect("");
                }

                // The update check runs only when AutoUpdate equals exactly 1. Because the thread
                // is a background thread, it does not keep the process alive after the form
                // closes.
                if (Config.UserSetting.AutoUpdate == 1)
                {
                    Thread updateThread = new Thread(new ThreadStart(CheckUpdate));
                    updateThread.IsBackground = true;
                    updateThread.Start();
                }

                HotKeyScreenShot_Reg(false);

                bool showGuide;
                // If GuideVersion differs from the compared literal, the guide is skipped without
                // calling NeedGuide. Otherwise NeedGuide(GuideKey) decides.
                if (string.Compare(Config.GuideVersion, "") != 0)
                {
                    showGuide = false;
                }
                else
                {
                    showGuide = Config.NeedGuide(Config.GuideKey);
                }

                if (showGuide)
                {
                    ShowGuide();
                }

                // Background loading is started last, after all handlers and timers are in place.
                StartBackgroundWork();
            }
            catch (Exception ex)
            {
                // Any exception above ends the remaining steps. For example, if Connect throws,
                // the update check, hotkey registration, guide and background work are all skipped
                // and the error is only logged.
                LogHelper.WriteError(string.Concat("", ex.ToString()));
            }
        }

        /// <summary>
        /// The translation is written to MessageCacheManager before the handle check. The cache
        /// therefore keeps it even when the form is gone, and only the on-screen update is dropped.
        /// </summary>
        private void OnTranslateCompleted(object result)
        {
            try
            {
                if (result == null)
                {
                    return;
                }

                MessageItem msg = result as MessageItem;
                if (msg == null || string.IsNullOrEmpty(msg.Translation))
                {
                    return;
                }

                MessageCacheManager.UpdateCacheModel<MessageItem>(new Dictionary<string, object>() { { "", msg.Translation } }, string.Concat("", msg.MsgId, ""));

                // Invoke throws on a control without a handle or one already disposed, so this
                // check returns early instead.
                if (!this.IsHandleCreated || this.IsDisposed)
                {
                    return;
                }

                // Invoke blocks until ShowTranslation has run on the UI thread, and that thread
                // owns the form's controls.
                this.Invoke(new Action(() => ShowTranslation(msg)));
            }
            catch (Exception ex)
            {
                LogHelper.WriteError(string.Concat("", ex.ToString()));
            }
        }

        private void OnSelectVisitorChat(string visitorId)
        {
            try
            {
                // SwitchPanel(false) runs before the script, so the panel switch comes first and
                // the visitorId is then passed to the frame's script.
                SwitchPanel(false);
                Chromium.Browser.GetFrame("").ExecuteJavascript(string.Concat("", visitorId, ""));
            }
            catch (Exception ex)
            {
                LogHelper.WriteError(string.Concat("", ex.ToString()));
            }
        }

        private void OnIgnoreAllUnread()
        {
            try
            {
                Chromium.Browser.GetFrame("").ExecuteJavascript("");
            }
            catch (Exception ex)
            {
                LogHelper.WriteError(string.Concat("", ex.ToString()));
            }
        }

        /// <summary>
        /// A non-empty key produces a single-property object, with a null value kept as JSON null.
        /// For example, key k with value 14 gives {"k":14}. A null or empty key instead serializes
        /// the whole Config.UserSetting under one fixed property.
        /// </summary>
        private void OnSettingUpdate(string key, object value)
        {
            try
            {
                JObject setting = new JObject();
                if (!string.IsNullOrEmpty(key))
                {
                    setting.Add(key, value == null ? null : JToken.FromObject(value));
                }
                else
                {
                    setting.Add("", JToken.FromObject(Config.UserSetting));
                }

                // Formatting.None produces the JSON on one line with no indentation before it is
                // embedded in the script.
                ExecuteJavascript(string.Concat("", setting.ToString(Formatting.None), ""));
            }
            catch (Exception ex)
            {
                LogHelper.WriteError(string.Concat("", ex.ToString()));
            }
        }

        private void OnUnreadNotify(int count)
        {
            try
            {
                ExecuteJavascript(string.Concat("", count, ""));
            }
            catch (Exception ex)
            {
                LogHelper.WriteError(string.Concat("", ex.ToString()));
            }
        }

        /// <summary>
        /// Both count and total are placed into the script, in that order.
        /// </summary>
        private void OnUntreatedNotify(int count, int total)
        {
            try
            {
                Chromium.Browser.GetFrame("").ExecuteJavascript(string.Concat(new object[] { "", count, "", total, "" }));
            }
            catch (Exception ex)
            {
                LogHelper.WriteError(string.Concat("", ex.ToString()));
            }
        }

        /// <summary>
        /// Although total is received here, only count is sent to the page.
        /// </summary>
        private void OnUntreatedCountNotify(int count, int total)
        {
            try
            {
                Chromium.Browser.GetFrame("").ExecuteJavascript(string.Concat("", count, ""));
            }
            catch (Exception ex)
            {
                LogHelper.WriteError(string.Concat("", ex.ToString()));
            }
        }

        /// <summary>
        /// display only chooses between the two script calls. Both of them carry the same tip text.
        /// </summary>
        private void OnDisplayTip(string tip, bool display)
        {
            try
            {
                if (display)
                {
                    ExecuteJavascript(string.Concat("", tip, ""));
                }
                else
                {
                    ExecuteJavascript(string.Concat("", tip, ""));
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteError(string.Concat("", ex.ToString()));
            }
        }

        /// <summary>
        /// BeginInvoke with no callback queues LoadBackgroundData asynchronously. InitializeMain
        /// does not wait for it, and any result or exception is not observed here.
        /// </summary>
        private void StartBackgroundWork()
        {
            new Action(LoadBackgroundData).BeginInvoke(null, null);
        }

        /// <summary>
        /// code and message are not used. The balloon always shows the fixed NetworkErrorTip
        /// resource, under the app name, for 3000 ms.
        /// </summary>
        private void OnNetworkError(int code, string message)
        {
            try
            {
                int timeout = 3000;
                string title = Properties.Resources.AppName;
                notifyIcon.ShowBalloonTip(timeout, title, Properties.Resources.NetworkErrorTip, ToolTipIcon.Warning);
            }
            catch (Exception ex)
            {
                LogHelper.WriteError(string.Concat("", ex.ToString()));
            }
        }
    }
}
