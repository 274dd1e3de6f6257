/*
 * Handlers on the main form for its embedded page, shutdown, screenshots and sync failures.
 * InitPageConfig gathers client, operator and Config values into one JSON object and hands it to
 * the page's initConfig script. ScreenShot starts an external tool with a screenshot directory,
 * and LoadScreenShotFile reads a named file from that same directory and sends its text to the
 * "main" frame. OnSynchDataError and ExitSystem share the SysShutDown flag: the first sync error
 * runs the shutdown, and any later error returns at once.
 */
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.Win32;
using Net.HtmlUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Management;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using WCClient;
using WCClient.Code;
using WCClient.Code.Models;
using WCClient.Controls;

namespace WCClient.Forms
{
    public partial class frmMain : Formium
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitPageConfig()
        {
            // Every key below is distinct; JObject.Add throws if a property name is added twice,
            // so a repeated key would end the method before initConfig runs.
            JObject config = new JObject();
            config.Add("clientId", GetClientId());
            config.Add("version", GetClientVersion());
            config.Add("accountId", Config.AccountID);
            config.Add("operatorId", Config.OperatorID);
            config.Add("operatorName", Config.OperatorName);
            config.Add("groupId", Config.GroupID);
            config.Add("serverUrl", Config.ServerURL);
            config.Add("uploadUrl", GetUploadUrl());
            config.Add("downloadUrl", GetDownloadUrl());
            config.Add("machineCode", GetMachineCode());
            config.Add("avatar", Config.Avatar);
            config.Add("isAdmin", IsAdmin());
            config.Add("userSetting", JToken.FromObject(Config.UserSetting));

            // The role is looked up in the operator cache by "Role_" plus the role id; a missing
            // entry sends an empty string for rolePermission instead of failing.
            RoleItem role = OperatorCacheManager.GetCacheModel<RoleItem>("Role_" + Config.RoleID, "");
            config.Add("rolePermission", role == null ? "" : role.RolePermission.ToString());
            config.Add("accountPermission", Config.AccountPermission.ToString());
            config.Add("telsaRenBind", Config.TelsaRenBind);
            config.Add("mpHost", Config.MPHost);
            config.Add("weChatHost", Config.WeChatHost);
            config.Add("operators", JToken.FromObject(OperatorCacheManager.GetOperators()));
            config.Add("customerFieldsName", Config.CustomerFieldsName);
            config.Add("customerVisibleFields", Config.CustomerVisibleFields);
            config.Add("dataAccessAppId", Config.DataAccessAppID);
            config.Add("dataAccessAppSecret", Config.DataAccessAppSecret);
            config.Add("dataAccessTokenUrl", Config.DataAccessTokenURL);
            config.Add("dataAccessOrderGetUrl", Config.DataAccessOrderGetURL);
            config.Add("dataAccessWorkOrderPushUrl", Config.DataAccessWorkOrderPushURL);
            config.Add("sensEnable", Config.SensEnable);
            config.Add("sensWords", Config.SensWords);
            config.Add("sensAttEnable", Config.SensAttEnable);
            config.Add("sensAttWords", Config.SensAttWords);
            config.Add("sensAttColor", Config.SensAttColor);
            config.Add("mInviteEnable", Config.MInviteEnable);
            config.Add("miRefusedForbid", Config.MIRefusedForbid);
            config.Add("miRefusedDelay", Config.MIRefusedDelay);
            config.Add("pageName", GetPageSettings().Name);
            config.Add("pageEnabled", GetPageSettings().Enabled);

            // Formatting.None keeps the JSON on one line, so it is passed straight in as the
            // single argument of initConfig.
            ExecuteJavascript("initConfig(" + config.ToString(Formatting.None) + ");");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ExitSystem()
        {
            // All steps share one try block, so a throw in any stop call skips the rest, including
            // the logout log and the tray icon change.
            try
            {
                // The flag is set first, so a sync error raised while these steps run returns
                // early in OnSynchDataError instead of starting a second shutdown.
                SysShutDown = true;

                _syncTimer.Stop();
                UnregisterHotKeys(this);
                StopSynchronization();
                StopHeartbeat();
                StopMessageListener();
                StopAutoReply();
                ExitAllWindow();

                _hideBackgroundThread.Abort();
                _showBackgroundThread.Abort();

                AddLoginOutLog(GetClientId());

                // Removing the context menu and showing the offline icon leaves the tray icon in
                // place but without its menu.
                _trayIcon.ContextMenuStrip = null;
                _trayIcon.Icon = GetOfflineIcon();

                bool telsaRenBind = Config.TelsaRenBind;
                // The TelsaRen session is released only when the account is bound to it.
                if (telsaRenBind)
                {
                    ReleaseTelsaRen(GetTelsaRenSession());
                }
            }
            catch (Exception ex)
            {
                LogHelper.Report("ExitSystem error: " + ex.ToString());
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LoadScreenShotFile(string fileName)
        {
            try
            {
                string filePath = GetScreenShotDirectory();

                // The directory is created even when the file turns out to be missing, so later
                // reads and tool runs find it in place.
                if (!Directory.Exists(filePath))
                {
                    Directory.CreateDirectory(filePath);
                }

                filePath = Path.Combine(filePath, fileName);

                // A missing file is not an error: the method returns without calling the page.
                if (!File.Exists(filePath))
                {
                    return;
                }

                string content = File.ReadAllText(filePath);
                // The whole file text is placed inside single quotes as the argument of
                // onScreenShot in the "main" frame.
                ExecuteFrameScript("main", "onScreenShot('" + content + "');");
            }
            catch (Exception ex)
            {
                LogHelper.Report("LoadScreenShotFile error: " + ex.ToString());
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ScreenShot()
        {
            try
            {
                bool iszhijie = AppGlobal.CurrentSelected;
                // When AppGlobal.CurrentSelected is true no tool is started and nothing is logged.
                if (iszhijie)
                {
                    return;
                }

                string screenShotDirectory = GetScreenShotDirectory();

                if (!Directory.Exists(screenShotDirectory))
                {
                    Directory.CreateDirectory(screenShotDirectory);
                }

                string toolPath = Path.Combine(Application.StartupPath, "ScreenShot.exe");

                // Without ScreenShot.exe beside the application the call does nothing.
                if (!File.Exists(toolPath))
                {
                    return;
                }

                string screenShotKey = GetScreenShotKey();

                string arguments = string.Empty;
                // The command line is three space-separated parts: the key, then the user string
                // built from ScreenShotUserFormat, then the directory, the last two passed through
                // QuoteArgument.
                arguments = arguments + screenShotKey + " ";
                arguments = arguments + QuoteArgument(string.Format(ScreenShotUserFormat, GetClientId(), Config.AccountID, Config.OperatorName)) + " ";
                arguments = arguments + QuoteArgument(screenShotDirectory);

                // Process.Start returns without waiting for the tool to finish.
                Process.Start(toolPath, arguments);
            }
            catch (Exception ex)
            {
                LogHelper.Report("ScreenShot error: " + ex.ToString());
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnSynchDataError(object sender, SynchDataErrorEventArgs e)
        {
            try
            {
                // ExitSystem sets SysShutDown, so only the first error reaches the message box and
                // Exit; later errors end here.
                if (SysShutDown)
                {
                    return;
                }

                // Shutdown runs before the message is shown, so the stopped services stay stopped
                // while the dialog is open.
                ExitSystem();

                // Matching is exact and case-sensitive; for example "accountdisabled" falls
                // through to the unknown-error branch, and a null Error does too.
                if (string.Compare(e.Error, "AccountDisabled") == 0)
                {
                    new frmMessageBox(MessageTitle, AccountDisabledMessage, 200, 560).ShowDialog(this);
                }
                else if (string.Compare(e.Error, "AccountExpired") == 0)
                {
                    new frmMessageBox(MessageTitle, AccountExpiredMessage, 240, 560).ShowDialog(this);
                }
                else if (string.Compare(e.Error, "ForcedOffline") == 0)
                {
                    new frmMessageBox(MessageTitle, OfflineMessage, 200, 560).ShowDialog(this);
                }
                else if (string.Compare(e.Error, "LoginElsewhere") == 0)
                {
                    // LoginElsewhere shows the same OfflineMessage as ForcedOffline.
                    new frmMessageBox(MessageTitle, OfflineMessage, 200, 560).ShowDialog(this);
                }
                else if (string.Compare(e.Error, "PasswordChanged") == 0)
                {
                    new frmMessageBox(MessageTitle, PermissionChangedMessage, 200, 560).ShowDialog(this);
                }
                else if (string.Compare(e.Error, "SyncFailed") == 0)
                {
                    // The raw code is appended to the prefix, so SyncFailed shows SyncErrorPrefix
                    // followed by "SyncFailed".
                    new frmMessageBox(MessageTitle, SyncErrorPrefix + e.Error, 200, 560).ShowDialog(this);
                }
                else if (string.Compare(e.Error, "DataError") == 0)
                {
                    new frmMessageBox(MessageTitle, SyncErrorPrefix + e.Error, 200, 560).ShowDialog(this);
                }
                else if (string.Compare(e.Error, "VersionExpired") == 0)
                {
                    // Like AccountExpired, this box uses height 240 rather than 200.
                    new frmMessageBox(MessageTitle, ClientOutdatedMessage, 240, 560).ShowDialog(this);
                }
                else
                {
                    new frmMessageBox(MessageTitle, SyncErrorPrefix + "unknown error", 200, 560).ShowDialog(this);
                }

                // Exit runs only after the modal dialog is closed, since ShowDialog blocks until
                // then.
                Exit();
            }
            catch (Exception ex)
            {
                LogHelper.Report("OnSynchDataError error: " + ex.ToString());
            }
        }
    }
}
