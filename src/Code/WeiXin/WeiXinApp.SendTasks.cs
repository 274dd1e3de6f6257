/*
 * Sends an outgoing file and an automatic reply for the WeiXinApp client. UploadSendFromFileAsync
 * packs the file, the picture flag and both users into a SendFileTask, whose Send builds a WXMsg,
 * copies the file into a per-account cache folder and passes that cached path to the friend's
 * SendFile. AutoReplyTask sends the configured AutoReplyTxt at most once per contact, as plain
 * text or, when the text is a picture reference, as a downloaded image whose thumbnail is stored
 * in the shared MsgImages table.
 */
using System;
using System.Drawing;
using System.IO;
using WCClient.Code.Common;
using WCClient.Code.WeiXin.Models;
using WCClient.Code.WeiXin.Services;

namespace WCClient.Code.WeiXin
{
    public partial class WeiXinApp
    {
        /// <summary>
        /// Looks up a string resource by numeric id and casts the result to string; every literal
        /// path part and extension below comes from here.
        /// </summary>
        private static string ProtectedText(int id)
        {
            return (string)s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(id);
        }

        /// <summary>
        /// 发送文件给微信用户（在线程池中运行）：缓存一份文件后发送
        /// </summary>
        private void UploadSendFromFileAsync(FileInfo fi, bool ispic, WXUser _friendUser, WXUser _meUser, string filerename)
        {
            // Send runs synchronously on the calling thread, so any copy or image error propagates
            // to the caller.
            SendFileTask task = new SendFileTask();
            task.fi = fi;
            task.ispic = ispic;
            task.target = new SendFileTarget();
            task.target._friendUser = _friendUser;
            task.target._meUser = _meUser;
            task.target.filerename = filerename;
            task.Send();
        }

        private sealed class SendFileTarget
        {
            public WXUser _friendUser;
            public WXUser _meUser;
            public string filerename;
        }

        private sealed partial class SendFileTask
        {
            public SendFileTarget target;
            public FileInfo fi;
            public bool ispic;

            internal void Send()
            {
                WXMsg mm = new WXMsg();
                mm.FromUserName = target._meUser.UserName;
                mm.Content = "";
                mm.Readed = false;
                mm.ToUserName = target._friendUser.UserName;
                // For pictures the extension is compared case-insensitively with one resource
                // string: a match gives type 47 and any other picture gives type 3. Every
                // non-picture gives type 49.
                mm.Type = ispic ? (string.Compare(ProtectedText(89474), fi.Extension, true) == 0 ? 47 : 3) : 49;
                mm.AppMsgType = ispic ? 0 : 6;
                mm.CreateTime = DateTime.Now;
                // The tick count doubles as the message id and as the base name of the cached
                // copy, so two sends in the same tick would collide.
                mm.MsgId = DateTime.Now.Ticks.ToString();
                // An empty or null filerename falls back to the original file name.
                mm.FileName = !string.IsNullOrEmpty(target.filerename) ? target.filerename : fi.Name;
                mm.FileSize = fi.Length.ToString();

                string f = Config.AccountCacheDir;
                if (!Directory.Exists(f))
                {
                    Directory.CreateDirectory(f);
                }
                // The cache subfolder is built by plain concatenation, with one folder for
                // pictures and another for other files.
                f = string.Concat(f, ProtectedText(388780), ispic ? ProtectedText(388798) : ProtectedText(106148), ProtectedText(598));
                if (!Directory.Exists(f))
                {
                    Directory.CreateDirectory(f);
                }

                if (!ispic)
                {
                    f = Path.Combine(f, mm.MsgId + fi.Extension);
                    // File.Copy without overwrite throws if a file with this id and extension
                    // already exists.
                    File.Copy(fi.FullName, f);
                }
                else if (mm.Type == 47)
                {
                    f = Path.Combine(f, mm.MsgId + ProtectedText(89474));
                    if (!File.Exists(f))
                    {
                        File.Copy(fi.FullName, f);
                    }
                }
                else
                {
                    // The original is first copied under one extension, then f is repointed to a
                    // second name that will hold a re-encoded image.
                    File.Copy(fi.FullName, Path.Combine(f, mm.MsgId + ProtectedText(94778)));
                    f = Path.Combine(f, mm.MsgId + ProtectedText(19632));
                    // Re-encoding is skipped only when the source already has the target extension
                    // and the target file exists; otherwise ToJPG output is written to f.
                    if (string.Compare(ProtectedText(19632), fi.Extension, true) != 0 || !File.Exists(f))
                    {
                        Image img = CImageLibrary.ToJPG(fi.FullName);
                        CImageLibrary.SaveFile(f, img);
                    }
                }

                // f is the last path assigned above, so type-3 pictures send the re-encoded file,
                // not the raw copy.
                target._friendUser.SendFile(mm, f);
            }
        }

