/*
 * Looks up the cached session between the current operator and a receiver, and tells the
 * div_content page to save that visitor's tag. It then sends a cancel request for the receiver to
 * the same endpoint CancelShortSession uses.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using System.Runtime.InteropServices;
using WCClient.Code;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code.Models;
using System.Threading;
using System.Net.NetworkInformation;

using Chromium;
using Net.HtmlUI;
using Chromium.Event;
using System.Web;
using Chromium.Remote;
using WCClient.Code.Common;
using System.Runtime.InteropServices.ComTypes;

namespace WCClient.Forms
{
    public partial class frmMain : Formium
    {
        public void SetSessionTag(long receiver)
        {
            ThreadPool.QueueUserWorkItem(delegate
            {
                // The cache key holds both orderings of operator and receiver IDs; for example,
                // operator 5 and receiver 9 give [5_9][9_5] followed by the visitor suffix.
                var session = SessionCacheManager.GetCacheModel<SessionItem>("[" + WCClient.Code.Config.OperatorID + "_" + receiver + "][" + receiver + "_" + WCClient.Code.Config.OperatorID + "]访客", "");
                BeginInvoke(new Action(delegate
                {
                    // A missing session or visitor ID becomes an empty JavaScript string literal
                    // instead of failing.
                    this.Chromium.Browser.GetFrame("div_content").ExecuteJavaScript("frmMain.saveSessionTag(" + JsonConvert.SerializeObject(session == null ? "" : (session.visitorid ?? "")) + ")");
                }));

                Dictionary<string, string> data = new Dictionary<string, string>();
                data.Add("X-UserID", receiver.ToString());
                string url = WCClient.Code.Config.ServerURL + @"/api/external/CancelShortSession.ashx?type=pc&project_id=" +
                    WCClient.Code.Config.AccountID + "&t=" + DateTime.Now.Ticks;

                WCClient.Code.RequestCommon.HttpGetData(url, WCClient.Code.Config.OperatorID.ToString(), data);
            });
        }
    }
}
