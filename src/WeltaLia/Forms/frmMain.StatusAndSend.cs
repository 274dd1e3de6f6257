using Net.HtmlUI;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Web;
using System.Windows.Forms;
using WeltaLia.Code;
using WeltaLia.Code.Models;

namespace WeltaLia.Forms
{
    public partial class frmMain : Formium
    {
        private static string LookupString(int id) { return StringResources.StringTable.uh64Pyi0bfp(id); }
        /// <summary>
        /// 初始化主窗口
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Initialize(bool reload = false)
        {
            try
            {
                if (reload && Visible)
                {
                    Visible = false;
                    return;
                }
                if (!Visible)
                {
                    Visible = true;
                }
                LoadUrl(startUrl);
                Show();
                Activate();
                IsReady = true;
                BringToFront();
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("设置接待量异常：" + ex.ToString());
            }
        }

        /// <summary>
        /// 退出登录
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Logout()
        {
            ShutdownClient();
            new Action(FetchServerData).BeginInvoke(null, null);
        }

        /// <summary>
        /// 退出程序
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Exit()
        {
            try
            {
                Application.Exit();
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("销毁异常：" + ex.ToString());
            }
        }

        /// <summary>
        /// 切换状态
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ChangeStatus(EnumOperatorStatus status)
        {
            LoginWorker worker = new LoginWorker();
            worker.Owner = this;
            worker.status = status;
            new Action(worker.ProcessLogin).BeginInvoke(null, null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnFormLoad2(object sender, EventArgs e)
        {
            try
            {
                Initialize(false);
                Text = (string)LookupString(22944);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LookupString(22994) + ex.ToString());
            }
        }

        /// <summary>
        /// 确认退出登录
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConfirmLogout()
        {
            if (confirmBox != null)
            {
                confirmBox.Activate();
                return;
            }
            confirmBox = new frmConfirmBox((string)TextResources.LogoutTitle, (string)TextResources.LogoutMessage, 200, 560);
            if (confirmBox.ShowDialog(this) == DialogResult.OK)
            {
                Logout();
                return;
            }
            confirmBox = null;
        }

        /// <summary>
        /// 监听状态点击
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetOnlineStatus(object sender, EventArgs e)
        {
            ChangeStatus(WeltaLia.Code.EnumOperatorStatus.online);
        }

        /// <summary>
        /// 离开
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetLeaveStatus(object sender, EventArgs e)
        {
            ChangeStatus(WeltaLia.Code.EnumOperatorStatus.leave);
        }

        /// <summary>
        /// 处理繁忙
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetBusyStatus(object sender, EventArgs e)
        {
            ChangeStatus(WeltaLia.Code.EnumOperatorStatus.busy);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetHideStatus(object sender, EventArgs e)
        {
            ChangeStatus(WeltaLia.Code.EnumOperatorStatus.hide);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReinitializeOnLoad(object sender, EventArgs e)
        {
            Initialize(true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnStatusMenuOpening(object sender, CancelEventArgs e)
        {
            statusLabel.Text = Visible ? (string)TextResources.HideMainWindow : (string)TextResources.ShowMainWindow;
            WeltaLia.Code.EnumOperatorStatus currentStatus = (WeltaLia.Code.EnumOperatorStatus)WeltaLia.Code.Config.LoginStatus;

            onlineItem.Enabled = !(currentStatus == WeltaLia.Code.EnumOperatorStatus.online);
            busyItem.Enabled = !(currentStatus == WeltaLia.Code.EnumOperatorStatus.busy);
            leaveItem.Enabled = !(currentStatus == WeltaLia.Code.EnumOperatorStatus.leave);
            hideItem.Enabled = !(currentStatus == WeltaLia.Code.EnumOperatorStatus.hide);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateSessionCache(long sessionId, string action)
        {
            Dictionary<string, object> fields;
            if (string.Compare((string)LookupString(23048), action) == 0)
            {
                SessionItem session = SynchCommonData.GetSession(sessionId, "");
                if (session != null)
                {
                    SessionCacheManager.AddCacheModel<SessionItem>(session);
                    return;
                }
                fields = new Dictionary<string, object>();
                fields.Add((string)LookupString(22488), 0);
                SessionCacheManager.UpdateCacheModel<SessionItem>(fields, LookupString(8102) + sessionId.ToString() + LookupString(382));
                return;
            }
            if (string.Compare((string)LookupString(23076), action) != 0)
            {
                return;
            }
            fields = new Dictionary<string, object>();
            fields.Add((string)LookupString(22488), 0);
            SessionCacheManager.UpdateCacheModel<SessionItem>(fields, LookupString(22246) + sessionId.ToString());
        }

        /// <summary>
        /// 发送消息
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Send(JObject data)
        {
            try
            {
                if (data == null)
                {
                    return;
                }
                string clientMsgId = (string)data[(string)LookupString(23110)];
                string sessionId = (string)data[(string)LookupString(8062)];
                int messageType = (int)data[(string)LookupString(23136)];
                int sendMode = 2;
                if (data[(string)LookupString(23162)] != null)
                {
                    sendMode = (int)data[(string)LookupString(23162)];
                }
                int extra = data[(string)LookupString(23180)] == null ? 0 : (int)data[(string)LookupString(23180)];
                string content = HttpUtility.HtmlDecode(HttpUtility.UrlDecode((string)data[(string)LookupString(23206)]));
                SessionItem session = SessionCacheManager.GetCacheModel<SessionItem>(LookupString(8102) + sessionId + LookupString(382), "");
                if (session == null)
                {
                    Chromium.Browser.GetFrame((string)LookupString(17038)).ExecuteJavaScript(LookupString(23224) + sessionId + LookupString(500));
                    return;
                }
                SendChatMessage(content, clientMsgId, session, sendMode, extra);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("接受消息应答发生错误：" + ex.ToString());
            }
        }

        /// <summary>
        /// 保存内容中的 Base64 文件
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ParseAndSaveFile(string content)
        {
            Match match = null;
            byte[] fileBytes;
            FileStream stream;
            Guid guid;
            try
            {
                if (string.IsNullOrEmpty(content) || content.IndexOf((string)LookupString(23312), 0, StringComparison.OrdinalIgnoreCase) == -1)
                {
                    return;
                }
                Regex regex = new Regex((string)LookupString(23338));
                MatchCollection matches = regex.Matches(content);
                string matchText = string.Empty;
                string base64Data = string.Empty;
                string extension = string.Empty;
                string fileName = string.Empty;
                string directory = Application.StartupPath + LookupString(396);
                IEnumerator enumerator = matches.GetEnumerator();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        Match item = (Match)enumerator.Current;
                        matchText = item.Value;
                        if (matches.Count > 3)
                        {
                            continue;
                        }
                        regex = new Regex((string)LookupString(23410), RegexOptions.IgnoreCase);
                        match = regex.Match(matchText);
                        if (!match.Success)
                        {
                            content = content.Replace(matchText, "");
                            continue;
                        }
                        base64Data = match.Groups[(string)LookupString(23464)].Value;
                        regex = new Regex((string)LookupString(23474), RegexOptions.IgnoreCase);
                        match = regex.Match(matchText);
                        if (!match.Success)
                        {
                            continue;
                        }
                        extension = match.Groups[(string)LookupString(23464)].Value;
                        if (string.IsNullOrEmpty(extension))
                        {
                            content = content.Replace(matchText, "");
                            continue;
                        }
                        if (!Directory.Exists(directory))
                        {
                            Directory.CreateDirectory(directory);
                        }
                        guid = Guid.NewGuid();
                        fileName = guid.ToString((string)LookupString(23544)).Substring(0, 8) + LookupString(17474) + extension;
                        fileBytes = Convert.FromBase64String(base64Data.Substring(base64Data.IndexOf(',') + 1));
                        stream = new FileStream(directory + fileName, FileMode.Create);
                        stream.Write(fileBytes, 0, fileBytes.Length);
                        stream.Close();
                    }
                }
                finally
                {
                    IDisposable disposable = enumerator as IDisposable;
                    if (disposable != null)
                    {
                        disposable.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LookupString(23550) + ex.ToString());
            }
        }
    }
}
