/*
 * Methods on the main form that the chat page calls for one visitor or message, most of them
 * finding the cached SessionItem by visitor id and then delegating to Program.SC. Results and
 * errors go back to the page through CallBack as JavaScript call strings, such as showInfoMessage,
 * showSendUploadDialog or setevaluate. SendFile checks each picked file by type and size before
 * asking the page to show its upload dialog. Most methods catch every exception and write it to
 * the log with the method name, so the caller never sees a failure.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code;
using WCClient.Code.Models;
using System.IO;

namespace WCClient.Forms
{
    public partial class frmMain
    {
        /// <summary>
        /// Size checks skip only the offending file and move on, while a closing window, too many
        /// selected files or an unsupported type ends the whole batch, so files already handled
        /// keep their dialogs.
        /// </summary>
        public void SendFile(string visitorid)
        {
            string[] uploads;
            OpenFileDialog op = new OpenFileDialog();

            // Any result other than OK, such as a cancelled dialog, ends the method before the
            // session is looked up.
            if (ShowOpenFileDialog(op) != System.Windows.Forms.DialogResult.OK) return;


            if (op.FileNames.Length == 0) return;

            // With no cached session for this visitor id, nothing is shown and no file is
            // examined.
            var session = SessionCacheManager.GetCacheModel<SessionItem>($"{visitorid}") ?? null;
            if (session == null) return;

            uploads = op.FileNames;
            for (var i = 0; i < uploads.Length; i++)
            {
                var filename = uploads[i];

                // The value is read on every pass but nothing in the loop changes it, so a value
                // of 1 stops at the first file with a single message.
                if (session.session == 1)
                {
                    //弹出提示
                    //窗口关闭中...
                    CallBack(this, $"showInfoMessage('窗口关闭中，请先恢复窗口')");
                    return;
                }
                FileInfo fi;
                // When fastRelieveMode is false, every file of any type must first be within
                // Config.Send_Pic_Size_Max; a larger one is skipped with a message and the loop
                // goes on to the next file.
                if (!session.fastRelieveMode)
                {
                    fi = new FileInfo(filename);
                    if (fi.Length > Config.Send_Pic_Size_Max)
                    {
                        CallBack(this, $"showInfoMessage('当前客户未开启文件收发权限，不允许传输文件')");
                        continue;
                    }
                }

                string[] MediaTypes = new string[] { ".jpg", ".jpeg", ".png", ".gif", ".bmp" };//照片类型
                // The extension is lower-cased before the lookup, so a name ending in ".PNG"
                // counts as an image.
                var isimage = MediaTypes.Contains(Path.GetExtension(filename).ToLower());
                if (isimage)//图片
                {
                    fi = new FileInfo(filename);
                    // An image over the limit is skipped and the next file is still checked.
                    if (fi.Length > Config.Send_Pic_Size_Max)
                    {
                        CallBack(this, $"showInfoMessage('超出允许发送的图片大小，窗口最大发送2.7M')");
                        continue;
                    }
                }
                else
                {
                    //视屏
                    MediaTypes = new string[] { ".mp4" };
                    if (MediaTypes.Contains(Path.GetExtension(filename).ToLower()))
                    {
                        fi = new FileInfo(filename);
                        // A video within Config.MP4_Size_Max gets its dialog here, and continue
                        // skips the shared call at the end of the loop, so each file opens one
                        // dialog.
                        if (fi.Length > Config.MP4_Size_Max)
                        {
                            CallBack(this, $"showInfoMessage('超出允许发送的视屏大小，窗口最大发送300M')");
                            continue;
                        }
                        CallBack(this, $"showSendUploadDialog({JsonConvert.SerializeObject(filename)})");
                        continue;
                    }

                    //文档
                    MediaTypes = new string[] { ".pdf", ".doc", ".docx", ".xls", ".xlsx", ".ppt", ".pptx" };//文档类型
                    if (MediaTypes.Contains(Path.GetExtension(filename).ToLower()))
                    {
                        //窗口限制文件大小
                        fi = new FileInfo(filename);
                        // A document over Config.Doc_Size_Max is skipped like an oversized image.
                        if (fi.Length > Config.Doc_Size_Max)
                        {
                            CallBack(this, $"showInfoMessage('超出允许发送的文档大小，窗口最大发送100M')");
                            continue;
                        }
                        // The count is of the whole selection, not of documents only: with six
                        // files picked, the first document reached ends the batch, and any images
                        // before it have already opened dialogs.
                        if (uploads.Length > 5)
                        {
                            //弹出提示
                            CallBack(this, $"showInfoMessage('文档类型文件超出允许发送的文件范围，窗口最大限制上传5个文件')");
                            return;
                        }
                    }
                    else
                    {
                        //弹出提示
                        CallBack(this, $"showInfoMessage('不支持的文件类型，目前支持图片、视频、文档的发送')");
                        // Any extension outside the image, video and document lists stops every
                        // remaining file, not just this one.
                        return;
                    }
                }

                // The upload dialog is shown only for a file that passed its checks. Serializing
                // the name gives a quoted, escaped JavaScript string literal.
                CallBack(this, $"showSendUploadDialog({JsonConvert.SerializeObject(filename)})");
            }
        }

        /// <summary>
        /// 邀请评价
        /// </summary>
        public void InviteScore(string visitorid)
        {
            try
            {
                var session = SessionCacheManager.GetCacheModel<SessionItem>($"{visitorid}") ?? null;
                // A missing session produces a message to the page instead of an invitation.
                if (session == null)
                {
                    CallBack(this, $"showInfoMessage('您已经离线了，无法邀请客户评价！')");
                    return;
                }
                Program.SC.InviteSatisfaction(session);
            }
            catch (Exception ex)
            {
                Log4netHelper.Error("InviteScore " + ex.ToString());
            }

        }

        /// <summary>
        /// 开始内部聊天
        /// </summary>
        public void StartInnerChat(long receiver)
        {
            try
            {
                // Errors from Program.SC are logged and swallowed, so the page gets no message
                // when the call fails.
                Program.SC.StartInnerChat(receiver);
            }
            catch (Exception ex)
            {
                Log4netHelper.Error("StartInnerChat " + ex.ToString());
            }

        }


        /// <summary>
        /// 开始微程序
        /// </summary>
        public void StartWeChat(JObject data)
        {
            try
            {
                // The JObject goes to Program.SC as received, with no checks here.
                Program.SC.SendWechat(data);
            }
            catch (Exception ex)
            {
                Log4netHelper.Error("StartWeChat " + ex.ToString());
            }

        }

        /// <summary>
        /// 重发消息
        /// </summary>
        /// <param name="session">会话</param>
        /// <param name="clientmsgid">消息ID</param>
        public void ResendMsg(SessionItem session, string clientmsgid)
        {
            try
            {
                // The session and message id are passed straight through, and only the exception
                // text reaches the log.
                Program.SC.ResendMsg(session, clientmsgid);
            }
            catch (Exception ex)
            {
                Log4netHelper.Error("ResendMsg " + ex.ToString());
            }

        }

        /// <summary>
        /// 撤回消息
        /// </summary>
        /// <param name="session">会话</param>
        /// <param name="clientmsgid">消息ID</param>
        public void UndoMsg(SessionItem session, string clientmsgid)
        {
            try
            {
                // Like ResendMsg, this does no lookup or validation before delegating.
                Program.SC.UndoMsg(session, clientmsgid);
            }
            catch (Exception ex)
            {
                Log4netHelper.Error("UndoMsg " + ex.ToString());
            }

        }

        /// <summary>
        /// 代评价
        /// </summary>
        /// <param name="visitorid">访客ＩＤ</param>
        /// <param name="evaluateid">评价类型</param>
        /// <param name="evaluate">评价类型Code</param>
        /// <param name="remark">评价内容</param>
        public void EvaluateChat(string visitorid, int evaluateid, string evaluate, string remark)
        {
            try
            {
                var session = SessionCacheManager.GetCacheModel<SessionItem>($"{visitorid}") ?? null;
                // An unknown visitor id gets a message instead of a rating.
                if (session == null)
                {
                    CallBack(this, $"showInfoMessage('无此客户端！')");
                    return;
                }

                // The rating id, its code and the remark text are passed on as received.
                Program.SC.EvaluateChat(session, evaluateid, evaluate, remark);

            }
            catch (Exception ex)
            {
                Log4netHelper.Error("EvaluateChat " + ex.ToString());
            }

        }

        /// <summary>
        /// 设置代评价
        /// </summary>
        public void ShowChatEvaluate(string visitorid)
        {
            JObject json;

            try
            {
                var session = SessionCacheManager.GetCacheModel<SessionItem>($"{visitorid}") ?? null;
                // No session means the page gets no setevaluate call at all.
                if (session == null)
                {
                    return;
                }

                json = new JObject();
                // The option list is serialized to a string first, so the page receives it as JSON
                // text inside the JSON object and has to parse it again.
                json["openchatevaluate"] = JsonConvert.SerializeObject(Program.SC.ChatEvaluateList(session.group_id));
                json["evaluateid"] = session.evaluateid;
                json["evaluate"] = session.evaluate;
                json["remark"] = session.satisfactionRemark;

                // Formatting.None keeps the argument on one line, so it fits inside the single
                // script call.
                CallBack(this, $"setevaluate({JsonConvert.SerializeObject(json, Formatting.None)})");

            }
            catch (Exception ex)
            {
                Log4netHelper.Error("ShowChatEvaluate " + ex.ToString());
            }
        }

        /// <summary>
        /// 添加黑名单
        /// </summary>
        public void AddVisitorBlack(string visitorid)
        {
            try
            {
                var session = SessionCacheManager.GetCacheModel<SessionItem>($"{visitorid}") ?? null;
                // Unlike InviteScore, a missing session here returns without telling the page.
                if (session == null)
                {
                    return;
                }

                Program.SC.AddVisitorBlack(session);

            }
            catch (Exception ex)
            {
                Log4netHelper.Error("AddVisitorBlack " + ex.ToString());
            }
        }

        /// <summary>
        /// 对方正在输入
        /// </summary>
        public void CancelCountDown(string visitorid)
        {
            try
            {
                // A TurnoffWaiting setting of 1 disables this method, so no timer is touched.
                if (WCClient.Code.Config.UserSetting.TurnoffWaiting == 1)
                {
                    return;
                }
                // Timers are stored on the form under "release" followed by the visitor id, and a
                // visitor without one is ignored.
                if (ContainsKey("release" + visitorid) == false)
                {
                    return;
                }
                // Invoke runs the stop on the form's UI thread, which owns the WinForms timer, and
                // waits for it to finish. An exception inside, such as a failed cast, is raised
                // again to this method and logged by the catch below.
                Invoke(new Action(() =>
                {
                    // The entry is read again on the UI thread, and a null value is left alone.
                    if (this[("release" + visitorid)] == null)
                        return;
                    ((System.Windows.Forms.Timer)this[("release" + visitorid)]).Stop();
                }));
            }
            catch (Exception ex)
            {
                Log4netHelper.Error("CancelCountDown " + ex.ToString());
            }
        }


        /// <summary>
        /// 去除黑名单
        /// </summary>
        public void RemoveVisitorBlack(string visitorid)
        {
            try
            {
                var session = SessionCacheManager.GetCacheModel<SessionItem>($"{visitorid}") ?? null;
                // As with AddVisitorBlack, a missing session ends the call silently.
                if (session == null)
                {
                    return;
                }

                Program.SC.RemoveVisitorBlack(session);

            }
            catch (Exception ex)
            {
                Log4netHelper.Error("RemoveVisitorBlack " + ex.ToString());
            }
        }
    }
}
