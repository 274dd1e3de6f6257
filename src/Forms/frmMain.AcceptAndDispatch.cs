/*
 * Routes operator chat actions from the embedded HTML page to the server socket and to the local
 * message and session caches. Sending a chat message builds a MessageItem and caches it with
 * Status 1. DispatchSessionMessage then sends it as JSON on a background delegate and writes back
 * Status 2 on success or 3 on failure, along with a base64 copy of the content. Most session
 * actions (accept, transfer, close, re-push) look the session up by visitor id. If it is not
 * cached, they ask the page to load it through QQE.chat and stop; otherwise they send a
 * colon-separated command string off the UI thread. The static helpers double single quotes for
 * cache filter strings and quote values as JavaScript string literals.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Net.HtmlUI;
using WCClient.Code;
using WCClient.Code.Models;
using Newtonsoft.Json.Linq;
using System.Data;
using WCClient.Code.BLL;
using Newtonsoft.Json;
using System.Runtime.CompilerServices;
using System.Text;
using System.Media;

namespace WCClient.Forms
{
    public partial class frmMain : Formium
    {
        //发文本消息
        #region    ###
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SendChatMessage(string msgid, string content, SessionItem session, int msgtype, int sysid = 0)
        {
            try
            {

                //创建新消息对象1
                var tmpm = new MessageItem();

                // Ticks comes from the cache's largest Ticks among this session's rows, so
                // ordering within a session depends on that helper.
                tmpm.Ticks = MessageCacheManager.GetMaxTicks<MessageItem>($"AND SessionID={session.SessionID}");

                tmpm.MsgType = msgtype;


                //客户端的消息编号
                tmpm.ClientMsgID = msgid;
                tmpm.Content = content;

                tmpm.SessionID = session.SessionID;

                // Status 1 is the pending state; DispatchSessionMessage later overwrites it with 2
                // or 3, matching the row by ClientMsgID.
                tmpm.Status = 1;


                tmpm.OperatorID = Config.OperatorID.ToString();
                tmpm.OperatorName = Config.OperatorName;

                tmpm.SysID = sysid;

                // The row must be cached before dispatch, because both status updates in
                // DispatchSessionMessage find it by ClientMsgID.
                MessageCacheManager.AddCacheModel(tmpm);

                DispatchSessionMessage(session, tmpm, false);


            }
            catch (Exception ex)
            {
                // Only failures up to the hand-off are logged here, since the send itself runs
                // later on a pool thread.
                LogManager.WriteLog(ex.ToString());
            }

        }

        //发文本消息
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DispatchSessionMessage(SessionItem session, MessageItem msg, bool notify = false)
        {
            //新线程发送消息，解决UI阻塞问题。
            new Action(() => {

                //消息入数据库，发送
                msg.Status = 1;

                // Runs inside the delegate started by BeginInvoke, so the caller returns before
                // the socket send completes.
                bool res = SocketClient.GetInstance().Send($"client:sendmsgAsync:{JsonConverter.ToString(msg)}");

                if (res == true)
                {
                    // MsgType 3 is the type SendMaterialMsg uses; for it the page is told the
                    // client id and SysID, and the outgoing-message sound plays.
                    if (msg.MsgType == 3)
                    {
                        this.ExecJavaScript($"QQE.remsg({ToJsString(msg.ClientMsgID)},{msg.SysID});");


                        ConfigHelper.PlaySoundNotify(SoundNotifyType.OutMsg);
                    }

                    //消息发送成功
                    msg.Status = 2;
                    // On success SysID is stored too; Content is saved as base64 of its UTF-8
                    // bytes, e.g. "hi" becomes "aGk=".
                    MessageCacheManager.UpdateCacheModel(new Dictionary<string, object>()
                    {
                        {"Status",msg.Status},{"SysID",msg.SysID},{ "Content",Convert.ToBase64String(Encoding.GetEncoding("utf-8").GetBytes(msg.Content)) }


                    }, $"ClientMsgID='{EscapeSql(msg.ClientMsgID)}'");

                }
                else
                {

                    //消息发送失败
                    msg.Status = 3;
                    // The failure path writes only Status and the encoded Content, leaving SysID
                    // as cached.
                    MessageCacheManager.UpdateCacheModel(new Dictionary<string, object>()
                    {
                        {"Status",msg.Status },{ "Content",Convert.ToBase64String(Encoding.GetEncoding("utf-8").GetBytes(msg.Content))}

                    }, $"ClientMsgID='{EscapeSql(msg.ClientMsgID)}'");
                }

            }).BeginInvoke(null, null);
        }
        #endregion

        private static string EscapeSql(string value)
        {
            // Doubles each single quote so the value can sit inside '...' in a filter, e.g. O'Neil
            // becomes O''Neil; null stays null.
            return value == null ? null : value.Replace("'", "''");
        }

        private static string ToJsString(string value)
        {
            // Produces a single-quoted, escaped JavaScript literal; null is treated as empty, so
            // it yields ''.
            return JsonConvert.ToString(value ?? string.Empty, '\'');
        }

        private static string ToJsChatArg(string visitorid)
        {
            // Wraps a JSON-quoted id in braces and then quotes the whole text, so for v1 the page
            // receives the string '{visitorid:"v1"}', not an object.
            return ToJsString("{visitorid:" + JsonConvert.ToString(visitorid ?? string.Empty) + "}");
        }


        /// <summary>
        /// 接受其他操作员推送的消息
        /// </summary>
        /// <param name="data"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RePushMsg(JObject data)
        {
            if (data == null)
            {
                return;
            }

            string visitorid = Convert.ToString(data["visitorid"]);

            string clientmsgid = Convert.ToString(data["clientmsgid"]);

            // A pushed message is handled only if it is already in the local cache; otherwise it
            // is ignored.
            var memsg = MessageCacheManager.GetCacheModel<MessageItem>($"AND ClientMsgID='{EscapeSql(clientmsgid)}'", "");


            if (memsg == null)
            {
                return;
            }

            var session = SessionCacheManager.GetCacheModel<SessionItem>($"AND VisitorID='{EscapeSql(visitorid)}'", "");

            //判断会话是否存在，如果不存在，从服务端加载会话
            #region MyRegion
            if (session == null)
            {

                // With no cached session, the page is asked to load the chat and the pushed
                // message is dropped rather than queued.
                ExecJavaScript($"QQE.chat({ToJsChatArg(visitorid)});");


                return;

            }
            #endregion



            // A type of 2 only plays the status sound; 3 sends the cached message to the server
            // again through DispatchSessionMessage; any other value does nothing.
            if (MessageItem.GetMyMsgType(memsg) == 2)
            {

                //其他客服消息
                new Action(() => {
                    ConfigHelper.PlaySoundNotify(SoundNotifyType.StatusTip);
                }).BeginInvoke(null, null);
            }
            else if (MessageItem.GetMyMsgType(memsg) == 3)
            {
                //推送消息到游览器
                DispatchSessionMessage(session, memsg, true);
            }
        }

        //发送图文消息
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SendMaterialMsg(string content, int contenttype, SessionItem session, string appdata)
        {



            new Action(() => {

                // The client id is a new GUID plus ':' plus the current tick count, which keeps
                // ids distinct across rapid sends.
                SendChatMessage($"{ Guid.NewGuid() }:{DateTime.Now.Ticks}", content, session, 3);

            }).BeginInvoke(null, null);

        }



        //接受chat请求
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AcceptChat(string visitorid)
        {
            var session = SessionCacheManager.GetCacheModel<SessionItem>($"AND VisitorID='{EscapeSql(visitorid)}'", "");

            //判断会话是否存在，如果不存在，从服务端加载会话
            if (session == null)
            {

                ExecJavaScript($"QQE.chat({ToJsChatArg(visitorid)});");


                return;

            }

            new Action(() => {

                // Command format is client:accept_req:{visitor}:{operator}; only the boolean
                // result of Send is checked.
                string data = $"client:accept_req:{session.VisitorID}:{Config.OperatorID}";

                if (false == SocketClient.GetInstance().Send(data))
                {
                    Util.DefaultMsgBox.Show("服务器无响应,请稍后重试！");

                    return;
                }

            }).BeginInvoke(null, null);
        }

        //转移会话请求
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void TransferChat(string visitorid,long targetoperatorid,string remark)
        {
            var session = SessionCacheManager.GetCacheModel<SessionItem>($"AND VisitorID='{EscapeSql(visitorid)}'", "");


            if (session == null)
            {
                ExecJavaScript($"QQE.chat({ToJsChatArg(visitorid)});");


                return;
            }

            // The target check comes after the session lookup, so a missing session still triggers
            // QQE.chat even when the target is 0.
            if (targetoperatorid == 0)
            {
                return;
            }

            new Action(() => {

                // Fields are joined with ':' in the order visitor, target operator, remark.
                string data = $"client:transfer_req:{session.VisitorID}:{targetoperatorid}:{remark}";

                if (false == SocketClient.GetInstance().Send(data))
                {
                    Util.DefaultMsgBox.Show("服务器无响应,请稍后重试！");

                    return;
                }
            }).BeginInvoke(null, null);
        }

        //接收转移会话
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AcceptTransferChat(string sessionids)
        {
            try
            {
                // sessionids is passed through as given, without being split or checked per id.
                if (string.IsNullOrEmpty(sessionids))
                {
                    return;
                }

                new Action(() => {

                    bool res = SocketClient.GetInstance().Send($"client:transfer_accept:{sessionids}:{Config.OperatorID}");


                    if (res == true)
                    {

                        return;
                    }
                    else
                    {
                        Util.DefaultMsgBox.Show("服务器无响应,请稍后重试！");

                        return;
                    }

                }).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogManager.WriteLog(ex.ToString());
            }
        }

        //拒绝转移会话
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RejectTransferChat(string sessionids)
        {
            try
            {
                if (string.IsNullOrEmpty(sessionids))
                {
                    return;
                }

                new Action(() => {

                    // Same shape as the accept command, but with the transfer_byreject verb.
                    bool res = SocketClient.GetInstance().Send($"client:transfer_byreject:{sessionids}:{Config.OperatorID}");


                    if (res == true)
                    {

                        return;
                    }
                    else
                    {
                        Util.DefaultMsgBox.Show("服务器无响应,请稍后重试！");

                        return;
                    }

                }).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogManager.WriteLog(ex.ToString());
            }
        }

        //关闭会话
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CloseChat(string visitorid)
        {
            try
            {
                var session = SessionCacheManager.GetCacheModel<SessionItem>($"AND VisitorID='{EscapeSql(visitorid)}'", "");


                if (session == null)
                {
                    ExecJavaScript($"QQE.chat({ToJsChatArg(visitorid)});");


                    return;
                }

                //自动回复中
                if (session.AutoReply == 1)
                {
                    // This changes only the cached Status; the local session object keeps
                    // AutoReply 1, so the check further down still sees it.
                    SessionCacheManager.UpdateCacheModel(new Dictionary<string, object>() {{ "Status" , 0 }}, $"VisitorID='{EscapeSql(visitorid)}'");
                }

                if (session.SessionStatus == 3)
                {
                    // For status 3, the page is first shown status 10, and then the cache is set
                    // to State_Close in the background.
                    ExecJavaScript($"QQE.updatesessionstatic({ToJsString(session.VisitorID)},10);");

                    new Action(() => {

                        //将会话标为已关闭
                        SessionCacheManager.UpdateCacheModel(new Dictionary<string, object>() {{ "SessionStatus" , (int)SessionItem.SessionCons.State_Close }}, $"VisitorID='{EscapeSql(visitorid)}'");
                    }).BeginInvoke(null, null);
                }
                else if (session.SessionStatus == 4)
                {
                    // Status 4 is not closed here; it is handed to QueueSessionUpdate by
                    // SessionID.
                    QueueSessionUpdate(session.SessionID);
                }
                else
                {
                    if (session.AutoReply == 1)
                    {
                        new Action(() => {
                            string data = $"client:chat:{session.VisitorID}";
                            // In any other status an auto-reply session is re-announced to the
                            // server with client:chat; the Send result is ignored.
                            SocketClient.GetInstance().Send(data);
                        }).BeginInvoke(null, null);
                    }

                    // Sends the current status to the page unchanged.
                    ExecJavaScript($"QQE.updatesessionstatic({ToJsString(session.VisitorID)},{session.SessionStatus});");

                    //未处理且我用户锁定的客户
                    bool isMyLock = StatusHelper.CheckIsMyLockVisitor(visitorid, Convert.ToString(AppGlobal.CurrentSelected)) == 0;

                    if (isMyLock)
                    {
                        // The session is read again so the serialized object includes the Status
                        // change written above; the JSON is placed directly into the script as an
                        // object literal.
                        session = SessionCacheManager.GetCacheModel<SessionItem>($"AND VisitorID='{EscapeSql(visitorid)}'", "");

                        ExecJavaScript($"QQE.updatesession({JsonConvert.SerializeObject(session, Formatting.None)});");
                    }
                }

            }
            catch (Exception ex)
            {
                LogManager.WriteLog(ex.ToString());



            }
        }
    }
}
