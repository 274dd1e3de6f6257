/*
 * Connects the settings page in the embedded Chromium browser to the app's stored settings. Page
 * callbacks pass a JSON argument, update Properties.Settings.Default or Config, and then run a
 * refresh script built from looked-up strings plus GetDeviceId(). OnLoadEnd goes the other way: it
 * sends a snapshot of the current settings to the page. The proxy, shortcut and parameter-list
 * handlers do their work in a delegate started with BeginInvoke, then pass page updates back to
 * the form's thread with Control.BeginInvoke. Every handler catches its own exceptions and logs
 * them with LogHelper, so a bad argument never reaches the browser callback.
 */
using System;
using System.Collections.Generic;
using Chromium;
using Chromium.Event;
using System.IO;

using Net.HtmlUI;
using Chromium.Remote.Event;

using Newtonsoft.Json.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Text;
using System.Drawing.Imaging;

using WCClient.Code.Common;
using WCClient.Code;

namespace WCClient.Forms
{
    public partial class frmPersonalSetting : Formium
    {
        //初始化
        private void frmPersonalSetting_Load(object a, EventArgs b)
        {
            // The helper call runs only when AppGlobal.DevToolsEnabled() returns true; otherwise
            // loading the form does nothing here.
            if(AppGlobal.DevToolsEnabled())
                cbacZ9zqPIFlyP8tki.gtdlECyQB8ybeXQaAh.OOBmVhXDbr(this);
        }

        //updateProperty
        private void OnUpdateProperty(object a, CfrV8HandlerExecuteEventArgs b)
        {
            // The first argument must be a JSON object with a name key and a value key; the same
            // two keys are used by OnUpdateShortCut and OnSaveParamList.
            try
            {
                dynamic obj = Newtonsoft.Json.JsonConvert.DeserializeObject<Newtonsoft.Json.Linq.JObject>(b.Arguments[0].ToString());
                if (obj == null)
                    return;

                // If the name key is missing, the indexer returns null and ToString() throws; the
                // catch below logs that and nothing is saved.
                string name = obj[LookupString(30700)].ToString();
                object value = obj[LookupString(30722)];
                if (string.Compare(name, LookupString(4428)) == 0)
                {
                    int clr = CheckData.Check_Int(value);
                    // 2 * 24 * 60 = 2880 is the upper bound, and a value above it is replaced by
                    // 720, not by 2880. For example, 3000 becomes 720, 2880 stays 2880, and 0 or
                    // negative values pass through unchanged.
                    clr = (clr > (2 * 24 * 60) ? 720 : clr);
                    Properties.Settings.Default.ChatListTimeout = clr;
                    // Writing the clamped number back into value means UpdatePropertyValue stores
                    // the same figure that was put into ChatListTimeout.
                    value = clr;
                }
                CheckData.UpdatePropertyValue(name, value);
                // Save runs after UpdatePropertyValue so that any change it makes to the settings
                // is persisted in the same step.
                Properties.Settings.Default.Save();
                // The page is re-rendered with the device id so it shows the values just saved.
                ExecuteJavascript(LookupString(30746) + GetDeviceId() + LookupString(8428));
            }
            catch(Exception ex)
            {
                LogHelper.Log(LookupString(30818) + ex.ToString());
            }
        }

