/*
 * Builds a reception statistics report for selected operators and operator groups and hands it to
 * a page script in the embedded browser. StatisReport turns comma-separated operator and group ids
 * into an OR filter whose shape depends on ReportType. It asks HSessionData for per-operator
 * series, bucketed by day when the range exceeds 24 hours and by hour otherwise. It then totals
 * each operator's visitor, chat and message counts and sums the metric chosen by statustype into
 * one per-bucket series. The JSON result goes to screenReportbotton on the UI thread of the form
 * held in mmmm, and any exception is logged rather than rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Windows.Forms;
using Chromium;
using Chromium.WebBrowser;
using Chromium.Remote;
using Chromium.Remote.Event;
using Net.HtmlUI;
using WeltaLia.Code.Common;
using WeltaLia.Code.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Drawing.Imaging;
using System.Resources;


namespace WeltaLia.Code.JSObjects
{
    public partial class JsReportObject : JSObject 
    {
        #region 报表统计
        /// <summary>
        /// Reads BDate, EDate, ReportType and mmmm from the instance, so these must be set before
        /// the call; statustype selects which metric feeds the summed series.
        /// </summary>
        private void StatisReport(string firstchatoid, string firstchatgid, string statustype)
        {
            try
            {
          
                JObject report = new JObject();
                HSessionData udpdata = new HSessionData();

                List<StatisticsReception> receptionlist;//咨询量

                JArray operatorids = new JArray();
                JArray operatornames = new JArray();
                JArray operatorchatcounts = new JArray();
                JArray operatorvisitorcounts = new JArray();
                JArray operatormsgcounts = new JArray();

                int[] count = null;

                string query = string.Empty;

                List<SimpleOperatorItem> operators = OperatorCacheManager.GetOperators();
                List<string> subcondition = new List<string>();

                //客服
                if (!string.IsNullOrEmpty(firstchatoid))
                {
                    string[] firstchatoids = firstchatoid.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

                    foreach (string s in firstchatoids)
                    {
                        // Ids that match no cached operator are skipped silently, and an id listed
                        // twice adds its condition twice.
                        SimpleOperatorItem op = operators.FirstOrDefault(p => p.operatorid == CheckData.Check_Long(s));

                        if (op != null)
                        {
                            if (ReportType == 1)
                            {
                                // ReportType 1 matches sessions where the operator was either
                                // first or different, e.g. operator 7 gives "firstoid=7 or
                                // differentoid=7"; any ReportType other than 1, 2 or 3 adds no
                                // condition.
                                subcondition.Add("firstoid=" + op.operatorid.ToString() + " or differentoid=" + op.operatorid.ToString() + "  ");
                            }
                            else if (ReportType == 2)
                            {
                                subcondition.Add("firstoid=" + op.operatorid.ToString() + "  ");
                            }
                            else if (ReportType == 3)
                            {
                                subcondition.Add("differentoid=" + op.operatorid.ToString());
                            }
                        }
                    }
                }

                //客服组
                if (!string.IsNullOrEmpty(firstchatgid))
                {
                    string[] firstchatgids = firstchatgid.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

                    foreach (string s in firstchatgids)
                    {
                        // A group id expands to every cached operator whose groupid matches, so
                        // one group can contribute many conditions.
                        List<SimpleOperatorItem> ops = operators.FindAll(p => p.groupid == CheckData.Check_Long(s));

                        foreach (SimpleOperatorItem op in ops)
                        {
                            if (ReportType == 1)
                            {
                                subcondition.Add("firstoid=" + op.operatorid.ToString() + " or differentoid=" + op.operatorid.ToString() + "  ");
                            }
                            else if (ReportType == 2)
                            {
                                subcondition.Add("firstoid=" + op.operatorid.ToString() + "  ");
                            }
                            else if (ReportType == 3)
                            {
                                subcondition.Add("differentoid=" + op.operatorid.ToString());
                            }
                        }
                    }
                }

                //如果条件不为0
                if (subcondition.Count > 0)
                {
                    // For example, operators 3 and 5 with ReportType 2 give "(firstoid=3   or
                    // firstoid=5  )"; when nothing matched, query stays an empty string.
                    query = "(" + string.Join(" or ", subcondition) + ")";
                }
                //如果日期间隔在1天以上 则按天查询
                if ((EDate - BDate).TotalHours > 24)
                {
                    receptionlist = udpdata.StatisticReceptionByDay(BDate, EDate, ReportType, query);
                }
                //当天查询 按小时段查询
                else
                {
                    receptionlist = udpdata.StatisticReceptionlByHour(BDate, EDate, ReportType, query);
                }

                #region 计算

                if (receptionlist != null && receptionlist.Count > 0)
                {
                    // The totals array takes its length from the first entry's bucket count, and
                    // the loop below indexes it by each entry's own bucket positions.
                    count = new Int32[receptionlist[0].receptionlist.Count];

                    for (int i = 0; i < receptionlist.Count; i++)
                    {
                        SimpleOperatorItem op = operators.FirstOrDefault(p => p.operatorid == receptionlist[i].operatorid);

                        // Bucket time labels are collected once, from the first entry; this branch
                        // covers a first entry with no known operator, and the labelling inside
                        // the per-operator loop covers a known one.
                        if (i == 0 && op == null)
                        {
                            foreach (StatisticsReceptionItem item2 in receptionlist[i].receptionlist)
                            {
                                operatornames.Add(item2.time);
                            }
                        }

                        // The per-operator arrays stop growing after 20 operators, but the summed
                        // series below still includes every known operator.
                        if (operatorvisitorcounts.Count < 20)
                        {
                            if (op != null)
                            {
                                // operatorids receives operator names, while operatornames
                                // receives bucket time labels.
                                operatorids.Add(op.operatorname);
                                int all = 0;
                                int all2 = 0;
                                int all3 = 0;
                                foreach (StatisticsReceptionItem item2 in receptionlist[i].receptionlist)
                                {
                                    if (i == 0)
                                    {
                                        operatornames.Add(item2.time);
                                    }
                                    all += item2.visitorcount;
                                    all2 += item2.chatcount;
                                    all3 += item2.msgcount;
                                }
                                operatorvisitorcounts.Add(all);
                                operatorchatcounts.Add(all2);
                                operatormsgcounts.Add(all3);
                            }
                        }

                        #region 得到总量
                        // With statuss17 and two operators whose visitor counts are [2,0] and
                        // [1,3], count ends as [3,3]; an unrecognized statustype leaves every
                        // bucket at 0, and entries without a known operator add nothing.
                        for (int j = 0; j < receptionlist[i].receptionlist.Count; j++)
                        {
                            if (op != null)
                            {
                                if (statustype == "statuss17") //服务访客
                                {
                                    count[j] += CheckData.Check_Int(receptionlist[i].receptionlist[j].visitorcount);
                                }
                                else if (statustype == "statuss16") //发起对话
                                {
                                    count[j] += CheckData.Check_Int(receptionlist[i].receptionlist[j].chatcount);
                                }
                                else if (statustype == "statuss18") //发送消息
                                {
                                    count[j] += CheckData.Check_Int(receptionlist[i].receptionlist[j].msgcount);
                                }
                            }
                        }
                        #endregion
                    }
                }
                #endregion

                report.Add("statustype", statustype);
                report.Add("operatornames", operatornames);
                report.Add("operatorids", operatorids);

                report.Add("visitorcounts", operatorvisitorcounts);
                report.Add("chatcounts", operatorchatcounts);
                report.Add("msgcounts", operatormsgcounts);

                // Both fields are JSON null when the query returned nothing, so the page must
                // handle missing series.
                report.Add("receptionlist", receptionlist == null ? null : JToken.FromObject(receptionlist));
                report.Add("counts", count == null ? null : JToken.FromObject(count));

                //JSON 返回 调用主窗体的脚本函数
                if (mmmm.IsHandleCreated && !mmmm.IsDisposed)
                {
                    // BeginInvoke queues the script call on the form's UI thread without blocking,
                    // and the handle check avoids invoking on a form that is not created or is
                    // disposed.
                    mmmm.BeginInvoke(new Action(() =>
                    {
                        // The report is serialized to compact JSON and then wrapped as a
                        // single-quoted JavaScript string literal, so the page function receives
                        // JSON text rather than an object.
                        mmmm.Chromium.ExecuteJavascript("screenReportbotton(" + JsonConvert.ToString(JsonConvert.SerializeObject(report, Formatting.None), '\'') + ")");
                    }));
                }
            }
            catch (Exception ex)
            {
                // Any failure, including one raised while querying or building the report, is only
                // logged, and the page then receives no callback.
                LogHelper.Log("JS_StatisReport_ERR:" + ex.ToString());
            }
        }
        #endregion
    }
}
