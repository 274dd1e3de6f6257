/*
 * Pushes report data from C# into the embedded Chromium page by calling named JavaScript callback
 * functions on the UI thread. The two exam methods forward a ready-made JObject unchanged.
 * StateDetailReport builds a query filter from operator ids, group ids and a status, then fetches
 * one page of state statistics, adds paging totals and sends the result.
 * StateTranslationStatistics reads two values from JS_Data and starts a translation-count query.
 * Every callback is queued with BeginInvoke and dropped if the target form has no handle yet or is
 * disposed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using Chromium;
using Chromium.WebBrowser;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using Net.HtmlUI;

using WCClient.Code.Model;
using WCClient.Code.Data;
using WCClient.Code.Data.History;
using WCClient.Code.Extensions;
using WCClient.Code.Common;
using WCClient.Code.Models;
using WCClient.Code.Services;

namespace WCClient.Code.JSObjects
{
    /// <summary>
    /// 详情报表的处理
    /// </summary>
    public partial class JsReportObject : JSObject
    {
        #region 批量考核

        //批量考核
        public void EmployeeExamResult(JObject report)
        {
            // The script call is wrapped in a lambda and queued later, so it runs on the form's UI
            // thread; the report is serialized without indentation as the only argument to
            // salesExamCallBack.
            Action Call = () =>
            {
                //客服考核
                PCAmKlyIuUb.Chromium.ExecuteJavascript("salesExamCallBack(" + JsonConvert.SerializeObject(report, Newtonsoft.Json.Formatting.None) + ")");
            };
            MainPage mainPage = B9mmK6R9faY as MainPage;

            // BeginInvoke needs a live window handle, so the report is dropped silently when the
            // form is not yet created or already disposed.
            if (!mainPage.IsHandleCreated || mainPage.IsDisposed)
                return;

            mainPage.BeginInvoke(Call);
        }

        #endregion
        #region 请求考核配置

        public void GetOperatorExamConfig(JObject report)
        {
            // This follows the same pattern as EmployeeExamResult, but the callback is
            // requestOperatorExamConfigCallBack.
            Action Call = () =>
            {
                //客服考核
                PCAmKlyIuUb.Chromium.ExecuteJavascript("requestOperatorExamConfigCallBack(" + JsonConvert.SerializeObject(report, Newtonsoft.Json.Formatting.None) + ")");
            };
            MainPage mainPage = B9mmK6R9faY as MainPage;

            if (!mainPage.IsHandleCreated || mainPage.IsDisposed)
                return;

            mainPage.BeginInvoke(Call);
        }
        #endregion
        #region 请求明细报表

        /// <summary>
        /// 详情报表
        /// 其中 firstchatoid 为 客服编号清单，"00099,1234" 中间是半角逗号
        /// </summary>
        /// <param name="firstchatoid"></param>
        /// <param name="page"></param>
        /// <param name="num"></param>
        public void StateDetailReport(string firstchatoid, string firstchatgid, string status, int page, int num)
        {
            // The requested page number is copied so it can be echoed back to the page as
            // currpage.
            int currPage = page;
            try
            {
                // The JObject lives inside an anonymous holder, and the later UI-thread lambda
                // captures it.
                var runData = new
                {
                    report = new JObject()
                };

                int totalNum = 0; // 总数
                string strdata = string.Empty;// 数据条件
                List<string> strOperatorIdList = new List<string>(); // 特定条件时间下的客服编号

                if (!string.IsNullOrEmpty(firstchatoid))
                {
                    // 按照客服搜索
                    string[] oids = firstchatoid.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    List<SimpleOperatorItem> operatorList = OperatorCacheManager.GetOperators(); // 从缓存中获取
                    foreach (string s in oids)
                    {
                        // Each token is parsed with Check_Long, and ids with no cached operator
                        // add nothing; "00099,1234" yields two tokens, and each match adds
                        // oid:"<operatorname>", which uses the name rather than the number.
                        SimpleOperatorItem item = operatorList.FirstOrDefault(op => op.operatorid == CheckData.Check_Long(s));
                        if (item != null)
                        {
                            strOperatorIdList.Add("oid:\"" + item.operatorname + "\"");
                        }
                    }
                }

                if (!string.IsNullOrEmpty(firstchatgid))
                {
                    // 按照分组搜索
                    string[] gids = firstchatgid.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    List<SimpleOperatorItem> operatorList = OperatorCacheManager.GetOperators(); // 从缓存中获取
                    foreach (string s in gids)
                    {
                        // Every cached operator in the group is added, so an operator picked by
                        // both id and group appears twice in the OR list.
                        List<SimpleOperatorItem> opGroupList = operatorList.FindAll(op => op.groupid == CheckData.Check_Long(s));
                        foreach (SimpleOperatorItem op in opGroupList)
                        {
                            strOperatorIdList.Add("oid:\"" + op.operatorname + "\"");
                        }
                    }
                }

                if (strOperatorIdList.Count > 0)
                {
                    // For example, two matches give (oid:"a" OR oid:"b"); if ids were given but
                    // none matched, strdata stays empty and no operator restriction applies.
                    strdata = "(" + string.Join(" OR ", strOperatorIdList) + ")";
                }

                if (!string.IsNullOrEmpty(status))
                {
                    // 按照状态搜索
                    strdata = string.IsNullOrEmpty(strdata) ? ("state:(" + status + ")") : (strdata + " AND state:(" + status + ")");
                }

                // totalNum is filled by ref with the match count across all pages, not just this
                // page.
                List<StatisticsStateItem> stateList = new HOperatorLogData().GetStateStatisticsList(XUAmKJH7qTG, B9mmK6R9faY, page, num, ref totalNum, strdata);
                // A null list is sent as JSON null rather than an empty array.
                runData.report["statelist"] = stateList == null ? null : JToken.FromObject(stateList);
                // Rounded up, so totalNum 45 with num 20 gives 3 pages, and totalNum 0 gives 0.
                runData.report["pagecount"] = (int)Math.Ceiling((double)totalNum / num);
                runData.report["currpage"] = currPage;
                runData.report["datacount"] = totalNum;


                if (!PCAmKlyIuUb.IsHandleCreated || PCAmKlyIuUb.IsDisposed)
                    return;

                PCAmKlyIuUb.BeginInvoke(new Action(() =>
                {
                    // Consts.DateTimeConverter decides how dates in the statistics items appear to
                    // the script.
                    PCAmKlyIuUb.Chromium.ExecuteJavascript("stateDetailReportCallBack(" + JsonConvert.SerializeObject(runData.report, Newtonsoft.Json.Formatting.None, Consts.DateTimeConverter) + ")");
                }));
            }
            catch (Exception e)
            {
                // Any failure is only logged, so the page receives no callback for this request.
                LogHelper.Log("请求明细报表：源代码不完整," + e.ToString());
            }
        }
        #endregion
        #region 报表视图统计翻译量

        // 筛选报表视图统计翻译量
        public void StateTranslationStatistics()
        {
            try
            {
                // JS_Data must be a JSON object with data1 and data2; a missing key throws on
                // ToString and ends up in the catch below.
                JObject data = JObject.Parse(JS_Data.ToString());
                string data1 = data["data1"].ToString();
                string data2 = data["data2"].ToString();

                // The two strings are passed through unchanged, and their meaning is left to
                // StartQueryTranslation.
                OperatorTranslationCountHandler.StartQueryTranslation(data1, data2);
            }
            catch (Exception e)
            {
                LogHelper.Log("报表视图统计翻译量：源代码不完整" + e.ToString());
            };
        }
        #endregion
    }
}
