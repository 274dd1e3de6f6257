/*
 * Hosts the module pages of a Chromium-based form and links them to native code. LoadModule swaps
 * the JavaScript bridge object exposed as $REQUEST and navigates to the matching local page, while
 * ApplyOpen builds a link and hands it to the system browser. The two token methods sign requests
 * with a cached access token before passing them to RequestCommon. On Load, the form hides the
 * context menu, cancels drags, and, when enabled, adds a system-menu item that WndProc answers by
 * opening DevTools.
 */
using Chromium;
using Chromium.Event;
using Chromium.WebBrowser;
using Net.HtmlUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Web;
using System.Windows.Forms;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.JSObjects;
using WCClient.Code.Models;

namespace WCClient.Forms
{
	//js通信，JSObject
	public partial class frmInteractive : WinFormium
	{
		#region 控制器初始化

		public void LoadModule(string module)
		{
			try
			{
				// Clearing first means only one $REQUEST object is exposed at a time. An unknown
				// module name leaves no bridge object and no navigation.
				this.Chromium.GlobalObject.Clear();//清除其他非js方法

				// Matches are exact and case-sensitive, so "Home" falls through every branch.
				if (string.Compare(module, "home") == 0)
				{
					this.Chromium.GlobalObject.Add("$REQUEST", new JsInterHomeObject(this));
					this.LoadUrl("js/home/activity.html?lang=" + Properties.Settings.Default.Language);
				}
				else if (string.Compare(module, "redpack") == 0)
				{
					this.Chromium.GlobalObject.Add("$REQUEST", new JsInterRedObject(this));
					this.LoadUrl("js/lwred/activity.html?lang=" + Properties.Settings.Default.Language);
				}
				else if (string.Compare(module, "siteform") == 0)
				{
					this.Chromium.GlobalObject.Add("$REQUEST", new JsInterFormObject(this));
					this.LoadUrl("js/form/activity.html?lang=" + Properties.Settings.Default.Language);
				}
				else if (string.Compare(module, "plan") == 0)
				{
					this.Chromium.GlobalObject.Add("$REQUEST", new JsInterPlanObject(this));
					this.LoadUrl("js/lwplan/activity.html?lang=" + Properties.Settings.Default.Language);
				}
				else if (string.Compare(module, "activity") == 0)
				{
					// Seven of the eleven branches, from "activity" through "redpackform", share
					// the turntable bridge object and differ only in the page they load.
					this.Chromium.GlobalObject.Add("$REQUEST", new JsInterTurntableObject(this));
					this.LoadUrl("js/cardlist/activity.html?lang=" + Properties.Settings.Default.Language);
				}
				else if (string.Compare(module, "site") == 0)
				{
					this.Chromium.GlobalObject.Add("$REQUEST", new JsInterTurntableObject(this));
					this.LoadUrl("js/lwsite/activity.html?lang=" + Properties.Settings.Default.Language);
				}
				else if (string.Compare(module, "turntableform") == 0)
				{
					this.Chromium.GlobalObject.Add("$REQUEST", new JsInterTurntableObject(this));
					this.LoadUrl("js/turntable/form.html?lang=" + Properties.Settings.Default.Language);
				}
				else if (string.Compare(module, "participants") == 0)
				{
					this.Chromium.GlobalObject.Add("$REQUEST", new JsInterTurntableObject(this));
					this.LoadUrl("js/turntable/participants.html?lang=" + Properties.Settings.Default.Language);
				}
				else if (string.Compare(module, "turntablecoupons") == 0)
				{
					this.Chromium.GlobalObject.Add("$REQUEST", new JsInterTurntableObject(this));
					this.LoadUrl("js/turntable/coupons.html?lang=" + Properties.Settings.Default.Language);
				}
				else if (string.Compare(module, "turntable") == 0)
				{
					this.Chromium.GlobalObject.Add("$REQUEST", new JsInterTurntableObject(this));
					this.LoadUrl("js/turntable/activity.html?lang=" + Properties.Settings.Default.Language);
				}
				else if (string.Compare(module, "redpackform") == 0)
				{
					this.Chromium.GlobalObject.Add("$REQUEST", new JsInterTurntableObject(this));
					this.LoadUrl("js/lwred/form.html?lang=" + Properties.Settings.Default.Language);
				}
			}
			catch (Exception ex)
			{
				LogHelper.Log("LoadModule::" + ex.ToString());
			}
		}

		public void ApplyOpen(string data)
		{
			try
			{
				// Only these four keywords are mapped to page paths. Any other value is used as
				// the path itself.
				bool isLogin = string.Compare(data, "login") == 0;
				bool isHome = string.Compare(data, "home") == 0;
				bool isWecard = string.Compare(data, "wecard") == 0;
				bool isActivity = string.Compare(data, "activity") == 0;

				if (isLogin)
				{
					data = "js/login/login.html"; //登陆页页面
				}
				else if (isHome)
				{
					data = "js/home/activity.html"; //主页
				}
				else if (isWecard)
				{
					data = "js/wechard/activity.html"; //微名片
				}
				else if (isActivity)
				{
					data = "js/cardlist/activity.html";//类别页面
				}

				// The account and operator query parts are added whatever path was chosen above.
				data += "&account_id=" + Config.AccountID + "&operator_name=" + Config.OperatorName + "&api=";

				string url = "http://open.app.example/client/open.php?url=" + HttpUtility.UrlEncode(data);

				// A non-empty VersionInfo.Version replaces the whole URL built above with
				// VersionInfo.GetOpenUrl(), so data is then unused.
				if (string.Compare(VersionInfo.Version, "") != 0) url = VersionInfo.GetOpenUrl();

				if (!string.IsNullOrEmpty(url)) CheckData.OpenBrowser(url);
			}
			catch (Exception ex)
			{
				LogHelper.Log("ApplyOpen::" + ex.ToString());
			}
		}

