/*
 * Sends or queues a WXUser's outgoing messages. MMechoUploadMessage sends through the ChatService
 * registered for Owner and, only on success, records the message, updates LastSendTime, raises
 * msgSentHandler and forwards it to WeiXinApp. UploadMessage instead wraps the message as a
 * SyncWXMsg and queues it in TelsaRenSynchData. Both log and swallow every exception, so callers
 * never see a failure.
 */
using System;
using WCClient.Code.WeiXin.Services;
using WCClient.Code.Models;
using WCClient.Code.Common;
using Newtonsoft.Json;

namespace WCClient.Code.WeiXin.Models
{
    public partial class WXUser
    {
        /// <summary>
        /// 最后一次发送成功的时间
        /// </summary>
        public DateTime LastSendTime { get; set; }

        public void MMechoUploadMessage(WXMsg msg)
        {
            try
            {
                // If the service is not a ChatService, the cast throws and the catch below logs
                // it.
                var chatService = (ChatService)GlobalService.GetService(Owner);

                bool bRet = false;
                string filename = string.Empty;
                // Type 49 goes through SendMsgImg with the media id and both user names; every
                // other type goes through SendMediaMsg. Both fill filename by ref.
                if (msg.Type == 49)
                {
                    bRet = chatService.SendMsgImg(msg.MediaId, msg.FromUserName, msg.ToUserName, msg.MsgId, ref filename);
                }
                else
                {
                    bRet = chatService.SendMediaMsg(msg, ref filename);
                }

                // A failed send leaves state unchanged and raises no event.
                if (bRet)
                {
                    msg.SvrMsgId = filename;
                    AddMsgToALL(msg);
                    LastSendTime = msg.CreateTime;
                    if (msgSentHandler != null)
                    {
                        msgSentHandler(msg);
                    }
                    // Uin falls back to Owner when empty.
                    WeiXinApp.Instance.TelsaRenMsgSend(msg, string.IsNullOrEmpty(Uin) ? Owner : Uin);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log($"MMechoUploadMessage: {ex.ToString()}");
            }
        }

        public void UploadMessage(WXMsg msg)
        {
            try
            {
                var chatContext = GlobalContext.GetChatContext(Owner);
                // If either user name is empty, the message is dropped without logging.
                if (chatContext == null || string.IsNullOrEmpty(UinUserName) || string.IsNullOrEmpty(chatContext.me.UinUserName))
                {
                    return;
                }

                SyncWXMsg item = new SyncWXMsg();

                item.Type = msg.Type;
                item.Kind = 0;
                item.Content = msg.Content;

                // Stored as DateTime ticks (100 ns units), not Unix time.
                item.CreateTime = msg.CreateTime.Ticks;
                item.MsgId = msg.MsgId;
                item.Owner = Owner;
                item.UserInfo = SyncUser;

                TelsaRenSynchData.Instance.AddSyncWXMsg(item);
            }
            catch (Exception ex)
            {
                LogHelper.Log($"MMechoUploadMessage: {ex.ToString()}");
            }
        }
    }
}
