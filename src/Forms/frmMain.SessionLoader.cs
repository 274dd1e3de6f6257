/*
 * Runs blocking HTTP requests for a chat session and hands each outcome back to the form's UI
 * thread. SessionLoader posts a session's id and visitor id. CustomInfoState looks up a cached
 * SessionItem by visitor id, posts it with a column/value edit, and fills a RemarkSyncWorker with
 * the parsed CustomItem. Both build the URL from Config.ServerURL, Config.AccountID and the
 * current tick count, and treat a reply equal to one table string as no data. Both read success
 * from a flag field being false, and queue their callback with BeginInvoke only while the form has
 * a live handle.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Net.HtmlUI;
using Newtonsoft.Json;
using WCClient.Code.Common;
using WCClient.Code;
using WCClient.Code.Models;
using Newtonsoft.Json.Linq;
using System.Web;

namespace WCClient.Forms
{
    public partial class frmMain : Formium
    {
        /// <summary>
        /// Resolves a text constant by numeric id from ResourceLookup.StringTable; every post key,
        /// URL segment and reply sentinel below comes from here.
        /// </summary>
        private static string LookupString(int id)
        {
            return (string)ResourceLookup.StringTable.kfkltptokUF(id);
        }

        /// <summary>
        /// Carries the form and session for one request; the caller must set both fields before
        /// LoadSession, which dereferences them without checks.
        /// </summary>
        private sealed class SessionLoader
        {
            public frmMain Owner;

            public SessionItem session;

            internal void LoadSession()
            {
                var state = new RequestState();

                var postdata = new Dictionary<string, string>();

                postdata.Add(LookupString(8570), session.sessionid.ToString());

                postdata.Add(LookupString(8504), session.visitorid);

                // Appending DateTime.Now.Ticks makes every request URL differ from the one before
                // it.
                var url = Config.ServerURL + LookupString(86224) + Config.AccountID + LookupString(10704) + DateTime.Now.Ticks;

                var json = RequestCommon.HttpGetData(url, LookupString(368774), postdata);

                state.success = false;

                JObject obj = null;

                // A reply equal to this table string skips parsing and leaves success false;
                // otherwise success needs a JObject whose flag field Check_Bool reads as false.
                if (string.Compare(LookupString(25694), json) != 0)
                {
                    obj = JsonConvert.DeserializeObject(json) as JObject;

                    if (obj != null && !CheckData.Check_Bool(obj[LookupString(25720)]))
                    {
                        state.success = true;
                    }
                }

                // BeginInvoke needs a created window handle and cannot target a disposed form, so
                // the callback is dropped when the form is not live; otherwise OnCompleted runs
                // later on the UI thread.
                if (Owner.IsHandleCreated && !Owner.IsDisposed)
                {
                    Owner.BeginInvoke(new Action(state.OnCompleted));
                }
            }
        }

        /// <summary>
        /// Holds the outcome of LoadSession for the UI-thread callback.
        /// </summary>
        private sealed class RequestState
        {
            public bool success;

            internal void OnCompleted()
            {
                if (!success)
                {
                }
            }
        }

        /// <summary>
        /// Describes one edit of a visitor's custom field; Process posts it and passes the parsed
        /// reply to a RemarkSyncWorker on the UI thread.
        /// </summary>
        private sealed class CustomInfoState
        {
            public frmMain Owner;

            public int tagid;

            public string value;

            public string tagact;

            public string column;

            public string visitorid;

            internal void Process()
            {
                try
                {
                    var worker = new RemarkSyncWorker();

                    worker.Owner = this;

                    // The cache key wraps visitorid between two table strings; when no session is
                    // cached for that visitor, nothing is sent and no callback is queued.
                    worker.currentsession = SessionCacheManager.GetCacheModel<SessionItem>(LookupString(8544) + visitorid + LookupString(584), "");

                    if (worker.currentsession == null)
                    {
                        return;
                    }

                    var postdata = new Dictionary<string, string>();

                    postdata.Add(LookupString(8570), worker.currentsession.sessionid.ToString());

                    postdata.Add(LookupString(24496), worker.currentsession.visitorid);

                    postdata.Add(LookupString(24516), column);

                    // Only the value is URL-encoded; every other field is added as it stands.
                    postdata.Add(LookupString(24532), HttpUtility.UrlEncode(value));

                    postdata.Add(LookupString(153990), worker.currentsession.visitorname);

                    // The tag action and tagid are sent together and only when tagact is
                    // non-empty, so tagid has no effect otherwise.
                    if (!string.IsNullOrEmpty(tagact))
                    {
                        postdata.Add(LookupString(24546), tagact);

                        postdata.Add(LookupString(24562), tagid.ToString());
                    }

                    var channel = AppGlobal.AccesswayToChannel(worker.currentsession.accessway);

                    postdata.Add(LookupString(9312), worker.currentsession.appid);

                    postdata.Add(LookupString(64408), worker.currentsession.openid);

                    postdata.Add(LookupString(41802), worker.currentsession.appname);

                    postdata.Add(LookupString(54752), worker.currentsession.province);

                    postdata.Add(LookupString(54772), worker.currentsession.city);

                    postdata.Add(LookupString(65514), worker.currentsession.nickname);

                    postdata.Add(LookupString(54584), worker.currentsession.sex.ToString());

                    postdata.Add(LookupString(8526), channel.ToString());

                    var url = Config.ServerURL + LookupString(63340) + Config.AccountID + LookupString(10704) + DateTime.Now.Ticks;

                    var json = RequestCommon.HttpGetData(url, LookupString(368802), postdata);

                    worker.success = false;

                    JObject obj = null;

                    // baseinfo is reset so that a reply without the nested item leaves it null
                    // even when success is true.
                    worker.baseinfo = null;

                    if (string.Compare(LookupString(25694), json) != 0)
                    {
                        obj = JsonConvert.DeserializeObject(json) as JObject;

                        // A reply that does not parse to a JObject makes this indexer throw; the
                        // catch below logs it and no callback is queued.
                        if (!CheckData.Check_Bool(obj[LookupString(25720)]))
                        {
                            if (obj[LookupString(25774)][LookupString(22914)] != null)
                            {
                                worker.baseinfo = JsonConvert.DeserializeObject<CustomItem>(obj[LookupString(25774)][LookupString(22914)].ToString());
                            }

                            worker.success = true;
                        }
                    }

                    if (Owner.IsHandleCreated && !Owner.IsDisposed)
                    {
                        // RunSyncStateMachine receives the worker with currentsession, baseinfo
                        // and success already set.
                        Owner.BeginInvoke(new Action(worker.RunSyncStateMachine));
                    }
                }
                catch (Exception ex)
                {
                    // Any failure while building, sending or parsing is logged with the full
                    // exception text and not rethrown.
                    LogHelper.Log(LookupString(24576) + ex.ToString());
                }
            }
        }

        private sealed partial class RemarkSyncWorker
        {
            /// <summary>
            /// Points back to the CustomInfoState that created this worker, giving access to its
            /// column, value and tag fields.
            /// </summary>
            public CustomInfoState Owner;

            public SessionItem currentsession;

            public CustomItem baseinfo;

            public bool success;
        }
    }
}
