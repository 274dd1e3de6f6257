using System;
using System.Collections.Generic;
using Net.HtmlUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.Models;
namespace WCClient.Forms {
    public partial class frmMain : Formium {
        private sealed partial class DirectChatContext {
            /// <summary>
            /// Runs off the UI thread; all window and browser work is handed to the UI thread
            /// through BeginInvoke.
            /// </summary>
            internal void Execute() {
                SessionScriptInjector injector = new SessionScriptInjector();
                injector.bwo = this;
                Dictionary<string, string> headers = new Dictionary<string, string>();
                headers.Add("token", session.sessionid.ToString());
                // The tick count gives each request a distinct URL.
                string url = Config.ServerURL + "/api/HXEql5t6Uq5hh6IW?clientid=" + Config.AccountID + "&t=" + DateTime.Now.Ticks;
                string response = RequestCommon.HttpGetData(url, "", headers);
                injector.success = false;
                JObject json = null;
                string sessionData = string.Empty;
                // A body of exactly "304" means unchanged; success then stays false, so
                // RefreshSession still reloads the session from the cache.
                bool modified = string.Compare("304", response) != 0;
                if (modified) {
                    json = JsonConvert.DeserializeObject(response) as JObject;
                    bool failed = !CheckData.Check_Bool(json["status"]);
                    if (failed) {
                        // success is true only when the server returned a false status, and
                        // RefreshSession then leaves the page untouched.
                        injector.success = true;
                    } else {
                        sessionData = CheckData.Check_String(json["session"]);
                        bool changed = string.Compare((string)StringResources.StringTable.uh64Pyi0bfp(21374), sessionData) != 0;
                        if (changed) {
                            bwm.bwq.UpdateSessionCache(session.sessionid, sessionData);
                        }
                    }
                }
                // BeginInvoke throws on a form whose handle is not created or that is disposed, so
                // a closed window ends the step here.
                if (!bwm.bwq.IsHandleCreated || bwm.bwq.IsDisposed) return;
                bwm.bwq.BeginInvoke(new System.Action(injector.RefreshSession));
            }
        }
        private sealed partial class SessionScriptInjector {
            internal void RefreshSession() {
                if (success) return;
                // Runs on the UI thread and reads the session from the cache file named by the
                // visitor id plus ".pc".
                bwo.session = SessionCacheManager.GetCacheModel<SessionItem>((string)StringResources.StringTable.uh64Pyi0bfp(8102) + bwo.bwm.visitorid + ".pc", "");
                bwo.bwm.bwq.Chromium.Browser.GetFrame("mainFrame").ExecuteJavaScript((string)StringResources.StringTable.uh64Pyi0bfp(362606) + JsonConvert.SerializeObject(bwo.session, Formatting.None) + ";");
            }
        }
        private sealed class BoolProbe {
        }
        private sealed partial class SessionRefresher {
            internal void Execute() {
                LoadResult result = new LoadResult();
                Dictionary<string, string> headers = new Dictionary<string, string>();
                headers.Add("token", sessionid.ToString());
                string url = Config.ServerURL + "/api/HXEql5t6Uq5hh6IW?clientid=" + Config.AccountID + "&t=" + DateTime.Now.Ticks;
                string response = RequestCommon.HttpGetData(url, "", headers);
                result.success = false;
                bool modified = string.Compare("304", response) != 0;
                if (modified) {
                    JObject json = JsonConvert.DeserializeObject(response) as JObject;
                    bool failed = !CheckData.Check_Bool(json["status"]);
                    if (failed) {
                        result.success = true;
                    }
                }
                // Same window check as in DirectChatContext before posting to the UI thread.
                if (!bwr.IsHandleCreated || bwr.IsDisposed) return;
                bwr.BeginInvoke(new System.Action(result.CheckSuccess));
            }
        }
        private sealed partial class LoadResult {
            internal void CheckSuccess() {
            }
        }
        private sealed class CustomInfoState {
        }
    }
}
