using System;
using Chromium;
using Net.HtmlUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.Models;

namespace WCClient.Forms
{
    /// <summary>
    /// 访客轨迹(页面框架 frmTracks)：选定访客(AppGlobal.SelectVisitorChat 触发的 OnSelectVisitorChat)时记下选中的访客，
    /// 轨迹时间戳归 0，由 LoadAllTracksAgain(原在 frmMain.Methods.cs)把该访客会话在此时间戳之后的轨迹交给 frmTracks.OnLoad
    /// </summary>
    public partial class frmMain : Formium
    {
        /// <summary>
        /// 当前选中访客的缓存会话，没有时为 null
        /// </summary>
        private SessionItem currentsession
        {
            get { return GetCachedSession(AppGlobal.CurrentSelected); }
        }

        /// <summary>
        /// 页面的浏览器
        /// </summary>
        private CfxBrowser cDoc
        {
            get { return this.Chromium.Browser; }
        }

        /// <summary>
        /// 选定访客：记下选中的访客，切换会话时轨迹从头(ticks 0)加载
        /// </summary>
        /// <param name="visitorid">访客编号</param>
        private void SelectVisitorTracks(string visitorid)
        {
            AppGlobal.CurrentSelected = visitorid;
            AppGlobal.CurrentSelectedTrackTicks = 0;
            LoadAllTracksAgain();
        }

        /// <summary>
        /// 用来重新加载轨迹
        /// </summary>
        private void LoadAllTracksAgain()
        {
            if (this != null && !this.IsDisposed)
            {
                this.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        dynamic data;
                        if (currentsession != null)
                        {
                            data = new JObject();
                            data.sessionid = currentsession.sessionid;
                            data.visitor = JToken.FromObject(currentsession);

                            data.track = JToken.FromObject(TrackCacheManager.GetDisplayTracks("sessionid = " + currentsession.sessionid.ToString() + " AND ticks > " + AppGlobal.CurrentSelectedTrackTicks.ToString(), ref AppGlobal.CurrentSelectedTrackTicks));
                        }
                        else
                        {
                            data = null;
                        }

                        // With no session, the page receives OnLoad(null).
                        cDoc.GetFrame("frmTracks").ExecuteJavaScript("frmTracks.OnLoad(" + JsonConvert.SerializeObject(data) + ");");
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Log("LoadAllTacksAgain Error:" + ex.ToString());
                    }
                }));
            }
        }
    }
}
