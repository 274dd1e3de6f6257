using Net.HtmlUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using WCClient.Code;
using WCClient.Code.Models;
using ThoughtWorks.QRCode.Codec;
using System.Data.SQLite;
using System.Web;
using Microsoft.CSharp.RuntimeBinder;

namespace WCClient.Forms
{
    public partial class frmMain : Formium
    {
        private readonly object acceptChatSync = new object();

        #region 重新推送消息

        /// <summary>
        /// 重新推送消息
        /// </summary>
        /// <param name="data">消息数据</param>
        public void RePushMsg(JObject data)
        {
            if (data == null)
                return;

            string visitorid = data["visitorid"].ToString();
            string clientmsgid = data["clientmsgid"].ToString();
            MessageItem msgItem = MessageCacheManager.GetCacheModel<MessageItem>("ClientMsgID = @ClientMsgID", clientmsgid);
            if (msgItem == null)
                return;

            SessionItem session = SessionCacheManager.GetCacheModel<SessionItem>("VisitorID=@VisitorID", visitorid);
            if (session == null)
            {
                // When the visitor has no cached session, the web view is asked to reload that
                // chat instead of acting on it.
                browser.ExecFunction("Controler.refreshchat", visitorid);
                return;
            }

            bool retryCond1 = msgItem.MessageState == 2;
            if (retryCond1)
            {
                // State 2 is retried on a pool thread through RetrySendMessage with false. State 3
                // is dispatched on the calling thread with true. Any other state leaves the
                // message as it is.
                new Action(() => RetrySendMessage(session, msgItem, false)).BeginInvoke(null, null);
                return;
            }

            bool retryCond2 = msgItem.MessageState == 3;
            if (retryCond2)
            {
                DispatchMessage(session, msgItem, true);
            }
        }
        #endregion
        #region 重新发送消息(资料库素材，需要传附件参数)


        /// <summary>
        /// 发送资料库素材消息
        /// </summary>
        /// <param name="content">文件内容</param>
        /// <param name="contenttype">消息类型</param>
        /// <param name="session">会话数据</param>
        /// <param name="appdata">应用数据</param>
        public void SendMaterialMsg(string content, int contenttype, SessionItem session , string appdata)
        {
            //用来传参传给回调
            this.session = session;
            // These fields carry the values to the send callback. They always hold the latest
            // call's values.
            this.contenttype = contenttype;
            this.appdata = appdata;

            new Action(() => SendMessage(session, content)).BeginInvoke(null, null);
        }
        #endregion
        #region 与新接入的访客客户会话
        /// <summary>
        /// 与新接入的访客客户会话
        /// </summary>
        /// <param name="visitorid">访客id</param>
        public void AcceptChat(string visitorid)
        {
            // AcceptChatFunc takes no arguments and reads these fields, so each background call sets
            // them again from its own values, one call at a time.
            this.visitorid = visitorid;
            SessionItem acceptSession = SessionCacheManager.GetCacheModel<SessionItem>("VisitorID=@VisitorID", visitorid);
            this.session = acceptSession;

            if (this.session == null)
            {
                browser.ExecFunction("Controler.refreshchat", visitorid);
                return;
            }

            new Action(() =>
            {
                lock (acceptChatSync)
                {
                    this.visitorid = visitorid;
                    this.session = acceptSession;
                    AcceptChatFunc();
                }
            }).BeginInvoke(null, null);
        }
        #endregion
        #region 转组内其它坐席

