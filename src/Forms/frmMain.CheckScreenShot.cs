/*
 * Builds a JSON snapshot of client settings for the hosted web page, and manages shutdown and a
 * file-based screenshot exchange. _LoadRegistry serialises configuration, cache and app data into
 * one JSON object and passes it to page script. When synchronisation reports an error, CancelSynch
 * stops the background services and sets SysShutDown, so any later error event returns at once;
 * the handler then shows a dialog chosen by the error code and calls Exit. ScreenShot writes a
 * request file under the screenshot root, and CheckScreenShot reads a named file from the
 * screenshot folder and hands its text to a browser frame's script.
 */
#region

using System;
using System.IO;
using System.Runtime.CompilerServices;
using Net.HtmlUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code;
using WCClient.Code.Models;
using Config = WCClient.Code.Config;
using File = System.IO.File;
using static ResourceLookup.StringTable;

#endregion

namespace WCClient.Forms
{
    public partial class frmMain : Formium
    {
        #region

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void _LoadRegistry()
        {
            // JObject.Add throws if a key already exists, so every key here must be distinct,
            // including the keys returned by GetString; such an exception is not caught in this
            // method.
            var jsonRegistry = new JObject();
            jsonRegistry.Add(GetString(4842), GetClientKey());
            jsonRegistry.Add(GetString(5172), GetClientName());
            jsonRegistry.Add("accountID", Config.AccountID);
            jsonRegistry.Add("operatorID", Config.OperatorID);
            jsonRegistry.Add("operatorName", Config.OperatorName);
            jsonRegistry.Add("groupID", Config.GroupID);
            jsonRegistry.Add("serverURL", Config.ServerURL);
            jsonRegistry.Add(GetString(8906), GetApiURL());
            jsonRegistry.Add(GetString(8928), GetFileURL());
            jsonRegistry.Add(GetString(8946), GetUploadURL());
            jsonRegistry.Add("avatar", Config.Avatar);
            jsonRegistry.Add(GetString(22670), GetClientMode());
            // UserSetting is embedded as a nested JSON token, while roleItem below is a string
            // that holds JSON, so the page must parse that string again.
            jsonRegistry.Add("userSetting", JToken.FromObject(Config.UserSetting));
            // The role is looked up by a fixed prefix plus RoleID; if no role is found, the value
            // sent is an empty string rather than null.
            var role = OperatorCacheManager.GetCacheModel<RoleItem>(GetString(12034) + Config.RoleID, "");
            jsonRegistry.Add("roleItem", role == null ? "" : JObject.FromObject(role).ToString());
            jsonRegistry.Add("accountPermission", FormatPermission(Config.AccountPermission));
            jsonRegistry.Add("telsaRenBind", Config.TelsaRenBind);
            jsonRegistry.Add("mpHost", Config.MPHost);
            jsonRegistry.Add("weChatHost", Config.WeChatHost);
            jsonRegistry.Add(GetString(22726), JToken.FromObject(OperatorCacheManager.GetOperators()));
            jsonRegistry.Add("customerFieldsName", Config.CustomerFieldsName);
            jsonRegistry.Add("customerVisibleFields", Config.CustomerVisibleFields);
            jsonRegistry.Add("dataAccessAppID", Config.DataAccessAppID);
            jsonRegistry.Add("dataAccessAppSecret", Config.DataAccessAppSecret);
            jsonRegistry.Add("dataAccessTokenURL", Config.DataAccessTokenURL);
            jsonRegistry.Add("dataAccessOrderGetURL", Config.DataAccessOrderGetURL);
            jsonRegistry.Add("dataAccessWorkOrderPushURL", Config.DataAccessWorkOrderPushURL);
            jsonRegistry.Add("sensEnable", Config.SensEnable);
            jsonRegistry.Add("sensWords", Config.SensWords);
            jsonRegistry.Add("sensAttEnable", Config.SensAttEnable);
            jsonRegistry.Add("sensAttWords", Config.SensAttWords);
            jsonRegistry.Add("sensAttColor", Config.SensAttColor);
            jsonRegistry.Add("mInviteEnable", Config.MInviteEnable);
            jsonRegistry.Add("miRefusedForbid", Config.MIRefusedForbid);
            jsonRegistry.Add("miRefusedDelay", Config.MIRefusedDelay);
            // GetAppInfo is called once for each of these two values.
            jsonRegistry.Add(GetString(23200), GetAppVersion(GetAppInfo()));
            jsonRegistry.Add(GetString(4644), IsAppFlagSet(GetAppInfo()));
            // Formatting.None keeps the JSON on one line before it is placed between the script
            // prefix and suffix.
            ExecuteJavascript(string.Concat(GetString(23210), jsonRegistry.ToString(Formatting.None),
                GetString(702)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CancelSynch()//CancelSynchDoWork中无法调用Exit()，只能令外部调用Exit()，所以用flag标识CanceSynch发生了。
        {
            try
            {
                // The flag is set first so that a sync error raised while the services below are
                // stopping is ignored by the error handler.
                SysShutDown = true;

                _oSynchDataTask.CancelSynch();
                CloseOpenForms();
                LiveRemoteAssistance.Stop();
                DevicesTask.Stop();
                RemoteControlLite.Stop();
                MessageSound.Stop();
                ConnectionMonitor.Stop();
                _oJatMessageTask.Cancel();
                _oJatEventTask.Cancel();
                // The layout is saved under the client key, so each client key keeps its own
                // layout.
                SaveLayout(GetClientKey());
                _oTrayIcon.ContextMenuStrip = null;
                _oTrayIcon.Text = GetTrayText();
                if (Config.TelsaRenBind)
                    TelsaRenClient.Logout(TelsaRenClient.GetCurrent());
            }
            catch (Exception ex1)
            {
                // An exception stops the remaining shutdown steps and is only logged.
                WriteLogLine(string.Concat(GetString(23250), ex1.ToString()));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CheckScreenShot(string pName)
        {
            try
            {
                // The folder is created even when the call only checks for a result file.
                var sFolder = GetScreenShotFolder();
                if (!Directory.Exists(sFolder))
                    Directory.CreateDirectory(sFolder);

                var sPath = Path.Combine(sFolder, pName);
                // If the named file is missing, the method returns silently and nothing is sent to
                // the page.
                if (!File.Exists(sPath))
                    return;

                var sContent = File.ReadAllText(sPath);
                // The file text is inserted into the script as is, between the prefix and suffix,
                // and runs in the frame named by the string-table entry rather than the main
                // frame.
                Chromium.Browser.GetFrame(GetString(19330))
                    .ExecuteJavascript(string.Concat(GetString(23292), sContent, GetString(8526)));
            }
            catch (Exception ex1)
            {
                WriteLogLine(string.Concat(GetString(23356), ex1.ToString()));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ScreenShot()
        {
            try
            {
                // Nothing happens when no item is selected.
                if (string.IsNullOrEmpty(AppGlobal.CurrentSelected))
                    return;

                var sFolder = GetScreenShotFolder();
                if (!Directory.Exists(sFolder))
                    Directory.CreateDirectory(sFolder);

                // The request file sits under the screenshot root, not the folder. While it
                // exists, further calls return early, so a new request is written only after it is
                // removed.
                var sFile = Path.Combine(GetScreenShotRoot(), GetString(23416));
                if (File.Exists(sFile))
                    return;

                // DateTime.Now.ToString uses the current culture's format.
                var sTime = DateTime.Now.ToString();
                var sText = string.Empty;
                // The file holds, in order: the time, a separator, the encoded header, a second
                // separator and the encoded folder path. The header format receives the client
                // key, account ID and operator name as arguments 0, 1 and 2.
                sText = string.Concat(sText, sTime, GetString(21786));
                sText = string.Concat(sText,
                    EncodeText(string.Format(GetScreenShotFormat(), GetClientKey(), Config.AccountID,
                        Config.OperatorName)), GetString(1028));
                sText = string.Concat(sText, EncodeText(sFolder));
                File.WriteAllText(sFile, sText);
            }
            catch (Exception ex1)
            {
                WriteLogLine(string.Concat(GetString(23448), ex1.ToString()));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void _oSynchDataTask_OnSynchDataError(object sender, SynchDataErrorEventArgs e)
        {
            try
            {
                // After a shutdown has begun, repeated error events do nothing.
                if (SysShutDown)
                    return;

                // Background work is stopped before the modal dialog opens.
                CancelSynch();

                // Codes are matched with culture-sensitive string.Compare. Two codes share the
                // account message, two show the error code itself in the format, and unmatched
                // codes show a fixed string-table entry. Login and version messages use a height
                // of 240 instead of 200.
                if (string.Compare(e.Error, GetString(23496)) == 0)
                    new frmMessageBox(GetSynchErrorTitle(), GetConnectionErrorText(), 200, 560).ShowDialog(this);
                else if (string.Compare(e.Error, GetString(23520)) == 0)
                    new frmMessageBox(GetSynchErrorTitle(), GetLogonErrorText(), 240, 560).ShowDialog(this);
                else if (string.Compare(e.Error, GetString(23542)) == 0)
                    new frmMessageBox(GetSynchErrorTitle(), GetAccountErrorText(), 200, 560).ShowDialog(this);
                else if (string.Compare(e.Error, GetString(23572)) == 0)
                    new frmMessageBox(GetSynchErrorTitle(), GetAccountErrorText(), 200, 560).ShowDialog(this);
                else if (string.Compare(e.Error, GetString(23602)) == 0)
                    new frmMessageBox(GetSynchErrorTitle(), GetPermissionErrorText(), 200, 560).ShowDialog(this);
                else if (string.Compare(e.Error, GetString(23630)) == 0)
                    new frmMessageBox(GetSynchErrorTitle(), string.Format(GetSynchErrorFormat(), e.Error), 200, 560)
                        .ShowDialog(this);
                else if (string.Compare(e.Error, GetString(23654)) == 0)
                    new frmMessageBox(GetSynchErrorTitle(), string.Format(GetSynchErrorFormat(), e.Error), 200, 560)
                        .ShowDialog(this);
                else if (string.Compare(e.Error, GetString(23682)) == 0)
                    new frmMessageBox(GetSynchErrorTitle(), GetVersionErrorText(), 240, 560).ShowDialog(this);
                else
                    new frmMessageBox(GetSynchErrorTitle(), string.Format(GetSynchErrorFormat(), GetString(23712)),
                        200, 560).ShowDialog(this);

                // ShowDialog blocks, so Exit runs only after the user closes the dialog.
                Exit();
            }
            catch (Exception ex1)
            {
                // If the dialog or Exit throws, the error is only logged.
                WriteLogLine(string.Concat(GetString(23724), ex1.ToString()));
            }
        }

        #endregion
    }
}
