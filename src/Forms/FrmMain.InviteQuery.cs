/*
 * Polls the server's invite plugin for a session, using its session id and visitor id as query
 * values. In RefreshInvite, a reply of "1" skips parsing; any other reply is parsed as JSON, and
 * when its success flag is true any non-empty order number is shown. Afterwards the cached session
 * is reloaded and pushed to the page's main frame on the UI thread, unless the reply's success
 * flag was false. QueryInvite sends the same request and discards the reply.
 */
using System;
using System.Collections.Generic;
using System.Media;
using System.Windows.Forms;

using Net.HtmlUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.Models;

namespace WCClient.Forms
{
    /// <summary>
    /// 主窗体
    /// </summary>
    public partial class frmMain : Formium
    {
        /// <summary>
        /// 定时刷新转接信息
        /// </summary>
        private void RefreshInvite(SessionItem session, string visitorid)
        {
            bool success = false;
            Dictionary<string, string> search = new Dictionary<string, string>();
            search.Add("invite_id", session.sessionid.ToString());
            search.Add("fgid", session.visitorid);

            // The Ticks timestamp gives every call a distinct URL.
            string url = WCClient.Code.Config.ServerURL + "/plugin/invite/wechat?method=queryNew&fgid=" + WCClient.Code.Config.AccountID +
                "&timespan=" + DateTime.Now.Ticks;
            string data = RequestCommon.HttpGetData(url, "", search);
            JObject jo = null;
            string orderNo = string.Empty;
            // Only a reply of exactly "1" counts as having no invite data; anything else is parsed
            // as a JSON object.
            bool hasInevite = string.Compare("1", data) != 0;
            if (hasInevite)
            {
                jo = JsonConvert.DeserializeObject(data) as JObject;
                // bretry is true when the success flag is not true; that path sets success, which
                // skips the page refresh below.
                bool bretry = !CheckData.Check_Bool(jo["success"]);
                if (!bretry)
                {
                    orderNo = CheckData.Check_String(jo["#订单编号"]);
                    if (string.Compare(string.Empty, orderNo) != 0)
                        ShowInviteOrder(session.sessionid, orderNo);
                }
                else
                {
                    success = true;
                }
            }

            // BeginInvoke needs a live window handle, so nothing is posted to a form not yet
            // created or already disposed.
            if (this.IsHandleCreated && !this.IsDisposed)
            {
                this.BeginInvoke(new Action(() =>
                {
                    if (!success)
                    {
                        // The session is reread from the cache under the visitor key, so the page
                        // gets the cached copy rather than the passed-in object.
                        session = SessionCacheManager.GetCacheModel<SessionItem>("message:" + visitorid + ".message", "");
                        this.Chromium.Browser.GetFrame("main").ExecuteJavaScript("refreshSession(" + JsonConvert.SerializeObject(session, Formatting.None) + ");");
                    }
                }));
            }
        }

        /// <summary>
        /// 查询转接信息
        /// </summary>
        private void QueryInvite(SessionItem session)
        {
            Dictionary<string, string> search = new Dictionary<string, string>();
            search.Add("invite_id", session.sessionid.ToString());
            search.Add("fgid", session.visitorid);

            string url = WCClient.Code.Config.ServerURL + "/plugin/invite/wechat?method=queryNew&fgid=" + WCClient.Code.Config.AccountID +
                "&timespan=" + DateTime.Now.Ticks;
            RequestCommon.HttpGetData(url, "", search);
        }
    }
}
