using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.Models;

namespace WCClient.Forms;

public partial class frmMain : Net.HtmlUI.Formium
{
	[MethodImpl(MethodImplOptions.NoInlining)]
	private void ShowNewMsgRemind(List<string> argList)
	{
		try
		{
			StringBuilder stringBuilder = new StringBuilder();
			if (Config.UserSetting.NewMsgRemind == 1 && argList.Count > 0 && Config.UserSetting.NewMsgTip == 1)
			{
				stringBuilder.Append(string.Format("You have {0} new message(s)", argList.Count) + ".");
			}
			if (stringBuilder.Length > 0)
			{
				notifyIcon1.ShowBalloonTip(1000, Code.Common.AppInfo.AppTitle, stringBuilder.ToString(), ToolTipIcon.Info);
			}
			string text = string.Empty;
			if (Config.UserSetting.NewMsgRemind == 1 && argList.Count > 0)
			{
				if (Config.UserSetting.NewMsgSound == 1)
				{
					text = Config.GetSoundFile(RemindKind.NewMsg);
					if (File.Exists(text))
					{
						SoundPlayer.PlaySoundFile(text);
					}
				}
				if (Config.UserSetting.NewMsgPop == 1)
				{
					PopupMainWindow();
				}
				else if (Config.UserSetting.NewMsgTip == 1)
				{
					WinAPI.FlashWindow(base.Handle, true);
				}
				notifyIcon1.Tag = 1;
				if (Visible)
				{
					WinAPI.FlashWindow(base.Handle, true);
				}
			}
		}
		catch (Exception ex)
		{
			LogHelper.Log("ShowNewMsgRemind error: " + ex.ToString());
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void CheckUnreadMsgTip()
	{
		try
		{
			bool flag = Config.UserSetting.UnreadMsgTip != 1;
			if (!flag)
			{
				new Action(ShowUnreadMsgTip).BeginInvoke(null, null);
			}
		}
		catch (Exception ex)
		{
			LogHelper.Log("CheckUnreadMsgTip error: " + ex.ToString());
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private bool IsPopupFormActive()
	{
		int index = -1;
		for (int i = 0; i < Application.OpenForms.Count; i++)
		{
			string name = Application.OpenForms[i].Name;
			if (name == "frmPopupA" || name == "frmPopupB")
			{
				index = i;
				break;
			}
		}
		if (index == -1)
		{
			return false;
		}
		return WinAPI.GetActiveWindow() == Application.OpenForms[index].Handle;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private bool IsFormFocused(Form form)
	{
		if (form.ContainsFocus)
		{
			return true;
		}
		bool result = false;
		if (form.OwnedForms.Length != 0)
		{
			for (int i = 0; i < form.OwnedForms.Length; i++)
			{
				result = IsFormFocused(form.OwnedForms[i]);
				if (result)
				{
					break;
				}
			}
		}
		return result;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void PopupMainWindow()
	{
		RestoreWindow(true);
		if (Visible && IsFormFocused(this) && CanFocus)
		{
			return;
		}
		ShowInTaskbar = true;
		if (!Visible)
		{
			return;
		}
		if (IsPopupFormActive())
		{
			return;
		}
		WindowState = lastWindowState;
		Activate();
		try
		{
			int hWnd = WinAPI.FindWindow(null, string.Concat(Code.Common.AppInfo.AppTitle, " - ", Config.AccountID, Config.OperatorName));
			if (hWnd != 0)
			{
				WinAPI.SetForegroundWindow(hWnd);
			}
		}
		catch
		{
		}
		if (!Focused)
		{
			Focus();
		}
		BringToFront();
		Refresh();
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void StartBackgroundRefresh()
	{
		new Action(BackgroundRefresh).BeginInvoke(null, null);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void HandleBlockStatusMsg(MessageItem msg, SessionItem session)
	{
		try
		{
			BlockStatusMsg block = JsonConvert.DeserializeObject<BlockStatusMsg>(msg.content);
			if (block == null)
			{
				return;
			}
			SessionCacheManager.UpdateCacheModel<SessionItem>(new Dictionary<string, object>
			{
				{ "BlockStatus", block.status },
				{ "BlockType", block.type }
			}, "strSessionID='" + SqlQuote(session.SessionID) + "'");
			if (!IsHandleCreated || IsDisposed)
			{
				return;
			}
			Invoke(new Action(() => UIUpdateBlockMark(session, block)));
		}
		catch (Exception ex)
		{
			LogHelper.Log("HandleBlockStatusMsg error: " + ex.ToString());
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void UpdateMessageState(string clientmsgid, int type, SessionItem session)
	{
		try
		{
			int state = type == 58 ? 2 : 0;
			MessageCacheManager.UpdateCacheModel<MessageItem>(new Dictionary<string, object>
			{
				{ "state", state }
			}, "clientmsgid='" + SqlQuote(clientmsgid) + "'");
			Invoke(new Action(() =>
			{
				if (session != null)
				{
					UIUpdateStatus(session, 3, state);
				}
			}));
		}
		catch (Exception ex)
		{
			LogHelper.Log("UpdateMessageState error: " + ex.ToString());
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void AddTransferRecord(MessageItem msg)
	{
		try
		{
			bool flag = Convert.ToInt32(msg.sendopid) != Config.OperatorID;
			if (flag)
			{
				return;
			}
			SessionItem cacheModel = SessionCacheManager.GetCacheModel<SessionItem>(string.Format("strTalker='{0}'", SqlQuote(msg.talker)), "");
			if (cacheModel == null)
			{
				return;
			}
			TransferItem transferItem = new TransferItem();
			transferItem.Talker = msg.talker;
			transferItem.OpID = Convert.ToInt32(msg.opid);
			transferItem.TransferID = msg.clientmsgid;
			transferItem.MsgType = msg.type;
			transferItem.SessionID = cacheModel.SessionID;
			transferItem.WxId = cacheModel.StrTalker;
			transferItem.CreateTime = msg.createtime;
			SessionCacheManager.AddCacheModel<TransferItem>(transferItem);
			Invoke(new Action(RefreshTransferView));
		}
		catch (Exception ex)
		{
			LogHelper.Log("AddTransferRecord error: " + ex.ToString());
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public void UpdateTransferCount()
	{
		int cacheCount = SessionCacheManager.GetCacheCount<TransferItem>(null);
		ContextMenuStrip.Items["tsmiTransfer"].Text = "Transfer (" + cacheCount + ")";
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void HandleSessionUpdateMsg(MessageItem message)
	{
		try
		{
			JObject jObject = JsonConvert.DeserializeObject<JObject>(message.content);
			if (jObject == null)
			{
				return;
			}
			Dictionary<string, object> dictionary = CheckData.JObjectToDic<SessionItem>(jObject);
			if (dictionary == null || dictionary.Count == 0)
			{
				return;
			}
			string where = "strSessionID='" + SqlQuote(message.sessionid) + "'";
			if (!SessionCacheManager.UpdateCacheModel<SessionItem>(dictionary, where))
			{
				return;
			}
			SessionItem session = SessionCacheManager.GetCacheModel<SessionItem>(where, "");
			if (session == null)
			{
				return;
			}
			if (dictionary.ContainsKey("strCustomName") && !string.IsNullOrEmpty(dictionary["strCustomName"].ToString()))
			{
				CRMCacheManager.UpdateCacheModel<CustomItem>(new Dictionary<string, object>
				{
					["nickname"] = dictionary["strCustomName"].ToString()
				}, string.Format("SessionID='{0}'", SqlQuote(session.SessionID)));
				if (!string.IsNullOrEmpty(AppGlobal.CurrentSelected) && string.Compare(AppGlobal.CurrentSelected, session.SessionID) == 0)
				{
					CustomItem custom = (CustomItem)session.CustomInfo;
					Invoke(new Action(() => UIUpdateCustom(session, custom)));
				}
			}
			Invoke(new Action(() => UIUpdateLastMsg(session, 0, !string.Equals(AppGlobal.CurrentSelected, session.SessionID))));
		}
		catch (Exception ex)
		{
			LogHelper.Log("HandleSessionUpdateMsg error: " + ex.ToString());
		}
	}

	private static string SqlQuote(object value)
	{
		return Convert.ToString(value).Replace("'", "''");
	}
}
