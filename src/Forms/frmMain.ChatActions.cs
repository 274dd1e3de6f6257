/*
 * Handles chat actions called from the embedded page: inviting or starting a chat with a visitor,
 * saving custom visitor fields, opening downloads and sending images. Most methods first look up
 * the visitor's SessionItem in SessionCacheManager. When none is found, they close the page popup
 * by script and stop. Longer work is queued with Action.BeginInvoke, so these methods return
 * before dialogs, saves or uploads finish. Exceptions in the calling part are shown in a message
 * box.
 */
using System;
using System.IO;
using System.Web;
using System.Windows.Forms;
using Microsoft.Win32;
using Net.HtmlUI;
using Newtonsoft.Json.Linq;
using WCClient.Code;
using WCClient.Code.Models;
using WCClient.Code.WeiXin.Services;
using WCClient.Controls;
using WCClient.Properties;
using WCClient.Resources.Langs;

namespace WCClient.Forms
{
	/// <summary>
	/// 主窗体
	/// </summary>
	public partial class frmMain : Formium
	{
		// 邀请会话
		// ReSharper disable PossibleNullReferenceException
		public void InviteChat(string visitorid)
		{
			try
			{
				// The cache key is built from the visitor id, so visitorid "123" looks up
				// "Visitor_123".
				var session = SessionCacheManager.GetCacheModel<SessionItem>(string.Format("Visitor_{0}", visitorid), "");
				if (session == null)
				{
					tab1.SelectedTab.browser.EvaluateScript("$.popupclose(true);");
					return;
				}

				// The modal invite dialog, owned by this form, runs on a worker thread, so
				// InviteChat returns at once.
				new Action(() => new frmInviteChat(session).ShowDialog(this)).BeginInvoke(null, null);
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.ToString());
			}
		}
		// ReSharper restore PossibleNullReferenceException

