/*
 * Hosts the personal settings page in an embedded Chromium view and connects it to the
 * application's stored settings. The constructor exposes handler methods to page script and hooks
 * the load-end and resource-request events. When the page finishes loading, the current settings
 * are serialized to JSON and pushed through CallbackSetting('initdata', ...). Page calls pass one
 * JSON string as their first argument; the handlers parse it, write into Settings.Default or
 * Config, and reply with CallbackSaveSetting or CallbackSetting. Proxy, hotkey and quick-command
 * saves run off the calling thread and post their page replies back with BeginInvoke, skipping
 * them once the form has no handle or is disposed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Properties;

namespace WCClient.Forms
{
    public partial class frmPersonalSetting : Net.HtmlUI.Formium
    {
        /// <summary>
        /// Wiring is done once per form instance. Each AddFunction name is what the page calls, and
        /// the Execute event of the returned function routes to the matching JS_ method.
        /// InitializeComponent runs first to size the form and subscribe OnFormLoad.
        /// </summary>
        public frmPersonalSetting()
        {
            InitializeComponent();
            this.Icon = AppInfo.GetIcon();
            this.LoadHandler.OnLoadEnd += OnLoadHandler_OnLoadEnd;
            this.RequestHandler.OnBeforeResourceLoad += OnRequestHandler_OnBeforeResourceLoad;
            // 页面调用的函数名即各处理方法名去掉 JS_ 前缀
            this.GlobalObject.AddFunction("SaveExeclipMessage").Execute += JS_SaveExeclipMessage;
            this.GlobalObject.AddFunction("SelectFile").Execute += JS_SelectFile;
            this.GlobalObject.AddFunction("preview_sound").Execute += JS_preview_sound;
            this.GlobalObject.AddFunction("SetProxy").Execute += JS_SetProxy;
            this.GlobalObject.AddFunction("CHANGEHOTKEY").Execute += JS_CHANGEHOTKEY;
            this.GlobalObject.AddFunction("ShowDevTools").Execute += JS_ShowDevTools;
            this.GlobalObject.AddFunction("CHANGEQUICKCOMMAND").Execute += JS_CHANGEQUICKCOMMAND;
        }

        /// <summary>
        /// 保存列表消息截取时间
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void JS_SaveExeclipMessage(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                // The page sends its payload as a single JSON string in the first argument, and it
                // is parsed into an object here.
                Newtonsoft.Json.Linq.JObject obj =
                    Newtonsoft.Json.JsonConvert.DeserializeObject<Newtonsoft.Json.Linq.JObject>(e.Arguments[0].ToString());
                // A JSON null literal deserializes to null, so nothing is saved and no reply is
                // sent.
                if (obj == null)
                    return;

                // A payload without paramname makes ToString throw on null. The catch below logs
                // it, and the page gets no reply.
                string paramName = obj["paramname"].ToString();
                object val = obj["val"];
                // ChatListTimeout is clamped before it is stored. 100 stays 100, while anything
                // above 2880 (say 3000) becomes 720, not 2880. The clamped value replaces val, so
                // the generic update below writes the same number.
                if (string.Compare(paramName, "ChatListTimeout") == 0)
                {
                    int second = CheckData.Check_Int(val);
                    int timeout = second > 2880 ? 720 : second;
                    Settings.Default.ChatListTimeout = timeout;
                    val = timeout;
                }

                // UpdatePropertyValue receives the setting name chosen by the page. Save follows
                // it, so this change and the ChatListTimeout assignment above are persisted before
                // success is reported.
                CheckData.UpdatePropertyValue(paramName, val);
                Settings.Default.Save();
                this.ExecuteJavascript($"CallbackSaveSetting('{Resources.IDS_SAVE_SUCCESS}')");
            }
            catch (Exception ex)
            {
                LogHelper.Log($"保存列表截取消息时间异常{ex}");
            }
        }

        /// <summary>
        /// 选择提示音文件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void JS_SelectFile(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                Newtonsoft.Json.Linq.JObject obj = Newtonsoft.Json.JsonConvert.DeserializeObject<Newtonsoft.Json.Linq.JObject>(e.Arguments[0].ToString());
                if (obj == null)
                    return;

                int title = CheckData.Check_Int(obj["title"]);

                OpenFileDialog dialog = new OpenFileDialog();
                dialog.Filter = Resources.IDS_SOUND_FILE_FILTER;
                // Cancelling the dialog returns quietly, leaving the current sound and the page
                // unchanged.
                if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                {
                    return;
                }
                string path = dialog.FileName;

                FileInfo fileInfo = new FileInfo(path);
                // The size limit is checked before copying, so an oversized file never replaces
                // the current sound. The page is notified under the selectsound key and nothing
                // else changes.
                if (fileInfo.Length > Config.Sound_Size_Max)
                {
                    //文件上限提示
                    this.ExecuteJavascript($"CallbackSetting('selectsound','{Resources.IDS_RESETING_SUCCESS}')");
                    return;
                }

                string tofilename = "", soundColumnName;
                // title selects the reminder slot: 0 new chat, 1 new message, 2 new visitor, 3 new
                // wait. Any other value falls to the new-chat slot, the same as 0.
                switch (title)
                {
                    case 0:
                        tofilename = "NewChatSound";
                        soundColumnName = nameof(Settings.Default.soundpath_newchat);
                        break;
                    case 1:
                        tofilename = "NewMsgSound";
                        soundColumnName = nameof(Settings.Default.soundpath_newmsg);
                        break;
                    case 2:
                        tofilename = "NewVisitorSound";
                        soundColumnName = nameof(Settings.Default.soundpath_newvisitor);
                        break;
                    case 3:
                        tofilename = "NewWaitSound";
                        soundColumnName = nameof(Settings.Default.soundpath_newwait);
                        break;
                    default:
                        tofilename = "NewChatSound";
                        soundColumnName = nameof(Settings.Default.soundpath_newchat);
                        break;
                }

                // Each slot has one fixed target name in CustomSoundDir; for example, title 1
                // becomes NewMsgSound.wav there. File.Copy overwrites that file, so repeated picks
                // do not pile up copies. The name always ends in .wav, whatever the source
                // extension is.
                tofilename = Path.Combine(Config.CustomSoundDir, tofilename + ".wav");
                File.Copy(path, tofilename, true);

                Newtonsoft.Json.Linq.JObject param = new Newtonsoft.Json.Linq.JObject();
                param.Add("title", (Newtonsoft.Json.Linq.JToken)title);
                param.Add("filename", (Newtonsoft.Json.Linq.JToken)tofilename);

                Dictionary<string, object> parameters = new Dictionary<string, object>();
                // The key comes from nameof, so it is the property name itself, e.g.
                // soundpath_newmsg. OnLoadHandler_OnLoadEnd sends the sound paths to the page
                // under these same keys.
                parameters.Add(soundColumnName, tofilename);
                Config.UpdateSettings(parameters);

                // The JSON is serialized twice. The outer call turns the JSON text into a quoted,
                // escaped string literal, so quotes inside it cannot end the script argument, and
                // the page receives a string to parse rather than an object.
                this.ExecuteJavascript($"CallbackSetting('selectsound',{Newtonsoft.Json.JsonConvert.SerializeObject(Newtonsoft.Json.JsonConvert.SerializeObject(param, Newtonsoft.Json.Formatting.None))})");
            }
            catch (Exception ex)
            {
                LogHelper.Log($"选择提示音文件异常{ex}");
            }
        }

        /// <summary>
        /// JS触发预览声音
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void JS_preview_sound(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                Newtonsoft.Json.Linq.JObject obj = Newtonsoft.Json.JsonConvert.DeserializeObject<Newtonsoft.Json.Linq.JObject>(e.Arguments[0].ToString());
                if (obj == null)
                    return;

                int title = CheckData.Check_Int(obj["title"]);

                // The page's integer is cast directly to RemindKind, so its title numbers are read
                // as that enum's values. GetSoundFile resolves the file path for that kind.
                string filename = Config.GetSoundFile((RemindKind)title);
                // A missing file ends the call quietly, and nothing is sent back to the page.
                if (!File.Exists(filename))
                {
                    return;
                }

                SoundPlayer.PlaySoundFile(filename);
            }
            catch (Exception ex)
            {
                LogHelper.Log($"预览声音异常{ex}");
            }
        }

        //缓存语音在内置浏览器中的播放处理
        private void OnRequestHandler_OnBeforeResourceLoad(object sender, Chromium.Event.CfxOnBeforeResourceLoadEventArgs e)
        {
            try
            {
                // Only URLs starting with this local file prefix are looked at; every other
                // request goes straight to Continue.
                if (e.Request.Url.StartsWith("http://127.0.0.1:64210/file/?filepath"))
                {
                    // WebResources works as a per-URL cache. Once a URL has been registered, later
                    // requests for it skip the file lookup entirely.
                    if (!this.Chromium.WebResources.ContainsKey(e.Request.Url))
                    {
                        // The text left after removing the prefix is joined to CacheVoiceDir as a
                        // path below it.
                        string filepath = Path.Combine(Config.CacheVoiceDir, e.Request.Url.Replace("http://127.0.0.1:64210/file/?filepath", ""));
                        // voiceRoot ends with a separator, so the prefix test compares whole
                        // directory names. With a root of C:\cache\voice\, a resolved
                        // C:\cache\voice2\a.amr does not match. GetFullPath also collapses ..
                        // segments before the comparison.
                        string voiceRoot = Path.GetFullPath(Config.CacheVoiceDir).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;

                        // A file is registered only if it exists and its full path stays under the
                        // voice cache directory. Otherwise no resource is added, and the request
                        // is still continued below.
                        if (File.Exists(filepath) && Path.GetFullPath(filepath).StartsWith(voiceRoot, StringComparison.OrdinalIgnoreCase))
                        {
                            Chromium.WebBrowser.WebResource webresource = this.Chromium.GetLocalFile(Path.Combine(Config.CacheVoiceDir, filepath));
                            if (webresource != null)
                                this.Chromium.WebResources.Add(e.Request.Url, webresource);
                        }
                    }
                }

                // Continue(true) lets the request proceed whether or not a local resource was
                // registered for it.
                e.Callback.Continue(true);
            }
            catch (Exception ex)
            {
                LogHelper.Log($"处理请求异常{ex}");
            }
        }

        /// <summary>
        /// 代理设置
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void JS_SetProxy(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                Newtonsoft.Json.Linq.JObject obj = Newtonsoft.Json.JsonConvert.DeserializeObject<Newtonsoft.Json.Linq.JObject>(e.Arguments[0].ToString());
                if (obj == null)
                    return;

                // The settings write and the proxy reconfiguration run on a thread-pool thread
                // through the delegate's BeginInvoke, so the script call returns at once. obj is
                // captured by the closure for that thread.
                new Action(() =>
                {
                    try
                    {
                        // All proxy fields are assigned through the CheckData converters before
                        // one Save. Config.SetProxy is called only after they are persisted.
                        Settings.Default.UseProxy = CheckData.Check_Int(obj["UseProxy"]);
                        Settings.Default.ProxyAddress = CheckData.Check_String(obj["ProxyAddress"]);
                        Settings.Default.ProxyPort = CheckData.Check_Int(obj["ProxyPort"]);
                        Settings.Default.ProxyUsername = CheckData.Check_String(obj["ProxyUsername"]);
                        Settings.Default.ProxyPassword = CheckData.Check_String(obj["ProxyPassword"]);

                        Settings.Default.Save();

                        Config.SetProxy();

                        // Control.BeginInvoke needs a live window handle, so the reply is skipped
                        // if the form was closed while the background work ran.
                        if (!this.IsHandleCreated || this.IsDisposed)
                            return;

                        // The page reply is posted to the form's UI thread rather than run from
                        // the worker thread.
                        this.BeginInvoke(new Action(() =>
                        {
                            this.ExecuteJavascript($"CallbackSaveSetting('{Resources.IDS_SAVE_SUCCESS}')");
                        }));
                    }
                    catch (Exception ex)
                    {
                        // The outer catch only covers parsing and scheduling, so failures inside
                        // the background work are logged here instead.
                        LogHelper.Log($"设置代理异常{ex}");
                    }
                }).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.Log($"设置代理异常{ex}");
            }
        }

        /// <summary>
        /// Saves one setting named by paramname. For ScreenShortCut, it also re-registers the
        /// screenshot hotkey on the main window. After any save, it calls AppGlobal.SettingUpdate.
        /// </summary>
        private void JS_CHANGEHOTKEY(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                Newtonsoft.Json.Linq.JObject obj = Newtonsoft.Json.JsonConvert.DeserializeObject<Newtonsoft.Json.Linq.JObject>(e.Arguments[0].ToString());
                if (obj == null)
                    return;

                new Action(() =>
                {
                    try
                    {
                        string paramname = obj["paramname"].ToString();
                        string val = obj["val"].ToString();

                        // A screenshot shortcut string is converted to the "value,canuse" pair
                        // filled in by Check_ShortCut; for example, results 65 and 1 give "65,1".
                        // An empty string or a failed check leaves val exactly as the page sent
                        // it.
                        if (String.Compare(paramname, "ScreenShortCut") == 0)
                        {
                            int value = 0;
                            int canuse = 0;
                            if (!String.IsNullOrEmpty(val) && CheckData.Check_ShortCut(val, ref value, ref canuse))
                            {
                                val = value.ToString() + "," + canuse.ToString();
                            }
                        }

                        // The value is stored only after that conversion, so a shortcut that
                        // passed the check is saved as the pair.
                        Config.UpdateSetting(paramname, val);

                        if (!this.IsHandleCreated || this.IsDisposed)
                            return;

                        this.BeginInvoke(new Action(() =>
                        {
                            this.ExecuteJavascript($"CallbackSaveSetting('{Resources.IDS_SAVE_SUCCESS}')");

                            if (String.Compare(paramname, "ScreenShortCut") == 0)
                            {
                                // All open forms are scanned by Name, and
                                // HotKeyScreenShot_Reg(false) is called on each one named frmMain.
                                // This runs on the UI thread because it sits inside the posted
                                // action.
                                for (int i = 0; i < Application.OpenForms.Count; i++)
                                {
                                    if (Application.OpenForms[i].Name == "frmMain")
                                    {
                                        //注册全局热键截屏
                                        (Application.OpenForms[i] as frmMain).HotKeyScreenShot_Reg(false);
                                    }
                                }
                            }

                            // SettingUpdate is called with null sender and arguments after every
                            // save here, not only for ScreenShortCut.
                            AppGlobal.SettingUpdate(null, null);
                        }));
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Log($"修改热键异常{ex}");
                    }
                }).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.Log($"修改热键异常{ex}");
            }
        }

        /// <summary>
        /// Lets the page open the browser developer tools directly. The system-menu item handled in
        /// WndProc triggers the same action.
        /// </summary>
        private void JS_ShowDevTools(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
            this.Chromium.ShowDevTools(null);
        }

        /// <summary>
        /// Saves several settings at once from a JSON array of objects, each carrying paramname and
        /// val. It then replies to the page and calls AppGlobal.SettingUpdate on the UI thread.
        /// </summary>
        private void JS_CHANGEQUICKCOMMAND(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                Newtonsoft.Json.Linq.JArray paramlist = Newtonsoft.Json.JsonConvert.DeserializeObject<Newtonsoft.Json.Linq.JArray>(e.Arguments[0].ToString());
                if (paramlist == null)
                    return;

                new Action(() =>
                {
                    try
                    {
                        Dictionary<string, object> parameters = new Dictionary<string, object>();

                        // Each element is cast to JObject, so a non-object element throws, and a
                        // repeated paramname makes Dictionary.Add throw. In either case the inner
                        // catch logs it, and nothing is saved or reported.
                        foreach (Newtonsoft.Json.Linq.JObject param in paramlist)
                        {
                            // val is kept as the raw JToken from the array, with no conversion
                            // here.
                            parameters.Add(param["paramname"].ToString(), param["val"]);
                        }

                        // All collected pairs go to UpdateSettings in one call, and only after the
                        // whole array has been read.
                        Config.UpdateSettings(parameters);

                        if (!this.IsHandleCreated || this.IsDisposed)
                            return;

                        this.BeginInvoke(new Action(() =>
                        {
                            this.ExecuteJavascript($"CallbackSaveSetting('{Resources.IDS_SAVE_SUCCESS}')");
                            AppGlobal.SettingUpdate(null, null);
                        }));
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Log($"设置代理异常{ex}");
                    }
                }).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.Log($"设置代理异常{ex}");
            }
        }

        /// <summary>
        /// 页面加载完成后发送初始化数据
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnLoadHandler_OnLoadEnd(object sender, Chromium.Event.CfxOnLoadEndEventArgs e)
        {
            try
            {
                // The snapshot mixes values from Config.UserSetting, Settings.Default and Config
                // itself. Each key is the name under which the page finds that value in the
                // initdata payload.
                Newtonsoft.Json.Linq.JObject param = new Newtonsoft.Json.Linq.JObject();

                // 获取账户权限
                param.Add("AccountPermission", (Newtonsoft.Json.Linq.JToken)PermissionHelper.GetAccountPermissionString(Config.AccountPermission));

                //开机启动
                param.Add("AutoRun", (Newtonsoft.Json.Linq.JToken)Config.UserSetting.AutoRun);
                param.Add("AutoLogin", (Newtonsoft.Json.Linq.JToken)Config.UserSetting.AutoLogin);
                //置顶突出标识
                param.Add("MainTopMost", (Newtonsoft.Json.Linq.JToken)Config.UserSetting.MainTopMost);

                //快速回复有关配置
                param.Add("FastReplyQuoteWay", (Newtonsoft.Json.Linq.JToken)Config.UserSetting.FastReplyQuoteWay);
                param.Add("FastReplyInitState", (Newtonsoft.Json.Linq.JToken)Config.UserSetting.FastReplyInitState);
                param.Add("FastReplyDbClickSend", (Newtonsoft.Json.Linq.JToken)Config.UserSetting.FastReplyDbClickSend);

                //主面板显示ALT快捷键标识
                param.Add("ShowMainShortCut", (Newtonsoft.Json.Linq.JToken)Config.UserSetting.ShowMainShortCut);
                //截图热键
                param.Add("ScreenShortCut", (Newtonsoft.Json.Linq.JToken)CheckData.HotKeyString(Config.UserSetting.ScreenShortCut));
                //快捷发送
                param.Add("SendShortCut", (Newtonsoft.Json.Linq.JToken)Config.UserSetting.SendShortCut);

                //默认翻译语种
                param.Add("DefaultTranslateLng", (Newtonsoft.Json.Linq.JToken)Config.UserSetting.DefaultTranslateLng);
                param.Add("TranslateVMsg", (Newtonsoft.Json.Linq.JToken)Config.UserSetting.TranslateVMsg);
                param.Add("TranslateVLng", (Newtonsoft.Json.Linq.JToken)Config.UserSetting.TranslateVLng);
                param.Add("TranslateOMsg", (Newtonsoft.Json.Linq.JToken)Config.UserSetting.TranslateOMsg);
                param.Add("TranslateOLng", (Newtonsoft.Json.Linq.JToken)Config.UserSetting.TranslateOLng);

                param.Add("Language", (Newtonsoft.Json.Linq.JToken)Settings.Default.Language);

                //会话类型提醒有关配置
                param.Add("NewChatRemind", (Newtonsoft.Json.Linq.JToken)Config.UserSetting.NewChatRemind);
                param.Add("NewChatTip", (Newtonsoft.Json.Linq.JToken)Config.UserSetting.NewChatTip);
                param.Add("NewChatSound", (Newtonsoft.Json.Linq.JToken)Config.UserSetting.NewChatSound);
                // Sound path keys use nameof, giving names like soundpath_newchat, the same keys
                // JS_SelectFile saves under. The values come from GetSoundFile for each
                // RemindKind.
                param.Add(nameof(Settings.Default.soundpath_newchat), (Newtonsoft.Json.Linq.JToken)Config.GetSoundFile(RemindKind.NewChat));
                param.Add("NewChatPop", (Newtonsoft.Json.Linq.JToken)Config.UserSetting.NewChatPop);

                //通用提醒有关配置
                param.Add("NewMsgRemind", (Newtonsoft.Json.Linq.JToken)Config.UserSetting.NewMsgRemind);
                param.Add("NewMsgTip", (Newtonsoft.Json.Linq.JToken)Config.UserSetting.NewMsgTip);
                param.Add("NewMsgSound", (Newtonsoft.Json.Linq.JToken)Config.UserSetting.NewMsgSound);
                param.Add(nameof(Settings.Default.soundpath_newmsg), (Newtonsoft.Json.Linq.JToken)Config.GetSoundFile(RemindKind.NewMsg));
                param.Add("NewMsgPop", (Newtonsoft.Json.Linq.JToken)Config.UserSetting.NewMsgPop);

                //新消息角标
                param.Add("UnreadMsgTip", (Newtonsoft.Json.Linq.JToken)Config.UserSetting.UnreadMsgTip);

                //新访客类型提醒有关配置
                param.Add("NewVisitorRemind", (Newtonsoft.Json.Linq.JToken)Config.UserSetting.NewVisitorRemind);
                param.Add("NewVisitorTip", (Newtonsoft.Json.Linq.JToken)Config.UserSetting.NewVisitorTip);
                param.Add("NewVisitorSound", (Newtonsoft.Json.Linq.JToken)Config.UserSetting.NewVisitorSound);
                param.Add(nameof(Settings.Default.soundpath_newvisitor), (Newtonsoft.Json.Linq.JToken)Config.GetSoundFile(RemindKind.NewVisitor));
                param.Add("NewVisitorPop", (Newtonsoft.Json.Linq.JToken)Config.UserSetting.NewVisitorPop);

                //新待接入提醒有关配置
                param.Add("NewWaitRemind", (Newtonsoft.Json.Linq.JToken)Config.UserSetting.NewWaitRemind);
                param.Add("NewWaitTip", (Newtonsoft.Json.Linq.JToken)Config.UserSetting.NewWaitTip);
                param.Add("NewWaitSound", (Newtonsoft.Json.Linq.JToken)Config.UserSetting.NewWaitSound);
                param.Add(nameof(Settings.Default.soundpath_newwait), (Newtonsoft.Json.Linq.JToken)Config.GetSoundFile(RemindKind.NewWait));
                param.Add("NewWaitPop", (Newtonsoft.Json.Linq.JToken)Config.UserSetting.NewWaitPop);

                //消息列表有关配置
                param.Add("ChatListStyle", (Newtonsoft.Json.Linq.JToken)Settings.Default.ChatListStyle);

                param.Add("ChatListAutoClear", (Newtonsoft.Json.Linq.JToken)Settings.Default.ChatListAutoClear);

                param.Add("ChatListTimeout", (Newtonsoft.Json.Linq.JToken)Settings.Default.ChatListTimeout);

                param.Add("ChatListKeep", (Newtonsoft.Json.Linq.JToken)Settings.Default.ChatListKeep);

                param.Add("LoadChatList", (Newtonsoft.Json.Linq.JToken)Settings.Default.LoadChatList);

                param.Add("ChatListOrder", (Newtonsoft.Json.Linq.JToken)Settings.Default.ChatListOrder);

                //等待超时提醒有关配置
                param.Add("TurnoffWaiting", (Newtonsoft.Json.Linq.JToken)Config.UserSetting.TurnoffWaiting);
                param.Add("WaitingRemindEnabled", (Newtonsoft.Json.Linq.JToken)Config.UserSetting.WaitingRemindEnabled);
                param.Add("WaitingRemindTimeout", (Newtonsoft.Json.Linq.JToken)Config.UserSetting.WaitingRemindTimeout);

                //代理
                param.Add("UseProxy", (Newtonsoft.Json.Linq.JToken)Settings.Default.UseProxy);

                param.Add("ProxyAddress", (Newtonsoft.Json.Linq.JToken)Settings.Default.ProxyAddress);

                param.Add("ProxyPort", (Newtonsoft.Json.Linq.JToken)Settings.Default.ProxyPort);

                param.Add("ProxyUsername", (Newtonsoft.Json.Linq.JToken)Settings.Default.ProxyUsername);

                param.Add("ProxyPassword", (Newtonsoft.Json.Linq.JToken)Settings.Default.ProxyPassword);

                param.Add("ProxyDomain", (Newtonsoft.Json.Linq.JToken)Settings.Default.ProxyDomain);

                param.Add("TelsaRenBind", (Newtonsoft.Json.Linq.JToken)Config.TelsaRenBind);

                param.Add("WeChatSyncChatlist", (Newtonsoft.Json.Linq.JToken)Config.UserSetting.WeChatSyncChatlist);

                param.Add("WeChatShieldGroupMsg", (Newtonsoft.Json.Linq.JToken)Config.UserSetting.WeChatShieldGroupMsg);

                param.Add("WeChatShieldBrandMsg", (Newtonsoft.Json.Linq.JToken)Config.UserSetting.WeChatShieldBrandMsg);

                param.Add("WeChatNetCompatible", (Newtonsoft.Json.Linq.JToken)Config.UserSetting.WeChatNetCompatible);

                param.Add("WeChatAutoAcceptFriend", (Newtonsoft.Json.Linq.JToken)Config.UserSetting.WeChatAutoAcceptFriend);

                //显示输入状态
                param.Add("DisplayInputState", (Newtonsoft.Json.Linq.JToken)Settings.Default.DisplayInputState);

                //消息轮询拉取历史消息
                param.Add("AutoSynchHistory", (Newtonsoft.Json.Linq.JToken)Settings.Default.AutoSynchHistory);

                // This uses the same double serialization as JS_SelectFile, so the page receives
                // the whole settings object as one JSON string under the initdata key.
                this.ExecuteJavascript($"CallbackSetting('initdata',{Newtonsoft.Json.JsonConvert.SerializeObject(Newtonsoft.Json.JsonConvert.SerializeObject(param, Newtonsoft.Json.Formatting.None))})");
            }
            catch (Exception ex)
            {
                // If building the snapshot fails, the page gets no initial data and only the log
                // records it.
                LogHelper.Log($"查询初始化设置异常{ex}");
            }
        }

        /// <summary>
        /// Wired to the Load event in InitializeComponent. The developer-tools system-menu item is
        /// added only when AppGlobal.DevToolsEnabled returns true.
        /// </summary>
        private void OnFormLoad(object sender, EventArgs e)
        {
            if (AppGlobal.DevToolsEnabled())
            {
                SystemMenu.AppendDevToolsItem(this);
            }
        }

        protected override void WndProc(ref Message m)
        {
            // The base handler runs first, so ordinary system commands are processed as usual. The
            // check below only reacts to the developer-tools menu id.
            base.WndProc(ref m);

            // For WM_SYSCOMMAND, WParam carries the chosen menu command id. A match with
            // IDM_DEVTOOLS opens the same developer tools as JS_ShowDevTools.
            if (m.Msg == SystemMenu.WM_SYSCOMMAND && (int)m.WParam == SystemMenu.IDM_DEVTOOLS)
            {
                this.Chromium.ShowDevTools(null);
            }
        }
    }
}