        //selectSoundFile
        private void OnSelectSoundFile(object a, CfrV8HandlerExecuteEventArgs b)
        {
            try
            {
                dynamic obj = Newtonsoft.Json.JsonConvert.DeserializeObject<Newtonsoft.Json.Linq.JObject>(b.Arguments[0].ToString());
                if (obj == null)
                    return;
                // The type follows the comment below; any number other than 1, 2 or 3, including a
                // missing key that Check_Int turns into a number, takes the final else branches as
                // type 0.
                int path = CheckData.Check_Int(obj[LookupString(12394)]);

                //type: 0-new chat, 1-new msg, 2-new visitor, 3-new wait
                string fileName;
                OpenFileDialog selectFilebox = new OpenFileDialog();
                selectFilebox.Filter = (string)Defaults.DefaultValues.VJwNAtsYTd();
                // If the user cancels the dialog, the handler returns without calling back into
                // the page, so the page keeps its current sound.
                if (selectFilebox.ShowDialog() == DialogResult.OK)
                {
                    fileName = selectFilebox.FileName;
                }
                else
                {
                    return;
                }

                //检查文件大小
                FileInfo fileinfo = new FileInfo(fileName);

                // Files larger than Config.Sound_Size_Max are rejected before any copy, and the
                // page receives a message instead of a result.
                if(fileinfo.Length > WCClient.Code.Config.Sound_Size_Max)
                {
                    ExecuteJavascript(LookupString(30890) + Defaults.DefaultValues.LFLNd4MDOX() + LookupString(8428));
                    return;
                }

                string destpath;
                if(path == 1)
                    destpath = LookupString(30996);
                else if(path == 2)
                    destpath = LookupString(30982);
                else if (path == 3)
                    destpath = LookupString(30970);
                else
                    destpath = LookupString(30958);

                // Each type maps to one fixed file name inside CustomSoundDir, so every sound type
                // has at most one custom file.
                destpath = System.IO.Path.Combine(Code.Config.CustomSoundDir, destpath + LookupString(31006));
                // overwrite is true, so choosing a new file for the same type replaces the earlier
                // copy.
                File.Copy(fileName, destpath, true);
                JObject result = new JObject();
                result.Add(LookupString(12394), path);
                result.Add(LookupString(31018), destpath);
                Dictionary<string, object> param = new Dictionary<string, object>();
                // These keys are the same ones OnLoadEnd uses for each RemindKind's sound file:
                // 31144 for NewMsg, 31102 for NewVisitor, 31066 for NewWait and 31030 for NewChat.
                // A saved path therefore shows up again the next time the page loads.
                if(path == 1)
                    param.Add(LookupString(31144), destpath);
                else if(path == 2)
                    param.Add(LookupString(31102), destpath);
                else if (path == 3)
                    param.Add(LookupString(31066), destpath);
                else
                    param.Add(LookupString(31030), destpath);
                Config.UpdateSettings(param);
                // The page receives the type and the copied path as one compact JSON object, so it
                // can update the matching row.
                ExecuteJavascript(LookupString(31178) + Newtonsoft.Json.JsonConvert.SerializeObject(result, Newtonsoft.Json.Formatting.None) + LookupString(702));
            }
            catch (Exception ex)
            {
                LogHelper.Log(LookupString(31250) + ex.ToString());
            }
        }


