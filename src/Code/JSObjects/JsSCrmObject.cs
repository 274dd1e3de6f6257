/*
 * Exposes desktop actions to JavaScript in an embedded Chromium page: the constructor binds each
 * JS function name on this object to a C# handler, and calls from the page raise that handler with
 * the call's arguments. Handlers read the first argument, either as JSON, plain text or
 * URL-encoded text. Some open a server or given address in an external browser, some pass data to
 * CommonBLL, and the rest fill a small state object and run its method on a thread-pool thread so
 * the JS call returns at once. Errors are written to LogHelper rather than sent back to the page.
 */
using System;
using Chromium.Remote.Event;
using Chromium.Remote;
using Chromium.WebBrowser;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Forms;
using System.Runtime.Remoting;
using WCClient.Code.Models;
using System.Web;
 

namespace WCClient.Code.JSObjects
{
    public partial class JsSCrmObject : JSObject
    {
        internal JsSCrmObject(frmSCRM frm)
        {
            // Each indexer lookup names a property the page can call, and the += attaches the
            // handler that runs for that call; the form passed in is kept in scrmForm for the
            // handlers.
            this["saveVisitorData"].ExecuteEvent  += new CfrV8HandlerExecuteEventHandler(VZym3gGBXcJ);
            this["searchVisitor"].ExecuteEvent  += new CfrV8HandlerExecuteEventHandler(OnSearchVisitor);
            this["saveVisitorFilter"].ExecuteEvent  += new CfrV8HandlerExecuteEventHandler(hEIm3PcDIvv);
            this["addVisitorFilter"].ExecuteEvent  += new CfrV8HandlerExecuteEventHandler(wkJm3s5Ah7g);
            this["removeVisitor"].ExecuteEvent  += new CfrV8HandlerExecuteEventHandler(OnRemoveVisitor);
            this["loadVisitorFilter"].ExecuteEvent  += new CfrV8HandlerExecuteEventHandler(OnLoadVisitorFilter);
            this["removeVisitorFilter"].ExecuteEvent  += new CfrV8HandlerExecuteEventHandler(OnRemoveVisitorFilter);
            this["showQrcode"].ExecuteEvent  += new CfrV8HandlerExecuteEventHandler(YtXm3cAxrjI);
            this["openFile"].ExecuteEvent  += new CfrV8HandlerExecuteEventHandler(RE2m3exPqnk);
            this["openLocalUrl"].ExecuteEvent  += new CfrV8HandlerExecuteEventHandler(CY1m3RdjkDO);
            this["attachEventListenerForImage"].ExecuteEvent  += new CfrV8HandlerExecuteEventHandler(CCam3IqvCps);
            this["attachEventListenerForFileInput"].ExecuteEvent  += new CfrV8HandlerExecuteEventHandler(Cv0m3zLC7OB);
            scrmForm = frm;
            this["sendChatMessage"].ExecuteEvent  += new CfrV8HandlerExecuteEventHandler(OnSendChatMessage);
            this["openQQLink"].ExecuteEvent  += new CfrV8HandlerExecuteEventHandler(OnOpenQQLink);
            this["openAddMemoWindow"].ExecuteEvent  += new CfrV8HandlerExecuteEventHandler(OnOpenAddMemoWindow);
            this["showProductInfo"].ExecuteEvent  += new CfrV8HandlerExecuteEventHandler(WbZm3udMXwk);
            this["showMessage"].ExecuteEvent  += new CfrV8HandlerExecuteEventHandler(NKXm3CXB7nw);
            this["releaseMemery"].ExecuteEvent  += new CfrV8HandlerExecuteEventHandler(SQIm316KXuh);
            this["clearIndexDB"].ExecuteEvent  += new CfrV8HandlerExecuteEventHandler(KMXm3p7OJYe);
            this["checkOrderStatus"].ExecuteEvent  += new CfrV8HandlerExecuteEventHandler(OnCheckOrderStatus);
            this["searchBeiKe"].ExecuteEvent  += new CfrV8HandlerExecuteEventHandler(tAxm3aEusaD);
            this["showOrderDetail"].ExecuteEvent  += new CfrV8HandlerExecuteEventHandler(mRtm3rR12si);
            this["saveOutsideQQData"].ExecuteEvent  += new CfrV8HandlerExecuteEventHandler(S2Sm3W5UPQC);
            this["unnamedFunction1"].ExecuteEvent  += new CfrV8HandlerExecuteEventHandler(m0fm32V6M9X);
            this["unnamedFunction2"].ExecuteEvent  += new CfrV8HandlerExecuteEventHandler(HJnm3yK37gA);
            this["unnamedFunction3"].ExecuteEvent  += new CfrV8HandlerExecuteEventHandler(cLem37gr3aE);
        }

