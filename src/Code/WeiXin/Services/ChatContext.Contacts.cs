/*
 * Contact lookup and polling for one chat session, kept on the ChatContext partial class. The
 * lookups scan the Contact_All and Contact_Latest lists, which the constructor leaves null, so
 * those lists must be assigned before any search runs. Static helpers classify a WXUser by its
 * UserName: as one of two fixed lists of reserved names, or as a group chat when the name contains
 * "@@". StartSyncCheck starts a background thread running SyncCheck, which polls the ChatService
 * registered under uin and passes each new message to OnSync. The loop ends when isSyncing is
 * cleared, either by StopSyncCheck or by a nonzero Ret from the server.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using WCClient.Code.Common;
using WCClient.Code.WeiXin.Models;

namespace WCClient.Code.WeiXin.Services
{
	public partial class ChatContext
	{
		/// <summary>
		/// Collects every WXUser in Contact_All whose ShowName (converted with HtmlToText first),
		/// RemarkName, Remark or Tags contains key as a case-sensitive substring. It returns the
		/// same objects, not copies. With an empty key, IndexOf returns 0, so every user with at
		/// least one non-empty field matches.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public List<object> SearchContact(string key)
		{
			List<object> list = new List<object>();
			using (IEnumerator<object> enumerator = this.Contact_All.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					object obj = enumerator.Current;
					WXUser wxuser = obj as WXUser;
					if (wxuser != null && ((!string.IsNullOrEmpty(wxuser.ShowName) && CheckData.HtmlToText(wxuser.ShowName).IndexOf(key) > -1) || (!string.IsNullOrEmpty(wxuser.RemarkName) && wxuser.RemarkName.IndexOf(key) > -1) || (!string.IsNullOrEmpty(wxuser.Remark) && wxuser.Remark.IndexOf(key) > -1) || (!string.IsNullOrEmpty(wxuser.Tags) && wxuser.Tags.IndexOf(key) > -1)))
					{
						list.Add(obj);
					}
				}
			}
			return list;
		}

		/// <summary>
		/// Returns the first WXUser in Contact_All whose UserName equals username, or null. The
		/// search runs under a lock on the list. Any exception, including a null Contact_All
		/// reaching the lock, is logged and also yields null.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public object GetContactInAll(string username)
		{
			try
			{
				lock (this.Contact_All)
				{
					List<object> list = this.Contact_All.Where((object x) => x is WXUser && ((WXUser)x).UserName == username).ToList<object>();
					if (list.Count > 0)
					{
						return list[0];
					}
				}
			}
			catch (Exception ex)
			{
				LogHelper.Log("LocalException_" + ex.ToString());
			}
			return null;
		}

		/// <summary>
		/// Does the same lookup on Contact_Latest, returning the first match or null, but without a
		/// lock or exception handling.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public object GetContactInLatest(string username)
		{
			using (IEnumerator<object> enumerator = this.Contact_Latest.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					object o = enumerator.Current;
					WXUser wxuser = o as WXUser;
					if (wxuser != null && wxuser.UserName == username)
					{
						return o;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Not random: it returns the first WXUser with VerifyFlag 0 in Contact_Latest, in list
		/// order. If there is none, it tries Contact_All the same way, and returns null if neither
		/// list has one.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public WXUser GetRandomContact()
		{
			WXUser wxuser2 = null;
			using (IEnumerator<object> enumerator = this.Contact_Latest.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					object obj = enumerator.Current;
					WXUser wxuser = obj as WXUser;
					if (wxuser != null && wxuser.VerifyFlag == 0)
					{
						wxuser2 = wxuser;
						break;
					}
				}
			}
			if (wxuser2 != null)
			{
				return wxuser2;
			}
			using (IEnumerator<object> enumerator = this.Contact_All.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					object obj2 = enumerator.Current;
					WXUser wxuser3 = obj2 as WXUser;
					if (wxuser3 != null && wxuser3.VerifyFlag == 0)
					{
						wxuser2 = wxuser3;
						break;
					}
				}
			}
			return wxuser2;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SaveChatList()
		{
			try
			{
			}
			catch (Exception ex)
			{
				LogHelper.Log("LocalException_" + ex.ToString());
			}
		}

		/// <summary>
		/// A user counts as normal only if UserName is non-empty and neither UserName nor a
		/// non-empty KeyWord exactly equals an entry of either list. Array.IndexOf matches whole
		/// strings, case-sensitively.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool IsNormalUser(WXUser user)
		{
			if (user == null)
			{
				return false;
			}
			string[] array = new string[]
			{
				"weixin",
				"filehelper",
				"floatbottle",
				"lbsapp",
				"medianote",
				"qqfriend",
				"shakeapp",
				"qmessage",
				"newsapp",
				"blogapp",
				"tmessage",
				"weibo",
				"qqsync",
				"qqmail",
				"fmessage",
				"gh_",
				"brandsessionholder",
				"brandservicesessionholder",
				"notification_messages",
				"opencustomerservicemsg",
				"qqmail",
				"weixinreminder",
				"weixin",
				"openmsg",
				"voipapp",
				"voicevoipapp",
				"voiceinputapp",
				"helloword",
				"filehelper",
				"qq_xiaoice"
			};
			string[] array2 = new string[]
			{
				"weixin",
				"newsapp",
				"read_10443758_800",
				"Red_Envelope_Notification"
			};
			bool result;
			if (string.IsNullOrEmpty(user.UserName) || Array.IndexOf<string>(array, user.UserName) > -1 || Array.IndexOf<string>(array2, user.UserName) > -1)
			{
				result = false;
			}
			else if (!string.IsNullOrEmpty(user.KeyWord) && (Array.IndexOf<string>(array, user.KeyWord) > -1 || Array.IndexOf<string>(array2, user.KeyWord) > -1))
			{
				result = false;
			}
			else
			{
				result = true;
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool IsGroupChat(WXUser user)
		{
			bool flag2;
			if (user != null)
			{
				if (user.UserName.IndexOf("@@") > -1)
				{
					flag2 = true;
				}
				else
				{
					flag2 = false;
				}
			}
			else
			{
				flag2 = false;
			}
			return flag2;
		}

		/// <summary>
		/// A null or empty name counts as not a group, so this overload never throws on null.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool IsGroupChat(string username)
		{
			bool result;
			if (!string.IsNullOrEmpty(username))
			{
				result = (username.IndexOf("@@") > -1);
			}
			else
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Starts offline, with no threads and null contact lists. Only the three string lists get
		/// empty instances.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ChatContext()
		{
			this.uin = string.Empty;
			this.seq = 0;
			this.Contact_All = null;
			this.contact_all_group = null;
			this.Contact_Latest = null;
			this.RestoreChatList = false;
			this.isSyncing = false;
			this.chatStatus = ChatStatus.offline;
			this.syncThread = null;
			this.InitThread = null;
			this.EndInit = true;
			this.Recommends = new List<string>();
			this.BatchGetContacts = new List<string>();
			this.NotifiedUsers = new List<string>();
			this.isRuning = false;
			this.RequestContactThread = null;
			this.isRequestingContact = false;
		}

		/// <summary>
		/// 同步操作检查：同步期间轮询 WxSync，新消息经 OnSync 通知；Ret 非 0 时转为离线并通知 OnSyncStop
		/// </summary>
		private void SyncCheck()
		{
			while (this.isSyncing)
			{
				try
				{
					ChatService service = (ChatService)GlobalService.GetService(this.uin);
					Newtonsoft.Json.Linq.JObject jo = service == null ? null : service.WxSync();
					if (jo != null)
					{
						// Ret is compared as text against "0". Any other value marks the session
						// offline, fires OnSyncStop and returns, which ends the sync thread.
						if (jo["BaseResponse"] != null && jo["BaseResponse"]["Ret"].ToString() != "0")
						{
							this.chatStatus = ChatStatus.offline;
							this.isSyncing = false;
							if (this.OnSyncStop != null)
							{
								this.OnSyncStop();
							}
							return;
						}
						if (jo["AddMsgList"] != null)
						{
							foreach (Newtonsoft.Json.Linq.JToken m in jo["AddMsgList"])
							{
								// Only these five fields are copied. CreateTime is the local time
								// of receipt, not a time read from the response.
								WXMsg msg = new WXMsg();
								msg.MsgId = CheckData.Check_String(m["MsgId"]);
								msg.FromUserName = CheckData.Check_String(m["FromUserName"]);
								msg.ToUserName = CheckData.Check_String(m["ToUserName"]);
								msg.MsgType = CheckData.Check_Int(m["MsgType"]);
								msg.Content = CheckData.Check_String(m["Content"]);
								msg.CreateTime = DateTime.Now;
								if (this.OnSync != null)
								{
									// Handlers receive the sender's UserName as the first
									// argument, along with the built message.
									this.OnSync(msg.FromUserName, msg);
								}
							}
						}
					}
				}
				catch (Exception ex)
				{
					// A failed poll is logged and the loop continues after the usual pause instead
					// of stopping.
					LogHelper.Log("SyncCheck_" + ex.ToString());
				}
				// Waits one second after each poll, on top of the time WxSync itself takes.
				Thread.Sleep(1000);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void StartSyncCheck()
		{
			if (this.isSyncing)
			{
				return;
			}
			// isSyncing is set before the thread starts, so a repeated call returns early instead
			// of starting a second thread.
			this.EndInit = false;
			this.isSyncing = true;
			this.syncThread = new Thread(new ThreadStart(this.SyncCheck));
			this.syncThread.IsBackground = true;
			this.syncThread.Start();
		}

		/// <summary>
		/// Clears isSyncing first so the loop would exit on its next check, then aborts both the
		/// sync thread and the init thread. ThreadAbortException is swallowed and other exceptions
		/// are logged.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void StopSyncCheck()
		{
			this.chatStatus = ChatStatus.offline;
			this.isSyncing = false;
			if (this.syncThread != null)
			{
				try
				{
					this.syncThread.Abort();
				}
				catch (ThreadAbortException)
				{
				}
				catch (Exception ex)
				{
					LogHelper.Log("LocalException_" + ex.ToString());
				}
			}
			if (this.InitThread != null)
			{
				try
				{
					this.InitThread.Abort();
				}
				catch (ThreadAbortException)
				{
				}
				catch (Exception ex2)
				{
					LogHelper.Log("LocalException_" + ex2.ToString());
				}
			}
		}
	}
}