		// 直接开始会话
		// ReSharper disable PossibleNullReferenceException
		public void DirectChat(string visitorid)
		{
			try
			{
				var session = SessionCacheManager.GetCacheModel<SessionItem>(string.Format("Visitor_{0}", visitorid), "");
				if (session == null)
				{
					tab1.SelectedTab.browser.EvaluateScript("$.popupclose(true);");
					return;
				}

				// AcceptChat runs on a worker thread, so DirectChat does not wait for it.
				new Action(() => new frmCustomerService(session).AcceptChat(session)).BeginInvoke(null, null);
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.ToString());
			}
		}
		// ReSharper restore PossibleNullReferenceException

		private void RefreshSession(SessionItem session)
		{
			// The visitor id and the localized text are put between single quotes in the script
			// string.
			new Action(() => tab1.SelectedTab.browser.EvaluateScript(
				string.Format("OpenWindow.show('{0}','{1}');", session.VisitorID, NLangs.RES_Main_Message_UiChat_ExitConformity)
				)).BeginInvoke(null, null);
		}

		public void SaveCustomInfo(JObject data)
		{
			try
			{
				if (data != null)
				{
					// ReSharper disable PossibleNullReferenceException
					var visitorId = ((string)((JValue)data["visitorId"]).Value);
					// The kind arrives as a number and is cast straight to EnumSelectedKind.
					var selectedKind = (EnumSelectedKind)(int)data["kind"];
					var column = (string)((JValue)data["column"]).Value;
					var value = Convert.ToString(((JValue)data["value"]).Value);
					// ReSharper restore PossibleNullReferenceException

					var tagact = string.Empty;
					long tagid = 0L;
					// Tag fields are optional. Without "tagact", tagact stays empty and tagid
					// stays 0, and a null "tagid" value also becomes 0.
					if (data["tagact"] != null)
					{
						tagact = (string)((JValue)data["tagact"]).Value;
						// ReSharper disable PossibleNullReferenceException
						tagid = Convert.ToInt64(((JValue)data["tagid"]).Value ?? 0);
						// ReSharper restore PossibleNullReferenceException
					}

					// Web visitors are saved under the key type "Visitor" with their visitor id.
					new Action(() => SaveCustomInfo(column, selectedKind, "Visitor", visitorId, value, tagact, tagid)).BeginInvoke(null, null);
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.ToString());
			}
		}

		public void SaveWeChatCustomInfo(JObject data)
		{
			try
			{
				if (data != null)
				{
					// ReSharper disable PossibleNullReferenceException
					var chats = data["visitorId"].ToString().Split('|');
					var openId = chats[1];
					var chatKey = chats[0];
					// Returns silently when the chat context or a WXUser for the openId is
					// missing.
					var chatContext = ChatContext.Get(chatKey);
					if (chatContext == null)
					{
						return;
					}

					var wx = chatContext.GetUser(openId) as WCClient.Code.WeiXin.Models.WXUser;
					if (wx == null)
					{
						return;
					}

					var selectedKind = (EnumSelectedKind)(int)data["kind"];
					var column = (string)((JValue)data["column"]).Value;
					var value = Convert.ToString(((JValue)data["value"]).Value);
					// ReSharper restore PossibleNullReferenceException

					var tagact = string.Empty;
					long tagid = 0L;
					if (data["tagact"] != null)
					{
						tagact = (string)((JValue)data["tagact"]).Value;
						// ReSharper disable PossibleNullReferenceException
						tagid = Convert.ToInt64(((JValue)data["tagid"]).Value ?? 0);
						// ReSharper restore PossibleNullReferenceException
					}

					// WeChat users are saved under the key type "OpenId" with their openId.
					new Action(() => SaveCustomInfo(column, selectedKind, "OpenId", openId, value, tagact, tagid)).BeginInvoke(null, null);
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.ToString());
			}
		}

		public void Download(string url, string name, int accessway)
		{
			try
			{
				// Files other than .mp3 go through the server download page, with the url and name
				// encoded and account, sid and operator ids added.
				if (!url.EndsWith(".mp3", StringComparison.OrdinalIgnoreCase) && !url.EndsWith(".mp3.aspx", StringComparison.OrdinalIgnoreCase))
				{
					url = Config.CurrentBasePath + "inc/download.aspx?url=" + HttpUtility.UrlEncode(url) + "&name=" + HttpUtility.UrlEncode(name) + "&accountid=" + Config.AccountID + "&sid=" +
						  Config.SID + "&operatorid=" + Config.OperatorID;
				}
				else
				{
					// Audio urls are opened directly, but only when they are absolute http or
					// https. Anything else returns without opening.
					Uri audioUri;
					if (!Uri.TryCreate(url, UriKind.Absolute, out audioUri) ||
						(audioUri.Scheme != Uri.UriSchemeHttp && audioUri.Scheme != Uri.UriSchemeHttps))
					{
						return;
					}
				}

				ProcessHelper.Start(url);
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.ToString());
			}
		}

		public void SendImage(string visitorid)
		{
			var session = SessionCacheManager.GetCacheModel<SessionItem>(string.Format("Visitor_{0}", visitorid), "");

			if (session == null)
			{
				tab1.SelectedTab.browser.EvaluateScript("$.popupclose(true);");
				return;
			}

			// A session with GSID 0 and status 0 or 1 returns without opening the file dialog.
			if (session.GSID == 0 && (session.Status == 0 || session.Status == 1))
			{
				return;
			}

			var openfile = new OpenFileDialog();
			openfile.Filter = NLangs.RES_Global_OpenFileFilter;
			openfile.Multiselect = true;
			if (openfile.ShowDialog() != DialogResult.OK || openfile.FileNames.Length == 0)
			{
				return;
			}

			var uploads = openfile.FileNames;

			// Up to five files are allowed, so picking six shows a notice and sends none.
			var bTooLarge = uploads.Length > 5;

			if (bTooLarge)
			{
				this.SafeInvoke(() => tab1.SelectedTab.browser.EvaluateScript(
					string.Format(
						"itWindow.inform('{0}');",
						NLangs.RES_Main_Message_UiChat_FileListUpper_5)
					)
				);
				return;
			}

			// A single file over Config.Send_Pic_Size_Max rejects the whole selection before any
			// upload starts.
			foreach (var upload in uploads)
			{
				var bEnableSize = new FileInfo(upload).Length > Config.Send_Pic_Size_Max;

				if (bEnableSize)
				{
					this.SafeInvoke(() => tab1.SelectedTab.browser.EvaluateScript(
						string.Format(
							"itWindow.inform('{0}');",
							NLangs.RES_Main_Message_UiChat_FileTooBig_10MB)
						)
					);
					return;
				}
			}

			// All chosen files are handed together to RunUpload on a worker thread.
			new Action(() => RunUpload(visitorid, session, uploads)).BeginInvoke(null, null);
		}
	}
}
