using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Net.HtmlUI;
using WCClient.Code;
using WCClient.Code.Enums;
using WCClient.Code.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace WCClient.Forms
{
    public partial class frmMain
    {

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void frmMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (SysShutDown)
            {
                Logout();
                this.Dispose();
                e.Cancel = false;
                return;
            }
            if (!Program.IsLocalData)
            {
                ShowWaitingPanel();
            }
            if (!this.Visible)
            {
                this.Dispose();
                e.Cancel = false;
                return;
            }
            bool flag = GlobalData.GetOperators(EnumSystemConfig.AuthLogin) == EnumAuthLogin.click;
            if (flag && TrayIconTimer.Enabled)
            {
                HideFormClosing(e);
                GlobalData.exitType = ExitType.ToTray;
                return ;
            }
            bool isShowExitToTray = !UserSetting.CloseDotExit;
            if (isShowExitToTray)
            {
                this.Hide();
                HideFormClosing(e);
                GlobalData.exitType = ExitType.ToTray;
                return ;
            }
            Logout();
            this.Dispose();
            e.Cancel = false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void frmMain_FormClosed(object sender, FormClosedEventArgs e)
        {
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        void frmMain_MouseDown(object sender, MouseEventArgs e)
        {
            if (Program.IsLocalData)
            {
                return;
            }
            bool isRight = e.Button == System.Windows.Forms.MouseButtons.Right;
            bool isOpen = trayIcon.ContextMenuStrip == null || trayIcon.ContextMenuStrip.Visible == false;
            if (isOpen)
            {
                ShowTrayMenu(isRight);
            }
            else
            {
                trayIcon.ContextMenuStrip.Hide();
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        void ShowMainForm(bool isByMenu = false)
        {
            try
            {
                HideTrayMenu(isByMenu);
                if (this.WindowState == FormWindowState.Minimized)
                {
                    this.WindowState = FormWindowState.Normal;
                }
                TrayIconTimer.Enabled = false;
                trayIcon.Icon = SynchCommonData.LoadSystemIco();

                this.Show();
                string token = string.Empty;
                GlobalData.GetClientToken(Program.ServerIP, Convert.ToInt32(Program.ServerPort), Program.UserName, Program.Pass, ref token);
                if (!string.IsNullOrEmpty(token))
                {
                    GlobalData.ChangeLoginState(WCClient.Code.EnumChangeLoginState.Online, string.Empty, token);
                }
                else
                {
                    lbShowMsg.Text = Program.LString("重连服务器...");
                    this.Logon();
                }
            }
            catch (Exception ex)
            {
                ChromeForms.Utils.ErrorHelper.ShowErrorBox(Program.LString("错误:") + ex.ToString());
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Logout()
        {
            DisposeJikeClient();
            ShowWaitingPanel(() =>
            {
                GlobalData.Logout();
            });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Exit()
        {
            try
            {
                HideFormClosing(true);
            }
            catch (Exception ex)
            {
                ChromeForms.Utils.ErrorHelper.ShowErrorBox(Program.LString("错误:") + ex.ToString());
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ChangeStatus(EnumOperatorStatus status)
        {
            if (!Program.IsLocalData)
            {
                ShowWaitingPanel(() =>
                {
                    GlobalData.ChangeStatus(status);
                });
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowOnlineMenu_Click(object sender, EventArgs e)
        {
            try
            {
                ChangeStatus(EnumOperatorStatus.online);
            }
            catch (Exception ex)
            {
                ChromeForms.Utils.ErrorHelper.ShowErrorBox(Program.LString("错误") + ex.ToString());
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowLeaveMenu_Click(object sender, EventArgs e)
        {
            ChangeStatus(EnumOperatorStatus.leave);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowBusyMenu_Click(object sender, EventArgs e)
        {
            ChangeStatus(EnumOperatorStatus.busy);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowHideMenu_Click(object sender, EventArgs e)
        {
            ChangeStatus(EnumOperatorStatus.hide);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowExitMenu_Click(object sender, EventArgs e)
        {
           ShowMainForm(true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void trayIconMenu_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            EnumOperatorStatus status = (EnumOperatorStatus)GlobalData.LoginStatus;
            ShowOnlineMenu.Checked = (status == EnumOperatorStatus.online);
            ShowLeaveMenu.Checked = (status == EnumOperatorStatus.leave);
            ShowBusyMenu.Checked = (status == EnumOperatorStatus.busy);
            ShowHideMenu.Checked = (status == EnumOperatorStatus.hide);
        }

        /// <summary>
        /// 更新缓存会员的会话状态为关闭状态
        /// </summary>
        /// <param name="customerID"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateCustomerCacheSessionState(long customerID, string tag)
        {
            bool isJQ = string.Compare(tag, EnumSendTag.tagToJQManualService.ToString(), true) == 0;
            bool isMY = string.Compare(tag, EnumSendTag.tagToMYManualService.ToString(), true) == 0;
            if (!(isJQ || isMY))
            {
                return;
            }
            Dictionary<string, Object> cDic;
            SessionItem dummySession = SynchCommonData.GetSession(customerID);

            if (!isJQ)
            {
                if (dummySession == null)
                {
                    cDic = new Dictionary<string, object>();
                    cDic.Add("status", 0);
                    SessionCacheManager.UpdateCacheModel<SessionItem>(cDic, CustomerCacheManager.GetCacheKey(customerID));
                }
                else
                {
                    bool isNewSession = dummySession.sessionDate != null && Convert.ToDateTime(dummySession.sessionDate).ToString("d") !=
                             DateTime.Now.ToString("d");
                    if (isNewSession)
                    {
                        cDic = new Dictionary<string, object>();
                        cDic.Add("status", 0);
                        SessionCacheManager.UpdateCacheModel<SessionItem>(cDic, CustomerCacheManager.GetCacheKey(customerID));
                    }
                }

                return;
            }
            if (dummySession == null)
            {
                cDic = new Dictionary<string, object>();
                cDic.Add("status", 0);
                SessionCacheManager.UpdateCacheModel<SessionItem>(cDic, CustomerCacheManager.GetCacheKey(customerID));
                return;
            }
            bool isSessionDateChange = dummySession.sessionDate != null && Convert.ToDateTime(dummySession.sessionDate).ToString("d") !=
             DateTime.Now.ToString("d");
            if (isSessionDateChange)
            { 
                SessionCacheManager.UpdateCacheModel<SessionItem>(new Dictionary<string, Object>() ,
                    CustomerCacheManager.GetCacheKey(customerID));
                return;
            }
            dummySession.status = 0;
            SessionCacheManager.AddCacheModel<SessionItem>(dummySession);

        }
        /// <summary>
        /// 发送响应
        /// </summary>
        /// <param name="data"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Send(JObject data)
        {
            try
            {
                if (data == null)
                {
                    return;
                }
                var to_user = (string)data["to_user"];
                var contentType = (data["content_type"] == null ? 0 : (int)data["content_type"]);
                var contentID = (data["content_id"] == null ? 0 : (int)data["content_id"]);
                var message = Base64.UrlSafeDecodeBase64((string)data["message"]);
                var tag = (string)data["tag"];

                GlobalData.SendMsg(to_user, message, EnumChatType.custom, tag, contentID, contentType);
            }
            catch (Exception e)
            {
                ChromeForms.Utils.ErrorHelper.ShowErrorBox(Program.LString("发送消息失败：") + e.ToString());
            }
        }
        /// <summary>
        /// 转换链接宝贝链接地址
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        string ConvertTaobaoItemLinkUrl(string url)
        {
            if (string.IsNullOrEmpty(url) || url.IndexOf("item.htm", 0, StringComparison.OrdinalIgnoreCase) == -1)
            {
                return(url);
            }
            Regex r0 = new Regex(@"(id\=\d+)", RegexOptions.IgnoreCase);
            MatchCollection ms = r0.Matches(url);
            string key = string.Empty;
            string nick = string.Empty;
            string pic = string.Empty;
            string title = string.Empty;
            List<string> removeKeys = new List<string>();
            string dir = (string)Path.Combine(WCClient.Properties.Settings.Default.SaveFileDir, "WangWangFile");
            foreach (Match m in ms)
            {
                if (ms.Count <= 3)
                {
                    break;
                }
                string x = (string)m.Value.ToString();
                Regex rc = new Regex(@"id\=(\d+)", RegexOptions.IgnoreCase);
                Match mc = (Match)rc.Match(x);
                key = (string)mc.Result("$1");
                removeKeys.Add(x);
                Regex rp = new Regex(@"<pic url\='(.+?)'", RegexOptions.IgnoreCase);
                Match rpm = (Match)rp.Match(x);
                Regex rt = new Regex(@"title\='(.+?)'", RegexOptions.IgnoreCase);
                Match rtm = (Match)rt.Match(x);
                pic = (string)rpm.Result("$1");
                title = (string)rtm.Result("$1");
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
                var sessionGuid = (Guid)Guid.NewGuid();
                nick = (string)(sessionGuid.ToString("N").Substring(0, 8) + "__" + title);
                var buffer = Convert.FromBase64String(pic.Substring(pic.IndexOf(',') + 1));
                using (FileStream fs = new FileStream((string)Path.Combine(dir, nick), FileMode.Create))
                {
                    fs.Write(buffer, 0, buffer.Length);
                }
               
            }
           
                foreach (string key0 in removeKeys)
                {
                    url = (string)url.Replace(key0, "");
                }
                int x0 = url.LastIndexOf('m' , url.Length - 1) + 5;
                url = (string)url.Remove(x0);
                return url;
        }
    }
}
