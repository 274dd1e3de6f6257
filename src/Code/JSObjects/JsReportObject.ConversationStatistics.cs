/*
 * Builds chat statistics reports for a chart page. Each method queries HSessionData over the span
 * from XUAmKJH7qTG to B9mmK6R9faY, using per-day buckets when that span exceeds 24 hours and
 * per-hour buckets otherwise, then packs the rows into a JObject of JArrays. StatisticConversation
 * runs one query per selected field and builds labelled line and bar series.
 * AvgStatisticConversation runs one unfiltered query and adds running totals and per-bucket
 * averages. Both read the field selection from N9jmKATeMQf, stop if context is invalid or
 * disposed, and pass the JSON to a page function through context.BeginInvoke and CallMethod.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Chromium.WebBrowser;
using Chromium;
using System.Web;
using WCClient.Code.Models;
using Newtonsoft.Json.Linq;
using System.Windows.Forms;
using WCClient.Code.Data.History;
using WCClient.Code;

namespace WCClient.Code.JSObjects
{
    public partial class JsReportObject : JSObject
    {
        /// <summary>
        /// 带 MethodImplOptions.NoInlining 的方法不会内联到调用方法
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StatisticConversation()
        {
            try
            {
                {
                    // Maps each field name to its caption for today's weekday; it also serves as
                    // the list of accepted field names when N9jmKATeMQf is split below.
                    Dictionary<string, string> title = new Dictionary<string, string>();
                    // The Monday and Tuesday branches spell out the same captions that the general
                    // branch would produce for those days.
                    if (DateTime.Now.DayOfWeek.ToString().Equals("Monday"))
                    {
                        title.Add("UserName", "星期一");
                        title.Add("FileMsgCount", "周一聊天次数");
                        title.Add("GroupReceiveMsgCount", "周一群次数");
                        title.Add("FriendReceiveMsgCount", "周一好友次数");
                        title.Add("GroupSendMsgCount", "周一群发言");
                        title.Add("FriendSendMsgCount", "周一好友发言");
                        title.Add("TotalSpanHours", "周一发言间隔小时");
                        title.Add("TotalSpanMinutes", "周一发言间隔分钟");
                        title.Add("AvgSpanHours", "周一平均发言间隔小时");
                        title.Add("AvgSpanMinutes", "周一平均发言间隔分钟");
                        title.Add("TotalWord", "周一发言字数");
                        title.Add("AvgWord", "周一平均字数");
                    }
                    else if (DateTime.Now.DayOfWeek.ToString().Equals("Tuesday"))
                    {
                        title.Add("UserName", "星期二");
                        title.Add("FileMsgCount", "周二聊天次数");
                        title.Add("GroupReceiveMsgCount", "周二群次数");
                        title.Add("FriendReceiveMsgCount", "周二好友次数");
                        title.Add("GroupSendMsgCount", "周二群发言");
                        title.Add("FriendSendMsgCount", "周二好友发言");
                        title.Add("TotalSpanHours", "周二发言间隔小时");
                        title.Add("TotalSpanMinutes", "周二发言间隔分钟");
                        title.Add("AvgSpanHours", "周二平均发言间隔小时");
                        title.Add("AvgSpanMinutes", "周二平均发言间隔分钟");
                        title.Add("TotalWord", "周二发言字数");
                        title.Add("AvgWord", "周二平均字数");
                    }
                    else
                    {
                        // Indexed by DayOfWeek, where Sunday is 0; Wednesday (3) gives "三", so
                        // UserName is captioned "星期三" and FileMsgCount "周三聊天次数".
                        string[] dayNames = { "日", "一", "二", "三", "四", "五", "六" };
                        string d = dayNames[(int)DateTime.Now.DayOfWeek];
                        title.Add("UserName", "星期" + d);
                        title.Add("FileMsgCount", "周" + d + "聊天次数");
                        title.Add("GroupReceiveMsgCount", "周" + d + "群次数");
                        title.Add("FriendReceiveMsgCount", "周" + d + "好友次数");
                        title.Add("GroupSendMsgCount", "周" + d + "群发言");
                        title.Add("FriendSendMsgCount", "周" + d + "好友发言");
                        title.Add("TotalSpanHours", "周" + d + "发言间隔小时");
                        title.Add("TotalSpanMinutes", "周" + d + "发言间隔分钟");
                        title.Add("AvgSpanHours", "周" + d + "平均发言间隔小时");
                        title.Add("AvgSpanMinutes", "周" + d + "平均发言间隔分钟");
                        title.Add("TotalWord", "周" + d + "发言字数");
                        title.Add("AvgWord", "周" + d + "平均字数");
                    }
                    JObject report = new JObject();

                    HSessionData hsd = new HSessionData();
                    // list of statistic entity.
                    List<StatisticConversation> converList = null;
                    string[] fieldList = null;
                    if (N9jmKATeMQf == null || N9jmKATeMQf.Equals(""))
                    {
                        // With no selection all twelve fields are used in this fixed order, which
                        // also sets the order of legends and series.
                        fieldList = new string[] { "UserName", "FileMsgCount", "GroupReceiveMsgCount", "FriendReceiveMsgCount", "GroupSendMsgCount", "FriendSendMsgCount", "TotalSpanHours", "TotalSpanMinutes", "AvgSpanHours", "AvgSpanMinutes", "TotalWord", "AvgWord" };
                    }
                    else
                    {
                        // Names missing from title are dropped, so title[fieldList[i]] below
                        // cannot throw; entries are not trimmed, so "TotalWord, AvgWord" keeps
                        // only "TotalWord" because " AvgWord" is not a key.
                        fieldList = N9jmKATeMQf.Split(',').Where(f => title.ContainsKey(f)).ToArray();
                    }
                    JArray labelJA = new JArray();
                    JArray headerJA = new JArray();
                    JArray fieldJA = null;
                    JArray valueDataJA = null;
                    JArray forDataJA = new JArray();
                    JArray barDataJA = new JArray();
                    JObject subData = null;
                    // One query per field; each field adds at most one entry to forDataJA and one
                    // to barDataJA, and none when its query returns no rows.
                    for (int i = 0; i < fieldList.Length; i++)
                    {
                        subData = new JObject();
                        fieldJA = new JArray();
                        valueDataJA = new JArray();
                        // A 36-hour span takes the by-day query; a span of exactly 24 hours or
                        // less takes the by-hour query.
                        if (((TimeSpan)B9mmK6R9faY.Subtract(XUAmKJH7qTG)).TotalHours > 24)
                        {
                            // The filter is the field name followed by ='{0}', e.g.
                            // "TotalWord='{0}' ", passed through UrlDecode before reaching the
                            // query.
                            converList = hsd.StatisticConversationByDay(XUAmKJH7qTG, B9mmK6R9faY,
                                UrlDecode(fieldList[i] + "='{0}' "));
                        }
                        else
                        {
                            converList = hsd.StatisticConversationByHour(XUAmKJH7qTG, B9mmK6R9faY,
                                UrlDecode(fieldList[i] + "='{0}' "));
                        }

                        if (converList != null && converList.Count() > 0)
                        {
                            // Legends are added only for fields that returned rows, which keeps
                            // headerJA index-aligned with forDataJA and barDataJA.
                            headerJA.Add(title[fieldList[i]]);
                            subData.Add("label", title[fieldList[i]]);
                            subData.Add("fill", false);
                            subData.Add("borderColor", "rgb(255, 99, 132)");
                            subData.Add("borderDash", 4);
                            subData.Add("radius", "1");
                            foreach (StatisticConversation s in converList)
                            {
                                // Bucket labels come only from the first field's rows, so every
                                // series is drawn against that field's TypeVal list.
                                if (i == 0)
                                {
                                    labelJA.Add(s.TypeVal);
                                }
                                // For the same bucket, the line series receives TotalWord and the
                                // bar series receives Count.
                                fieldJA.Add(s.TotalWord);
                                valueDataJA.Add(s.Count);
                            }
                            subData.Add("data", fieldJA);
                            forDataJA.Add(subData);
                            // The clone lets the bar entry take valueDataJA as its data without
                            // replacing the array in the entry already added to forDataJA; both
                            // keep the same label and styling.
                            subData = (JObject)subData.DeepClone();
                            subData["data"] = valueDataJA;
                            barDataJA.Add(subData);
                        }
                    }
                    report.Add("labels", labelJA);
                    report.Add("legends", headerJA);
                    report.Add("barData", barDataJA);
                    report.Add("forData", forDataJA);

                    // The check comes after the queries have run; returning here discards the
                    // finished report without any callback.
                    if (!context.IsValid || context.IsDisposed)
                        return;
                    // The callback runs later through context; exceptions thrown there go to the
                    // page through showErrorMsg as URL-encoded text, not to the outer catch.
                    context.BeginInvoke(() =>
                    {
                        try
                        {
                            using (MethodTracer mt = new MethodTracer("statisticConversationFinish", 2000))
                            {
                                CallMethod("statisticConversationFinish", report.ToString());
                            }
                        }
                        catch (Exception e)
                        {
                            CallMethod("showErrorMsg", HttpUtility.UrlEncode(e.ToString()));
                        }
                    });
                }
            }
            catch (Exception e)
            {
                // Failures while querying or building are only written to the console, and the
                // page receives no callback.
                Console.WriteLine("AppJsObject.statisticConversation:" + e.ToString());
            }
        }
        /// <summary>
        /// 带 MethodImplOptions.NoInlining 的方法不会内联到调用方法
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AvgStatisticConversation()
        {
            try
            {
                JObject report = new JObject();

                HSessionData hsd = new HSessionData();
                // list of statistic entity.
                List<StatisticConversation> converList = null;
                string[] fieldList = null;
                
                if (N9jmKATeMQf == null || N9jmKATeMQf.Equals(""))
                {
                    fieldList = new string[] { "UserName", "FileMsgCount", "GroupReceiveMsgCount", "FriendReceiveMsgCount", "GroupSendMsgCount", "FriendSendMsgCount", "TotalSpanHours", "TotalSpanMinutes", "AvgSpanHours", "AvgSpanMinutes", "TotalWord", "AvgWord"};
                }
                else
                {
                    fieldList = N9jmKATeMQf.Split(',');
                }

                if (((TimeSpan)B9mmK6R9faY.Subtract(XUAmKJH7qTG)).TotalHours > 24)
                {
                    // An empty filter string, so this query is not restricted to any field.
                    converList = hsd.StatisticConversationByDay(XUAmKJH7qTG, B9mmK6R9faY,
                        UrlDecode(""));
                }
                else
                {
                    converList = hsd.StatisticConversationByHour(XUAmKJH7qTG, B9mmK6R9faY,
                        UrlDecode(""));
                }
                JArray headerJA = new JArray();
                JArray fieldJA = new JArray();
                JArray valueDataJA = new JArray();
                JArray avgDataJA = new JArray();
                // Accumulates TotalWord, Count, TotalSpanMinutes and TotalSpanHours across all
                // buckets and is sent as avgVDTD; it keeps its default values when no rows come
                // back.
                StatisticConversation avgStatisticConver = new StatisticConversation();
                if (converList != null && converList.Count() > 0)
                {
                    foreach (StatisticConversation s in converList)
                    {
                        headerJA.Add(s.TypeVal);
                        fieldJA.Add(s.TotalWord);
                        valueDataJA.Add(s.Count);
                        // The guard avoids dividing by a zero Count; buckets with no span or no
                        // count contribute 0, so avgDataJA stays index-aligned with labels.
                        if (s.TotalSpanHours > 0 && s.Count > 0)
                        {
                            // Average span hours per conversation in this bucket; 10 hours over
                            // Count 4 gives 2.5, which Math.Round rounds to even, giving 2.
                            avgDataJA.Add(Math.Round(s.TotalSpanHours / s.Count));
                        }
                        else
                        {
                            avgDataJA.Add(0);
                        }
                        avgStatisticConver.TotalWord += s.TotalWord;
                        avgStatisticConver.Count += s.Count;
                        avgStatisticConver.TotalSpanMinutes += s.TotalSpanMinutes;
                        avgStatisticConver.TotalSpanHours += s.TotalSpanHours;
                    }
                    // Type becomes Count as a percentage of TotalWord with two decimals; Count 50
                    // and TotalWord 200 give "25.00%". It is left unset when either total is zero.
                    if (avgStatisticConver.Count > 0 && avgStatisticConver.TotalWord > 0)
                    {
                        avgStatisticConver.Type = ((double)avgStatisticConver.Count / (double)avgStatisticConver.TotalWord * 100).ToString("0.00") + "%";
                    }
                    // Replaces the summed hours with hours per count; 30 hours over Count 12 gives
                    // 2.5, which rounds to 2. TotalSpanMinutes stays a plain sum.
                    if (avgStatisticConver.TotalSpanHours > 0 && avgStatisticConver.Count > 0)
                    {
                        avgStatisticConver.TotalSpanHours = Math.Round((double)avgStatisticConver.TotalSpanHours / avgStatisticConver.Count);
                    }
                }
                // Unlike the per-field report, forData and barData here are flat number arrays
                // aligned with labels, not series objects.
                report.Add("labels", headerJA);
                report.Add("forData", fieldJA);
                report.Add("barData", valueDataJA);
                report.Add("avgwordData", avgDataJA);
                // The accumulator is serialised by its public members into a single nested object.
                report.Add("avgVDTD", JToken.FromObject(avgStatisticConver));
                if (!context.IsValid || context.IsDisposed)
                    return;
                // This uses the same deferred callback and error reporting as the per-field
                // report, under a different page function name.
                context.BeginInvoke(() =>
                {
                    try
                    {
                        using (MethodTracer mt = new MethodTracer("avgstatisticConversationFinish", 2000))
                        {
                            CallMethod("avgstatisticConversationFinish", report.ToString());
                        }
                    }
                    catch (Exception e)
                    {
                        CallMethod("showErrorMsg", HttpUtility.UrlEncode(e.ToString()));
                    }
                });
            }
            catch (Exception e)
            {
                // Errors raised before the callback is queued are logged to the console only.
                Console.WriteLine("AppJsObject.avgstatisticConversation:" + e.ToString());
            }
        }
    }

}
