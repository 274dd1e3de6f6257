/*
 * Raises desktop alerts for new chats, messages, waiting visitors and new visitors according to
 * per-kind user settings, and applies several server notifications to the local caches before
 * updating the UI. ShowNotify and ShowMsgNotify build tray balloon text, play configured sound
 * files, and then either bring the window forward through ActivateForm or flash it. ActivateForm
 * uses ExitsForm and IsActiveForm to skip work when this window or one of its owned forms already
 * has focus. The Handle methods write the cache first, then marshal the visible update onto the UI
 * thread with Invoke. Each method with a try block logs exceptions rather than letting them reach
 * the caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Newtonsoft.Json;
using Net.HtmlUI;

namespace WCClient.Forms
{
    /// <summary>
    /// 主窗口
    /// </summary>
    public partial class frmMain : Formium
    {
        #region 系统消息
        /// <summary>
        /// 显示系统消息
        /// </summary>
        private void ShowNotify(List<string> chatList, List<string> msgList, List<string> visitorList, List<string> waitList)
        {
            // The catch logs and swallows every exception, so a failing alert never reaches the
            // caller.
            try
            {
                // When all four lists are empty, nothing happens at all: no balloon, sound, popup
                // or flash. A null list throws here, and the exception is logged.
                if (chatList.Count == 0 && msgList.Count == 0 && visitorList.Count == 0 && waitList.Count == 0)
                    return;

                // Each kind adds one line only when its Remind and Tip flags are both 1 and its
                // list is non-empty. Example with all flags at 1 and counts chat 2, msg 0, wait 1,
                // visitor 3: three lines are added, for chat, wait and visitor, in that order.
                StringBuilder builder = new StringBuilder();

                //显示系统消息
                if (Code.Config.UserSetting.NewChatRemind == 1 && chatList.Count > 0 && Code.Config.UserSetting.NewChatTip == 1)
                {
                    builder.Append(string.Format(Resources.Language.NewChatDispNotify, chatList.Count) + "\r\n");
                    // Each kind passes its own list first, followed by the lists of the kinds
                    // after it; unused slots are filled with null.
                    ShowNotifyDispList(chatList, msgList, waitList, visitorList);
                }

                if (Code.Config.UserSetting.NewMsgRemind == 1 && msgList.Count > 0 && Code.Config.UserSetting.NewMsgTip == 1)
                {
                    builder.Append(string.Format(Resources.Language.NewMsgDispNotify, msgList.Count) + "\r\n");
                    ShowNotifyDispList(msgList, waitList, visitorList, null);
                }

                if (Code.Config.UserSetting.NewWaitRemind == 1 && waitList.Count > 0 && Code.Config.UserSetting.NewWaitTip == 1)
                {
                    builder.Append(string.Format(Resources.Language.NewWaitDispNotify, waitList.Count) + "\r\n");
                    ShowNotifyDispList(waitList, visitorList, null, null);
                }

                if (Code.Config.UserSetting.NewVisitorRemind == 1 && visitorList.Count > 0 && Code.Config.UserSetting.NewVisitorTip == 1)
                {
                    builder.Append(string.Format(Resources.Language.NewVisitorDispNotify, visitorList.Count) + "\r\n");
                }

                // The balloon appears only if at least one line was added, with a 1000 ms timeout
                // and the application title as heading.
                if (builder.Length > 0)
                {
                    notifyAction.ShowBalloonTip(1000, Code.Common.AppInfo.AppTitle, builder.ToString(), ToolTipIcon.Info);
                }

                //显示声音
                string soundFile = string.Empty;
                // This second pass is gated by Remind alone, so sound and popup still run when the
                // Tip flag is off.
                if (Code.Config.UserSetting.NewChatRemind == 1 && chatList.Count > 0)
                {
                    if (Code.Config.UserSetting.NewChatSound == 1)
                    {
                        soundFile = Code.Config.GetSoundFile(Code.RemindKind.NewChat);
                        // A sound file that does not exist is skipped without notice.
                        if (File.Exists(soundFile))
                        {
                            Code.Common.SoundPlayer.PlaySoundFile(soundFile);
                        }
                    }
                    // Pop takes priority, so the window is flashed only when Pop is off and Tip is
                    // on.
                    if (Code.Config.UserSetting.NewChatPop == 1)
                    {
                        ActivateForm();
                    }
                    else if (Code.Config.UserSetting.NewChatTip == 1)
                    {
                        Code.Common.WinAPI.FlashWindow(Handle, true);
                    }
                }

                // The same sound, popup and flash pattern as the chat block, using the message
                // settings.
                if (Code.Config.UserSetting.NewMsgRemind == 1 && msgList.Count > 0)
                {
                    if (Code.Config.UserSetting.NewMsgSound == 1)
                    {
                        soundFile = Code.Config.GetSoundFile(Code.RemindKind.NewMsg);
                        if (File.Exists(soundFile))
                        {
                            Code.Common.SoundPlayer.PlaySoundFile(soundFile);
                        }
                    }
                    if (Code.Config.UserSetting.NewMsgPop == 1)
                    {
                        ActivateForm();
                    }
                    else if (Code.Config.UserSetting.NewMsgTip == 1)
                    {
                        Code.Common.WinAPI.FlashWindow(Handle, true);
                    }
                }

                // The same pattern, using the waiting-list settings.
                if (Code.Config.UserSetting.NewWaitRemind == 1 && waitList.Count > 0)
                {
                    if (Code.Config.UserSetting.NewWaitSound == 1)
                    {
                        soundFile = Code.Config.GetSoundFile(Code.RemindKind.NewWait);
                        if (File.Exists(soundFile))
                        {
                            Code.Common.SoundPlayer.PlaySoundFile(soundFile);
                        }
                    }
                    if (Code.Config.UserSetting.NewWaitPop == 1)
                    {
                        ActivateForm();
                    }
                    else if (Code.Config.UserSetting.NewWaitTip == 1)
                    {
                        Code.Common.WinAPI.FlashWindow(Handle, true);
                    }
                }

                // New visitors get sound and popup here, but they are left out of both checks
                // below.
                if (Code.Config.UserSetting.NewVisitorRemind == 1 && visitorList.Count > 0)
                {
                    if (Code.Config.UserSetting.NewVisitorSound == 1)
                    {
                        soundFile = Code.Config.GetSoundFile(Code.RemindKind.NewVisitor);
                        if (File.Exists(soundFile))
                        {
                            Code.Common.SoundPlayer.PlaySoundFile(soundFile);
                        }
                    }
                    if (Code.Config.UserSetting.NewVisitorPop == 1)
                    {
                        ActivateForm();
                    }
                    else if (Code.Config.UserSetting.NewVisitorTip == 1)
                    {
                        Code.Common.WinAPI.FlashWindow(Handle, true);
                    }
                }

                //如果不是主页面，则显示任务栏闪烁
                if ((chatList.Count > 0 || msgList.Count > 0 || waitList.Count > 0) && !IsMainPage())
                {
                    // Setting Tag to 1 on the tray icon marks pending activity; nothing in this
                    // file clears it.
                    notifyAction.Tag = 1;
                }

                // This flash ignores the per-kind Tip settings: any chat, message or waiting entry
                // flashes a visible window. A second flash can follow the one from a Tip branch
                // above.
                if (Visible && (chatList.Count > 0 || msgList.Count > 0 || waitList.Count > 0))
                {
                    Code.Common.WinAPI.FlashWindow(Handle, true);
                }
            }
            catch (Exception ex)
            {
                Code.Common.LogHelper.Log("frmMain.ShowNotify Exception:" + ex.ToString());
            }
        }

        /// <summary>
        /// 显示系统消息
        /// </summary>
        private void ShowMsgNotify(List<string> msgList)
        {
            // This is a message-only form of ShowNotify. It has no early return, and it sets Tag
            // without consulting IsMainPage.
            try
            {
                StringBuilder builder = new StringBuilder();

                //显示系统消息
                if (Code.Config.UserSetting.NewMsgRemind == 1 && msgList.Count > 0 && Code.Config.UserSetting.NewMsgTip == 1)
                {
                    // This line is added only when NewMsgRemind and NewMsgTip are both 1 and
                    // msgList is not empty.
                    builder.Append(string.Format(Resources.Language.NewMsgDispNotify, msgList.Count) + "\r\n");
                }

                if (builder.Length > 0)
                {
                    notifyAction.ShowBalloonTip(1000, Code.Common.AppInfo.AppTitle, builder.ToString(), ToolTipIcon.Info);
                }

                //显示声音
                string soundFile = string.Empty;
                // Sound, popup, tray marking and the visible-window flash all sit inside this
                // single Remind check.
                if (Code.Config.UserSetting.NewMsgRemind == 1 && msgList.Count > 0)
                {
                    if (Code.Config.UserSetting.NewMsgSound == 1)
                    {
                        soundFile = Code.Config.GetSoundFile(Code.RemindKind.NewMsg);
                        if (File.Exists(soundFile))
                        {
                            Code.Common.SoundPlayer.PlaySoundFile(soundFile);
                        }
                    }
                    if (Code.Config.UserSetting.NewMsgPop == 1)
                    {
                        ActivateForm();
                    }
                    else if (Code.Config.UserSetting.NewMsgTip == 1)
                    {
                        Code.Common.WinAPI.FlashWindow(Handle, true);
                    }

                    //如果不是主页面，则显示任务栏闪烁
                    notifyAction.Tag = 1;

                    if (Visible)
                    {
                        Code.Common.WinAPI.FlashWindow(Handle, true);
                    }
                }
            }
            catch (Exception ex)
            {
                Code.Common.LogHelper.Log("frmMain.ShowMsgNotify Exception:" + ex.ToString());
            }
        }

        /// <summary>
        /// 显示未读数
        /// </summary>
        private void ShowMsgUnread()
        {
            try
            {
                // When UnreadMsgTip is anything other than 1, nothing is done.
                bool clearUnread = Code.Config.UserSetting.UnreadMsgTip != 1;
                if (!clearUnread)
                {
                    // UpdateNoReadCount runs asynchronously through delegate BeginInvoke and
                    // nothing waits for it, so this method returns at once.
                    new Action(UpdateNoReadCount).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                Code.Common.LogHelper.Log("frmMain.ShowMsgUnread Exception:" + ex.ToString());
            }
        }

        /// <summary>
        /// This finds the first open form whose Name matches either constant and reports whether it
        /// is the Win32 active window. It returns false when no such form is open.
        /// </summary>
        private bool IsActiveForm()
        {
            int formIndex = -1;
            for (int i = 0; i < Application.OpenForms.Count; i++)
            {
                string formName = Application.OpenForms[i].Name;
                if (formName == "FORM_NAME_1" || formName == "FORM_NAME_2")
                {
                    formIndex = i;
                    break;
                }
            }
            if (formIndex == -1)
                return false;
            return Code.Common.WinAPI.GetActiveWindow() == Application.OpenForms[formIndex].Handle;
        }

        /// <summary>
        /// Depth-first search: this returns true when the form, or any form it owns at any depth,
        /// contains focus. It stops at the first match.
        /// </summary>
        private bool ExitsForm(Form form)
        {
            if (form.ContainsFocus)
                return true;

            bool result = false;
            if (form.OwnedForms.Length != 0)
            {
                for (int i = 0; i < form.OwnedForms.Length; i++)
                {
                    result = ExitsForm(form.OwnedForms[i]);
                    if (result)
                    {
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 激活窗口，并置前显示
        /// </summary>
        private void ActivateForm()
        {
            // This call runs before the early return, so it also happens when the window already
            // has focus.
            UpdateSetupFormActivated(true);
            // When the window is visible, focus is inside it or an owned form, and it can take
            // focus, nothing more is done.
            if (Visible && ExitsForm(this) && CanFocus)
                return;

            Visible = true;
            // If the form still reports not visible after the assignment, activation stops here.
            if (!Visible)
                return;

            if (!IsActiveForm())
            {
                // Restoring lastWindowState reopens a minimized window in its previous state
                // before it is shown.
                WindowState = lastWindowState;
                Show();
                try
                {
                    // This looks up a top-level window by the caption
                    // "{AccountID}-{OperatorName}"; a handle of 0 means no match. Any exception is
                    // ignored, so the Focus, BringToFront and Activate calls still run.
                    int handle = Code.Common.WinAPI.FindWindow(null, $"{Code.Config.AccountID}-{Code.Config.OperatorName}");
                    if (handle != 0)
                    {
                        Code.Common.WinAPI.SetForegroundWindow(handle);
                    }
                }
                catch
                {
                }

                if (!Focused)
                {
                    Focus();
                }
                BringToFront();
                Activate();
            }
        }

        private void BeginBackgroundRefresh()
        {
            // BackgroundRefresh runs off the calling thread and is not awaited.
            new Action(BackgroundRefresh).BeginInvoke(null, null);
        }

        private static string EscapeSqlValue(string value)
        {
            // Each single quote is doubled, for example O'Neil becomes O''Neil, before the value
            // is placed inside the quoted filter strings below. Null passes through unchanged.
            return value == null ? null : value.Replace("'", "''");
        }

        #region XML消息
        /// <summary>
        /// 处理拉黑消息
        /// </summary>
        private void HandleBlockMsg(WCClient.Code.Models.MessageItem msg, WCClient.Code.Models.SessionItem session)
        {
            try
            {
                // The message body is read as JSON. A null result, for example from an empty body,
                // ends the handling before the cache is touched.
                var blockStatusMsg = JsonConvert.DeserializeObject<WCClient.Code.Models.BlockStatusMsg>(msg.Message);

                if (blockStatusMsg == null)
                    return;

                //更新会话
                WCClient.Code.SessionCacheManager.UpdateCacheModel<WCClient.Code.Models.SessionItem>(new Dictionary<string, object>() { { "BlockedState", blockStatusMsg.BlockedState }, { "IsSendMail", blockStatusMsg.IsSendMail } }
                    , $"ClientID='{EscapeSqlValue(session.ClientID)}'");

                //页面未加载完成时，此方法会被提前调用
                if (!IsHandleCreated || IsDisposed)
                    return;

                // Invoke blocks this thread until UpdateChaterBlocked has run on the UI thread.
                Invoke(new Action(() => UpdateChaterBlocked(session, blockStatusMsg)));
            }
            catch (Exception ex)
            {
                Code.Common.LogHelper.Log("frmMain.HandleBlockMsg Exception:" + ex.ToString());
            }
        }

        /// <summary>
        /// 处理已读消息
        /// </summary>
        private void HandleUpdateMsgReadState(string clientMsgID, int msgtype, WCClient.Code.Models.SessionItem session)
        {
            try
            {
                // A msgtype of 58 maps to state 2; every other type maps to 0.
                int state = (msgtype == 58 ? 2 : 0);
                // The matching message rows in the cache are updated before the UI change.
                WCClient.Code.MessageCacheManager.UpdateCacheModel<WCClient.Code.Models.MessageItem>(
                    new Dictionary<string, object>() { { "State", state } }
                    , $"ClientMsgID='{EscapeSqlValue(clientMsgID)}'");

                // Unlike HandleBlockMsg, this Invoke call is made without checking IsHandleCreated
                // first.
                Invoke(new Action(() => UpdateMessageReadState(session, clientMsgID, state)));
            }
            catch (Exception ex)
            {
                Code.Common.LogHelper.Log("frmMain.HandleUpdateMsgReadState Exception:" + ex.ToString());
            }
        }

        /// <summary>
        /// 处理转接消息
        /// </summary>
        private void HandleTransferMsg(WCClient.Code.Models.MessageItem msg)
        {
            try
            {
                // Only transfers whose sender ID, after GetIDbyValue, equals the logged-in
                // operator's ID are recorded; all others are ignored.
                if (WCClient.Code.Common.HttpUtil.GetIDbyValue(WCClient.Code.Models.MessageItemEx.GetFromUserID(msg)) != WCClient.Code.Config.OperatorID)
                    return;

                // The session must already be cached; otherwise the transfer is dropped without
                // logging.
                var cache = WCClient.Code.SessionCacheManager.GetCacheModel<WCClient.Code.Models.SessionItem>($"ClientID='{EscapeSqlValue(WCClient.Code.Models.MessageItemEx.GetClientSessionID(msg))}'", "");

                if (cache == null)
                    return;

                //添加到转接表
                var transferItem = new WCClient.Code.Models.TransferItem();
                //消息内容
                transferItem.MsgContent = WCClient.Code.Models.MessageItemEx.GetTransferText(msg);
                //会话ID
                transferItem.SessionID = WCClient.Code.Models.MessageItemEx.GetClientSessionID(msg);
                //发起人ID
                transferItem.FromUserID = WCClient.Code.Common.HttpUtil.GetIDbyValue(WCClient.Code.Models.MessageItemEx.GetFromUserID(msg));
                //发起人名称
                transferItem.FromUserName = WCClient.Code.Models.MessageItemEx.GetFromUserName(msg);

                //转接对象名称
                transferItem.ToUserName = WCClient.Code.Models.MessageItemEx.GetToUserName(msg);

                // The client ID and name come from the cached session rather than from the
                // message.
                transferItem.ClientID = cache.ClientID;
                transferItem.ClientName = cache.ClientName;

                // The transfer is stored first, so RefreshTransferList on the UI thread can see
                // the new entry.
                WCClient.Code.SessionCacheManager.AddCacheModel<WCClient.Code.Models.TransferItem>(transferItem);

                Invoke(new Action(RefreshTransferList));
            }
            catch (Exception ex)
            {
                Code.Common.LogHelper.Log("frmMain.HandleTransferMsg Exception:" + ex.ToString());
            }
        }
        #endregion
        #endregion
    }
}
