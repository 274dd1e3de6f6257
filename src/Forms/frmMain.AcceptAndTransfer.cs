/*
 * Frame-facing entry points that accept, transfer, close and re-push chats, linking the local
 * session and message caches to pages in the embedded Chromium browser. Most methods first look up
 * the session by visitorid in SessionCacheManager; if none is found, they only send the visitorid
 * to the sessionframe page and stop. The heavier work is queued with delegate BeginInvoke, so the
 * caller returns at once. In AcceptChat, TransferChat and TransferOut, the frame is told about the
 * change from that worker thread once the work has finished. Cache filters are built as quoted
 * text, so strings placed in them go through SqlEscape, and strings placed in script mostly go
 * through JsString.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Management;
using System.Web;
using System.Xml;
using System.Web.Security;

using WCClient.Code;
using WCClient.Code.Models;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Core;

using Net.HtmlUI;

namespace WCClient.Forms {
    public partial class frmMain : Formium {
        /// <summary>
        /// Doubles each single quote so the value stays one literal inside '...' in a filter, for
        /// example O'Neil becomes O''Neil; null stays null.
        /// </summary>
        private static string SqlEscape(string value) {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Returns the value escaped for a JavaScript string literal and wrapped in double quotes,
        /// so it can be dropped straight into ExecuteJavascript text.
        /// </summary>
        private static string JsString(string value) {
            return HttpUtility.JavaScriptStringEncode(value, true);
        }

        /// <summary>
        /// Appends the row on a thread-pool thread and returns right away, so callers never wait on
        /// AppendMsgRow.
        /// </summary>
        private void addMsgRow(SessionItem session, MessageItem msg, bool isquerymsg = false) {
            new Action(delegate {
                AppendMsgRow(session, msg);
            }).BeginInvoke(null, null);
        }

        public void RePushMsg(JObject data) {
            if (data == null) return;
            // Both keys must be present in data; ToString on a missing key throws before any
            // lookup.
            string visitorid = data["visitorid"].ToString();
            string clientmsgid = data["klzjxChJNQ1oipPQIVS1Kr61NxKwyA6AmdItCPQ"].ToString();
            MessageItem msgitem = MessageCacheManager.GetCacheModel<MessageItem>(string.Format("ClientMsgID='{0}'", SqlEscape(clientmsgid)), "");
            // Only messages already in the local message cache, matched by client message id, are
            // re-pushed.
            if (msgitem == null) return; //服务器发来的消息并不是通过本地队列发送的
            SessionItem session = SessionCacheManager.GetCacheModel<SessionItem>(string.Format("visitorid = '{0}'", SqlEscape(visitorid)), "");
            if (session == null) {
                this.Chromium.Browser.GetFrame("sessionframe").ExecuteJavascript(string.Format("visitorid={0}", JsString(visitorid)));
                return;
            }
            // Status 2 re-reads the message from the cache on a worker thread before adding it, so
            // the row is built from the stored copy rather than from msgitem. Status 3 adds the
            // copy already in hand. Any other status does nothing.
            if (msgitem.Status == 2) {
                new Action(delegate {
                    addMsgRow(session, MessageCacheManager.GetCacheModel<MessageItem>(string.Format("ClientMsgID='{0}'", SqlEscape(clientmsgid)), ""));
                }).BeginInvoke(null, null);
                return;
            }
            if (msgitem.Status == 3) {
                addMsgRow(session, msgitem, true);
            }
        }
        public void SendMaterialMsg(string content, int contenttype, SessionItem session, string appdata) {
            new Action(delegate {
                // The null argument is passed straight to SendNormalMessage; the send runs on a
                // worker thread, so errors there do not reach this caller.
                SendNormalMessage(session, content, null, contenttype, appdata);
            }).BeginInvoke(null, null);
        }
        public void AcceptChat(string visitorid) {
            SessionItem session = SessionCacheManager.GetCacheModel<SessionItem>(string.Format("visitorid = '{0}'", SqlEscape(visitorid)), "");
            if (session == null) {
                this.Chromium.Browser.GetFrame("sessionframe").ExecuteJavascript(string.Format("visitorid={0}", JsString(visitorid)));
                return;
            }

            new Action(delegate {
                // The frame is notified only after the accept overload returns, on the same worker
                // thread.
                AcceptChat(session);
                this.Chromium.Browser.GetFrame("sessionframe").ExecuteJavascript(string.Format("visitorid={0}", JsString(visitorid)));
            }).BeginInvoke(null, null);
        }
        /// <summary>
        /// 转接会话
        /// </summary>
        /// <param name="visitorid"></param>
        /// <param name="targetoperatorid"></param>
        /// <param name="remark"></param>
        public void TransferChat(string visitorid, long targetoperatorid, string remark) {
            SessionItem session = SessionCacheManager.GetCacheModel<SessionItem>(string.Format("visitorid = '{0}'", SqlEscape(visitorid)), "");
            if (session == null) {
                this.Chromium.Browser.GetFrame("sessionframe").ExecuteJavascript(string.Format("visitorid={0}", JsString(visitorid)));
                return;
            }
            // A zero target is dropped without telling the frame, unlike a missing session.
            if (targetoperatorid == 0) return;

            new Action(delegate {
                TransferChat(session, targetoperatorid, remark);
                this.Chromium.Browser.GetFrame("sessionframe").ExecuteJavascript(string.Format("visitorid={0}", JsString(visitorid)));
            }).BeginInvoke(null, null);
        }
        /// <summary>
        /// 外部调用转接会话
        /// </summary>
        /// <param name="visitorid"></param>
        /// <param name="targetoperatorid"></param>
        /// <param name="remark"></param>
        public void TransferOut(string visitorid, long targetoperatorid, string remark, string targeturl, long targetaccountid) {
            SessionItem session = SessionCacheManager.GetCacheModel<SessionItem>(string.Format("visitorid = '{0}'", SqlEscape(visitorid)), "");
            if (session == null) {
                this.Chromium.Browser.GetFrame("sessionframe").ExecuteJavascript(string.Format("visitorid={0}", JsString(visitorid)));
                return;
            }

            new Action(delegate {
                // The found session only gates the call; TransferOutChat gets the raw visitorid
                // and the target details.
                TransferOutChat(visitorid, targetoperatorid, remark, targeturl, targetaccountid);
                this.Chromium.Browser.GetFrame("sessionframe").ExecuteJavascript(string.Format("visitorid={0}", JsString(visitorid)));
            }).BeginInvoke(null, null);
        }

        //接受转接会话
        public void AcceptTransferChat(string sessionids) {
            // The catch sees only errors raised before the delegate is queued; an exception thrown
            // inside the delegate does not reach it.
            try {
                if (string.IsNullOrEmpty(sessionids)) return;

                new Action(delegate {
                    this.Chromium.Browser.GetFrame("sessionframe").ExecuteJavascript(string.Format("sessionids={0}", JsString(sessionids)));
                }).BeginInvoke(null, null);
            }
            catch (Exception ex) {
                LogHelper.WriteLog("Accept transfer session response error: " + ex.ToString());
            }
        }

        //拒绝转接会话
        public void RejectTransferChat(string sessionids) {
            try {
                // Same body as AcceptTransferChat: only the sessionids text is passed to the
                // sessionframe page.
                if (string.IsNullOrEmpty(sessionids)) return;

                new Action(delegate {
                    this.Chromium.Browser.GetFrame("sessionframe").ExecuteJavascript(string.Format("sessionids={0}", JsString(sessionids)));
                }).BeginInvoke(null, null);
            }
            catch (Exception ex) {
                LogHelper.WriteLog("Accept transfer session response error: " + ex.ToString());
            }
        }

        /// <summary>
        /// 关闭会话
        /// </summary>
        /// <param name="visitorid"></param>
        public void CloseChat(string visitorid) {
            try {
                SessionItem session = SessionCacheManager.GetCacheModel<SessionItem>(string.Format("visitorid = '{0}'", SqlEscape(visitorid)), "");
                if (session == null) {
                    this.Chromium.Browser.GetFrame("sessionframe").ExecuteJavascript(string.Format("visitorid={0}", JsString(visitorid)));
                    return;
                }

                // The cache row is set to 0, but the local session object keeps Status 1, so the
                // check further down still takes the CloseReplay branch.
                if (session.Status == 1) {
                    SessionCacheManager.UpdateCacheModel<SessionItem>(new Dictionary<string, object> { { "status", 0 } }, string.Format("visitorid = '{0}'", SqlEscape(visitorid)));
                }

                //处理skype回访，skype回访走另外一个接口
                if (session.Channel == 3) {
                    this.Chromium.Browser.GetFrame("sessionframe").ExecuteJavascript(string.Format("sessionids={0}", JsString(session.Sessionids)));
                    new Action(delegate {
                        Dictionary<string, object> updatefields = new Dictionary<string, object>();
                        updatefields.Add("status", 4);
                        updatefields.Add("reason", 0);
                        updatefields.Add("closedby", AppGlobal.CurrentSelected.ToString());
                        updatefields.Add("closedtime", DateTime.Now);
                        ReplayApi.UpdateReplay(updatefields, string.Format("sessionids = '{0}'", SqlEscape(session.Sessionids))); //修改回访状态
                    }).BeginInvoke(null, null);
                    return;
                }

                // Channel 4 only cancels the replay and returns without notifying either frame.
                if (session.Channel == 4) {
                    CancelReplay(session);
                    return;
                }

                if (session.Status == 1) {
                    new Action(delegate {
                        CloseReplay(session); //关闭回访
                    }).BeginInvoke(null, null);
                }

                // The channel is written as a bare number after the quoted sessionids.
                this.Chromium.Browser.GetFrame("sessionframe").ExecuteJavascript(string.Format("sessionids={0}&channel={1}", JsString(session.Sessionids), session.Channel));

                // Only when the closed chat is the one currently selected is the session re-read
                // and sent to the chat frame as JSON. The re-read shows the status-0 update but
                // may run before the background CloseReplay has finished.
                if (string.Compare(visitorid, AppGlobal.CurrentSelected.ToString()) == 0) {
                    session = SessionCacheManager.GetCacheModel<SessionItem>(string.Format("visitorid = '{0}'", SqlEscape(visitorid)), "");
                    this.Chromium.Browser.GetFrame("chatframe").ExecuteJavascript(string.Format("session={0}", JsonConvert.SerializeObject(session, Newtonsoft.Json.Formatting.None)));
                }
            }
            catch (Exception ex) {
                LogHelper.WriteLog("AppCallback.CloseSession" + ex.ToString());
            }
        }
    }
}
