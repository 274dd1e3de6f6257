/*
 * Builds two chart reports for an embedded browser page: a quality report and a message report.
 * Each method opens a new HSessionData, asks it for statistics over the date range held in
 * XUAmKJH7qTG and B9mmK6R9faY, and copies the results into parallel JSON arrays plus a totals
 * object. It then passes the whole JObject as a JSON literal to a page-side initEcharts function
 * through PCAmKlyIuUb. Any exception is caught and logged, so the page then receives no call at
 * all.
 */
using Chromium.Remote.Event;
using Chromium.WebBrowser;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using WCClient.Code.Common;
using WCClient.Code.Data.History;
using WCClient.Code.Models;


namespace WCClient.Code.JSObjects
{
    public partial class JsReportObject : JSObject
    {
        /// <summary>
        /// NoInlining stops the JIT from inlining this method into its callers.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CreateQualityReportFunction()
        {
            try
            {
                // Maps each statistic key to its display label. All three branches add the same
                // twelve pairs. A key that reaches the lookups below without an entry here throws
                // KeyNotFoundException, which ends the whole report through the catch.
                Dictionary<string, string> dictionary = new Dictionary<string, string>();

                if (LogHelper.get_sys_type() == "QA")
                {
                    dictionary.Add("sendid", "发送方式");
                    dictionary.Add("srr", "服务请求");
                    dictionary.Add("ormi", "开启聊天");
                    dictionary.Add("omi", "聊天数量");
                    dictionary.Add("emi", "收到数量");
                    dictionary.Add("ormiSave", "开启保存");
                    dictionary.Add("ompi", "中途接入");
                    dictionary.Add("arp", "主动请求");
                    dictionary.Add("arpSave", "请求保存");
                    dictionary.Add("slt", "停留时长");
                    dictionary.Add("avc", "转化访问");
                    dictionary.Add("rvc", "进线转化");
                }
                else if (LogHelper.get_sys_type() == "光环")
                {
                    dictionary.Add("sendid", "发送方式");
                    dictionary.Add("srr", "服务请求");
                    dictionary.Add("ormi", "开启聊天");
                    dictionary.Add("omi", "聊天数量");
                    dictionary.Add("emi", "收到数量");
                    dictionary.Add("ormiSave", "开启保存");
                    dictionary.Add("ompi", "中途接入");
                    dictionary.Add("arp", "主动请求");
                    dictionary.Add("arpSave", "请求保存");
                    dictionary.Add("slt", "停留时长");
                    dictionary.Add("avc", "转化访问");
                    dictionary.Add("rvc", "进线转化");
                }
                else
                {
                    dictionary.Add("sendid", "发送方式");
                    dictionary.Add("srr", "服务请求");
                    dictionary.Add("ormi", "开启聊天");
                    dictionary.Add("omi", "聊天数量");
                    dictionary.Add("emi", "收到数量");
                    dictionary.Add("ormiSave", "开启保存");
                    dictionary.Add("ompi", "中途接入");
                    dictionary.Add("arp", "主动请求");
                    dictionary.Add("arpSave", "请求保存");
                    dictionary.Add("slt", "停留时长");
                    dictionary.Add("avc", "转化访问");
                    dictionary.Add("rvc", "进线转化");
                }
                              
                JObject report = new JObject();
                Dictionary<string, StatisticsVConverItem> dictionary1 = null;
                VConverItem vconver = null;
                VConverTotalItem vconverTotalItem = new VConverTotalItem();
                JArray jarray1 = new JArray();
                JArray jarray2 = new JArray();
                JArray jarray3 = new JArray();
                JArray jarray4 = new JArray();
                JArray jarray5 = new JArray();
                JArray jarray6 = new JArray();
                JArray jarray7 = new JArray();
                JArray jarray8 = new JArray();
                JArray jarray9 = new JArray();
                HSessionData hsessionData = new HSessionData();
                // Per-key statistics for the date range. A null result leaves out sendid, zhmd,
                // emi, paiduis, emipaiduis and mydetail from the report entirely, rather than
                // sending empty arrays.
                dictionary1 = hsessionData.StatisticVConver(XUAmKJH7qTG, B9mmK6R9faY, h2wmnuVW4m9(""));
                

                if (dictionary1 != null)
                {
                    // The five arrays stay aligned: position i in each refers to the same key, in
                    // the dictionary's enumeration order. The same loop also adds each item into
                    // the running totals.
                    foreach (KeyValuePair<string, StatisticsVConverItem> keyValuePair in dictionary1)
                    {
                        jarray1.Add(keyValuePair.Key);
                        jarray2.Add(keyValuePair.Value.zhmd);
                        jarray3.Add(keyValuePair.Value.emi);
                        jarray4.Add(keyValuePair.Value.paiduis);
                        // Per-key sum shown as one series. For example, emi 4 and paiduis 2 give
                        // 6.
                        jarray5.Add(keyValuePair.Value.emi + keyValuePair.Value.paiduis);
                        vconverTotalItem.zthujs += keyValuePair.Value.zthj;
                        vconverTotalItem.zhmds += keyValuePair.Value.zhmd;
                        vconverTotalItem.emis += keyValuePair.Value.emi;
                        vconverTotalItem.paiduis += keyValuePair.Value.paiduis;
                    }
                    report.Add("sendid", jarray1);
                    report.Add("zhmd", jarray2);
                    report.Add("emi", jarray3);
                    report.Add("paiduis", jarray4);
                    report.Add("emipaiduis", jarray5);
                    
                    // The rate is computed only when both totals are positive, which avoids
                    // dividing by zero. For example, paiduis 3 over zthujs 8 gives 37.50%.
                    // Otherwise this method leaves zhl unset.
                    if (vconverTotalItem.paiduis > 0 && vconverTotalItem.zthujs > 0)
                    {
                        vconverTotalItem.zhl = ((Convert.ToDouble(vconverTotalItem.paiduis) / Convert.ToDouble(vconverTotalItem.zthujs)) * 100.0).ToString("F2") + "%";
                    }
                    report.Add("mydetail", JToken.FromObject(vconverTotalItem));
                }
                string[] strArray = null;
                // With no configured list, all twelve keys are queried in a fixed order. Otherwise
                // the comma-separated list is used as given; Split keeps empty and space-padded
                // entries.
                if (N9jmKATeMQf == null || N9jmKATeMQf == "")
                {
                    strArray = new string[12]
                    {
                        "sendid",
                        "srr",
                        "ormi",
                        "omi",
                        "emi",
                        "ormiSave",
                        "ompi",
                        "arp",
                        "arpSave",
                        "slt",
                        "avc",
                        "rvc"
                    };
                }
                else
                {
                    strArray = N9jmKATeMQf.Split(new char[1] { ',' });
                }
                for (int index = 0; index < strArray.Length; ++index)
                {
                    // One query per key, with the key passed behind a leading comma. A null result
                    // skips the key, so the four per-key arrays can be shorter than strArray but
                    // stay aligned with each other.
                    vconver = hsessionData.GetVConver(XUAmKJH7qTG, B9mmK6R9faY, h2wmnuVW4m9("," + strArray[index]));
                    if (vconver != null)
                    {
                        // The label lookup happens only after a non-null result, so an unknown key
                        // throws only when the query returned data for it.
                        jarray6.Add(dictionary[strArray[index]]);
                        jarray7.Add(vconver.avcgc);
                        jarray8.Add(vconver.zfffs);
                        JObject jobject1 = new JObject();
                        jobject1.Add("stname", dictionary[strArray[index]]);
                        jobject1.Add("rcopy", vconver.Convert2RC());
                        jarray9.Add(jobject1);
                    }
                }
                report.Add("sendnamelist", jarray6);
                report.Add("avcgc", jarray7);
                report.Add("zfffs", jarray8);
                report.Add("agenttotal", jarray9);

                // Dates are compared only to the day. For example, 2 to 2 gives the single date,
                // while 1 to 3 gives "start -- end".
                if (this.XUAmKJH7qTG.ToString("yyyy-MM-dd") == this.B9mmK6R9faY.ToString("yyyy-MM-dd"))
                {
                    report.Add("time", this.XUAmKJH7qTG.ToString("yyyy-MM-dd"));
                }
                else
                {
                    report.Add("time", this.XUAmKJH7qTG.ToString("yyyy-MM-dd") + " -- " + this.B9mmK6R9faY.ToString("yyyy-MM-dd"));
                }
                
                // The script call goes through the control's Invoke, which runs it on the thread
                // that owns the browser control. A null or disposed control means the report is
                // built but never shown. report.ToString() yields JSON that is spliced in as a
                // JavaScript object literal.
                if (!(this.PCAmKlyIuUb == null) && !this.PCAmKlyIuUb.IsDisposed)
                    this.PCAmKlyIuUb.Invoke(new Action(() => this.PCAmKlyIuUb.ExecuteJavascriptWithResult(string.Format("QualityReport.initEcharts({0})", report.ToString()))));
            }
            catch (Exception ex)
            {                
                // Every failure, including lookup, query or script errors, ends here. It is logged
                // and nothing is sent to the page.
                LogHelper.Log("CreateQualityReport error:" + ex.ToString());
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CreateMessageReportFunction()
        {
            try
            {
                JObject report = new JObject();
                Dictionary<string, StatisticsMessageItem> dictionary1 = null;
                StatisticsMessageItem statisticsItem = new StatisticsMessageItem();
                JArray jarray1 = new JArray();
                JArray jarray2 = new JArray();
                JArray jarray3 = new JArray();
                JArray jarray4 = new JArray();
                JArray jarray5 = new JArray();
                JArray jarray6 = new JArray();
                JArray jarray7 = new JArray();

                HSessionData hsessionData = new HSessionData();

                // Same flow as the quality report, but with per-key message statistics and no
                // label mapping or second query pass.
                dictionary1 = hsessionData.StatisticMessage(XUAmKJH7qTG, B9mmK6R9faY, h2wmnuVW4m9(""));
                

                if (dictionary1 != null)
                {

                    // Seven arrays stay index-aligned by enumeration order. statisticsItem starts
                    // new and collects the running sum of each field across all keys.
                    foreach (KeyValuePair<string, StatisticsMessageItem> keyValuePair in dictionary1)
                    {
                        jarray1.Add(keyValuePair.Key);
                        jarray2.Add(keyValuePair.Value.totaldouble);
                        jarray3.Add(keyValuePair.Value.recmsg);
                        jarray4.Add(keyValuePair.Value.sendmsg);
                        jarray5.Add(keyValuePair.Value.atnum);
                        jarray6.Add(keyValuePair.Value.mycall);
                        jarray7.Add(keyValuePair.Value.mycalled);
                        statisticsItem.sendmsg += keyValuePair.Value.sendmsg;
                        statisticsItem.totaldouble += keyValuePair.Value.totaldouble;
                        statisticsItem.recmsg += keyValuePair.Value.recmsg;
                        statisticsItem.atnum += keyValuePair.Value.atnum;
                        statisticsItem.mycall += keyValuePair.Value.mycall;
                        statisticsItem.mycalled += keyValuePair.Value.mycalled;
                    }
                }
                // Unlike the quality report, every key is always added. When there is no data,
                // statistics is sent as null while the arrays go out empty and mydetail carries a
                // fresh StatisticsMessageItem.
                report.Add("statistics", (dictionary1 == null ? (JToken)null : JToken.FromObject(dictionary1)));
                report.Add("sendid", jarray1);
                // The JSON keys do not match the fields they carry. sendmsg carries totaldouble,
                // sendorrec carries recmsg, and totalmsg carries sendmsg. The page reads these
                // keys, so renaming either side changes the charts.
                report.Add("sendmsg", jarray2);
                report.Add("sendorrec", jarray3);
                report.Add("totalmsg", jarray4);
                report.Add("atnum", jarray5);
                report.Add("mycall", jarray6);
                report.Add("mycalled", jarray7);
                report.Add("mydetail", JToken.FromObject(statisticsItem));

                // Same guard and threading as the quality report: nothing is sent if the control
                // is gone.
                if (!(this.PCAmKlyIuUb == null) && !this.PCAmKlyIuUb.IsDisposed)
                    this.PCAmKlyIuUb.Invoke(new Action(() => this.PCAmKlyIuUb.ExecuteJavascriptWithResult(string.Format("MessageReport.initEcharts({0})", report.ToString()))));
            }
            catch (Exception ex)
            {
                // Errors here are logged under their own prefix, so the two reports can be told
                // apart in the log.
                LogHelper.Log("CreateMessageReport error:" + ex.ToString());
            }
        }      
    }
}
