using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code;
using WCClient.Code.Models;
using WCClient.Properties;

namespace WCClient.Forms
{ 
    /// <summary>
    /// 显示主窗口
    /// </summary>
    public partial class frmMain
    {

        /// <summary>
        /// 缓存推送的客户档案，操作者本人的客户加载动态信息
        /// </summary>
        /// <param name="jsonItem"></param>
        /// <returns>bool</returns>
        [MethodImpl(MethodImplOptions.NoInlining)] 
        private bool TryStoreCustomItem(MessageItem jsonItem)
        {
            bool findCustomer = false;
            try
            {
                var jsonInfo = JsonConvert.DeserializeObject<JObject>(jsonItem.ToJSON());

                if (jsonInfo == null)
                    return findCustomer;

                CustomItem customItem = JsonConvert.DeserializeObject<CustomItem>(jsonInfo["Data"].ToString());
                if (customItem == null)
                    return findCustomer;

                CRMCacheManager.AddCacheModel<CustomItem>(customItem);

                //只有操作当前客户才加载动态信息
                if (!string.IsNullOrEmpty(jsonItem.OperatorID) && string.Compare(jsonItem.OperatorID, Config.OperatorID.ToString()) == 0)
                {
                    customItem.LoadActiveAndScore();
                }
            }
            catch (Exception ex)
            {
                LogTextHelper.Error("############# IncCacheCustomer " + ex.ToString());
            }
            return findCustomer;
        }

        /// <summary>
        /// 会话更新
        /// </summary>
        /// <param name="json"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SyncSessions(string json)
        {
            try
            {
                if (string.IsNullOrEmpty(json))
                    return;

                string[] tnames = json.Split(new char[]{ ',' }, StringSplitOptions.RemoveEmptyEntries);

                if (tnames.Length == 0)
                    return;

                //保存所有SESSION
                List<SessionItem> allsessions = new List<SessionItem>();

                //记录单元格
                Dictionary<string, object> cellValues = new Dictionary<string, object>();

                SessionItem selectedSession = null;
                SessionItem chatsession = null;

                for (int i = 0; i < tnames.Length; i++)
                {
                    string tname = tnames[i];

                    chatsession = SessionCacheManager.GetCacheModel<SessionItem>("thirdsession-" + tname, "");

                    if (chatsession == null || chatsession.OperatorID == 0)
                        continue;

                    if (Settings.Default.SessionFilter == 1 && chatsession.SessionStatus == 1)
                        continue;

                    chatsession.UnreadCount = 0;
                    cellValues["SessionID"] = chatsession.OperatorID; //默认解析到后台对应的操作者身上
                    SessionCacheManager.UpdateCacheModel<SessionItem>(cellValues, "SessionType='" + chatsession.SessionType + "'");

                    allsessions.Add(chatsession);

                    if (string.Compare(chatsession.SessionType, Convert.ToString(AppGlobal.CurrentSelected)) == 0)
                    {
                        selectedSession = chatsession;
                    }
                }

                InvokeMethod(new Action(() =>
                {
                    //刷新会话列表
                    foreach (SessionItem session in allsessions)
                    {
                        FillSessionItems(session, true);
                    }

                    //刷新选中的会话
                    if (selectedSession != null)
                    {
                        dgvChats_SelectionChanged(dgvChats, null);
                    }
                }));
            }
            catch (Exception ex)
            {
                LogTextHelper.Error("############# IncCacheSessions " + ex.ToString());
            }
        }

        /// <summary>
        /// 移除缓存消息
        /// </summary>
        /// <param name="msg"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RemoveMessageCache(MessageItem msg)
        {
            try
            {
                if (msg == null)
                    return;

                MessageCacheManager.RemoveCacheModel<MessageItem>("message-" + msg.MsgID + "'");
            }
            catch (Exception ex)
            {
                LogTextHelper.Error("############# RemoveCacheMessage " + ex.ToString());
            }
        }

        /// <summary>
        /// 缓存新消息
        /// </summary>
        /// <param name="msg"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowMessageOnUi(MessageItem msg)
        {
            try
            {
                InvokeMethod(new Action(() =>
                {
                    if (WaitingMessage(this))   //更新消息列表
                        return;

                    try
                    {
                        LogTextHelper.Info("#### AddCacheMessage: " + msg.ToJSON());
                        frmMain.AddCacheMessage(msg);   //加入缓存
                    }
                    catch (Exception ex)
                    {
                        LogTextHelper.Error("AddCacheMessage:" + ex.ToString());
                    }
                }));
            }
            catch (Exception ex)
            {
                LogTextHelper.Error("############# AddNewCacheMessage " + ex.ToString());
            }
        }

        /// <summary>
        /// 检查数据库配置是否正确
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RefreshLoginState()
        {
            try
            {
                Tuple<bool, string> result = SynchCommonData.CheckLMState();

                if (!result.Item1)
                    return;

                if (!IsHandleCreated || IsDisposed)
                    return;

                InvokeMethod(new Action(() =>
                {
                    ShowMessage(result.Item2);
                }));
            }
            catch (Exception ex)
            {
                LogTextHelper.Error("#### CheckLMState: " + ex.ToString());
            }
        }

        /// <summary>
        /// 新消息提醒
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateMessageView(MessageItem msg)
        {
            try
            {
                if (msg == null)
                    return;

                if (!IsHandleCreated || IsDisposed)
                    return;

                InvokeMethod(new Action(() =>
                {
                    Ewaphoto.Play(Config.UserSetting.VoicePath);
                }));
            }
            catch (Exception ex)
            {
                LogTextHelper.Error("#### ShowNewMessageRemind: " + ex.ToString());
            }
        }

        /// <summary>
        /// 刷新会话，只处理操作者本人的消息
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RefreshSessions(MessageItem msg)
        {
            try
            {
                if (msg == null)
                    return;

                if (Convert.ToInt32(msg.OperatorID) != Config.OperatorID)
                    return;

                if (!IsHandleCreated || IsDisposed)
                    return;

                InvokeMethod(new Action(() =>
                {
                    JObject json = JsonConvert.DeserializeObject<JObject>(msg.ToJSON());
                    if (json.Property("Data") != null)
                    {
                        LoadNewSession(json["Data"]);
                    }
                }));
            }
            catch (Exception ex)
            {
                LogTextHelper.Error("#### RefreshSessions: " + ex.ToString());
            }
        }
        
        /// <summary>
        /// 根据消息更新会话
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateSessionFromMessage(MessageItem msg)
        {
            try
            {
                SessionItem session = SessionCacheManager.GetCacheModel<SessionItem>("thirdsession-" + msg.SessionID, "");

                if (session == null)
                    return;

                session.LastMessage = msg.ToJSON();
                SessionCacheManager.UpdateCacheModel<SessionItem>(new Dictionary<string, object>() { { "session", msg.ToJSON() } }, "SessionType='" + session.SessionType + "'");

                InvokeMethod(new Action(() =>
                {
                    FillSessionItems(session, true);
                }));
            }
            catch (Exception ex)
            {
                LogTextHelper.Error("#### UpdateSessionCustomServiceTime: " + ex.ToString());
            }
        }

        #region 菜单,操作系统
        /// <summary>
        /// 重新登录
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Logout()
        {
            HandleShutdown();
            new Action(LoadServerData).BeginInvoke(null, null);
        }

        /// <summary>
        /// 退出系统
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Exit()
        {
            try
            {
                this.ReleaseTrayIcon();
            }
            catch (Exception ex)
            {
                LogTextHelper.Error("#### Exit: " + ex.ToString());
            }
        }
        #endregion
    }
}