		/// <summary>
		/// 浏览器页面完成加载
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void LoadHandler_OnLoadEnd(object sender, CfxOnLoadEndEventArgs e)
		{
			try
			{
			}
			catch (Exception ex)
			{
				LogHelper.Log("PageOnLoad::" + ex.ToString());
			}
		}

		private void frmInteractive_Load(object sender, EventArgs e)
		{
			try
			{
				// Subscribed in Load, so it is attached once for each form instance.
				this.LoadHandler.OnLoadEnd += LoadHandler_OnLoadEnd;

				#region 右键属性

				this.Chromium.ContextMenuHandler.OnBeforeContextMenu += (sender1, args) =>
				{
					// Emptying the menu model means a right-click on the page shows no items.
					args.Model.Clear();
				};

				#endregion 右键属性

				// Returning true from OnDragEnter tells CEF to cancel the drag, so content dropped
				// onto the page is not handled by the browser.
				this.DragHandler.OnDragEnter += (a, args) => args.SetReturnValue(true);
			}
			catch (Exception ex)
			{
				LogHelper.Log("frmInteractive_Load::" + ex.ToString());
			}

			// This sits outside the try, so the DevTools menu item is added even if the handler
			// setup above throws.
			if (AppGlobal.DevToolsEnabled()) SystemMenu.AddDevToolsItem(this); //调试窗口
		}

		#endregion 控制器初始化

		#region Access-Token

		/// <summary>
		/// 请求iPlatform["GET"/"POST"]数据
		/// </summary>
		public string Inter_Token_HttpRequest(string api, string act, JObject obj, string file = "")
		{
			// A null token makes the method return an empty string without sending anything.
			TokenItem item = SettingCacheManager.GetIPlatformAccessToken(true);
			if (item == null) return "";

			Dictionary<string, string> list = new Dictionary<string, string>();
			// The JSON is written on one line and then URL-encoded. A null obj stores a null
			// post_data entry rather than omitting the key.
			list.Add("post_data", obj == null ? null : HttpUtility.UrlEncode(JsonConvert.SerializeObject(obj, Formatting.None)));

			string url = Config.IPlatformHost + "/api/outer/service.php?svc=";
			url += api + "&account_id=" + Config.AccountID + "&operator_id=" + Config.OperatorID;
			// Ticks gives each call a distinct cycle value, so two requests rarely share a URL.
			url += "&cycle=" + DateTime.Now.Ticks + "&access_token=" + item.token;

			return RequestCommon.HttpGet(url, act, list, file);
		}

		/// <summary>
		/// 公众号：请求["GET"/"POST"]数据
		/// </summary>
		public string WeChat_Token_HttpRequest(string act, JObject obj, string file = "")
		{
			// Same flow as Inter_Token_HttpRequest, but it uses the MP token and host, has no svc
			// part, and calls HttpGetData.
			TokenItem item = SettingCacheManager.GetMPAccessToken(true);
			if (item == null) return "";

			Dictionary<string, string> list = new Dictionary<string, string>();
			list.Add("post_data", obj == null ? null : HttpUtility.UrlEncode(JsonConvert.SerializeObject(obj, Formatting.None)));

			string url = Config.MPHost + "/svc.php?account_id=" + Config.AccountID;
			url += "&cycle=" + DateTime.Now.Ticks + "&access_token=" + item.token;

			return RequestCommon.HttpGetData(url, act, list, file);
		}

		#endregion Access-Token

		protected override void Dispose(bool disposing)
		{
			// components is disposed only on an explicit dispose, not during finalization.
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.SuspendLayout();
			//
			// frmInteractive
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 15F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(1344, 701);
			this.Icon = global::WCClient.Properties.Resources.Meeting128;
			this.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			this.MinimumSize = new System.Drawing.Size(1359, 738);
			this.Name = "frmInteractive";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "frmInteractive";
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
			this.Load += new System.EventHandler(this.frmInteractive_Load);
			this.ResumeLayout(false);
		}

		#region Protected/Private-Windows

		protected override void WndProc(ref Message m)
		{
			base.WndProc(ref m);
			// Base handling runs first. Only the DevTools command of the custom system-menu
			// message opens the tools, and that item exists only when AppGlobal.DevToolsEnabled()
			// was true at Load.
			if (m.Msg == SystemMenu.WindowMessage)
			{
				if ((int)m.WParam == SystemMenu.DevToolsCommand)
				{
					this.Chromium.ShowDevTools();
				}
			}
		}

		#endregion Protected/Private-Windows
	}
}
