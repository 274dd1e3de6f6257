/*
 * Builds the appraisal trend report for the sdate to edate range and pushes it to the embedded
 * browser page as JSON. Operator ids named directly, plus every operator in each named group,
 * become a quoted, bracketed filter string whose form depends on reportType. HSessionData supplies
 * per-key trend counts, which become four parallel arrays, and per-operator appraisal rows, which
 * are summed into one total with derived percentages. The JSON goes to the page's receiveReport
 * function on the UI thread, and any exception is only logged, so the page gets nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Chromium.WebBrowser;
using Chromium.Event;
using Net.HtmlUI;
using System.Windows.Forms;
using WCClient.Code.Common;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using WCClient.Code.Data;
using WCClient.Code.Models;
using WCClient.Code.Data.History;

namespace WCClient.Code.JSObjects
{
    public partial class JsReportObject : JSObject
    {

        public void GetTrendStatistics(string statustype, string firstchatoid, string firstchatgid)
        {
            try
            {
                // An empty or "All" status type is replaced by the saved statisticappraise
                // setting; if no setting item exists, the value passes through unchanged.
                if (statustype == "" || statustype == "All")
                {
                    SettingItem settingItem = new SettingData(Config.AccountID, Config.OperatorID).GetSettingItem();
                    if (settingItem != null)
                    {
                        statustype = settingItem.statisticappraise;
                    }
                }
                string filteroid = string.Empty;
                List<SimpleOperatorItem> operators = OperatorCacheManager.GetOperators();
                List<string> stringList = new List<string>();
                // Only ids found in the cached operator list are kept, so unknown ids are dropped
                // silently.
                if (!string.IsNullOrEmpty(firstchatoid))
                {
                    string[] strArray = firstchatoid.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    for (int index = 0; index < strArray.Length; ++index)
                    {
                        string s = strArray[index];
                        SimpleOperatorItem simpleOperatorItem = Enumerable.FirstOrDefault<SimpleOperatorItem>((IEnumerable<SimpleOperatorItem>)operators, (Func<SimpleOperatorItem, bool>)(o => o.oid == s));
                        if (simpleOperatorItem != null)
                        {
                            // Example: oid "12" yields '12' for reportType 1 or 3 and '12_o' for
                            // reportType 2. Any other reportType adds nothing, which leaves the
                            // filter empty.
                            if (this.reportType == 1)
                                stringList.Add("'" + simpleOperatorItem.oid.ToString() + "'");
                            else if (this.reportType == 2)
                                stringList.Add("'" + simpleOperatorItem.oid.ToString() + "_o'");
                            else if (this.reportType == 3)
                                stringList.Add("'" + simpleOperatorItem.oid.ToString() + "'");
                        }
                    }
                }
                if (!string.IsNullOrEmpty(firstchatgid))
                {
                    string[] strArray = firstchatgid.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    for (int index = 0; index < strArray.Length; ++index)
                    {
                        string s = strArray[index];
                        // Every cached operator whose gid matches is added. An operator named both
                        // directly and through its group appears twice in the filter.
                        foreach (SimpleOperatorItem simpleOperatorItem in operators.FindAll((Predicate<SimpleOperatorItem>)(o => o.gid == s)))
                        {
                            if (this.reportType == 1)
                                stringList.Add("'" + simpleOperatorItem.oid.ToString() + "'");
                            else if (this.reportType == 2)
                                stringList.Add("'" + simpleOperatorItem.oid.ToString() + "_o'");
                            else if (this.reportType == 3)
                                stringList.Add("'" + simpleOperatorItem.oid.ToString() + "'");
                        }
                    }
                }
                // With entries 'a','b' the filter reads ['a','b']. With no entries it stays an
                // empty string, and that is what both queries receive.
                if (stringList.Count > 0)
                    filteroid = "[" + string.Join(",", (IEnumerable<string>)stringList) + "]";
                JObject report = new JObject();
                HSessionData hsessionData = new HSessionData();
                Dictionary<string, StatisticsItem> statistics = hsessionData.GetTrendStatistics(this.sdate, this.edate, filteroid);
                if (statistics != null)
                {
                    // The four arrays are filled in the same dictionary enumeration, so index i in
                    // each refers to the same key.
                    JArray jarray1 = new JArray();
                    JArray jarray2 = new JArray();
                    JArray jarray3 = new JArray();
                    JArray jarray4 = new JArray();
                    foreach (KeyValuePair<string, StatisticsItem> keyValuePair in statistics)
                    {
                        jarray1.Add((JToken)keyValuePair.Key);
                        jarray2.Add((JToken)JToken.FromObject((object)keyValuePair.Value.goodcount));
                        jarray3.Add((JToken)JToken.FromObject((object)keyValuePair.Value.ipcount));
                        jarray4.Add((JToken)JToken.FromObject((object)keyValuePair.Value.vcount));
                    }
                    // These keys are added only when trend data is non-null. Otherwise the JSON
                    // simply lacks them.
                    report.Add("tooltiptime", (JToken)jarray1);
                    report.Add("goodtrend", (JToken)jarray2);
                    report.Add("iptrend", (JToken)jarray3);
                    report.Add("vtrend", (JToken)jarray4);
                }
                List<StatisticsAppraiseItem> list = hsessionData.GetAppraiseStatistics(this.sdate, this.edate, this.reportType,
                    filteroid, statustype);
                // Starts as a default instance, so when the query returns null or no rows the
                // total is sent with its default values.
                StatisticsAppraiseItem statisticsAppraiseItem = new StatisticsAppraiseItem();
                if ((list != null) && (list.Count > 0))
                {
                    SimpleOperatorItem simpleOperatorItem1 = (SimpleOperatorItem)null;
                    foreach (StatisticsAppraiseItem appraiseItem in list)
                    {
                        // Copies the loop variable into a local that the lambda below captures for
                        // its operator lookup.
                        StatisticsAppraiseItem item = appraiseItem;
                        simpleOperatorItem1 = Enumerable.FirstOrDefault<SimpleOperatorItem>((IEnumerable<SimpleOperatorItem>)operators, (Func<SimpleOperatorItem, bool>)(o => o.oid == item.oid));
                        // Rows whose oid has no cached operator are left out of the total, yet
                        // they still appear in statisticlist.
                        if (simpleOperatorItem1 == null)
                            continue;
                        StatisticsAppraiseItem appraiseItem1 = statisticsAppraiseItem;
                        appraiseItem1.goodcount = appraiseItem1.goodcount + appraiseItem.goodcount;
                        StatisticsAppraiseItem appraiseItem2 = statisticsAppraiseItem;
                        appraiseItem2.bestcount = appraiseItem2.bestcount + item.bestcount;
                        StatisticsAppraiseItem appraiseItem3 = statisticsAppraiseItem;
                        appraiseItem3.ipcount = appraiseItem3.ipcount + item.ipcount;
                        StatisticsAppraiseItem appraiseItem4 = statisticsAppraiseItem;
                        appraiseItem4.vcount = appraiseItem4.vcount + item.vcount;
                        StatisticsAppraiseItem appraiseItem5 = statisticsAppraiseItem;
                        appraiseItem5.avgpagecount = appraiseItem5.avgpagecount + item.avgpagecount;
                        StatisticsAppraiseItem appraiseItem6 = statisticsAppraiseItem;
                        appraiseItem6.ocount = appraiseItem6.ocount + item.ocount;
                        StatisticsAppraiseItem appraiseItem7 = statisticsAppraiseItem;
                        appraiseItem7.customcount = appraiseItem7.customcount + item.customcount;
                        StatisticsAppraiseItem appraiseItem8 = statisticsAppraiseItem;
                        appraiseItem8.customrate = appraiseItem8.customrate + item.customrate;
                    }
                    // Example: ipcount 25 and vcount 200 give (25 / 200) * 100 = 12.5, formatted
                    // as "12.50%". The vcount check avoids dividing by zero.
                    if ((int)statisticsAppraiseItem.ipcount > 0 && (int)statisticsAppraiseItem.vcount > 0)
                        statisticsAppraiseItem.chatrate = (((double)(int)statisticsAppraiseItem.ipcount / (double)(int)statisticsAppraiseItem.vcount) * 100.0).ToString("0.00") + "%";
                    // Computed the same way from goodcount. The rate is left unset when either
                    // count is zero.
                    if ((int)statisticsAppraiseItem.goodcount > 0 && (int)statisticsAppraiseItem.vcount > 0)
                        statisticsAppraiseItem.validrate = (((double)(int)statisticsAppraiseItem.goodcount / (double)(int)statisticsAppraiseItem.vcount) * 100.0).ToString("0.00") + "%";
                }
                report.Add("statustype", (JToken)statustype);
                // Sends the raw per-operator rows as returned, including rows excluded from the
                // total, or a JSON null when the query returned null.
                report.Add("statisticlist", list == null ? (JToken)null : JToken.FromObject((object)list));
                report.Add("statistictotal", JToken.FromObject((object)statisticsAppraiseItem));
                // Skipping here avoids BeginInvoke on a control with no window handle or one that
                // has been disposed.
                if (!this.browser.IsHandleCreated || this.browser.IsDisposed) return;
                // BeginInvoke queues the script on the UI thread without waiting. The page's
                // receiveReport gets the tag 'appraise' and the report as a compact JSON object
                // literal.
                this.browser.BeginInvoke(new Action(() => this.browser.Chromium.ExecuteJavascript("receiveReport(" + "'appraise'" + "," + JsonConvert.SerializeObject((object)report, Formatting.None) + ")")));
            }
            catch (Exception ex)
            {
                // All failures, including query and serialization errors, end here, so the page
                // receives no report for this call.
                LogHelper.Log("GetTrendStatistics: " + ex.ToString());
            }
        }
    }
}
