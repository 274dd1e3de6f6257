/*
 * Sets up the main window once it loads. The window is maximized, the operator's login status and
 * account details are shown, and then the form subscribes to the sync client, global notifications
 * and, when configured, the TelsaRen client. It also starts the heartbeat and flash timers and
 * launches the update check, the guide and the startup task. Most notification handlers here pass
 * their event data to page scripts, either by calling a named browser frame ("marketgroup",
 * "newvisitor") or through ExecuteScriptAync. Each handler catches and traces its own exceptions,
 * so a failing script never reaches the code that raised the event.
 */
using Net.HtmlUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Web;
using System.Windows.Forms;
using WCClient.Code;
using WCClient.Code.Models;
using WCClient.Code.WeiXin;

namespace WCClient.Forms
{
    public partial class frmMain : Formium
    {
        #region MainMain

        #region FormLoad

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void frmMain_Load(object sender, EventArgs e)
        {
            this.WindowState = FormWindowState.Maximized;

            //初始化在线状态
            UpdateLoginStatus();
            //初始化抬头
            this.Text = string.Format(Language.主窗口标题, Config.ProductName, WCClient.Code.Config.AccountID, WCClient.Code.Config.OperatorName);
            //初始化窗口底部
            this.ssAccount.ToolTipText = string.Format(Language.账号信息, Config.ProductName, WCClient.Code.Config.AccountID, WCClient.Code.Config.OperatorName);

            // Runs after the title and status bar are filled. Exceptions inside it are caught and
            // traced there, so Load still completes if initialization stops partway.
            InitMainForm();
        }

        #endregion

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitMainForm()
        {
            // One try covers all setup. An exception at any step skips every later subscription,
            // timer start and the startup task, and is only written to Trace.
            try
            {
                #region 检查初始化本地数据

                // Only this block is guarded. The event subscriptions further down are added again
                // every time InitMainForm runs.
                if (this.synchDataClient == null)
                {
                    this.synchDataClient = new SynchData();
                    this.synchDataClient.OnDataChanged += new OnSynchDataSuccessHandler(synchDataClient_OnDataChanged);
                    this.synchDataClient.OnError += new OnSynchDataErrorHandler(synchDataClient_OnError);
                }

                #endregion

                this.visitInfo.Text = Language.访客信息;
                this.chatRecord.Text = Language.聊天记录;
                this.contactList.Text = Language.通讯录;
                this.setting.Text = Language.设置;
                this.quickReply.Text = Language.快捷回复;

                // Tags and local data are loaded before any global event handler is attached.
                SyncTags();
                InitLocalData();

                #region 事件订阅

                // This is a static event on the SynchData type, unlike the instance events wired
                // on synchDataClient above.
                SynchData.OnSynchDataCompleted += new SynchCompletedHandler(Synchronized);
                OperatorNotify.OnSynchCompleted += new SynchCompletedHandler(SynchCompleted);
                // The cache is initialised before MainTranslateComplete is subscribed, because
                // that handler writes into it.
                MessageCacheManager.Init();
                InitNotifyIcon();
                SysShutDown = false;
                AppGlobal.OnNetworkError += new NetworkErrorHandler(RealMain_NetworkNotAvailable);
                OperatorNotify.OnTreatingNotify += new UntreatedNotifyHandler(LoadTreatingSession);
                OperatorNotify.OnUntreatedNotify += new UntreatedNotifyHandler(LoadUntreatSession);
                AppGlobal.OnUnreadNotify += new UnreadNotifyHandler(UnreadCount_Notify);
                AppGlobal.OnDisplayTip += new DisplayTipHandler(ShowTip);
                AppGlobal.OnSettingUpdate += new SettingUpdateHandler(ProcessSetting_OpSettingNotify);
                AppGlobal.OnIgnoreAllUnread += new IgnoreAllUnreadHandler(IgnoreGroupUnread_Notify);
                AppGlobal.OnSelectVisitorChat += new SelectVisitorChatHandler(OnVisitorChanged);
                AppGlobal.OnAutoTranslateCompleted += new TranslateCompletedHandler(MainTranslateComplete);       //翻译事件

                #endregion

                // The heartbeat fires every 120000 ms, which is two minutes. The flash timer ticks
                // every 500 ms, twice a second.
                this.heartbeatTimer.Interval = 120000;
                this.heartbeatTimer.Start();
                this.flashTimer.Interval = 500;
                this.flashTimer.Start();

                // All TelsaRen handlers are attached before Initialize and Start, so any event
                // raised once the client starts already has a handler.
                if (Config.TelsaRenBind)
                {
                    TelsaRenClient.Instance.OnLoginFail += new OnTelsaRenLoginFailHandler(OnTelsaRenLoginFail);               //登录失败
                    TelsaRenClient.Instance.OnLoginSuccess += new OnTelsaRenLoginSuccessHandler(OnTelsaRenLoginSuccess);      //登录成功
                    TelsaRenClient.Instance.OnContactUpdate += new OnTelsaRenContactUpdateHandler(OnTelsaRenContactUpdate);  //通讯录更新事件
                    TelsaRenClient.Instance.OnLogout += new OnTelsaRenLogoutHandler(OnTelsaRenLogout);                  //退出登录事件
                    TelsaRenClient.Instance.OnMsgSent += new OnTelsaRenMsgSentEventHandler(OnTelsaRenMsgSent);               //消息发送完成事件
                    TelsaRenClient.Instance.OnMsgRecved += new OnTelsaRenMsgRecvedEventHandler(OnTelsaRenMsgRecved);          //消息收到事件
                    TelsaRenClient.Instance.OnMsgSentResult += new OnTelsaRenMsgSentResultEventHandler(OnTelsaRenMsgSentResult);  //消息发送结果事件
                    TelsaRenClient.Instance.OnWXSync += new OnTelsaRenWXSyncEventHandler(OnTelsaRenWXSync);               //消息同步上传事件
                    TelsaRenClient.Instance.OnChatListUpdate += new OnTelsaRenChatListUpdateHandler(OnTelsaRenChatListUpdate);
                    TelsaRenClient.Instance.OnWXOffline += new OnTelsaRenWXOfflineHandler(OnTelsaRenWXOffline);             //微信掉线事件
                    TelsaRenClient.Instance.OnChatUpdate += new OnTelsaRenChatUpdateEventHandler(OnTelsaRenChatUpdate);       //聊天更新事件
                    TelsaRenClient.Initialize();
                    TelsaRenClient.Instance.Start();

                    Trace.WriteLine("开启迷雅云登录检测！！！");
                }

                #region 检查用户设置

                // Only the value 1 enables the check. CheckUpdate runs on a background thread, so
                // it does not block loading and does not keep the process alive after the form
                // closes.
                if (Config.UserSetting.AutoUpdate == 1)
                {
                    Thread updateThread = new Thread(new ThreadStart(CheckUpdate));
                    updateThread.IsBackground = true;
                    updateThread.Start();
                }
                HotKeyScreenShot_Reg(false);

                #endregion

                // The guide is shown only when Modular matches GuideModular exactly and ShowGuide
                // converts to true. If Convert.ToBoolean cannot parse the value, the catch below
                // runs and RunStartupTaskAsync is skipped.
                if (string.Compare(Config.Modular, Config.GuideModular) == 0 && Convert.ToBoolean(Config.ShowGuide))
                {
                    this.ShowGuide();
                }
                RunStartupTaskAsync();
            }
            catch (Exception ex)
            {
                Trace.WriteLine(string.Format("InitMainForm ---> {0}", ex.ToString()));
            }
        }

