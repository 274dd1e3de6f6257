/*
 * Handles one incoming group message for a reply task. Text messages that begin with an @mention
 * in enabled groups are matched against configured keywords and answered with text or an image.
 * System notices about a new member are answered with a templated welcome. Run reads the task's
 * msg, crs (the group conversation) and context.me along with the shared Config settings. Image
 * replies are downloaded into a local folder when missing, converted to JPEG if needed, and a
 * base64 thumbnail is cached in GlobalHelper.MsgImages under a lock; the optional ReplyDelay sleep
 * blocks the calling thread.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using WCClient.Code.WeiXin.Services;

namespace WCClient.Code.WeiXin.Models
{
    /// <summary>
    /// 微信好友信息对象
    /// </summary>
    public partial class WXUser
    {
        private sealed partial class ReplyTask
        {
            /// <summary>
            /// Run sends at most one message. A text message (MsgType 1) always ends inside the
            /// auto-reply region, so only other message types reach the welcome region.
            /// </summary>
            internal void Run()
            {
                #region 自动回复
                if (crs.GroupMembers.Count == 0 || msg.Kind != 1) //仅处理群里的文本消息
                {
                    return;
                }

                // Entries have the form "ownShowName#groupShowName" and are compared exactly and
                // case-sensitively. For example, "Me#GroupA|Me#GroupB" enables replies only when
                // the account shown as Me receives messages in GroupA or GroupB.
                string[] xkGroups = Config.AutoReplyGroups.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                if (xkGroups.Length == 0 || Array.IndexOf<string>(xkGroups, context.me.ShowName + "#" + crs.ShowName) == -1)
                {
                    return; //未开启自动回复的群
                }

                if (msg.Kind == 1 && msg.MsgType == 1)
                {
                    string msgText = string.Empty;
                    // The message must start with @name followed by ordinary whitespace or U+2005,
                    // the separator used after mentions. Any mentioned name counts, not only this
                    // account's.
                    Match findMatch = Regex.Match(msg.Content, @"^@([^\s\u2005]+)[\s\u2005]", RegexOptions.IgnoreCase);
                    if (findMatch.Success)
                    {
                        msgText = Regex.Replace(msg.Content, @"^@([^\s\u2005]+)[\s\u2005]", "", RegexOptions.IgnoreCase);
                        msgText = msgText.Replace("\u2005", " ");
                    }

                    // When no mention leads the message, msgText stays empty. Keywords are never
                    // empty because RemoveEmptyEntries drops them, so an empty msgText matches
                    // nothing in either mode and gets no keyword reply.
                    if (Config.GroupReplyEnable != 1 || Config.GroupReplyList == null || Config.GroupReplyList.Count == 0)
                    {
                        return;
                    }

                    //处理答
                    string ansStr = string.Empty;
                    foreach (GroupReplyItem msgItem in Config.GroupReplyList)
                    {
                        // Each item holds several '|'-separated keywords that all map to the same
                        // reply from GetUrl.
                        string[] msgContentArray = msgItem.GetContent().Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                        if (msgContentArray.Length == 0)
                        {
                            continue;
                        }
                        for (int k = 0; k < msgContentArray.Length; k++)
                        {
                            string ukey = msgContentArray[k];
                            //检查是否符合
                            bool checkResult;
                            // Mode 1 is a substring test: "price list" matches the keyword
                            // "price". Any other mode needs the whole text to equal the keyword.
                            if (Config.ReplyMatchMode == 1)
                            {
                                checkResult = msgText.IndexOf(ukey) > -1;
                            }
                            else
                            {
                                checkResult = string.Compare(msgText, ukey) == 0;
                            }
                            if (checkResult)
                            {
                                ansStr = msgItem.GetUrl();
                                // This break leaves only the keyword loop, and the foreach goes
                                // on. A later item that also matches overwrites ansStr, so the
                                // last matching item's reply is the one sent.
                                break;
                            }
                        }
                    }
                    if (string.IsNullOrEmpty(ansStr))
                    {
                        return;
                    }

                    WXMsg repmsg = new WXMsg();
                    repmsg.FromUserName = context.me.UserName;
                    repmsg.Readed = false;
                    repmsg.ToUserName = crs.UserName;
                    repmsg.MsgType = 1;
                    repmsg.Time = DateTime.Now;
                    // The current tick count serves as a local identifier for the outgoing
                    // message.
                    repmsg.LocalID = DateTime.Now.Ticks.ToString();
                    repmsg.Status = 0;
                    repmsg.Content = ansStr;

                    string srcFileName = string.Empty;
                    if (IsImageReply(repmsg.Content))
                    {
                        repmsg.MsgType = 3;
                        // The reply text without its "[img]" marker is used as the file name. It
                        // serves as the local file name, the last URL segment and the thumbnail
                        // cache key.
                        string fileName = repmsg.Content.Replace("[img]", "");
                        srcFileName = Config.ReplyImagePath;
                        if (!Directory.Exists(srcFileName))
                        {
                            Directory.CreateDirectory(srcFileName);
                        }
                        srcFileName = Path.Combine(srcFileName, fileName);
                        // A copy already in ReplyImagePath is reused. If the download fails, the
                        // failure is logged and no reply is sent.
                        if (!File.Exists(srcFileName))
                        {
                            string d = string.Concat(new string[] { Config.ServerURL, "/tmpimg/", WeiXinApp.SiteID, "/", fileName }); //服务器固定路径
                            if (!HttpHelper.DownloadFile(srcFileName, d))
                            {
                                LogHelper.WriteLog("回复图片下载失败");
                                return;
                            }
                        }

                        string path_tmp = "";
                        FileInfo fi = new FileInfo(srcFileName);
                        // The extension check ignores case. A non-JPEG such as a.png is saved next
                        // to the original as a.jpg, and that copy is sent. Replace swaps every
                        // occurrence of the extension text in the full path.
                        if (string.Compare(".jpg", fi.Extension, true) != 0)
                        {
                            Image img = Image.FromFile(srcFileName);
                            srcFileName = fi.FullName.Replace(fi.Extension, ".jpg");
                            img.Save(srcFileName, ImageFormat.Jpeg);
                        }
                        // Reloading the file info makes FileName and FileSize describe the JPEG
                        // that is actually sent, not the source file.
                        fi = new FileInfo(srcFileName);
                        repmsg.FileName = fi.Name;
                        repmsg.FileSize = fi.Length.ToString();

                        using (Bitmap bmp = new Bitmap(srcFileName))
                        using (MemoryStream stream = new MemoryStream())
                        {
                            Image thumb = ImageHelper.MakeThumbnail(bmp, 75);
                            thumb.Save(stream, ImageFormat.Jpeg);
                            // The thumbnail is kept as a JPEG data URI string, not as a file path.
                            path_tmp = "data:image/jpeg;base64," + Convert.ToBase64String(stream.ToArray());
                        }

                        if (!string.IsNullOrEmpty(path_tmp))
                        {
                            lock (((ICollection)GlobalHelper.MsgImages).SyncRoot) //锁定不同线程读写公共变量冲突
                            {
                                // The key is the name before any JPEG conversion. If the key is
                                // already present, the earlier thumbnail is kept.
                                if (!GlobalHelper.MsgImages.ContainsKey(fileName))
                                {
                                    GlobalHelper.MsgImages.Add(fileName, path_tmp);
                                }
                            }
                        }
                    }

                    if (Config.ReplyDelay > 0)
                    {
                        // ReplyDelay is in seconds; for example, 3 sleeps 3000 ms before sending.
                        Thread.Sleep(Config.ReplyDelay * 1000);
                    }
                    // A null Owner only skips the status notification; the reply is still sent.
                    ChatService cs = (ChatService)crs.Owner;
                    if (cs != null)
                    {
                        cs.StatusNotify(context.me.UserName, crs.UserName);
                    }
                    // Image replies go out as a file from the local JPEG path, and text replies go
                    // out through SendMsg.
                    if (repmsg.MsgType == 3)
                    {
                        crs.SendFile(repmsg, srcFileName);
                    }
                    else
                    {
                        crs.SendMsg(repmsg, false);
                    }
                    return; //已找到
                }
                #endregion

                #region 新成员入群欢迎
                // Only system notices (MsgType 10000) containing "加入了群聊" ("joined the group chat")
                // trigger a welcome.
                if (msg.MsgType != 10000 || msg.Content.IndexOf("加入了群聊") == -1)
                {
                    return;
                }
                if (Config.WelcomeEnabled != 1 || string.IsNullOrEmpty(Config.WelcomeText))
                {
                    return;
                }

                WXMsg welcomeMsg = new WXMsg();
                welcomeMsg.FromUserName = context.me.UserName;
                welcomeMsg.Readed = false;
                welcomeMsg.ToUserName = crs.UserName;
                welcomeMsg.MsgType = 1;
                welcomeMsg.Time = DateTime.Now;
                welcomeMsg.LocalID = DateTime.Now.Ticks.ToString();
                welcomeMsg.Status = 0;

                string xkContent = string.Empty;
                xkContent = Config.WelcomeText;
                string newMember = string.Empty;
                string inviter = string.Empty;

                // Two notice forms are recognised: "X"邀请"Y" (X invited Y), and 你邀请"Y" (you invited
                // Y), where the inviter becomes this account's NickName. Any other wording leaves
                // a name empty, and nothing is sent.
                Match joinMatch = Regex.Match(msg.Content, "\"(.+?)\"邀请\"(.+?)\"加入了群聊", RegexOptions.IgnoreCase);
                if (joinMatch.Success)
                {
                    inviter = joinMatch.Groups[1].Value;
                    newMember = joinMatch.Groups[2].Value;
                }
                else
                {
                    joinMatch = Regex.Match(msg.Content, "你邀请\"(.+?)\"加入了群聊", RegexOptions.IgnoreCase);
                    if (joinMatch.Success)
                    {
                        newMember = joinMatch.Groups[1].Value;
                        inviter = context.me.NickName;
                    }
                }

                if (string.IsNullOrEmpty(inviter) || string.IsNullOrEmpty(newMember))
                {
                    return;
                }

                // For example, WelcomeText "Hi {@new_member}, invited by {inviter}" with newMember
                // Tom and inviter Ann becomes "Hi @Tom , invited by Ann". Because "{new_member}"
                // is not a substring of "{@new_member}", replacing it first leaves the mention
                // form intact.
                xkContent = xkContent.Replace("{new_member}", newMember)
                    .Replace("{@new_member}", "@" + newMember + " ")
                    .Replace("{inviter}", inviter)
                    .Replace("{@inviter}", "@" + inviter + " ");
                welcomeMsg.Content = xkContent;

                // The check at the top guarantees that msg.Kind is 1 here, so the owner is
                // notified before the welcome is sent.
                if (msg.Kind == 1)
                {
                    ChatService sm = (ChatService)crs.Owner;
                    if (sm != null)
                    {
                        sm.StatusNotify(context.me.UserName, crs.UserName);
                    }
                }
                crs.SendMsg(welcomeMsg, false);
                #endregion
            }
        }
    }
}
