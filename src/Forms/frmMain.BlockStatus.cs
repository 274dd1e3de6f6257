/*
 * Two pairs of nested helpers in the main form call the server about a visitor's session, update
 * the cached SessionItem from the JSON reply, and then marshal a result back to the form's UI
 * thread. In each pair, a worker method builds form fields from its session, posts them with
 * RequestCommon.HttpGetData, and records whether the reply was accepted in a runner object. The
 * runner is handed to the owning form through Flags.Owner. On the UI thread it runs a script only
 * when the call did not succeed. CancelCountDownState separately runs a script that embeds a
 * visitor id in one named browser frame.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using WCClient.Code;
using System.Web;
using Chromium;
using WCClient.Code.Models;
using WCClient.Code.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Properties;
using ThoughtWorks.QRCode.Codec;
using System.Drawing.Imaging;
using StringTable = ResourceLookup.StringTable;


namespace WCClient.Forms
{
    public partial class frmMain : Net.HtmlUI.Formium
    {
        /// <summary>
        /// Carries BlockStatusPoller's outcome onto the UI thread; it reaches the form through
        /// poller, so poller must be set before RunExpiryNotice runs.
        /// </summary>
        private sealed class ExpiryNotifier
        {
            internal bool success;

            internal BlockStatusPoller poller;

            internal void RunExpiryNotice()
            {
                // Nothing runs after a successful poll, so the script fires only when the reply
                // was the fixed failure string or its flag check returned true.
                if (!success)
                {
                    poller.Flags.Owner.ExecuteJavascript(ResourceLookup.StringTable.kfkltptokUF(19590) + ClientInfoProvider.TReenT53n2() + ResourceLookup.StringTable.kfkltptokUF(8428));
                }
            }
        }

        /// <summary>
        /// The caller must set form and visitorid first, because SendVisitorScript builds its
        /// script from visitorid and runs it in a frame looked up by name.
        /// </summary>
        private sealed class CancelCountDownState
        {
            internal Net.HtmlUI.Formium form;

            internal string visitorid;

            internal void SendVisitorScript()
            {
                form.Chromium.Browser.GetFrame(ResourceLookup.StringTable.kfkltptokUF(17536)).ExecuteJavaScript(ResourceLookup.StringTable.kfkltptokUF(369448) + visitorid + ResourceLookup.StringTable.kfkltptokUF(8428));
            }
        }

        private sealed partial class RemoveVisitorBlackSession
        {
            internal SessionItem session;

            /// <summary>
            /// Runs the whole request, reply check and cache update on the calling thread, then
            /// queues the UI-side result without waiting for it.
            /// </summary>
            internal void SyncSession()
            {
                ExpiryScriptRunner runner = new ExpiryScriptRunner();

                runner.owner = this;

                Dictionary<string,string> dic_form=new Dictionary<string,string>();
                dic_form.Add(ResourceLookup.StringTable.kfkltptokUF(8570), session.sessionid.ToString());
                dic_form.Add(ResourceLookup.StringTable.kfkltptokUF(8504), session.visitorid);

                // Appending DateTime.Now.Ticks gives every request a distinct URL even for the
                // same account.
                string requesturl = Config.ServerURL + ResourceLookup.StringTable.kfkltptokUF(86224) + Config.AccountID + ResourceLookup.StringTable.kfkltptokUF(10704) + DateTime.Now.Ticks;

                string strReturnMsg = RequestCommon.HttpGetData(requesturl, ResourceLookup.StringTable.kfkltptokUF(369500), dic_form);

                // Starts at false so any path that skips the success branch, including a matching
                // fixed reply, leads to the script in ExecuteExpiryScript.
                runner.success = false;

                JObject retobj = null;

                // A reply equal to this fixed string is not parsed as JSON and keeps success
                // false.
                if (string.Compare(ResourceLookup.StringTable.kfkltptokUF(25694), strReturnMsg) != 0)
                {
                    retobj = JsonConvert.DeserializeObject(strReturnMsg) as JObject;

                    if (!CheckData.Check_Bool(retobj[ResourceLookup.StringTable.kfkltptokUF(25720)]))
                    {
                        runner.success = true;

                        Dictionary<string, object> values = new Dictionary<string, object>();

                        // A successful call resets the cached entry to 0 and DateTime.MinValue
                        // instead of taking values from the reply.
                        values.Add(ResourceLookup.StringTable.kfkltptokUF(22532), 0);

                        values.Add(ResourceLookup.StringTable.kfkltptokUF(22546), DateTime.MinValue);

                        // The cache key is built from Flags.visitorid rather than
                        // session.visitorid, so both must identify the same visitor for the right
                        // entry to change.
                        SessionCacheManager.UpdateCacheModel<SessionItem>(values, ResourceLookup.StringTable.kfkltptokUF(8544) + Flags.visitorid + ResourceLookup.StringTable.kfkltptokUF(584));
                    }
                }

                // Control.Invoke and BeginInvoke throw when the control has no window handle or
                // has been disposed, so the UI step is skipped in those cases.
                if (!Flags.Owner.IsHandleCreated || Flags.Owner.IsDisposed)
                {
                    return;
                }

                // BeginInvoke queues the runner and returns at once, so SyncSession does not wait
                // for the script.
                Flags.Owner.BeginInvoke(new Action(runner.ExecuteExpiryScript));
            }
        }

        /// <summary>
        /// Mirrors ExpiryNotifier for RemoveVisitorBlackSession and reaches the form through
        /// owner.Flags.Owner.
        /// </summary>
        private sealed class ExpiryScriptRunner
        {
            internal bool success;

            internal RemoveVisitorBlackSession owner;

            internal void ExecuteExpiryScript()
            {
                if (!success)
                {
                    owner.Flags.Owner.ExecuteJavascript(ResourceLookup.StringTable.kfkltptokUF(19590) + ClientInfoProvider.gP6e7Kl9Pt() + ResourceLookup.StringTable.kfkltptokUF(8428));
                }
            }
        }

        private sealed partial class BlockStatusPoller
        {
            internal SessionItem session;

            /// <summary>
            /// Works like SyncSession, but it also sends Flags.expirekind and copies the block
            /// value and expiry time from the reply into the cache.
            /// </summary>
            internal void UpdateBlockStatus()
            {
                ExpiryNotifier runner = new ExpiryNotifier();

                runner.poller = this;

                Dictionary<string,string> dic_form=new Dictionary<string,string>();
                dic_form.Add(ResourceLookup.StringTable.kfkltptokUF(8570), session.sessionid.ToString());
                dic_form.Add(ResourceLookup.StringTable.kfkltptokUF(8504), session.visitorid);
                dic_form.Add(ResourceLookup.StringTable.kfkltptokUF(106336), Flags.expirekind.ToString());

                string requesturl = Config.ServerURL + ResourceLookup.StringTable.kfkltptokUF(86224) + Config.AccountID + ResourceLookup.StringTable.kfkltptokUF(10704) + DateTime.Now.Ticks;

                string strReturnMsg = RequestCommon.HttpGetData(requesturl, ResourceLookup.StringTable.kfkltptokUF(369540), dic_form);

                runner.success = false;

                JObject retobj = null;

                if (string.Compare(ResourceLookup.StringTable.kfkltptokUF(25694), strReturnMsg) != 0)
                {
                    retobj = JsonConvert.DeserializeObject(strReturnMsg) as JObject;

                    if (!CheckData.Check_Bool(retobj[ResourceLookup.StringTable.kfkltptokUF(25720)]))
                    {
                        runner.success = true;

                        // A successful reply without this nested object, or one that deserializes
                        // to null, still counts as success but leaves the cache unchanged.
                        if (retobj[ResourceLookup.StringTable.kfkltptokUF(25774)] != null)
                        {
                            BlockStatusMsg blockstatusmsg = JsonConvert.DeserializeObject<BlockStatusMsg>(retobj[ResourceLookup.StringTable.kfkltptokUF(25774)].ToString());

                            if (blockstatusmsg != null)
                            {
                                Dictionary<string, object> values = new Dictionary<string, object>();

                                values.Add(ResourceLookup.StringTable.kfkltptokUF(22532), blockstatusmsg.block);

                                values.Add(ResourceLookup.StringTable.kfkltptokUF(22546), blockstatusmsg.expiretime);

                                SessionCacheManager.UpdateCacheModel<SessionItem>(values, ResourceLookup.StringTable.kfkltptokUF(8544) + Flags.visitorid + ResourceLookup.StringTable.kfkltptokUF(584));
                            }
                        }
                    }
                }

                if (!Flags.Owner.IsHandleCreated || Flags.Owner.IsDisposed)
                {
                    return;
                }

                // Invoke blocks until RunExpiryNotice finishes on the UI thread, unlike the
                // BeginInvoke in SyncSession.
                Flags.Owner.Invoke(new Action(runner.RunExpiryNotice));
            }
        }
    }
}
