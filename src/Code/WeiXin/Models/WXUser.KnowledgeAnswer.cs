/*
 * Sends one automatic reply, as either an image file or a text message. Picture content is
 * downloaded first, and a JPEG preview is cached by URL for display. After an optional delay, the
 * reply is sent, and any knowledge item's three span/answer pairs are recorded.
 */
using System;
using System.Linq;
using WCClient.Code.Common;
using NPOI.HSSF.UserModel;
using WCClient.Code.WeiXin.Services;
using System.IO;
using System.Threading;
using System.Drawing;

namespace WCClient.Code.WeiXin.Models
{
    /// <summary>
    /// 微信用户
    /// </summary>
    public partial class WXUser
    {
        private void Answer(ChatContext context, WXMsg answer, Knowledge kitem)
        {
            string img = string.Empty;
            bool isPic = CheckData.IsPicContent(answer.Content);
            if (isPic)
            {
                answer.Type = (int)MsgType.MsgTypeImage;
                string url = answer.Content.Replace("[img]", "");
                img = GlobalHelper.DownLoadPic(url);
                // A failed download ends the method here, so nothing is sent and no knowledge
                // detail is recorded.
                if (string.IsNullOrEmpty(img))
                {
                    return;
                }
                FileInfo file = new FileInfo(img);
                answer.FileName = file.Name;
                answer.FileSize = file.Length.ToString();
                // The existence check and the Add run under one lock, so two threads answering
                // with the same URL cannot both insert it.
                lock (GlobalHelper.MsgImages.SyncRoot)
                {
                    if (!GlobalHelper.MsgImages.ContainsKey(url))
                    {
                        try
                        {
                            using (Bitmap bitmap = new Bitmap(img))
                            {
                                using (MemoryStream stream = new MemoryStream())
                                {
                                    // The preview is resized with 75 as the size argument,
                                    // re-encoded as JPEG and stored as a base64 data URI keyed by
                                    // the source URL.
                                    Image altered = CImageLibrary.GetOutputSizeImage(bitmap, 75);
                                    altered.Save(stream, System.Drawing.Imaging.ImageFormat.Jpeg);
                                    GlobalHelper.MsgImages.Add(url, "data:image/jpeg;base64," + Convert.ToBase64String(stream.ToArray()));
                                }
                            }
                        }
                        catch
                        {
                            // 打开失败
                            LogHelper.Log("打开发送的图片失败");
                            // An unreadable image also aborts the whole reply.
                            return;
                        }
                    }
                }
            }
            bool needLiu = WeiXinApp.RobotReplyDelay > 0;
            if (needLiu)
            {
                // The delay setting is in seconds and blocks the calling thread.
                Thread.Sleep(WeiXinApp.RobotReplyDelay * 1000);
            }
            bool sendImg = answer.Type == (int)MsgType.MsgTypeImage;
            if (sendImg)
            {
                SendFile(answer, img);
            }
            else
            {
                SendMsg(answer, false);
            }
            // Runs only after sending, and records all three span/answer pairs under the current
            // account's user name.
            bool addKnowledge = kitem != null;
            if (addKnowledge)
            {
                InserKnowlegeDetail(kitem.span1, kitem.answer1, context.me.UserName);
                InserKnowlegeDetail(kitem.span2, kitem.answer2, context.me.UserName);
                InserKnowlegeDetail(kitem.span3, kitem.answer3, context.me.UserName);
            }
        }
    }
}
