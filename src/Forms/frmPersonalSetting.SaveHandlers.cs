/*
 * Backs the script calls of a personal settings page hosted in an embedded Chromium browser. Each
 * handler takes the first script argument as JSON and writes the values to Config or
 * Settings.Default. It then reports back by running script in the page. Most save handlers write
 * on a thread-pool delegate and marshal the confirmation back through the form's BeginInvoke.
 * Browser_OnLoadEnd pushes the current settings into the page as one JSON object, and
 * Browser_OnBeforeResourceLoad serves local voice-cache files to the browser.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Chromium.Event;
using Chromium.Remote.Event;
using Chromium.WebBrowser;
using Net.HtmlUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Properties;

namespace WCClient.Forms
{
	public partial class frmPersonalSetting : Formium
	{
		/// <summary>
		/// Looks up a string by numeric id in the shared string table. Every JSON key, script
		/// prefix and file name in these handlers comes through it, so the save side and the load
		/// side stay in step only while they use the same ids.
		/// </summary>
		private static string GetText(int id)
		{
			return StringResources.StringTable.GetString(id);
		}

		private void SelectCustomSound(object obj, CfrV8HandlerExecuteEventArgs args)
		{
			try
			{
				// The first script argument is read as JSON text. If it deserializes to null, such
				// as the literal null, the handler ends without doing anything or replying.
				JObject jObject = JsonConvert.DeserializeObject<JObject>(args.Arguments[0].ToString());
				if (jObject == null)
				{
					return;
				}
				// The slot number picks the sound file name here and the settings key below.
				// Values 1, 2 and 3 have their own branches, and any other value takes the default
				// branch.
				int num = CheckData.Check_Int(jObject["paramvalue"]);
				OpenFileDialog commonDialog = new OpenFileDialog();
				commonDialog.Filter = "Wav文件|*.wav";
				if (commonDialog.ShowDialog() != DialogResult.OK)
				{
					return;
				}
				string text = commonDialog.FileName;
				long num2 = new FileInfo(text).Length;
				// FileInfo.Length is in bytes, so Config.Sound_Size_Max is compared as a byte
				// count. An oversize file is rejected before anything is copied, and the page gets
				// a message instead.
				bool flag = num2 > Config.Sound_Size_Max;
				if (flag)
				{
					ExecuteJavascript(GetText(30438) + ClientStateHost.DefaultsProvider.SoundTooLargeMessage() + GetText(7868));
					return;
				}
				string soundName;
				switch (num)
				{
					case 1:
						soundName = GetText(30544);
						break;
					case 2:
						soundName = GetText(30530);
						break;
					case 3:
						soundName = GetText(30518);
						break;
					default:
						soundName = GetText(30506);
						break;
				}
				// The copy lands in CustomSoundDir under a fixed name for the slot. Overwrite is
				// true, so choosing again for the same slot replaces the earlier file.
				string text2 = Path.Combine(Config.CustomSoundDir, soundName + GetText(30554));
				File.Copy(text, text2, true);
				JObject o = new JObject();
				o.Add("paramvalue", num);
				o.Add(GetText(30566), text2);
				string settingName;
				// Keys must stay paired with the slots above and with the keys read in
				// Browser_OnLoadEnd. Slot 1 writes the key that load sends for RemindKind.NewMsg,
				// 2 for NewVisitor, 3 for NewWait, and anything else for NewChat.
				switch (num)
				{
					case 1:
						settingName = GetText(30692);
						break;
					case 2:
						settingName = GetText(30650);
						break;
					case 3:
						settingName = GetText(30614);
						break;
					default:
						settingName = GetText(30578);
						break;
				}
				Dictionary<string, object> dictionary = new Dictionary<string, object>();
				dictionary.Add(settingName, text2);
				// This runs on the calling thread, which also showed the file dialog, unlike the
				// handlers further down that save on a background delegate.
				Config.UpdateSettings(dictionary);
				// The reply carries the slot number and the copied path so the page can show the
				// new file for the right reminder.
				ExecuteJavascript(GetText(30726) + JsonConvert.SerializeObject(o, Formatting.None) + GetText(500));
			}
			catch (Exception ex)
			{
				LogHelper.Log("frmPersonalSetting::WndProc215 异常," + ex.ToString());
			}
		}

		private void PlayRemindSound(object obj, CfrV8HandlerExecuteEventArgs args)
		{
			try
			{
				JObject jObject = JsonConvert.DeserializeObject<JObject>(args.Arguments[0].ToString());
				if (jObject == null)
				{
					return;
				}
				int remindKind = CheckData.Check_Int(jObject["paramvalue"]);
				// The int is cast to RemindKind with no range check here, and Config.GetSoundFile
				// resolves the path. If no file exists at that path, nothing plays and nothing is
				// reported.
				string soundFile = Config.GetSoundFile((RemindKind)remindKind);
				if (File.Exists(soundFile))
				{
					SoundPlayer.PlaySoundFile(soundFile);
				}
			}
			catch (Exception ex)
			{
				LogHelper.Log("frmPersonalSetting::WndProc216 异常，" + ex.ToString());
			}
		}

		private void Browser_OnBeforeResourceLoad(object sender, CfxOnBeforeResourceLoadEventArgs e)
		{
			try
			{
				// Only URLs with this prefix are looked at. Every other request goes straight on
				// to Continue.
				bool flag = e.Request.Url.StartsWith("127.0.0.1:808");
				if (flag)
				{
					// WebResources works as a per-URL cache. Once a URL is registered, later
					// requests for it skip the disk lookup.
					bool flag2 = !((BrowserCore)Chromium).WebResources.ContainsKey(e.Request.Url);
					if (flag2)
					{
						// The voice-cache prefix is stripped and the remainder is joined to
						// CacheVoiceDir. When CacheVoiceDir is rooted, text is rooted too, so the
						// next Path.Combine returns text itself.
						string text = Path.Combine(Config.CacheVoiceDir, e.Request.Url.Replace("127.0.0.1:8080/cache/voice/", ""));
						string localFile = Path.Combine(Config.CacheVoiceDir, text);
						// The file must exist and both paths must resolve inside CacheVoiceDir. A
						// remainder whose ".." segments lead out of that folder is not registered,
						// and the request continues without a local resource.
						if (File.Exists(text) && IsInsideFolder(Config.CacheVoiceDir, text) && IsInsideFolder(Config.CacheVoiceDir, localFile))
						{
							WebResource webResource = ((BrowserCore)Chromium).GetLocalFile(localFile);
							bool flag3 = webResource != null;
							if (flag3)
							{
								((BrowserCore)Chromium).WebResources.Add(e.Request.Url, webResource);
							}
						}
					}
				}
				// The request is allowed to proceed whether or not a local resource was
				// registered.
				e.Callback.Continue(true);
			}
			catch (Exception ex)
			{
				LogHelper.Log("frmPersonalSetting.Browser_OnBeforeResourceLoad, e=" + ex.ToString());
			}
		}

		/// <summary>
		/// Tests whether path resolves under baseDir. A null or empty baseDir means the current
		/// directory. Both paths are made absolute before comparing.
		/// </summary>
		private static bool IsInsideFolder(string baseDir, string path)
		{
			string root = Path.GetFullPath(string.IsNullOrEmpty(baseDir) ? "." : baseDir);
			// The trailing separator stops sibling prefixes from matching. For example, root
			// "C:\cache\" does not match "C:\cache2\a.wav", which it would without the separator.
			if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
			{
				root += Path.DirectorySeparatorChar;
			}
			string full = Path.GetFullPath(path);
			// The comparison ignores case, so "C:\Cache\x" counts as inside "c:\cache".
			return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
		}

		private void SaveAutoSynchHistory(object obj, CfrV8HandlerExecuteEventArgs args)
		{
			try
			{
				JObject jObject = JsonConvert.DeserializeObject<JObject>(args.Arguments[0].ToString());
				if (jObject == null)
				{
					return;
				}
				// A missing "paramname" key yields a null token, so ToString throws here and the
				// catch logs it.
				string paramname = jObject["paramname"].ToString();
				int paramvalue = CheckData.Check_Int(jObject["paramvalue"]);
				// The setting changes only when the name matches. Save and the confirmation still
				// run when it does not.
				bool flag = string.Compare(paramname, GetText(31048)) == 0;
				if (flag)
				{
					Settings.Default.AutoSynchHistory = paramvalue;
				}
				Settings.Default.Save();
				ExecuteJavascript(GetText(31084) + AppContextHolder.Texts.SavedMessage() + GetText(7868));
			}
			catch (Exception ex)
			{
				LogHelper.Log("frmPersonalSetting::WndProc217 异常," + ex.ToString());
			}
		}

		private void SaveDisplayInputState(object obj, CfrV8HandlerExecuteEventArgs args)
		{
			try
			{
				JObject jObject = JsonConvert.DeserializeObject<JObject>(args.Arguments[0].ToString());
				if (jObject == null)
				{
					return;
				}
				string paramname = jObject["paramname"].ToString();
				int paramvalue = CheckData.Check_Int(jObject["paramvalue"]);
				// Same pattern as SaveAutoSynchHistory, but for a different setting name.
				bool flag = string.Compare(paramname, GetText(31232)) == 0;
				if (flag)
				{
					Settings.Default.DisplayInputState = paramvalue;
				}
				Settings.Default.Save();
				ExecuteJavascript(GetText(31084) + AppContextHolder.Texts.SavedMessage() + GetText(7868));
			}
			catch (Exception ex)
			{
				LogHelper.Log("frmPersonalSetting::WndProc220 异常," + ex.ToString());
			}
		}

		private void SaveChatListKeep(object obj, CfrV8HandlerExecuteEventArgs args)
		{
			try
			{
				JObject jObject = JsonConvert.DeserializeObject<JObject>(args.Arguments[0].ToString());
				if (jObject == null)
				{
					return;
				}
				// Name and value are read on the calling thread before the work moves to a
				// thread-pool delegate through Action.BeginInvoke. The delegate only uses these
				// captured locals.
				string paramname = jObject["paramname"].ToString();
				int paramvalue = CheckData.Check_Int(jObject["paramvalue"]);
				new Action(delegate
				{
					try
					{
						bool flag = string.Compare(paramname, GetText(365056)) == 0;
						if (flag)
						{
							Settings.Default.ChatListKeep = paramvalue;
						}
						Settings.Default.Save();
						// Control.BeginInvoke needs a window handle, and the form may close while
						// the background save runs. So the confirmation is marshalled back only
						// while the handle exists and the form is not disposed.
						bool flag2 = IsHandleCreated && !IsDisposed;
						if (flag2)
						{
							BeginInvoke(new Action(ShowChatListKeepSaved));
						}
					}
					catch (Exception ex)
					{
						LogHelper.Log("frmPersonalSetting::WndProc217 异常," + ex.ToString());
					}
				}).BeginInvoke(null, null);
			}
			catch (Exception ex)
			{
				LogHelper.Log("frmPersonalSetting::WndProc217 异常," + ex.ToString());
			}
		}

		private void SaveLoadChatList(object obj, CfrV8HandlerExecuteEventArgs args)
		{
			try
			{
				JObject jObject = JsonConvert.DeserializeObject<JObject>(args.Arguments[0].ToString());
				if (jObject == null)
				{
					return;
				}
				string paramname = jObject["paramname"].ToString();
				int paramvalue = CheckData.Check_Int(jObject["paramvalue"]);
				// Same background-save and marshalled-confirmation pattern as SaveChatListKeep.
				new Action(delegate
				{
					try
					{
						bool flag = string.Compare(paramname, GetText(64000)) == 0;
						if (flag)
						{
							Settings.Default.LoadChatList = paramvalue;
						}
						Settings.Default.Save();
						bool flag2 = IsHandleCreated && !IsDisposed;
						if (flag2)
						{
							BeginInvoke(new Action(ShowLoadChatListSaved));
						}
					}
					catch (Exception ex)
					{
						LogHelper.Log("frmPersonalSetting::WndProc220 异常，" + ex.ToString());
					}
				}).BeginInvoke(null, null);
			}
			catch (Exception ex)
			{
				LogHelper.Log("frmPersonalSetting::WndProc220 异常，" + ex.ToString());
			}
		}

		private void SaveChatListClear(object obj, CfrV8HandlerExecuteEventArgs args)
		{
			try
			{
				JObject jObject = JsonConvert.DeserializeObject<JObject>(args.Arguments[0].ToString());
				if (jObject == null)
				{
					return;
				}
				string paramname = jObject["paramname"].ToString();
				int paramvalue = CheckData.Check_Int(jObject["paramvalue"]);
				new Action(delegate
				{
					try
					{
						bool flag = string.Compare(paramname, GetText(365084)) == 0;
						if (flag)
						{
							Settings.Default.ChatListAutoClear = paramvalue;
						}
						// The two name checks are independent, so one call updates whichever
						// setting its name matches.
						bool flag2 = string.Compare(paramname, GetText(365122)) == 0;
						if (flag2)
						{
							// Values above 2880 are stored as 720, and everything else is stored
							// as given. For example, 3000 becomes 720 and 2880 stays 2880.
							Settings.Default.ChatListTimeout = ((paramvalue > 2880) ? 720 : paramvalue);
						}
						Settings.Default.Save();
						bool flag3 = IsHandleCreated && !IsDisposed;
						if (flag3)
						{
							BeginInvoke(new Action(ShowChatListClearSaved));
						}
					}
					catch (Exception ex)
					{
						LogHelper.Log("frmPersonalSetting::WndProc221 异常，" + ex.ToString());
					}
				}).BeginInvoke(null, null);
			}
			catch (Exception ex)
			{
				LogHelper.Log("frmPersonalSetting::WndProc221 异常，" + ex.ToString());
			}
		}

		private void SaveProxy(object obj, CfrV8HandlerExecuteEventArgs args)
		{
			try
			{
				JObject jObject = JsonConvert.DeserializeObject<JObject>(args.Arguments[0].ToString());
				if (jObject == null)
				{
					return;
				}
				// The JObject itself is captured, so all the proxy fields are read on the
				// background thread. They use the same string ids that Browser_OnLoadEnd sends, so
				// a saved value comes back under the same key.
				new Action(delegate
				{
					try
					{
						Settings.Default.UseProxy = CheckData.Check_Int(jObject[GetText(3994)]);
						Settings.Default.ProxyAddress = CheckData.Check_String(jObject[GetText(4014)]);
						Settings.Default.ProxyPort = CheckData.Check_Int(jObject[GetText(4042)]);
						Settings.Default.ProxyUsername = CheckData.Check_String(jObject[GetText(4064)]);
						Settings.Default.ProxyPassword = CheckData.Check_String(jObject[GetText(4094)]);
						Settings.Default.Save();
						bool flag = IsHandleCreated && !IsDisposed;
						if (flag)
						{
							BeginInvoke(new Action(ShowProxySaved));
						}
					}
					catch (Exception ex)
					{
						LogHelper.Log("frmPersonalSetting::WndProc227 异常," + ex.ToString());
					}
				}).BeginInvoke(null, null);
			}
			catch (Exception ex)
			{
				LogHelper.Log("frmPersonalSetting::WndProc227 异常," + ex.ToString());
			}
		}

		private void SaveChatListStyle(object obj, CfrV8HandlerExecuteEventArgs args)
		{
			try
			{
				JObject jObject = JsonConvert.DeserializeObject<JObject>(args.Arguments[0].ToString());
				if (jObject == null)
				{
					return;
				}
				// The value is taken from the "chatliststyle" key, not from the
				// paramname/paramvalue pair the other handlers use.
				int chatliststyle = CheckData.Check_Int(jObject["chatliststyle"]);
				new Action(delegate
				{
					try
					{
						Settings.Default.ChatListStyle = chatliststyle;
						Settings.Default.Save();
						bool flag = IsHandleCreated && !IsDisposed;
						if (flag)
						{
							BeginInvoke(new Action(ShowChatListStyleSaved));
						}
					}
					catch (Exception ex)
					{
						LogHelper.Log("frmPersonalSetting::WndProc226 异常," + ex.ToString());
					}
				}).BeginInvoke(null, null);
			}
			catch (Exception ex)
			{
				LogHelper.Log("frmPersonalSetting::WndProc226 异常," + ex.ToString());
			}
		}

		private void SaveShortCut(object obj, CfrV8HandlerExecuteEventArgs args)
		{
			try
			{
				JObject jObject = JsonConvert.DeserializeObject<JObject>(args.Arguments[0].ToString());
				if (jObject == null)
				{
					return;
				}
				new Action(delegate
				{
					try
					{
						string paramname = jObject["paramname"].ToString();
						string text = jObject["paramvalue"].ToString();
						// Only the screenshot key, which Browser_OnLoadEnd sends through
						// CheckData.HotKeyString, is parsed. When Check_ShortCut accepts the text,
						// the two numbers it fills in are stored joined by a table string. Other
						// names, or text it rejects, are stored as sent.
						bool flag = string.Compare(paramname, GetText(31884)) == 0;
						if (flag)
						{
							int num = 0;
							int num2 = 0;
							if (!string.IsNullOrEmpty(text) && CheckData.Check_ShortCut(text, ref num, ref num2))
							{
								text = string.Concat(num, GetText(19538), num2);
							}
						}
						// The page-supplied name is used directly as the Config key.
						Config.UpdateSetting(paramname, text);
						bool flag2 = IsHandleCreated && !IsDisposed;
						if (flag2)
						{
							BeginInvoke(new Action(delegate
							{
								ExecuteJavascript(GetText(31084) + AppContextHolder.Texts.SavedMessage() + GetText(7868));
								bool flag3 = string.Compare(paramname, GetText(31884)) == 0;
								if (flag3)
								{
									// This runs inside the UI-thread delegate because it walks
									// Application.OpenForms. Each open form whose Name matches the
									// table string gets HotKeyScreenShot_Reg(false) called on it
									// after the screenshot key changes.
									for (int i = 0; i < Application.OpenForms.Count; i++)
									{
										bool flag4 = Application.OpenForms[i].Name == GetText(25634);
										if (flag4)
										{
											(Application.OpenForms[i] as frmMain).HotKeyScreenShot_Reg(false);
										}
									}
								}
							}));
						}
					}
					catch (Exception ex)
					{
						LogHelper.Log("frmPersonalSetting::WndProc232 异常，" + ex.ToString());
					}
				}).BeginInvoke(null, null);
			}
			catch (Exception ex)
			{
				LogHelper.Log("frmPersonalSetting::WndProc232 异常，" + ex.ToString());
			}
		}

		private void OpenDevTools(object obj, CfrV8HandlerExecuteEventArgs args)
		{
			// Ignores the script arguments and opens dev tools for the hosted browser.
			ShowDevTools(null);
		}

		private void SaveSettings(object obj, CfrV8HandlerExecuteEventArgs args)
		{
			try
			{
				// Expects a JSON array of objects, each with paramname and paramvalue. A null
				// array ends the handler silently.
				JArray paramlist = JsonConvert.DeserializeObject<JArray>(args.Arguments[0].ToString());
				if (paramlist == null)
				{
					return;
				}
				new Action(delegate
				{
					try
					{
						Dictionary<string, object> dictionary = new Dictionary<string, object>();
						foreach (JToken item in paramlist)
						{
							JObject jObject = (JObject)item;
							// The values stay as JTokens for Config.UpdateSettings to convert. A
							// non-object entry or a repeated paramname throws before
							// UpdateSettings runs, so nothing from that batch is saved and the
							// error is logged.
							dictionary.Add(jObject["paramname"].ToString(), jObject["paramvalue"]);
						}
						Config.UpdateSettings(dictionary);
						if (!IsHandleCreated || IsDisposed)
						{
							return;
						}
						BeginInvoke(new Action(ShowSettingsSaved));
					}
					catch (Exception ex)
					{
						LogHelper.Log("frmPersonalSetting::WndProc227 异常," + ex.ToString());
					}
				}).BeginInvoke(null, null);
			}
			catch (Exception ex)
			{
				LogHelper.Log("frmPersonalSetting::WndProc227 异常," + ex.ToString());
			}
		}

		/// <summary>
		/// Sends a snapshot of every setting the page edits in one call. Each key uses the same
		/// string id its save handler writes, and sound paths come from Config.GetSoundFile. Adding
		/// a setting to the page therefore means adding it both here and in a save handler.
		/// </summary>
		private void Browser_OnLoadEnd(object sender, CfxOnLoadEndEventArgs e)
		{
			try
			{
				JObject jObject = new JObject();
				jObject.Add(GetText(31726), Config.UserSetting.AutoRun);
				jObject.Add(GetText(16758), Config.UserSetting.AutoLogin);
				jObject.Add(GetText(31744), Config.UserSetting.MainTopMost);
				jObject.Add(GetText(31770), Config.UserSetting.FastReplyQuoteWay);
				jObject.Add(GetText(31808), Config.UserSetting.FastReplyInitState);
				jObject.Add(GetText(31848), Config.UserSetting.ShowMainShortCut);
				// The stored screenshot shortcut is converted back to display text, the reverse of
				// the parsing done in SaveShortCut.
				jObject.Add(GetText(31884), CheckData.HotKeyString(Config.UserSetting.ScreenShortCut));
				jObject.Add(GetText(20260), Config.UserSetting.SendShortCut);
				jObject.Add(GetText(31916), Config.UserSetting.DefaultTranslateLng);
				jObject.Add(GetText(31958), Config.UserSetting.NewChatRemind);
				jObject.Add(GetText(31988), Config.UserSetting.NewChatTip);
				jObject.Add(GetText(32012), Config.UserSetting.NewChatSound);
				jObject.Add(GetText(30578), Config.GetSoundFile(RemindKind.NewChat));
				jObject.Add(GetText(32040), Config.UserSetting.NewChatPop);
				jObject.Add(GetText(32064), Config.UserSetting.NewMsgRemind);
				jObject.Add(GetText(32092), Config.UserSetting.NewMsgTip);
				jObject.Add(GetText(32114), Config.UserSetting.NewMsgSound);
				jObject.Add(GetText(30692), Config.GetSoundFile(RemindKind.NewMsg));
				jObject.Add(GetText(32140), Config.UserSetting.NewMsgPop);
				jObject.Add(GetText(32162), Config.UserSetting.UnreadMsgTip);
				jObject.Add(GetText(32190), Config.UserSetting.NewVisitorRemind);
				jObject.Add(GetText(32226), Config.UserSetting.NewVisitorTip);
				jObject.Add(GetText(32256), Config.UserSetting.NewVisitorSound);
				jObject.Add(GetText(30650), Config.GetSoundFile(RemindKind.NewVisitor));
				jObject.Add(GetText(32290), Config.UserSetting.NewVisitorPop);
				jObject.Add(GetText(32320), Config.UserSetting.NewWaitRemind);
				jObject.Add(GetText(32350), Config.UserSetting.NewWaitTip);
				jObject.Add(GetText(32374), Config.UserSetting.NewWaitSound);
				jObject.Add(GetText(30614), Config.GetSoundFile(RemindKind.NewWait));
				jObject.Add(GetText(32402), Config.UserSetting.NewWaitPop);
				jObject.Add(GetText(3964), Settings.Default.ChatListStyle);
				jObject.Add(GetText(4180), Settings.Default.ChatListAutoClear);
				jObject.Add(GetText(4218), Settings.Default.ChatListTimeout);
				jObject.Add(GetText(4252), Settings.Default.ChatListKeep);
				jObject.Add(GetText(4316), Settings.Default.LoadChatList);
				jObject.Add(GetText(20314), Config.UserSetting.TurnoffWaiting);
				jObject.Add(GetText(20346), Config.UserSetting.WaitingRemindEnabled);
				jObject.Add(GetText(20390), Config.UserSetting.WaitingRemindTimeout);
				jObject.Add(GetText(3994), Settings.Default.UseProxy);
				jObject.Add(GetText(4014), Settings.Default.ProxyAddress);
				jObject.Add(GetText(4042), Settings.Default.ProxyPort);
				jObject.Add(GetText(4064), Settings.Default.ProxyUsername);
				jObject.Add(GetText(4094), Settings.Default.ProxyPassword);
				jObject.Add(GetText(4124), Settings.Default.ProxyDomain);
				jObject.Add(GetText(20434), Config.TelsaRenBind);
				jObject.Add(GetText(32426), Config.UserSetting.WeChatSyncChatlist);
				jObject.Add(GetText(32466), Config.UserSetting.WeChatShieldGroupMsg);
				jObject.Add(GetText(32510), Config.UserSetting.WeChatShieldBrandMsg);
				jObject.Add(GetText(32554), Config.UserSetting.WeChatNetCompatible);
				jObject.Add(GetText(32596), Config.UserSetting.WeChatAutoAcceptFriend);
				jObject.Add(GetText(4344), Settings.Default.DisplayInputState);
				jObject.Add(GetText(4280), Settings.Default.AutoSynchHistory);
				// The object is serialized on one line and wrapped in a script prefix and suffix
				// taken from the table.
				ExecuteJavascript(GetText(32644) + JsonConvert.SerializeObject(jObject, Formatting.None) + GetText(500));
			}
			catch (Exception ex)
			{
				LogHelper.Log(GetText(32710) + ex.ToString());
			}
		}

		private void frmPersonalSetting_Load(object sender, EventArgs e)
		{
			// The dev-tools key hook is installed only when AppGlobal.DevToolsEnabled returns
			// true.
			bool flag = AppGlobal.DevToolsEnabled();
			if (flag)
			{
				WindowMessages.KeyCodes.EnableDevToolsKey(this);
			}
		}

		protected override void WndProc(ref Message m)
		{
			// Base handling runs first. A key-down message whose WParam equals the F12 code then
			// opens dev tools for the hosted browser.
			base.WndProc(ref m);
			bool flag = m.Msg == WindowMessages.KeyCodes.KeyDownMessage
				&& (int)m.WParam == WindowMessages.KeyCodes.F12Key;
			if (flag)
			{
				((BrowserCore)Chromium).ShowDevTools(null);
			}
		}

		protected override void Dispose(bool disposing)
		{
			// The components container is disposed only on the explicit dispose path, not from a
			// finalizer. The base dispose always runs afterwards.
			bool flag = disposing && this.components != null;
			if (flag)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Sets size, centring and scaling, takes the form name and title from the string table,
		/// and wires Load to frmPersonalSetting_Load.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			this.AutoScaleDimensions = new SizeF(6f, 12f);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(676, 490);
			this.Location = new Point(0, 0);
			this.Margin = new Padding(2);
			this.Name = GetText(32796);
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = GetText(32836);
			base.Load += new EventHandler(this.frmPersonalSetting_Load);
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Sends the shared "saved" message to the page. It is called through BeginInvoke so it
		/// runs on the UI thread after a background save finishes.
		/// </summary>
		private void ShowChatListKeepSaved()
		{
			ExecuteJavascript(GetText(31084) + AppContextHolder.Texts.SavedMessage() + GetText(7868));
		}

		private void ShowLoadChatListSaved()
		{
			ExecuteJavascript(GetText(31084) + AppContextHolder.Texts.SavedMessage() + GetText(7868));
		}

		private void ShowChatListClearSaved()
		{
			ExecuteJavascript(GetText(31084) + AppContextHolder.Texts.SavedMessage() + GetText(7868));
		}

		private void ShowProxySaved()
		{
			ExecuteJavascript(GetText(31084) + AppContextHolder.Texts.SavedMessage() + GetText(7868));
		}

		private void ShowChatListStyleSaved()
		{
			ExecuteJavascript(GetText(31084) + AppContextHolder.Texts.SavedMessage() + GetText(7868));
		}

		/// <summary>
		/// Called only after SaveSettings has passed the whole batch to Config.UpdateSettings
		/// without an exception.
		/// </summary>
		private void ShowSettingsSaved()
		{
			ExecuteJavascript(GetText(31084) + AppContextHolder.Texts.SavedMessage() + GetText(7868));
		}
	}
}
