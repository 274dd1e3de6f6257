/*
 * Runs the main window's startup and passes application events on to the embedded web UI. On load
 * the window maximises and shows the operator's status. InitData then creates the sync object
 * once, subscribes this form to static SynchData and AppGlobal events, and starts timers. When
 * Config.TelsaRenBind is set it also starts the WeiXin client, and it finishes by starting
 * LoadData in the background. The handlers below turn each event into a JavaScript call, either
 * through ExecuteJavascript or on the named frames "webViewBrowser" and "webViewQuickReply". Each
 * handler logs its exceptions through LogHelper and does not rethrow them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using System.Web;
using System.Windows.Forms;
using WCClient.Code.Models;
using WCClient;
using WCClient.Code;
using WCClient.Code.WeiXin;
using Net.HtmlUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ThoughtWorks.QRCode.Codec;


namespace WCClient.Forms
{
    public partial class frmMain : Formium
    {
        /// <summary>
        /// InitForm runs before the title lines, so the status text that UpdateLoginStatus puts in
        /// txtTitle is replaced by the formatted version text two lines later.
        /// </summary>
        private void frmMain_Load(object sender, EventArgs e)
        {
            WindowState = FormWindowState.Maximized;
            InitForm();
            Text = string.Format(APP_VERSION, Config.AccountID, Config.OperatorName);
            txtTitle.Text = string.Format(APP_VERSION, Config.AccountID, Config.OperatorName);
            // InitData is called only after the window state and title are set.
            InitData();
        }
        private void InitForm()
        {
            UpdateLoginStatus();
        }
        /// <summary>
        /// Shows the status as a label in txtTitle, then sends the same status as an integer to the
        /// page's getLoginStatus.
        /// </summary>
        private void UpdateLoginStatus()
        {
            try
            {
                // The cast does not check the value, so any integer is accepted; one that matches
                // none of the five cases falls to the last branch, which shows the online text.
                EnumOperatorStatus loginStatus = (EnumOperatorStatus)Config.LoginStatus;
                bool isOnline = loginStatus == EnumOperatorStatus.online;
                bool isBusy = loginStatus == EnumOperatorStatus.busy;
                bool isLeave = loginStatus == EnumOperatorStatus.leave;
                bool isOffline = loginStatus == EnumOperatorStatus.offline;
                bool isHide = loginStatus == EnumOperatorStatus.hide;
                if (isOnline)
                {
                    // PadRight(10, ideographic space) pads every label to ten full-width
                    // characters so they share one width; the seven-character label here gets
                    // three spaces.
                    txtTitle.Text = ("【 " + ("当前状态:在线").PadRight(20 / 2, '　') + " 】");
                }
                else if (isBusy)
                {
                    txtTitle.Text = ("【 " + ("当前状态:忙碌").PadRight(20 / 2, '　') + " 】");
                }
                else if (isLeave)
                {
                    txtTitle.Text = ("【 " + ("当前状态:暂离").PadRight(20 / 2, '　') + " 】");
                }
                else if (isOffline)
                {
                    txtTitle.Text = ("【 " + ("当前状态:离线").PadRight(20 / 2, '　') + " 】");
                }
                else if (isHide)
                {
                    txtTitle.Text = ("【 " + ("当前状态:隐身").PadRight(20/2,'　') + " 】");
                }
                else
                {
                    txtTitle.Text = ("【 " + ("当前状态:在线").PadRight(20 / 2, '　') + " 】");
                }
                ExecuteJavascript("getLoginStatus(" + (int)loginStatus + ")");
            }
            catch(Exception ex)
            {
                LogHelper.WriteLog(ex.ToString());

            }
        }

        /// <summary>
        /// synchData is created and its instance events are hooked only when it is still null. The
        /// static events below are added with += each time this method runs.
        /// </summary>
        private void InitData()
        {
            try
            {
                bool bNoSynchData = synchData == null;
                if (bNoSynchData)
                {
                    synchData = new SynchData();
                    synchData.OnSynchDataSuccess += new OnSynchDataSuccessHandler(OnSynchDataSuccess);
                    synchData.OnSynchDataError += new OnSynchDataErrorHandler(OnSynchDataError);
                }

                picLogo.Image = Properties.Resources.logo;
                btnSetting.Image = Properties.Resources.setting;
                btnMin.Image = Properties.Resources.min;
                btnMax.Image = Properties.Resources.max;
                btnClose.Image = Properties.Resources.close;

                InitChatView();
                InitQuickReply();

                // SynchData (the type name) exposes static events, while synchData is the instance
                // created above.
                SynchData.SynchCompleted += new SynchCompletedHandler(OnSynchCompleted);
                SynchData.MessageSynchCompleted += new SynchCompletedHandler(OnMessageSynchCompleted);
                MessageCacheManager.Init();
                InitNotifyIcon();

                SysShutDown = false;

                AppGlobal.OnNetworkError += new NetworkErrorHandler(OnNetworkError);
                SynchData.UntreatedCountNotify += new UntreatedNotifyHandler(OnUntreatedCountNotify);
                SynchData.UntreatedNotify += new UntreatedNotifyHandler(OnUntreatedNotify);
                AppGlobal.OnUnreadNotify += new UnreadNotifyHandler(OnUnreadNotify);
                AppGlobal.OnDisplayTip += new DisplayTipHandler(DisplayTip);
                AppGlobal.OnSettingUpdate += new SettingUpdateHandler(OnSettingUpdate);
                AppGlobal.OnIgnoreAllUnread += new IgnoreAllUnreadHandler(IgnoreAllUntreated);
                AppGlobal.OnSelectVisitorChat += new SelectVisitorChatHandler(SelectVisitorChat);
                AppGlobal.OnAutoTranslateCompleted += new TranslateCompletedHandler(Translate_Completed);

                // timerTranslate fires every 120000 ms (two minutes) and timerCheckStatus every
                // 500 ms.
                timerTranslate.Interval = 120000;
                timerTranslate.Start();
                timerCheckStatus.Interval = 500;
                timerCheckStatus.Start();

                bool bTelsaRenBind = Config.TelsaRenBind;
                // All WeiXinApp handlers are attached before Start, so events raised during
                // startup already reach this form.
                if (bTelsaRenBind)
                {
                    WeiXinApp.Instance.OnTelsaRenLoginFail += new OnTelsaRenLoginFailHandler(OnTelsaRenLoginFail);
                    WeiXinApp.Instance.OnTelsaRenLoginSuccess += new OnTelsaRenLoginSuccessHandler(OnTelsaRenLogin);
                    WeiXinApp.Instance.OnTelsaRenContactUpdate += new OnTelsaRenContactUpdateHandler(OnTelsaRenContactUpdate);
                    WeiXinApp.Instance.OnTelsaRenLogout += new OnTelsaRenLogoutHandler(OnTelsaRenLogout);
                    WeiXinApp.Instance.OnTelsaRenMsgSent += new OnTelsaRenMsgSentEventHandler(OnTelsaRenMsgSent);
                    WeiXinApp.Instance.OnTelsaRenMsgRecved += new OnTelsaRenMsgRecvedEventHandler(OnTelsaRenMsgRecv);
                    WeiXinApp.Instance.OnTelsaRenMsgSentResult += new OnTelsaRenMsgSentResultEventHandler(OnTelsaRenMsgSentResult);
                    WeiXinApp.Instance.OnTelsaRenWXSync += new OnTelsaRenWXSyncEventHandler(OnTelsaRenWXSync);
                    WeiXinApp.Instance.OnTelsaRenChatListUpdate += new OnTelsaRenChatListUpdateHandler(OnTelsaRenChatListUpdate);
                    WeiXinApp.Instance.OnTelsaRenWXOffline += new OnTelsaRenWXOfflineHandler(OnTelsaRenWXOffline);
                    WeiXinApp.Instance.OnTelsaRenChatUpdate += new OnTelsaRenChatUpdateEventHandler(OnTelsaRenChatUpdate);
                    WXUtilities.InitPlugin();
                    WeiXinApp.Instance.Start();
                    LogHelper.WriteLog("chat_main 初始化completed");
                }

                bool bAutoUpdate = Config.UserSetting.AutoUpdate == 1;
                // Only a stored value of exactly 1 turns on the check. CheckUpdate runs on a
                // background thread, so the UI is not blocked and the thread does not keep the
                // process alive at exit.
                if (bAutoUpdate)
                {
                    Thread t = new Thread(new ThreadStart(CheckUpdate));
                    t.IsBackground = true;
                    t.Start();
                }

                HotKeyScreenShot_Reg(false);

                // The guide shows only when the stored flag is exactly "False" (string.Compare is
                // case-sensitive) and the guide file exists. A null flag compares as less than
                // "False", so no guide is shown.
                bool bShowStartGuide = string.Compare(MessageCacheManager.GetUIConfig(ConfigKey.System_StartGuideRead), "False") == 0 && File.Exists(Config.StartGuideFile);
                if (bShowStartGuide)
                {
                    ShowGuide();
                }

                // Data loading starts last, after every handler above has been attached.
                LoadDataAsync();
            }
            catch (Exception ex)
            {
                // Any exception stops the remaining steps of InitData at that point; the steps
                // already done stay in effect.
                LogHelper.WriteLog("InitData:" + ex.ToString());
            }
        }

        /// <summary>
        /// Objects that are not a MessageItem, and messages with an empty TranslateContent, are
        /// ignored. Otherwise the cached row with the same MsgIndex gets the translation, and the
        /// visitor's chat view is redrawn.
        /// </summary>
        private void Translate_Completed(object obj)
        {
            try
            {
                if (obj == null)
                {
                    return;
                }
                MessageItem msg = obj as MessageItem;
                if (msg == null || string.IsNullOrEmpty(msg.TranslateContent))
                {
                    return;
                }
                MessageCacheManager.UpdateCacheModel<MessageItem>(new Dictionary<string, object>() { { "TranslateContent", msg.TranslateContent } }, "MsgIndex = '" + msg.MsgIndex + "'");
                // Invoke marshals UpdateChatView onto the UI thread and blocks the caller until it
                // finishes. It is skipped when the window has no handle yet or has been disposed,
                // because Invoke would throw in those cases.
                if (IsHandleCreated && !IsDisposed)
                {
                    this.Invoke(new Action(delegate
                    {
                        UpdateChatView(msg.VisitorID);
                    }));
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("Translate_Completed:" + ex.ToString());
            }
        }

        /// <summary>
        /// Closes the quick-reply panel, then tells the chat frame which visitor to show.
        /// </summary>
        private void SelectVisitorChat(string sVisitorID)
        {
            try
            {
                ShowQuickReply(false);
                // JavaScriptStringEncode escapes quotes and backslashes, so the ID cannot end the
                // single-quoted literal early.
                Chromium.Browser.GetFrame("webViewBrowser").ExecuteJavascript("visitorChangeEvent('" + HttpUtility.JavaScriptStringEncode(sVisitorID) + "')");
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("SelectVisitorChat:" + ex.ToString());
            }
        }

        private void IgnoreAllUntreated()
        {
            try
            {
                Chromium.Browser.GetFrame("webViewBrowser").ExecuteJavascript("onReqIgnoreAllUntreated()");
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("IgnoreAllUntreated:" + ex.ToString());
            }
        }

        /// <summary>
        /// With a key, sends a one-property object. For example, ("AutoUpdate", 1) gives
        /// settingUpdate({"AutoUpdate":1}), and a null value becomes JSON null. With a null or
        /// empty key, the whole Config.UserSetting is sent under "UserSetting".
        /// </summary>
        private void OnSettingUpdate(string sKey, object value)
        {
            try
            {
                JObject setting = new JObject();
                bool bHasKey = !string.IsNullOrEmpty(sKey);
                if (bHasKey)
                {
                    setting.Add(sKey, value == null ? null : JToken.FromObject(value));
                }
                else
                {
                    setting.Add("UserSetting", JToken.FromObject(Config.UserSetting));
                }
                // Formatting.None keeps the JSON on one line inside the call text.
                ExecuteJavascript("settingUpdate(" + setting.ToString(Formatting.None) + ")");
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("OnSettingUpdate:" + ex.ToString());
            }
        }

        private void OnUnreadNotify(int iCount)
        {
            try
            {
                // The count goes into the call as a bare integer literal.
                ExecuteJavascript("unreadNotify(" + iCount + ")");
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("OnUnreadNotify:" + ex.ToString());
            }
        }

        /// <summary>
        /// Sends both counts to the quick-reply frame. For example, (3, 10) becomes
        /// untreatedNotify(3,10).
        /// </summary>
        private void OnUntreatedNotify(int iUntreated, int iTotal)
        {
            try
            {
                Chromium.Browser.GetFrame("webViewQuickReply").ExecuteJavascript(string.Concat(new object[] { "untreatedNotify(", iUntreated, ",", iTotal, ")" }));
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("OnUntreatedNotify:" + ex.ToString());
            }
        }

        /// <summary>
        /// Same source and frame as OnUntreatedNotify, but only the untreated count is passed and
        /// iTotal is dropped. For example, (3, 10) becomes untreatedCount(3).
        /// </summary>
        private void OnUntreatedCountNotify(int iUntreated, int iTotal)
        {
            try
            {
                Chromium.Browser.GetFrame("webViewQuickReply").ExecuteJavascript("untreatedCount(" + iUntreated + ")");
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("OnUntreatedCountNotify:" + ex.ToString());
            }
        }

        private void DisplayTip(string sTip, bool bError)
        {
            try
            {
                // An error adds a second argument, true. A normal tip is sent with the text alone.
                if (bError)
                {
                    ExecuteJavascript("displayTip('" + HttpUtility.JavaScriptStringEncode(sTip) + "', true)");
                }
                else
                {
                    ExecuteJavascript("displayTip('" + HttpUtility.JavaScriptStringEncode(sTip) + "')");
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("DisplayTip:" + ex.ToString());
            }
        }

        /// <summary>
        /// Delegate.BeginInvoke runs LoadData on a thread-pool thread and returns at once. No
        /// callback is given, so nothing here waits for LoadData or receives its result.
        /// </summary>
        private void LoadDataAsync()
        {
            new Action(LoadData).BeginInvoke(null, null);
        }
    }
}
