/*
 * Sends an operator's message for a chat session to the server off the UI thread, and keeps the
 * local message cache and the browser page in step with the result. SendMaterialMsg packs its
 * arguments into a MaterialContext and starts SubmitMessage asynchronously. SubmitMessage caches
 * the message, posts it over HTTP, and hands a MessageUpdateContext back to the UI thread through
 * BeginInvoke, which sets the cached state to 3 on success or 2 on failure. Two particular server
 * errors also refresh the session cache and push the updated session into the page. AcceptContext
 * uses the same request and error pattern for a session-only request.
 */
using System;
using System.Collections.Generic;
using Net.HtmlUI;
using WCClient;
using WCClient.Code;
using Microsoft.Win32;
using ThoughtWorks.QRCode.Codec;
using WCClient.Code.Common;
using System.Media;
using Chromium;
using Chromium.Event;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code.Models;
using System.Web;

namespace WCClient.Forms
{
    public partial class frmMain : Formium
    {
        /// <summary>
        /// 发送消息(文本、图文、小程序等)：在后台线程提交，见 MaterialContext
        /// </summary>
        public void SendMaterialMsg(string content, int contenttype, SessionItem session, string appdata)
        {
            MaterialContext context = new MaterialContext();
            context.Owner = this;
            context.session = session;
            context.content = content;
            context.contenttype = contenttype;
            context.appdata = appdata;
            // Delegate BeginInvoke runs SubmitMessage on a thread pool thread, so the HTTP request
            // does not block the UI. Nothing waits for completion, so errors are handled only by
            // SubmitMessage's own catch block.
            new Action(context.SubmitMessage).BeginInvoke(null, null);
        }

        /// <summary>
        /// 发送的图片转换后超过大小限制时提示页面
        /// </summary>
        private void ShowFileTooLarge()
        {
            // Builds the page script from three pieces, the middle one from NB2hQnQZ0I, and runs
            // it in the browser.
            ExecuteJavascript(string.Concat(s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(21340), dPLra1TnifENTVx3da.HEshcCKRJchEuMRVOB.NB2hQnQZ0I(), s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(8526)));
        }

        /// <summary>
        /// 请求会话信息之后(界面线程)：requestSessionInfo 调用，原方法体未随文件保留
        /// </summary>
        private void OnSessionInfoRequested(SessionItem session, bool success)
        {
        }

        /// <summary>
        /// Holds one pending send. SubmitMessage runs on a worker thread, and ExecuteSessionScript
        /// is later posted to the UI thread; both use the same session field.
        /// </summary>
        private sealed class MaterialContext
        {
            public frmMain Owner;
            public SessionItem session;
            public string appdata;
            public int contenttype;
            public string content;

            internal void SubmitMessage()
            {
                MessageUpdateContext update = null;
                // Records whether the message reached the cache, so the catch block posts a failed
                // state only for a message that exists there.
                bool cached = false;
                try
                {
                    update = new MessageUpdateContext();
                    update.msg = new MessageItem();
                    update.msg.content = content;
                    update.msg.sessionid = session.sessionid;
                    // A new outgoing message starts with type 2 and state 1; UpdateCacheEntry
                    // later replaces the state with 3 or 2.
                    update.msg.msgtype = 2;
                    update.msg.sender = Config.OperatorID.ToString();
                    update.msg.sendername = Config.OperatorName;
                    update.msg.contenttype = contenttype;
                    update.msg.state = 1;
                    // The message's ticks are set to the largest ticks value already cached for
                    // this session.
                    update.msg.ticks = MessageCacheManager.GetMaxTicks<MessageItem>("sessionid=" + session.sessionid);
                    Owner.BeginInvoke(new Action(ActionCache.ActionHolder.OnSendingMessage));
                    MessageCacheManager.AddCacheModel<MessageItem>(update.msg);
                    cached = true;

                    Dictionary<string, string> parameters = new Dictionary<string, string>();
                    parameters.Add("clientmsgid", update.msg.clientmsgid);
                    // The free-text values, content and appdata, are URL-encoded; the rest are
                    // numbers or session fields converted with ToString.
                    parameters.Add("content", HttpUtility.UrlEncode(update.msg.content));
                    parameters.Add("contenttype", update.msg.contenttype.ToString());
                    parameters.Add(ResolveString(231290), HttpUtility.UrlEncode(appdata));
                    parameters.Add("sessionid", update.msg.sessionid.ToString());
                    parameters.Add("visitorid", session.visitorid.ToString());
                    parameters.Add("accessway", session.accessway.ToString());
                    // DateTime.Now.Ticks makes every request URL distinct, even when the same
                    // message is sent twice.
                    string sendUrl = Config.ServerURL + "/split.ashx?serveraccountid=" + Config.AccountID + "&timetick=" + DateTime.Now.Ticks;
                    string newData = RequestCommon.HttpGetData(sendUrl, ResolveString(362726), parameters);

                    update.success = false;
                    JObject jResult = null;
                    string error = string.Empty;
                    // A response equal to resource 25222 is not parsed, so success stays false and
                    // the message ends in state 2.
                    if (string.Compare(ResolveString(25222), newData) != 0)
                    {
                        jResult = JsonConvert.DeserializeObject(newData) as JObject;
                        // The flag is read as an error indicator: false counts as success, and
                        // true leads to reading the error string below.
                        if (!CheckData.Check_Bool(jResult[ResolveString(25248)]))
                        {
                            update.success = true;
                        }
                        else
                        {
                            error = CheckData.Check_String(jResult[ResolveString(25266)]);
                            // Only these two error strings trigger a session refresh; any other
                            // error just leaves the message marked failed.
                            if (string.Compare(ResolveString(362540), error) == 0 || string.Compare(ResolveString(362576), error) == 0)
                            {
                                Owner.RefreshSessionCache(session.sessionid, error);
                                // Posted after RefreshSessionCache, so the script reads the updated
                                // session.
                                Owner.BeginInvoke(new Action(ExecuteSessionScript));
                            }
                        }
                    }

                    // BeginInvoke needs a window handle, so the update is skipped if the form has
                    // no handle or is disposed; the cached message then keeps state 1.
                    if (Owner.IsHandleCreated && !Owner.IsDisposed)
                    {
                        Owner.BeginInvoke(new Action(update.UpdateCacheEntry));
                    }
                }
                catch (Exception ex)
                {
                    // An exception after caching marks the message failed (2).
                    LogHelper.Log(ResolveString(362760) + ex.ToString());
                    // When cached is false, the message never entered the cache, so no update is
                    // posted.
                    if (cached && Owner.IsHandleCreated && !Owner.IsDisposed)
                    {
                        update.success = false;
                        Owner.BeginInvoke(new Action(update.UpdateCacheEntry));
                    }
                }
            }

