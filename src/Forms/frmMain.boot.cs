#pragma warning disable 1591

namespace WCClient.Forms
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using Net.HtmlUI;
    using System.IO;
    using System.Windows.Forms;
    using System.Runtime.CompilerServices;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using WCClient.Code.Common;
    using WCClient.Code.Models;
    using WCClient.Code;

    public partial class frmMain : Formium
    {
        /// <summary>
        /// 处理收到的新的聊天消息
        /// </summary>
        /// <param name="listNew"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowNewMessageNotice(List<string> listNew)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                //系统通知栏显示
                if (Config.UserSetting.NewMsgRemind == 1 && listNew.Count > 0 &&
                    Config.UserSetting.NewMsgTip == 1)
                {
                    sb.Append(string.Format("您有 {0} 条新的聊天消息！", listNew.Count));
                }
                //有新消息
                if (sb.Length > 0)
                {
                    this.notifyIcon1.ShowBalloonTip(1000, RuntimeContextProvider.AppTitle, sb.ToString(), ToolTipIcon.Info);
                }

                string sndFile = string.Empty;
                if (Config.UserSetting.NewMsgRemind == 1 && listNew.Count > 0)
                {
                    if (Config.UserSetting.NewMsgSound == 1)
                    {
                        sndFile = Config.GetSoundFile(RemindKind.NewMsg);
                        if (File.Exists(sndFile))
                        {
                            SoundPlayer.PlaySoundFile(sndFile);
                        }
                    }

                    if (Config.UserSetting.NewMsgPop == 1)
                    {
                        this.ActivateExistingWindow();
                    }
                    else if (Config.UserSetting.NewMsgTip == 1)
                    {
                        WinAPI.FlashWindow(this.Handle, true);
                    }

                    this.notifyIcon1.Tag = 1;

                    //闪动任务栏图标
                    if (this.Visible) WinAPI.FlashWindow(this.Handle, true);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("DealWithNewMsg error:" + ex.ToString());
            }
        }

        /// <summary>
        /// 清空消息数
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateUnreadTip()
        {
            try
            {
                if (Config.UserSetting.UnreadMsgTip != 1)
                    return;

                this.Post(m =>
                {
                    this.NotifyViewer("Notify", new { type = "clearSessionUnreadCount", param = new { Sessionid = "" } });
                });
            }
            catch(Exception ex)
            {
                LogHelper.Log("ClearMsgCountF error:" + ex.ToString());
            }
        }

        /// <summary>
        /// 判断当前活动窗口是否是主窗口
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsMainWindowActive()
        {
            int idx = -1;
            for (int i = 0; i < Application.OpenForms.Count; i++)
            {
                string name = Application.OpenForms[i].Name;
                if (name == (string)GetLocalizedString(15304) || name == (string)GetLocalizedString(22510))
                {
                    idx = i;
                    break;
                }
            }

            if (idx == -1)
                return false;

            return WinAPI.IntPtrEqualInt(Application.OpenForms[idx].Handle, WinAPI.GetActiveWindow());
        }

        /// <summary>
        /// 判断窗口或其附属窗口是否可见
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool HasVisibleChildForm(Form form)
        {
            if (form.Visible)
                return true;

            bool bHas = false;
            Form[] lst = form.OwnedForms;
            for (int i = 0; i < lst.Length; i++)
            {
                bHas = HasVisibleChildForm(lst[i]);
                if (bHas)
                    break;
            }

            return bHas;
        }

        /// <summary>
        /// 同步全部数据
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RefreshOnUiThread()
        {
            this.Post(test => this.SyncAllData());
        }

        /// <summary>
        /// 更新消息发送状态
        /// </summary>
        /// <param name="clientmsgid"></param>
        /// <param name="type"></param>
        /// <param name="session"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateMessageSendState(string clientmsgid, int type, SessionItem session)
        {
            try
            {
                int state = type == 58 ? 2 : 0;
                MessageCacheManager.UpdateCacheModel<MessageItem>(new Dictionary<string, object>
                {
                    { (string)GetLocalizedString(22630), state }
                }, GetLocalizedString(22644) + EscapeSql(clientmsgid) + "'");

                this.Post(test =>
                {
                    this.NotifyViewer("Notify", new { type = "msgsend", param = new
                    {
                        msgId = clientmsgid,
                        status = state
                    }});
                });
            }
            catch (Exception ex)
            {
                LogHelper.Log("CheckMsgSendSuccess error:" + ex.ToString());
            }
        }

        /// <summary>
        /// 保存文件发送消息信息到传送列表表
        /// </summary>
        /// <param name="item"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ProcessTransferMessage(MessageItem item)
        {
            try
            {
                //过滤自己收到的文件消息
                if (item.OwnerAccountID != Config.OperatorID) return;

                SessionItem chatsession = SessionCacheManager.GetCacheModel<SessionItem>("where sessionid = '" + EscapeSql(item.SessionID) + "'", "");
                if (chatsession == null) return;

                TransferItem transfer = new TransferItem();
                transfer.ChatSessionId = item.SessionID;
                transfer.FileId = item.MsgData;
                transfer.SessionType = item.SessionType;
                transfer.ChatSessionName = chatsession.SessionName;
                transfer.ChatSessionRemark = chatsession.SessionRemark;
                transfer.ClientMsgID = item.ClientMsgID;
                SessionCacheManager.AddCacheModel(transfer);

                this.Post(test => this.ExportTransferList());
            }
            catch (Exception ex)
            {
                LogHelper.Log("SaveUploadFileIDToSql error:" + ex.ToString());
            }
        }

        /// <summary>
        /// 更新传送列表数量
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateTransferCount()
        {
            int count = SessionCacheManager.GetCacheCount<TransferItem>(null);

            this.NotifyViewer("Notify", new
            {
                type = "transmissionlist", param = new
                {
                    count = count
                }
            });
        }

        /// <summary>
        /// 处理会话信息更新消息
        /// </summary>
        /// <param name="item"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HandleSessionUpdate(MessageItem item)
        {
            try
            {
                var json = JsonConvert.DeserializeObject<JObject>(item.ItemJson);
                if (json == null) return;

                var dic = CheckData.JObjectToDic<SessionItem>(json);
                if (dic == null || dic.Count == 0) return;

                bool flag = SessionCacheManager.UpdateCacheModel<SessionItem>(dic, "where sessionid = '" + EscapeSql(item.SessionID) + "'");
                if (!flag) return;

                SessionItem session = SessionCacheManager.GetCacheModel<SessionItem>("where sessionid = '" + EscapeSql(item.SessionID) + "'", "");
                if (session == null) return;

                this.Post(test =>
                {
                    //将数据通知浏览器
                    this.NotifyViewer("Notify", new
                    {
                        type = "onnoticeupdate",
                        param = new
                        {
                            sessionID = session.SessionID,
                            announcement = session.Announcement,
                            offical = session.IsBrand,
                            chatroomowner = session.ChatRoomOwner
                        }
                    });
                });
            }
            catch (Exception ex)
            {
                LogHelper.Log("DealWithChatroomNotice error:" + ex.ToString());
            }
        }

        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }

}
