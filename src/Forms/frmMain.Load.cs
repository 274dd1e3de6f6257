/*
 * Sets up the main window when it loads and connects the rest of the program's events to the
 * embedded web page. Loading maximizes the window, shows the operator status, sets the titles and
 * then calls InitMain. InitMain creates the data synchronizer, subscribes the handlers in this
 * file and others to static and instance events, and only after that starts synchronization, the
 * timers and, when configured, the WeiXinApp client. Each handler turns its event data into a
 * JavaScript call, run either on the main page or on the "Software.Action" frame. Every method
 * catches and logs its own exceptions, so a failure in one step never reaches the caller.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using Net.HtmlUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.Models;
using WCClient.Code.WeiXin;
using WCClient.Properties;

namespace WCClient.Forms
{
	public partial class frmMain : Formium
	{
		private void frmMain_Load(object sender, EventArgs e)
		{
			// Status and titles are applied before InitMain, so they show even if InitMain fails
			// partway and logs the error.
			this.WindowState = FormWindowState.Maximized;
			this.RefreshOperatorStatus();
			// The title and tray tooltip both combine the app name, Config.AccountID and
			// Config.OperatorName through resource format strings.
			this.Text = string.Format(Resources.MainTitleFormat, Resources.AppName, Config.AccountID, Config.OperatorName);
			this.notifyIcon.Text = string.Format(Resources.NotifyTitleFormat, Resources.AppName, Config.AccountID, Config.OperatorName);
			this.InitMain();
		}

		private void RefreshOperatorStatus()
		{
			this.UpdateStatusIcon();
		}

		private void UpdateStatusIcon()
		{
			try
			{
				// The stored integer is cast without range checks, so a value matching no listed
				// member falls to the final else and shows the online icon.
				EnumOperatorStatus status = (EnumOperatorStatus)Config.LoginStatus;
				if (status == EnumOperatorStatus.online)
				{
					this.notifyIcon.Icon = Resources.IconOnline;
				}
				else if (status == EnumOperatorStatus.busy)
				{
					this.notifyIcon.Icon = Resources.IconBusy;
				}
				else if (status == EnumOperatorStatus.leave)
				{
					this.notifyIcon.Icon = Resources.IconLeave;
				}
				else if (status == EnumOperatorStatus.offline)
				{
					this.notifyIcon.Icon = Resources.IconOffline;
				}
				else if (status == EnumOperatorStatus.hide)
				{
					this.notifyIcon.Icon = Resources.IconHide;
				}
				else
				{
					this.notifyIcon.Icon = Resources.IconOnline;
				}
				// The page receives the raw numeric status, not the icon chosen above, so an
				// unrecognized value still reaches the page unchanged.
				this.ExecuteJavascript("app.onlineState(" + ((int)status).ToString() + ")");
			}
			catch (Exception ex)
			{
				LogHelper.WriteError("frmMain.UpdateStatusIcon\n" + ex.ToString());
			}
		}

		private void InitMain()
		{
			try
			{
				// The synchronizer and its two instance event subscriptions are created only once,
				// when the field is still null.
				if (this.synchData == null)
				{
					this.synchData = new SynchData();
					this.synchData.OnSynchDataSuccess += new OnSynchDataSuccessHandler(this.OnSynchDataSuccess);
					this.synchData.OnSynchDataError += new OnSynchDataErrorHandler(this.OnSynchDataError);
				}
				this.mMain.Text = Resources.MenuShowMain;
				this.mExit.Text = Resources.MenuExit;
				this.InitControls();
				this.InitNotifyMenu();
				SynchData.SynchDataCompleted += new SynchCompletedHandler(this.OnSynchDataCompleted);
				SynchData.SynchChatCompleted += new SynchCompletedHandler(this.OnSynchChatCompleted);
				AppGlobal.ReplySynchCompleted += new SynchCompletedHandler(this.LoadReplyData);
				MessageCacheManager.Init();
				this.LoadUserSetting();
				SysShutDown = false;
				AppGlobal.OnNetworkError += new NetworkErrorHandler(this.OnNetworkError);
				SynchData.InitUntreatedNotify += new UntreatedNotifyHandler(this.OnInitUntreatedNotify);
				SynchData.UpdateUntreatedNotify += new UntreatedNotifyHandler(this.OnUpdateUntreatedNotify);
				AppGlobal.OnUnreadNotify += new UnreadNotifyHandler(this.OnUnreadNotify);
				AppGlobal.OnDisplayTip += new DisplayTipHandler(this.OnDisplayTip);
				AppGlobal.OnSettingUpdate += new SettingUpdateHandler(this.OnSettingUpdate);
				AppGlobal.OnIgnoreAllUnread += new IgnoreAllUnreadHandler(this.OnIgnoreAllUnread);
				AppGlobal.OnSelectVisitorChat += new SelectVisitorChatHandler(this.OnSelectVisitorChat);
				AppGlobal.OnAutoTranslateCompleted += new TranslateCompletedHandler(this.OnTranslateCompleted);
				// Synchronization starts only after all handlers above are attached, so events
				// raised as soon as it starts already have listeners.
				SynchCommonData.StartSyn();
				this.synchData.Start(true);
				// timer1 fires every 120000 ms (two minutes) and timer2 every 500 ms.
				this.timer1.Interval = 120000;
				this.timer1.Start();
				this.timer2.Interval = 500;
				this.timer2.Start();
				// The WeiXinApp handlers are attached and the client started only when
				// Config.TelsaRenBind is set, and Start runs after every subscription.
				if (Config.TelsaRenBind)
				{
					WeiXinApp.Instance.OnTelsaRenLoginFail += new OnTelsaRenLoginFailHandler(this.OnTelsaRenLoginFail);
					WeiXinApp.Instance.OnTelsaRenLoginSuccess += new OnTelsaRenLoginSuccessHandler(this.OnTelsaRenLoginSuccess);
					WeiXinApp.Instance.OnTelsaRenContactUpdate += new OnTelsaRenContactUpdateHandler(this.OnTelsaRenContactUpdate);
					WeiXinApp.Instance.OnTelsaRenLogout += new OnTelsaRenLogoutHandler(this.OnTelsaRenLogout);
					WeiXinApp.Instance.OnTelsaRenMsgSent += new OnTelsaRenMsgSentEventHandler(this.OnTelsaRenMsgSent);
					WeiXinApp.Instance.OnTelsaRenMsgRecved += new OnTelsaRenMsgRecvedEventHandler(this.OnTelsaRenMsgRecved);
					WeiXinApp.Instance.OnTelsaRenMsgSentResult += new OnTelsaRenMsgSentResultEventHandler(this.OnTelsaRenMsgSentResult);
					WeiXinApp.Instance.OnTelsaRenWXSync += new OnTelsaRenWXSyncEventHandler(this.OnTelsaRenWXSync);
					WeiXinApp.Instance.OnTelsaRenChatListUpdate += new OnTelsaRenChatListUpdateHandler(this.OnTelsaRenChatListUpdate);
					WeiXinApp.Instance.OnTelsaRenWXOffline += new OnTelsaRenWXOfflineHandler(this.OnTelsaRenWXOffline);
					WeiXinApp.Instance.OnTelsaRenChatUpdate += new OnTelsaRenChatUpdateEventHandler(this.OnTelsaRenChatUpdate);
					WeiXinApp.Instance.Start();
				}
				if (Config.UserSetting.AutoUpdate == 1)
				{
					// A background thread runs the update check so loading is not blocked, and it
					// does not keep the process alive when the app exits.
					Thread thread = new Thread(new ThreadStart(this.CheckUpdate));
					thread.IsBackground = true;
					thread.Start();
				}
				this.HotKeyScreenShot_Reg(false);
				if (Settings.Default.ShowGuidePage)
				{
					this.ShowGuide();
				}
				this.RunStartupTasks();
			}
			catch (Exception ex)
			{
				LogHelper.WriteError("frmMain.InitMain\n" + ex.ToString());
			}
		}

		private void OnTranslateCompleted(object state)
		{
			try
			{
				// A null state, a state that is not a MessageItem, or empty content returns
				// without touching the cache or the UI.
				if (state == null)
				{
					return;
				}
				MessageItem msg = state as MessageItem;
				if (msg == null || string.IsNullOrEmpty(msg.content))
				{
					return;
				}
				// Single quotes in the id are doubled for the filter, so msgid a'b becomes (id =
				// 'a''b'). A null msgid becomes an empty id.
				MessageCacheManager.UpdateCacheModel<MessageItem>(new Dictionary<string, object>
				{
					{
						"message/content",
						msg.content
					}
				}, "(id = '" + (msg.msgid ?? string.Empty).Replace("'", "''") + "')");
				// BeginInvoke queues ShowTranslateResult on the form's UI thread whatever thread
				// raised the event. The checks skip it before the handle exists or after disposal,
				// when BeginInvoke would throw.
				if (this.IsHandleCreated && !this.IsDisposed)
				{
					this.BeginInvoke(new Action(() => this.ShowTranslateResult(msg)));
				}
			}
			catch (Exception ex)
			{
				LogHelper.WriteError("frmMain.OnTranslateCompleted\n" + ex.ToString());
			}
		}

		private void OnSelectVisitorChat(string visitorId)
		{
			try
			{
				this.ToggleWindow(false);
				// A null visitorId is treated as an empty string when building the script.
				this.Chromium.Browser.GetFrame("Software.Action").ExecuteJavascript("app." + (visitorId ?? ""));
				this.SelectVisitorTracks(visitorId);
			}
			catch (Exception ex)
			{
				LogHelper.WriteError("frmMain.OnSelectVisitorChat\n" + ex.ToString());
			}
		}

		private void OnIgnoreAllUnread()
		{
			try
			{
				this.Chromium.Browser.GetFrame("Software.Action").ExecuteJavascript("app.sessionId.clearAll()");
			}
			catch (Exception ex)
			{
				LogHelper.WriteError("frmMain.OnIgnoreAllUnread\n" + ex.ToString());
			}
		}

		private void OnSettingUpdate(string key, object value)
		{
			try
			{
				// A non-empty key sends {key: value-as-object}, or {key: null} when value is null.
				// An empty key sends the whole Config.UserSetting under "userSetting".
				JObject val = new JObject();
				if (!string.IsNullOrEmpty(key))
				{
					val.Add(key, (value == null) ? null : JObject.FromObject(value));
				}
				else
				{
					val.Add("userSetting", JObject.FromObject(Config.UserSetting));
				}
				// Formatting.None writes the JSON on one line, so it can be embedded directly as
				// the call's argument.
				this.ExecuteJavascript("button.action.settingUpdate(" + val.ToString(Formatting.None) + ")");
			}
			catch (Exception ex)
			{
				LogHelper.WriteError("frmMain.OnSettingUpdate\n" + ex.ToString());
			}
		}

		private void OnUnreadNotify(int total)
		{
			try
			{
				this.ExecuteJavascript("button.action.unreadMessageTotal(" + total.ToString() + ")");
			}
			catch (Exception ex)
			{
				LogHelper.WriteError("frmMain.OnUnreadNotify\n" + ex.ToString());
			}
		}

		private void OnUpdateUntreatedNotify(int visitor, int visitorSession)
		{
			try
			{
				// For visitor 3 and visitorSession 1 this runs
				// app.untreatedNotify({"visitor":3,"visitorSession":1}).
				this.Chromium.Browser.GetFrame("Software.Action").ExecuteJavascript(string.Concat(new string[]
				{
					"app.untreatedNotify({\"visitor\":",
					visitor.ToString(),
					",\"visitorSession\":",
					visitorSession.ToString(),
					"})"
				}));
			}
			catch (Exception ex)
			{
				LogHelper.WriteError("frmMain.OnUpdateUntreatedNotify\n" + ex.ToString());
			}
		}

		private void OnInitUntreatedNotify(int visitor, int visitorSession)
		{
			try
			{
				// Unlike the update handler, the initial notification sends only the visitor
				// count, through app.untreatedCount.
				this.Chromium.Browser.GetFrame("Software.Action").ExecuteJavascript("app.untreatedCount({\"visitor\":" + visitor.ToString() + "})");
			}
			catch (Exception ex)
			{
				LogHelper.WriteError("frmMain.OnInitUntreatedNotify\n" + ex.ToString());
			}
		}

		private void OnDisplayTip(string message, bool success)
		{
			try
			{
				if (success)
				{
					// JsonConvert.ToString quotes and escapes the message, so quotes or newlines
					// in it cannot break the script. For example, He said "hi" becomes "He said
					// \"hi\"".
					this.ExecuteJavascript("button.action.startTranslate.success(" + JsonConvert.ToString(message) + ")");
				}
				else
				{
					this.ExecuteJavascript("button.action.startTranslate.error(" + JsonConvert.ToString(message) + ")");
				}
			}
			catch (Exception ex)
			{
				LogHelper.WriteError("frmMain.OnDisplayTip\n" + ex.ToString());
			}
		}

		private void OnNetworkError(int code, string message)
		{
			try
			{
				// The balloon shows for 3000 ms with fixed resource text, whatever the code and
				// message are.
				this.notifyIcon.ShowBalloonTip(3000, Resources.AppName, Resources.NetworkErrorTip, ToolTipIcon.Warning);
			}
			catch (Exception ex)
			{
				LogHelper.WriteError("frmMain.OnNetworkError\n" + ex.ToString());
			}
		}
	}
}
