/*
 * Sends a one-time automatic reply to a contact, skipping group and brand contacts. It needs a
 * chat context for the contact's owner to supply the sender. It sends the configured text, or,
 * when that text is picture content, a downloaded image whose JPEG thumbnail is cached as a base64
 * data URI.
 */
using System;
using System.IO;
using System.Drawing;
using WCClient.Code.Common;
using WCClient.Code.WeiXin.Models;
using WCClient.Code.WeiXin.Services;

namespace WCClient.Code.WeiXin
{
    public partial class WeiXinApp
    {
        private void procSpecificMsg(WXUser contact)
        {
            #region 自动回复消息

            // Stops if this contact already got the reply, auto-reply is off, or the reply text is
            // empty.
            if (contact.AcceptReply || !WeiXinApp.AutoReply || string.IsNullOrEmpty(WeiXinApp.AutoReplyTxt))
            {
                return;
            }

            if (contact.isRoomContact() || contact.isBrandContact)
            {
                return;
            }

            // Without a chat context for the owner there is no sending account; AcceptReply is
            // still unset here, so a later call can retry.
            ChatContext ctx = GlobalContext.GetChatContext(contact.Owner);
            var sended = ctx != null;

            if (!sended)
            {
                return;
            }

            //只自动回复一次
            contact.AcceptReply = true;

            WXMsg msg = new WXMsg();

            msg.FromUserName = ctx.me.UserName;

            msg.Content = WeiXinApp.AutoReplyTxt;

            msg.Readed = false;

            msg.ToUserName = contact.UserName;

            msg.Type = 1;

            msg.CreateTime = DateTime.Now;
            msg.MsgId = DateTime.Now.Ticks.ToString();

            string url = string.Empty;

            // Type starts as 1 for text and becomes 3 for picture content; the send branch at the
            // end relies on that value.
            bool flg = CheckData.IsPicContent(msg.Content);
            if (flg)
            {
                //图片
                msg.Type = 3;

                // The content with every "&amp;" removed serves as both the download key and the
                // thumbnail cache key.
                string key = msg.Content.Replace("&amp;", "");

                //获取图片地址
                url = GlobalHelper.DownLoadPic(key);

                // A failed download returns after AcceptReply was already set, so this contact
                // gets no reply later.
                if (string.IsNullOrEmpty(url))
                {
                    return;
                }

                FileInfo file = new FileInfo(url);

                msg.FileName = file.Name;
                msg.FileSize = file.Length.ToString();

                var lockobj = GlobalHelper.MsgImages.SyncRoot;

                // The check and the add happen under the dictionary's SyncRoot, so code sharing
                // that lock builds each key's thumbnail once.
                lock (lockobj)
                {
                    if (!GlobalHelper.MsgImages.ContainsKey(key))
                    {
                        try
                        {
                            using (Bitmap myImage = new Bitmap(url))
                            using (MemoryStream stream = new MemoryStream())
                            {
                                //缩略图
                                Image image = CImageLibrary.GetOutputSizeImage(myImage, 75);
                                image.Save(stream, System.Drawing.Imaging.ImageFormat.Jpeg);

                                GlobalHelper.MsgImages.Add(key, "data:image/jpeg;base64," + Convert.ToBase64String(stream.ToArray()));
                            }
                        }
                        catch
                        {
                            // An unreadable image ends the method without sending anything.
                            LogHelper.Log("打开图片出现异常");
                            return;
                        }
                    }
                }
            }

            if (msg.Type == 3)
            {
                // Picture replies send the downloaded file path; text replies go through SendMsg.
                contact.SendFile(msg, url);
            }
            else
            {
                contact.SendMsg(msg, false);
            }
            #endregion
        }
    }
}
