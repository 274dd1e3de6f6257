/*
 * Sends an operator's chat message and loads a session's chat data over HTTP, then hands follow-up
 * work to bzs or bzw through BeginInvoke. ProcessMessage caches the outgoing message with state 1,
 * sends it, and queues CacheUpdater.UpdateMessageCache to set state 3 or 2. When the reply carries
 * one of two session states, it also refreshes the session cache and queues PushSessionToBrowser,
 * which reloads the session and runs it as JSON script in a page frame. LoadChatData sends the
 * session and visitor ids, may refresh the session cache, and queues a push to the page.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Windows.Forms;

using Net.HtmlUI;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace WCClient.Forms
{
    public partial class frmMain : Formium
    {
        private sealed partial class MessageSender
        {
            internal void ProcessMessage()
            {
                // cached records whether AddCacheModel has finished; the catch block checks it, so
                // a failure before that point leaves no cache entry to mark.
                CacheUpdater cacheUpdater = null;
                var cached = false;
                try
                {
                    cacheUpdater = new CacheUpdater();
                    cacheUpdater.msg = new Code.Models.MessageItem();
                    cacheUpdater.msg.content = content;
                    cacheUpdater.msg.sessionid = session.sessionid;
                    cacheUpdater.msg.msgtype = 2;
                    cacheUpdater.msg.sender = Code.Config.OperatorID.ToString();
                    cacheUpdater.msg.sendername = Code.Config.OperatorName;
                    cacheUpdater.msg.contenttype = contenttype;
                    cacheUpdater.msg.state = 1;
                    // The ticks value is the largest one GetMaxTicks finds under the cache key
                    // made from a table prefix and the session id.
                    cacheUpdater.msg.ticks = Code.MessageCacheManager.GetMaxTicks<Code.Models.MessageItem>(GetResourceString(22736) + session.sessionid);
                    // The handler delegate is created once and kept in ActionCache.bvt, so later
                    // calls reuse that instance; it is queued before the message is added to the
                    // cache.
                    bzs.BeginInvoke(ActionCache.bvt ?? (ActionCache.bvt = new Action(ActionCache.DialogueHandlers.bwe)));
                    // The message is cached with state 1 before the request. If anything below
                    // throws, the error is logged and the message is marked 2.
                    Code.MessageCacheManager.AddCacheModel<Code.Models.MessageItem>(cacheUpdater.msg);
                    cached = true;

                    // Only content and appdata are URL-encoded before going to HttpGetData; the
                    // ids and numeric values are sent as plain strings.
                    var dic = new Dictionary<string, string>();
                    dic.Add(GetResourceString(23600), cacheUpdater.msg.clientmsgid);
                    dic.Add(GetResourceString(8248), HttpUtility.UrlEncode(cacheUpdater.msg.content));
                    dic.Add(GetResourceString(23670), cacheUpdater.msg.contenttype.ToString());
                    dic.Add(GetResourceString(236538), HttpUtility.UrlEncode(appdata));
                    dic.Add(GetResourceString(8570), cacheUpdater.msg.sessionid.ToString());
                    dic.Add(GetResourceString(8504), session.visitorid.ToString());
                    dic.Add(GetResourceString(14552), session.accessway.ToString());

                    // Appending DateTime.Now.Ticks makes each request URL differ, e.g. two sends
                    // one millisecond apart differ by 10,000 ticks.
                    var url = Code.Config.ServerURL + GetResourceString(86224) + Code.Config.AccountID + GetResourceString(10704) + DateTime.Now.Ticks;
                    var data = Code.RequestCommon.HttpGetData(url, GetResourceString(368252), dic);
                    cacheUpdater.success = false;
                    JObject jsonmsg = null;
                    var state = string.Empty;
                    // A reply equal to this table string skips parsing and leaves success false,
                    // so the message ends at state 2.
                    if (string.Compare(GetResourceString(25694), data) != 0)
                    {
                        // If the reply is JSON but not an object, the as-cast gives null and the
                        // indexer below throws NullReferenceException, which the catch turns into
                        // a state 2 update.
                        jsonmsg = JsonConvert.DeserializeObject(data) as JObject;
                        // The message counts as delivered only when this flag reads false; when it
                        // reads true, the state field is read and success stays false.
                        if (Code.Common.CheckData.Check_Bool(jsonmsg[GetResourceString(25720)]))
                        {
                            state = Code.Common.CheckData.Check_String(jsonmsg[GetResourceString(25738)]);
                            if (string.Compare(GetResourceString(368066), state) == 0 || string.Compare(GetResourceString(368102), state) == 0)
                            {
                                // The session cache is refreshed before the push is queued, so
                                // PushSessionToBrowser reads the cache after this call.
                                bzs.RefreshSessionCache(session.sessionid, state);
                                bzs.BeginInvoke(new Action(PushSessionToBrowser));
                            }
                        }
                        else
                        {
                            cacheUpdater.success = true;
                        }
                    }

                    // Returning here skips the state update, so the cached message keeps state 1;
                    // BeginInvoke needs a created, undisposed handle.
                    if (!bzs.IsHandleCreated || bzs.IsDisposed)
                        return;
                    bzs.BeginInvoke(new Action(cacheUpdater.UpdateMessageCache));
                }
                catch (Exception ex)
                {
                    Code.Common.LogHelper.Log(GetResourceString(368286) + ex.ToString());
                    // Nothing is marked when the exception came before caching or when bzs can no
                    // longer take BeginInvoke.
                    if (cached && bzs.IsHandleCreated && !bzs.IsDisposed)
                    {
                        cacheUpdater.success = false;
                        bzs.BeginInvoke(new Action(cacheUpdater.UpdateMessageCache));
                    }
                }
            }

            internal void PushSessionToBrowser()
            {
                // Replaces the session field with the cached copy keyed by visitor id, so later
                // uses of session in this sender see the cached values.
                session = Code.SessionCacheManager.GetCacheModel<Code.Models.SessionItem>(GetResourceString(8544) + session.visitorid + GetResourceString(584), "");
                var json = JsonConvert.SerializeObject(session, Formatting.None);
                // The compact JSON is placed between two table strings and run as script in the
                // frame named by another table string.
                bzs.Chromium.Browser.GetFrame(GetResourceString(17536)).ExecuteJavaScript(GetResourceString(368132) + json + GetResourceString(702));
            }

            private static string GetResourceString(int id)
            {
                // The table entry is cast to string, so a non-string entry throws
                // InvalidCastException.
                return (string)ResourceLookup.StringTable.kfkltptokUF(id);
            }
        }

        private sealed partial class CacheUpdater
        {
            internal void UpdateMessageCache()
            {
                var dic = new Dictionary<string, object>();
                // Writes one field of the cached message: 3 when success is set, 2 otherwise, e.g.
                // a true flag in the reply gives 2.
                if (success)
                    dic.Add(GetLocalizedString(22630), 3);
                else
                    dic.Add(GetLocalizedString(22630), 2);
                // The record to update is chosen by a filter made from msg.msgid between two table
                // strings.
                Code.MessageCacheManager.UpdateCacheModel<Code.Models.MessageItem>(dic, GetLocalizedString(18634) + msg.msgid + GetLocalizedString(584));
            }

            private static string GetLocalizedString(int id)
            {
                return (string)ResourceLookup.StringTable.kfkltptokUF(id);
            }
        }

        private sealed partial class AcceptChatState
        {
            /// <summary>
            /// Requests the session's chat data with the session and visitor ids, and updates the
            /// session cache when the reply carries a state other than one table value.
            /// </summary>
            internal void LoadChatData()
            {
                try
                {
                    var sync = new BrowserScriptSync();
                    sync.bzy = this;
                    var dic = new Dictionary<string, string>();
                    dic.Add(LookupString(8570), session.sessionid.ToString());
                    dic.Add(LookupString(8504), (string)session.visitorid);
                    var url = Code.Config.ServerURL + LookupString(86224) + Code.Config.AccountID + LookupString(10704) + DateTime.Now.Ticks;
                    var data = Code.RequestCommon.HttpGetData(url, LookupString(368338), dic);
                    sync.success = false;
                    JObject jsonmsg = null;
                    var state = string.Empty;
                    if (string.Compare(LookupString(25694), data) != 0)
                    {
                        jsonmsg = JsonConvert.DeserializeObject(data) as JObject;
                        if (Code.Common.CheckData.Check_Bool(jsonmsg[LookupString(25720)]))
                        {
                            state = Code.Common.CheckData.Check_String(jsonmsg[LookupString(25738)]);
                            // Any state except this one table value refreshes the cache, unlike
                            // ProcessMessage, which refreshes only for two specific values.
                            if (string.Compare(LookupString(21864), state) != 0)
                                bzw.RefreshSessionCache(session.sessionid, state);
                        }
                        else
                        {
                            sync.success = true;
                        }
                    }

                    if (!bzw.IsHandleCreated || bzw.IsDisposed)
                        return;
                    // PushSessionToPage is queued whatever success holds; only an exception or a
                    // handle that is missing or disposed stops it.
                    bzw.BeginInvoke(new Action(sync.PushSessionToPage));
                }
                catch (Exception ex)
                {
                    // Failures are only logged, and no page push is queued.
                    Code.Common.LogHelper.Log(LookupString(24074) + ex.ToString());
                }
            }

            private static string LookupString(int id)
            {
                return (string)ResourceLookup.StringTable.kfkltptokUF(id);
            }
        }
    }
}
