/*
 * Runs the operator's chat actions on the main form. Each public entry point looks up the
 * visitor's session, or for a re-push the message, in SessionCacheManager or MessageCacheManager.
 * The key is a prefix plus the id. The method then passes a UI_* object carrying its arguments to
 * RemoveMe with the matching "UI.FCall.UI_..." name, mostly inside this.Invoke. When the session
 * is missing it shows a UI_InfoTip built from the visitor id and stops. Sending builds a
 * MessageItem and caches it before displaying it through AddNewMsgItem. Exceptions are caught and
 * logged only in SendMsg and the two transfer-reply methods.
 */
using System;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using WCClient.Code.Models;
using WCClient.Controls;
using WCClient.Code.Net;
using WCClient.Forms;
using WCClient.Code;
using System.Runtime.CompilerServices;
using ICSharpCode.SharpZipLib;
using ICSharpCode.SharpZipLib.Zip;
using System.Web;
using ThoughtWorks.QRCode.Codec;

namespace WCClient.Forms
{
    public partial class frmMain : Net.HtmlUI.Formium
    {

        /// <summary>
        /// 发送消息
        ///content 内容
        ///session 发送会话
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SendMsg(string clientmsgid, string content, SessionItem session, int contenttype, int issecret = 0, string appdata = null)
        {
            // Any exception from building, caching or displaying the message is logged and
            // swallowed, so the caller gets no sign of failure; this includes a null session,
            // which fails at the first visitorid read.
            try
            {
                var msgItem = new MessageItem();
                msgItem.clientmsgid = clientmsgid;
                msgItem.visitorid = session.visitorid;
                msgItem.contenttype = contenttype;
                msgItem.issecret = issecret;
                msgItem.operatorid = Config.OperatorID.ToString();
                msgItem.operatorname = Config.OperatorName;
                // sendtype 1 marks the message as sent by this operator, and AddNewMsgItem only
                // plays the sound and flashes the form for sendtype 2, so outgoing messages raise
                // no alert.
                msgItem.sendtype = 1;
                msgItem.showcontent = msgItem.content = content;
                msgItem.visitortouser = session.visitortouser;
                // The key is "ticks" plus the visitor id, so visitor 57 gives "ticks57", and the
                // message takes whatever value the cache reports as the maximum for that key.
                msgItem.ticks = MessageCacheManager.GetMaxTicks<MessageItem>("ticks" + session.visitorid.ToString());
                msgItem.appdata = appdata;
                //追加到消息缓存
                MessageCacheManager.AddCacheModel<MessageItem>(msgItem);
                // Display comes after caching, so the message is already in the cache when it is
                // shown and can later be looked up by RePushMsg.
                AddNewMsgItem(session, msgItem);
            }
            catch (Exception ex)
            {
                LogHelper.WriteError("Error chat send message: " + ex.ToString());
            }
        }
         [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddNewMsgItem(SessionItem session, MessageItem msg, bool isrepushnewmsg = false) 
        {
            // Both the alert and the display call run through this.Invoke.
            this.Invoke(() => 
            { 
                // Only sendtype 2 triggers the sound and the "kysj" flash, while the display call
                // below runs for every message.
                if (msg.sendtype == 2) {
                    OPTool.PlayMessageSound();
                    FlashForm.Flash(this,"kysj");
                } 
                { var ret = (new UI_AddNewMsgItem() { session = session, msg = msg }).RemoveMe("UI.FCall.UI_AddNewMsgItem"); }
                ; 
            });        
        }
        /// <summary>
        /// 重新推送消息
        /// </summary>
        /// <param name="data"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RePushMsg(JObject data)
        {
            string clientmsgid;
            SessionItem session;
            MessageItem msg = null;
            // A null payload is ignored.
            if (data == null)
            {
                return;
            }
            // Both ids are read by casting JSON values; a missing key yields null, which leaves
            // the lookup key as just the prefix.
            string visitorid = (string)data["visitorid"];
            clientmsgid = (string)data["clientmsgid"];
            msg = MessageCacheManager.GetCacheModel<MessageItem>("clientmsgid" + clientmsgid + "", "");
            // An unknown message id ends the call quietly, before the session is checked.
            if (msg == null) return;
            session = SessionCacheManager.GetCacheModel<SessionItem>("visitorid" + visitorid + "", "");
            // A missing session ends the call with a tip naming the visitor id instead of
            // re-pushing.
            if (session == null)
            {
                { var ret = (new UI_InfoTip() { tipinfo = visitorid + "离开" }).RemoveMe("UI.FCall.UI_InfoTip"); }
                return;
            }
            // When sendsigh is 2, the whole payload goes to UI_RePushMsg and the method returns;
            // when it is 3, the cached message is re-added through AddNewMsgItem with
            // isrepushnewmsg true; any other value does nothing.
            Boolean sendfail = msg.sendsigh == 2;//发送失败
            if (sendfail == true)
            {
                this.Invoke(() =>
                {
                    { var ret = (new UI_RePushMsg() { session = session, visitorid = visitorid, clientmsgid = clientmsgid, data = data }).RemoveMe("UI.FCall.UI_RePushMsg"); }
                    ;
                });
                return;
            }
            Boolean sendsigh = msg.sendsigh == 3;
            if (sendsigh == true)
            {
                AddNewMsgItem(session, msg, true);
            }
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SendMaterialMsg(string content,int contenttype, SessionItem session, string appdata)
        {
            // No cache lookup or session check happens here: the caller's session and arguments go
            // straight to UI_SendMaterialMsg.
            this.Invoke(() => { 
               { var ret = (new UI_SendMaterialMsg() { session = session, content = content, contenttype = contenttype, appdata = appdata }).RemoveMe("UI.FCall.UI_SendMaterialMsg"); }
                ; 
            });
        }
        /// <summary>
        /// 接入会话
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AcceptChat(string visitorid) 
        {
            // The lookup key is "visitorid" plus the id, for example "visitorid57", and the
            // session found is passed on together with the id.
            SessionItem session = SessionCacheManager.GetCacheModel<SessionItem>("visitorid" + visitorid + "", "");
            if (session == null)
            {
                { var ret = (new UI_InfoTip() { tipinfo = visitorid + "离开" }).RemoveMe("UI.FCall.UI_InfoTip"); }
                return;
            }
            this.Invoke(() => 
            { 
               { var ret = (new UI_AcceptChat() { visitorid = visitorid, session = session }).RemoveMe("UI.FCall.UI_AcceptChat"); }
                ; 
            });
        }
        /// <summary>
        /// 转入会话
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void TransferChat(string visitorid, long targetoperatorid, string remark)
        {
            SessionItem session = SessionCacheManager.GetCacheModel<SessionItem>("visitorid" + visitorid + "", "");
            if (session == null)
            {
                { var ret = (new UI_InfoTip() { tipinfo = visitorid + "离开" }).RemoveMe("UI.FCall.UI_InfoTip"); }
                return;
            }
            // A zero target operator ends the call without any tip, after the session check has
            // already passed.
            if (targetoperatorid == 0)
            {
                return;
            }

            this.Invoke(() =>
            {
                { var ret = (new UI_TransferChat() { visitorid = visitorid, targetoperatorid=targetoperatorid,remark=remark, session = session }).RemoveMe("UI.FCall.UI_TransferChat"); }
                ;
            });
        }
        /// <summary>
        /// 转出会话
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void TransferOut(string visitorid,long targetoperatorid, string remark, string targeturl, long targetaccountid)
        {
            SessionItem session = SessionCacheManager.GetCacheModel<SessionItem>("visitorid" + visitorid + "", "");
            if (session == null)
            {
                { var ret = (new UI_InfoTip() { tipinfo = visitorid + "离开" }).RemoveMe("UI.FCall.UI_InfoTip"); }
                return;
            }

            // Only the session's existence is checked here; UI_TransferOut receives the visitor
            // id, target operator, remark, target url and account id.
            this.Invoke(() => { 
               { var ret = (new UI_TransferOut() { visitorid = visitorid, targetoperatorid=targetoperatorid,remark=remark, targeturl=targeturl, targetaccountid=targetaccountid }).RemoveMe("UI.FCall.UI_TransferOut"); }
                ; 
            });
        }
        /// <summary>
        /// 接受转接会话
        /// </summary>
        /// <param name="sessionids"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AcceptTransferChat(string sessionids)
        {
            try
            {
                // Null, empty or whitespace-only id lists are skipped silently, and a non-empty
                // string is passed on as given, without being split or parsed.
                if (TextHelper.StringIsNullOrWhiteSpace(sessionids) == false)
                {
                    this.Invoke(() =>
                    {
                        { var ret = (new UI_AcceptTransferChat() { sessionids = sessionids }).RemoveMe("UI.FCall.UI_AcceptTransferChat"); }
                        ;
                    });
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteError("Error AcceptTransferChat: " + ex.ToString());
            }
        }
        /// <summary>
        /// 拒绝转接会话
        /// </summary>
        /// <param name="sessionids"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RejectTransferChat(string sessionids)
        {
            try
            {
                // This uses the same guard and error logging as AcceptTransferChat but ends in
                // UI_RejectTransferChat.
                if (TextHelper.StringIsNullOrWhiteSpace(sessionids) == false)
                {
                    this.Invoke(() =>
                    {
                        { var ret = (new UI_RejectTransferChat() { sessionids = sessionids }).RemoveMe("UI.FCall.UI_RejectTransferChat"); }
                        ;
                    });
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteError("Error AcceptTransferChat: " + ex.ToString());
            }
           
        }
    }
}
