/*
 * Turns chat messages into short preview text by message type, sends knowledge-base answers for a
 * question to the HTML UI, and alerts the operator about new chats, messages, waiting items and
 * visitors. Type codes map to fixed resource strings. Types 9 and 10 read an "amount" field from
 * JSON in the message, and other types pass the message through with "<br/>" replaced and trimmed.
 * LoadAutoAnswers queries KnowledgeData and runs ClearAutoAnswers or ShowAutoAnswers through
 * JsUtil.Run. ShowNewItemsRemind builds a balloon tip, removes IDs already counted in an earlier
 * category, then plays sounds, pops the chat list or flashes the window according to UserSetting
 * flags.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Net.HtmlUI;
using WCClient.Code.Common;
using UserSetting = WCClient.Code.Config.UserSetting;
using WCClient.Code.Models;
using WCClient.Code.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Linq;
using WCClient.Code;
using System.Web;

namespace WCClient.Forms
{
    public partial class frmMain : Formium
    {

        /// <summary>
        /// 根据消息类型取得消息的显示文本
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        string GetMessageDisplayText(MessageItem msg)
        {
            try
            {
                // The text starts as the raw message, and every listed case except 9 and 10
                // overwrites it outright. Only the default case and a non-object JSON payload keep
                // the message text.
                string text = msg.Message;
                // Type 15 reuses type 6's text, and types 16 and 17 share one string. Unlisted
                // codes such as 12 or 0 fall to the default branch.
                switch (msg.MessageType)
                {
                    case 1:
                        text = ResourceText.MessageType1;
                        break;
                    case 2:
                        text = ResourceText.MessageType2;
                        break;
                    case 3:
                        text = ResourceText.MessageType3;
                        break;
                    case 4:
                        text = ResourceText.MessageType4;
                        break;
                    case 5:
                        text = ResourceText.MessageType5;
                        break;
                    case 6:
                        text = ResourceText.MessageType6;
                        break;
                    case 7:
                        text = ResourceText.MessageType7;
                        break;
                    case 8:
                        text = ResourceText.MessageType8;
                        break;
                    case 9:
                        // HTML-decoding first lets entity-escaped quotes such as &quot; parse as
                        // JSON. Text that is not JSON throws, and the method returns an empty
                        // string. JSON that is not an object leaves the raw message as the text.
                        JObject amountJson = JsonConvert.DeserializeObject(HttpUtility.HtmlDecode(msg.Message)) as JObject;
                        if (amountJson != null)
                        {
                            // Both directions produce the same text: the amount is converted to
                            // decimal and formatted with "{0}", so {"amount":"12.50"} gives
                            // "12.50". A missing "amount" key makes ToString throw, and the method
                            // returns an empty string.
                            if (msg.Direction == 2)
                            {
                                text = string.Format("{0}", Convert.ToDecimal(amountJson["amount"].ToString()));
                            }
                            else
                            {
                                text = string.Format("{0}", Convert.ToDecimal(amountJson["amount"].ToString()));
                            }
                        }
                        break;
                    case 10:
                        // Type 10 parses the same way but keeps the amount token's text without
                        // decimal conversion, so a numeric 12.5 shows as "12.5". A missing key
                        // again ends in the catch.
                        JObject json = JsonConvert.DeserializeObject(HttpUtility.HtmlDecode(msg.Message)) as JObject;
                        if (json != null)
                        {
                            text = string.Format("{0}", json["amount"].ToString());
                        }
                        break;
                    case 11:
                        text = ResourceText.MessageType11;
                        break;
                    case 13:
                        text = ResourceText.MessageType13;
                        break;
                    case 14:
                        text = ResourceText.MessageType14;
                        break;
                    case 15:
                        text = ResourceText.MessageType6;
                        break;
                    case 16:
                    case 17:
                        text = ResourceText.MessageType16;
                        break;
                    default:
                        // Each "<br/>" becomes the type-14 resource text before trimming. A null
                        // Message throws here and yields an empty string.
                        text = msg.Message.Replace("<br/>", ResourceText.MessageType14);
                        text = text.Trim();
                        break;
                }
                return text;
            }
            catch (Exception ex)
            {
                // Failures are logged and turned into an empty string instead of propagating to
                // the caller.
                LogHelper.Log("李明监听到新的会话-考虑监听到新的会话任务被暂停:" + ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// 根据消息类型取得文本的显示内容
        /// </summary>
        /// <param name="text"></param>
        /// <param name="messageType"></param>
        /// <returns></returns>
        string GetMessageText(string text, int messageType)
        {
            try
            {
                // Same mapping as GetMessageDisplayText, but it works on a bare string and type
                // code and has no cases 9 or 10. Those types fall to the default branch, and their
                // text passes through with only "<br/>" replaced and trimming applied.
                switch (messageType)
                {
                    case 1:
                        text = ResourceText.MessageType1;
                        break;
                    case 2:
                        text = ResourceText.MessageType2;
                        break;
                    case 3:
                        text = ResourceText.MessageType3;
                        break;
                    case 4:
                        text = ResourceText.MessageType4;
                        break;
                    case 5:
                        text = ResourceText.MessageType5;
                        break;
                    case 6:
                        text = ResourceText.MessageType6;
                        break;
                    case 7:
                        text = ResourceText.MessageType7;
                        break;
                    case 8:
                        text = ResourceText.MessageType8;
                        break;
                    case 11:
                        text = ResourceText.MessageType11;
                        break;
                    case 13:
                        text = ResourceText.MessageType13;
                        break;
                    case 14:
                        text = ResourceText.MessageType14;
                        break;
                    case 15:
                        text = ResourceText.MessageType6;
                        break;
                    case 16:
                    case 17:
                        text = ResourceText.MessageType16;
                        break;
                    default:
                        // The incoming text is used only in this branch. A null text throws, is
                        // logged, and returns an empty string.
                        text = text.Replace("<br/>", ResourceText.MessageType14);
                        text = text.Trim();
                        break;
                }
                return text;
            }
            catch (Exception ex)
            {
                LogHelper.Log("李明监听到新的会话-考虑监听到新的会话任务被暂停:" + ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// 加载问题对应的自动回答
        /// </summary>
        /// <param name="question"></param>
        void LoadAutoAnswers(string question)
        {
            try
            {
                // A null or empty question returns without calling the UI, so any answers already
                // shown stay in place.
                if (string.IsNullOrEmpty(question))
                {
                    return;
                }
                var jdata = new JObject();
                var listQuestionAnswerItem = new KnowledgeData().GetAnswers(question);
                if (listQuestionAnswerItem == null || listQuestionAnswerItem.Count == 0)
                {
                    // With no matching answers the answer panel is cleared through JsUtil.Run on
                    // this form, so answers for an earlier question do not linger.
                    JsUtil.Run(this, new Action(ClearAutoAnswers));
                    return;
                }
                // The answer list is serialized to a JSON string first and passed under
                // "AutoAnswerRules", so the page receives JSON text nested inside the JSON object.
                JsonHelper.Set(jdata, "AutoAnswerRules", JsonConvert.SerializeObject(listQuestionAnswerItem));
                JsUtil.Run(this, new Action(() => ShowAutoAnswers(jdata)));
            }
            catch (Exception ex)
            {
                LogHelper.Log("monitorNewCustomerQuestion-监听到新的会话-初始化客户数据失败:" + ex);
            }
        }

        /// <summary>
        /// Removes every ID found in newChatList from each non-null optional list, changing those
        /// lists in place. List.Remove drops only the first match, so a target holding an ID twice
        /// keeps one copy. For example, chat [a,b] and msg [a,c] leave msg as [c].
        /// </summary>
        private void RemoveDuplicates(List<string> newChatList, List<string> newMsgList = null, List<string> newVisitorList = null, List<string> newWaitList = null)
        {
            if (newChatList == null || newChatList.Count == 0)
                return;

            foreach (string item in newChatList)
            {
                if (newMsgList != null && newMsgList.Contains(item))
                {
                    newMsgList.Remove(item);
                }
                if (newVisitorList != null && newVisitorList.Contains(item))
                {
                    newVisitorList.Remove(item);
                }
                if (newWaitList != null && newWaitList.Contains(item))
                {
                    newWaitList.Remove(item);
                }
            }
        }

        /// <summary>
        /// 有多个清单中，新客户时对应清单会清除，清除的清单小红点或托盘中跳动，反复问题
        /// </summary>
        /// <param name="newChatList"></param>
        /// <param name="newMsgList"></param>
        /// <param name="newVisitorList"></param>
        /// <param name="newWaitList"></param>
        void ShowNewItemsRemind(List<string> newChatList, List<string> newMsgList, List<string> newVisitorList, List<string> newWaitList)
        {

            try
            {
                // All four lists must be non-null. A null list throws here and is caught and
                // logged below.
                if (newChatList.Count == 0 && newMsgList.Count == 0 && newVisitorList.Count == 0 && newWaitList.Count == 0)
                {
                    //这时程序也有可能会跳出发现新的客户或消息，但已经被其它地方清除了，避免程序跳出空白的提示窗口，直接退出
                    return;
                }
                var tipText = new StringBuilder();
                // The removal happens only when this branch runs, that is, when the remind and tip
                // settings are both on. Chat IDs are then removed from the other lists, so later
                // lines count only unreported items. For example, chat [a] and msg [a,b] give a
                // chat count of 1 and a message count of 1.
                if (UserSetting.NewChatRemind == 1 && newChatList.Count > 0 && UserSetting.NewChatTip == 1)
                {
                    tipText.Append(string.Format("发现新客户:{0}个", newChatList.Count) + Environment.NewLine);
                    RemoveDuplicates(newChatList, newMsgList, newWaitList, newVisitorList);
                }
                if (UserSetting.NewMsgRemind == 1 && newMsgList.Count > 0 && UserSetting.NewMsgTip == 1)
                {
                    tipText.Append(string.Format("发现新消息:{0}个", newMsgList.Count) + Environment.NewLine);
                    // Message IDs are then removed from the wait and visitor lists, and in the
                    // next branch wait IDs are removed from visitors. The visitor count therefore
                    // excludes IDs already reported in an earlier category.
                    RemoveDuplicates(newMsgList, newWaitList, newVisitorList);
                }
                if (UserSetting.NewWaitRemind == 1 && newWaitList.Count > 0 && UserSetting.NewWaitTip == 1)
                {
                    tipText.Append(string.Format("发现新待回复:{0}个", newWaitList.Count) + Environment.NewLine);
                    RemoveDuplicates(newWaitList, newVisitorList, null);
                }
                if (UserSetting.NewVisitorRemind == 1 && newVisitorList.Count > 0 && UserSetting.NewVisitorTip == 1)
                {
                    tipText.Append(string.Format("发现新访客:{0}个", newVisitorList.Count) + Environment.NewLine);
                }
                // The balloon appears only if at least one category added a line. 1000 is the
                // timeout in milliseconds passed to ShowBalloonTip.
                if (tipText.Length > 0)
                {
                    int nTime = 1000;
                    string sTitle = WCClient.Code.Global.AppName.AppTitle;
                    this.notifyIcon1.ShowBalloonTip(nTime, sTitle, tipText.ToString(), ToolTipIcon.Info);
                }
                string soundFilePath = string.Empty;
                // This second pass sees the lists after removal, so a category emptied by
                // deduplication plays no sound and neither pops nor flashes. Unlike the balloon,
                // sound and pop do not require the Tip setting.
                if (UserSetting.NewChatRemind == 1 && newChatList.Count > 0)
                {
                    // The sound plays only if the configured file exists, so a missing file is
                    // skipped silently.
                    if (UserSetting.NewChatSound == 1)
                    {
                        soundFilePath = Config.GetSoundFile(RemindKind.NewChat);
                        if (File.Exists(soundFilePath))
                        {
                            SoundPlayer.PlaySoundFile(soundFilePath);
                        }
                    }
                    // Popping the chat list takes precedence. The window flashes only when pop is
                    // off and the tip setting is on.
                    if (UserSetting.NewChatPop == 1)
                    {
                        ShowChatList();
                    }
                    else if (UserSetting.NewChatTip == 1)
                    {
                        WinAPI.FlashWindow(this.Handle, true);
                    }
                }
                if (UserSetting.NewMsgRemind == 1 && newMsgList.Count > 0)
                {
                    if (UserSetting.NewMsgSound == 1)
                    {
                        soundFilePath = Config.GetSoundFile(RemindKind.NewMsg);
                        if (File.Exists(soundFilePath))
                        {
                            SoundPlayer.PlaySoundFile(soundFilePath);
                        }
                    }
                    // Messages follow the same order as new chats: sound first, then pop or flash.
                    if (UserSetting.NewMsgPop == 1)
                    {
                        ShowChatList();
                    }
                    else if (UserSetting.NewMsgTip == 1)
                    {
                        WinAPI.FlashWindow(this.Handle, true);
                    }
                }

                if (UserSetting.NewWaitRemind == 1 && newWaitList.Count > 0)
                {
                    if (UserSetting.NewWaitSound == 1)
                    {
                        soundFilePath = Config.GetSoundFile(RemindKind.NewWait);
                        if (File.Exists(soundFilePath))
                        {
                            SoundPlayer.PlaySoundFile(soundFilePath);
                        }
                    }
                    // Waiting items use their own pop and tip flags, so each category can pop the
                    // chat list independently within one call.
                    if (UserSetting.NewWaitPop == 1)
                    {
                        ShowChatList();
                    }
                    else if (UserSetting.NewWaitTip == 1)
                    {
                        WinAPI.FlashWindow(this.Handle, true);
                    }
                }
                if (UserSetting.NewVisitorRemind == 1 && newVisitorList.Count > 0)
                {
                    if (UserSetting.NewVisitorSound == 1)
                    {
                        soundFilePath = Config.GetSoundFile(RemindKind.NewVisitor);
                        if (File.Exists(soundFilePath))
                        {
                            SoundPlayer.PlaySoundFile(soundFilePath);
                        }
                    }
                    // Visitors are handled like the other categories, but they do not count toward
                    // the tray tag or the final flash below.
                    if (UserSetting.NewVisitorPop == 1)
                    {
                        ShowChatList();
                    }
                    else if (UserSetting.NewVisitorTip == 1)
                    {
                        WinAPI.FlashWindow(this.Handle, true);
                    }
                }
                // The tray icon's Tag is set to 1 only for chats, messages or waits, and only when
                // NotHide() returns false. Visitors alone never set it.
                if ((newChatList.Count > 0 || newMsgList.Count > 0 || newWaitList.Count > 0) && NotHide() == false)
                {
                    notifyIcon1.Tag = 1;
                }
                // A visible form flashes for these three categories regardless of settings, so it
                // can flash again after a flash above.
                if (this.Visible && ((newChatList.Count > 0 || newMsgList.Count > 0) || newWaitList.Count > 0))
                {
                    WinAPI.FlashWindow(this.Handle, true);
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a null list or a sound playback error, is logged, and the
                // remaining alerts for this call are skipped.
                LogHelper.Log("发现新客户:" + ex.ToString());
            }

        }
    }
}
