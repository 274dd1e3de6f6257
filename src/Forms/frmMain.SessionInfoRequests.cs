/*
 * Moves visitor session data between a local cache, the embedded browser page and the server.
 * PushSessionToPage reads a cached SessionItem, stores it on bzy and passes it to page script as
 * JSON, unless success is already set. RequestSessionInfo and RequestTargetInfo each send a
 * parameter dictionary to the same transfer endpoint. They check a flag in the JSON reply unless
 * the reply equals a fixed marker string, then queue a handler on a form's UI thread. Any
 * exception is logged rather than rethrown.
 */
using Chromium.WebBrowser;
using System;
using Chromium.Event;
using System.Collections.Generic;
using System.Windows.Forms;
using Net.HtmlUI;
using Newtonsoft.Json;
using WCClient.Core;
using WCClient.Code.ServerModels;
using WCClient.Code.Models;
using WCClient.Code;
using Newtonsoft.Json.Linq;
using WCClient.Code.Common;

namespace WCClient.Forms
{
    //主窗体
    public partial class frmMain : Formium
    {
        private sealed partial class BrowserScriptSync
        {
            internal void PushSessionToPage()
            {
                if (success)
                {
                    return;
                }
                // The cache key joins the local session key, the visitor id and a fixed suffix, so
                // each visitor has its own entry; the loaded value replaces bzy.session before it
                // is sent.
                bzy.session = SessionCacheManager.GetCacheModel<SessionItem>(Addr.LocalKey_Session + bzy.visitorid + (string)ResourceLookup.StringTable.kfkltptokUF(584), "");
                // Serializing without indentation keeps the JSON on one line between the two
                // script fragments, which run in the frame chosen by name.
                bzy.bzw.Chromium.Browser.GetFrame((string)ResourceLookup.StringTable.kfkltptokUF(17536)).ExecuteJavaScript((string)ResourceLookup.StringTable.kfkltptokUF(368132) + JsonConvert.SerializeObject(bzy.session, Newtonsoft.Json.Formatting.None) + (string)ResourceLookup.StringTable.kfkltptokUF(702));
            }
        }

        private sealed partial class SessionRequest
        {
            internal void RequestSessionInfo()
            {
                try
                {
                    Dictionary<string, string> dic = new Dictionary<string, string>();
                    // This request names the conversation by its session id, while the target
                    // request below sends a target URL and account id instead.
                    dic.Add(Addr.P_targetsessionid, session.sessionid.ToString());
                    dic.Add(Addr.P_visitorid, visitorid);
                    dic.Add(Addr.P_targetoperatorid, targetoperatorid.ToString());
                    dic.Add(Addr.P_remark, remark);
                    // The tick count makes each URL different, so a cached earlier reply is not
                    // reused.
                    string url = Config.ServerURL + Addr.transferReq + "?accountId=" + Config.AccountID + "&_=" + DateTime.Now.Ticks;
                    string result = RequestCommon.HttpGetData(url, Addr.doTransferReq, dic);
                    JObject res = null;
                    // A reply equal to this marker skips parsing and the flag check, but the UI
                    // handler below is still queued.
                    if (string.Compare((string)ResourceLookup.StringTable.kfkltptokUF(25694), result) != 0)
                    {
                        res = JsonConvert.DeserializeObject(result) as JObject;
                        CheckData.Check_Bool(res[(string)ResourceLookup.StringTable.kfkltptokUF(25720)]);
                    }
                    // BeginInvoke needs a created handle on an undisposed control, and it returns
                    // at once, so this thread does not wait for the handler.
                    if (caa.IsHandleCreated && !caa.IsDisposed)
                    {
                        caa.BeginInvoke(new Action(ActionCache.DialogueHandlers.bwf));
                    }
                }
                catch (Exception ex)
                {
                    // When an exception is thrown, the UI handler is never queued.
                    LogHelper.Log(ConstValue.SERVER_ERROR + ex.ToString());
                }
            }
        }

        private sealed partial class TargetRequest
        {
            internal void RequestTargetInfo()
            {
                try
                {
                    // This request sends no session id.
                    Dictionary<string, string> dic = new Dictionary<string, string>();
                    dic.Add(Addr.P_visitorid, visitorid);
                    dic.Add(Addr.P_targetoperatorid, targetoperatorid.ToString());
                    dic.Add(Addr.P_remark, remark);
                    dic.Add(Addr.P_targeturl, targeturl);
                    dic.Add(Addr.P_targetaccountid, targetaccountid.ToString());
                    string url = Config.ServerURL + Addr.transferReq + "?accountId=" + Config.AccountID + "&_=" + DateTime.Now.Ticks;
                    string result = RequestCommon.HttpGetData(url, Addr.doTransferReq, dic);
                    JObject res = null;
                    if (string.Compare((string)ResourceLookup.StringTable.kfkltptokUF(25694), result) != 0)
                    {
                        res = JsonConvert.DeserializeObject(result) as JObject;
                        CheckData.Check_Bool(res[(string)ResourceLookup.StringTable.kfkltptokUF(25720)]);
                    }
                    // This uses the same guard as the session request, but on cac and queuing bwg.
                    if (cac.IsHandleCreated && !cac.IsDisposed)
                    {
                        cac.BeginInvoke(new Action(ActionCache.DialogueHandlers.bwg));
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Log(ConstValue.SERVER_ERROR + ex.ToString());
                }
            }
        }
    }
}