        private sealed partial class AutoReplyTask
        {
            public WXUser contact;

            internal void Send()
            {
                // AcceptReply marks a contact that has already been answered.
                if (contact.AcceptReply)
                {
                    return;
                }
                if (!WeiXinApp.AutoReply || string.IsNullOrEmpty(WeiXinApp.AutoReplyTxt))
                {
                    return;
                }
                if (contact.isRoomContact() || contact.isBrandContact)
                {
                    return;
                }

                ChatContext context = GlobalContext.GetChatContext(contact.Owner);
                if (context == null)
                {
                    return;
                }

                // The flag is set before the picture download, so a failed download or thumbnail
                // still counts as the one reply.
                contact.AcceptReply = true;
                WXMsg newmsg = new WXMsg();
                newmsg.FromUserName = context.me.UserName;
                newmsg.Content = WeiXinApp.AutoReplyTxt;
                newmsg.Readed = false;
                newmsg.ToUserName = contact.UserName;
                newmsg.Type = 1;
                newmsg.CreateTime = DateTime.Now;
                newmsg.MsgId = DateTime.Now.Ticks.ToString();

                string picPath = string.Empty;
                if (CheckData.IsPicContent(newmsg.Content))
                {
                    newmsg.Type = 3;
                    // The cache key is the content with one marker string removed.
                    string key = newmsg.Content.Replace(ProtectedText(80338), "");
                    picPath = GlobalHelper.DownLoadPic(key);
                    if (string.IsNullOrEmpty(picPath))
                    {
                        return;
                    }

                    FileInfo fileInfo = new FileInfo(picPath);
                    newmsg.FileName = fileInfo.Name;
                    newmsg.FileSize = fileInfo.Length.ToString();

                    // The lock keeps the check and the Add together, so each key is added to
                    // MsgImages only once across threads.
                    object lockMsgImages = GlobalHelper.MsgImages.SyncRoot;
                    lock (lockMsgImages)
                    {
                        if (!GlobalHelper.MsgImages.ContainsKey(key))
                        {
                            try
                            {
                                using (Bitmap image = new Bitmap(picPath))
                                using (MemoryStream stream = new MemoryStream())
                                {
                                    Image img = CImageLibrary.GetOutputSizeImage(image, 75);
                                    img.Save(stream, System.Drawing.Imaging.ImageFormat.Jpeg);
                                    // The stored value is a resource prefix followed by the Base64
                                    // JPEG bytes of the resized image.
                                    GlobalHelper.MsgImages.Add(key, ProtectedText(108794) + Convert.ToBase64String(stream.ToArray()));
                                }
                            }
                            catch
                            {
                                // Any failure while building the thumbnail logs and abandons the
                                // reply without sending.
                                LogHelper.Log(ProtectedText(388812));
                                return;
                            }
                        }
                    }
                }

                // Only picture replies (type 3) go through SendFile with the downloaded path; text
                // replies use SendMsg.
                if (newmsg.Type == 3)
                {
                    contact.SendFile(newmsg, picPath);
                }
                else
                {
                    contact.SendMsg(newmsg, false);
                }
            }
        }
    }
}
