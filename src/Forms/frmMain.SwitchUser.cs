/*
 * Bridges two actions from the embedded browser's Message frame to the desktop client.
 * CallSwitchUser starts one background thread per receiver of every operator in Operator.Users.
 * Each thread reads a cached session, requests a session from the server, and posts scripts back
 * to the page through BeginInvoke on the UI thread. GetWxInfo finds a WeChat contact in the
 * sending account's chat context, marks it as latest and hands it to the page's setContactInfo.
 */
using Net.HtmlUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.Models;
using WCClient.Code.WeiXin.Models;
using WCClient.Code.WeiXin.Services;

namespace WCClient.Forms
{
    public partial class frmMain: Formium
    {
		/// <summary>
		/// Threads are started without being joined, so their alerts can arrive in any order.
		/// </summary>
		private void CallSwitchUser(object data)
		{
			foreach (Operator opertor in Operator.Users)
			{
				foreach (int receiver in opertor.receivers)
				{
					(new Thread(delegate()
					{
						// With OperatorID 5 and receiver 7, the key is
						// chatting_5_grabs_7_users_7_grabs_5_visitors_.
						string key = string.Concat(new object[]
						{
							"chatting_",
							Config.OperatorID,
							"_grabs_",
							receiver,
							"_users_",
							receiver,
							"_grabs_",
							Config.OperatorID,
							"_visitors_"
						});
						SessionItem session = SessionCacheManager.GetCacheModel<SessionItem>(key, "");
						this.BeginInvoke(new Action(delegate()
						{
							this.Chromium.Browser.GetFrame("Message").ExecuteJavaScript(string.Concat(
								"function(){var messageIframe=document.querySelector(\"#Message\");if(messageIframe){if(messageIframe.contentWindow){messageIframe.contentWindow.postMessage(\"",
								(session == null) ? "" : session.visitorid,
								"\",\"*\");}}}"));
						}));
						Dictionary<string, string> headerField = new Dictionary<string, string>();
						headerField.Add("X-KeFu-Service-Agent", receiver.ToString());
						string url = string.Concat(new object[]
						{
							Config.ServerURL,
							"Call?action=get-session&siteid=",
							Config.AccountID,
							"&timeStamp=",
							DateTime.Now.Ticks
						});
						// The receiver ID travels in a header, and the Ticks timestamp makes each
						// URL distinct.
						string responseBody = RequestCommon.HttpGetData(url, "POST", headerField);
						bool success = false;
						JObject jobject = null;
						// A body equal to the text 200 is not parsed and leaves success false,
						// which gives the data_15 alert.
						if (string.Compare("200", responseBody) != 0)
						{
							jobject = JsonConvert.DeserializeObject(responseBody) as JObject;
							if (!CheckData.Check_Bool(jobject["data"]))
							{
								success = true;
							}
						}
						// BeginInvoke needs a live window handle, so the thread stops here once
						// the form has none or is disposed.
						if (!this.IsHandleCreated || this.IsDisposed)
						{
							return;
						}
						this.BeginInvoke(new Action(delegate()
						{
							if (success)
							{
								this.Chromium.Browser.GetFrame("Message").ExecuteJavaScript("(function(){alert(window.Lang[\"data_14\"]);})();");
							}
							else
							{
								this.Chromium.Browser.GetFrame("Message").ExecuteJavaScript("(function(){alert(window.Lang[\"data_15\"]);})();");
							}
						}));
					})).Start();
				}
			}
		}

		private void GetWxInfo(object data)
		{
			WXUser user = null;
			ChatContext chatContext = null;
			if (data == null)
			{
				return;
			}
			// data must be a JObject carrying both fromWx and wxid.
			string fromWx = ((JObject)data)["fromWx"].ToString();
			string wxid = ((JObject)data)["wxid"].ToString();
			chatContext = (GlobalContext.GetChatContext(fromWx) as ChatContext);
			bool flag2 = chatContext != null;
			if (flag2)
			{
				bool flag3 = chatContext.Status == ChatStatus.offline;
				if (flag3)
				{
					// For an offline account, NotifyAccountOffline runs on the UI thread and no
					// contact lookup happens.
					this.BeginInvoke(new Action(this.NotifyAccountOffline));
					return;
				}
				user = (chatContext.GetContactInAll(wxid) as WXUser);
			}
			bool flag4 = user == null;
			if (flag4)
			{
				return;
			}
			// The contact is stamped with the current time and added to the latest list before the
			// page receives it as JSON.
			user.LastMsgTime = DateTime.Now;
			chatContext.AddToLatest(user);
			this.BeginInvoke(new Action(delegate ()
			{
				this.Chromium.Browser.GetFrame("Message").ExecuteJavaScript("function(){try{window.setContactInfo(" + JsonConvert.SerializeObject(user, Formatting.None) + ");}catch(ex){}}");
			}));
		}
	}
}
