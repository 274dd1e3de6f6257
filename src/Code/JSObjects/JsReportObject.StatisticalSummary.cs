/*
 * Gathers robot-service statistics for the report page and pushes them into the embedded Chromium
 * browser as JSON. Each of the three methods queries its data classes (HSessionData, HMessageData,
 * HTrackData) and builds a JObject. It then calls a matching window function in the page's main
 * frame, on the control's UI thread via Browser.Invoke. The summary and statistics methods read
 * the range from XUAmKJH7qTG to B9mmK6R9faY and filters from getFilter, while the keyword method
 * uses neither. Any exception is logged with a method-specific prefix, and the page then receives
 * nothing from that call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Chromium.WebBrowser;
using Chromium.Remote;
using Chromium;
using System.Windows.Forms;
using Chromium.Remote.Event;
using Microsoft.Win32;
using WCClient.Code.Data;
using System.Drawing.Imaging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code.Models;
using WCClient.Code.Common;
using WCClient.Code.Data.History;


namespace WCClient.Code.JSObjects
{
    public partial class JsReportObject : JSObject
    {

        /// <summary>
        /// 获取小结数据
        /// </summary>
        private void statisticalSummary()
        {
            try
            {
                // Maps each key RobotUE3 to RobotUE14 to the label shown in the table: Chinese
                // labels for zh-CN, and the same English labels for en-US and for every other
                // culture.
                Dictionary<string, string> tables = new Dictionary<string, string>();
                if (Settings.Culture.Equals("zh-CN"))
                {
                    tables.Add("RobotUE3", "机器人分流");
                    tables.Add("RobotUE4", "机器人解决");
                    tables.Add("RobotUE5", "机器人转知识点");
                    tables.Add("RobotUE6", "分配映射知识点");
                    tables.Add("RobotUE7", "满意度");
                    tables.Add("RobotUE8", "自助服务满意度");
                    tables.Add("RobotUE9", "用户总人数");
                    tables.Add("RobotUE10", "总话数");
                    tables.Add("RobotUE11", "用户平均话数");
                    tables.Add("RobotUE12", "重复咨询人数");
                    tables.Add("RobotUE13", "12小时回复人数");
                    tables.Add("RobotUE14", "12小时回复率");
                }
                else if (Settings.Culture.Equals("en-US"))
                {
                    tables.Add("RobotUE3", "Shunting");
                    tables.Add("RobotUE4", "Solveing");
                    tables.Add("RobotUE5", "Convertering");
                    tables.Add("RobotUE6", "Mapping");
                    tables.Add("RobotUE7", "Satisfaction");
                    tables.Add("RobotUE8", "SelfSatisfaction");
                    tables.Add("RobotUE9", "Ue1");
                    tables.Add("RobotUE10", "Quantity");
                    tables.Add("RobotUE11", "QuantityPerPerson");
                    tables.Add("RobotUE12", "RepeatZixunPerson");
                    tables.Add("RobotUE13", "ResponsePerson");
                    tables.Add("RobotUE14", "ResponseRate");
                }
                else
                {
                    tables.Add("RobotUE3", "Shunting");
                    tables.Add("RobotUE4", "Solveing");
                    tables.Add("RobotUE5", "Convertering");
                    tables.Add("RobotUE6", "Mapping");
                    tables.Add("RobotUE7", "Satisfaction");
                    tables.Add("RobotUE8", "SelfSatisfaction");
                    tables.Add("RobotUE9", "Ue1");
                    tables.Add("RobotUE10", "Quantity");
                    tables.Add("RobotUE11", "QuantityPerPerson");
                    tables.Add("RobotUE12", "RepeatZixunPerson");
                    tables.Add("RobotUE13", "ResponsePerson");
                    tables.Add("RobotUE14", "ResponseRate");
                }
                JObject report = new JObject();
                Dictionary<String, StatisticsRobot> val = null;
                VConverItem convers = null;
                RobotTotalItem total = new RobotTotalItem();
                JArray dates = new JArray();
                JArray robotAnswer = new JArray();
                JArray robotNoAnswer = new JArray();
                JArray robotAnswerUsers = new JArray();
                JArray robotNoAnswerUsers = new JArray();
                JArray tableNames = new JArray();
                JArray tableValues = new JArray();
                JArray tableAverages = new JArray();
                HSessionData CommonGet = new HSessionData();
                List<StatisticsReception> receptionarray = null;
                JArray keyWordsValues = new JArray();
                JArray receptionNoAnswer = new JArray();

                // val maps a period label to that period's robot counts for the range and filter.
                val = CommonGet.StatisticRobot(XUAmKJH7qTG, B9mmK6R9faY, getFilter(""));
                HMessageData mCommonGet = new HMessageData();
                StatisticMessageRobot robotTotal = (StatisticMessageRobot)mCommonGet.StatisticsTotalRobot(XUAmKJH7qTG, B9mmK6R9faY, Config.RobotID);
                // The message-level totals are added only when the query returns a result;
                // otherwise Ue2, Ue30 and Ue31 keep whatever RobotTotalItem starts with.
                if (robotTotal != null)
                {
                    total.Ue2 = total.Ue2 + robotTotal.Quantity;
                    total.Ue30 = total.Ue30 + robotTotal.SayQuantity;
                    total.Ue31 = total.Ue31 + robotTotal.SayQuantityDiv;
                }

                if (val != null)
                {
                    // Each entry is one period: its key becomes an x-axis label and its counts go
                    // into parallel arrays at the same index, so the five arrays stay the same
                    // length. The fifth series is a sum, e.g. Solveing 5 and Convertering 3 give
                    // 8. Shunting, Solveing, Convertering, Mapping and Satisfaction are also
                    // summed into Ue1, Ue4, Ue5, Ue6 and Ue3.
                    foreach (KeyValuePair<String, StatisticsRobot> item in val)
                    {
                        total.Ue1 += item.Value.Shunting;
                        dates.Add(item.Key);
                        robotAnswer.Add(item.Value.Shunting);
                        robotNoAnswer.Add(item.Value.Solveing);
                        robotAnswerUsers.Add(item.Value.Convertering);
                        robotNoAnswerUsers.Add(item.Value.Solveing + item.Value.Convertering);
                        total.Ue4 += item.Value.Solveing;
                        total.Ue5 += item.Value.Convertering;
                        total.Ue6 += item.Value.Mapping;
                        total.Ue3 += item.Value.Satisfaction;
                    }
                    // The report keys serve as series slots: RobotUE3 carries the dates and
                    // RobotUE4 to RobotUE7 the four count series. When val is null none of these
                    // keys is written, but total is still added below.
                    report.Add("RobotUE3", dates);
                    report.Add("RobotUE4", robotAnswer);
                    report.Add("RobotUE5", robotNoAnswer);
                    report.Add("RobotUE6", robotAnswerUsers);
                    report.Add("RobotUE7", robotNoAnswerUsers);
                }
                report.Add("total", JToken.FromObject(total));
                string[] keyWords = null;
                // With N9jmKATeMQf null or empty, all twelve table keys are queried; otherwise its
                // comma-separated entries are used exactly as split, so each must match a key of
                // tables character for character.
                if (N9jmKATeMQf == null || N9jmKATeMQf.Equals(""))
                {
                    keyWords = new String[] { "RobotUE3", "RobotUE4", "RobotUE5", "RobotUE6", "RobotUE7", "RobotUE8", "RobotUE9", "RobotUE10", "RobotUE11", "RobotUE12", "RobotUE13", "RobotUE14" };
                }
                else
                {
                    keyWords = N9jmKATeMQf.Split(',');
                }
                for (int i = 0; i < keyWords.Length; i++)
                {
                    convers = CommonGet.GetVConver(XUAmKJH7qTG, B9mmK6R9faY, getFilter("Key=" + keyWords[i]));
                    if (convers != null)
                    {
                        // A key missing from tables throws here, which ends the whole method in
                        // the catch block and sends nothing to the page. A null result just skips
                        // that key, so the table arrays stay aligned but may hold fewer entries
                        // than the keys asked for.
                        tableNames.Add(tables[keyWords[i]]);
                        tableValues.Add(convers.Value);
                        tableAverages.Add(convers.Average);
                        JObject dout = new JObject();
                        dout.Add("name", tables[keyWords[i]]);
                        // The name/value entries use Value2, while the table columns use Value and
                        // Average.
                        dout.Add("value", convers.Value2);
                        keyWordsValues.Add(dout);
                    }
                }
                report.Add("RobotUE33", tableNames);
                report.Add("RobotUE34", tableValues);
                report.Add("RobotUE35", tableAverages);
                report.Add("RobotUE32", keyWordsValues);
                // RobotUE36 holds one yyyy-MM-dd date when both ends fall on the same calendar
                // day; otherwise it holds the start date, the text &z= and the end date.
                if (XUAmKJH7qTG.ToString(("yyyy-MM-dd")).Equals(B9mmK6R9faY.ToString(("yyyy-MM-dd"))))
                {
                    report.Add("RobotUE36", XUAmKJH7qTG.ToString(("yyyy-MM-dd")));
                }
                else
                {
                    report.Add("RobotUE36", XUAmKJH7qTG.ToString(("yyyy-MM-dd")) + "&z=" + B9mmK6R9faY.ToString(("yyyy-MM-dd")));
                }
                // Ranges longer than 24 hours are grouped by day; a range of exactly 24 hours or
                // less is grouped by hour.
                if ((B9mmK6R9faY - XUAmKJH7qTG).TotalHours > 24)
                {
                    receptionarray = CommonGet.StatisticRobotByDay(XUAmKJH7qTG, B9mmK6R9faY, getFilter(""));
                }
                else
                {
                    receptionarray = CommonGet.StatisticRobotByHour(XUAmKJH7qTG, B9mmK6R9faY, getFilter(""));
                }

                if (receptionarray != null && receptionarray.Count > 0)
                {
                    // The time labels for RobotUE37 come only from the first element's
                    // receptionlist; a null or empty result leaves the array empty.
                    foreach (StatisticsReceptionItem sri in receptionarray[0].receptionlist)
                    {
                        receptionNoAnswer.Add(sri.Time);
                    }
                }
                report.Add("RobotUE37", receptionNoAnswer);
                // datas is sent as JSON null when the query returned null, and as the full list
                // otherwise.
                report.Add("datas", (receptionarray == null) ? null : JToken.FromObject(receptionarray));
                // If the browser control has no window handle yet or has been disposed, the method
                // returns without updating the page, since Invoke needs a live handle.
                if (!Browser.IsHandleCreated || Browser.IsDisposed) return;
                Browser.Invoke(new Action(() =>
                {
                    // Both page functions run in one script, so echartDatas receives the report
                    // before loadAndInitAllEcharts draws the charts.
                    Browser.GetMainFrame().ExecuteJavaScriptAsync("window.echartDatas(" + JsonConvert.SerializeObject(report) + ");window.loadAndInitAllEcharts()");
                }));

            }
            catch (Exception ex)
            {
                Log.error("CW_summary:" + ex.ToString());
            }
        }

        /// <summary>
        /// 获取关键词
        /// </summary>
        private void statisticalKeyWords()
        {
            HSessionData mHSData = null;
            List<StatisticsKeyWordItem> reportKeyWord = null;

            try
            {
                JObject report = new JObject();
                mHSData = new HSessionData();
                reportKeyWord = mHSData.GetKeyWordList();
                // A null list is sent as JSON null under keywords, so the page receives null
                // rather than an empty array.
                report.Add("keywords", (reportKeyWord == null) ? null : JToken.FromObject(reportKeyWord));
                if (!Browser.IsHandleCreated || Browser.IsDisposed) return;
                Browser.Invoke(new Action(() =>
                {
                    // report.ToString() yields the JSON text of the object, which is spliced
                    // directly into the call as a JavaScript object literal.
                    Browser.GetMainFrame().ExecuteJavaScriptAsync("window.keyWords(" + report.ToString() + ");");
                }));
            }
            catch (Exception ex)
            {
                Log.error("CW_statusBar1:" + ex.ToString());
            }
        }


        /// <summary>
        /// 获取统计数据
        /// </summary>
        private void statisticalData()
        {

            try
            {
                JObject report = new JObject();
                List<StatisticsItem> visits = null;
                HSessionData HSData = new HSessionData();
                HTrackData HTData = new HTrackData();
                visits = HTData.GetVisitTrackList(XUAmKJH7qTG, B9mmK6R9faY, getFilter(""));
                StatisticsItem tStatics = new StatisticsItem();
                // Totals start from a fresh StatisticsItem; with a null or empty list it is sent
                // as created and no percentages are set.
                if (visits != null && visits.Count > 0)
                {
                    foreach (StatisticsItem si in visits)
                    {
                        // Each of the seven counters is summed across all items.
                        tStatics.Quantity = tStatics.Quantity + si.Quantity;
                        tStatics.Person += si.Person;
                        tStatics.Satisfaction += si.Satisfaction;
                        tStatics.SatisfactionPerson += si.SatisfactionPerson;
                        tStatics.SatisfactionQuantiy += si.SatisfactionQuantiy;
                        tStatics.VisitQuantity += si.VisitQuantity;
                        tStatics.VisitPerson += si.VisitPerson;
                    }
                    // Each percentage is part over whole times 100, formatted with two decimals
                    // and a % sign, e.g. Satisfaction 45 over VisitQuantity 60 gives 75.00%. This
                    // one needs only VisitQuantity above zero, so zero Satisfaction yields 0.00%.
                    if (tStatics.VisitQuantity > 0)
                    {
                        tStatics.ScaleSatisfaction = (Convert.ToDouble(tStatics.Satisfaction) / Convert.ToDouble(tStatics.VisitQuantity) * 100).ToString("0.00") + "%";
                    }
                    // Here and in the next check the numerator must also be above zero, so a zero
                    // count leaves the percentage unset instead of 0.00%. The denominator checks
                    // keep the double division from producing Infinity or NaN text.
                    if (tStatics.SatisfactionPerson > 0 && tStatics.VisitPerson > 0)
                    {
                        tStatics.ScaleSatisfactionPerson = (Convert.ToDouble(tStatics.SatisfactionPerson) / Convert.ToDouble(tStatics.VisitPerson) * 100).ToString("0.00") + "%";
                    }
                    if (tStatics.SatisfactionQuantiy > 0 && tStatics.VisitQuantity > 0)
                    {
                        tStatics.ScaleSatisfactionQuantity = (Convert.ToDouble(tStatics.SatisfactionQuantiy) / Convert.ToDouble(tStatics.VisitQuantity) * 100).ToString("0.00") + "%";
                    }
                }
                // datas carries the per-item list as returned, alongside the summed total.
                report.Add("datas", (visits == null) ? null : JToken.FromObject(visits));
                report.Add("total", JToken.FromObject(tStatics));
                if (!Browser.IsHandleCreated || Browser.IsDisposed) return;
                Browser.Invoke(new Action(() =>
                {
                    // The page's statistics function receives both the list and the total in one
                    // object.
                    Browser.GetMainFrame().ExecuteJavaScriptAsync("window.statistics(" + report.ToString() + ");");
                }));
            }
            catch (Exception ex)
            {
                Log.error("CW_statistical:" + ex.ToString());
            }
        }

    }
}
