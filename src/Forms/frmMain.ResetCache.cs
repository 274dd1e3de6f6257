/*
 * Pushes cached client state into the embedded Chromium page as JSON passed to JavaScript
 * functions. ResetMsgBox builds a payload from the current session, its displayable messages and
 * tracks, and its earlier messages, sends it to resetMsgList in the "ifmMsgBox" frame, then
 * refreshes the session list. ResetCache sends all skill groups to the "ifmSkillGroup" frame.
 * Then, depending on AppGlobal.CurrentSelected, it either loads work orders on a background task
 * or sends vids to the main document. Both methods read shared form fields and AppGlobal state.
 */
using Chromium;
using Chromium.Event;
using ICSharpCode.SharpZipLib.Zip;
using Net.HtmlUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using NPOI.XSSF.UserModel;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Windows.Forms;
using ThoughtWorks.QRCode.Codec;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.Data;
using WCClient.Code.Models;
using Formium = Net.HtmlUI.Formium;

namespace WCClient.Forms
{
    public partial class frmMain : Formium
    {
        private void ResetMsgBox()
        {
            try
            {
                JObject data = new JObject();
                List<MessageItem> showmessagelist = null;
                List<TmpTrackItem> showtracklist = null;
                List<MessageItem> morelist = null;
                // With no current session, the frame only gets isnoninited and the method returns
                // before currentsession is dereferenced.
                bool isnewsession = currentsession == null;

                if (isnewsession)
                {
                    this.Chromium.Browser.GetFrame("ifmMsgBox").ExecuteJavaScript(string.Format("resetMsgList({0})", JObject.FromObject(new
                    {
                        isnoninited = true
                    })));
                    return;
                }

                data.Add("session", isnewsession ? null : JToken.FromObject(currentsession));

                // The cache key joins the visitor id with the selected-message tick value; the
                // tick field is passed by ref, so the call may change the value used next time.
                showmessagelist = MessageCacheManager.GetDisplayMessages("" + currentsession.visitorid + "" + AppGlobal.CurrentSelectedMsgTicks.ToString(), ref AppGlobal.CurrentSelectedMsgTicks, "");
                // A null result leaves the "messages" key out of the payload rather than sending
                // an empty array; "tracks" below follows the same rule.
                bool hasmessage = showmessagelist != null;

                if (hasmessage)
                {
                    data.Add("messages", JToken.FromObject(showmessagelist));
                }

                showtracklist = TrackCacheManager.GetDisplayTracks("" + currentsession.visitorid + "" + AppGlobal.CurrentSelectedTrackTicks.ToString(), ref AppGlobal.CurrentSelectedTrackTicks, "");
                bool hastrack = showtracklist != null;

                if (hastrack)
                {
                    data.Add("tracks", JToken.FromObject(showtracklist));
                }

                morelist = MessageCacheManager.GetMoreMesages(currentsession.visitorid);

                data.Add("morelist", morelist == null ? null : JToken.FromObject(morelist));
                // If morelist ends with an item created at ticks T, lastmsgtime is the string "T";
                // a null or empty morelist falls back to the session start ticks.
                data.Add("lastmsgtime", JToken.FromObject((morelist != null && morelist.Count > 0) ? morelist[morelist.Count - 1].createtime.Ticks.ToString() : currentsession.sessionstarttime.Ticks.ToString()));

                SessionCacheManager.UpdateCacheModel<SessionItem>(new Dictionary<string, object>() { { "", 0 } }, "" + currentsession.visitorid + "");

                CfxFrame web = this.Chromium.Browser.GetFrame("ifmMsgBox");
                // Consts.DateTimeConverter sets how dates in the session, messages and tracks are
                // written for the page script.
                web.ExecuteJavaScript(string.Format("resetMsgList({0})", JsonConvert.SerializeObject(data, Formatting.None, Consts.DateTimeConverter)));

                RefreshSessionList();
            }
            catch (Exception ex)
            {
                // Any failure is logged and swallowed, so the frame keeps whatever it showed
                // before.
                LogHelper.Log("frmMain...ResetMsgBox....." + ex.ToString());
            }

            return;
        }
    }

    /// <summary>
    /// 主窗体的一些数据
    /// </summary>
    public partial class frmMain : Formium
    {
        #region 重建缓存

        /// <summary>
        /// 重建缓存
        /// </summary>
        void ResetCache()
        {
            CfxFrame web = this.Chromium.Browser.GetFrame("ifmSkillGroup");

            JObject data = new JObject();
            data.Add("SkillGroups", JToken.FromObject(AppGlobal.AllSkillGroup));

            // This first call runs synchronously and passes an object whose only key is
            // SkillGroups.
            web.ExecuteJavaScript(string.Format("resetSkillgroups({0})", JsonConvert.SerializeObject(data, Formatting.None)));

            if (AppGlobal.CurrentSelected != pageType.Monitor)
            {
                // The work-order query (arguments 0 and 50) runs off the UI thread so the window
                // stays responsive.
                Task.Factory.StartNew(() =>
                {
                    WorkOrderData workorderdata = new WorkOrderData();
                    var list = workorderdata.GetWorkOrderListByVisitorID(visitorid, 0, 50);

                    // The form may close while the query runs, and BeginInvoke needs a live window
                    // handle.
                    if (!this.IsHandleCreated || this.IsDisposed)
                    {
                        return;
                    }

                    // Frame access is marshalled back to the UI thread, calling resetSkillgroups
                    // again with the raw work-order list.
                    this.BeginInvoke(new Action(() =>
                    {
                        this.Chromium.Browser.GetFrame("ifmSkillGroup").ExecuteJavaScript(string.Format("resetSkillgroups({0})", JsonConvert.SerializeObject(list, Formatting.None, Consts.DateTimeConverter)));
                    }));
                });
            }
            // The monitor page is addressed through the form's own ExecuteJavascript rather than a
            // named frame, and doAction passes the current page value along with vids.
            if (AppGlobal.CurrentSelected == pageType.Monitor)
            {
                try
                {
                    JObject jData = new JObject();
                    jData.Add("vids", JToken.FromObject(vids));
                    jData.Add("doAction", AppGlobal.CurrentSelected);
                    this.ExecuteJavascript(string.Format("resetSkillgroups({0})", JsonConvert.SerializeObject(jData, Formatting.None)));
                }
                catch (Exception ex)
                {
                    LogHelper.Log("frmMain...ResetCache....." + ex.ToString());
                }
            }
        }
        #endregion

    }
}
