/*
 * Connects a settings page rendered in an embedded Chromium view to the client's stored settings.
 * Each jsMethod_ handler takes one JSON string from page script, writes the matching values to
 * Properties.Settings or Config, and then pushes fresh data back with ExecuteJavascript, mostly
 * via Setting_Refresh. Proxy, parameter and hotkey updates do their saving on a background
 * delegate and post the page refresh back to the form's thread with Control.BeginInvoke.
 * jsMethod_InitAllData sends the full starting snapshot when a load ends, and the key names it
 * sends are the ones the update handlers read back. A request hook serves locally cached voice
 * files for one URL prefix, and a system-menu entry opens the developer tools.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using Chromium;
using Chromium.WebBrowser;
using Chromium.Event;
using Chromium.Remote;
using Chromium.Remote.Event;

using WCClient.Code;
using WCClient.Code.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Net.HtmlUI;

namespace WCClient.Forms
{
    /// <summary>
    /// Browser-hosted form whose page calls the handlers below; any exception in a handler is
    /// logged under that handler's name instead of being rethrown into the browser callback.
    /// </summary>
    public class frmPersonalSetting : Formium
    {
        /// <summary>
        /// Designer container; it stays null unless a component is added to it, and Dispose only
        /// releases it when it is set.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Saves one named setting sent as {name, data}, then redraws the page from the saved
        /// state.
        /// </summary>
        private void jsMethod_UPDATE_DATA(Object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                // The first script argument must be a JSON object string; the text "null"
                // deserializes to null and ends the call with nothing saved.
                JObject jo = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                if (jo == null)
                {
                    return;
                }

                string sPara = jo["name"].ToString();
                object val = jo["data"];

                // Only the chat-list timeout gets a range check; every other name passes its value
                // through unchanged.
                if (String.Compare(sPara, "Hotkey_ChatListTimeout") == 0)
                {
                    int nTimeout = CheckData.Check_Int(val);
                    // Values above 2880 are reset to 720 rather than capped: 3000 becomes 720,
                    // while 2880 is kept. Smaller and negative values are not changed here.
                    if (nTimeout > 2880)
                        nTimeout = 720;
                    Properties.Settings.Default.ChatListTimeout = nTimeout;
                    // val is swapped for the checked number so the generic update on the next step
                    // writes the same value that was just assigned.
                    val = nTimeout;
                }

                CheckData.UpdatePropertyValue(sPara, val);
                // Save runs after the update so the refresh below reads the persisted values.
                Properties.Settings.Default.Save();
                ExecuteJavascript("Setting_Refresh('" + SettingScript.GetSettingsData() + "');");
            }
            catch(Exception ex)
            {
                WCClient.Code.Common.LogHelper.Log("jsMethod_UPDATE_DATA::" + ex.ToString());
            }

        }
        /// <summary>
        /// Lets the user choose a sound file for one reminder kind, copies it into the custom sound
        /// folder under a fixed name, records it, and tells the page the new path.
        /// </summary>
        private void jsMethod_SOUND(Object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                JObject jo = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                if (jo == null)
                {
                    return;
                }

                // kind selects the reminder: 0 chat, 1 message, 2 visitor, 3 waiting.
                int nSoundIndex = CheckData.Check_Int(jo["kind"]);
                string sPath = "";

                OpenFileDialog dlgFile = new OpenFileDialog();
                dlgFile.Filter = LangText.SoundFileFilter();
                // The dialog is modal; if the user cancels, nothing is copied or saved.
                if (dlgFile.ShowDialog() != DialogResult.OK)
                {
                    return;
                }

                string sFileName = dlgFile.FileName;
                FileInfo fi = new System.IO.FileInfo(sFileName);
                // The size limit is checked before copying, so a file that is too large never
                // reaches the sound folder and the page only shows an error.
                if (fi.Length > Config.Sound_Size_Max)
                {
                    ExecuteJavascript("Msg_Err('" + LangText.SoundFileTooLarge() + "');");
                    return;
                }

                // Any kind other than 0 to 3 falls through to the chat name, so kind 7 would
                // replace chat.wav.
                string sName = "chat";
                switch (nSoundIndex)
                {
                    case 0:
                        sName = "chat";
                        break;
                    case 1:
                        sName = "msg";
                        break;
                    case 2:
                        sName = "visitor";
                        break;
                    case 3:
                        sName = "wait";
                        break;
                }

                sPath = System.IO.Path.Combine(Config.CustomSoundDir, sName + ".wav");
                // Overwrite is on, so choosing a new file for the same kind replaces the earlier
                // copy at the same path.
                System.IO.File.Copy(sFileName, sPath, true);


                // The request object is reused and cleared so the reply carries only kind and
                // Sound.
                jo.Clear();
                jo.Add("kind", (JToken)nSoundIndex);
                jo.Add("Sound", (JToken)sPath);

                // These keys match the sound entries that jsMethod_InitAllData sends, so the
                // stored path is what the page sees the next time it loads. Kinds outside 0 to 3
                // again fall back to the chat key.
                string sKey = "ChatRemindEnabled";
                switch (nSoundIndex)
                {
                    case 0:
                        sKey = "ChatRemindEnabled";
                        break;
                    case 1:
                        sKey = "MsgRemindEnabled";
                        break;
                    case 2:
                        sKey = "VisitorRemindEnabled";
                        break;
                    case 3:
                        sKey = "WaitingRemindEnabled";
                        break;
                }

                Dictionary<string, object> dic = new Dictionary<string, object>();
                dic.Add(sKey, sPath);
                Config.UpdateSettings(dic);

                string jsonText = JsonConvert.SerializeObject(jo, Formatting.None);
                // The JSON is placed directly into the call without quotes, so new_Sound receives
                // an object literal rather than a string.
                ExecuteJavascript("new_Sound(" + jsonText + ")");

            }
            catch (Exception ex)
            {
                WCClient.Code.Common.LogHelper.Log("jsMethod_SOUND::" + ex.ToString());
            }
        }
        /// <summary>
        /// Plays the sound currently set for a reminder kind so the user can preview it.
        /// </summary>
        private void jsMethod_PLAYSOUND(Object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                JObject jo = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                if (jo == null)
                {
                    return;
                }
                int nSoundIndex = CheckData.Check_Int(jo["kind"]);
                // The integer is cast straight to RemindKind, and the path it yields is played
                // only if the file exists; otherwise the call does nothing.
                string fileName = Config.GetSoundFile((RemindKind)nSoundIndex);
                if(System.IO.File.Exists(fileName))
                {
                    Code.Common.SoundPlayer.PlaySoundFile(fileName);
                }
            }
            catch (Exception ex)
            {
                WCClient.Code.Common.LogHelper.Log("jsMethod_PLAYSOUND::" + ex.ToString());
            }
        }

        /// <summary>
        /// Before each request loads, maps URLs with the voice prefix to files in the voice cache
        /// folder and registers them as local web resources.
        /// </summary>
        private void RequestHandler_OnBeforeResourceLoad(Object sender, CfxOnBeforeResourceLoadEventArgs e)
        {
            try
            {
                if (e.Request.Url.StartsWith("http://voice.example/"))
                {
                    // Resources are keyed by the full URL, so a file is looked up and registered
                    // only once per URL; a file that is still missing is not registered and will
                    // be checked again on the next request.
                    if (!Chromium.WebResources.ContainsKey(e.Request.Url))
                    {
                        // The part of the URL after the prefix becomes a relative path under the
                        // cache folder, so a request for a name such as a.wav resolves to that
                        // file inside it.
                        string sPath = System.IO.Path.Combine(Config.CacheVoiceDir, e.Request.Url.Replace("http://voice.example/", ""));
                        // The path is only used if it resolves inside the cache folder and the
                        // file exists.
                        if (IsInsideFolder(Config.CacheVoiceDir, sPath) && System.IO.File.Exists(sPath))
                        {
                            WebResource resource = Chromium.GetLocalFile(System.IO.Path.Combine(Config.CacheVoiceDir, sPath));
                            if (resource != null)
                            {
                                Chromium.WebResources.Add(e.Request.Url, resource);
                            }
                        }
                    }
                }
                // The request is allowed to continue whether or not a local resource was added.
                e.Callback.Continue(true);
            }
            catch (Exception ex)
            {
                WCClient.Code.Common.LogHelper.Log("RequestHandler_OnBeforeResourceLoad::" + ex.ToString());
            }
        }

        /// <summary>
        /// Reports whether path, after full resolution, lies under baseDir; an empty baseDir means
        /// the current directory.
        /// </summary>
        private static bool IsInsideFolder(string baseDir, string path)
        {
            string sBase = string.IsNullOrEmpty(baseDir)
                ? System.IO.Directory.GetCurrentDirectory()
                : System.IO.Path.GetFullPath(baseDir);
            // A trailing separator is added so a sibling folder sharing the prefix does not match:
            // with base C:\voice, the path C:\voice2\a.wav is tested against C:\voice\ and fails.
            if (!sBase.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()) &&
                !sBase.EndsWith(System.IO.Path.AltDirectorySeparatorChar.ToString()))
            {
                sBase += System.IO.Path.DirectorySeparatorChar;
            }
            // GetFullPath resolves dot segments first, so C:\voice\..\a.wav becomes C:\a.wav and
            // is rejected.
            string sFull = System.IO.Path.GetFullPath(path);
            // The comparison ignores case, in line with Windows path rules.
            return sFull.StartsWith(sBase, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Saves the proxy settings sent as one object. Its key names match the Hotkey_Proxy
        /// entries sent by jsMethod_InitAllData, although the proxy domain sent there is not
        /// written back here.
        /// </summary>
        private void jsMethod_UPDATE_PROXY(Object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                JObject jo = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                if (jo == null)
                {
                    return;
                }

                // Saving runs on a delegate invoked asynchronously, so the browser callback
                // returns without waiting. Exceptions raised inside it are caught by its own try
                // block, not by the outer one.
                new Action(
                    delegate()
                    {
                        try
                        {
                            Properties.Settings.Default.UseProxy = CheckData.Check_Int(jo["Hotkey_UseProxy"]);
                            Properties.Settings.Default.ProxyAddress = CheckData.Check_String(jo["Hotkey_ProxyAddress"]);
                            Properties.Settings.Default.ProxyPort = CheckData.Check_Int(jo["Hotkey_ProxyPort"]);
                            Properties.Settings.Default.ProxyUsername = CheckData.Check_String(jo["Hotkey_ProxyUsername"]);
                            Properties.Settings.Default.ProxyPassword = CheckData.Check_String(jo["Hotkey_ProxyPassword"]);
                            Properties.Settings.Default.Save();
                            // BeginInvoke needs a live window handle, so the refresh is skipped if
                            // the form has closed or has no handle yet.
                            if (this.IsHandleCreated && !this.IsDisposed)
                            {
                                this.BeginInvoke(new Action(this.RefreshSettings));
                            }
                        }
                        catch (Exception ex)
                        {
                            WCClient.Code.Common.LogHelper.Log("jsMethod_UPDATE_HOTKEY::" + ex.ToString());
                        }
                    }
                    ).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                WCClient.Code.Common.LogHelper.Log("jsMethod_UPDATE_HOTKEY::" + ex.ToString());
            }
        }

        /// <summary>
        /// Stores one {name, data} parameter through Config on a background delegate, then
        /// refreshes the page and notifies the application on the form's thread.
        /// </summary>
        private void jsMethod_UPDATE_PARAMETER(Object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                JObject jo = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                if (jo == null)
                {
                    return;
                }

                new Action(
                    delegate()
                    {
                        try
                        {
                            string paramname = jo["name"].ToString();
                            // data is read as text, so numbers and booleans are stored by their
                            // string form.
                            string strValue = jo["data"].ToString();

                            if (String.Compare(paramname, "Hotkey_CaptureKey") == 0)
                            {
                                int nCtrl = 0;
                                int nKey = 0;
                                if (!string.IsNullOrEmpty(strValue))
                                {
                                    // A shortcut that parses is stored as its two numbers joined
                                    // by a plus sign, for example modifier 2 and key 65 become
                                    // "2+65". An empty value, or one that does not parse, is
                                    // stored exactly as sent.
                                    if (CheckData.Check_ShortCut(strValue, ref nCtrl, ref nKey))
                                        strValue = nCtrl + "+" + nKey;
                                }
                            }

                            WCClient.Code.Config.UpdateSetting(paramname, strValue);

                            if (this.IsHandleCreated && !this.IsDisposed)
                            {
                                // The closure keeps paramname, so the steps posted to the form's
                                // thread can tell whether the capture key changed.
                                this.BeginInvoke(new Action(
                                    delegate()
                                    {
                                        ExecuteJavascript("Setting_Refresh('" + SettingScript.GetSettingsData() + "');");
                                        if (String.Compare(paramname, "Hotkey_CaptureKey") == 0)
                                        {
                                            // Every open form whose Name equals frmMain.FRM is
                                            // handled, not just the first one found.
                                            for (int i = 0; i < Application.OpenForms.Count; i++)
                                            {
                                                if (Application.OpenForms[i].Name == frmMain.FRM)
                                                    (Application.OpenForms[i] as frmMain).HotKeyScreenShot_Reg(false);
                                            }
                                        }
                                        // The global update runs after the page refresh and after
                                        // any hotkey handling.
                                        AppGlobal.SettingUpdate(null, null);
                                    }
                                    ));
                            }
                        }
                        catch (Exception ex)
                        {
                            WCClient.Code.Common.LogHelper.Log("jsMethod_UPDATE_PARAMETER::" + ex.ToString());
                        }
                    }
                    ).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                WCClient.Code.Common.LogHelper.Log("jsMethod_UPDATE_PARAMETER::"+ex.ToString());
            }
        }

        /// <summary>
        /// Opens the browser developer tools when the page asks; the system-menu entry below does
        /// the same.
        /// </summary>
        private void jsMethod_DEVTOOLS(Object sender, CfrV8HandlerExecuteEventArgs e)
        {
            ShowDevTools(null);
        }

        /// <summary>
        /// Stores a batch of settings sent as an array of {name, data} objects in one
        /// Config.UpdateSettings call.
        /// </summary>
        private void jsMethod_UPDATE_HOTKEY(Object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                JArray paramlist = JsonConvert.DeserializeObject<JArray>(e.Arguments[0].ToString());
                if (paramlist == null)
                {
                    return;
                }

                new Action(
                    delegate()
                    {
                        try
                        {
                            Dictionary<string, object> dic = new Dictionary<string, object>();
                            // Every element must be an object, and Dictionary.Add throws on a
                            // repeated name. Either case is logged and saves none of the batch,
                            // because the update call comes after the loop.
                            foreach (JObject o in paramlist)
                            {
                                dic.Add(o["name"].ToString(), o["data"]);
                            }
                            Config.UpdateSettings(dic);
                            if (this.IsHandleCreated && !this.IsDisposed)
                            {
                                // Posts both the page refresh and the global settings notification
                                // to the form's thread once the batch is stored.
                                this.BeginInvoke(new Action(this.RefreshSettingsAndNotify));
                            }
                        }
                        catch (Exception ex)
                        {
                            WCClient.Code.Common.LogHelper.Log("jsMethod_UPDATE_HOTKEY::" + ex.ToString());
                        }
                    }
                    ).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                WCClient.Code.Common.LogHelper.Log("jsMethod_UPDATE_HOTKEY::" + ex.ToString());
            }
        }

        /// <summary>
        /// Runs when the page finishes loading: it collects every value the page shows into one
        /// object and passes it to InitAllData. JObject.Add throws on a repeated key, so each key
        /// below must stay unique.
        /// </summary>
        private void jsMethod_InitAllData(Object sender, CfxOnLoadEndEventArgs e)
        {
            try
            {
                JObject jo = new JObject();

                //工作台快捷设置
                jo.Add("AccountStatus", (JToken)PermissionHelper.GetAccountPermissionString(Config.AccountPermission));
                // Values cast to JToken, and those passed without a cast, become JSON primitives;
                // Convert.ToInt32 makes the page receive numbers instead of text for these
                // Settings values.
                jo.Add("Hotkey_AutoRun", (JToken)Config.UserSetting.AutoRun);

                //账户高级设置
                jo.Add("AutoLogin", (JToken)Config.UserSetting.AutoLogin);

                jo.Add("MainTopMost", (JToken)Config.UserSetting.MainTopMost);
                jo.Add("FastReplyQuoteWay", (JToken)Config.UserSetting.FastReplyQuoteWay);
                jo.Add("FastReplyInitState", (JToken)Config.UserSetting.FastReplyInitState);

                jo.Add("Hotkey_DBSend", (JToken)Config.UserSetting.FastReplyDbClickSend);
                jo.Add("Hotkey_MainShortCut", Config.UserSetting.ShowMainShortCut);
                jo.Add("Hotkey_CaptureKey", CheckData.HotKeyString(Config.UserSetting.ScreenShortCut));
                jo.Add("SendShortCut", (JToken)Config.UserSetting.SendShortCut);

                jo.Add("DefaultTranslateLng", Config.UserSetting.DefaultTranslateLng);
                jo.Add("TranslateVMsg", (JToken)Config.UserSetting.TranslateVMsg);
                jo.Add("TranslateVLng", Config.UserSetting.TranslateVLng);
                jo.Add("TranslateOMsg", (JToken)Config.UserSetting.TranslateOMsg);
                jo.Add("TranslateOLng", Config.UserSetting.TranslateOLng);
                jo.Add("Hotkey_Language", Properties.Settings.Default.Language);

                //账户功能设置
                jo.Add("NewChatRemind", (JToken)Config.UserSetting.NewChatRemind);
                jo.Add("NewChatTip", (JToken)Config.UserSetting.NewChatTip);
                jo.Add("NewChatSound", (JToken)Config.UserSetting.NewChatSound);
                // The four sound entries use the same keys that jsMethod_SOUND writes, and each
                // holds the current sound path for that kind.
                jo.Add("ChatRemindEnabled", Config.GetSoundFile(RemindKind.NewChat));
                jo.Add("NewChatPop", (JToken)Config.UserSetting.NewChatPop);

                jo.Add("NewMsgRemind", (JToken)Config.UserSetting.NewMsgRemind);
                jo.Add("NewMsgTip", (JToken)Config.UserSetting.NewMsgTip);
                jo.Add("NewMsgSound", (JToken)Config.UserSetting.NewMsgSound);
                jo.Add("MsgRemindEnabled", Config.GetSoundFile(RemindKind.NewMsg));
                jo.Add("NewMsgPop", (JToken)Config.UserSetting.NewMsgPop);
                jo.Add("UnreadMsgTip", (JToken)Config.UserSetting.UnreadMsgTip);

                jo.Add("NewVisitorRemind", (JToken)Config.UserSetting.NewVisitorRemind);
                jo.Add("NewVisitorTip", (JToken)Config.UserSetting.NewVisitorTip);
                jo.Add("NewVisitorSound", (JToken)Config.UserSetting.NewVisitorSound);
                jo.Add("VisitorRemindEnabled", Config.GetSoundFile(RemindKind.NewVisitor));
                jo.Add("NewVisitorPop", (JToken)Config.UserSetting.NewVisitorPop);

                jo.Add("NewWaitRemind", (JToken)Config.UserSetting.NewWaitRemind);
                jo.Add("NewWaitTip", (JToken)Config.UserSetting.NewWaitTip);
                jo.Add("NewWaitSound", (JToken)Config.UserSetting.NewWaitSound);
                jo.Add("WaitingRemindEnabled", Config.GetSoundFile(RemindKind.NewWait));
                jo.Add("NewWaitPop", (JToken)Config.UserSetting.NewWaitPop);

                jo.Add("Hotkey_ChatListStyle", Convert.ToInt32(Properties.Settings.Default.ChatListStyle));
                jo.Add("Hotkey_ChatListRule", Convert.ToInt32(Properties.Settings.Default.ChatListAutoClear));
                jo.Add("Hotkey_ChatListTimeout", Convert.ToInt32(Properties.Settings.Default.ChatListTimeout));
                jo.Add("Hotkey_ChatListKeep", Convert.ToInt32(Properties.Settings.Default.ChatListKeep));
                
                jo.Add("Hotkey_LoadChatList", Convert.ToInt32(Properties.Settings.Default.LoadChatList));
                
                jo.Add("Hotkey_ChatListOrder", Convert.ToInt32(Properties.Settings.Default.ChatListOrder));

                jo.Add("Hotkey_TurnoffWaiting", (JToken)Config.UserSetting.TurnoffWaiting);
                // This key carries the waiting-reminder flag even though its name differs from the
                // setting it reads.
                jo.Add("Hotkey_IM", (JToken)Config.UserSetting.WaitingRemindEnabled);
                jo.Add("Hotkey_WaitingRemindTimeout", (JToken)Config.UserSetting.WaitingRemindTimeout);

                jo.Add("Hotkey_UseProxy", Convert.ToInt32(Properties.Settings.Default.UseProxy));
                jo.Add("Hotkey_ProxyAddress", Convert.ToString(Properties.Settings.Default.ProxyAddress));
                jo.Add("Hotkey_ProxyPort", Convert.ToInt32(Properties.Settings.Default.ProxyPort));
                jo.Add("Hotkey_ProxyUsername", Convert.ToString(Properties.Settings.Default.ProxyUsername));
                jo.Add("Hotkey_ProxyPassword", Convert.ToString(Properties.Settings.Default.ProxyPassword));
                jo.Add("Hotkey_ProxyDomain", Convert.ToString(Properties.Settings.Default.ProxyDomain));

                jo.Add("Hotkey_TelsaRenBind", (JToken)Config.TelsaRenBind);

                jo.Add("Hotkey_WeChatSyncChatlist", (JToken)Config.UserSetting.WeChatSyncChatlist);
                jo.Add("Hotkey_WeChatShieldGroupMsg", (JToken)Config.UserSetting.WeChatShieldGroupMsg);
                jo.Add("Hotkey_WeChatShieldBrandMsg", (JToken)Config.UserSetting.WeChatShieldBrandMsg);

                jo.Add("WeChatNetCompatible", (JToken)Config.UserSetting.WeChatNetCompatible);
                jo.Add("Hotkey_WeChatAutoAcceptFriend", (JToken)Config.UserSetting.WeChatAutoAcceptFriend);

                jo.Add("Hotkey_MultiCloseOption", Convert.ToInt32(Properties.Settings.Default.DisplayInputState));
                jo.Add("Hotkey_AutoSynchHistory", Convert.ToInt32(Properties.Settings.Default.AutoSynchHistory));

                // As in jsMethod_SOUND, the JSON is inserted unquoted, so InitAllData receives an
                // object.
                string jsonText = JsonConvert.SerializeObject(jo, Formatting.None);
                ExecuteJavascript("InitAllData(" + jsonText + ")");

            }
            catch(Exception ex)
            {
                WCClient.Code.Common.LogHelper.Log("jsMethod_InitAllData::" + ex.ToString());
            }
        }

        /// <summary>
        /// Adds the developer-tools entry to the window's system menu only when the application
        /// allows it.
        /// </summary>
        private void frmPersonalSetting_Load(Object sender, EventArgs e)
        {
            if (AppGlobal.DevToolsEnabled())
            {
                SystemMenuHelper.AppendDevToolsMenu(this);
            }
        }

        /// <summary>
        /// The base handler runs first. A system command whose id equals the menu entry added at
        /// load then opens the developer tools.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
            if (m.Msg == SystemMenuHelper.WM_SYSCOMMAND && m.WParam.ToInt32() == SystemMenuHelper.IDM_DEVTOOLS)
            {
                Chromium.ShowDevTools(null);
            }
        }

        /// <summary>
        /// Releases the designer container if present, then lets the base form release the browser
        /// and window.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer setup: a centred 676 by 490 window with font scaling, and the Load handler that
        /// adds the developer-tools menu.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(676, 490);
            this.Location = new Point(0, 0);
            this.Margin = new Padding(2);
            this.Name = "frmPersonalSetting";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Personal Setting";
            this.Load += new EventHandler(this.frmPersonalSetting_Load);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Target for the posted refresh in jsMethod_UPDATE_PROXY; it must run on the form's
        /// thread.
        /// </summary>
        private void RefreshSettings()
        {
            ExecuteJavascript("Setting_Refresh('" + SettingScript.GetSettingsData() + "');");
        }

        /// <summary>
        /// Target for the posted step in jsMethod_UPDATE_HOTKEY: the page is redrawn first, then
        /// the rest of the application is told that settings changed.
        /// </summary>
        private void RefreshSettingsAndNotify()
        {
            ExecuteJavascript("Setting_Refresh('" + SettingScript.GetSettingsData() + "');");
            AppGlobal.SettingUpdate(null, null);
        }

    }
}
