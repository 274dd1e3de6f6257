/*
 * Handles settings changes sent from the embedded settings page. Each handler parses the first
 * JavaScript argument as JSON, writes the values into Settings.Default or Config, and then asks
 * the page to show the saved tip. Single-value changes run on the calling thread. Proxy, hotkey
 * and list changes run through an asynchronous delegate and return to the UI thread with
 * BeginInvoke. WndProc opens the developer tools from the system menu, and Dispose releases the
 * designer components.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Windows.Forms;
using System.IO;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Properties;
using Chromium;
using Chromium.Remote.Event;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace WCClient.Forms
{
    public partial class frmPersonalSetting : Net.HtmlUI.Formium
    {
        /// <summary>
        /// Expects an object of the form {paramname, paramvalue}; a missing paramname makes
        /// ToString throw, and the exception is logged with nothing saved.
        /// </summary>
        private void propertygridAll_FindSettingResult(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                JObject obj = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                if (obj == null) return;
                string paramname = obj["paramname"].ToString();
                object varvalue = obj["paramvalue"];
                if (string.Compare(paramname, "ChatListTimeout") == 0)
                {
                    int value = CheckData.Check_Int(varvalue);
                    // Only an upper limit is applied: 3000 becomes 720, while 2880 or anything
                    // lower, including zero or negative numbers, passes through unchanged.
                    value = (value > 2880) ? 720 : value;
                    Settings.Default.ChatListTimeout = value;
                    varvalue = value;
                }
                // This runs for every name, including ChatListTimeout with its clamped value, so
                // the generic update writes the same number already assigned above; Save then
                // persists it before the alert is shown.
                CheckData.UpdatePropertyValue(paramname, varvalue);
                Settings.Default.Save();
                propertygridAll_ShowAlert();
            }
            catch (Exception ex)
            {
                LogHelper.Log("frmPersonalSetting: propertygridAll_FindSettingResult: " + ex.ToString() + "");
            }
        }

        private void propertygridAll_PlaySound(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                JObject obj = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                if (obj == null) return;
                // The number is cast straight to RemindKind without range checking, so an unknown
                // value goes to GetSoundFile as is.
                int kind = CheckData.Check_Int(obj["param"]);
                string soundfile = Config.GetSoundFile((RemindKind)kind);
                // If the sound file is missing, nothing plays and no message is shown to the page.
                if (File.Exists(soundfile))
                {
                    SoundPlayer.PlaySoundFile(soundfile);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("frmPersonalSetting: propertygridAll_PlaySound: " + ex.ToString() + "");
            }
        }

        /// <summary>
        /// Writes the proxy fields by reflection on property names, so a renamed setting makes
        /// GetProperty return null and SetValue throw; the exception is logged and the remaining
        /// fields are skipped.
        /// </summary>
        private void propertygridAll_FindSettingProxy(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                JObject obj = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                if (obj == null) return;

                // The work runs asynchronously through delegate BeginInvoke, so the outer catch
                // cannot see its exceptions; that is why the inner try exists.
                new Action(delegate
                {
                    try
                    {
                        object varname = Settings.Default;

                        int use = CheckData.Check_Int(obj["useproxy"]);
                        varname.GetType().GetProperty("UseProxy").SetValue(varname, use, null);

                        string address = CheckData.Check_String(obj["proxyaddress"]);
                        varname.GetType().GetProperty("ProxyAddress").SetValue(varname, address, null);

                        int port = CheckData.Check_Int(obj["proxyport"]);
                        varname.GetType().GetProperty("ProxyPort").SetValue(varname, port, null);

                        string username = CheckData.Check_String(obj["proxyusername"]);
                        varname.GetType().GetProperty("ProxyUsername").SetValue(varname, username, null);

                        string password = CheckData.Check_String(obj["proxypassword"]);
                        varname.GetType().GetProperty("ProxyPassword").SetValue(varname, password, null);

                        (varname as ApplicationSettingsBase).Save();

                        // Control.BeginInvoke needs a live window handle, and the form may have
                        // closed while the settings were being saved.
                        if (!this.IsHandleCreated || this.IsDisposed) return;
                        BeginInvoke(new Action(propertygridAll_ShowAlert));
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Log("frmPersonalSetting: propertygridAll_FindSettingProxy:" + ex.ToString() + "");
                    }
                }).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.Log("frmPersonalSetting: propertygridAll_FindSettingProxy:" + ex.ToString() + "");
            }
        }

        /// <summary>
        /// Like the proxy handler, it parses the JSON on the calling thread, then updates the
        /// setting and re-registers the hotkey asynchronously.
        /// </summary>
        private void propertygridAll_FindSettingHotkey(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                JObject obj = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                if (obj == null) return;

                new Action(delegate
                {
                    try
                    {
                        string paramname = obj["paramname"].ToString();
                        string paramvalue = obj["paramvalue"].ToString();

                        if (string.Compare(paramname, "ScreenShortCut") == 0)
                        {
                            int modifier = 0;
                            int key = 0;
                            // When parsing succeeds, the shortcut text is stored as "modifier|key"
                            // integers, for example modifier 2 and key 65 become "2|65"; when
                            // parsing fails, the raw text is stored.
                            if (!string.IsNullOrEmpty(paramvalue) && CheckData.Check_ShortCut(paramvalue, ref modifier, ref key))
                            {
                                paramvalue = Convert.ToString(modifier) + "|" + Convert.ToString(key);
                            }
                        }

                        Config.UpdateSetting(paramname, paramvalue);

                        if (!this.IsHandleCreated || this.IsDisposed) return;
                        // Runs on the UI thread: shows the tip, re-registers the screenshot hotkey
                        // if that was the setting changed, and then broadcasts the settings
                        // change.
                        BeginInvoke(new Action(delegate
                        {
                            propertygridAll_ShowAlert();
                            if (string.Compare(paramname, "ScreenShortCut") == 0)
                            {
                                // Searches all open forms by their Name, so any form named frmMain
                                // must really be a frmMain, or the "as" cast yields null.
                                for (int i = 0; i < Application.OpenForms.Count; i++)
                                {
                                    if (Application.OpenForms[i].Name == "frmMain")
                                    {
                                        (Application.OpenForms[i] as frmMain).HotKeyScreenShot_Reg(false);
                                    }
                                }
                            }
                            AppGlobal.SettingUpdate(null, null);
                        }));
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Log("frmPersonalSetting: propertygridAll_FindSettingHotkey: " + ex.ToString() + "");
                    }
                }).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.Log("frmPersonalSetting: propertygridAll_FindSettingHotkey: " + ex.ToString() + "");
            }

        }

        /// <summary>
        /// Expects an array of {paramname, paramvalue} objects and applies them as one batch
        /// through a single UpdateSettings call.
        /// </summary>
        private void propertygridAll_FindSettingList(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                JArray paramlist = JsonConvert.DeserializeObject<JArray>(e.Arguments[0].ToString());
                if (paramlist == null) return;

                new Action(delegate
                {
                    try
                    {
                        Dictionary<string, object> settings = new Dictionary<string, object>();
                        foreach (JToken item in paramlist)
                        {
                            // A non-object array element makes this cast throw; a repeated
                            // paramname makes Dictionary.Add throw. In either case the whole batch
                            // is dropped and logged, because UpdateSettings is never reached.
                            JObject param = (JObject)item;
                            settings.Add(param["paramname"].ToString(), param["paramvalue"]);
                        }
                        Config.UpdateSettings(settings);

                        if (!this.IsHandleCreated || this.IsDisposed) return;
                        // Unlike the single-value handler, this also calls AppGlobal.SettingUpdate
                        // so other parts of the app pick up the batch.
                        BeginInvoke(new Action(propertygridAll_ShowAlertAndUpdate));
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Log("frmPersonalSetting: propertygridAll_FindSettingProxy:" + ex.ToString() + "");
                    }
                }).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.Log("frmPersonalSetting: propertygridAll_FindSettingProxy:" + ex.ToString() + "");
            }
        }

        #region form and control event handle

        /// <summary>
        /// Base processing runs first, and then the message is checked for the DevTools system menu
        /// item, which the Load handler adds only when developer tools are enabled.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
            if (m.Msg == SystemMenuHelper.WM_SYSCOMMAND && m.WParam.ToInt32() == SystemMenuHelper.IDM_DEVTOOLS)
            {
                this.Chromium.ShowDevTools(null);
            }
        }
        #endregion

        #region Dispose 区
        // form 里的
        protected override void Dispose(bool disposing)
        {
            // Managed components are released only on an explicit dispose, not when the finalizer
            // calls this.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #endregion
    }
}
