/*
 * Handles the main form's load, tray-icon, search-state and resize events, and fills in member
 * info for a session. Loading runs the startup cleanup on the UI thread before scheduling
 * background refresh. The tray handler alternates the icon through the state stored in
 * trayIcon.Tag, but only while IsReady is false; the search started and completed handlers set and
 * clear that flag. FillUserTagResponse prefers a cached UserTag and falls back to a remote request
 * only for gateway types 3 and 4, caching what it gets.
 */
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.Zip;
using Net.HtmlUI;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Controls;

namespace WCClient.Forms
{
    public partial class frmMain : Formium
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnFormLoad(Object sender, EventArgs e)
        {
            // If ScheduleStartupTasks throws, ScheduleBackgroundRefresh is skipped and the error
            // is shown in a message box.
            try
            {
                ScheduleStartupTasks();
                ScheduleBackgroundRefresh();
            }
            catch (Exception ex)
            {
                MessageBox.Show("窗体加载出现错误：" + ex.ToString());
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ScheduleStartupTasks()
        {
            // Invoke runs CleanupTimedOutSessions synchronously on the form's UI thread, so the
            // caller waits until it finishes.
            this.Invoke(new Action(CleanupTimedOutSessions));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnSessionRefresh(Object sender, EventArgs e)
        {
            try
            {
                // While IsReady is true the icon is left unchanged, so flashing pauses.
                if (IsReady)
                    return;

                // Tag holds the flash state: 0 or less means no flashing, while 1 and 2 alternate.
                // For example, Tag 1 shows the flash icon and becomes 2, and the next tick shows
                // the normal icon and sets 1. A null Tag converts to 0.
                var flashstate = Convert.ToInt32(trayIcon.Tag);
                if (flashstate <= 0)
                    return;

                if (flashstate == 1)
                {
                    trayIcon.Icon = GetFlashIcon();
                    trayIcon.Tag = 2;
                }
                else
                {
                    trayIcon.Tag = 1;
                    trayIcon.Icon = GetNativeInfo();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("托盘图标刷新出现错误：" + ex.ToString());
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnSearchCompleted(Object sender, EventArgs e)
        {
            IsReady = false;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnSearchStarted(Object sender, EventArgs e)
        {
            try
            {

                // IsReady is set only when the form is visible; OnSearchCompleted clears it in
                // every case.
                if (IsVisible(this))
                {
                    IsReady = true;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("状态切换出现错误：" + ex.ToString());
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void FillUserTagResponse(WCClient.Code.Models.SessionItem session, ref Newtonsoft.Json.Linq.JObject resultdata)
        {
            WCClient.Code.Models.UserTag usertagmodel = null;
            // Cleared first so that every early return below leaves the key null instead of a
            // stale value.
            resultdata["WCClient_MemberItem"] = null;

            usertagmodel = WCClient.Code.SettingCacheManager.GetCacheModel<WCClient.Code.Models.UserTag>("M6654" + session.MEMBERID, "");

            if (usertagmodel != null)
            {
                // MEMBERINFO is cached as a JSON string and parsed back into a token here; a null
                // string yields null.
                resultdata["WCClient_MemberItem"] = usertagmodel.MEMBERINFO == null ? null : Newtonsoft.Json.Linq.JToken.FromObject(Newtonsoft.Json.JsonConvert.DeserializeObject(usertagmodel.MEMBERINFO));
                return;
            }

            // Without a cached entry, only gateway types 3 and 4 have a remote source; all other
            // types end with null.
            if (session.GATEWAYTYPE != 3 && session.GATEWAYTYPE != 4)
                return;

            var result = string.Empty;

            var tokenitem = WCClient.Code.SettingCacheManager.GetMPAccessToken(true);

            // No access token means no request is made and the member item stays null.
            if (tokenitem == null)
                return;

            var message = new Newtonsoft.Json.Linq.JObject();
            message["access_token"] = tokenitem.access_token;
            message["visitorid"] = session.MEMBERID;

            if (session.GATEWAYTYPE == 3)
            {
                result = WCClient.Code.SynchCommonData.WeChat_Token_HttpRequest("wcsessions.php?act=cloudinfo", message, "");
            }
            else if (session.GATEWAYTYPE == 4)
            {
                result = WCClient.Code.SynchCommonData.WeChatProgramClientHttpRequest("wcsessions.php?act=info", message, "");
            }

            if (result == string.Empty)
                return;

            var json = Newtonsoft.Json.JsonConvert.DeserializeObject(result) as Newtonsoft.Json.Linq.JObject;

            if (json == null)
                return;

            // A true errcode is the failure path: if the result reports success, the cached access
            // token is cleared, and no member info is returned either way.
            if ((bool)json["errcode"])
            {
                var success = WCClient.Code.Mp.Base.BaseService.ReturnPropertiesToBool(json["result"].ToString(), "success");
                if (success)
                {
                    WCClient.Code.SettingCacheManager.ClearMPAccessToken();
                }
                return;
            }

            usertagmodel = new WCClient.Code.Models.UserTag();
            usertagmodel.MEMBERID = session.MEMBERID;
            // Member info is stored as compact JSON using the shared date converter, then cached
            // so later calls can take the branch at the cache lookup.
            usertagmodel.MEMBERINFO = json.SelectToken("result.memberinfo") == null ? null : json.SelectToken("result.memberinfo").ToString(Newtonsoft.Json.Formatting.None, WCClient.Code.Consts.DateTimeConverter);

            WCClient.Code.SettingCacheManager.AddCacheModel<WCClient.Code.Models.UserTag>(usertagmodel);

            resultdata["WCClient_MemberItem"] = json.SelectToken("result.memberinfo") == null ? null : Newtonsoft.Json.Linq.JToken.FromObject(json.SelectToken("result.memberinfo"));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnWindowResize(Object sender, EventArgs e)
        {
            // Only non-minimized states are recorded, so startUrl keeps the last Normal or
            // Maximized state.
            var hideauto = !(this.WindowState == FormWindowState.Minimized);
            if (!hideauto) return;

            startUrl = this.WindowState;
        }
    }
}
