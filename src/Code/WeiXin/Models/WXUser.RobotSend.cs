/*
 * Builds and dispatches outgoing messages for one contact, and sets up a new contact's default
 * state. SendMessageOut waits for a delay and builds a text message. If the content is a picture,
 * it downloads the file and stores a base64 JPEG thumbnail in the shared GlobalHelper.MsgImages
 * under a monitor lock, then routes the message to SendFile or SendMsg. SendMsg records the
 * message locally, queues the network send on a background delegate, notifies the sent handler and
 * writes the chat log. For room contacts it can also start an automatic answer. File sending
 * passes through three asynchronously queued delegates before reaching SendUploadFileMsg.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using System.Text.RegularExpressions;
using WCClient.Code.Common;
using WCClient.Code.WeiXin.Services;

namespace WCClient.Code.WeiXin.Models
{
    public partial class WXUser
    {
        /// <summary>
        /// Blocks the calling thread for the delay before building the message. Empty content, or a
        /// delay of zero or less, returns without sending anything.
        /// </summary>
        private void SendMessageOut(int delaySeconds, string content, string fromUserName)
        {
            if (string.IsNullOrEmpty(content))
            {
                return;
            }
            if (delaySeconds <= 0)
            {
                return;
            }
            // The delay is in seconds, so a value of 3 sleeps for 3000 ms.
            Thread.Sleep(delaySeconds * 1000);
            WXMsg msg = new WXMsg();
            msg.FromUserName = fromUserName;
            msg.IsRead = false;
            msg.ToUserName = UserName;
            msg.MType = (int)MessageType.Text;
            msg.Time = DateTime.Now;
            // The id comes from the current time's ticks, so it is not tied to any server-side id.
            msg.MsgId = DateTime.Now.Ticks.ToString();
            msg.Status = 0;
            msg.Direction = 1;
            msg.Buffer = content;
            string strPath;
            strPath = string.Empty;
            // Picture content turns the message into an image message. If the download returns no
            // path, the whole send is dropped.
            if (CheckData.IsPicContent(msg.Buffer))
            {
                msg.MType = (int)MessageType.Image;
                string fileid = Regex.Replace(msg.Buffer, "", "");
                strPath = GlobalHelper.DownLoadPic(fileid);
                if (string.IsNullOrEmpty(strPath))
                {
                    return;
                }
                FileInfo file = new FileInfo(strPath);
                msg.FileName = file.Name;
                msg.FileSize = file.Length.ToString();
                // The lock is taken on the shared dictionary itself. Monitor.Enter with a ref flag
                // lets the finally block release the lock only if it was actually acquired.
                object lockobj = GlobalHelper.MsgImages;
                bool lockok = false;
                try
                {
                    System.Threading.Monitor.Enter(lockobj, ref lockok);
                    // The check and the Add both happen inside the lock, so two threads cannot
                    // both add the same fileid. Dictionary.Add throws on a duplicate key.
                    if (!GlobalHelper.MsgImages.ContainsKey(fileid))
                    {
                        try
                        {
                            using (Bitmap img = new Bitmap(strPath))
                            {
                                using (MemoryStream ms = new MemoryStream())
                                {
                                    // The bitmap is resized through CImageLibrary with the
                                    // argument 75, encoded as JPEG and cached as base64 under
                                    // fileid.
                                    System.Drawing.Image image = CImageLibrary.GetOutputSizeImage(img, 75);
                                    image.Save(ms, ImageFormat.Jpeg);
                                    GlobalHelper.MsgImages.Add(fileid, "" + Convert.ToBase64String(ms.ToArray()));
                                }
                            }
                        }
                        catch
                        {
                            LogHelper.Log("转换图片并缓存发生异常");
                            // If the conversion fails, the message is not sent at all, and the
                            // finally block still releases the lock.
                            return;
                        }
                    }
                }
                finally
                {
                    if (lockok) System.Threading.Monitor.Exit(lockobj);
                }
            }
            // Image messages are sent as a file with the downloaded path. Anything else goes
            // through SendMsg as a real send, not showOnly.
            if ((MessageType)msg.MType == MessageType.Image)
            {
                SendFile(msg, strPath);
            }
            else
            {
                SendMsg(msg, false);
            }
        }

        /// <summary>
        /// The automatic answer runs on a queued delegate, so the caller does not wait for it. The
        /// catch only covers a failure to queue; exceptions thrown inside the delegate are not
        /// caught here.
        /// </summary>
        private void SendMsgTo(WXMsg msg, ChatContext context, string room)
        {
            Action act = delegate ()
            {
                string pingyinName = context.GetPyDisplayName(this.Uin);
                MessageAutoHandler.TryToAnswerMsg(context, msg, room, pingyinName);
            };
            try
            {
                act.BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.Log("乔木" + ex.ToString());
            }
        }

        /// <summary>
        /// Same pattern as SendMsgTo, but for system messages, which are answered by the pack
        /// handler.
        /// </summary>
        private void SendPackMsgTo(WXMsg msg, ChatContext context)
        {
            Action act = delegate ()
            {
                string pingyinName = context.GetPyDisplayName(this.Uin);
                MessageAutoHandler.TryToAnswerMsgForPack(context, msg, pingyinName);
            };
            try
            {
                act.BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.Log("答答" + ex.ToString());
            }
        }

        /// <summary>
        /// When showOnly is true, the message is only recorded and shown and no network send
        /// happens. Otherwise the send is queued, so the local list, LastMsgTime, the handler and
        /// the log are updated whether or not the send has finished.
        /// </summary>
        public void SendMsg(WXMsg msg, bool showOnly)
        {
            msg.IsSend = 0;
            if (!showOnly)
            {
                Action act = delegate ()
                {
                    ChatContext chatContext = (ChatContext)GlobalService.GetService(this.Owner);
                    chatContext.SendMsg(this.UserName, msg);
                };
                act.BeginInvoke(null, null);
            }
            AddMsgToALL(msg);
            this.LastMsgTime = msg.Time;
            // msgSentHandler is invoked only when it is not null.
            bool hasMessageSent = this.msgSentHandler != null;
            if (hasMessageSent)
            {
                msgSentHandler(msg);
            }
            // The log is keyed by Uin, falling back to Owner when Uin is empty.
            GlobalService.ChatLog.AddMsgLog(msg, string.IsNullOrEmpty(Uin) ? Owner : Uin);
            // The robot answers only non-empty text in a room contact, only when IsOwner is 1, and
            // only when a robot script is loaded.
            if ((MessageType)msg.MType == MessageType.Text
                && !string.IsNullOrEmpty(msg.Buffer)
                && isRoomContact()
                && IsOwner == 1
                && !string.IsNullOrEmpty(GlobalHelper.RobotScript))
            {
                ChatContext context = (ChatContext)GlobalService.GetService(Owner);
                SendMsgTo(msg, context, msg.ChatroomName);
            }
            // System messages in a room contact go to the pack answer path whenever a pack script
            // is loaded. There is no IsOwner check on this path.
            if ((MessageType)msg.MType == MessageType.Sys
                && isRoomContact()
                && !string.IsNullOrEmpty(GlobalHelper.PackRobotScript))
            {
                ChatContext context = (ChatContext)GlobalService.GetService(Owner);
                SendPackMsgTo(msg, context);
            }
        }

        /// <summary>
        /// Builds a sync message with an empty body and a tick-based id and time, from SyncUser on
        /// behalf of Owner, and passes it to the sync worker.
        /// </summary>
        public void SendRemoveMsg()
        {
            SyncWXMsg syncMsg = new SyncWXMsg();
            syncMsg.AppMsgType = 0;
            syncMsg.CreateTime = DateTime.Now.Ticks;
            syncMsg.Message = "";
            syncMsg.MsgId = DateTime.Now.Ticks.ToString();
            syncMsg.ContentType = 0;
            syncMsg.SourceUserName = Owner;
            syncMsg.FromUser = SyncUser;
            syncMsg.Message = "";
            GlobalService.SyncWorker.SendSyncMsg(syncMsg);
        }

        /// <summary>
        /// An unknown id is silently ignored. The resend calls SendMsg again, so the same message
        /// object is added to the local list again.
        /// </summary>
        public void ReSendMsg(string msgid)
        {
            WXMsg msg = GetMsg(msgid);
            if (msg == null)
            {
                return;
            }
            Action act = delegate ()
            {
                SendMsg(msg, false);
            };
            act.BeginInvoke(null, null);
        }

        /// <summary>
        /// Each hop from SendFile to SendFileMsg to SendUploadFileMsg is queued on its own
        /// delegate. Callers return immediately and get no result or error back.
        /// </summary>
        public void SendFile(WXMsg msg, string filepath)
        {
            Action act = delegate ()
            {
                SendFileMsg(msg, filepath);
            };
            act.BeginInvoke(null, null);
        }

        public void SendFileMsg(WXMsg msg, string filename = "")
        {
            Action act = delegate ()
            {
                SendUploadFileMsg(msg, filename);
            };
            act.BeginInvoke(null, null);
        }

        #region 构造函数及静态构造函数
        private string avCiKiuMdE;
        private string daOiPRcTSX;
        private string UeMig7IF6n;
        private string FKjisBeOU5;

        /// <summary>
        /// Runs once per type, creating the shared _syncRoot object before any instance is used.
        /// </summary>
        static WXUser()
        {
            _syncRoot = new object();
        }

        /// <summary>
        /// A new contact starts with empty strings, zero counters, false flags, IsOwner 0, empty
        /// message and member collections, and its own reader-writer lock for the message list.
        /// </summary>
        public WXUser()
        {
            Owner = string.Empty;
            LastMsgTime = DateTime.Now;
            avCiKiuMdE = string.Empty;
            seq = 0L;
            IconReady = false;
            daOiPRcTSX = string.Empty;
            UeMig7IF6n = string.Empty;
            FKjisBeOU5 = string.Empty;
            tags = string.Empty;
            RobotMode = false;
            RobotReceived = false;
            NoAnswerCount = 0;
            SoundAnswerCount = 0;
            AcceptReply = false;
            IsOwner = 0;
            isChecked = false;
            AutoreplyTimeoutCount = 0;
            GroupUserInfoLoaded = false;
            IsCall = false;
            _msgLock = new ReaderWriterLockSlim();
            _messages = new List<WXMsg>();
            _msgIds = new List<string>();
            GroupMembers = new Dictionary<string, WXUser>();
            _msgQueue = new Queue<WXMsg>();
            _defenderKeywords = new Dictionary<string, DefenderKeyword>();
        }

        #endregion
    }
}
