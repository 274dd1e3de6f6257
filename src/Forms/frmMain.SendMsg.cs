/*
 * Sends an operator's chat message on a background task. It first stores the message in the local
 * message cache with state 1, then posts it to the server's MessageHandler, and finally, back on
 * the UI thread, sets the cached copy to state 3 on success or 2 on failure. If the server answers
 * that the session has ended or does not exist, the session is closed locally and the chat frame's
 * script is given the refreshed session record.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Threading.Tasks;
using System.Web;
using Net.HtmlUI;
using WCClient.Code;
using WCClient.Code.Models;
using WCClient.Code.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace WCClient.Forms
{
    public partial class frmMain : Formium
    {
        #region frmMain-Function

        //发送消息
        private void SendMsg(SessionItem session, string content, int contenttype, string appdata)
        {
            // The HTTP call runs off the UI thread so the form stays responsive. Every cache or
            // browser update after the request is marshalled back with BeginInvoke.
            Task.Factory.StartNew(() =>
            {
                // Declared outside the try so the catch block can still use its msgid to mark the
                // message failed.
                MessageItem msg = new MessageItem();
                try
                {
                    bool success = false;

                    msg.content = content;
                    msg.sessionid = session.sessionid;
                    msg.msgtype = 2;
                    msg.sender = Config.OperatorID.ToString();
                    msg.sendername = Config.OperatorName;
                    msg.contenttype = contenttype;
                    msg.state = 1;
                    msg.ticks = MessageCacheManager.GetMaxTicks<MessageItem>(session.sessionid + "");

                    // The message is cached before the request. Both later updates find this entry
                    // by its msgid.
                    MessageCacheManager.AddCacheModel<MessageItem>(msg);

                    Dictionary<string, string> dic = new Dictionary<string, string>();
                    dic.Add("clientmsgid", msg.clientmsgid);
                    // Only content and appdata are URL-encoded. The numeric fields and ids are
                    // sent as plain strings.
                    dic.Add("content", HttpUtility.UrlEncode(msg.content));
                    dic.Add("contenttype", msg.contenttype.ToString());
                    dic.Add("appdata", HttpUtility.UrlEncode(appdata));
                    dic.Add("sessionid", msg.sessionid.ToString());
                    dic.Add("visitorid", session.visitorid.ToString());
                    dic.Add("accessway", session.accessway.ToString());

                    // The current DateTime ticks in the query string make each request URL differ,
                    // even for two sends a moment apart.
                    string url = Config.ServerURL + "/MessageHandler.ashx?action=sendmsg&operatorid=" + Config.AccountID + "&ticks=" + DateTime.Now.Ticks;

                    string result = WCClient.Code.RequestCommon.HttpGetData(url, "text/plain; charset=utf-8", dic);

                    success = false;
                    JObject json = null;
                    string message = string.Empty;

                    // A literal "null" response skips parsing and leaves success false, so the
                    // message ends up in state 2.
                    if (string.Compare("null", result) != 0)
                    {
                        json = JsonConvert.DeserializeObject(result) as JObject;
                        if (!CheckData.Check_Bool(json["error"]))
                        {
                            success = true;
                        }
                        else
                        {
                            message = CheckData.Check_String(json["message"]);
                            // Only these two exact server messages, "session has ended" and
                            // "session does not exist", trigger the local session teardown. Any
                            // other error just marks the message failed.
                            if (string.Compare("会话已结束", message) == 0 || string.Compare("会话不存在", message) == 0)
                            {
                                this.HandleSessionEnd(session.sessionid, message);
                                this.BeginInvoke(new Action(() =>
                                {
                                    // After HandleSessionEnd, the session is read again from the
                                    // cache by visitor id. This way updateSession receives the
                                    // current record rather than the one passed in.
                                    session = SessionCacheManager.GetCacheModel<SessionItem>("visitorid='" + session.visitorid + "'", "");
                                    this.Chromium.Browser.GetFrame("chatframe").ExecuteJavaScript("updateSession(" + JsonConvert.SerializeObject(session, Formatting.None) + ");");
                                }));
                            }
                        }
                    }

                    // The update is skipped once the form's handle is gone, because BeginInvoke
                    // needs a live window. In that case the cached message keeps state 1.
                    if (this.IsHandleCreated && !this.IsDisposed)
                    {
                        this.BeginInvoke(new Action(() =>
                        {
                            Dictionary<string, object> values = new Dictionary<string, object>();
                            if (success)
                            {
                                values.Add("state", 3);
                            }
                            else
                            {
                                values.Add("state", 2);
                            }
                            MessageCacheManager.UpdateCacheModel<MessageItem>(values, "msgid='" + msg.msgid + "'");
                        }));
                    }
                }
                catch (Exception exc)
                {
                    // Any exception is logged and the cached message is marked failed (state 2).
                    WCClient.Code.Common.LogHelper.Log("Send Msg Error:" + exc.ToString());
                    if (this.IsHandleCreated && !this.IsDisposed)
                    {
                        this.BeginInvoke(new Action(() =>
                        {
                            Dictionary<string, object> values = new Dictionary<string, object>();
                            values.Add("state", 2);
                            MessageCacheManager.UpdateCacheModel<MessageItem>(values, "msgid='" + msg.msgid + "'");
                        }));
                    }
                }
            });
        }

        #endregion

    }
}
