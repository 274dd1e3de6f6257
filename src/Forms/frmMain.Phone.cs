/*
 * Handlers on the main form that the embedded web page or other forms call to act on a visitor's
 * chat session, plus shortcuts that open the client's secondary windows. Most visitor actions find
 * the cached SessionItem under PoolKeys.VisitorSession plus the visitor id, then switch to the
 * form's UI thread with Invoke. They then send a SocketMessage through SocketUserAgent.Instance or
 * call API.Service, and report the outcome back to the page with ShowScript or in an alert window.
 * Each Invoke body is an async lambda cast to Action, so it runs as async void and its exceptions
 * never reach the caller of Invoke. For that reason each body has its own try/catch, and the outer
 * catch only covers failures of the lookup or of Invoke itself.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.Json;
using WCClient.Code.Models;

namespace WCClient.Forms
{
	public partial class frmMain : Net.HtmlUI.Formium
    {
        /// <summary>
        /// Asks the visitor to rate the chat and tells the page whether the request succeeded.
        /// </summary>
        public void InviteScore(string visitorid)
        {
            try
            {
                // The session is read on the calling thread before marshalling; with no cached
                // session nothing is sent and the page gets no reply.
                var session = SessionCacheManager.GetCacheModel<SessionItem>(PoolKeys.VisitorSession + visitorid);
                if (session is null)
                {
                    return;
                }
                // Invoke returns once the lambda reaches its first await, so the socket request
                // finishes later on the UI thread.
                Invoke((Action)(async () =>
                {
                    try
                    {
                    // The invitation text comes from UserSetting.AskReply, and it goes to the
                    // session's receiver and its cc list.
                    SocketMessage msg = new SocketMessage("invitescore")
                    {
                        ReceiveId = session.receive_id,
                        CcList = session.cc_list.ToArray(),
                        VisitorId = visitorid,
                        Content = UserSetting.AskReply,
                        NotConnection = UserSetting.IsForNotification
                    };
                    RequestSocketResult result = await SocketUserAgent.Instance.InviteScore(session, msg);
                    if (result.Success)
                    {
                        // The page tells the two outcomes apart by the id suffix: for visitor
                        // "abc" success is reported as "abc_0" and failure as "abc_1".
                        this.ShowScript(Languages.GetConfigText(LangKeys.InviteEvaluateSuccess), visitorid + "_0");
                    }
                    else
                    {
                        this.ShowScript(Languages.GetConfigText(LangKeys.InviteEvaluateFail), visitorid + "_1");
                    }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Error("此方法会被接待中心调用：" + ex.ToString());
                    }
                }));
            }
            catch (Exception ex)
            {
                LogHelper.Error("此方法会被接待中心调用：" + ex.ToString());
            }
        }

        /// <summary>
        /// 发起内部会话
        /// </summary>
        public void StartInnerChat(long receiver)
        {
            try
            {
                // The new window is created inside Invoke so that it belongs to the form's UI
                // thread, whichever thread made the call.
                Invoke((Action)(() =>
                {
                    StartNewInnerChat startNewInnerChat = new StartNewInnerChat()
                    {
                        ReceiverId = receiver
                    };
                    startNewInnerChat.Show();
                }));
            }
            catch (Exception ex)
            {
                LogHelper.Error("此方法会被接待中心调用：" + ex.ToString());
            }
        }
        /// <summary>
        /// 发起微聊
        /// </summary>
        public void StartWeChat(JObject data)
        {
            try
            {
                // The JObject is handed to the window unchanged; reading it is left to
                // frmStartWeChat.
                Invoke((Action)(() =>
                {
                    frmStartWeChat chat = new frmStartWeChat()
                    {
                        Data = data
                    };
                    chat.Show();
                }));
            }
            catch (Exception ex)
            {
                LogHelper.Error("此方法会被接待中心调用：" + ex.ToString());
            }
        }
        /// <summary>
        /// 客服消息重发
        /// </summary>
        public void ResendMsg(SessionItem session, string clientmsgid)
        {
            try
            {
                // Unlike the id-based handlers, the session object is passed in by the caller, so
                // the null check happens here on the UI thread instead of through a cache lookup.
                Invoke((Action)(async () =>
                {
                    if (session is null)
                    {
                        return;
                    }
                    try
                    {
                        // The message is rebuilt from the session by its client message id; if
                        // that id is not found, the resend is dropped without any alert.
                        SocketMessage msg = SocketMessage.FromClientMsgId(session, clientmsgid);
                        if (msg is null)
                        {
                            return;
                        }
                        // The stored id and snapshot key and URL are cleared before Resend, so the
                        // copy that goes out again carries none of them.
                        msg.Id = 0;
                        msg.SnapshotKey = string.Empty;
                        msg.SnapshotUrl = string.Empty;
                        msg.Resend(msg.Content);

                        // Resent text goes through the same sensitive-word check as a new message;
                        // a failure shows the alert built from the check's message and nothing is
                        // sent.
                        ExecuteResult execute = await SensitiveService.SensitiveCheck(msg.Content, session);
                        if (!execute.Success)
                        {
                            this.ShowScript(msg.GetSendAlert(execute.Message));
                            return;
                        }

                        SocketResponse result = await SocketUserAgent.Instance.ResendMsgAsync(session, msg);
                        // After-touch logging runs on a background thread so that
                        // DocumentHelper.addAfterTouch does not hold up the UI thread; it starts
                        // only after the resend request has returned.
                        if (UserSetting.IsLogAfterTouch)
                        {
                            new Thread(() =>
                            {
                                if (DocumentHelper.addAfterTouch(session, msg))
                                {
                                    string object_id = msg.VisitorId;
                                    // The log is filed under the visitor id, except for contact
                                    // messages, which use the message's user id.
                                    if (msg.IsContactMsg())
                                    {
                                        object_id = msg.UserId;
                                    }
                                    var log = new RequestLog(object_id)
                                    {
                                        touch_count = new RequestLog.touch()
                                        {
                                            object_id = object_id
                                        }
                                    };
                                    // SendLog runs back on a thread owned by this form, because
                                    // the worker thread must not touch the client form directly.
                                    FormHelper.InvokeOwned(this, () =>
                                    {
                                        Program.MainForm.FormClient.SendLog(log, RequestLog.Action.count, RequestLog.Modular.touch);
                                    });
                                }
                            })
                            { IsBackground = true }.Start();
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Error($"此方法会被接待中心调用：" + ex.ToString());
                    }
                }));
            }
            catch (Exception ex)
            {
                LogHelper.Error($"此方法会被接待中心调用：" + ex.ToString());
            }
        }
        /// <summary>
        /// 客服消息撤回
        /// </summary>
        public void UndoMsg(SessionItem session, string clientmsgid)
        {
            try
            {
                Invoke((Action)(async () =>
                 {
                     try
                     {
                         // A message that can no longer be found still gives the agent feedback:
                         // an alert window shows the default revoke-failure text from the language
                         // file.
                         SocketMessage msg = SocketMessage.FromClientMsgId(session, clientmsgid);
                         if (msg is null)
                         {
                             // The alert receives a callback, and calling it with a string sets
                             // the text to display.
                             FormHelper.OpenOwnedForm<frmUndoAlert>(this, false, (send) =>
                             {
                                 send?.Invoke(Languages.GetLangText(LangKeys.SystemFlowRevokeDefaultMsg));
                             });
                             return;
                         }
                         SocketResponse result = await SocketUserAgent.Instance.UndoMsgAsync(session, msg);
                         if (result.Success)
                         {
                             // On success the page replaces the message, found by its client
                             // message id, with the localized "message withdrawn" text; the
                             // trailing true is passed through to the page script as is.
                             this.WebBrowser.ShowScript("updateUndoText", msg.ClientMsgId, Languages.GetLangText(LangKeys.UpdateUndoMsg), true);
                         }
                         else
                         {
                             // A failed revoke shows the server's reason from result.Message in
                             // the same alert window.
                             FormHelper.OpenOwnedForm<frmUndoAlert>(this, false, (send) =>
                             {
                                 send?.Invoke(result.Message);
                             });
                         }
                     }
                     catch (Exception ex)
                     {
                         LogHelper.Error($"此方法会被接待中心调用：" + ex.ToString());
                     }
                 }));
            }
            catch (Exception ex)
            {
                LogHelper.Error($"此方法会被接待中心调用：" + ex.ToString());
            }
        }

        /// <summary>
        /// 客服评价工单
        /// </summary>
        public void EvaluateChat(string visitorid, int evaluateid, string evaluate, string remark)
        {
            try
            {
                Invoke((Action)(async () =>
                 {
                     try
                     {
                         var session = SessionCacheManager.GetCacheModel<SessionItem>(PoolKeys.VisitorSession + visitorid);
                         if (session is null)
                         {
                             return;
                         }

                         // The request sends the service id and work order id taken from the
                         // cached session, together with the chosen rating id and the signed-in
                         // user's auth info.
                         var data = await API.Service.EvaluateWorkOrderAsync(WCClient.Code.Rooter.WorkOrderEvaluateAPI,
                                    this.dragWindow.AuthInfo,
                                    session.service_id,
                                    session.work_order_id,
                                    evaluateid);
                         // result is nullable, so a missing response and a missing result flag are
                         // both reported as a generic upload failure.
                         if (data == null || data.result == null)
                         {
                             this.ShowScript(Languages.GetConfigText(LangKeys.FailUploadEvaluate));
                             return;
                         }
                         if (data.result.Value)
                         {
                             this.ShowScript(Languages.GetConfigText(LangKeys.SuccessUploadEvaluate));
                             // The page's work order entry is updated with the rating text passed
                             // in, not with anything returned by the server.
                             this.WebBrowser.ShowScript("updateWorkOrderEvaluate", session.work_order_id, evaluate);
                         }
                         else
                         {
                             // A false result shows the server's own description instead of a
                             // localized message.
                             this.ShowScript(data.description);
                         }
                     }
                     catch (Exception ex)
                     {
                         LogHelper.Error($"此方法会被接待中心调用：" + ex.ToString());
                     }
                 }));
            }
            catch (Exception ex)
            {
                LogHelper.Error($"此方法会被接待中心调用：" + ex.ToString());
            }
        }

        /// <summary>
        /// Sends the visitor's current work order rating data to the page's editor script; unlike
        /// the other handlers it runs on the calling thread without Invoke.
        /// </summary>
        public void ShowChatEvaluate(string visitorid)
        {
            try
            {
                var session = SessionCacheManager.GetCacheModel<SessionItem>(PoolKeys.VisitorSession + visitorid);
                JObject obj = null;
                if (session is null)
                {
                    // With no cached session the page still gets called, with an empty object, so
                    // the editor opens with no stored data.
                    obj = new JObject();
                }
                else
                {
                    obj = JMsgFactory.ToJObject(session.evaluate);
                    // JObject.Add throws if the rating data already holds a property of the same
                    // name; that exception lands in the catch below and the page is not called.
                    obj.Add("work_order_id", session.work_order_id);
                    obj.Add("is_agent_evaluate", session.is_agent_evaluate);
                }
                // The form's window handle goes to the script with the JSON so that the page can
                // refer back to this window.
                this.ShowScript("editWorkOrder", obj.ToString(Formatting.None), this.Handle);
            }
            catch (Exception ex)
            {
                LogHelper.Error($"此方法会被接待中心调用：" + ex.ToString());
            }
        }
        /// <summary>
        /// 访客加入黑名单
        /// </summary>
        public void AddVisitorBlack(string visitorid)
        {
            try
            {
                Invoke((Action)(async () =>
                {
                    try
                    {
                        var session = SessionCacheManager.GetCacheModel<SessionItem>(PoolKeys.VisitorSession + visitorid);
                        if (session is null)
                        {
                            return;
                        }
                        // The blacklist request is a system message in the visitor's role with
                        // IsAlert set, addressed like chat traffic to the session's receiver and
                        // cc list; the localized text becomes its content.
                        SocketMessage msg = new SocketMessage("system")
                        {
                            ContentType = MessageContentType.system.ToString(),
                            OperateType = SocketOperateType.AddVisitorBlack,
                            Content = Languages.GetLangText(LangKeys.SystemFlowAddVisitorBlack),
                            VisitorId = session.visitor_id,
                            Role = MessageRole.visitor.ToString(),
                            ReceiveId = session.receive_id,
                            CcList = session.cc_list.ToArray(),
                            IsAlert = true
                        };
                        // The returned result is not checked here, so the agent gets no success or
                        // failure notice from this method.
                        await SocketUserAgent.Instance.AddVisitorBlackAsync(session, msg);
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Error($"此方法会被接待中心调用：" + ex.ToString());
                    }
                }));
            }
            catch (Exception ex)
            {
                LogHelper.Error($"此方法会被接待中心调用：" + ex.ToString());
            }
        }
        /// <summary>
        /// 取消倒计时
        /// </summary>
        public void CancelCountDown(string visitorid)
        {
            try
            {
                // Countdowns are cancelled across the whole UI when TurnoffWaiting is 1 or when
                // the visitor id matches FormClientControl.ClientId exactly by ordinal comparison.
                bool transfer = UserSetting.TurnoffWaiting == 1;
                if (transfer || visitorid.CompareOrdinal(FormClientControl.ClientId) == 0)
                {
                    ExcuteScriptToUI("cancelAllCountDown");
                }
                else
                {
                    // do/while(false) runs once; continue jumps to the false condition and leaves
                    // the loop, so a visitor without an open message window is skipped quietly.
                    do
                    {
                        MessageForm form = GetBoxByClientId(visitorid) as MessageForm;
                        if (form is null)
                        {
                            continue;
                        }
                        // The form's CancelCountDown runs on the UI thread through Invoke, because
                        // this method may be called from another thread.
                        Invoke(new Action(() => form.CancelCountDown()));
                    } while (false);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error($"此方法会被接待中心调用：" + ex.ToString());
            }
        }
        /// <summary>
        /// 访客移出黑名单
        /// </summary>
        public void RemoveVisitorBlack(string visitorid)
        {
            try
            {
                // Builds the same system message as AddVisitorBlack, changing only the operation
                // type and the localized text.
                Invoke((Action)(async () =>
                {
                    try
                    {
                        var session = SessionCacheManager.GetCacheModel<SessionItem>(PoolKeys.VisitorSession + visitorid);
                        if (session is null)
                        {
                            return;
                        }
                        SocketMessage msg = new SocketMessage("system")
                        {
                            ContentType = MessageContentType.system.ToString(),
                            OperateType = SocketOperateType.RemoveVisitorBlack,
                            Content = Languages.GetLangText(LangKeys.SystemFlowRemoveVisitorBlack),
                            VisitorId = session.visitor_id,
                            Role = MessageRole.visitor.ToString(),
                            ReceiveId = session.receive_id,
                            CcList = session.cc_list.ToArray(),
                            IsAlert = true
                        };
                        await SocketUserAgent.Instance.RemoveVisitorBlackAsync(session, msg);
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Error($"此方法会被接待中心调用：" + ex.ToString());
                    }
                }));
            }
            catch (Exception ex)
            {
                LogHelper.Error($"此方法会被接待中心调用：" + ex.ToString());
            }
        }
        /// <summary>
        /// 编辑访客黑名单
        /// </summary>
        /// <param name="visitorid">访客ID</param>
        /// <param name="expirekind">过期类型</param>
        public void EditVisitorBlack(string visitorid, int expirekind = 1)
        {
            try
            {
                Invoke((Action)(async () =>
                {
                    try
                    {
                        var session = SessionCacheManager.GetCacheModel<SessionItem>(PoolKeys.VisitorSession + visitorid);
                        if (session is null)
                        {
                            return;
                        }
                        SocketMessage msg = new SocketMessage("system")
                        {
                            ContentType = MessageContentType.system.ToString(),
                            OperateType = SocketOperateType.EditVisitorBlack,
                            Content = Languages.GetLangText(LangKeys.SystemFlowEditVisitorBlack),
                            VisitorId = session.visitor_id,
                            Role = MessageRole.visitor.ToString(),
                            ReceiveId = session.receive_id,
                            CcList = session.cc_list.ToArray(),
                            IsAlert = true,
                            ExpireKind = expirekind
                        };
                        // As with the add and remove requests, the outcome is not reported back to
                        // the page.
                        await SocketUserAgent.Instance.EditVisitorBlackAsync(session, msg);
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Error($"此方法会被接待中心调用：" + ex.ToString());
                    }
                }));
            }
            catch (Exception ex)
            {
                LogHelper.Error($"此方法会被接待中心调用：" + ex.ToString());
            }
        }
        /// <summary>
        /// 客服设置
        /// </summary>
        public void ShowSetting()
        {
            // Windows opened with OpenForm get no owner, while the personal setting and about
            // windows below are opened as windows owned by this form.
            FormHelper.OpenForm<frmSetting>();
        }
        /// <summary>
        /// 留言
        /// </summary>
        public void ShowLeaveMessage()
        {
            FormHelper.OpenForm<frmLeaveMessage>();
        }
        /// <summary>
        /// 快捷键
        /// </summary>
        public void ShowHelp()
        {
            FormHelper.OpenForm<frmHelp>();
        }
        /// <summary>
        /// 个人设置
        /// </summary>
        public void ShowPersonalSetting()
        {
            FormHelper.OpenOwnedForm<frmPersonalSetting>(this);
        }
        /// <summary>
        /// 关于
        /// </summary>
        public void ShowAbout()
        {
            FormHelper.OpenOwnedForm<frmAbout>(this);
        }
        /// <summary>
        /// 移动坐席
        /// </summary>
        public void ShowCRM()
        {
            FormHelper.OpenForm<frmSCRM>();
        }
        /// <summary>
        /// 报表
        /// </summary>
        public void ShowReport()
        {
            FormHelper.OpenForm<frmReport>();
        }
        /// <summary>
        /// 历史
        /// </summary>
        public void ShowHistory()
        {
            FormHelper.OpenForm<frmHistory>();
        }
        /// <summary>
        /// 工单
        /// </summary>
        public void ShowWorkOrder(long id = 0)
        {
            try
            {
                frmWorkOrder form = null;
                // An existing window is found by comparing each owned form's Tag with
                // LangKeys.WorkOrderS; the first match is used.
                for (int i = 0; i < this.OwnedForms.Length; i++)
                {
                    var item = this.OwnedForms[i];
                    if (item.Tag.CompareOrdinal(LangKeys.WorkOrderS) != 0)
                    {
                        continue;
                    }
                    form = item as frmWorkOrder;
                    break;
                }
                if (form is null)
                {
                    form = new frmWorkOrder();
                    this.AddOwnedForm(form);
                    // When a new window closes, it is removed from the client form's
                    // WorkOrderForms list on that form's thread through Invoke.
                    form.FormClosed += (s, evt) =>
                    {
                        Program.MainForm.FormClient.Invoke(new Action(() =>
                        {
                            Program.MainForm.FormClient.WorkOrderForms.Remove(form);
                        }));
                    };
                }
                else
                {
                    // A reused window is restored to normal size in case it was minimized, then
                    // shown again below.
                    form.WindowState = FormWindowState.Normal;
                }
                // Selected is set before Show on both paths, so a reused window also switches to
                // the order asked for.
                form.Selected = id;
                form.Show();
            }
            catch (Exception ex)
            {
                LogHelper.Error($"显示工单报错：" + ex.ToString());
            }
        }
        /// <summary>
        /// 互动
        /// </summary>
        public void ShowInteractive()
        {
            FormHelper.OpenForm<frmInteractive>();
        }
        /// <summary>
        /// 后台处理
        /// </summary>
        public void ShowCloudTask()
        {
            FormHelper.OpenForm<frmCloudTask>();
        }
		/// <summary>
        /// 使用引导
		/// </summary>
        public void ShowGuide()
        {
            // The guide is built new on every call without FormHelper, so repeated calls can open
            // more than one guide window.
            new frmGuidePage().Show();
        }
        /// <summary>
        /// 最近会话
        /// </summary>
        public void ShowRecentChat()
        {
            // Opens the recent chats window through the same unowned FormHelper path as history
            // and reports.
            FormHelper.OpenForm<frmRecentChat>();
        }
    }
}