        /// <summary>
        /// 转组内其它坐席
        /// </summary>
        /// <param name="visitorid">访客id</param>
        /// <param name="targetoperatorid">目标坐席id</param>
        /// <param name="remark">备注</param>
        public void TransferChat(string visitorid, long targetoperatorid, string remark)
        {
            this.visitorid = visitorid;
            this.targetoperatorid = targetoperatorid;
            this.remark = remark;
            this.session = SessionCacheManager.GetCacheModel<SessionItem>("VisitorID=@VisitorID", visitorid);

            if (this.session == null)
            {
                browser.ExecFunction("Controler.refreshchat", visitorid);
                return;
            }

            // A zero target ends here with no transfer, after the fields above are already set.
            if (targetoperatorid == 0)
                return;

            new Action(TransferGroupChatFunc).BeginInvoke(null, null);
        }
        #endregion
        #region 转技能组
        /// <summary>
        /// 转技能组
        /// </summary>
        /// <param name="visitorid">访客id</param>
        /// <param name="targetoperatorid">目标坐席id</param>
        /// <param name="remark">备注</param>
        /// <param name="targeturl">目标地址</param>
        /// <param name="targetaccountid">目标账号id</param>
        public void TransferOut(string visitorid, long targetoperatorid, string remark, string targeturl, long targetaccountid)
        {
            this.visitorid = visitorid;
            this.targetoperatorid = targetoperatorid;
            this.remark = remark;
            this.targeturl = targeturl;
            this.targetaccountid = targetaccountid;

            SessionItem session = SessionCacheManager.GetCacheModel<SessionItem>("VisitorID=@VisitorID", visitorid);
            if (session == null)
            {
                browser.ExecFunction("Controler.refreshchat", visitorid);
                return;
            }

            // The session found here is captured by the lambda, so this.session is not changed.
            new Action(() => TransferOutCore(session)).BeginInvoke(null, null);
        }
        #endregion
        #region 同意转入会话
        /// <summary>
        /// 同意转入会话
        /// </summary>
        /// <param name="sessionids">会话id</param>
        public void AcceptTransferChat(string sessionids)
        {
            try
            {
                if (string.IsNullOrEmpty(sessionids))
                    return;

                // The catch covers only starting the work. An exception thrown inside TransAccept
                // stays with the delegate call, which is never ended here.
                new Action(() => TransAccept(sessionids)).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                ShowError("AcceptTransferChat" + " 错误：" + ex.ToString());
            }

        }
        #endregion
        #region 拒绝转入会话
        /// <summary>
        /// 拒绝转入会话
        /// </summary>
        /// <param name="sessionids">会话id</param>
        public void RejectTransferChat(string sessionids)
        {
            try
            {
                if (string.IsNullOrEmpty(sessionids))
                    return;

                // As with accepting, failures inside TransReject do not reach this catch.
                new Action(() => TransReject(sessionids)).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                ShowError("RejectTransferChat" + " 错误：" + ex.ToString());
            }
        }
        #endregion
        #region 结束与访客会话
        public void CloseChat(string visitorid)
        {
          
            try
            {

                SessionItem session = SessionCacheManager.GetCacheModel<SessionItem>("VisitorID=@VisitorID", visitorid);

                if (session == null)
                {
                    browser.ExecFunction("Controler.refreshchat", visitorid);
                    return;
                }

                if (session.TransferState == 1)
                {
                    // Only the cached row is reset here. The local session still holds
                    // TransferState 1, so the check further down still removes the session from
                    // the server.
                    SessionCacheManager.UpdateCacheModel<SessionItem>(new Dictionary<string, object> { { "TransferState", 0 } }, "VisitorID=@VisitorID", visitorid);
                }

                if (session.ChatState == 3)
                {
                    // For state 3 the web view closes the chat first. Closing on the server,
                    // appending the close message and reporting it then run in that order on a
                    // pool thread.
                    browser.ExecFunction("Controler.closechat", session.VisitorID);

                    new Action(() =>
                    {
                        APIImpl.CloseSession(session, true, true);

                        MessageItem msg = MessageHelper.AppendCloseChatMsg(session.VisitorID.ToStr(), session.IMOperatorID.ToStr(), AppGlobal.CurrentSelected, session.SessionID);

                        APIImpl.ReportMessage(session, msg, true);
                    }).BeginInvoke(null, null);
                    return;
                }

                if (session.ChatState == 4)
                {
                    // A session in state 4 is only refreshed and never closed here.
                    RefreshSession(session);
                    return;
                }

                if (session.TransferState == 1)
                {
                    new Action(() => GarteroAPIServer.RemoveSession(session)).BeginInvoke(null, null);
                }

                browser.ExecFunction("Controler.closechat", session.VisitorID, session.ChatState);

                // Only the chat currently selected is shown again after closing.
                if (string.Compare(visitorid, AppGlobal.CurrentSelected.ToString()) == 0)
                {
                    // The session is read again so that showchat gets the cached row with the
                    // reset TransferState, not the copy taken before the update.
                    session = SessionCacheManager.GetCacheModel<SessionItem>("VisitorID=@VisitorID", visitorid);
                    browser.ExecFunction("Controler.showchat", session.ToJson(Formatting.None));
                }
            }
            catch (Exception ex)
            {
                ShowError("CloseChat" + " 错误：" + ex.ToString());
            }

        }
        #endregion
        #region 拒绝访客会话
        /// <summary>
        /// 拒绝访客会话
        /// </summary>
        /// <param name="visitorid">访客id</param>
        public void RefuseChat(string visitorid)
        {
          
            try
            {
                SessionItem session = SessionCacheManager.GetCacheModel<SessionItem>("VisitorID=@VisitorID", visitorid);
                if (session == null)
                {
                    browser.ExecFunction("Controler.refreshchat", visitorid);
                    return;
                }

                // Only a session in state 2 can be refused. Any other state is ignored.
                if (session.ChatState != 2)
                    return;

                new Action(() => APIImpl.CloseSession(session, false, false)).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                ShowError("RefuseChat" + " 错误：" + ex.ToString());
            }
        }
        #endregion
    }
}
