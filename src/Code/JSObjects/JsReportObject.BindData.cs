/*
 * Loads keyword statistics for the search period held in the class's fields, sums the rows into
 * one total row and derives percentage ratios from it. It then sends the list and the total as
 * JSON to the page's getStatisticDataCallback on the browser control's thread. Any exception is
 * logged instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Web;


using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Chromium;
using Chromium.WebBrowser;
using System.Drawing.Imaging;
using Net.HtmlUI;
using WCClient.Code.Data;
using WCClient.Code.Common;
using WCClient.Code.Data.History;
using WCClient.Code.Models;

namespace WCClient.Code.JSObjects
{
    public partial class JsReportObject : JSObject
    {
        private void StatisticBindData()
        {
            try
            {
                // An empty or "0" statustype is replaced by the saved setting for the current
                // account and operator. If no setting exists, the value stays as it is and is
                // passed to the query unchanged.
                if (statustype == "" || statustype == "0")
                {
                    SettingItem setting = new SettingData(Config.AccountID, Config.OperatorID).GetSettingItem();
                    if (setting != null)
                        statustype = setting.statisticsearchword;
                }
                JObject report = new JObject();

                List<StatisticsItem> statisticslist = null;

                HSessionData hsessiondata = new HSessionData();

                // The query uses searchstarttime, searchendtime and the current search word from
                // the class's state. A null result is handled below.
                statisticslist = hsessiondata.GetKeyWordStatisticsList(searchstarttime, searchendtime, GetSearchWord(""), statustype);

                // The total starts as a new StatisticsItem, so a null or empty list sends that
                // default row and computes no ratios.
                StatisticsItem total = new StatisticsItem();
                if (statisticslist != null && statisticslist.Count > 0)
                {
                    // Each count field is summed across the rows, so the total covers the whole
                    // period.
                    foreach (StatisticsItem item in statisticslist)
                    {
                        total.visitcount = total.visitcount + item.visitcount;

                        total.invalidcount = total.invalidcount + item.invalidcount;

                        total.visitorcount = total.visitorcount + item.visitorcount;

                        total.chatcount = total.chatcount + item.chatcount;

                        total.validchat = total.validchat + item.validchat;

                        total.msgcount = total.msgcount + item.msgcount;

                        total.scorecount = total.scorecount + item.scorecount;

                        total.scoregood = total.scoregood + item.scoregood;
                        total.scorebad = total.scorebad + item.scorebad;

                        total.scoregeneral = total.scoregeneral + item.scoregeneral;

                        total.generalcount = total.generalcount + item.generalcount;
                        total.goodcount = total.goodcount + item.goodcount;
                        total.bestcount = total.bestcount + item.bestcount;

                        total.pagecount = total.pagecount + item.pagecount;
                        total.ipcount = total.ipcount + item.ipcount;
                        total.jumpcount = total.jumpcount + item.jumpcount;

                        total.leavecount = total.leavecount + item.leavecount;
                        total.invitecount = total.invitecount + item.invitecount;
                        total.acceptcount = total.acceptcount + item.acceptcount;
                        total.invalidvisitorcount = total.invalidvisitorcount + item.invalidvisitorcount;

                        total.invalidratio = new StatisticsItem().invalidratio;

                    }

                    // Each ratio is set only when its divisor is positive, so an empty period
                    // never divides by zero and the ratio keeps the value a new
                    // StatisticsItem holds.
                    if (total.visitorcount > 0)
                        total.validratio = ((total.chatcount / (double)total.visitorcount) * 100).ToString("0") + "%";

                    // Ratios are rounded to whole percents by ToString("0"): for example, 3 over 7
                    // gives 42.857, which becomes "43%".
                    if (total.visitcount > 0)
                        total.bouncerratio = ((total.validchat / (double)total.visitcount) * 100).ToString("0") + "%";

                    if (total.scorecount > 0 && total.chatcount > 0)
                        total.effectratio = (((total.scoregood + total.scorebad + total.scoregeneral) / (double)total.chatcount) * 100).ToString("0") + "%";

                    if (total.jumpcount > 0 && total.visitcount > 0)
                        total.jumpratio = ((total.jumpcount / (double)total.visitcount) * 100).ToString("0") + "%";

                    if (total.invalidvisitorcount > 0)
                        total.invalidratio = ((total.invalidvisitorcount / (double)total.visitorcount) * 100).ToString("0") + "%";

                }
                // statustype is sent back so the page sees the word that the setting lookup may
                // have chosen.
                report.Add("statustype", statustype);

                // The list is sent as null when the query returned null, so the callback must
                // accept a missing list.
                report.Add("list", (statisticslist == null ? null : JToken.FromObject(statisticslist)));
                report.Add("total", JToken.FromObject(total));

                // If the browser is not working or is closed, the built report is dropped and the
                // page gets no callback.
                if (webBrowser.IsWorking == false || webBrowser.IsClosed == true)
                    return;
        
                // Invoke runs the script call on the browser control's thread.
                this.webBrowser.Invoke(new Action(() =>
             {
                 // JsonConvert.ToString wraps the JSON text as a single-quoted JavaScript string
                 // literal, so the callback receives a string to parse, not an object.
                 webBrowser.Chromium.ExecuteJavascript("getStatisticDataCallback(" + JsonConvert.ToString(report.JsonSerialize(Formatting.None), '\'') + ")");
             }));

               
            }
            catch(Exception ex)
            {
                // Failures are logged and swallowed, and the page then gets no callback for this
                // request.
                LogHelper.Log("StatisticBindData " + ex.ToString());
            }
        }
    }
}
