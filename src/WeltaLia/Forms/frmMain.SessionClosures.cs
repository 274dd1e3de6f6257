/*
 * Nested helper classes for the main form send session requests to the server, check a flag in the
 * JSON reply, and hand follow-up work to a control's UI thread through BeginInvoke.
 * RejectTransferContext.LoadServerData sends the session ids and queues
 * RequestResult.HandleCompletion, whose body is empty. CloseSessionContext.UpdateSessionCache
 * sends a session id and a visitor id. On success it updates a cached SessionItem; otherwise it
 * passes the reply's message to bvz. It then queues SessionScriptRunner.UpdateSessionScript, which
 * reads that cached item back and pushes it as JSON into browser frames.
 */
using Chromium;
using Chromium.Event;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Net.HtmlUI;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using WeltaLia.Code;
using WeltaLia.Code.Models;
using System.Linq;
using System.Web;
using WeltaLia.Code.Common;

namespace WeltaLia.Forms
{
    public partial class frmMain : Formium
    {
        private sealed partial class RejectTransferContext
        {
            internal void LoadServerData()
            {
                // The result object carries the success flag into the callback that runs later on
                // the UI thread.
                RequestResult result = new RequestResult();
                Dictionary<string, string> param = new Dictionary<string, string>();
                param.Add(GetStringResource(362946), sessionids);
                // The current tick count at the end makes URLs built at different ticks differ.
                string url = string.Concat(new object[] { Config.ServerURL, GetStringResource(84380), Config.AccountID, GetStringResource(10246), DateTime.Now.Ticks });
                string response = RequestCommon.HttpGetData(url, GetStringResource(363010), param);
                // Success starts false and stays false when the reply equals the resource string
                // or the JSON flag reads true.
                result.success = false;
                JObject json = null;
                if (string.Compare(GetStringResource(25222), response) != 0)
                {
                    json = JsonConvert.DeserializeObject(response) as JObject;
                    if (!CheckData.Check_Bool(json[GetStringResource(25248)]))
                    {
                        result.success = true;
                    }
                }
                // BeginInvoke needs a created handle, so the callback is queued only for a live
                // control. The method returns without waiting for it to run.
                if (bvt.IsHandleCreated && !bvt.IsDisposed)
                {
                    bvt.BeginInvoke(new Action(result.HandleCompletion));
                }
            }

            private static string GetStringResource(int id)
            {
                return (string)StringResources.StringTable.uh64Pyi0bfp(id);
            }
        }

        private sealed partial class RequestResult
        {
            /// <summary>
            /// Nothing is done here with the result, so the success flag set in LoadServerData is
            /// never read.
            /// </summary>
            internal void HandleCompletion()
            {
            }
        }

        private sealed partial class CloseSessionContext
        {
            internal void UpdateSessionCache()
            {
                // Through bwa, the runner keeps a reference back to this context, so the queued
                // callback can reach session and bvw.
                SessionScriptRunner runner = new SessionScriptRunner();
                runner.bwa = this;
                Dictionary<string, string> param = new Dictionary<string, string>();
                param.Add(GetStringResource(8128), session.sessionid.ToString());
                param.Add(GetStringResource(8062), session.visitorid.ToString());
                string url = string.Concat(new object[] { Config.ServerURL, GetStringResource(84380), Config.AccountID, GetStringResource(10246), DateTime.Now.Ticks });
                string response = RequestCommon.HttpGetData(url, GetStringResource(363050), param);
                runner.success = false;
                JObject json = null;
                string message = string.Empty;
                if (string.Compare(GetStringResource(25222), response) != 0)
                {
                    json = JsonConvert.DeserializeObject(response) as JObject;
                    if (!CheckData.Check_Bool(json[GetStringResource(25248)]))
                    {
                        runner.success = true;
                        if (json[GetStringResource(25302)] != null)
                        {
                            int value = CheckData.Check_Int(json[GetStringResource(25302)]);
                            // The cache key is a resource string, then bvw.visitorid, then another
                            // resource string. UpdateSessionScript reads the item back with the
                            // same key, so both places must build it identically.
                            SessionCacheManager.UpdateCacheModel<SessionItem>(new Dictionary<string, object>() { { GetStringResource(22488), value } }, GetStringResource(8102) + bvw.visitorid + GetStringResource(382));
                        }
                    }
                    else
                    {
                        message = CheckData.Check_String(json[GetStringResource(25266)]);
                        // Any message other than that one resource string is passed on to bvz for
                        // this session id.
                        if (string.Compare(GetStringResource(21374), message) != 0)
                        {
                            bvw.bvz.UpdateSessionCache(session.sessionid, message);
                        }
                    }
                }
                // The runner is queued whether the request succeeded or not. It checks success
                // itself.
                if (bvw.bvz.IsHandleCreated && !bvw.bvz.IsDisposed)
                {
                    bvw.bvz.BeginInvoke(new Action(runner.UpdateSessionScript));
                }
            }

            internal void NotifyRecentChat()
            {
                SynchCommonData.SetRecentChatEnd((string)session.visitorid);
            }

            private static string GetStringResource(int id)
            {
                return (string)StringResources.StringTable.uh64Pyi0bfp(id);
            }
        }

        private sealed class CloseContext
        {
        }

        private sealed partial class SessionScriptRunner
        {
            internal void UpdateSessionScript()
            {
                // The session is reloaded from the cache, so the scripts below see the value
                // written in UpdateSessionCache rather than the one held before.
                bwa.session = SessionCacheManager.GetCacheModel<SessionItem>(GetStringResource(8102) + bwa.bvw.visitorid + GetStringResource(382), "");
                // The session is serialized without indentation, placed between two resource
                // strings, and run as script in the frame named by a resource id.
                bwa.bvw.bvz.Chromium.Browser.GetFrame(GetStringResource(17038)).ExecuteJavaScript(GetStringResource(362606) + JsonConvert.SerializeObject(bwa.session, Formatting.None) + GetStringResource(500));
                // The second frame is updated only when this visitor matches
                // AppGlobal.CurrentSelected, as tested by a culture-sensitive string.Compare
                // returning zero.
                if (string.Compare((string)bwa.session.visitorid, CheckData.Check_String(AppGlobal.CurrentSelected)) == 0)
                {
                    bwa.bvw.bvz.Chromium.Browser.GetFrame(GetStringResource(17082)).ExecuteJavaScript(GetStringResource(23790) + JsonConvert.SerializeObject(bwa.session, Formatting.None) + GetStringResource(500));
                }
                // On failure, a further script is built around the value returned by khA2gqWV2y
                // and run on bvz.
                if (!success)
                {
                    bwa.bvw.bvz.ExecuteJavascript(GetStringResource(18936) + (string)ClientStateHost.DefaultsProvider.khA2gqWV2y() + GetStringResource(7868));
                }
            }

            private static string GetStringResource(int id)
            {
                return (string)StringResources.StringTable.uh64Pyi0bfp(id);
            }
        }

        private sealed class EmptyState
        {
        }
    }
}
