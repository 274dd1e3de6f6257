/*
 * Requests the account's binding number from the server's seat.getBindingNumber endpoint on a
 * worker thread, then hands the outcome back to the UI thread. Each request method builds its
 * headers, calls RequestCommon.HttpGetData and parses the reply as a JObject only when it differs
 * from WcLang.OpData_Success. Each then stops if the form has no window handle or is disposed, and
 * otherwise queues its UI work with BeginInvoke. UpdateSession also writes the returned integer
 * into the cached SessionItem, or passes the reply's message to RefreshSessionCache, before
 * calling SyncVisitorSession.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Net.HtmlUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.Models;

namespace WCClient.Forms
{
    public partial class frmMain : Formium
    {
        /// <summary>
        /// 后台获取绑定号码
        /// </summary>
        private void FetchBindingNumberInBackground()
        {
            // The request and parsing run on a thread-pool task, so the UI thread is not blocked
            // while the HTTP call waits; only the closing BeginInvoke touches the form.
            Task.Factory.StartNew(() =>
            {
                bool success = false;
                JObject jData = null;
                var headers = new Dictionary<string, string>();
                headers.Add("Cookie", sessionids);
                // The current tick count goes into the query string, so repeated calls never send
                // the same URL.
                string url = Config.ServerURL + "/?outapi=seat.getBindingNumber&accountid=" + Config.AccountID + "&t=" + DateTime.Now.Ticks;
                string result = RequestCommon.HttpGetData(url, "application/x-www-form-urlencoded", headers);
                // A reply equal to WcLang.OpData_Success is not parsed; jData stays null and
                // success stays false.
                if (string.Compare(WcLang.OpData_Success, result) != 0)
                {
                    jData = JsonConvert.DeserializeObject(result) as JObject;
                    if (!CheckData.Check_Bool(jData[WcLang.ReqData_Success]))
                    {
                        success = true;
                    }
                }

                // BeginInvoke needs a live window handle, so the task returns quietly once the
                // form is closed or not yet shown, and the reply is dropped.
                if (!this.IsHandleCreated || this.IsDisposed)
                {
                    return;
                }

                // 在UI线程处理
                this.BeginInvoke(new Action(() =>
                {
                    if (success)
                    {
                        // The content is read on the UI thread from the jData captured by the
                        // task; a missing or non-object content field gives null and is skipped.
                        JObject jContent = jData[WcLang.ReqData_Content] as JObject;
                        if (jContent != null && jContent.Count > 0)
                        {
                        }
                    }
                }));
            });
        }

        /// <summary>
        /// 后台请求绑定号码
        /// </summary>
        private void LoadServerMenus_GetBindingNumber()
        {
            Task.Factory.StartNew(() =>
            {
                bool success = false;
                var headers = new Dictionary<string, string>();
                headers.Add("Cookie", sessionids);
                string url = Config.ServerURL + "/?outapi=seat.getBindingNumber&accountid=" + Config.AccountID + "&t=" + DateTime.Now.Ticks;
                // Same request as FetchBindingNumberInBackground, but the content type comes from
                // the string table instead of a literal.
                string result = RequestCommon.HttpGetData(url, (string)ResourceLookup.StringTable.kfkltptokUF(368640), headers);
                JObject jData = null;
                if (string.Compare(WcLang.OpData_Success, result) != 0)
                {
                    jData = JsonConvert.DeserializeObject(result) as JObject;
                    if (!CheckData.Check_Bool(jData[WcLang.ReqData_Success]))
                    {
                        success = true;
                    }
                }

                if (!this.IsHandleCreated || this.IsDisposed)
                {
                    return;
                }

                this.BeginInvoke(new Action(() =>
                {
                    if (!success)
                    {
                    }
                }));
            });
        }

        /// <summary>
        /// 后台同步客户会话
        /// </summary>
        private void UpdateSession(string visitorid, SessionItem session)
        {
            // The session fields are read inside the task, so session must not be null when this
            // runs.
            Task.Factory.StartNew(() =>
            {
                bool success = false;
                var headers = new Dictionary<string, string>();
                // Unlike the other two methods, this one sends no cookie; it sends the session id
                // and visitor id as two headers.
                headers.Add((string)ResourceLookup.StringTable.kfkltptokUF(8570), session.sessionid.ToString());
                headers.Add((string)ResourceLookup.StringTable.kfkltptokUF(8504), session.visitorid.ToString());
                string url = Config.ServerURL + "/?outapi=seat.getBindingNumber&accountid=" + Config.AccountID + "&t=" + DateTime.Now.Ticks;
                string result = RequestCommon.HttpGetData(url, (string)ResourceLookup.StringTable.kfkltptokUF(368680), headers);
                JObject jData = null;
                string message = string.Empty;
                if (string.Compare(WcLang.OpData_Success, result) != 0)
                {
                    jData = JsonConvert.DeserializeObject(result) as JObject;
                    if (!CheckData.Check_Bool(jData[WcLang.ReqData_Success]))
                    {
                        success = true;
                        // When the content field is absent, success is still true but the cache is
                        // left unchanged.
                        if (jData[WcLang.ReqData_Content] != null)
                        {
                            // Check_Int turns the content token into an int, stored under one
                            // field key in the cached SessionItem whose cache key is visitorid
                            // wrapped between two table strings.
                            int content = CheckData.Check_Int(jData[WcLang.ReqData_Content]);
                            SessionCacheManager.UpdateCacheModel<SessionItem>(
                                new Dictionary<string, object> { { (string)ResourceLookup.StringTable.kfkltptokUF(22978), content } },
                                (string)ResourceLookup.StringTable.kfkltptokUF(8544) + visitorid + (string)ResourceLookup.StringTable.kfkltptokUF(584));
                        }
                    }
                    else
                    {
                        // On the other branch, the reply's message text is read so the session
                        // cache can be refreshed with it.
                        message = CheckData.Check_String(jData[(string)ResourceLookup.StringTable.kfkltptokUF(25738)]);
                        // RefreshSessionCache runs only when the message differs from one fixed
                        // table string; a message equal to it leaves the cache alone.
                        if (string.Compare((string)ResourceLookup.StringTable.kfkltptokUF(21864), message) != 0)
                        {
                            RefreshSessionCache(session.sessionid, message);
                        }
                    }
                }

                // SyncVisitorSession gets the success flag even when no cache update was made, so
                // the UI reflects every completed request.
                if (!this.IsHandleCreated || this.IsDisposed)
                {
                    return;
                }

                // 在UI线程更新
                this.BeginInvoke(new Action(() => SyncVisitorSession(session, success)));
            });
        }

        /// <summary>
        /// 移除客户
        /// </summary>
        private void RemoveVisitor(SessionItem session)
        {
            // Removing a visitor only marks that visitor's recent chat as ended, keyed by
            // visitorid; the session object is used for nothing else.
            MarkRecentChatEnded(session.visitorid);
        }
    }
}