            /// <summary>
            /// Reached only through BeginInvoke from SubmitMessage, so it runs on the UI thread.
            /// </summary>
            internal void ExecuteSessionScript()
            {
                // Replaces the field with the cached copy, so the browser gets the data
                // RefreshSessionCache just wrote.
                session = SessionCacheManager.GetCacheModel<SessionItem>(ResolveString(8102) + session.visitorid + ResolveString(382), "");
                // The serialized session is wrapped between two resource strings and executed in
                // the frame named by resource 17038.
                Owner.Chromium.Browser.GetFrame(ResolveString(17038)).ExecuteJavaScript(ResolveString(362606) + JsonConvert.SerializeObject(session, Formatting.None) + ResolveString(500));
            }

            /// <summary>
            /// Looks up string-table entries by numeric id for all the nested classes in this file.
            /// </summary>
            internal static string ResolveString(int id)
            {
                return StringResources.StringTable.uh64Pyi0bfp(id);
            }

            /// <summary>
            /// The action SubmitMessage posts to the UI thread before it caches the message; its
            /// body did not survive with this piece.
            /// </summary>
            private static class ActionCache
            {
                internal static class ActionHolder
                {
                    internal static void OnSendingMessage()
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Carries one message's send result from the worker thread to the UI thread.
        /// </summary>
        private sealed class MessageUpdateContext
        {
            public MessageItem msg;
            public bool success;

            internal void UpdateCacheEntry()
            {
                Dictionary<string, object> values = new Dictionary<string, object>();
                // Example: success true stores state 3. A reply equal to resource 25222, a true
                // error flag, or an exception after caching each store state 2.
                if (success)
                {
                    values.Add("state", 3);
                }
                else
                {
                    values.Add("state", 2);
                }
                // The filter picks the cache entry by the message's msgid, placed between two
                // resource strings.
                MessageCacheManager.UpdateCacheModel<MessageItem>(values, MaterialContext.ResolveString(149842) + msg.msgid + MaterialContext.ResolveString(382));
            }
        }

        private sealed class AcceptContext
        {
            public frmMain Owner;
            public SessionItem session;

            /// <summary>
            /// Sends only the session id. Unlike SubmitMessage, it touches no message cache, and it
            /// only logs exceptions.
            /// </summary>
            internal void SubmitFrameMessage()
            {
                try
                {
                    FrameSubmitContext submit = new FrameSubmitContext();
                    submit.Owner = this;

                    Dictionary<string, string> parameters = new Dictionary<string, string>();
                    parameters.Add("sessionid", session.sessionid.ToString());
                    string sendUrl = Config.ServerURL + "/split.ashx?serveraccountid=" + Config.AccountID + "&timetick=" + DateTime.Now.Ticks;
                    string newData = RequestCommon.HttpGetData(sendUrl, MaterialContext.ResolveString(362812), parameters);

                    submit.success = false;
                    JObject jResult = null;
                    string error = string.Empty;
                    if (string.Compare(MaterialContext.ResolveString(25222), newData) != 0)
                    {
                        jResult = JsonConvert.DeserializeObject(newData) as JObject;
                        if (!CheckData.Check_Bool(jResult[MaterialContext.ResolveString(25248)]))
                        {
                            submit.success = true;
                        }
                        else
                        {
                            error = CheckData.Check_String(jResult[MaterialContext.ResolveString(25266)]);
                            // Every error except the one matching resource 21374 refreshes the
                            // session cache; no page script runs here.
                            if (string.Compare(MaterialContext.ResolveString(21374), error) != 0)
                            {
                                Owner.RefreshSessionCache(session.sessionid, error);
                            }
                        }
                    }

                    if (Owner.IsHandleCreated && !Owner.IsDisposed)
                    {
                        // PushSession is posted whether or not the request succeeded;
                        // submit.success records which case occurred.
                        Owner.BeginInvoke(new Action(submit.PushSession));
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Log(MaterialContext.ResolveString(23602) + ex.ToString());
                }
            }
        }
    }
}
