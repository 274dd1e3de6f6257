using System;
using System.Collections.Generic;
using System.Web;
using System.Windows.Forms;
using Chromium.WebBrowser;
using WCClient.Code;
using Net.HtmlUI;
using System.Drawing.Imaging;
using Chromium;
using System.Security.Permissions;
using System.Collections.Concurrent;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Chromium.Event;
using System.Collections.Concurrent;
using WCClient.Code.Models;
using WCClient.Code.Common;

namespace WCClient.Forms
{
    public partial class frmMain : Formium
    {
        #region 解除封禁访问对象

        /// <summary>
        /// 解除封禁访问对象
        /// </summary>
        /// <param name="visitorid"></param>
        /// <param name="session"></param>
        public void UnblockVisitorPush(string visitorid, SessionItem session)
        {

            Dictionary<string, string> dictPostData = new Dictionary<string, string>();
            string data = "";
            JObject jsonNewMsgs;

            dictPostData.Add("session_id", session.sessionid.ToString());
            dictPostData.Add("visitor_id", session.visitorid);

            string urlnewmsg = Config.ServerURL + "visitorapi/" +
            "?accountid=" + Config.AccountID.ToString() + "&type=blockstatus&sesstime=" + DateTime.Now.Ticks.ToString();

            data = RequestCommon.HttpGetData(urlnewmsg, "StatusPush", dictPostData);

            jsonNewMsgs = null;

            if (string.Compare("", data) != 0)
            {

                jsonNewMsgs = JsonConvert.DeserializeObject(data) as JObject;

                if (!CheckData.Check_Bool(jsonNewMsgs["success"]))
                {
                    SessionCacheManager.UpdateCacheModel<SessionItem>(new Dictionary<string, object> { { "block", 0 }, { "blocktime", DateTime.MinValue } }, "visitor_id = '" + (visitorid ?? "").Replace("'", "''") + "' and session_id = 0");
                }

            }

            if (!this.IsHandleCreated || this.IsDisposed) {
                return;
            }

            this.BeginInvoke(new Action(() =>
            {
                this.ExecuteJavascript("$.removeWaitSessionList();");

                this.ExecuteJavascript("getNewSessionWindow()");

            }));

        }
        #endregion

        #region 访问对象页面脚本

        /// <summary>
        /// 在访问对象页面中执行脚本
        /// </summary>
        /// <param name="visitorid"></param>
        public void ExecuteVisitorFrameScript(string visitorid)
        {
            this.Chromium.Browser.GetFrame("visitorframe").ExecuteJavaScript("refreshVisitor('" + HttpUtility.JavaScriptStringEncode(visitorid) + "')");
        }
        #endregion
    }
}
