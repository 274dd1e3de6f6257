/*
 * Reloads a visitor's cached session from a per-visitor file and passes it to the embedded browser
 * as an argument to a single-quoted JavaScript call. SessionSyncTask2 does this directly on the
 * calling thread. It also updates a second frame when the session belongs to the currently
 * selected visitor. RefuseChatSessionState first queries the server with the session and visitor
 * ids and may refresh the cache from the reply. It then queues a SessionPushTask onto the form's
 * UI thread, which re-reads the cache and opens the modal unless its success flag is set.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using Microsoft.Win32;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;


using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.Models;
using WCClient.Properties;

namespace WCClient.Forms
{
    public partial class frmMain : Net.HtmlUI.Formium
    {
        /// <summary>
        /// Shared by the nested task classes so they can reach the owning form and the visitor's
        /// id.
        /// </summary>
        private sealed class VisitorScope
        {
            public frmMain Form;
            public string visitorid;
        }

        private sealed class SessionScope
        {
            public VisitorScope Visitor;
            public SessionItem session;
        }

        /// <summary>
        /// Example: the value ab'c serializes to "ab'c" with double quotes. ToString then wraps
        /// that in single quotes and escapes the inner quote, and Substring removes the outer pair,
        /// leaving "ab\'c" ready to embed between quotes in script.
        /// </summary>
        private static string ToSingleQuotedJsContent(object value)
        {
            string literal = JsonConvert.ToString(JsonConvert.SerializeObject(value, Newtonsoft.Json.Formatting.None), '\'');
            return literal.Substring(1, literal.Length - 2);
        }

        #region "更新会话列表"
        private sealed class SessionSyncTask2
        {
            public SessionScope Scope;
            public bool success;

            internal static string LookupString(int id)
            {
                return (string)ResourceLookup.StringTable.kfkltptokUF(id);
            }

            /// <summary>
            /// 更新会话列表
            /// </summary>
            internal void SyncVisitorSession()
            {
                // The cache path is built from the visitor id, so each visitor has its own
                // session.txt under UserCache.
                Scope.session = (WCClient.Code.Models.SessionItem)SessionCacheManager.GetCacheModel<SessionItem>((string)("UserCache//" + Scope.Visitor.visitorid + "//session.txt"), "");
                Scope.Visitor.Form.Chromium.Browser.GetFrame("main").ExecuteJavaScript((string)$"openModal('{ToSingleQuotedJsContent((object)Scope.session)}');");

                // The null-conditional makes a missing session compare as a null visitor id
                // instead of throwing.
                var isSelected = string.Compare(Scope.session?.visitorid, CheckData.Check_String(AppGlobal.CurrentSelected)) == 0;
                if (isSelected)
                {
                    Scope.Visitor.Form.Chromium.Browser.GetFrame(LookupString(17580)).ExecuteJavaScript(LookupString(24262) + ToSingleQuotedJsContent((object)Scope.session) + "');");
                }

                // The extra form script runs only when success is false.
                if (success == false)
                {
                    Scope.Visitor.Form.ExecuteJavascript(LookupString(19590) + Defaults.DefaultValues.mVQN5TNY0M() + LookupString(8428));
                }
            }
        }
        #endregion

        #region "同步会话"
        private sealed class RefuseChatSessionState
        {
            public VisitorScope Visitor;
            public SessionItem session;

            internal static string LookupString(int id)
            {
                return (string)ResourceLookup.StringTable.kfkltptokUF(id);
            }

            internal void FetchServerData()
            {
                var pushTask = new SessionPushTask();
                pushTask.Owner = this;

                Dictionary<string, string> dictionary = new Dictionary<string, string>();
                // Both ids are sent as request parameters rather than in the URL.
                dictionary.Add(LookupString(8570), session.sessionid.ToString());
                dictionary.Add(LookupString(8504), session.visitorid);

                // Appending the current tick count makes each request URL distinct.
                string url = Config.ServerURL + LookupString(86224) + Config.AccountID + LookupString(10704) + DateTime.Now.Ticks;
                string retVal = RequestCommon.HttpGetData(url, "{}", dictionary);

                pushTask.success = false;
                JObject jobject = null;
                string data = string.Empty;

                // A reply equal to this looked-up string skips parsing, so success stays false and
                // the browser push still happens.
                if (string.Compare(LookupString(25694), retVal) != 0)
                {
                    jobject = JsonConvert.DeserializeObject(retVal) as JObject;
                    // A false success field in the reply sets pushTask.success to true, which
                    // makes PushSessionToBrowser return without touching the browser.
                    if (CheckData.Check_Bool(jobject["success"]) == false)
                    {
                        pushTask.success = true;
                    }
                    else
                    {
                        data = CheckData.Check_String(jobject["data"]);
                        if (string.Compare(LookupString(21864), data) != 0)
                        {
                            // The cache is rewritten only when the data differs from the looked-up
                            // string.
                            Visitor.Form.RefreshSessionCache(session.sessionid, data);
                        }
                    }
                }

                // BeginInvoke throws if the window handle does not exist, so the push is skipped
                // for a form that is not yet created or is already disposed.
                if (Visitor.Form.IsHandleCreated && !Visitor.Form.IsDisposed)
                {
                    Visitor.Form.BeginInvoke(new Action(pushTask.PushSessionToBrowser));
                }
            }
        }

        private sealed class SessionPushTask
        {
            public RefuseChatSessionState Owner;
            public bool success;

            internal void PushSessionToBrowser()
            {
                // Set by FetchServerData before this is queued; true means the browser is left
                // unchanged.
                if (success)
                {
                    return;
                }

                Owner.session = (WCClient.Code.Models.SessionItem)SessionCacheManager.GetCacheModel<SessionItem>((string)("UserCache//" + Owner.Visitor.visitorid + "//session.txt"), "");
                Owner.Visitor.Form.Chromium.Browser.GetFrame("main").ExecuteJavaScript((string)$"openModal('{ToSingleQuotedJsContent((object)Owner.session)}');");
            }
        }
        #endregion



    }
}
