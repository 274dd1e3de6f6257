using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.Models;
using Microsoft.Win32;
using Newtonsoft.Json;
using Net.HtmlUI;

namespace WCClient.Forms
{
    public partial class frmMain : Formium
    {
        #region 未读消息处理
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AfterLoad()
        {
            // LoadServices runs on a thread-pool thread so the caller does not wait for it.
            new Action(LoadServices).BeginInvoke(null, null);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LoadUnreadMsg(List<String> chatSessions, List<String> msgSessions, List<String> visitorSessions, List<String> unReplySessions)
        {
            try
            {
                // Nothing happens when every list is empty. A null list throws here and the
                // exception is only logged.
                if (chatSessions.Count == 0 && msgSessions.Count == 0 && visitorSessions.Count == 0 && unReplySessions.Count == 0)
                {
                    return;
                }

                // A kind adds a balloon line only when both its Remind and Tip settings are 1.
                // With 3 new chats and 2 customer messages, both enabled, the balloon shows two
                // lines.
                StringBuilder sbTip = new StringBuilder();
                //存在新会话
                if (Config.UserSetting.NewChatRemind == 1 && chatSessions.Count > 0 && Config.UserSetting.NewChatTip == 1)
                {
                    sbTip.Append(string.Format(frmMain_UILanguage.NewSessionsCount, chatSessions.Count) + Environment.NewLine);
                    GetMsgSession(chatSessions, msgSessions, unReplySessions, visitorSessions);
                }
                //存在客户新消息
                if (Config.UserSetting.NewMsgRemind == 1 && msgSessions.Count > 0 && Config.UserSetting.NewMsgTip == 1)
                {
                    sbTip.Append(string.Format(frmMain_UILanguage.NewCustomerMsgCount, msgSessions.Count) + Environment.NewLine);
                    GetMsgSession(msgSessions, unReplySessions, visitorSessions, null);
                }
                //新待接待消息
                if (Config.UserSetting.NewWaitRemind == 1 && unReplySessions.Count > 0 && Config.UserSetting.NewWaitTip == 1)
                {
                    sbTip.Append(string.Format(frmMain_UILanguage.NewUnReplySessionsCount, unReplySessions.Count) + Environment.NewLine);
                    GetMsgSession(unReplySessions, visitorSessions, null, null);
                }
                //新访客消息
                if (Config.UserSetting.NewVisitorRemind == 1 && visitorSessions.Count > 0 && Config.UserSetting.NewVisitorTip == 1)
                {
                    sbTip.Append(string.Format(frmMain_UILanguage.NewVisitorMsgCount, visitorSessions.Count) + Environment.NewLine);
                }

                if (sbTip.Length > 0)
                {
                    ntiWcClient.ShowBalloonTip(1000, NotifyIconTitle.AppTitle, sbTip.ToString(), ToolTipIcon.Info);
                }

                //是否新会话离开桌面
                string voice = string.Empty; //声音文件，可能为自定义或默认
                // Each kind is handled on its own when its Remind is 1: it plays its sound, then
                // pops the window if Pop is 1, otherwise flashes it if Tip is 1. Several kinds can
                // each play, pop or flash in one call.
                if (Config.UserSetting.NewChatRemind == 1 && chatSessions.Count > 0)
                {
                    if (Config.UserSetting.NewChatSound == 1)
                    {
                        voice = Config.GetSoundFile(RemindKind.NewChat);
                        // A missing sound file is skipped silently; the window still pops or
                        // flashes.
                        if (File.Exists(voice))
                        {
                            Common.SoundPlayer.PlaySoundFile(voice);
                        }
                    }

                    if (Config.UserSetting.NewChatPop == 1)
                    {
                        AutoShowClientWindow();
                    }
                    else if (Config.UserSetting.NewChatTip == 1)
                    {
                        //闪动图标
                        WinAPI.FlashWindow(this.Handle, true);
                    }
                }
                //是否有客户消息离开桌面
                if (Config.UserSetting.NewMsgRemind == 1 && msgSessions.Count > 0)
                {
                    if (Config.UserSetting.NewMsgSound == 1)
                    {
                        voice = Config.GetSoundFile(RemindKind.NewMsg);
                        if (File.Exists(voice))
                        {
                            Common.SoundPlayer.PlaySoundFile(voice);
                        }
                    }
                    if (Config.UserSetting.NewMsgPop == 1)
                    {
                        AutoShowClientWindow();
                    }
                    else if (Config.UserSetting.NewMsgTip == 1)
                    {
                        //闪动图标
                        WinAPI.FlashWindow(this.Handle, true);
                    }


                }
                //新待接待会话离开桌面
                if (Config.UserSetting.NewWaitRemind == 1 && unReplySessions.Count > 0)
                {
                    if (Config.UserSetting.NewWaitSound == 1)
                    {
                        voice = Config.GetSoundFile(RemindKind.NewWait);
                        if (File.Exists(voice))
                        {
                            Common.SoundPlayer.PlaySoundFile(voice);
                        }
                    }

                    if (Config.UserSetting.NewWaitPop == 1)
                    {
                        AutoShowClientWindow();
                    }
                    else if (Config.UserSetting.NewWaitTip == 1)
                    {
                        //闪动图标
                        WinAPI.FlashWindow(this.Handle, true);
                    }
                }
                //新访客来临离开桌面
                if (Config.UserSetting.NewVisitorRemind == 1 && visitorSessions.Count > 0)
                {
                    if (Config.UserSetting.NewVisitorSound == 1)
                    {
                        voice = Config.GetSoundFile(RemindKind.NewVisitor);
                        if (File.Exists(voice))
                        {
                            Common.SoundPlayer.PlaySoundFile(voice);
                        }
                    }

                    if (Config.UserSetting.NewVisitorPop == 1)
                    {
                        AutoShowClientWindow();
                    }
                    else if (Config.UserSetting.NewVisitorTip == 1)
                    {
                        //闪动图标
                        WinAPI.FlashWindow(this.Handle, true);
                    }
                }

                //恢复图标到有消息状态 unReplySessions/unreadWaitReplyMessageList
                if ((chatSessions.Count > 0 || msgSessions.Count > 0 || unReplySessions.Count > 0) && !IsFullScreen())
                {
                    // Visitor sessions alone never switch the tray icon to the message state; only
                    // chats, customer messages and waiting sessions do. In full-screen mode the
                    // icon state is left unchanged.
                    ntiWcClient.Tag = Status_Notify_Image.Recover;
                }
                //闪动图标
                if (this.Visible && (chatSessions.Count > 0 || msgSessions.Count > 0 || unReplySessions.Count > 0))
                {
                    // Visitors alone never trigger this flash. It runs whenever the form is
                    // visible, even if a kind above already flashed or popped the window.
                    WinAPI.FlashWindow(this.Handle, true);
                }
            }
            catch (Exception ex)
            {
                // Any failure stops the remaining steps, so an exception while playing a sound
                // skips the popping, flashing and tray update that follow. It is logged, not
                // rethrown.
                LogHelper.Log(MethodBase.GetCurrentMethod().Name + ":" + ex.ToString());
            }
        }
        //获取新的MsgSession数据
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void GetMsgSession(List<String> msgSessions)
        {
            try
            {
                // Single-list form for customer messages, using the same balloon, sound and
                // pop-or-flash rules as the NewMsg part of LoadUnreadMsg.
                StringBuilder sbTip = new StringBuilder();
                //存在客户新消息
                if (Config.UserSetting.NewMsgRemind == 1 && msgSessions.Count > 0 && Config.UserSetting.NewMsgTip == 1)
                {
                    sbTip.Append(string.Format(frmMain_UILanguage.NewCustomerMsgCount, msgSessions.Count) + Environment.NewLine);
                }
                //如果tip存在则显示
                if (sbTip.Length > 0)
                {
                    ntiWcClient.ShowBalloonTip(1000, NotifyIconTitle.AppTitle, sbTip.ToString(), ToolTipIcon.Info);
                }

                //是否有客户消息离开桌面
                string voice = string.Empty; //声音文件，可能为自定义或默认
                if (Config.UserSetting.NewMsgRemind == 1 && msgSessions.Count > 0)
                {
                    if (Config.UserSetting.NewMsgSound == 1)
                    {
                        voice = Config.GetSoundFile(RemindKind.NewMsg);
                        if (File.Exists(voice))
                        {
                            Common.SoundPlayer.PlaySoundFile(voice);
                        }
                    }
                    if (Config.UserSetting.NewMsgPop == 1)
                    {
                        AutoShowClientWindow();
                    }
                    else if (Config.UserSetting.NewMsgTip == 1)
                    {
                        //闪动图标
                        WinAPI.FlashWindow(this.Handle, true);
                    }

                    //是否闪动
                    ntiWcClient.Tag = Status_Notify_Image.Recover;
                    //闪动图标
                    if (this.Visible)
                    {
                        WinAPI.FlashWindow(this.Handle, true);
                    }
                }

            }
            catch (Exception ex)
            {
                LogHelper.Log(MethodBase.GetCurrentMethod().Name + ":" + ex.ToString());
            }
        }

        /// <summary>
        /// 检查是否有无人途针放回
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CheckUnreplyMsg()
        {
            try
            {
                //是否提示式查看
                bool tip = !(Config.UserSetting.UnreadMsgTip == 1);

                if (tip) return;

                // The try only covers queuing this work. Exceptions thrown inside
                // UpdateUnreadWaitMsg occur on a pool thread and never reach the catch below.
                new Action(UpdateUnreadWaitMsg).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.Log(MethodBase.GetCurrentMethod().Name + ":" + ex.ToString());
            }
        }
        #endregion
    }
}
