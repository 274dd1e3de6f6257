using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Chromium;
using Chromium.WebBrowser;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Properties;
using Chromium.Event;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Chromium.Remote.Event;

namespace WCClient.Forms
{
    /// <summary>
    /// 设置页面
    /// </summary>
    public partial class frmPersonalSetting : Net.HtmlUI.Formium
    {
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // frmPersonalSetting
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(676, 490);
            this.Location = new System.Drawing.Point(0, 0);
            this.Margin = new System.Windows.Forms.Padding(2);
            this.Name = "frmPersonalSetting";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Personal Settings";
            this.Load += new System.EventHandler(this.propertygridAll_Load);
            this.ResumeLayout(false);
        }

        void propertygridAll_DevTools(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            ShowDevTools(null);
        }


        /// <summary>
        /// 处理用户上传声音文件后返回的结果
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void propertygridAll_FindSettingFileResult(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                JObject obj = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                if (obj == null) return;
                int kind = CheckData.Check_Int(obj["param"]);

                string scrname = "";
                OpenFileDialog dlg = new OpenFileDialog();
                dlg.Filter = SoundResource.GetFileFilter();
                if (dlg.ShowDialog() != DialogResult.OK)
                {
                    return;
                }
                scrname = dlg.FileName;

                FileInfo fileinfo = new FileInfo(scrname);
                bool toobig = (fileinfo.Length > Config.Sound_Size_Max);
                if (toobig)
                {
                    ExecuteJavascript("app.addError("
                      + "'" + SoundResource.GetTooBigTip() + "'"
                      + ")");
                    return;
                }
                string soundname;
                switch (kind)
                {
                    case (int)RemindKind.NewMsg:
                        soundname = "newmsg";
                        break;
                    case (int)RemindKind.NewVisitor:
                        soundname = "newvisitor";
                        break;
                    case (int)RemindKind.NewWait:
                        soundname = "newwait";
                        break;
                    default:
                        soundname = "newchat";
                        break;
                }
                string destname = Path.Combine(Config.CustomSoundDir, soundname + ".wav");
                File.Copy(scrname, destname, true);

                JObject paramlist = new JObject();
                paramlist.Add("param", kind);
                paramlist.Add("file", destname);

                string settingname;
                switch (kind)
                {
                    case (int)RemindKind.NewMsg:
                        settingname = "chatlistaction";
                        break;
                    case (int)RemindKind.NewVisitor:
                        settingname = "waitingremind";
                        break;
                    case (int)RemindKind.NewWait:
                        settingname = "newwaitaction";
                        break;
                    default:
                        settingname = "newchataction";
                        break;
                }
                Dictionary<string, object> settings = new Dictionary<string, object>();
                settings.Add(settingname, destname);
                Config.UpdateSettings(settings);

                ExecuteJavascript("app.setFile(" + JsonConvert.SerializeObject(JsonConvert.SerializeObject(paramlist, Formatting.None)) + ")");
            }
            catch (Exception ex)
            {
                LogHelper.Log("frmPersonalSetting: propertygridAll_FindSettingFileResult: " + ex.ToString() + "");
            }

        }


        /// <summary>
        /// 设置页面内部加载内容处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void propertygridAll_OnLoadResource(object sender, CfxOnBeforeResourceLoadEventArgs e)
        {

            try
            {
                bool IsLocalUrl = (e.Request.Url.StartsWith("file"));

                if (IsLocalUrl && !((BrowserCore)Chromium).WebResources.ContainsKey(e.Request.Url))
                {
                    string fileName = Path.Combine(Config.CacheVoiceDir, e.Request.Url.Replace("file:///voice/", ""));
                    string voiceRoot = Path.GetFullPath(Config.CacheVoiceDir).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
                    if (File.Exists(fileName) && Path.GetFullPath(fileName).StartsWith(voiceRoot, StringComparison.OrdinalIgnoreCase))
                    {
                        var wr = (WebResource)((BrowserCore)Chromium).GetLocalFile(Path.Combine(Config.CacheVoiceDir, fileName));
                        if (wr != null)
                        {
                            ((BrowserCore)Chromium).WebResources.Add(e.Request.Url, wr);
                        }
                    }
                }
                e.Callback.Continue(true);
            }
            catch (Exception ex)
            {
                LogHelper.Log("frmPersonalSetting: propertygridAll_OnLoadResource: " + ex.ToString() + "");
            }
        }

        void propertygridAll_Load(object sender, EventArgs e)
        {
            if (AppGlobal.DevToolsEnabled())
            {
                SystemMenuHelper.AddDevToolsMenu(this);
            }
        }

        void propertygridAll_LoadEnd(object sender, CfxOnLoadEndEventArgs e)
        {
            try
            {
                JObject param = new JObject();
                param.Add("accountpermission", JToken.FromObject(PermissionHelper.GetAccountPermissionString(WCClient.Code.Config.AccountPermission)));
                param.Add("autorun", JToken.FromObject(WCClient.Code.Config.UserSetting.AutoRun));
                param.Add("autologin", JToken.FromObject(WCClient.Code.Config.UserSetting.AutoLogin));
                param.Add("maintopmost", JToken.FromObject(WCClient.Code.Config.UserSetting.MainTopMost));
                param.Add("fastreplyquoteway", JToken.FromObject(WCClient.Code.Config.UserSetting.FastReplyQuoteWay));
                param.Add("fastreplyinitstate", JToken.FromObject(WCClient.Code.Config.UserSetting.FastReplyInitState));
                param.Add("fastreplydbclicksend", JToken.FromObject(WCClient.Code.Config.UserSetting.FastReplyDbClickSend));
                param.Add("showmainshortcut", JToken.FromObject(WCClient.Code.Config.UserSetting.ShowMainShortCut));
                param.Add("ScreenShortCut", JToken.FromObject(CheckData.HotKeyString(WCClient.Code.Config.UserSetting.ScreenShortCut)));
                param.Add("sendshortcut", JToken.FromObject(WCClient.Code.Config.UserSetting.SendShortCut));
                param.Add("defaulttranslatelng", JToken.FromObject(WCClient.Code.Config.UserSetting.DefaultTranslateLng));
                param.Add("translatevmsg", JToken.FromObject(WCClient.Code.Config.UserSetting.TranslateVMsg));
                param.Add("translatevlng", JToken.FromObject(WCClient.Code.Config.UserSetting.TranslateVLng));
                param.Add("translateomsg", JToken.FromObject(WCClient.Code.Config.UserSetting.TranslateOMsg));
                param.Add("translateolng", JToken.FromObject(WCClient.Code.Config.UserSetting.TranslateOLng));
                param.Add("language", JToken.FromObject(Settings.Default.Language));
                param.Add("newchatremind", JToken.FromObject(WCClient.Code.Config.UserSetting.NewChatRemind));
                param.Add("newchattip", JToken.FromObject(WCClient.Code.Config.UserSetting.NewChatTip));
                param.Add("newchatsound", JToken.FromObject(WCClient.Code.Config.UserSetting.NewChatSound));
                param.Add("newchataction", JToken.FromObject(WCClient.Code.Config.GetSoundFile(WCClient.Code.RemindKind.NewChat)));
                param.Add("newchatpop", JToken.FromObject(WCClient.Code.Config.UserSetting.NewChatPop));
                param.Add("newmsgremind", JToken.FromObject(WCClient.Code.Config.UserSetting.NewMsgRemind));
                param.Add("newmsgtip", JToken.FromObject(WCClient.Code.Config.UserSetting.NewMsgTip));
                param.Add("newmsgsound", JToken.FromObject(WCClient.Code.Config.UserSetting.NewMsgSound));
                param.Add("chatlistaction", JToken.FromObject(WCClient.Code.Config.GetSoundFile(WCClient.Code.RemindKind.NewMsg)));
                param.Add("newmsgpop", JToken.FromObject(WCClient.Code.Config.UserSetting.NewMsgPop));
                param.Add("chatstatechange", JToken.FromObject(WCClient.Code.Config.UserSetting.UnreadMsgTip));
                param.Add("newvisitorremind", JToken.FromObject(WCClient.Code.Config.UserSetting.NewVisitorRemind));
                param.Add("newvisitortip", JToken.FromObject(WCClient.Code.Config.UserSetting.NewVisitorTip));
                param.Add("newvisitorsound", JToken.FromObject(WCClient.Code.Config.UserSetting.NewVisitorSound));
                param.Add("waitingremind", JToken.FromObject(WCClient.Code.Config.GetSoundFile(WCClient.Code.RemindKind.NewVisitor)));
                param.Add("newvisitorpop", JToken.FromObject(WCClient.Code.Config.UserSetting.NewVisitorPop));
                param.Add("newwaitremind", JToken.FromObject(WCClient.Code.Config.UserSetting.NewWaitRemind));
                param.Add("newwaittip", JToken.FromObject(WCClient.Code.Config.UserSetting.NewWaitTip));
                param.Add("newwaitsound", JToken.FromObject(WCClient.Code.Config.UserSetting.NewWaitSound));
                param.Add("newwaitaction", JToken.FromObject(WCClient.Code.Config.GetSoundFile(WCClient.Code.RemindKind.NewWait)));
                param.Add("newwaitpop", JToken.FromObject(WCClient.Code.Config.UserSetting.NewWaitPop));
                param.Add("chatliststyle", JToken.FromObject(Settings.Default.ChatListStyle));
                param.Add("chatlistautoclear", JToken.FromObject(Settings.Default.ChatListAutoClear));
                param.Add("ChatListTimeout", JToken.FromObject(Settings.Default.ChatListTimeout));
                param.Add("chatlistkeep", JToken.FromObject(Settings.Default.ChatListKeep));
                param.Add("loadchatlist", JToken.FromObject(Settings.Default.LoadChatList));
                param.Add("chatlistorder", JToken.FromObject(Settings.Default.ChatListOrder));
                param.Add("turnoffwaiting", JToken.FromObject(WCClient.Code.Config.UserSetting.TurnoffWaiting));
                param.Add("waitingremindenabled", JToken.FromObject(WCClient.Code.Config.UserSetting.WaitingRemindEnabled));
                param.Add("waitingtimeout", JToken.FromObject(WCClient.Code.Config.UserSetting.WaitingRemindTimeout));
                param.Add("useproxy", JToken.FromObject(Settings.Default.UseProxy));
                param.Add("proxyaddress", JToken.FromObject(Settings.Default.ProxyAddress));
                param.Add("proxyport", JToken.FromObject(Settings.Default.ProxyPort));
                param.Add("proxyusername", JToken.FromObject(Settings.Default.ProxyUsername));
                param.Add("proxypassword", JToken.FromObject(Settings.Default.ProxyPassword));
                param.Add("proxydomain", JToken.FromObject(Settings.Default.ProxyDomain));
                param.Add("minyunbind", JToken.FromObject(WCClient.Code.Config.TelsaRenBind));
                param.Add("wechatsyncchatlist", JToken.FromObject(WCClient.Code.Config.UserSetting.WeChatSyncChatlist));
                param.Add("wechatshieldgroupmsg", JToken.FromObject(WCClient.Code.Config.UserSetting.WeChatShieldGroupMsg));
                param.Add("wechatshieldbrandmsg", JToken.FromObject(WCClient.Code.Config.UserSetting.WeChatShieldBrandMsg));
                param.Add("wechatnetcompatible", JToken.FromObject(WCClient.Code.Config.UserSetting.WeChatNetCompatible));
                param.Add("wechatautoacceptfriend", JToken.FromObject(WCClient.Code.Config.UserSetting.WeChatAutoAcceptFriend));
                param.Add("displayinputstate", JToken.FromObject(Settings.Default.DisplayInputState));
                param.Add("autosynchhistory", JToken.FromObject(Settings.Default.AutoSynchHistory));

                ExecuteJavascript("app.initSettings(" + JsonConvert.SerializeObject(JsonConvert.SerializeObject(param, Formatting.None)) + ")");
            }
            catch (Exception ex)
            {
                LogHelper.Log("frmPersonalSetting: propertygridAll_LoadEnd: " + ex.ToString() + "");
            }
        }

        void propertygridAll_ShowAlert()
        {
            ExecuteJavascript("app.addAlert("
                + "'" + ResourceHelper.GetSettingsTip() + "'"
                + ")");
        }

        void propertygridAll_ShowAlertAndUpdate()
        {
            ExecuteJavascript("app.addAlert("
                + "'" + ResourceHelper.GetSettingsTip() + "'"
                + ")");
            AppGlobal.SettingUpdate(null, null);

        }
    }
}