        #region 更新界面在线状态

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateLoginStatus()
        {
            ConfigStatus();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ConfigStatus()
        {
            try
            {
                // The stored integer is cast without validation. A value that matches none of the
                // five named states falls to the final else and shows the online text.
                EnumOperatorStatus loginStatus = (EnumOperatorStatus)Config.LoginStatus;
                bool isOnline = loginStatus == EnumOperatorStatus.online;
                bool isBusy = loginStatus == EnumOperatorStatus.busy;
                bool isLeave = loginStatus == EnumOperatorStatus.leave;
                bool isOffline = loginStatus == EnumOperatorStatus.offline;
                bool isHide = loginStatus == EnumOperatorStatus.hide;
                if (isOnline)
                {
                    this.ssAccount.Text = Language.在线;
                }
                else if (isBusy)
                {
                    this.ssAccount.Text = Language.忙碌;
                }
                else if (isLeave)
                {
                    this.ssAccount.Text = Language.离开;
                }
                else if (isOffline)
                {
                    this.ssAccount.Text = Language.离线;
                }
                else if (isHide)
                {
                    this.ssAccount.Text = Language.隐身;
                }
                else
                {
                    this.ssAccount.Text = Language.在线;
                }
                // The page receives the enum's integer value, not the localized label, so the
                // status bar and the script can differ for an unnamed value.
                ExecuteScriptAync(string.Format("SetOnlineStatus({0})", (int)loginStatus));
            }
            catch (Exception ex)
            {
                Trace.WriteLine(string.Format("ConfigStatus ---> {0}", ex.ToString()));
            }
        }

        #endregion

        #endregion
    }

    public partial class frmMain
    {
        #region 消息翻译

