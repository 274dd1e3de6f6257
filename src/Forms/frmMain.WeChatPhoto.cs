/*
 * Part of the main form that hands the signed-in operator's settings to the page script, tears
 * down the client at shutdown, reports finished photo downloads and screenshots to the page, and
 * reacts to sync errors. OnSynchDataError ties these together: it calls CloseProcess, which sets
 * the shared SysShutDown flag so that later sync errors return at once, then shows a message
 * picked by the error's prefix and exits. The photo and screenshot methods both write into the
 * folder from WeChatPhoto.GetFilePathByReqID and create it when it is missing.
 */
using Net.HtmlUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using WCClient.Code;
using WCClient.Code.Models;


namespace WCClient.Forms
{
    public partial class frmMain : Formium
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetUserInfo()
        {
            JObject jObject;

            // The role is looked up by the key "RoleID=" plus the configured role id. A null
            // result is handled further down: MaxRoster falls back to Config.RosterMax and
            // AccountPermission becomes an empty string.
            var roleItem = OperatorCacheManager.GetCacheModel<RoleItem>("RoleID=" + Config.RoleID, "");

            jObject = new JObject();

            jObject.Add("AccountID", Config.AccountID);
            jObject.Add("ServerURL", Config.ServerURL);
            jObject.Add("OperatorName", Config.OperatorName);
            jObject.Add("MPHost", Config.MPHost);
            jObject.Add("WeChatHost", Config.WeChatHost);
            jObject.Add("OperatorID", Config.OperatorID);
            jObject.Add("GroupID", Config.GroupID);

            if (roleItem == null)
                jObject.Add("MaxRoster", Config.RosterMax);
            else
                jObject.Add("MaxRoster", roleItem.RosterMax);

            jObject.Add("DataAccessAppID", Config.DataAccessAppID);
            jObject.Add("DataAccessAppSecret", Config.DataAccessAppSecret);
            jObject.Add("DataAccessTokenURL", Config.DataAccessTokenURL);
            jObject.Add("DataAccessOrderGetURL", Config.DataAccessOrderGetURL);
            jObject.Add("DataAccessWorkOrderPushURL", Config.DataAccessWorkOrderPushURL);
            jObject.Add("SensEnable", Config.SensEnable);
            jObject.Add("SensWords", Config.SensWords);
            jObject.Add("SensAttEnable", Config.SensAttEnable);
            jObject.Add("SensAttWords", Config.SensAttWords);
            jObject.Add("SensAttColor", Config.SensAttColor);
            jObject.Add("CustomerFieldsName", Config.CustomerFieldsName);
            jObject.Add("CustomerVisibleFields", Config.CustomerVisibleFields);
            jObject.Add("MInviteEnable", Config.MInviteEnable);
            jObject.Add("MIRefusedForbid", Config.MIRefusedForbid);
            jObject.Add("MIRefusedDelay", Config.MIRefusedDelay);
            jObject.Add("MIAccountLogin", Config.MIAccountLogin);

            if (roleItem != null)
                jObject.Add("AccountPermission", roleItem.Permission);
            else
                jObject.Add("AccountPermission", "");

            jObject.Add("TelsaRenBind", Config.TelsaRenBind);
            jObject.Add("Avatar", Config.Avatar);
            jObject.Add("CookieString", WeChatHelper.Getcookie());
            // LogList and UserSetting are serialized to JSON text first and then stored as plain
            // string values, so the page gets strings it must parse again, not nested objects.
            jObject.Add("LogList", JsonConvert.SerializeObject(OperatorCacheManager.GetOperators()));
            jObject.Add("UserSetting", JsonConvert.SerializeObject(Config.UserSetting));
            jObject.Add("ClientVersion", ClientVersion.GetVersion());

            // Formatting.None keeps the object on one line, so it can be spliced straight into the
            // call as an object literal. The second argument is a fixed quoted string.
            window_run(string.Format("SetUserInfo({0},'{1}')", jObject.ToString(Formatting.None), "?rnd=998"));
        }



        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CloseProcess()
        {
            bool telsaRenBind;


            try
            {
                // Set before any teardown so that a sync error raised during or after shutdown
                // hits the early return in OnSynchDataError and does not start the shutdown again.
                SysShutDown = true;

                // Config is saved first, while its values are still intact, before the window,
                // sync work and web server are taken down.
                Config.Save();

                Hide();

                SynchNewMessage.Clear();

                SynchHelper.CancelAllSynchWork();

                WebServer.Default.StopServer();

                FrmMap.Close();

                tabStrip1.Clear();

                MainPanelControl(AppGlobal.FrmWebChat);

                LeftMenu = 0;

                // The click handler is called directly with null sender and null args, so it must
                // not use either of them.
                Tail_Click(null, null);

                // Read only after the teardown above. If any earlier step throws, the catch below
                // skips the forward post.
                telsaRenBind = Config.TelsaRenBind;

                // The forward is posted only for accounts bound with TelsaRenBind.
                if (telsaRenBind)
                    AccountForwardHelper.PostItemForward();
            }
            catch (Exception ex)
            {
                // Any exception ends the remaining shutdown steps, is logged and is swallowed, so
                // the caller goes on as if shutdown had finished.
                Logger.WriteLine("CloseProcess:" + ex.ToString());
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DownWeChatPhotoFinished(string reqID)
        {
            string content;


            try
            {
                var filePath = WeChatPhoto.GetFilePathByReqID();

                if (!Directory.Exists(filePath))
                    Directory.CreateDirectory(filePath);

                // reqID is appended to the folder path as it stands, with no separator added, so
                // the file name is the request id itself.
                filePath = filePath + reqID;

                // When no file exists for this request, the method returns quietly and the page is
                // never told.
                if (!File.Exists(filePath))
                    return;

                content = ReadPhotoContent(filePath);

                ScriptExecutionHelper.DownWeChatPhotoFinshed(AppGlobal.FrmWebChat.MainBrowser, reqID, content);
            }
            catch (Exception ex)
            {
                Logger.WriteLine("DownWeChatPhotoFinshed:" + ex.ToString());
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ScreenShot()
        {
            string bitMapPath1;


            try
            {
                var actSelected = AppGlobal.CurrentSelected;
                if (actSelected == null)
                    return;

                var strDesc1 = WeChatPhoto.GetFilePathByReqID();

                if (!Directory.Exists(strDesc1))
                    Directory.CreateDirectory(strDesc1);

                // The name is built from the current local time down to the second. Two
                // screenshots taken in the same second therefore get the same path.
                var strFileName1 = DateTime.Now.ToString("yyyyMMddhhmmss") + ".bmp";

                bitMapPath1 = strDesc1 + strFileName1;

                // The width and height passed in are those of the primary screen's working area,
                // not its full bounds.
                BitmapHelper.GetBitmapQuality(Screen.PrimaryScreen.WorkingArea.Width, Screen.PrimaryScreen.WorkingArea.Height, bitMapPath1);

                ScriptExecutionHelper.Default.ExecuteScreenShot(bitMapPath1);
            }
            catch (Exception ex)
            {
                Logger.WriteLine("ScreenShot:" + ex.ToString());
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnSynchDataError(object sender, SynchDataErrorEventArgs e)
        {
            try
            {
                // A sync error that arrives after shutdown has begun is ignored, so the teardown
                // and the message box run only once.
                if (SysShutDown)
                {
                    return;
                }

                CloseProcess();

                // Each flag is a prefix test. IndexOf(...) == 0 is true only when the error starts
                // with the code, so "DeviceOut: ..." matches but "Error DeviceOut" does not. The
                // chain below acts on the first flag that matches.
                var deviceOut = e.Error.IndexOf("DeviceOut") == 0;
                var tooManyDevice = e.Error.IndexOf("TooManyDevice") == 0;
                var restartPc = e.Error.IndexOf("RestartPC") == 0;
                var upgrade = e.Error.IndexOf("CLIENT_UPGRADE") == 0;
                var accountForbidden = e.Error.IndexOf("ACCOUNT_FORBIDDEN") == 0;
                var telsarenBindMoreThanMaxlimit = e.Error.IndexOf("BindMoreThanMaxlimit") == 0;

                if (deviceOut)
                {
                    new frmMessageBox("系统", "你的发货宝账号在另一台电脑上被登录，当前电脑被迫退出。", 200, 560).Show(this);
                    Exit();
                    return;
                }
                else if (tooManyDevice)
                {
                    new frmMessageBox("系统", "你的发货宝账号在另一台电脑上被登录，当前电脑被迫退出。", 200, 560).Show(this);
                    Exit();
                    return;
                }
                else if (upgrade)
                {
                    new frmMessageBox("系统", "您使用的发货宝客户端太老，需要升级。", 200, 560).Show(this);
                    Exit();
                    return;
                }
                else if (accountForbidden)
                {
                    new frmMessageBox("系统", "您的发货宝账号已失效。", 200, 560).Show(this);
                    Exit();
                    return;
                }
                else if (restartPc)
                {
                    // For RestartPC the raw error text is shown instead of a fixed message.
                    new frmMessageBox("系统", e.Error, 200, 560).Show(this);
                    Exit();
                    return;
                }
                else if (telsarenBindMoreThanMaxlimit)
                {
                    new frmMessageBox("系统", "当前的米云账户已绑定到其他发货宝账户无法继续使用，请更换其他米云账户。", 240, 560).Show(this);
                    Exit();
                    return;
                }

                // An error with none of the known prefixes still exits, but shows no message.
                Exit();
            }
            catch (Exception ex)
            {
                // If anything above throws, the exception is only logged, and Exit may never be
                // reached.
                Logger.WriteLine("OnSynchDataError:" + ex.ToString());
            }
        }
    }
}
