using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.IO;
using Net.HtmlUI;
using Newtonsoft.Json.Linq;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.Models;
namespace WCClient.Forms
{
    public partial class frmMain : Formium
    {
        public void ChangeStatus(EnumOperatorStatus status)
        {
            CheckLogin((int)status);
        }

        private void OnFormLoad2(object sender, EventArgs e)
        {
            try
            {
                ToggleWindow(false);
                this.Text = "科远多外观界面 [体验版已到期]";
            }
            catch (Exception ex)
            {
                AppGlobal.DisplayTip("发生异常：" + ex.ToString(), false);
            }
        }

        /// <summary>
        /// 退出系统询问
        /// </summary>
        public void ConfirmLogout()
        {
            if (confirmBox != null)
            {
                confirmBox.Activate();
                return;
            }
            confirmBox = new frmConfirmBox(Lang.main_TipTitle, Lang.main_ExistConfirmContent, 200, 560);
            if (confirmBox.ShowDialog(this) == DialogResult.OK)
            {
                Logout();
                return;
            }
            confirmBox = null;
        }

        private void SetStatusOnline(object sender, EventArgs e)
        {
            ChangeStatus(EnumOperatorStatus.online);
        }

        private void SetStatusLeave(object sender, EventArgs e)
        {
            ChangeStatus(EnumOperatorStatus.leave);
        }

        private void SetStatusBusy(object sender, EventArgs e)
        {
            ChangeStatus(EnumOperatorStatus.busy);
        }

        private void SetStatusHide(object sender, EventArgs e)
        {
            ChangeStatus(EnumOperatorStatus.hide);
        }

        private void mMain_Click(object sender, EventArgs e)
        {
            ToggleWindow(true);
        }
        private void contextMenuStrip1_Opening(object sender, CancelEventArgs e)
        {
            mMain.Text = this.Visible ? Lang.main_HideWindow : Lang.main_ShowWindow;
            var status = (EnumOperatorStatus)Config.LoginStatus;
            mOnline.Enabled = status != EnumOperatorStatus.online;
            mHide.Enabled = status != EnumOperatorStatus.hide;
            mLeave.Enabled = status != EnumOperatorStatus.leave;
            mBusy.Enabled = status != EnumOperatorStatus.busy;
        }
        /// <summary>
        /// 刷新会话缓存
        /// </summary>
        /// <param name="id"></param>
        /// <param name="json"></param>
        private void RefreshSessionCache(long id, string json)
        {
            Dictionary<string, object> optional = null;
            if (json == "[]")
            {
                optional = new Dictionary<string, object>();
                optional.Add("leaveMessageCount", 0);
                SessionCacheManager.UpdateCacheModel<SessionItem>(optional, ("" + id) ?? "");
            }
            else if (json == "1" || json == "0")
            {
                var session = SynchCommonData.GetSession(id);
                if (session == null)
                {
                    optional = new Dictionary<string, object>();
                    optional.Add("leaveMessageCount", 0);
                    SessionCacheManager.UpdateCacheModel<SessionItem>(optional, $"{session?.id}-{session?.platformId}");
                }
                else
                {
                    SessionCacheManager.AddCacheModel<SessionItem>(session);
                }
            }
        }

       
        /// <summary>
        /// 处理发送消息
        /// </summary>
        /// <param name="data"></param>
        public void Send(JObject data)
        {
            try
            {
                if (data != null)
                {
                    string realElementValue = (string)data["realElementValue"];
                    string sessionIds = (string)data["param"];
                    int isException = Convert.ToInt32(data["isException"]);
                    int sendType = data["sendType"] == null ? 2 : Convert.ToInt32(data["sendType"]);
                    int isFast = data["isFast"] == null ? 0 : Convert.ToInt32(data["isFast"]);
                    string paramKey = VString.ToBase64String((string)data["paramKey"]);

                    var dbSession = SessionCacheManager.GetCacheModel<SessionItem>(sessionIds + "-" + platformId);
                    if (dbSession == null)
                    {
                        this.PageElements().Update("appstore_display_none", $"#SessionInfo_{sessionIds}");
                        return;
                    }
                    CreateAndCacheMessage(paramKey, realElementValue, dbSession, sendType, isFast);
                }
            }
            catch (Exception oe)
            {
                AppGlobal.DisplayTip($"发送消息异常：{oe.ToString()}", false);
            }


        }