        //testsound
        private void OnTestSound(object a, CfrV8HandlerExecuteEventArgs b)
        {
            try
            {
                dynamic obj = Newtonsoft.Json.JsonConvert.DeserializeObject<Newtonsoft.Json.Linq.JObject>(b.Arguments[0].ToString());
                if (obj == null)
                    return;
                // The number is cast straight to RemindKind; OnLoadEnd uses the NewChat, NewMsg,
                // NewVisitor and NewWait kinds for the same sound settings.
                int value = CheckData.Check_Int(obj[LookupString(12394)]);
                string filePath = Code.Config.GetSoundFile((RemindKind)value);

                // If no sound file exists for that kind, nothing is played and the page is not
                // told.
                if (File.Exists(filePath))
                {
                    SoundPlayer.PlaySoundFile(filePath);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log(LookupString(31324) + ex.ToString());
            }

        }

        //intercept download resource
        private void OnBeforeResourceLoad(object a, CfxOnBeforeResourceLoadEventArgs b)
        {
            try
            {
                string url = b.Request.Url;
                // Only URLs with the looked-up prefix are served from the local voice cache; all
                // other requests pass straight through.
                bool vdisk = url.StartsWith(LookupString(31386));
                Chromium.WebBrowser.BrowserCore browser = (Chromium.WebBrowser.BrowserCore)this.Chromium;

                // WebResources is keyed by the full URL, so each cached file is registered once;
                // later requests for it skip the file-system check.
                if (vdisk && !browser.WebResources.ContainsKey(url))
                {
                    // The cache file name is the URL with one looked-up fragment removed, placed
                    // under Config.CacheVoiceDir.
                    string path = Path.Combine(WCClient.Code.Config.CacheVoiceDir, url.Replace(LookupString(13582), ""));
                    if (File.Exists(path))
                    {
                        Chromium.WebBrowser.WebResource resource = browser.GetLocalFile(Path.Combine(WCClient.Code.Config.CacheVoiceDir, path));
                        if (resource != null)
                        {
                            // If the file does not exist or GetLocalFile returns null, nothing is
                            // registered and the request goes on to its normal source.
                            browser.WebResources.Add(url, resource);
                        }
                    }
                }

                // The request is allowed to proceed whether or not a local resource was
                // registered.
                b.Callback.Continue(true);
            }
            catch (Exception ex)
            {
                LogHelper.Log(LookupString(13714) + ex.ToString());
            }
        }


        //updateProxy
        private void OnUpdateProxy(object a, CfrV8HandlerExecuteEventArgs b)
        {
            try
            {
                // Parsing happens on the calling thread, so malformed JSON is caught by the outer
                // catch before any background work starts.
                dynamic obj = Newtonsoft.Json.JsonConvert.DeserializeObject<Newtonsoft.Json.Linq.JObject>(b.Arguments[0].ToString());
                if (obj == null)
                    return;

                // Action.BeginInvoke runs the delegate asynchronously. Its exceptions never reach
                // the outer catch, so the delegate has its own try/catch.
                new Action(() =>
                {
                    try
                    {
                        Properties.Settings.Default.UseProxy = CheckData.Check_Int(obj[LookupString(4204)]);
                        Properties.Settings.Default.ProxyAddress = CheckData.Check_String(obj[LookupString(4224)]);
                        Properties.Settings.Default.ProxyPort = CheckData.Check_Int(obj[LookupString(4252)]);
                        Properties.Settings.Default.ProxyUsername = CheckData.Check_String(obj[LookupString(4274)]);
                        // All five proxy values are assigned before the single Save call, so they
                        // are persisted together.
                        Properties.Settings.Default.ProxyPassword = CheckData.Check_String(obj[LookupString(4304)]);

                        Properties.Settings.Default.Save();

                        // Control.BeginInvoke needs a live window handle; if the form was closed
                        // while the save ran, the page refresh is skipped.
                        if (!this.IsHandleCreated || this.IsDisposed)
                            return;
                        this.BeginInvoke(new Action(RefreshPage));
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Log(LookupString(31454) + ex.ToString());
                    }
                }).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.Log(LookupString(31454) + ex.ToString());
            }

        }


        //updateShortCut
        private void OnUpdateShortCut(object a, CfrV8HandlerExecuteEventArgs b)
        {
            try
            {
                dynamic obj = Newtonsoft.Json.JsonConvert.DeserializeObject<Newtonsoft.Json.Linq.JObject>(b.Arguments[0].ToString());
                if (obj == null)
                    return;

                new Action(() =>
                {
                    try
                    {
                        // These are the same name and value keys as OnUpdateProperty; a missing
                        // value key makes ToString() throw inside the inner try.
                        string paramName = obj[LookupString(30700)].ToString();
                        string paramValue = obj[LookupString(30722)].ToString();
                        // Only the screenshot-shortcut entry, key 31786, is normalised; OnLoadEnd
                        // sends that key through CheckData.HotKeyString.
                        if (string.Compare(paramName, LookupString(31786)) == 0)
                        {
                            int modifiers = 0;
                            int key = 0;
                            // When parsing succeeds, the text is rewritten as the modifier number,
                            // a separator and the key number. An empty value or one that fails
                            // parsing is stored exactly as received.
                            if (!string.IsNullOrEmpty(paramValue) && CheckData.Check_ShortCut(paramValue, ref modifiers, ref key))
                                paramValue = modifiers + LookupString(20192) + key;
                        }
                        // The setting is saved before the UI-thread work is queued, so the refresh
                        // below reads the new value.
                        Config.UpdateSetting(paramName, paramValue);

                        if (!this.IsHandleCreated || this.IsDisposed)
                            return;
                        this.BeginInvoke(new Action(() =>
                        {
                            ExecuteJavascript(LookupString(30746) + GetDeviceId() + LookupString(8428));
                            if (string.Compare(paramName, LookupString(31786)) == 0)
                            {
                                // Every open form whose Name equals the looked-up main-form name
                                // has its screenshot hotkey registered again with the new
                                // shortcut.
                                for (int i = 0; i < Application.OpenForms.Count; ++i)
                                {
                                    if (Application.OpenForms[i].Name == LookupString(26106))
                                        (Application.OpenForms[i] as frmMain).HotKeyScreenShot_Reg(false);
                                }
                            }
                            // AppGlobal.SettingUpdate runs after the page refresh and any hotkey
                            // update, in the same UI-thread callback.
                            AppGlobal.SettingUpdate(null, null);
                        }));
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Log(LookupString(31522) + ex.ToString());
                    }
                }).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.Log(LookupString(31522) + ex.ToString());
            }

        }


        //showdev
        private void OnShowDevTools(object a, CfrV8HandlerExecuteEventArgs b)
        {
            ShowDevTools();
        }

        //saveParamList
        private void OnSaveParamList(object a, CfrV8HandlerExecuteEventArgs b)
        {
            try
            {
                // This handler expects a JSON array, not an object; each element carries the same
                // name and value keys as OnUpdateProperty.
                dynamic obj = Newtonsoft.Json.JsonConvert.DeserializeObject<Newtonsoft.Json.Linq.JArray>(b.Arguments[0].ToString());
                if (obj == null)
                    return;

                new Action(() =>
                {
                    try
                    {
                        // Dictionary.Add throws on a repeated name, which sends control to the
                        // inner catch. In that case nothing from the list is saved and the page is
                        // not refreshed.
                        Dictionary<string, object> param = new Dictionary<string, object>();
                        for (int i = 0; i < obj.Count; ++i)
                        {
                            dynamic value = obj[i];
                            param.Add(value[LookupString(30700)].ToString(), value[LookupString(30722)]);
                        }
                        // All entries are passed to Config.UpdateSettings in one call. An empty
                        // array produces an empty dictionary and still leads to a refresh.
                        Config.UpdateSettings(param);

                        if (!this.IsHandleCreated || this.IsDisposed)
                            return;
                        // RefreshPageAndNotify both redraws the page and raises
                        // AppGlobal.SettingUpdate, so other parts of the app pick up the saved
                        // list.
                        this.BeginInvoke(new Action(RefreshPageAndNotify));
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Log(LookupString(31454) + ex.ToString());
                    }
                }).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.Log(LookupString(31454) + ex.ToString());
            }
        }

        //页面加载完成后填充设置
        private void OnLoadEnd(object a, CfxOnLoadEndEventArgs b)
        {
            try
            {
                // The object collects every value the settings page shows and is sent to the page
                // in a single script call once loading ends.
                JObject setting = new JObject();
                setting.Add(LookupString(10936), PermissionHelper.GetAccountPermissionString(Config.AccountPermission));
                setting.Add(LookupString(31584), Config.UserSetting.AutoRun);
                setting.Add(LookupString(17256), Config.UserSetting.AutoLogin);
                setting.Add(LookupString(31602), Config.UserSetting.MainTopMost);
                setting.Add(LookupString(31628), Config.UserSetting.FastReplyQuoteWay);
                setting.Add(LookupString(31666), Config.UserSetting.FastReplyInitState);
                setting.Add(LookupString(31706), Config.UserSetting.FastReplyDbClickSend);
                setting.Add(LookupString(31750), Config.UserSetting.ShowMainShortCut);
                // The screenshot shortcut is stored as numbers by OnUpdateShortCut and turned into
                // display text here with CheckData.HotKeyString.
                setting.Add(LookupString(31786), CheckData.HotKeyString(Config.UserSetting.ScreenShortCut));
                setting.Add(LookupString(31818), Config.UserSetting.SendShortCut);
                setting.Add(LookupString(31846), Config.UserSetting.DefaultTranslateLng);
                setting.Add(LookupString(31888), Config.UserSetting.TranslateVMsg);
                setting.Add(LookupString(31918), Config.UserSetting.TranslateVLng);
                setting.Add(LookupString(31948), Config.UserSetting.TranslateOMsg);
                setting.Add(LookupString(31978), Config.UserSetting.TranslateOLng);
                setting.Add(LookupString(4592), Properties.Settings.Default.Language);

                setting.Add(LookupString(32008), Config.UserSetting.NewChatRemind);
                setting.Add(LookupString(32038), Config.UserSetting.NewChatTip);
                setting.Add(LookupString(32062), Config.UserSetting.NewChatSound);
                // Each reminder group sends the resolved file path from Config.GetSoundFile, under
                // the same key OnSelectSoundFile updates for that kind.
                setting.Add(LookupString(31030), Config.GetSoundFile(RemindKind.NewChat));
                setting.Add(LookupString(32090), Config.UserSetting.NewChatPop);

                setting.Add(LookupString(32114), Config.UserSetting.NewMsgRemind);
                setting.Add(LookupString(32142), Config.UserSetting.NewMsgTip);
                setting.Add(LookupString(32164), Config.UserSetting.NewMsgSound);
                setting.Add(LookupString(31144), Config.GetSoundFile(RemindKind.NewMsg));
                setting.Add(LookupString(32190), Config.UserSetting.NewMsgPop);
                setting.Add(LookupString(32212), Config.UserSetting.UnreadMsgTip);

                setting.Add(LookupString(32240), Config.UserSetting.NewVisitorRemind);
                setting.Add(LookupString(32276), Config.UserSetting.NewVisitorTip);
                setting.Add(LookupString(32306), Config.UserSetting.NewVisitorSound);
                setting.Add(LookupString(31102), Config.GetSoundFile(RemindKind.NewVisitor));
                setting.Add(LookupString(32340), Config.UserSetting.NewVisitorPop);

                setting.Add(LookupString(32370), Config.UserSetting.NewWaitRemind);
                setting.Add(LookupString(32400), Config.UserSetting.NewWaitTip);
                setting.Add(LookupString(32424), Config.UserSetting.NewWaitSound);
                setting.Add(LookupString(31066), Config.GetSoundFile(RemindKind.NewWait));
                setting.Add(LookupString(32452), Config.UserSetting.NewWaitPop);

                // Chat-list and proxy values come from Properties.Settings.Default rather than
                // Config.UserSetting, which matches where OnUpdateProperty and OnUpdateProxy write
                // them.
                setting.Add(LookupString(4174), Properties.Settings.Default.ChatListStyle);
                setting.Add(LookupString(4390), Properties.Settings.Default.ChatListAutoClear);
                setting.Add(LookupString(4428), Properties.Settings.Default.ChatListTimeout);
                setting.Add(LookupString(4462), Properties.Settings.Default.ChatListKeep);
                setting.Add(LookupString(4526), Properties.Settings.Default.LoadChatList);
                setting.Add(LookupString(4612), Properties.Settings.Default.ChatListOrder);

                setting.Add(LookupString(32476), Config.UserSetting.TurnoffWaiting);
                setting.Add(LookupString(32508), Config.UserSetting.WaitingRemindEnabled);
                setting.Add(LookupString(32552), Config.UserSetting.WaitingRemindTimeout);

                setting.Add(LookupString(4204), Properties.Settings.Default.UseProxy);
                setting.Add(LookupString(4224), Properties.Settings.Default.ProxyAddress);
                setting.Add(LookupString(4252), Properties.Settings.Default.ProxyPort);
                setting.Add(LookupString(4274), Properties.Settings.Default.ProxyUsername);
                setting.Add(LookupString(4304), Properties.Settings.Default.ProxyPassword);
                setting.Add(LookupString(4334), Properties.Settings.Default.ProxyDomain);

                setting.Add(LookupString(20914), Config.TelsaRenBind);
                setting.Add(LookupString(32596), Config.UserSetting.WeChatSyncChatlist);
                setting.Add(LookupString(32636), Config.UserSetting.WeChatShieldGroupMsg);
                setting.Add(LookupString(32680), Config.UserSetting.WeChatShieldBrandMsg);
                setting.Add(LookupString(32724), Config.UserSetting.WeChatNetCompatible);
                setting.Add(LookupString(32766), Config.UserSetting.WeChatAutoAcceptFriend);

                setting.Add(LookupString(4554), Properties.Settings.Default.DisplayInputState);
                setting.Add(LookupString(4490), Properties.Settings.Default.AutoSynchHistory);

                // The settings object is serialized without indentation and placed between two
                // looked-up script fragments.
                ExecuteJavascript(LookupString(32814) + Newtonsoft.Json.JsonConvert.SerializeObject(setting, Newtonsoft.Json.Formatting.None) + LookupString(702));
            }
            catch (Exception ex)
            {
                LogHelper.Log(LookupString(32880) + ex.ToString());
            }
        }


        //允许拖入
        private void AllowDragEnter(object a, CfxOnDragEnterEventArgs args)
        {
            // The same return value is set for every drag-enter event, whatever is being dragged.
            args.SetReturnValue(true);
        }


        protected override void WndProc(ref Message m)
        {
            // The base handler runs first, so the form's normal message processing is finished
            // before the developer-tools check.
            base.WndProc(ref m);

            // Developer tools open only when both the message id and its WParam match the two
            // values held by the helper.
            if (m.Msg == cbacZ9zqPIFlyP8tki.gtdlECyQB8ybeXQaAh.FvwmRyZnqF
                && ((int)m.WParam) == cbacZ9zqPIFlyP8tki.gtdlECyQB8ybeXQaAh.latmq84NB8)
            {
                ((Chromium.WebBrowser.BrowserCore)this.Chromium).ShowDevTools();
            }
        }

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            // Designer components are released only on an explicit dispose; base.Dispose is still
            // called in both cases.
            if (disposing && (components != null))
            {
                components.Dispose();
            }


            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要修改
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();

            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(676, 490);
            this.Location = new System.Drawing.Point(0, 0);
            this.Margin = new System.Windows.Forms.Padding(2);
            this.Name = LookupString(32966);
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = LookupString(33006);
            this.Load += new System.EventHandler(this.frmPersonalSetting_Load);

            this.ResumeLayout(false);
        }

        #endregion

        /// <summary>
        /// This is the refresh script used across the file. The handlers call it through
        /// BeginInvoke so it runs on the form's thread.
        /// </summary>
        private void RefreshPage()
        {
            ExecuteJavascript(LookupString(30746) + GetDeviceId() + LookupString(8428));
        }

        /// <summary>
        /// This is the same refresh, followed by AppGlobal.SettingUpdate so other parts of the app
        /// reload the saved settings.
        /// </summary>
        private void RefreshPageAndNotify()
        {
            ExecuteJavascript(LookupString(30746) + GetDeviceId() + LookupString(8428));

            Code.AppGlobal.SettingUpdate(null, null);
        }

        /// <summary>
        /// Every JSON key, script fragment and form name in this file is fetched by number from the
        /// shared string table.
        /// </summary>
        private static string LookupString(int id)
        {
            return (string)ResourceLookup.StringTable.kfkltptokUF(id);
        }

        /// <summary>
        /// The device id is inserted between the two script fragments that make up each page
        /// refresh.
        /// </summary>
        private static string GetDeviceId()
        {
            return (string)IGnkK44VuV9cttidsx.NoRa135oAqeIEPy3QZ.vupLG6n4Ea();
        }
    }
}
