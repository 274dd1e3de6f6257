/*
 * Hosts the personal settings page in a Chromium-based form and bridges it to the app's stored
 * settings. JavaScript calls the save handlers with a JSON string as the first argument. The
 * handlers write to Settings.Default or Config and report back by running window functions on the
 * page. Some handlers do their saving off the calling thread and then return to the form's thread
 * with Control.BeginInvoke. When a page finishes loading, every current setting is pushed to it,
 * and requests under the local sound protocol are served from the voice cache folder.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using NetDimension.WinForm;
using Chromium.WebBrowser;
using Chromium;
using Chromium.Event;
using System.IO;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Chromium.Remote.Event;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Properties;
using Net.HtmlUI;
using ThoughtWorks.QRCode.Codec;

namespace WCClient.Forms
{
    /// <summary>
    /// Settings window whose content is a web page; the methods below are its script callbacks and
    /// browser event handlers.
    /// </summary>
    public class frmPersonalSetting : Formium
    {
        private System.ComponentModel.IContainer components = null;

        protected override void WndProc(ref Message m)
        {
            // The base handler runs first so normal system-menu commands keep working; only the
            // dev-tools command added in frmPersonalSetting_Load is acted on here.
            base.WndProc(ref m);
            if (m.Msg == SystemMenuHelper.WM_SYSCOMMAND)
            {
                if (m.WParam.ToInt32() == SystemMenuHelper.DevToolsMenuId)
                {
                    this.Chromium.ShowDevTools(null);
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Wires Load to frmPersonalSetting_Load, which is what adds the dev-tools system-menu item
        /// that WndProc answers.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(676, 490);
            this.Location = new System.Drawing.Point(0, 0);
            this.Margin = new System.Windows.Forms.Padding(2);
            this.Name = "frmPersonalSetting";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "微信客户端-设置";
            this.Load += new System.EventHandler(this.frmPersonalSetting_Load);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Saves one setting, given as {"paramname", "paramvalue"}, and saves Settings.Default
        /// synchronously on the calling thread.
        /// </summary>
        void Load_GlobalObject_AddFunction_SaveSetting(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                // A missing argument, invalid JSON or a missing "paramname" key throws and ends in
                // the catch below, so nothing is saved; a literal JSON null returns quietly.
                JObject paramobj = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                if (paramobj == null)
                {
                    return;
                }

                string paramname = paramobj["paramname"].ToString();
                object paramvalue = paramobj["paramvalue"];

                if (string.Compare(paramname, "chatListTimeout") == 0)
                {
                    int timeout = CheckData.Check_Int(paramvalue);
                    // Values above 2880 are reset to 720 rather than capped. For example, 3000
                    // becomes 720, while 2880 and anything below it pass through unchanged.
                    timeout = timeout > 2880 ? 720 : timeout;
                    Settings.Default.ChatListTimeout = timeout;
                    // The adjusted number replaces the raw JSON value, so the generic update below
                    // stores the same timeout as the line above.
                    paramvalue = timeout;
                }

                CheckData.UpdatePropertyValue(paramname, paramvalue);

                Settings.Default.Save();

                ShowSaveSuccess();
            }
            catch (Exception ex)
            {
                LogHelper.Log("保存单项配置失败:" + ex.ToString());
            }
        }

        /// <summary>
        /// Saves a batch of settings, given as an array of {"paramname", "paramvalue"} objects,
        /// through Config.UpdateSettings.
        /// </summary>
        void Load_GlobalObject_AddFunction_SaveConfig(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                JArray paramlist = JsonConvert.DeserializeObject<JArray>(e.Arguments[0].ToString());
                if (paramlist == null)
                {
                    return;
                }

                // The work runs through the delegate's BeginInvoke with no callback, so this
                // handler returns at once. Errors inside are caught by the inner catch; the outer
                // catch sees only parse errors.
                new Action(delegate {

                    try
                    {
                        Dictionary<string, object> counts = new Dictionary<string, object>();

                        foreach (JToken item in paramlist)
                        {
                            JObject param = (JObject)item;
                            // Dictionary.Add throws on a repeated paramname. Because the update
                            // comes after the loop, a duplicate means nothing in the batch is
                            // saved.
                            counts.Add(param["paramname"].ToString(), param["paramvalue"]);
                        }

                        Config.UpdateSettings(counts);

                        // Control.BeginInvoke needs a window handle, so the page is not notified
                        // if the form was closed while saving.
                        if (this.IsHandleCreated && !this.IsDisposed)
                        {
                            this.BeginInvoke(new Action(this.ShowSaveSuccessAndNotify));
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Log("保存客户端配置失败:" + ex.ToString());
                    }

                }).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.Log("保存客户端配置失败:" + ex.ToString());
            }
        }

        /// <summary>
        /// Saves the proxy fields from one object, off the calling thread, then shows the success
        /// message on the form's thread.
        /// </summary>
        void Load_GlobalObject_AddFunction_SaveProxy(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                JObject paramobj = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                if (paramobj == null)
                {
                    return;
                }

                new Action(delegate {

                    try
                    {
                        Settings.Default.UseProxy = CheckData.Check_Int(paramobj["useProxy"]);
                        Settings.Default.ProxyAddress = CheckData.Check_String(paramobj["proxyAddress"]);
                        Settings.Default.ProxyPort = CheckData.Check_Int(paramobj["proxyPort"]);
                        Settings.Default.ProxyUsername = CheckData.Check_String(paramobj["proxyUsername"]);
                        Settings.Default.ProxyPassword = CheckData.Check_String(paramobj["proxyPassword"]);
                        Settings.Default.Save();

                        if (this.IsHandleCreated && !this.IsDisposed)
                        {
                            this.BeginInvoke(new Action(this.ShowSaveSuccess));
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Log("保存客户端配置失败:" + ex.ToString());
                    }

                }).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.Log("保存客户端配置失败:" + ex.ToString());
            }
        }

        /// <summary>
        /// Saves one shortcut setting through Config.UpdateSetting. When the screenshot shortcut
        /// changes, the main window's hotkey is registered again afterwards.
        /// </summary>
        void Load_GlobalObject_AddFunction_SaveShortCut(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                JObject paramobj = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                if (paramobj == null)
                {
                    return;
                }

                new Action(delegate {

                    try
                    {
                        string paramname = paramobj["paramname"].ToString();
                        string paramvalue = paramobj["paramvalue"].ToString();

                        if (string.Compare(paramname, "screenShortCut") == 0)
                        {
                            int modifiers = 0;
                            int keycode = 0;
                            // If the text parses as a shortcut, it is stored as
                            // "modifiers,keycode"; for example, modifiers 3 and keycode 65 give
                            // "3,65". Otherwise the raw text is stored unchanged.
                            if (!string.IsNullOrEmpty(paramvalue) && CheckData.Check_ShortCut(paramvalue, ref modifiers, ref keycode))
                            {
                                paramvalue = modifiers + "," + keycode;
                            }
                        }

                        Config.UpdateSetting(paramname, paramvalue);

                        if (this.IsHandleCreated && !this.IsDisposed)
                        {
                            // Everything that touches forms runs on this form's thread, because
                            // Application.OpenForms and frmMain must not be used from the worker.
                            this.BeginInvoke(new Action(delegate {

                                ShowSaveSuccess();

                                if (string.Compare(paramname, "screenShortCut") == 0)
                                {
                                    for (int i = 0; i < Application.OpenForms.Count; i++)
                                    {
                                        // The main window is found by its Name property, not by
                                        // type. Every open form with that name gets
                                        // HotKeyScreenShot_Reg(false).
                                        if (Application.OpenForms[i].Name == "frmMain")
                                        {
                                            (Application.OpenForms[i] as frmMain).HotKeyScreenShot_Reg(false);
                                        }
                                    }
                                }

                                // Runs after every shortcut save, not only after screenshot
                                // shortcut changes.
                                AppGlobal.SettingUpdate(null, null);

                            }));
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Log("保存快捷键配置失败:" + ex.ToString());
                    }

                }).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.Log("保存快捷键配置失败:" + ex.ToString());
            }
        }

        void Load_GlobalObject_AddFunction_ShowDevTools(object sender, CfrV8HandlerExecuteEventArgs e)
		{
			this.ShowDevTools(null);
		}

		/// <summary>
		/// Lets the user pick a sound file for one remind kind, copies it into the custom sound
		/// folder, records the new path and tells the page.
		/// </summary>
		void Load_GlobalObject_AddFunction_CustomSoundFile(object sender, CfrV8HandlerExecuteEventArgs e)
		{
			try
			{
				JObject paramobj = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
				if (paramobj == null)
				{
					return;
				}

				int kind = CheckData.Check_Int(paramobj["remindKind"]);

				OpenFileDialog fdialog = new OpenFileDialog();
				fdialog.Filter = DialogResource.OpenFileDialogFilter();
				bool fileokchose = fdialog.ShowDialog() == DialogResult.OK;
				if (!fileokchose)
				{
					return;
				}

				string selectedfile = fdialog.FileName;
				FileInfo finfo = new FileInfo(selectedfile);
				// FileInfo.Length is in bytes, so Config.Sound_Size_Max is compared as a byte
				// count; a larger file gets an alert and nothing is copied.
				if (finfo.Length > Config.Sound_Size_Max)
				{
					ExecuteJavascript("alert('" + DialogResource.SoundFileTooLarge() + "');");
					return;
				}

				// Kinds 1, 2 and 3 map to newmsg, newvisitor and newwait; any other value,
				// including 0, keeps newchat. The settingname switch below uses the same mapping,
				// and the two must stay in step.
				string filename = "newchat";
				switch (kind)
				{
					case 1:
						filename = "newmsg";
						break;
					case 2:
						filename = "newvisitor";
						break;
					case 3:
						filename = "newwait";
						break;
				}

				// The target always ends in .wav, whatever the chosen file's extension, so each
				// kind has a single custom file.
				string newfile = Path.Combine(Config.CustomSoundDir, filename + ".wav");

				// Overwrite is on, so a new choice replaces the earlier custom sound for that
				// kind.
				File.Copy(selectedfile, newfile, true);

				JObject obj = new JObject();
				obj.Add("remindKind", kind);
				obj.Add("fileUrl", newfile);

				string settingname = "NewChatSoundFile";
				switch (kind)
				{
					case 1:
						settingname = "NewMsgSoundFile";
						break;
					case 2:
						settingname = "NewVisitorSoundFile";
						break;
					case 3:
						settingname = "NewWaitSoundFile";
						break;
				}

				Dictionary<string, object> counts = new Dictionary<string, object>();
				counts.Add(settingname, newfile);
				Config.UpdateSettings(counts);

				// The call is guarded with &&, so nothing fails if the page has not defined
				// loadCustomSound.
				ExecuteJavascript("window.loadCustomSound && window.loadCustomSound(" + JsonConvert.SerializeObject(obj, Formatting.None) + ")");
			}
			catch (Exception ex)
			{
				LogHelper.Log("获取声音文件列表，操作失败:" + ex.ToString());
			}
		}
 
		/// <summary>
		/// Plays the current sound for a remind kind when the user double-clicks it; a missing file
		/// does nothing.
		/// </summary>
		void Load_GlobalObject_AddFunction_DbClickPlaySound(object sender, CfrV8HandlerExecuteEventArgs e)
		{
			try
			{
				JObject paramobj = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
				if (paramobj == null)
				{
					return;
				}
				int kind = CheckData.Check_Int(paramobj["remindKind"]);
				string filepath = Config.GetSoundFile((RemindKind)kind);
				if (File.Exists(filepath))
				{
					SoundPlayer.PlaySoundFile(filepath);
				}
			}
			catch (Exception ex)
			{
				LogHelper.Log("试听双击加载音频出错:" + ex.ToString());
			}
		}

		/// <summary>
		/// Registers cached voice files as web resources the first time their local sound URL is
		/// requested.
		/// </summary>
		void Formium_RequestHandler_OnBeforeResourceLoad(object sender, Chromium.Event.CfxOnBeforeResourceLoadEventArgs e)
		{
			try
			{
				if (e.Request.Url.StartsWith(Resources.Protocol_Local_Sound))
				{
					// Each URL is resolved only once; later requests use the entry already in
					// WebResources.
					if (!this.Chromium.WebResources.ContainsKey(e.Request.Url))
					{
						// The part after the protocol prefix is joined to the cache folder, and
						// GetFullPath removes ".." segments. For example, prefix + "../x.wav"
						// resolves to the cache folder's parent and fails the IsInsideFolder
						// check.
						string filePath = Path.GetFullPath(Path.Combine(Config.CacheVoiceDir, e.Request.Url.Replace(Resources.Protocol_Local_Sound, "")));

						bool fileExists = IsInsideFolder(Config.CacheVoiceDir, filePath) && File.Exists(filePath);
						if (fileExists)
						{
							// filePath is already absolute, so Path.Combine returns it unchanged.
							WebResource resource = this.Chromium.GetLocalFile(Path.Combine(Config.CacheVoiceDir, filePath));
							if (resource != null)
							{
								this.Chromium.WebResources.Add(e.Request.Url, resource);
							}
						}
					}
				}

				// Continue runs for every request, sound or not, so other resources load as usual.
				e.Callback.Continue(true);
			}
			catch (Exception ex)
			{
				LogHelper.Log("加载静态资源出错:" + ex.ToString());
			}
		}
 
		/// <summary>
		/// Sends all current settings to the page as one JSON object once loading ends. The key
		/// names, including their mixed casing, are what loadUserSetting reads.
		/// </summary>
		void Formium_LoadHandler_OnLoadEnd(object sender, CfxOnLoadEndEventArgs e)
		{
			try
			{
				JObject obj = new JObject();
                obj.Add("accountPermission", PermissionHelper.GetAccountPermissionString(Config.AccountPermission));
				obj.Add("autoRun", Config.UserSetting.AutoRun);
				obj.Add("autoLogin", Config.UserSetting.AutoLogin);
				obj.Add("mainTopMost", Config.UserSetting.MainTopMost);
				obj.Add("fastReplyQuoteWay", Config.UserSetting.FastReplyQuoteWay);
				obj.Add("FastReplyInitState", Config.UserSetting.FastReplyInitState);  //快捷回复初始状态记忆
				obj.Add("fastReplyDbClickSend", Config.UserSetting.FastReplyDbClickSend);
				obj.Add("showMainShortCut", Config.UserSetting.ShowMainShortCut);
				// The stored shortcut is converted back into display text for the page, the
				// reverse of the save handler's "modifiers,keycode" form.
				obj.Add("screenShortCut", CheckData.HotKeyString(Config.UserSetting.ScreenShortCut));
				obj.Add("sendShortCut", Config.UserSetting.SendShortCut);
				obj.Add("defaultTranslateLng", Config.UserSetting.DefaultTranslateLng);
				obj.Add("translateVMsg", Config.UserSetting.TranslateVMsg);
				obj.Add("translateVLng", Config.UserSetting.TranslateVLng);
				obj.Add("translateOMsg", Config.UserSetting.TranslateOMsg);
				obj.Add("translateOLng", Config.UserSetting.TranslateOLng);
				obj.Add("language", Settings.Default.Language);
				obj.Add("newChatRemind", Config.UserSetting.NewChatRemind);
				obj.Add("newChatTip", Config.UserSetting.NewChatTip);
				obj.Add("newChatSound", Config.UserSetting.NewChatSound);
				obj.Add("NewChatSoundFile", Config.GetSoundFile(RemindKind.NewChat));
				obj.Add("newChatPop", Config.UserSetting.NewChatPop);
				obj.Add("newMsgRemind", Config.UserSetting.NewMsgRemind);
				obj.Add("newMsgTip", Config.UserSetting.NewMsgTip);
				obj.Add("newMsgSound", Config.UserSetting.NewMsgSound);
				obj.Add("NewMsgSoundFile", Config.GetSoundFile(RemindKind.NewMsg));
				obj.Add("newMsgPop", Config.UserSetting.NewMsgPop);
 				obj.Add("unreadMsgTip", Config.UserSetting.UnreadMsgTip); 
				obj.Add("newVisitorRemind", Config.UserSetting.NewVisitorRemind);
				obj.Add("newVisitorTip", Config.UserSetting.NewVisitorTip);
				obj.Add("newVisitorSound", Config.UserSetting.NewVisitorSound);
				obj.Add("NewVisitorSoundFile", Config.GetSoundFile(RemindKind.NewVisitor));
				obj.Add("newVisitorPop", Config.UserSetting.NewVisitorPop);
				obj.Add("newWaitRemind", Config.UserSetting.NewWaitRemind);
				obj.Add("newWaitTip", Config.UserSetting.NewWaitTip);
				obj.Add("newWaitSound", Config.UserSetting.NewWaitSound);
				obj.Add("NewWaitSoundFile", Config.GetSoundFile(RemindKind.NewWait));
				obj.Add("newWaitPop", Config.UserSetting.NewWaitPop);
				obj.Add("chatListStyle", Settings.Default.ChatListStyle);
				obj.Add("chatListAutoClear", Settings.Default.ChatListAutoClear);
				obj.Add("chatListTimeout", Settings.Default.ChatListTimeout);
				obj.Add("chatListKeep", Settings.Default.ChatListKeep);
				obj.Add("LoadChatList", Settings.Default.LoadChatList);
				obj.Add("chatListOrder", Settings.Default.ChatListOrder);
				obj.Add("turnoffWaiting", Config.UserSetting.TurnoffWaiting);
 				obj.Add("waitingRemindEnabled", Config.UserSetting.WaitingRemindEnabled);
				obj.Add("waitingRemindTimeout", Config.UserSetting.WaitingRemindTimeout);

                ///代理参数
                obj.Add("useProxy", Settings.Default.UseProxy); 
				obj.Add("proxyAddress", Settings.Default.ProxyAddress);
				obj.Add("proxyPort", Settings.Default.ProxyPort);
				obj.Add("proxyUsername", Settings.Default.ProxyUsername); 
 				obj.Add("proxyPassword", Settings.Default.ProxyPassword);
				obj.Add("proxyDomain", Settings.Default.ProxyDomain);

                obj.Add("telsaRenBind", Config.TelsaRenBind);  //是否已经绑定了账号
				obj.Add("weChatSyncChatlist", Config.UserSetting.WeChatSyncChatlist);
                obj.Add("weChatShieldGroupMsg", Config.UserSetting.WeChatShieldGroupMsg);
                obj.Add("weChatShieldBrandMsg", Config.UserSetting.WeChatShieldBrandMsg);
				obj.Add("weChatNetCompatible", Config.UserSetting.WeChatNetCompatible);
                obj.Add("weChatAutoAcceptFriend", Config.UserSetting.WeChatAutoAcceptFriend);
                obj.Add("displayInputState", Settings.Default.DisplayInputState);   //状态类（输入中）消息是否显示
				obj.Add("autoSynchHistory", Settings.Default.AutoSynchHistory);

                // The call is guarded with &&, so a page without loadUserSetting does not raise a
                // script error.
                ExecuteJavascript("window.loadUserSetting && window.loadUserSetting(" + JsonConvert.SerializeObject(obj, Formatting.None) + ")");
                
			}
			catch (Exception ex)
			{
				LogHelper.Log("OnLoadEnd(个人设置)加载异常:" + ex.ToString()); 
			}
		}

        void Formium_DragHandler_OnDragEnter(object sender, CfxOnDragEnterEventArgs args)
        {
            // In CEF's drag handler, returning true cancels the drag, so anything dragged onto the
            // page is refused.
            args.SetReturnValue(true);
        }

        /// <summary>
        /// Checks that an already-normalized full path lies below baseDir; an empty baseDir means
        /// the current directory.
        /// </summary>
        private static bool IsInsideFolder(string baseDir, string fullPath)
        {
            string root = Path.GetFullPath(string.IsNullOrEmpty(baseDir) ? "." : baseDir);
            // The trailing separator stops a sibling such as "cache2" from matching the root
            // "cache".
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                root += Path.DirectorySeparatorChar;
            }
            // The comparison ignores case, matching how Windows compares paths.
            return fullPath.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        private void ShowSaveSuccess()
        {
            ExecuteJavascript("window.showMessage && window.showMessage('" + LanguageResource.SaveSuccess() + "');");
        }

        /// <summary>
        /// Used after batch saves, so the rest of the app is told about new settings as well as the
        /// page.
        /// </summary>
        private void ShowSaveSuccessAndNotify()
        {
            ExecuteJavascript("window.showMessage && window.showMessage('" + LanguageResource.SaveSuccess() + "');");
            AppGlobal.SettingUpdate(null, null);
        }

		private void frmPersonalSetting_Load(object sender, EventArgs e)
		{
			// The dev-tools menu item is added only when enabled; WndProc then handles its
			// command.
			if (AppGlobal.DevToolsEnabled())
			{
				SystemMenuHelper.AddDevToolsMenu(this);
			}
		}

	}
}
