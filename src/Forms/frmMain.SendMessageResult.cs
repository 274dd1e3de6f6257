/*
 * Sends an operator's chat message to the server and tracks its delivery state in the message
 * cache. sendMessage builds the message, caches it and refreshes the list at once. It then posts
 * the message on a background task and records the outcome as state 3 or 2 on the UI thread. A
 * sessionclosed or sessionnotfound reply also refreshes the session shown in the page.
 * showMsgResult either sets a cached message to state 0 or tells the page's "clientlayer" frame
 * that the message failed.
 */
using System;
using System.Collections.Generic;
using Chromium;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using WCClient.Code;
using WCClient.Code.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code.Models;
using System.Windows.Forms;
using Net.HtmlUI;
using System.Web;
using Chromium.Event;
using System.Runtime.InteropServices;
using System.Xml;
using ICSharpCode.SharpZipLib.Zip;
using System.Threading.Tasks;

namespace WCClient.Forms
{
    public partial class frmMain
    {

        /// <summary>
        /// Runs the whole send on a background task. Only the code passed to BeginInvoke touches
        /// the form or the browser. Any exception is logged, and the message is marked as failed
        /// and reported to the page.
        /// </summary>
        private void sendMessage(SessionItem session, string content, int contenttype, string appdata)
        {
            Task.Factory.StartNew(() =>
            {
                MessageItem msg = null;
                try
                {
                    msg = new MessageItem();
                    bool success;
                    msg.content = content;
                    msg.sessionid = session.sessionid;
                    msg.msgtype = 2;
                    msg.sender = Config.OperatorID.ToString();
                    msg.sendername = Config.OperatorName;
                    msg.contenttype = contenttype;
                    msg.state = 1;
                    // Cache keys are ids wrapped in underscores. Session 42 is looked up here as
                    // "_42", while messages are keyed "_<id>_" further down.
                    msg.ticks = MessageCacheManager.GetMaxTicks<MessageItem>("_" + session.sessionid.ToString());
                    // The message is cached with state 1 and the list refreshed before the request
                    // is made, so the pending message is in the cache while the send runs.
                    MessageCacheManager.AddCacheModel<MessageItem>(msg);
                    BeginInvoke(new Action(() => updateMessageList()));
                    Dictionary<string, string> dic = new Dictionary<string, string>();
                    dic.Add("clientmsgid", msg.clientmsgid);
                    // Content and appdata are URL-encoded, while the ids and numbers are sent as
                    // plain strings.
                    dic.Add("content", HttpUtility.UrlEncode(msg.content));
                    dic.Add("msgtype", msg.contenttype.ToString());
                    dic.Add("appdata", HttpUtility.UrlEncode(appdata));
                    dic.Add("sessionid", msg.sessionid.ToString());
                    dic.Add("touserid", session.visitorid.ToString());
                    dic.Add("fromhost", session.accessway.ToString());

                    // The version parameter is the current tick count, so no two request URLs are
                    // the same.
                    string url = Config.ServerURL + "sendmessage.do?accountid=" + Config.AccountID + "&format=json&version=" + DateTime.Now.Ticks;
                    string result = RequestCommon.HttpGetData(url, "data", dic);
                    success = false;
                    JObject send = null;
                    string msgid = "";
                    // An empty response skips parsing and leaves success false, so the message
                    // ends in state 2.
                    if (string.Compare("", result) != 0)
                    {
                        send = JsonConvert.DeserializeObject(result) as JObject;
                        // When result checks false, success is set. Otherwise the msgid field is
                        // read and compared with the two session error codes.
                        if (!CheckData.Check_Bool(send["result"]))
                        {
                            success = true;
                        }
                        else
                        {
                            msgid = CheckData.Check_String(send["msgid"]);
                            if (string.Compare("sessionclosed", msgid) == 0 || string.Compare("sessionnotfound", msgid) == 0)
                            {
                                handleSessionError(session.sessionid, msgid);
                                // After handleSessionError has run, the session is reloaded from
                                // the cache by its "_visitorid_" key and passed to the page's
                                // setSession on the UI thread.
                                BeginInvoke(new Action(() =>
                                {
                                    session = SessionCacheManager.GetCacheModel<SessionItem>("_" + session.visitorid + "_", "");
                                    Chromium.Browser.GetFrame("clientlayer").ExecuteJavaScript("setSession(" + JsonConvert.SerializeObject(session, Newtonsoft.Json.Formatting.None) + ")");
                                }));
                            }
                        }
                    }
                    // BeginInvoke needs a live window handle, so the state update is dropped once
                    // the form is closed.
                    if (!IsHandleCreated || IsDisposed)
                        return;
                    BeginInvoke(new Action(() =>
                    {
                        Dictionary<string, object> state = new Dictionary<string, object>();
                        if (success)
                            state.Add("state", 3);
                        else
                            state.Add("state", 2);
                        MessageCacheManager.UpdateCacheModel<MessageItem>(state, "_" + msg.msgid + "_");
                    }));
                }
                catch (Exception ex)
                {
                    // This also catches a response that is not valid JSON. The message is then
                    // marked as failed.
                    LogHelper.Log("sendMessage error:" + ex.ToString());
                    // msg is null only if creating it threw. The same handle check as above guards
                    // the marshalled update.
                    if (msg != null && IsHandleCreated && !IsDisposed)
                    {
                        BeginInvoke(new Action(() =>
                        {
                            MessageCacheManager.UpdateCacheModel<MessageItem>(new Dictionary<string, object> { { "state", 2 } }, "_" + msg.msgid + "_");
                            showMsgResult(null, msg.clientmsgid, false);
                        }));
                    }
                }
            });
        }

        /// <summary>
        /// On success the passed data is unused and only the cache changes. On failure data is
        /// replaced, so for client id "abc" the page receives
        /// setMsgResult({"clientmsgid":"abc","state":2}).
        /// </summary>
        private void showMsgResult(JObject data, string clientmsgid, bool success)
        {
            if (success)
            {
                MessageCacheManager.UpdateCacheModel<MessageItem>(new Dictionary<string, object> { { "state", 0 } }, "_" + clientmsgid + "_");
                return;
            }
            data = new JObject();
            data.Add("clientmsgid", clientmsgid);
            data.Add("state", 2);
            Chromium.Browser.GetFrame("clientlayer").ExecuteJavaScript("setMsgResult(" + JsonConvert.SerializeObject(data, Newtonsoft.Json.Formatting.None) + ")");
        }
    }
}