        //消息翻译
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void MainTranslateComplete(object a)
        {
            try
            {
                // The as-cast below also turns any argument that is not a MessageItem into null,
                // which is ignored.
                if (a == null)
                {
                    return;
                }
                MessageItem msg = a as MessageItem;
                if (msg == null || string.IsNullOrWhiteSpace(msg.translate))
                {
                    return;
                }
                // The cache entry key is built from the recipient. For example, to = "abc" gives
                // "chatMessage(abc)", and that entry's "message" field is replaced with the
                // translated text.
                MessageCacheManager.UpdateCacheModel<MessageItem>(new Dictionary<string, object>
                    {
                        {
                            "message",

                            msg.translate
                        }
                    }, string.Concat("chatMessage(", msg.to, ")"));
                // The UI is updated only when this runs off the UI thread and the form is not
                // disposed. If the event is raised on the UI thread, only the cache changes.
                // Invoke blocks the caller until UpdateTranslatedMessage finishes.
                if (this.InvokeRequired && !this.IsDisposed)
                {
                    this.Invoke(new Action(() =>
                    {
                        UpdateTranslatedMessage(msg);
                    }));
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(string.Format("MainTranslateComplete ---> {0}", ex.ToString()));
            }
        }

        #endregion

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnVisitorChanged(string visitorID)
        {
            try
            {
                GuideStepCompleted(false);
                // The ID is JavaScript-string-encoded, so quotes or backslashes in it stay inside
                // the focusOnChat string literal.
                this.Chromium.Browser.GetFrame("marketgroup").ExecuteJavascript(string.Format("focusOnChat(\"{0}\")", HttpUtility.JavaScriptStringEncode(visitorID)));
            }
            catch (Exception ex)
            {
                Trace.WriteLine(string.Format("OnVisitorChanged ---> {0}", ex.ToString()));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void IgnoreGroupUnread_Notify()
        {
            try
            {
                // The group argument is always the literal "0".
                this.Chromium.Browser.GetFrame("marketgroup").ExecuteJavascript("ignoreGroupUnread(\"0\")");
            }
            catch (Exception ex)
            {
                Trace.WriteLine(string.Format("IgnoreGroupUnread_Notify ---> {0}", ex.ToString()));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ProcessSetting_OpSettingNotify(string key, object value)
        {
            try
            {
                JObject jObj = new JObject();
                if (!string.IsNullOrWhiteSpace(key))
                {
                    // A non-empty key sends just that one setting. For example, key "sound" with
                    // value 1 produces userSettingChanged({"sound":1}), and a null value becomes
                    // JSON null. A blank key sends the whole UserSetting object under "setting".
                    jObj[key] = value == null ? null : JToken.FromObject(value);
                }
                else
                {
                    jObj["setting"] = JToken.FromObject(Config.UserSetting);
                }
                // Formatting.None keeps the JSON on one line, so it can be embedded directly as a
                // script argument.
                ExecuteScriptAync(string.Format("userSettingChanged({0})", jObj.ToString(Formatting.None)));
            }
            catch (Exception ex)
            {
                Trace.WriteLine(string.Format("ProcessSetting_OpSettingNotify ---> {0}", ex.ToString()));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UnreadCount_Notify(int unreadCount)
        {
            try
            {
                // The count is inserted as a bare number literal, for example
                // unreadCountUpdate(4).
                ExecuteScriptAync(string.Format("unreadCountUpdate({0})", unreadCount));
            }
            catch (Exception ex)
            {
                Trace.WriteLine(string.Format("UnreadCount_Notify ---> {0}", ex.ToString()));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LoadUntreatSession(int unreadCount, int onlyCount)
        {
            try
            {
                // Both counts are joined into the call. For example, 3 and 1 produce
                // loadUntreatSession(3,1) in the "newvisitor" frame.
                this.Chromium.Browser.GetFrame("newvisitor").ExecuteJavascript(string.Concat(new object[] { "loadUntreatSession(", unreadCount, ",", onlyCount, ")" }));
            }
            catch (Exception ex)
            {
                Trace.WriteLine(string.Format("LoadUntreatSession ---> {0}", ex.ToString()));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LoadTreatingSession(int waitCount, int mwaitCount)
        {
            try
            {
                // Only waitCount reaches the script. For example, 5 produces
                // loadTreatingSession(5).
                this.Chromium.Browser.GetFrame("newvisitor").ExecuteJavascript(string.Format("loadTreatingSession({0})", waitCount));
            }
            catch (Exception ex)
            {
                Trace.WriteLine(string.Format("LoadTreatingSession ---> {0}", ex.ToString()));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowTip(string message, bool negativeFeedback)
        {
            try
            {
                // The message is escaped before being placed inside a double-quoted script
                // argument. negativeFeedback picks showRightTip1 instead of showRightTip.
                string text = HttpUtility.JavaScriptStringEncode(message);
                if (negativeFeedback)
                {
                    ExecuteScriptAync(string.Format("showRightTip1(\"{0}\")", text));
                }
                else
                {
                    ExecuteScriptAync(string.Format("showRightTip(\"{0}\")", text));
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(string.Format("ShowTip ---> {0}", ex.ToString()));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RunStartupTaskAsync()
        {
            // The delegate's BeginInvoke runs RunStartupTask on a thread-pool thread without
            // waiting for it. With no callback and no EndInvoke, its result and any exception it
            // throws are never observed here.
            new Action(RunStartupTask).BeginInvoke(null, null);
        }
    }
}