        private void ExtractEmbeddedImages(string srcContent)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(srcContent) || srcContent.IndexOf("blob:http", StringComparison.OrdinalIgnoreCase) == -1)
                    return;

                var rex = new Regex("<img\\s*src=\"blob:http.*?tt=\\d+\"\\/?>");
                var tips = rex.Matches(srcContent);

                string src = string.Empty;
                string replaceHtml = string.Empty;
                string imgType = string.Empty;
                string fileName = string.Empty;
                string basePath = Config.AppStartPath + @"Image\Res\";
                Match match;

                foreach (Match i in tips)
                {
                    src = i.Value;
                    if (tips.Count > 3)
                        continue;

                    rex = new Regex("\\s*src=\".*?\"\\s*", RegexOptions.IgnoreCase);
                    match = rex.Match(src);
                    if (!match.Success)
                    {
                        srcContent = srcContent.Replace(src, "");
                        continue;
                    }
                    replaceHtml = match.Groups["value"].Value;

                    rex = new Regex(@"src=""blob\:http.*?""[^\<\>]*", RegexOptions.IgnoreCase);
                    match = rex.Match(src);
                    if (!match.Success)
                        continue;
                    imgType = match.Groups["value"].Value;
                    if (string.IsNullOrWhiteSpace(imgType))
                    {
                        srcContent = srcContent.Replace(src, "");
                        continue;
                    }

                    if (!Directory.Exists(basePath))
                    {
                        Directory.CreateDirectory(basePath);
                    }

                    Guid uid = Guid.NewGuid();
                    fileName = uid.ToString("N").Substring(0, 8) + "." + imgType;

                    string imgData = replaceHtml.Substring(replaceHtml.IndexOf(',') + 1);
                    byte[] arr = Convert.FromBase64String(imgData);

                    FileStream fsImg = new FileStream(basePath + fileName, FileMode.Create);
                    fsImg.Write(arr, 0, arr.Length);
                    fsImg.Close();
                }
            }
            catch (Exception oe)
            {
                AppGlobal.DisplayTip($"解析消息异常：{oe.ToString()}", false);
            }
        }

        /// <summary>
        /// 保存消息
        /// </summary>
        /// <param name="sessionId">会话ID</param>
        /// <param name="realContent">消息</param>
        /// <param name="session">用户SESSION</param>
        /// <param name="sendType">消息发送类型</param>
        /// <param name="type"></param>
        private void CreateAndCacheMessage(string sessionId, string realContent, SessionItem session, int sendType, int type = 0)
        {
            try
            {
                var msg = new MessageItem();
                msg.content = sessionId;
                msg.userId = session.userId;
                msg.maxTicks = MessageCacheManager.GetMaxTicks<MessageItem>(session?.userId + "");
                msg.operatorName = Config.OperatorName;
                msg.operatorID = Config.OperatorID.ToString();
                msg.status = 1;

                msg.srcContent = msg.realContent = realContent;

                msg.isQA = sendType;

                msg.sessionSrcData = session?.srcData;
                msg.isAnswer = type;

                //写入发送的消息缓存记录
                MessageCacheManager.AddCacheModel<MessageItem>(msg);
                DispatchMessage(session, msg, false);
            }
            catch (Exception oe)
            {
                AppGlobal.DisplayTip($"封装消息异常：{oe.ToString()}", false);
            }
        }

        /// <summary>
        /// ajax实时推送
        /// </summary>
        /// <param name="session"></param>
        /// <param name="msg"></param>
        /// <param name="isRead"></param>
        private void DispatchMessage(SessionItem session, MessageItem msg, bool isRead = false)
        {
            //队列会话
            new Action(() =>
            {
                BeginInvoke(new Action(() =>
                {
                    InvokeScript("AjaxReceiveMessage", new
                    {
                        item = msg,
                        platformName = session.platformName,
                        srcData = session.srcData,
                        departmentId = session.departmentId,
                        isSession = true
                    });
                }));
            }).BeginInvoke(null, null);
        }
    }
}
