/*
 * These frmMain members fill data caches and push results into the page hosted by the form. The
 * loaders (notices, cache sync, server fetch) build a small state object, then marshal its display
 * method onto the UI thread with Invoke, but only while the form has a handle and is not disposed.
 * SynchronizeCaches pages sessions, messages and tracks into their cache managers in batches,
 * records each cache's highest ticks in SynchData, and can add recent chats before showing all
 * cached sessions. The loaders log any exception through Global.SaveLog instead of rethrowing it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Net.HtmlUI;
using WCClient.Code;
using WCClient.Code.Models;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using System.Media;
using Microsoft.Win32;
using ThoughtWorks.QRCode.Codec;
using System.Drawing.Imaging;

namespace WCClient.Forms
{
	public partial class frmMain : Formium
	{
		/// <summary>
		/// RefreshNoticeList gets the notice list from frmUnreadNotice.RefreshList, which also
		/// fills state.all by ref; ShowNotices then reads both values on the UI thread.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void RefreshNoticeList()
		{
			try
			{
				NoticeState state = new NoticeState();

				state.all = 0;

				state.list = frmUnreadNotice.RefreshList(ref state.all);

				// Invoke needs a live window handle, so the display step is skipped when the form
				// was never created or is already disposed.
				if (!IsHandleCreated || IsDisposed)
				{
					return;
				}

				this.Invoke(new Action(state.ShowNotices));
			}
			catch (Exception ex)
			{
				Global.SaveLog(string.Concat(LookupString(21960), ex.ToString()));
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void SynchronizeCaches()
		{
			try
			{
				SyncState2 state = new SyncState2();
				state.Owner = this;

				#region 同步访问者
				// This is the page size for all three syncs. A full page means more data may
				// remain. For example, 2500 sessions arrive as 1000, 1000 and 500, and the short
				// page ends the loop. When the total is an exact multiple of the page size, one
				// more request returns empty and the while condition exits.
				int SynchCount = 1000;
				long STicks = 0;
				// Sessions are synced up to the login ticks, and SynchTime later timestamps any
				// recent chats added below.
				long Ticks = Config.LoginTicks;
				DateTime SynchTime = new DateTime(Ticks);
				List<SessionItem> rssy = SynchCommonData.SynchSessions(STicks, Ticks, SynchCount);

				while (rssy != null && rssy.Count > 0)
				{
					foreach (SessionItem item in rssy)
					{
						bool mine = false;

						// A session is flagged unread only in SyncMode 1, when its status is above
						// 0 and not 6, its MsgLevel is not 2, and it belongs to the current
						// operator.
						if (GetAppSettings().SyncMode == 1 && item.Status > 0 && item.Status != 6 && item.MsgLevel != 2)
						{
							// Below MsgLevel 2 only ChatMode 1 counts as pending; at higher levels
							// ChatMode 0 or 1 counts.
							bool pending = item.MsgLevel < 2 ? item.ChatMode == 1 : (item.ChatMode == 1 || item.ChatMode == 0);

							mine = pending && item.OperatorID == Config.OperatorID;
						}

						if (mine)
						{
							item.Unread = 1;
						}

						SessionCacheManager.AddCacheModel(item);
					}

					if (rssy.Count == SynchCount)
					{
						// The next page starts from the Ticks of the last item in this page.
						STicks = rssy[rssy.Count - 1].Ticks;

						rssy = SynchCommonData.SynchSessions(STicks, Ticks, SynchCount);
					}
					else
					{
						break;
					}
				}
				#endregion

				#region 同步消息
				STicks = 0;
				// When MsgTicks is not positive, messages are synced up to the login ticks
				// instead.
				Ticks = Config.MsgTicks > 0 ? Config.MsgTicks : Config.LoginTicks;
				List<MessageItem> rsms = SynchCommonData.SynchMsgs(STicks, Ticks, SynchCount);

				while (rsms != null && rsms.Count > 0)
				{
					// Keyed by session ID, so a later message in the same page overwrites an
					// earlier one. Each session is therefore updated once per page, with its last
					// text.
					Dictionary<long, Tuple<long, string>> di = new Dictionary<long, Tuple<long, string>>();

					EnumMsgType mtype = EnumMsgType.unknown;

					string amsg = string.Empty;
					long msgid = 0, sid = 0;

					SessionItem sitem = null;

					foreach (MessageItem item in rsms)
					{
						sid = item.SessionID;

						mtype = (EnumMsgType)item.MsgType;

						amsg = string.Empty;

						msgid = 0;

						item.SyncState = 1;

						// The cached session supplies the sender name; when no session is found,
						// FromName keeps its incoming value.
						sitem = SessionCacheManager.GetCacheModel<SessionItem>(string.Concat(new object[] { LookupString(8102), item.FromUser, LookupString(26032), item.SessionID }), "");

						if (sitem != null)
						{
							item.FromName = sitem.FromName;
						}

						MessageCacheManager.AddCacheModel(item);

						// Only visitor, operator and robot messages with content produce a summary
						// text and a parsed message ID.
						if (mtype == EnumMsgType.visitormsg || mtype == EnumMsgType.operatormsg || mtype == EnumMsgType.robotmsg)
						{
							if (!string.IsNullOrEmpty(item.Content))
							{
								amsg = GetMessageText(item);

								msgid = StringUtil.ParseInt64(item.MsgID);
							}
						}

						if (!string.IsNullOrEmpty(amsg))
						{
							di[sid] = Tuple.Create(msgid, amsg);
						}
					}

					if (di.Count > 0)
					{
						foreach (KeyValuePair<long, Tuple<long, string>> pair in di)
						{
							// Writes the summary's message ID and text into the session entry
							// keyed by pair.Key.
							SessionCacheManager.UpdateCacheModel<SessionItem>(new Dictionary<string, object>() { { (string)LookupString(26066), pair.Value.Item1 }, { (string)LookupString(26088), pair.Value.Item2 } }, string.Concat(LookupString(22246), pair.Key));
						}
					}

					if (rsms.Count == SynchCount)
					{
						STicks = rsms[rsms.Count - 1].Ticks;

						rsms = SynchCommonData.SynchMsgs(STicks, Ticks, SynchCount);
					}
					else
					{
						break;
					}
				}
				#endregion

				#region 同步轨迹
				STicks = 0;
				Ticks = Config.TrackTicks > 0 ? Config.TrackTicks : Config.LoginTicks;
				List<TmpTrackItem> rstk = SynchCommonData.SynchTracks(STicks, Ticks, SynchCount);

				while (rstk != null && rstk.Count > 0)
				{
					foreach (TmpTrackItem item in rstk)
					{
						TrackCacheManager.AddCacheModel(item);
					}

					if (rstk.Count == SynchCount)
					{
						STicks = rstk[rstk.Count - 1].Ticks;

						rstk = SynchCommonData.SynchTracks(STicks, Ticks, SynchCount);
					}
					else
					{
						break;
					}
				}
				#endregion

				// Runs after all three syncs, so SynchData holds the highest ticks now present in
				// each cache.
				SynchData.STicks = SessionCacheManager.GetMaxTicks<SessionItem>(null);
				SynchData.MTicks = MessageCacheManager.GetMaxTicks<MessageItem>(null);
				SynchData.TTicks = TrackCacheManager.GetMaxTicks<TmpTrackItem>(null);

				#region 加载近期会话
				// Only RoleID 1 loads recent chats, and sessions already in the cache are skipped,
				// so synced data takes precedence.
				if (GetAppSettings().RoleID == 1)
				{
					List<RecentItem> rg = SynchCommonData.LoadRecentChatList(48);

					if (rg != null && rg.Count > 0)
					{
						SessionItem item = null;

						foreach (RecentItem ritem in rg)
						{
							item = SessionCacheManager.GetCacheModel<SessionItem>(string.Concat(LookupString(8102), ritem.SessionID, LookupString(382)), "");

							if (item != null)
							{
								continue;
							}

							item = new SessionItem();

							item.MsgLevel = 0;
							item.FirstTime = SynchTime;
							item.Ticks = SynchTime.Ticks;
							item.UpdateTicks = DateTime.Now.Ticks;

							item.VisitorID = ritem.VisitorID; //访问者
							item.VisitorName = ritem.VisitorName;

							item.OperatorID = ritem.OperatorID; //客服

							item.SessionID = ritem.SessionID;
							item.Description = ritem.Description;
							item.IP = ritem.IP;
							item.ClientInfo = ritem.ClientInfo;
							item.OperatorName = ritem.OperatorName;
							item.NickName = ritem.NickName;
							item.Area = ritem.Area;
							item.Source = ritem.Source;
							item.Keyword = ritem.Keyword;
							item.Referrer = ritem.Referrer;
							item.LandingPage = ritem.LandingPage;
							item.Browser = ritem.Browser;
							item.OS = ritem.OS;
							item.Screen = ritem.Screen;

							// Empty OperatorName gives NickName, empty NickName gives
							// OperatorName, and both present are joined with a separator.
							item.FromName = string.IsNullOrEmpty(ritem.OperatorName) ? ritem.NickName : string.IsNullOrEmpty(ritem.NickName) ? ritem.OperatorName : string.Concat(ritem.OperatorName, LookupString(826), ritem.NickName);

							if (string.IsNullOrEmpty(item.Description))
							{
								item.Description = string.Concat(LookupString(26106), item.FirstTime.ToString((string)LookupString(26112)));
							}

							item.Status = ritem.Status;
							item.MsgCount = ritem.MsgCount;
							item.StayTime = ritem.StayTime;
							item.LastTime = SynchTime;
							item.CreateTime = SynchTime;
							item.UpdateTime = SynchTime;
							item.Remark = ritem.Remark;
							item.LastStatus = ritem.Status;

							// Unlike the sync loop above, this unread rule does not check MsgLevel
							// or ChatMode.
							if (GetAppSettings().SyncMode == 1 && item.Status > 0 && item.Status != 6 && item.OperatorID == Config.OperatorID)
							{
								item.Unread = 1;
							}

							SessionCacheManager.AddCacheModel<SessionItem>(item);
						}
					}
				}
				#endregion

				//得到所有的会话
				state.allsessions = SessionCacheManager.GetCacheList<SessionItem>(null, (string)LookupString(26132));

				if (!IsHandleCreated || IsDisposed)
				{
					return;
				}

				this.Invoke(new Action(state.ShowSessions));
			}
			catch (Exception ex)
			{
				Global.SaveLog(string.Concat(LookupString(25652), ex.ToString()));
			}
		}

		/// <summary>
		/// PushTransferList refreshes the transfer count, sends every cached TransferItem to the
		/// page as JSON, then activates the chat window. It has no try block, so any exception
		/// reaches the caller.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void PushTransferList()
		{
			UpdateTransferCount();

			List<TransferItem> titems = SessionCacheManager.GetCacheList<TransferItem>(null, "");

			ExecuteJavascript(string.Concat(LookupString(26172), JsonConvert.SerializeObject(titems, Formatting.None), LookupString(500)));

			ActivateChatWindow();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void FetchServerData()
		{
			try
			{
				FetchState state = new FetchState();
				state.Owner = this;

				// The current ticks at the end make every request URL differ.
				string url = string.Concat(new object[] { Config.ServerURL, LookupString(26226), Config.AccountID, LookupString(10246), DateTime.Now.Ticks });

				state.ret = RequestCommon.HttpGetData(url, (string)LookupString(26296), (Dictionary<string, string>)null);

				if (!IsHandleCreated || IsDisposed)
				{
					return;
				}

				// ShowResult receives the raw response stored in state.ret.
				this.Invoke(new Action(state.ShowResult));
			}
			catch (Exception ex)
			{
				Global.SaveLog(string.Concat(LookupString(26312), ex.ToString()));
			}
		}

		/// <summary>
		/// PushPageState wraps GetPageState's output between two looked-up strings and executes the
		/// result as script.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void PushPageState()
		{
			ExecuteJavascript(string.Concat(LookupString(18936), GetPageState(), LookupString(7868)));
		}

		/// <summary>
		/// Has the same body as PushPageState.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void PushPageStateCopy()
		{
			ExecuteJavascript(string.Concat(LookupString(18936), GetPageState(), LookupString(7868)));
		}
	}
}
