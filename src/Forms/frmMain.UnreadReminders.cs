/*
 * Turns lists of new items into alerts on the main form, with each kind switched on by its own
 * UserSetting flags (1 means on): a tray balloon with one count line per kind, an optional sound,
 * and then either popping the window forward or flashing it. ActivateChatWindow is the shared pop
 * path, and it sets IsReady, which ShowNewItemReminders reads afterwards to decide whether to mark
 * the tray icon's Tag. The other methods write recall state and operator transfers into the cache
 * managers and marshal UI refreshes onto the form thread with Invoke. EscapeFilterValue quotes
 * values for the string filters those managers take.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;
using Net.HtmlUI;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.Models;
using static WCClient.Code.Config;

namespace WCClient.Forms
{
    public partial class frmMain : Formium
    {
        /// <summary>
        /// ddecnt goes with the NewChat settings, ddcntae with NewMsg, dfhtsacs2222 with NewWait
        /// and ddgof with NewVisitor. The first pass builds the balloon text, the second plays
        /// sounds and pops or flashes the window, and the last steps handle the tray Tag and a
        /// final flash.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowNewItemReminders(List<String> ddecnt, List<String> ddcntae,
             List<String> ddgof, List<String> dfhtsacs2222)
        {
            try
            {
                // With all four lists empty, nothing is shown, played or flagged.
                if (ddecnt.Count == 0 && ddcntae.Count == 0 && ddgof.Count == 0
                    && dfhtsacs2222.Count == 0)
                {
                    return;
                }
                StringBuilder treag = new StringBuilder();
                if (UserSetting.NewChatRemind == 1 && ddecnt.Count > 0)
                {
                    if (UserSetting.NewChatTip == 1)
                    {
                        treag.Append(string.Format("接入列表有 {0} 位访客：", ddecnt.Count) + Environment.NewLine);
                        // Later branches read Count only after this call, so any change
                        // RemoveFromLists makes to the lists passed here affects the counts those
                        // branches print and test.
                        RemoveFromLists(ddecnt, ddcntae, dfhtsacs2222, ddgof);
                    }
                }

                if (UserSetting.NewMsgRemind == 1 && ddcntae.Count > 0)
                {
                    if (UserSetting.NewMsgTip == 1)
                    {
                        treag.Append(string.Format("聊天列表有 {0} 位访客：", ddcntae.Count) + Environment.NewLine);
                        // The argument lists shrink as the chain goes on: each call passes only
                        // the lists whose branches come after this one, padded with null.
                        RemoveFromLists(ddcntae, dfhtsacs2222, ddgof, null);
                    }
                }

                if (UserSetting.NewWaitRemind == 1 && dfhtsacs2222.Count > 0)
                {
                    if (UserSetting.NewWaitTip == 1)
                    {
                        treag.Append(string.Format("等待列表有 {0} 位访客：", dfhtsacs2222.Count) + Environment.NewLine);
                        RemoveFromLists(dfhtsacs2222, ddgof, null, null);
                    }
                }

                if (UserSetting.NewVisitorRemind == 1 && ddgof.Count > 0)
                {
                    if (UserSetting.NewVisitorTip == 1)
                    {
                        treag.Append(string.Format("有 {0} 位新访客进入网站", ddgof.Count) + Environment.NewLine);
                    }
                }
                // No line is added when every Tip flag is off, so no balloon appears in that case.
                // The 1000 is the balloon timeout in milliseconds.
                if (treag.Length > 0)
                {
                    this.trayIcon.ShowBalloonTip(1000, Code.Common.AppInfo.AppTitle, treag.ToString(), ToolTipIcon.Info);
                }

                // One variable is reused for each kind, and every kind whose flags are on can play
                // its own sound in turn. A path that is not on disk is skipped silently.
                string soundFile = String.Empty;
                if (UserSetting.NewChatRemind == 1 && ddecnt.Count > 0)
                {
                    if (UserSetting.NewChatSound == 1)
                    {
                        soundFile = Config.GetSoundFile(RemindKind.NewChat);
                        if (File.Exists(soundFile))
                        {
                            SoundPlayer.PlaySoundFile(soundFile);
                        }
                    }
                    // Pop takes precedence: the window is flashed only when Pop is off and Tip is
                    // on.
                    if (UserSetting.NewChatPop == 1)
                    {
                        ActivateChatWindow();
                    }
                    else if (UserSetting.NewChatTip == 1)
                    {
                        WinAPI.FlashWindow(this.Handle, true);
                    }
                }

                if (UserSetting.NewMsgRemind == 1 && ddcntae.Count > 0)
                {
                    if (UserSetting.NewMsgSound == 1)
                    {
                        soundFile = Config.GetSoundFile(RemindKind.NewMsg);
                        if (File.Exists(soundFile))
                        {
                            SoundPlayer.PlaySoundFile(soundFile);
                        }
                    }
                    if (UserSetting.NewMsgPop == 1)
                    {
                        ActivateChatWindow();
                    }
                    else if (UserSetting.NewMsgTip == 1)
                    {
                        WinAPI.FlashWindow(this.Handle, true);
                    }
                }

                if (UserSetting.NewWaitRemind == 1 && dfhtsacs2222.Count > 0)
                {
                    if (UserSetting.NewWaitSound == 1)
                    {
                        soundFile = Config.GetSoundFile(RemindKind.NewWait);
                        if (File.Exists(soundFile))
                        {
                            SoundPlayer.PlaySoundFile(soundFile);
                        }
                    }
                    if (UserSetting.NewWaitPop == 1)
                    {
                        ActivateChatWindow();
                    }
                    else if (UserSetting.NewWaitTip == 1)
                    {
                        WinAPI.FlashWindow(this.Handle, true);
                    }
                }

                if (UserSetting.NewVisitorRemind == 1 && ddgof.Count > 0)
                {
                    if (UserSetting.NewVisitorSound == 1)
                    {
                        soundFile = Config.GetSoundFile(RemindKind.NewVisitor);
                        if (File.Exists(soundFile))
                        {
                            SoundPlayer.PlaySoundFile(soundFile);
                        }
                    }
                    if (UserSetting.NewVisitorPop == 1)
                    {
                        ActivateChatWindow();
                    }
                    else if (UserSetting.NewVisitorTip == 1)
                    {
                        WinAPI.FlashWindow(this.Handle, true);
                    }
                }
                // Order matters here: any Pop branch above has already called ActivateChatWindow,
                // which sets IsReady to true. So when a window was popped the Tag stays unset, and
                // visitor-only arrivals never set it.
                if ((ddecnt.Count > 0 || ddcntae.Count > 0 || dfhtsacs2222.Count > 0) && !IsReady)
                {
                    //新消息 未来进行闪烁提示  设置新消息类型。
                    trayIcon.Tag = 1;
                }

                // This flash also runs when the Pop or Tip branches above have already flashed or
                // activated the window, and new site visitors alone never trigger it.
                if (this.Visible && (ddecnt.Count > 0 || ddcntae.Count > 0 || dfhtsacs2222.Count > 0))
                {
                    WinAPI.FlashWindow(this.Handle, true);
                }
            }
            catch (Exception ex)
            {
                // A failure at any step is only logged, so the alerts that come after it in the
                // method are skipped.
                LogHelper.Log("DalmeRia ： " + ex.ToString());
            }
        }

        /// <summary>
        /// This is a single-list form of the NewMsg branch of ShowNewItemReminders. Unlike that
        /// method, it sets the tray Tag without checking IsReady.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowNewMessageReminder(List<String> ddecnt)
        {
            try
            {
                StringBuilder treag = new StringBuilder();
                if (UserSetting.NewMsgRemind == 1 && ddecnt.Count > 0)
                {
                    if (UserSetting.NewMsgTip == 1)
                    {
                        treag.Append(string.Format("聊天列表有 {0} 位访客：", ddecnt.Count) + Environment.NewLine);
                    }
                }
                if (treag.Length > 0)
                {
                    this.trayIcon.ShowBalloonTip(1000, Code.Common.AppInfo.AppTitle, treag.ToString(), ToolTipIcon.Info);
                }

                string soundFile = String.Empty;
                if (UserSetting.NewMsgRemind == 1 && ddecnt.Count > 0)
                {
                    if (UserSetting.NewMsgSound == 1)
                    {
                        soundFile = Config.GetSoundFile(RemindKind.NewMsg);
                        if (File.Exists(soundFile))
                        {
                            SoundPlayer.PlaySoundFile(soundFile);
                        }
                    }
                    if (UserSetting.NewMsgPop == 1)
                    {
                        ActivateChatWindow();
                    }
                    else if (UserSetting.NewMsgTip == 1)
                    {
                        WinAPI.FlashWindow(this.Handle, true);
                    }
                    //新消息 未来进行闪烁提示  设置新消息类型。
                    trayIcon.Tag = 1;

                    if (this.Visible)
                    {
                        WinAPI.FlashWindow(this.Handle, true);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("DalmeRia ： " + ex.ToString());
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CheckUnreadTip()
        {
            try
            {
                // reminByTab is false exactly when UnreadMsgTip is 1, so the notice list is
                // refreshed only in that case.
                bool reminByTab = UserSetting.UnreadMsgTip == 1 ? false : true;
                if (!reminByTab)
                {
                    // The delegate's BeginInvoke runs RefreshNoticeList on another thread without
                    // waiting for it, so exceptions it throws there are not caught by this try
                    // block.
                    new Action(RefreshNoticeList).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                WCClient.Code.Common.LogHelper.Log("DalmeRia ： " + ex.ToString());
            }
        }

        /// <summary>
        /// Takes the first open form whose Name matches either looked-up string and returns whether
        /// its handle is the active window. It returns false when no form matches.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsAppWindowFocus()
        {
            int index = -1;
            for (int i = 0; i < Application.OpenForms.Count; i++)
            {
                if (Application.OpenForms[i].Name == LookupString(14836)
                    || Application.OpenForms[i].Name == LookupString(22020))
                {
                    index = i;
                    break;
                }
            }
            if (index == -1)
            {
                return false;
            }
            return WinAPI.GetActiveWindow() == Application.OpenForms[index].Handle;
        }

        /// <summary>
        /// A depth-first search over the form and all forms it owns, directly or nested. It returns
        /// true when any of them contains focus and stops at the first hit.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsFormOrChildActive(Form f)
        {
            bool tmpFlag;
            if (f.ContainsFocus)
            {
                return true;
            }

            tmpFlag = false;
            for (int i = 0; i < f.OwnedForms.Length; i++)
            {
                tmpFlag = IsFormOrChildActive(f.OwnedForms[i]);
                if (tmpFlag)
                {
                    break;
                }
            }
            return tmpFlag;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ActivateChatWindow()
        {
            // IsReady is set before the early return, so calling this counts as the user being
            // ready even when the window is already focused.
            IsReady = true;
            if (this.Visible && IsFormOrChildActive(this) && this.Focused)
            {
                return;
            }
            this.Visible = true;
            // If Visible is still false after the assignment, the form could not be shown, and
            // nothing more is attempted.
            if (!this.Visible)
            {
                return;
            }
            if (!IsAppWindowFocus())
            {
                // These steps run only when neither matching app form is active. The start page is
                // reloaded on each such activation.
                LoadUrl(startUrl);
                this.Show();
                try
                {
                    // The window is looked up by a title built from the account ID and operator
                    // name. FindWindow gives 0 when no window matches, and any exception in this
                    // step is swallowed so that Focus and Activate still run.
                    var chatWindowHwnd = WinAPI.FindWindow(null, $"可元客服助手-{WCClient.Code.Config.AccountID} {WCClient.Code.Config.OperatorName}");
                    if (chatWindowHwnd != 0)
                    {
                        WinAPI.SetForegroundWindow(chatWindowHwnd);
                    }
                }
                catch { };
                if (!this.Focused)
                {
                    this.Focus();
                }
                this.BringToFront();
                this.Activate();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ScheduleRefresh()
        {
            new Action(SynchronizeCaches).BeginInvoke(null, null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateMessageSendState(string clientMsgId, int actionCode, SessionItem session)
        {
            try
            {
                // Example: an actionCode equal to AgentCancelTrans stores MemberRecall, and any
                // other code stores Normal.
                int state = actionCode == (int)ActionCode.AgentCancelTrans ? (int)MessageRecallState.MemberRecall : (int)MessageRecallState.Normal;
                // Updates the recallState column of the cached message rows whose clientmsgid
                // matches, with the id quote-escaped for the filter string.
                MessageCacheManager.UpdateCacheModel<MessageItem>(new Dictionary<string, Object>()
                {
                    {"recallState", state}
                }, "[clientmsgid] = '" + EscapeFilterValue(clientMsgId) + "'");

                // Invoke blocks until the UI thread runs the delegate. The message view is
                // reloaded only if this session is the one currently selected.
                this.Invoke(new Action(() =>
                {
                    if (session.id == SelectSessionID)
                    {
                        this.RefreshSessionMessages(session.id);
                    }
                }));
            }
            catch (Exception ex)
            {
                WCClient.Code.Common.LogHelper.Log("DalmeRia ： 在HandleAgentAction方法内发生错误：" + ex.ToString());
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HandleTransferMessage(MessageItem msg)
        {
            SessionItem session;
            TransferItem transfer;
            try
            {
                // Only transfers sent by the logged-in operator are recorded. A SENDERID that is
                // not numeric throws here, and the exception is caught and logged below.
                if (Convert.ToInt32(msg.SENDERID) != Config.OperatorID)
                {
                    return;
                }

                session = SessionCacheManager
                    .GetCacheModel<SessionItem>("[id] = '" + EscapeFilterValue(msg.SESID) + "'", "");

                // If the session is not in the cache, the transfer is dropped, because siteId and
                // sid come from the session.
                if (session == null)
                {
                    return;
                }

                transfer = new TransferItem();
                transfer.kefuId = msg.SESID;
                transfer.sourceKefuId = Convert.ToInt32(msg.SENDERID);
                transfer.targetKefuId = msg.RECVID;
                transfer.updateDate = msg.MSGDATE;
                transfer.siteId = session.siteId;
                transfer.sid = session.sid;
                // The transfer is added to the cache before PushTransferList runs on the UI
                // thread, so the list can read the new entry.
                SessionCacheManager.AddCacheModel(transfer);
                this.Invoke(new Action(PushTransferList));
            }
            catch (Exception ex)
            {
                WCClient.Code.Common.LogHelper.Log("DalmeRia ： 在HandleChatMessage方法内发生错误：" + ex.ToString());
            }
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted filter literal, for
        /// example O'Brien becomes O''Brien. Null gives an empty string, so that filter matches
        /// only empty values.
        /// </summary>
        private static string EscapeFilterValue(object value)
        {
            return value == null ? string.Empty : value.ToString().Replace("'", "''");
        }
    }
}