        private void OnSearchVisitor(object a, CfrV8HandlerExecuteEventArgs b)
        {
            // A call with no arguments is ignored without logging.
            if (b.Arguments == null || b.Arguments.Length == 0)
            {
                return;
            }
            // The first argument is JSON text; a literal null yields a null JObject and ends the
            // call.
            JObject param = JsonConvert.DeserializeObject<JObject>(b.Arguments[0].ToString());
            if (param == null)
            {
                return;
            }
            // A missing key gives a null token, which Convert.ToString turns into an empty string,
            // so absent fields reach the URL as empty values.
            string deptid = Convert.ToString(param["deptid"]);
            string sing = Convert.ToString(param["sing"]);
            try
            {
                string url = deptid;
                // The two sentinel dept ids are sent as an empty DeptID. Every value builds a
                // VisitorList search link carrying the account, SID and operator from Config.
                if (string.Equals(deptid, Constant.AllDeptId, StringComparison.OrdinalIgnoreCase) || string.Equals(deptid, Constant.SelectDeptId, StringComparison.OrdinalIgnoreCase))
                {
                    deptid = string.Empty;
                }
                // Values are inserted as given; for example deptid "12" and sing "abc" give
                // ...VisitorList?comefrom=search&DeptID=12&sing=abc&AccountID=..., while either
                // sentinel id gives DeptID= with nothing after it.
                url = Config.ServerHost + "Visitor/VisitorList?comefrom=search&DeptID=" + deptid + "&sing=" + sing + "&AccountID=" + Config.AccountID + "&SID=" + Config.SID + "&OperatorID=" + Config.OperatorID;
                Tools.OpenIEBrowser(url);
            }
            catch (Exception ex)
            {
                // Failures while building or opening the link are logged and swallowed, so the
                // page sees no error.
                LogHelper.WriteLog("出错信息：" + ex.ToString());
            }
        }

        private void OnRemoveVisitor(object a, CfrV8HandlerExecuteEventArgs b)
        {
            if (b.Arguments == null || b.Arguments.Length == 0)
            {
                return;
            }
            // The handler and the visitor id travel to the background work on this state object.
            wh state = new wh();
            state.dps = this;
            state.visitorid = Convert.ToString(b.Arguments[0]);
            // An empty or missing id stops here, before any background work is queued.
            if (string.IsNullOrEmpty(state.visitorid))
            {
                return;
            }
            // BeginInvoke runs the method on a thread-pool thread and nothing waits for it, so the
            // page gets no result from this call.
            new Action(state.dpt).BeginInvoke(null, null);
        }

        private void OnLoadVisitorFilter(object a, CfrV8HandlerExecuteEventArgs b)
        {
            if (b.Arguments == null || b.Arguments.Length == 0)
            {
                return;
            }
            wj state = new wj();
            state.dpx = this;
            // Unlike removeVisitor, an empty filter string is still queued.
            state.filter = Convert.ToString(b.Arguments[0]);
            new Action(state.dpy).BeginInvoke(null, null);
        }

        private void OnRemoveVisitorFilter(object a, CfrV8HandlerExecuteEventArgs b)
        {
            if (b.Arguments == null || b.Arguments.Length == 0)
            {
                return;
            }
            wl state = new wl();
            state.dqb = this;
            // The filter text is handed over unchanged; the same asynchronous pattern as
            // loadVisitorFilter follows.
            state.filter = Convert.ToString(b.Arguments[0]);
            new Action(state.dqc).BeginInvoke(null, null);
        }

        private void OnSendChatMessage(object a, CfrV8HandlerExecuteEventArgs b)
        {
            try
            {
                if (b.Arguments != null && b.Arguments.Length > 0)
                {
                    // The page sends URL-encoded text; for example "hello%20world" is passed on as
                    // "hello world".
                    string content = HttpUtility.UrlDecode(b.Arguments[0].ToString());
                    CommonBLL.Instance.OpenSendMessage(content);
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("发送消息出错：" + ex.ToString());
            }
        }

        private void OnOpenQQLink(object a, CfrV8HandlerExecuteEventArgs b)
        {
            try
            {
                if (b.Arguments != null && b.Arguments.Length > 0)
                {
                    // If the JSON has no items array, items is null and Count throws; that
                    // exception is caught and logged below.
                    ViewerData param = JsonConvert.DeserializeObject<ViewerData>(b.Arguments[0].ToString());
                    // A null payload or an empty item list starts no chat.
                    if (param == null || param.items.Count == 0)
                    {
                        return;
                    }
                    CommonBLL.Instance.ChatWithVisitor(param);
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("出错信息：" + ex.ToString());
            }
        }

        private void OnOpenAddMemoWindow(object a, CfrV8HandlerExecuteEventArgs b)
        {
            try
            {
                string url = null;
                if (b.Arguments != null && b.Arguments.Length > 0)
                {
                    // The address is URL-decoded first, so an encoded https address becomes a
                    // normal one before the checks.
                    url = HttpUtility.UrlDecode(b.Arguments[0].ToString());
                    Uri uri;
                    // Only absolute http or https addresses are opened; relative paths, other
                    // schemes and unparsable text are ignored without logging.
                    if (!string.IsNullOrEmpty(url)
                        && Uri.TryCreate(url, UriKind.Absolute, out uri)
                        && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
                        Tools.OpenIEBrowser(url);
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("出错信息：" + ex.ToString());
            }
        }

        private void OnCheckOrderStatus(object a, CfrV8HandlerExecuteEventArgs b)
        {
            try
            {
                if (b.Arguments != null && b.Arguments.Length > 0)
                {
                    wf state = new wf();
                    state.dpo = this;
                    // Parsing happens inside the try, so malformed JSON is logged instead of
                    // escaping to the browser callback.
                    state.data = JsonConvert.DeserializeObject<JObject>(b.Arguments[0].ToString());
                    if (state.data == null)
                    {
                        return;
                    }
                    // The parsed object is only handed over; this handler returns before the order
                    // status work has run.
                    new Action(state.dpp).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("出错信息：" + ex.ToString());
            }
        }
    }

}
