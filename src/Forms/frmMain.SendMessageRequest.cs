/*
 * Sends operator chat messages to the web chat server and reports the outcome to the embedded
 * browser pages. requestSendMessage stores a new message in the local message cache with sendnum
 * 1, posts it to the chat_commit endpoint, and on a SessionTimeout or SessionClosed status reloads
 * the session and notifies the main frame. sendMessage posts only identifiers for a message known
 * by its clientmsgid and updates its cached sendnum. Both make the network call on the calling
 * thread and use BeginInvoke to run cache updates and JavaScript callbacks on the form's UI
 * thread. Cached rows are located with SQL-style filter strings built through toSqlStringLiteral.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace WCClient.Forms
{
    public partial class frmMain : Net.HtmlUI.Formium
    {
        /// <summary>
        /// 发送消息
        /// </summary>
        private void sendMessage(WCClient.Code.Models.SessionItem session, string visitorid, string clientmsgid, JObject data)
        {
            try
            {
                // The form fields identify the message by clientmsgid; unlike requestSendMessage,
                // no content, contenttype or appdata is posted here.
                var param = new Dictionary<string, string>();
                param.Add("sessionid", session.sessionid.ToString());
                param.Add("sid", visitorid);
                param.Add("clientmsgid", clientmsgid);
                param.Add("accessway", session.accessway.ToString());

                // The t query value is the current tick count, so each call produces a different
                // URL.
                string url = WCClient.Code.Config.ServerURL + "/" + "webchat/chat_commit?op=" + WCClient.Code.Config.AccountID + "&t=" + DateTime.Now.Ticks;
                string result = WCClient.Code.RequestCommon.HttpGetData(url, "POST", param);

                bool success = false;
                JObject obj = null;
                string statusCode = string.Empty;
                // An empty body or the literal text null leaves success false and skips parsing; a
                // body that does not parse to a JSON object leaves obj null, and the indexer then
                // throws into the catch below.
                if (!string.IsNullOrEmpty(result) && string.Compare("null", result) != 0)
                {
                    obj = JsonConvert.DeserializeObject(result) as JObject;
                    bool flag = !WCClient.Code.Common.CheckData.Check_Bool(obj["success"]);
                    if (flag)
                    {
                        success = true;
                    }
                    else
                    {
                        statusCode = (string)WCClient.Code.Common.CheckData.Check_String(obj["statusCode"]);
                    }
                }

                // BeginInvoke needs a live window handle, so when the form has no handle yet or is
                // disposed the outcome is dropped without touching the cache.
                if (!this.IsHandleCreated || this.IsDisposed)
                {
                    return;
                }

                // The cached sendnum tracks delivery: 1 while pending (set in requestSendMessage),
                // 0 after success, 2 after failure.
                this.BeginInvoke(new Action(() =>
                {
                    if (success)
                    {
                        WCClient.Code.MessageCacheManager.UpdateCacheModel<WCClient.Code.Models.MessageItem>(new Dictionary<string, object>() { { "sendnum", 0 } }, "clientmsgid = " + toSqlStringLiteral(clientmsgid));
                        return;
                    }

                    // The payload for the chat frame holds only clientmsgid and sendnum, e.g.
                    // {"clientmsgid":"abc","sendnum":2}.
                    data = new JObject();
                    data.Add("clientmsgid", clientmsgid);
                    WCClient.Code.MessageCacheManager.UpdateCacheModel<WCClient.Code.Models.MessageItem>(new Dictionary<string, object>() { { "sendnum", 2 } }, "clientmsgid = " + toSqlStringLiteral(clientmsgid));
                    data.Add("sendnum", 2);
                    this.Chromium.Browser.GetFrame("chat").ExecuteJavaScript("callbackClientsendMessage(" + JsonConvert.SerializeObject(data, Formatting.None) + ")");
                }));
            }
            catch (Exception ex)
            {
                // Any exception, including a parse failure, is only logged; no callback reaches
                // the page in that case.
                WCClient.Code.Common.LogHelper.Log("==== sendMessage:" + ex.ToString());
            }

        }

        /// <summary>
        /// 请求发送消息
        /// </summary>
        private void requestSendMessage(WCClient.Code.Models.SessionItem session, string content, int contenttype, object appdata)
        {
            try
            {
                #region 1.消息入事务表
                // sendtime comes from GetMaxTicks over this session's cached messages, not from
                // the clock.
                var msg = new WCClient.Code.Models.MessageItem()
                {
                    sendtime = WCClient.Code.MessageCacheManager.GetMaxTicks<WCClient.Code.Models.MessageItem>("sessionid = " + session.sessionid),
                };
                msg.sessionid = session.sessionid;
                msg.sender = WCClient.Code.Config.OperatorID.ToString();
                msg.sendername = WCClient.Code.Config.OperatorName;
                msg.content = content;
                msg.msgtype = 2;
                msg.contenttype = contenttype;
                msg.sendnum = 1;
                // The message is cached and onMessageCached is queued to the UI thread before the
                // network call starts.
                WCClient.Code.MessageCacheManager.AddCacheModel(msg);
                this.BeginInvoke(new Action(onMessageCached));
                #endregion

                #region 2.调用服务端接口发送
                string url = WCClient.Code.Config.ServerURL + "/" + "webchat/chat_commit?op=" + WCClient.Code.Config.AccountID + "&t=" + DateTime.Now.Ticks ;
                // appdata.ToString() throws for a null appdata, which ends in the catch log with
                // the message still cached with sendnum 1.
                var result = WCClient.Code.RequestCommon.HttpGetData(url, "POST", new Dictionary<string, string>() {
                {"clientmsgid",msg.clientmsgid},
                {"content",msg.content },
                {"contenttype",msg.contenttype.ToString()},
                {"appdata",appdata.ToString()},
                {"sessionid",msg.sessionid.ToString()},
                {"sid",session.visitorid.ToString()},
                {"accessway",session.accessway.ToString()}
                });

                bool success = false;

                JObject obj = null;
                string statusCode = string.Empty;

                if (!string.IsNullOrEmpty(result) && string.Compare("null", result) != 0)
                {
                    obj = JsonConvert.DeserializeObject(result) as JObject;

                    bool flag = !WCClient.Code.Common.CheckData.Check_Bool(obj["success"]);
                    if (flag)
                    {
                        success = true;
                    }
                    else
                    {
                        statusCode = (string)WCClient.Code.Common.CheckData.Check_String(obj["statusCode"]);

                        #region 3.处理会话超时
                        // Only these two status codes trigger timeout handling; any other failure
                        // code just leaves success false.
                        if (string.Compare("SessionTimeout", statusCode) == 0 || string.Compare("SessionClosed", statusCode) == 0)
                        {
                            // handleSessionTimeout runs on the calling thread, before the UI work
                            // below is queued.
                            this.handleSessionTimeout(session.sessionid, statusCode);
                            this.BeginInvoke(new Action(() =>
                            {
                                // The session is reloaded by visitorid from the session cache, so
                                // the main frame receives the row as cached after
                                // handleSessionTimeout rather than the argument passed in.
                                session = WCClient.Code.SessionCacheManager.GetCacheModel<WCClient.Code.Models.SessionItem>("visitorid = " + toSqlStringLiteral(Convert.ToString(session.visitorid)), "");
                                this.Chromium.Browser.GetFrame("main").ExecuteJavaScript("callbackClientSessionTimeout(" + JsonConvert.SerializeObject(session, Formatting.None) + ")");
                            }));
                        }
                        #endregion
                    }
                }

                #endregion

                if (!this.IsHandleCreated || this.IsDisposed)
                {
                    return;
                }

                // BeginInvoke posts run in order on the UI thread, so a timeout notification
                // queued above reaches the page before sendMessageCallback handles this message.
                this.BeginInvoke(new Action(() => this.sendMessageCallback(msg, success)));
            }
            catch (Exception ex)
            {
                WCClient.Code.Common.LogHelper.Log("==== requestSendMessage:" + ex.ToString());
            }


        }

        /// <summary>
        /// Quotes a value for the cache filter strings by wrapping it in single quotes and doubling
        /// embedded ones, so it's becomes 'it''s' and null becomes ''.
        /// </summary>
        private static string toSqlStringLiteral(string value)
        {
            return "'" + (value ?? string.Empty).Replace("'", "''") + "'";
        }
    }
}
