/*
 * Marks voice messages as played or read and sends friend-verification requests for a chat
 * session, taking its input from the page as a JObject or plain strings. SetVoiceReaded uses one
 * of two stores: for type 5 it updates the in-memory message on a WXUser, and otherwise it updates
 * a cached MessageItem. WxVerifyUser calls the session's service, flags the matching message on
 * success, then reports the result to the page on the UI thread. Both methods log exceptions and
 * swallow them.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Chromium.WebBrowser;
using Newtonsoft.Json.Linq;
using WCClient.Code.Common;
using WCClient.Code.Models;
using WCClient.Code.WeiXin.Models;
using WCClient.Code.WeiXin.Services;

namespace WCClient.Code.JSObjects
{
    public partial class JsMainDialogueObject : JSObject
    {
        /// <summary>
        ///     设置语音已读
        /// </summary>
        public void SetVoiceReaded(Newtonsoft.Json.Linq.JObject data)
        {
            try
            {
                var type = CheckData.Check_Int(data["type"]);
                var msgId = "";
                // Type 5 takes the live-session path, which needs msgid, username and uin all
                // non-empty; any other type goes to the cache path.
                if (type == 5)
                {
                    msgId = CheckData.Check_String(data["msgid"]);
                    var username = CheckData.Check_String(data["username"]);
                    var uin = CheckData.Check_String(data["uin"]);
                    if (string.IsNullOrEmpty(msgId) || string.IsNullOrEmpty(username) || string.IsNullOrEmpty(uin))
                        return;

                    // A missing service, context, contact or message ends the method without
                    // changes.
                    var chatService = GlobalService.GetService(username);
                    if (chatService == null) return;
                    var context = GlobalContext.GetChatContext(username);
                    if (context == null) return;
                    var user = context.GetContactInAll(uin) as WXUser;
                    if (user == null) return;

                    var msg = user.GetMsg(msgId) as WXMsg;
                    if (msg == null) return;
                    // Played is written only when it is not already 1.
                    if (msg.Played != 1)
                        msg.Played = 1;
                }
                else
                {
                    msgId = CheckData.Check_String(data["msgid"]);
                    // The cache key wraps the message id, so msgid "123" gives "msg_123_".
                    MessageItem cacheModel = MessageCacheManager.GetCacheModel<MessageItem>("msg_" + msgId + "_", "");
                    if (cacheModel == null) return;

                    // Only an unread entry (read == 0) is updated, and the update key is built
                    // from the cached model's own msgid.
                    if (cacheModel.read == 0)
                    {
                        MessageCacheManager.UpdateCacheModel<MessageItem>(new Dictionary<string, object>()
                        {
                            {"read", 1}
                        }, "msg_" + cacheModel.msgid + "_");
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("SetVoiceReaded Error" + ex.ToString());
            }
        }

        public void WxVerifyUser(string uin, string username, string ticket, string msgid)
        {
            try
            {
                var conttext = GlobalContext.GetChatContext(username);

                var chatService = GlobalService.GetService(username);
                if (chatService == null) return;

                var success = chatService.WxVerifyUser(username, ticket);

                if (success)
                {
                    // On success, the stored message with this id gets Other = "1" only when its
                    // Type is 37.
                    var user = conttext.GetContactInAll(uin) as WXUser;
                    if (user != null)
                    {
                        var msg = user.GetMsg(msgid) as WXMsg;
                        if (msg != null && msg.Type == 37) msg.Other = "1";
                    }
                }

                // BeginInvoke queues the script on the form's UI thread, so the page hears of both
                // success and failure.
                mainForm.BeginInvoke(new Action(() =>
                {
                    if (success)
                        mainForm.ExecuteJavascript("AddMemberComplete('请求验证成功!');");
                    else
                        mainForm.ExecuteJavascript("AddMemberComplete('请求验证失败!');");
                }));

            }
            catch (Exception ex)
            {
                // When an exception is caught here, no AddMemberComplete callback reaches the
                // page.
                LogHelper.Log("WxVerifyUser Error" + ex.ToString());
            }
        }
    }
}
