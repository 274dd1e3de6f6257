/*
 * Reacts to data synchronization results on the main form, turns message items into type labels,
 * shows stored answers for an identifier and prunes string lists. On a sync error it shuts the
 * client down, shows a modal dialog chosen by the error text, then exits. On success it passes the
 * server sync time to the page script and starts a background sync of sessions and messages unless
 * the data is flagged as empty. SubmitAnswers loads answers and runs the display on the form's
 * thread through Invoke, or saves the window bounds when there are no answers.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code;
using WCClient.Code.ApplicationService;
using WCClient.Code.Convert;
using WCClient.Code.Models;
using WCClient.Controls;
using WCClient.Resources.Properties;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Net.HtmlUI;
using WCClient.Code.Utils;
using WCClient.Code.Data;

namespace WCClient.Forms
{
    public partial class frmMain : Formium
    {
        private void OnSynchDataError(object sender, SynchDataErrorEventArgs e)

        {
            #region code

            try
            {
                // Once SysShutDown is set, later errors return here, so only the first error shows
                // a dialog and triggers shutdown.
                if (SysShutDown) return;
                ShutdownClient();
                // e.Error is matched as text against fixed keys, and each known key shows the
                // matching localized resource message. The AIManager branch and the final else
                // both show e.Error itself.
                if (Conv.ToString(e.Error) == "OperatorName_Empty")
                {
                    frmMessageBox messageBox = new frmMessageBox(Resources.Message, Resources.Exception_CreatorName_Empty, 200, 560);
                    messageBox.ShowDialog(this);
                }
                else if (Conv.ToString(e.Error) == "User_Empty")
                {
                    frmMessageBox messageBox = new frmMessageBox(Resources.Message, Resources.Exception_User_Empty, 200, 560);
                    messageBox.ShowDialog(this);
                }
                else if (Conv.ToString(e.Error) == "Exception_AIManager_SynchError")
                {
                    frmMessageBox messageBox = new frmMessageBox(Resources.Message, e.Error, 200, 560);
                    messageBox.ShowDialog(this);
                }
                else if (Conv.ToString(e.Error) == "Exception_Application_SynchError")
                {
                    frmMessageBox messageBox = new frmMessageBox(Resources.Message, Resources.Exception_Application_SynchError, 200, 560);
                    messageBox.ShowDialog(this);
                }
                else if (Conv.ToString(e.Error) == "Exception_Database_VersionsNoMatch")
                {
                    frmMessageBox messageBox = new frmMessageBox(Resources.Message, Resources.Exception_Database_VersionsNoMatch, 200, 560);
                    messageBox.ShowDialog(this);
                }
                else if (Conv.ToString(e.Error) == "Exception_Database_Corrupted")
                {
                    // This branch passes 240 instead of 200 as the first size argument, unlike the
                    // other branches.
                    frmMessageBox messageBox = new frmMessageBox(Resources.Message, Resources.Exception_Database_Corrupted, 240, 560);
                    messageBox.ShowDialog(this);
                }
                else if (Conv.ToString(e.Error) == "Exception_Database_Flash")
                {
                    frmMessageBox messageBox = new frmMessageBox(Resources.Message, Resources.Exception_Database_Flash, 200, 560);
                    messageBox.ShowDialog(this);
                }
                else if (Conv.ToString(e.Error) == "Exception_Database_Locked")
                {
                    frmMessageBox messageBox = new frmMessageBox(Resources.Message, Resources.Exception_Database_Locked, 200, 560);
                    messageBox.ShowDialog(this);
                }
                else if (Conv.ToString(e.Error) == "Exception_File_NotExist")
                {
                    frmMessageBox messageBox = new frmMessageBox(Resources.Message, Resources.Exception_File_NotExist, 200, 560);
                    messageBox.ShowDialog(this);
                }
                else if (Conv.ToString(e.Error) == "Exception_File_Broken")
                {
                    frmMessageBox messageBox = new frmMessageBox(Resources.Message, Resources.Exception_File_Broken, 200, 560);
                    messageBox.ShowDialog(this);
                }
                else
                {
                    frmMessageBox messageBox = new frmMessageBox(Resources.Message, e.Error, 200, 560);
                    messageBox.ShowDialog(this);
                }
                // ShowDialog blocks, so Exit runs only after the user closes the dialog. Every
                // branch reaches it unless something above throws.
                Exit();
            }
            catch (Exception ex)
            {
                RcvPlus.WriteLog("[OnSynchDataError]执行过程中发生异常:" + ex.ToString());
            }

            #endregion
        }

        private void OnSynchDataSuccess(object sender, SynchDataSuccessEventArgs e)

        {
            #region code

            try
            {
                // The stubs object is created before the null check, so a null payload just
                // returns with no script call and no background work.
                AccessorStubs stubs = new AccessorStubs();
                stubs.Owner = this;
                if (e.data == null) return;
                JObject jObject = new JObject();
                // ServerTicks is read as DateTime ticks and formatted with a 24-hour clock, e.g.
                // "yyyy-MM-dd 14:05:09". It comes from SynchData, not from e.data.
                jObject.Add("LastSynchAt",
                    new DateTime(SynchData.ServerTicks)
                        .ToString("yyyy-MM-dd HH:mm:ss"));
                // Formatting.None keeps the JSON on one line so it can be embedded as a
                // single-quoted string argument in the script call.
                InvokeScript(this, "initSynched('" + jObject.ToString(Formatting.None) + "')");

                // If e.data is not a DummySynchData, the cast throws and the catch below logs it,
                // so no sync starts.
                stubs.data = (DummySynchData) e.data;
                if (stubs.data.NoData) return;
                // BeginInvoke runs SyncSessionsAndMessages on a thread-pool thread and returns at
                // once. Nothing waits for it, so exceptions thrown there are not caught by this
                // try block.
                new Action(stubs.SyncSessionsAndMessages).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                RcvPlus.WriteLog("[OnSynchDataSuccess]执行过程中发生异常:" + ex.ToString());
            }

            #endregion
        }

        //获取消息类型ID的英文或中文
        private string GetMessageText(MessageItem item)

        {
            #region code

            string res = string.Empty;
            try
            {
                // Codes 1 to 8, 10 and 15 to 17 map to fixed English labels. Codes 12 to 14, and
                // any other code, leave res empty.
                if (item.DataType == 1)
                    res = "Text";
                else if (item.DataType == 2)
                    res = "Voice";
                else if (item.DataType == 3)
                    res = "Image";
                else if (item.DataType == 4)
                    res = "Video";
                else if (item.DataType == 5)
                    res = "App-Message";
                else if (item.DataType == 6)
                    res = "Announcement";
                else if (item.DataType == 7)
                    res = "Default";
                else if (item.DataType == 8)
                    res = "Task";
                else if (item.DataType == 9)
                {
                    // For codes 9 and 11 the label is the "Type" property of the DataMeta JSON. If
                    // DataMeta is not a JSON object or has no Type, the result is empty. Malformed
                    // JSON throws and ends in the catch, which also returns empty.
                    JObject jObject = JsonConvert.DeserializeObject(item.DataMeta) as JObject;
                    if (jObject != null && jObject.Property("Type") != null)
                        res = Conv.ToString(jObject.Property("Type").Value);
                }
                else if (item.DataType == 10)
                {
                    res = "Message-Loss";
                }
                else if (item.DataType == 11)
                {
                    JObject jObject = JsonConvert.DeserializeObject(item.DataMeta) as JObject;
                    if (jObject != null && jObject.Property("Type") != null)
                        res = Conv.ToString(jObject.Property("Type").Value);
                }
                else if (item.DataType == 15)
                    res = "UploadFile";
                else if (item.DataType == 16)
                    res = "Text-Task";
                else if (item.DataType == 17)
                    res = "Tag";
                return res;
            }
            catch (Exception ex)
            {
                RcvPlus.WriteLog("[GetMessageText]执行过程中发生异常:" + ex.ToString());
                return string.Empty;
            }

            #endregion
        }

        private void SubmitAnswers(string aiid)

        {
            #region code

            try
            {
                AnswerContext context = new AnswerContext();
                context.Owner = this;
                // A null or empty id returns before any data access and shows nothing.
                if (string.IsNullOrEmpty(aiid)) return;
                context.jdata = new JObject();
                List<QuestionAnswerItem> qas = new KnowledgeData().GetAnswers(aiid);
                // With no answers, the window bounds are saved instead of showing anything.
                if (qas == null || qas.Count == 0)
                {
                    // Invoke runs the call on the thread that owns the form and waits until it
                    // finishes, so this method can be called from a worker thread.
                    this.Invoke(new Action(SaveWindowBounds));
                    return;
                }
                // The answers are serialized under the "qas" key of context.jdata, which
                // ShowAnswers then reads on the form's thread.
                context.jdata.Add("qas", JArray.FromObject(qas));
                this.Invoke(new Action(context.ShowAnswers));
            }
            catch (Exception ex)
            {
                RcvPlus.WriteLog("[SubmitAnswers]执行过程中发生异常:" + ex.ToString());
            }

            #endregion
        }

        private void RemoveFromLists(List<string> pushedquestions
            , List<string> questionorders = null
            , List<string> url_rec_all_cn = null
            , List<string> url_rec_all_en = null
        )
        {
            // Null or empty input leaves all lists unchanged. A null target list is skipped.
            if (pushedquestions == null || pushedquestions.Count == 0)
                return;
            foreach (string dot in pushedquestions)
            {
                // List.Remove drops only the first match, so each entry in pushedquestions removes
                // one copy. For example, questionorders ["a","a","b"] with pushed ["a"] becomes
                // ["a","b"].
                if (questionorders != null && questionorders.Contains(dot))
                    questionorders.Remove(dot);
                if (url_rec_all_cn != null && url_rec_all_cn.Contains(dot))
                    url_rec_all_cn.Remove(dot);
                if (url_rec_all_en != null && url_rec_all_en.Contains(dot))
                    url_rec_all_en.Remove(dot);
            }
        }
    }
}
