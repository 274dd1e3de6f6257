/*
 * Builds a chat-page statistics report for the embedded browser page. It resolves which status
 * type to query, fetches per-row statistics from session history, and folds them into one total
 * row with averages and percentage rates. The result is pushed as JSON to a page-side callback on
 * the UI thread. Everything runs inside one try block, so any failure is logged and the page
 * simply receives no update.
 */
using Chromium.Remote.Event;
using Chromium.WebBrowser;
using Net.HtmlUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.Data;
using WCClient.Code.Data.History;
using WCClient.Code.Models;

namespace WCClient.Code.JSObjects
{
    public partial class JsReportObject : JSObject
    {
        /// <summary>
        /// statustype selects the status filter for the query; an empty string or "default" defers
        /// to the saved setting for the current account and operator.
        /// </summary>
        private void LoadChatPageStatisticsList(string statustype)
        {
            try
            {
                // If no setting is found, the original value ("" or "default") is passed through
                // unchanged to the query and echoed back to the page.
                if (statustype == "" || statustype == "default")
                {
                    SettingItem setting = new SettingData(Config.AccountID, Config.OperatorID).GetSettingItem();
                    if (setting != null)
                    {
                        statustype = setting.statisticchatpage;
                    }
                }
                JObject report = new JObject();
                List<StatisticsItem> routestatlist = null;
                HSessionData sessiondata = new HSessionData();
                routestatlist = sessiondata.GetChatPageStatisticsList(XUAmKJH7qTG, B9mmK6R9faY, h2wmnuVW4m9(""), statustype);
                // Starts with default field values, so an empty or null list yields a total row of
                // defaults rather than values computed from data.
                StatisticsItem totalitem = new StatisticsItem();

                if (routestatlist != null && routestatlist.Count > 0)
                {
                    // Counts are plain sums across rows; the avg fields are summed here and
                    // divided by the row count below.
                    foreach (StatisticsItem item in routestatlist)
                    {
                        totalitem.jumpcount += item.jumpcount;
                        totalitem.visitorcount += item.visitorcount;
                        totalitem.visitcount += item.visitcount;
                        totalitem.pagecount += item.pagecount;
                        totalitem.chatcount += item.chatcount;
                        totalitem.validcount += item.validcount;
                        totalitem.effectcount += item.effectcount;
                        totalitem.evalcount += item.evalcount;
                        totalitem.phonecount += item.phonecount;
                        totalitem.qqcount += item.qqcount;
                        totalitem.emailcount += item.emailcount;
                        totalitem.msgcount += item.msgcount;
                        totalitem.othercount += item.othercount;
                        totalitem.revenue += item.revenue;
                        totalitem.avgonlinetime += item.avgonlinetime;
                        totalitem.avgchatduration += item.avgchatduration;
                        totalitem.avgpagecount += item.avgpagecount;
                        totalitem.vcount += item.vcount;
                        totalitem.ocount += item.ocount;
                        totalitem.customcount += item.customcount;
                        totalitem.customrate += item.customrate;
                    }
                    // Unweighted mean of per-row averages: rows with avgonlinetime 10, 20 and 30
                    // give 60 / 3 = 20, regardless of how many visitors each row had.
                    totalitem.avgonlinetime /= routestatlist.Count;
                    totalitem.avgchatduration /= routestatlist.Count;
                    totalitem.avgpagecount /= routestatlist.Count;
                    // Each rate is only set when its guarded inputs are positive; for example, 25
                    // chats over 200 visitors gives 25 / 200 * 100 = 12.50%.
                    if (totalitem.chatcount > 0 && totalitem.visitorcount > 0)
                    {
                        totalitem.chatrate = (CheckData.Check_Double(totalitem.chatcount) / CheckData.Check_Double(totalitem.visitorcount) * 100).ToString("F2") + "%";//online chat rate
                    }
                    if (totalitem.visitcount > 0)
                    {
                        totalitem.validrate = (CheckData.Check_Double(totalitem.validcount) / CheckData.Check_Double(totalitem.visitcount) * 100).ToString("F2") + "%";//Valid rates
                    }
                    if (totalitem.evalcount > 0 && totalitem.chatcount > 0)
                    {
                        totalitem.scorerate = (CheckData.Check_Double(totalitem.phonecount + totalitem.emailcount + totalitem.qqcount) / CheckData.Check_Double(totalitem.chatcount) * 100).ToString("F2") + "%";
                    }
                    if (totalitem.jumpcount > 0 && totalitem.visitcount > 0)
                    {
                        totalitem.jumprate = (CheckData.Check_Double(totalitem.jumpcount) / CheckData.Check_Double(totalitem.visitcount) * 100).ToString("F2") + "%"; // jump rate
                    }
                    // When customcount is zero, the rate is reset to a fresh item's default,
                    // discarding the value summed in the loop.
                    if (totalitem.customcount > 0)
                    {
                        totalitem.customrate = (CheckData.Check_Double(totalitem.customcount) / CheckData.Check_Double(totalitem.visitorcount) * 100).ToString("F2") + "%";
                    }
                    else
                    {
                        totalitem.customrate = new StatisticsItem().customrate;
                    }
                }
                report.Add("statustype", (JToken)statustype);
                // A null list is sent as an empty string, whereas an empty list serializes as an
                // empty JSON array.
                report.Add("routestatlist", routestatlist == null ? (JToken)"" : JToken.FromObject(routestatlist));
                report.Add("routestatcounttotal", JToken.FromObject(totalitem));

                // BeginInvoke needs a created window handle, so the push is skipped entirely when
                // the control is not yet created or already disposed.
                if (PCAmKlyIuUb.IsHandleCreated && !PCAmKlyIuUb.IsDisposed)
                {
                    PCAmKlyIuUb.BeginInvoke(new Action(() => {
                        // The serialized JSON is inlined directly as the first argument of the
                        // page function; the second argument is fixed at 1.
                        PCAmKlyIuUb.Chromium.ExecuteJavascript("g_setRouteStatistics(" + JsonConvert.SerializeObject(report, Formatting.None) + ",1);");
                    }));
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and not rethrown, so callers never see a failure.
                LogHelper.Log("Export RouteStatistics:" + ex.ToString());
            }
        }
    }
}
