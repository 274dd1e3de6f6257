/*
 * Turns lists of incoming items and server events into desktop alerts and cache updates for the
 * main form. The four-list ConfigMessage combines per-category counts, gated by user settings,
 * into one balloon text, then plays sounds and either pops the window forward through ShowWindows
 * or flashes the taskbar. ShowWindows uses taskBarHasFlash and SetForegroundWindow to choose
 * between raising the window and flashing it. The block-status, send-acknowledgement and
 * received-message handlers write to SessionCacheManager or MessageCacheManager. The
 * acknowledgement update and the block-status update of the live session object run on the UI
 * thread through Invoke.
 */
using Net.HtmlUI; 
using Core.Utils; 
using System.IO; 
using ThoughtWorks.QRCode.Codec; 
using System.Collections.Concurrent; 
using WCClient.Code.Models; 
using System.Threading; 
using WCClient.Code.WebSocket.V2; 
using System.Text; 
using WCClient.Code.Common; 
using System.Timers; 
using WCClient.Code;
using Config = WCClient.Code.Config;
using System; 
using System.Collections.Generic; 
using System.Linq; 
using System.Windows.Forms; 
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace WCClient.Forms
{
    public partial class frmMain : Formium
    {
       
        /// <summary>
        /// Each of the four categories adds balloon text only when both its Remind and its Tip
        /// flags are 1. noticeMultiSession is called with the current category's list first, then
        /// the remaining lists in the order Reply, Others, Leave, with null filling the unused
        /// slots. LeaveItems never triggers that call.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ConfigMessage(List<string> WaitItems, List<string> ReplyItems, List<string> LeaveItems, List<string> Others)
        {
            try
            {
                // With every list empty the method returns before any alert, so notifyIcon.Tag and
                // the window state stay untouched.
                if (WaitItems.Count == 0 && ReplyItems.Count == 0 && LeaveItems.Count == 0 && Others.Count ==0)
                {
                    return;
                }
                // 其它新消息提醒
                StringBuilder strRemind = new StringBuilder();
                if (Config.UserSetting.NewChatRemind == 1 && WaitItems.Count > 0 && Config.UserSetting.NewChatTip == 1)
                {
                    // Each segment ends with ';'. For example, 3 waiting and 2 reply items with
                    // both tips enabled give two segments in the order waiting then reply, each
                    // formatted from its language key with the count.
                    strRemind.Append(string.Format(LanguageManager.GetLangByKey(LangModule.Common, "NewChatTip"), WaitItems.Count) + ";");
                    noticeMultiSession(WaitItems, ReplyItems, Others, LeaveItems);
                }
                if (Config.UserSetting.NewMsgRemind == 1 && ReplyItems.Count > 0 && Config.UserSetting.NewMsgTip == 1)
                {
                    strRemind.Append(string.Format(LanguageManager.GetLangByKey(LangModule.Common, "NewMsgTip"), ReplyItems.Count) + ";");
                    noticeMultiSession(ReplyItems, Others, LeaveItems, null);
                }
                if (Config.UserSetting.NewWaitRemind == 1 && Others.Count > 0 && Config.UserSetting.NewWaitTip == 1)
                {
                    strRemind.Append(string.Format(LanguageManager.GetLangByKey(LangModule.Common, "NewWaitTip"), Others.Count) + ";");
                    noticeMultiSession(Others, LeaveItems, null, null);
                }
                if (Config.UserSetting.NewVisitorRemind == 1 && LeaveItems.Count > 0 && Config.UserSetting.NewVisitorTip ==1)
                {
                    strRemind.Append(string.Format(LanguageManager.GetLangByKey(LangModule.Common, "NewVisitorTip"), LeaveItems.Count) + ";");
                }

                if(strRemind.Length>0)
                {
                    // The balloon is shown for 1000 milliseconds under the application title.
                    int timeout =  1000;
                    string title = Core.Utils.Config.AppTitle;
                    notifyIcon.ShowBalloonTip(timeout, title, strRemind.ToString(), ToolTipIcon.Info);
                }

                #region 播放提示音，闪烁图标

                // The sound and window actions check Remind together with the Sound, Pop and Tip
                // flags, independently of the balloon. A category can therefore play a sound even
                // when it added no balloon text.
                string SoundFile = string.Empty;
                if (Config.UserSetting.NewChatRemind == 1 && WaitItems.Count > 0)
                {
                    if (Config.UserSetting.NewChatSound == 1)
                    {
                        SoundFile = Config.GetSoundFile(RemindKind.NewChat);
                        // A configured sound file that does not exist on disk is skipped silently.
                        // No fallback sound is played.
                        if (File.Exists(SoundFile))
                        {
                            SoundPlayer.PlaySoundFile(SoundFile);
                        }
                    }
                    // Pop takes precedence over Tip. When Pop is off and Tip is on, the taskbar
                    // entry is flashed instead of bringing the window forward.
                    if (Config.UserSetting.NewChatPop == 1)
                    {
                        this.ShowWindows();
                    }
                    else if (Config.UserSetting.NewChatTip == 1)
                    {
                        WinAPI.FlashWindow(this.Handle, true);
                    }
                }

                if (Config.UserSetting.NewMsgRemind == 1 && ReplyItems.Count > 0)
                {
                    if (Config.UserSetting.NewMsgSound == 1)
                    {
                        SoundFile = Config.GetSoundFile(RemindKind.NewMsg);
                        if (File.Exists(SoundFile))
                        {
                            SoundPlayer.PlaySoundFile(SoundFile);
                        }
                    }
                    if (Config.UserSetting.NewMsgPop == 1)
                    {
                        this.ShowWindows();
                    }
                    else if(Config.UserSetting.NewMsgTip == 1)
                    {
                        WinAPI.FlashWindow(this.Handle, true);
                    }
                }
                if (Config.UserSetting.NewWaitRemind == 1 && Others.Count > 0)
                {
                    if (Config.UserSetting.NewWaitSound == 1)
                    {
                        SoundFile = Config.GetSoundFile(RemindKind.NewWait);
                        if (File.Exists(SoundFile))
                        {
                            SoundPlayer.PlaySoundFile(SoundFile);
                        }
                    }
                    if (Config.UserSetting.NewWaitPop == 1)
                    {
                        this.ShowWindows();
                    }
                    else if(Config.UserSetting.NewWaitTip == 1)
                    {
                        WinAPI.FlashWindow(this.Handle, true);
                    }
                }
                if (Config.UserSetting.NewVisitorRemind == 1 && LeaveItems.Count > 0)
                {
                    if (Config.UserSetting.NewVisitorSound == 1)
                    {
                        SoundFile = Config.GetSoundFile(RemindKind.NewVisitor);
                        if (File.Exists(SoundFile))
                        {
                            SoundPlayer.PlaySoundFile(SoundFile);
                        }
                    }
                    if (Config.UserSetting.NewVisitorPop == 1)
                    {
                        this.ShowWindows();
                    }
                    else if (Config.UserSetting.NewVisitorTip == 1)
                    {
                        WinAPI.FlashWindow(this.Handle, true);
                    }
                }
                
                #endregion

                // Tag is set to 1 only for waiting, reply or other items, and only while
                // IsFormOpening() returns false. Leave items alone never change it.
                if ((WaitItems.Count > 0 || ReplyItems.Count > 0 || Others.Count > 0) && !IsFormOpening())
                {
                    notifyIcon.Tag = 1;
                }

                // When the form is visible this flash happens regardless of the user's Tip
                // settings. Leave items are again excluded.
                if (this.Visible && (WaitItems.Count >0 ||ReplyItems.Count >0 || Others.Count > 0))
                {
                    WinAPI.FlashWindow(this.Handle, true);
                }

            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed, so alerts already issued before a failure
                // remain in effect.
                LogHelper.Log("NewMessageList:" + ex.ToString());
            }
        }

        /// <summary>
        /// This reply-only variant has no empty-list early return and makes no noticeMultiSession
        /// call. It sets Tag and does the visible-form flash only inside the Remind-and-count
        /// block, without checking IsFormOpening.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ConfigMessage(List<string> ReplyItems)
        {
            try
            {
                // 其它新消息提醒
                StringBuilder strRemind = new StringBuilder();
                
                if (Config.UserSetting.NewMsgRemind == 1 && ReplyItems.Count > 0 && Config.UserSetting.NewMsgTip == 1)
                {
                    strRemind.Append(string.Format(LanguageManager.GetLangByKey(LangModule.Common, "NewMsgTip"), ReplyItems.Count) + ";");
                }
                if (strRemind.Length > 0)

                {
                    int timeout = 1000;
                    string title = Core.Utils.Config.AppTitle;
                    notifyIcon.ShowBalloonTip(timeout, title, strRemind.ToString(), ToolTipIcon.Info);
                }

                #region 播放提示音，闪烁图标

                string SoundFile = string.Empty;
                if (Config.UserSetting.NewMsgRemind == 1 && ReplyItems.Count > 0)
                {
                    if (Config.UserSetting.NewMsgSound == 1)
                    {
                        SoundFile = Config.GetSoundFile(RemindKind.NewMsg);
                        if (File.Exists(SoundFile))
                        {
                            SoundPlayer.PlaySoundFile(SoundFile);
                        }
                    }
                    if (Config.UserSetting.NewMsgPop == 1)
                    {
                        this.ShowWindows();
                    }
                    else if (Config.UserSetting.NewMsgTip == 1)
                    {
                        WinAPI.FlashWindow(this.Handle, true);
                    }
                    // Tag is set whenever NewMsgRemind is 1 and replies exist, even when neither
                    // Sound, Pop nor Tip is enabled.
                    notifyIcon.Tag = 1;
                    if (this.Visible)
                    {
                        WinAPI.FlashWindow(this.Handle, true);
                    }
                }
                #endregion
            }
            catch (Exception ex)
            {
                LogHelper.Log("NewMessageList:" + ex.ToString());
            }
        }


        #region 提醒窗口
        /// <summary>
        /// The guards run in order: auto-login must be on, the ambient object must exist and not be
        /// disposed, and UnreadMsgTip must be 1. The setting is read before the first guard, but
        /// its value is only used by the last one.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateUnreadMessage()
        {
            try
            {
                bool bUnreadMsgTip = (Config.UserSetting.UnreadMsgTip == 1) ? true : false;
                if (!NetSetting.AutoLogin)
                {
                    return;
                }
                if (ambient ==null || ambient.IsDisposed)
                {
                    return;
                }

                if (!bUnreadMsgTip)
                {
                    return;
                }
                // HotActiveSession(null) is queued to the UI thread asynchronously, so this method
                // returns before the session is refreshed.
                SetMsgTips(() => HotActiveSession(null));
                
            }
            catch(Exception ex)
            { 
                LogHelper.Log(string.Concat( "UpdateUnreadMessage:" , ex.ToString() ));
            }
        }

        // 窗口显示到前面
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool SetForegroundWindow()
        {
            // The first loop finds the first screen whose bounds contain the form's top-left
            // corner, with both edges inclusive. For example, a form at (-5, 10) on a single
            // screen starting at (0, 0) matches no screen, and the method returns false without
            // polling.
            int i = 0;
            bool bOk = false;
            int cnt = Screen.AllScreens.Length;
            while (i < cnt )
            {
                bool bHas = this.Location.X >= Screen.AllScreens[i].Bounds.X && this.Location.Y >= Screen.AllScreens[i].Bounds.Y
                    && this.Location.X <= (Screen.AllScreens[i].Bounds.X + Screen.AllScreens[i].Bounds.Width)
                    && this.Location.Y <= (Screen.AllScreens[i].Bounds.Y + Screen.AllScreens[i].Bounds.Height);

                if (bHas)
                {
                    break;
                }
                i++;
            }
            
            if (i >= cnt)
            {
                return bOk;
            }
            

            // This initial value is overwritten on the first pass of the loop below.
            IntPtr hwnd =WinAPI.GetActiveWindow();

            int num = 0;
            // The loop polls the active window up to 10 times with a 100 ms sleep between misses,
            // blocking the calling thread for about one second at most. If the form is already
            // active on the first check, it returns true without sleeping.
            do{
                hwnd = WinAPI.GetActiveWindow();
                if (hwnd == this.Handle)
                {
                    bOk = true;
                }
                else
                {
                    Thread.Sleep(100);
                    num ++;
                }
            } while (!bOk && num < 10);
            return bOk;
        }

        // 任务栏是否支持闪的提示
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool taskBarHasFlash(Form frm)
        {
            // With one screen, the result is true whenever the form's top-left corner lies on it.
            // With several screens, the result is true only if the containing screen's WorkingArea
            // equals the primary screen's Bounds. A form on no screen yields false.
            bool flash = false;
            Screen[] screens = Screen.AllScreens;

            bool bHas = false;
            int i=0;
            for (i = 0; i < screens.Length; i++)
            {
                bHas = frm.Location.X >= Screen.AllScreens[i].Bounds.X && frm.Location.Y >= Screen.AllScreens[i].Bounds.Y
                    && frm.Location.X <= (Screen.AllScreens[i].Bounds.X + Screen.AllScreens[i].Bounds.Width)
                    && frm.Location.Y <= (Screen.AllScreens[i].Bounds.Y + Screen.AllScreens[i].Bounds.Height);

                if (bHas)
                {
                    if (screens.Length > 1 )
                    {
                        if (Screen.AllScreens[i].WorkingArea == Screen.PrimaryScreen.Bounds )
                        {
                            flash = true;
                        }
                        break;
                    }
                    else
                    {
                        flash = true;
                        break;
                    }
                    
                }
            }

            
            return flash;
        }

        //显示提示窗体
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowWindows()
        {
            // The flash decision uses the form's location before the minimized state is restored
            // below.
            bool bTip = taskBarHasFlash(this);
            try
            {
                if (this.WindowState == FormWindowState.Minimized)
                {
                    this.WindowState = FormWindowState.Normal;
                }
                // The target window is looked up by a title made of AccountID followed by
                // OperatorName. A zero handle means no match, and the foreground call is skipped.
                // Exceptions in this block are ignored.
                int hwnd = WinAPI.FindWindow(null, Config.AccountID + Config.OperatorName);
                if (hwnd != 0)
                {
                    WinAPI.SetForegroundWindow(hwnd);
                }
            }
            catch { }
            // If the form is still not active after polling, one of two fallbacks runs. When
            // taskBarHasFlash returned false, toggling TopMost on and then off raises the form in
            // the z-order without leaving it pinned. Otherwise the taskbar entry is flashed.
            if (!SetForegroundWindow())
            {
                if (!bTip)
                {
                    this.TopMost = true;
                    this.TopMost = false;
                }
                else
                {
                    WinAPI.FlashWindow(this.Handle, true);
                }
            }
        }


        #endregion 弹出窗口

        // 隐藏提示窗体
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CloseNoticeForm()
        {
            // Hiding the notice is done entirely by refreshing the home page's active listeners
            // with this form.
            UpdateHomePageActiveListeners(this);
        }

        #region 新消息处理
        // 收到新消息界面提醒处理
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetMsgTips(Action action)
        {
            // BeginInvoke does not wait, so callers continue immediately while the action runs
            // later on the UI thread.
            this.BeginInvoke(action);
        }


        /// <summary>
        /// The message body is deserialized as a block status, and a null result ends the handler.
        /// The cache row matched by "{column}='{clientId}'" gets bActive and iStatus, with iStatus
        /// taken from iBlockedType.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ClientBlockNew(MessageItem item , SessionItem session)
        {
            try
            {
                BlockStatusMsg block = JsonConvert.DeserializeObject<BlockStatusMsg>(item.body.ToString());
                if (block == null)
                {
                    return;
                }
                SessionCacheManager.UpdateCacheModel<SessionItem>(new Dictionary<string, object>
                {
                    { "bActive",block.bActive },
                    {"iStatus" ,block.iBlockedType }
                },  string.Format("{0}='{1}'", ModelConst.CLIENTID,session.clientId));
                // Invoke blocks until the UI thread runs the lambda. The in-memory session object
                // is only changed when IsActiveLine() is true, so it can differ from the cache
                // when that check fails.
                this.Invoke(new Action(() => {
                    if (!IsActiveLine())
                    {
                        return;
                    }
                    session.bActive = block.bActive;
                    session.iStatus = block.iBlockedType;
                }));

            }
            catch (Exception ex)
            {
                LogHelper.Log("ClientBlockNew:" + ex.ToString());
            }
        }

        // 收到消息发送回执
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ClientMessageAckRecvHandler(string clientmsgid, int command , SessionItem session)
        {
            // The cache write is marshalled synchronously to the UI thread, and the handler waits
            // for it.
            try
            {
                this.Invoke(new Action(() =>
                {
                    // iResend becomes 2 when the command is ClientMessageAck and 0 for any other
                    // command. Only the cached message whose client message id equals clientmsgid
                    // is updated.
                    int state = command == (int)Command.ClientMessageAck ? 2 : 0;
                    MessageCacheManager.UpdateCacheModel<MessageItem>(new Dictionary<string, object>
                    {
                        { "iResend",state }
                    }, string.Format("{0}='{1}'", ModelConst.CLIENTMSGID, clientmsgid));
                }));
               
            }
            catch (Exception ex)
            {
                LogHelper.Log("ClientMessageAckRecvHandler:" + ex.ToString());
            }
        }
        #endregion

        // 收到客户端消息
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ClientMessageRecvHandler(MessageItem message)
        {
            try
            {
                // The body is parsed as JSON and its sender id is read as an int. Only messages
                // whose sender is the logged-in operator continue. A parse or conversion failure
                // is caught and logged below.
                bool bOperator = ((int)JToken.Parse(message.body)[Protocols.PARAM_SENDERID] == Config.OperatorID);
                if (!bOperator)
                {
                    return;
                }

                TransferItem transferItem = new TransferItem();
                transferItem.clientMsgId = message.clientMsgId;
                // The session is looked up by the message's client id. Without a matching session,
                // nothing is stored.
                SessionItem session = SessionCacheManager.GetCacheModel<SessionItem>(String.Format("{0}='{1}'", ModelConst.CLIENTID,message.clientId), "");
                if (session == null)
                {
                    return;
                }
                else
                {
                    transferItem.businessName = session.businessName;
                }

                transferItem.sender = message.sender;
                // The sender name is the operator name, or empty when it is null, with
                // DEFAULTCHATTER appended.
                transferItem.senderName = Config.OperatorName == default(string) ? string.Empty : Config.OperatorName;
                transferItem.senderName += Core.Utils.Globals.DEFAULTCHATTER;
                transferItem.type = message.type;
                transferItem.time = message.time;
                transferItem.body = message.body.ToString();
                transferItem.direction = message.direction;
                // The assembled transfer record goes into the session cache. It carries the
                // message's id, sender, type, time, body and direction, plus the session's
                // business name.
                SessionCacheManager.AddCacheModel(transferItem);
            }
            catch (Exception ex)
            {
                LogHelper.Log("ClientMessageRecvHandler:" + ex.ToString());
            }
        }
    }
}
