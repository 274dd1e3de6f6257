/*
 * Handles four jobs for the main form. After a data sync it pushes a formatted server timestamp to
 * the page script, then re-checks the login off the UI thread and applies the synced settings back
 * on it. It turns a message, or raw content plus a type code, into short display text, and sends
 * knowledge-base answers for a keyword to the page's parseKnowledge script. It also raises tray
 * balloons, sounds, window activation and flashing for new chats, messages, waits and visitors. In
 * that last path, RemoveFromLists removes ids already reported in an earlier category from the
 * later lists. Each method catches and logs its own exceptions instead of throwing them.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using System.Windows.Forms;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.Data;
using WCClient.Code.Models;

namespace WCClient.Forms
{
    public partial class frmMain : Net.HtmlUI.Formium
    {
        /// <summary>
        /// 同步数据成功
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnSynchDataSuccess(object sender, SynchDataSuccessEventArgs e)
        {
            try
            {
                JObject jdata = new JObject();
                // A null payload returns before anything reaches the page, so the displayed
                // timestamp stays as it was.
                bool nodata = e.data == null;
                if (nodata)
                {
                    return;
                }
                DummySynchData data = (DummySynchData)e.data;
                //获取最新的时间戳
                jdata["timestamp"] = new DateTime(SynchData.ServerTicks).ToString((string)GetLocalizedString(3340));
                // The timestamp is pushed even when the payload turns out to be empty; the second
                // argument is always an empty JSON array here.
                ExecuteScript("pasteSynchData", jdata.ToString(Formatting.None), "[]");
                // An empty sync stops here, so the login check and the settings refresh below run
                // only when data actually arrived.
                if (data.NoData)
                {
                    return;
                }
                // Action.BeginInvoke runs the delegate on a thread-pool thread, so VerifyLogin
                // does not block the UI. The surrounding catch only covers code up to this call,
                // because the delegate body runs later on another thread.
                new Action(delegate ()
                {
                    VerifyLogin(10, true);
                    // Control access must happen on the UI thread, so the label update and the
                    // settings apply are posted back with the form's BeginInvoke.
                    this.BeginInvoke(new Action(delegate ()
                    {
                        // The raw tick count is stored on the label's Tag before
                        // DataSettingChanged runs.
                        lblServerTime.Tag = SynchData.ServerTicks;
                        data.DataSettingChanged();
                    }));
                }).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.Log("类:frmMain,事件:OnSynchDataSuccess." + ex.ToString());
            }
        }

        /// <summary>
        /// 解析消息内容成字符串
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string BuildMessageText(MessageItem msg)
        {
            try
            {
                // Unmapped codes start from the raw content. Most known codes replace it with a
                // fixed localized caption, so the stored content is never shown for them.
                string msgContent = msg.Content;
                // Several codes share captions: 15 reuses the code 6 text, and 16 and 17 both use
                // the code 16 text.
                if (msg.MsgCode == 1)
                {
                    msgContent = ClientInfoProvider.MainForm_MsgCode1;
                }
                else if (msg.MsgCode == 2)
                {
                    msgContent = ClientInfoProvider.MainForm_MsgCode2;
                }
                else if (msg.MsgCode == 4)
                {
                    msgContent = ClientInfoProvider.MainForm_MsgCode4;
                }
                else if (msg.MsgCode == 5)
                {
                    msgContent = ClientInfoProvider.MainForm_Voice;
                }
                else if (msg.MsgCode == 3)
                {
                    msgContent = ClientInfoProvider.MainForm_Image;
                }
                else if (msg.MsgCode == 6)
                {
                    msgContent = ClientInfoProvider.MainForm_MsgCode6;
                }
                else if (msg.MsgCode == 7)
                {
                    msgContent = ClientInfoProvider.MainForm_Card;
                }
                else if (msg.MsgCode == 8)
                {
                    msgContent = ClientInfoProvider.MainForm_MsgCode8;
                }
                else if (msg.MsgCode == 11)
                {
                    msgContent = ClientInfoProvider.MainForm_Location;
                }
                else if (msg.MsgCode == 9)
                {
                    // Code 9 content is parsed as JSON. If parsing yields anything but an object,
                    // msgContent keeps the raw content.
                    JObject o = msg.Content.ToJson() as JObject;
                    if (o != null)
                    {
                        // SendType 2 picks a different localized prefix. Both branches keep only
                        // the file-name part of the JSON value, so a full path shows just its last
                        // segment.
                        if (msg.SendType == 2)
                        {
                            msgContent = (string)GetLocalizedString(22124) + Path.GetFileName((string)o[(string)GetLocalizedString(22142)]);
                        }
                        else
                        {
                            msgContent = (string)GetLocalizedString(22162) + Path.GetFileName((string)o[(string)GetLocalizedString(22142)]);
                        }
                    }
                }
                else if (msg.MsgCode == 10)
                {
                    JObject o = msg.Content.ToJson() as JObject;
                    if (o != null)
                    {
                        // Code 10 appends the same JSON value as code 9, but without stripping a
                        // directory part.
                        msgContent = (string)GetLocalizedString(22182) + (string)o[(string)GetLocalizedString(22142)];
                    }
                }
                else if (msg.MsgCode == 14)
                {
                    msgContent = ClientInfoProvider.MainForm_MsgCode14;
                }
                else if (msg.MsgCode == 15)
                {
                    msgContent = ClientInfoProvider.MainForm_MsgCode6;
                }
                else if (msg.MsgCode == 16)
                {
                    msgContent = ClientInfoProvider.MainForm_MsgCode16;
                }
                else if (msg.MsgCode == 17)
                {
                    msgContent = ClientInfoProvider.MainForm_MsgCode16;
                }
                else
                {
                    // Other codes replace a localized token with the code 14 caption, then
                    // HTML-decode the text; for example "&lt;b&gt;" becomes "<b>".
                    msgContent = msg.Content.Replace((string)GetLocalizedString(22208), ClientInfoProvider.MainForm_MsgCode14);
                    msgContent = HttpUtility.HtmlDecode(msgContent);
                }
                return msgContent;
            }
            catch (Exception ex)
            {
                // Any failure, such as null content reaching the default branch, is logged and
                // yields an empty string rather than an exception.
                LogHelper.Log("类：frmMain,事件：ResolveMsgText" + ex.ToString());
                return string.Empty;
            }
        }

        /// <summary>
        /// 解析消息内容,生成简要字符串
        /// </summary>
        /// <param name="content"></param>
        /// <param name="mt"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string ResolveMessageValue(string content, int mt)
        {
            try
            {
                // Uses the same code-to-caption table as BuildMessageText, except that codes 9 and
                // 10 have no case here. Those codes fall through to the token replacement and HTML
                // decoding below.
                if (mt == 1)
                {
                    content = ClientInfoProvider.MainForm_MsgCode1;
                }
                else if (mt == 2)
                {
                    content = ClientInfoProvider.MainForm_MsgCode2;
                }
                else if (mt == 4)
                {
                    content = ClientInfoProvider.MainForm_MsgCode4;
                }
                else if (mt == 5)
                {
                    content = ClientInfoProvider.MainForm_Voice;
                }
                else if (mt == 3)
                {
                    content = ClientInfoProvider.MainForm_Image;
                }
                else if (mt == 6)
                {
                    content = ClientInfoProvider.MainForm_MsgCode6;
                }
                else if (mt == 7)
                {
                    content = ClientInfoProvider.MainForm_Card;
                }
                else if (mt == 8)
                {
                    content = ClientInfoProvider.MainForm_MsgCode8;
                }
                else if (mt == 11)
                {
                    content = ClientInfoProvider.MainForm_Location;
                }
                else if (mt == 14)
                {
                    content = ClientInfoProvider.MainForm_MsgCode14;
                }
                else if (mt == 15)
                {
                    content = ClientInfoProvider.MainForm_MsgCode6;
                }
                else if (mt == 16)
                {
                    content = ClientInfoProvider.MainForm_MsgCode16;
                }
                else if (mt == 17)
                {
                    content = ClientInfoProvider.MainForm_MsgCode16;
                }
                else
                {
                    // A null content with an unmapped code throws here, and the catch then returns
                    // an empty string.
                    content = content.Replace((string)GetLocalizedString(22208), ClientInfoProvider.MainForm_MsgCode14);
                    content = HttpUtility.HtmlDecode(content);
                }
                return content;
            }
            catch (Exception ex)
            {
                LogHelper.Log("类：frmMain,事件：ResolveMsgText" + ex.ToString());
                return string.Empty;
            }
        }

        /// <summary>
        /// 解析知识
        /// </summary>
        /// <param name="keyword"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void LoadKnowledgeAnswers(string keyword)
        {
            try
            {
                // A null or empty keyword returns without calling parseKnowledge, so the page
                // keeps whatever answers it last showed.
                if (string.IsNullOrEmpty(keyword))
                {
                    return;
                }
                JObject jdata = new JObject();
                // The lookup runs on the calling thread; only the script calls below go through
                // SafeInvoke.
                List<WCClient.Code.Models.QuestionAnswerItem> result = new Code.Data.KnowledgeData().GetAnswers(keyword);
                if(result != null && result.Count > 0)
                {
                    // The answer list is serialized under the "knws" key of the object passed to
                    // the script.
                    jdata["knws"] = JToken.FromObject(result);
                    this.SafeInvoke(new Action(delegate() {
                        // This call passes the JObject itself, while the no-result branch passes
                        // the literal string "{}".
                        ExecuteScript("parseKnowledge", jdata);
                    }));
                    // Returning here keeps the empty-result call below from overwriting the
                    // answers just sent.
                    return;
                }
                this.SafeInvoke(new Action(delegate()
                {
                    // When nothing matches, an empty object is still sent, which lets the page
                    // replace earlier results.
                    ExecuteScript("parseKnowledge", "{}");
                }));
            }
            catch(Exception ex)
            {
                LogHelper.Log("类：frmMain,事件：ResolveKnowledge." + ex.ToString());
            }
        }

        /// <summary>
        /// 消除x1,x2,...从列表
        /// </summary>
        /// <param name="eliminates"></param>
        /// <param name="lst1"></param>
        /// <param name="lst2"></param>
        /// <param name="lst3"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void RemoveFromLists(List<string> eliminates, List<string> lst1 = null, List<string> lst2 = null, List<string> lst3 = null)
        {
            // A null or empty removal list is a no-op, and any target list may be null.
            if (eliminates == null || eliminates.Count == 0)
                return;

            // Each pass removes only the first match in each target list. For example, eliminates
            // ["a"] against a target ["a","a"] leaves ["a"]. Passing the same list as both
            // eliminates and a target would change it during enumeration and throw.
            foreach (string item in eliminates)
            {
                if (lst1 != null && lst1.Contains(item))
                {
                    lst1.Remove(item);
                }
                if (lst2 != null && lst2.Contains(item))
                {
                    lst2.Remove(item);
                }
                if (lst3 != null && lst3.Contains(item))
                {
                    lst3.Remove(item);
                }
            }
        }

        /// <summary>
        /// 提示
        /// </summary>
        /// <param name="newchats"></param>
        /// <param name="newmsgs"></param>
        /// <param name="newvisitors"></param>
        /// <param name="newwaits"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ShowNewItemReminders(List<string> newchats, List<string> newmsgs, List<string> newvisitors, List<string> newwaits)
        {
            try
            {
                // All four lists must be non-null. If all are empty, nothing is shown, played or
                // flashed.
                if (newchats.Count == 0 && newmsgs.Count == 0 && newvisitors.Count == 0 && newwaits.Count == 0)
                {
                    return;
                }
                StringBuilder sb = new StringBuilder();
                // A balloon line needs both the Remind flag and the Tip flag of its category set
                // to 1.
                if(Config.UserSetting.NewChatRemind == 1 && newchats.Count > 0 && Config.UserSetting.NewChatTip == 1)
                {
                    // Each line is a localized count followed by a localized separator, so lines
                    // join directly in the StringBuilder.
                    sb.Append(string.Format(ClientInfoProvider.MainForm_ConversationCount,  newchats.Count) + (string)GetLocalizedString(22404));
                    // Ids counted as chats are removed from the message, wait and visitor lists,
                    // in place in the caller's lists. For example, chats ["a"] and messages
                    // ["a","b"] leave one message to report.
                    RemoveFromLists(newchats, newmsgs, newwaits, newvisitors);
                }
                if(Config.UserSetting.NewMsgRemind == 1 && newmsgs.Count > 0 && Config.UserSetting.NewMsgTip == 1)
                {
                    sb.Append(string.Format(ClientInfoProvider.MainForm_MessageCount, newmsgs.Count) + (string)GetLocalizedString(22404));
                    // The cascade keeps a fixed order: chats, then messages, then waits, then
                    // visitors. Each category removes its ids only from the ones after it.
                    RemoveFromLists(newmsgs, newwaits, newvisitors, null);
                }
                if(Config.UserSetting.NewWaitRemind == 1 && newwaits.Count > 0 && Config.UserSetting.NewWaitTip == 1)
                {
                    sb.Append(string.Format(ClientInfoProvider.MainForm_WaitCount, newwaits.Count) + (string)GetLocalizedString(22404));
                    // Removal happens only when a category's balloon line was added. With tips
                    // off, the later lists keep overlapping ids.
                    RemoveFromLists(newwaits, newvisitors, null, null);
                }
                if(Config.UserSetting.NewVisitorRemind == 1 && newvisitors.Count > 0 && Config.UserSetting.NewVisitorTip == 1)
                {
                    sb.Append(string.Format(ClientInfoProvider.MainForm_VisitorCount, newvisitors.Count) + (string)GetLocalizedString(22404));
                }
                if(sb.Length > 0)
                {
                    // The balloon uses a 1000 ms timeout and is shown once, with all line texts
                    // combined.
                    notifyIcon.ShowBalloonTip(1000, RuntimeContextProvider.AppTitle, sb.ToString(), ToolTipIcon.Info);
                }
                // Sound and window handling need only the Remind flag, not the Tip flag. The
                // counts tested here are the ones left after the removals above.
                string soundfile = string.Empty;
                if (Config.UserSetting.NewChatRemind == 1 && newchats.Count > 0)
                {
                    if (Config.UserSetting.NewChatSound == 1)
                    {
                        soundfile = Config.GetSoundFile(RemindKind.NewChat);
                        if (File.Exists(soundfile))
                        {
                            SoundPlayer.PlaySoundFile(soundfile);
                        }
                    }
                    // For each category, the Pop setting wins over flashing. Flashing is used only
                    // when Pop is off and Tip is on.
                    if (Config.UserSetting.NewChatPop == 1)
                    {
                        ActivateExistingWindow();
                    }
                    else if(Config.UserSetting.NewChatTip == 1)
                    {
                        WinAPI.FlashWindow(this.Handle, true);
                    }
                }
                // Several categories can fire in one call, each playing its own sound if the file
                // exists.
                if (Config.UserSetting.NewMsgRemind == 1 && newmsgs.Count > 0)
                {
                    if (Config.UserSetting.NewMsgSound == 1)
                    {
                        soundfile = Config.GetSoundFile(RemindKind.NewMsg);
                        if (File.Exists(soundfile))
                        {
                            SoundPlayer.PlaySoundFile(soundfile);
                        }
                    }
                    if (Config.UserSetting.NewMsgPop == 1)
                    {
                        ActivateExistingWindow();
                    }
                    else if(Config.UserSetting.NewMsgTip == 1)
                    {
                        WinAPI.FlashWindow(this.Handle, true);
                    }
                }
                // A missing sound file is skipped silently instead of raising an error.
                if (Config.UserSetting.NewWaitRemind == 1 && newwaits.Count > 0)
                {
                    if (Config.UserSetting.NewWaitSound == 1)
                    {
                        soundfile = Config.GetSoundFile(RemindKind.NewWait);
                        if (File.Exists(soundfile))
                        {
                            SoundPlayer.PlaySoundFile(soundfile);
                        }
                    }
                    if (Config.UserSetting.NewWaitPop == 1)
                    {
                        ActivateExistingWindow();
                    }
                    else if(Config.UserSetting.NewWaitTip == 1)
                    {
                        WinAPI.FlashWindow(this.Handle, true);
                    }
                }
                // Visitors get sound and activation like the others, but they do not take part in
                // the two checks that follow.
                if (Config.UserSetting.NewVisitorRemind == 1 && newvisitors.Count > 0)
                {
                    if (Config.UserSetting.NewVisitorSound == 1)
                    {
                        soundfile = Config.GetSoundFile(RemindKind.NewVisitor);
                        if (File.Exists(soundfile))
                        {
                            SoundPlayer.PlaySoundFile(soundfile);
                        }
                    }
                    if (Config.UserSetting.NewVisitorPop == 1)
                    {
                        ActivateExistingWindow();
                    }
                    else if (Config.UserSetting.NewVisitorTip == 1)
                    {
                        WinAPI.FlashWindow(this.Handle, true);
                    }
                }
                // The tray icon's Tag is set to 1 only when IsBrowsing is false and a chat,
                // message or wait is pending.
                if((newchats.Count > 0 || newmsgs.Count > 0 || newwaits.Count > 0) && !IsBrowsing)
                {
                    notifyIcon.Tag = 1;
                }
                // A visible window flashes for chats, messages or waits regardless of the Tip
                // settings, even if it already flashed above.
                if (this.Visible && (newchats.Count > 0 || newmsgs.Count > 0 || newwaits.Count > 0))
                {
                    WinAPI.FlashWindow(this.Handle, true);
                }
            }
            catch (Exception ex)
            {
                // Any exception, including a null list argument, is logged, and reminders already
                // raised stay in effect.
                LogHelper.Log("类：frmMain,事件日志：" + ex.ToString());
            }
        }
    }
}
