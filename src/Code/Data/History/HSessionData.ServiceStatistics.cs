/*
 * Builds one service statistics summary for sessions whose BEGINTIME falls in an inclusive range,
 * by running a series of COUNT and SUM scalar queries against the HSESSION table through
 * SQLiteHelper. The statustype argument picks which groups of figures are filled: an empty value
 * or "完成" fills every group, and otherwise each group runs only when statustype contains that
 * group's keyword. Every query binds the same begin and end parameters and appends the caller's
 * where text as one more AND condition. The work runs while m_lock is held in read mode, and an
 * error inside the query sequence is logged and turns the result into null.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using WCClient.Code.Common;
using WCClient.Code.Models;

namespace WCClient.Code.Data.History
{
    public partial class HSessionData : BaseData
    {
        /// <summary>
        /// 获取网点业务统计数据
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public StatisticsServiceItem GetServiceStatisticsList(DateTime begin, DateTime end, string where, string statustype)
        {
            // Stays null unless the query sequence finishes, so the caller gets null for an empty
            // connection string, a failed open before any query, or a failed query.
            StatisticsServiceItem items = null;

            // With an empty connection string no lock is taken and nothing is queried; the method
            // only logs and returns null.
            if(!string.IsNullOrEmpty(_ConnectionString))
            {
                // The read lock is entered before the try, so the finally block only exits a lock
                // that was actually entered.
                m_lock.EnterReadLock();
                try
                {
                    using (SQLiteConnection conn = new SQLiteConnection(_ConnectionString))
                    {
                        using (SQLiteCommand cmd = new SQLiteCommand())
                        {
                            conn.Open();
                            cmd.Connection = conn;

                            // The helper wraps the single command, and every query below reuses
                            // the same command and open connection.
                            SQLiteHelper helper = new SQLiteHelper(cmd);

                            try
                            {
                                Dictionary<string, object> sqlparam = new Dictionary<string, object>();

                                string sql = string.Empty;

                                items = new StatisticsServiceItem();

                                // This one parameter dictionary is passed to every query, and each
                                // SQL text uses @begin and @end with both bounds inclusive.
                                sqlparam.Add("begin", begin);
                                sqlparam.Add("end", end);

                                // The overall count runs before any group so it is available as
                                // the denominator for the averages and rates whichever groups
                                // statustype selects.
                                sql = "SELECT COUNT(1) TOTALNUM FROM HSESSION WHERE BEGINTIME>=@begin AND BEGINTIME<=@end";
                                sql = sql + (string.IsNullOrEmpty(where) ? "" : " AND " + where + " ");

                                items.ClientTotalNum = helper.ExecuteScalar<int>(sql, sqlparam);

                                // A null statustype makes IndexOf throw, and the catch below turns
                                // that into a null result; a value such as "客户统计" runs this group
                                // but skips the others unless they match too.
                                if (statustype == "" || statustype == "完成" || statustype.IndexOf("客户") > -1)
                                {
                                    sql = "SELECT COUNT(1) TOTALNUM FROM HSESSION WHERE INFOFORM='直接服务' AND ACTIVE<>'发起人取消' AND BEGINTIME>=@begin AND BEGINTIME<=@end";
                                    sql = sql + (string.IsNullOrEmpty(where) ? "" : " AND " + where + " ");

                                    items.ClientDirectNum = helper.ExecuteScalar<int>(sql, sqlparam);

                                    sql = "SELECT COUNT(1) TOTALNUM FROM HSESSION WHERE INFOFORM='队列服务' AND ACTIVE<>'发起人取消' AND BEGINTIME>=@begin AND BEGINTIME<=@end";
                                    sql = sql + (string.IsNullOrEmpty(where) ? "" : " AND " + where + " ");

                                    items.ClientWaitByQueueNum = helper.ExecuteScalar<int>(sql, sqlparam);

                                    sql = "SELECT COUNT(1) TOTALNUM FROM HSESSION WHERE ACTIVE='发起人取消' AND BEGINTIME>=@begin AND BEGINTIME<=@end";
                                    sql = sql + (string.IsNullOrEmpty(where) ? "" : " AND " + where + " ");

                                    items.ClientCancelByOwnerNum = helper.ExecuteScalar<int>(sql, sqlparam);

                                    // Back-outs are direct-service sessions cancelled by their
                                    // initiator, plus sessions that were not cancelled but have no
                                    // recorded service time: SERVICETIME is null, empty or
                                    // '00:00:00'.
                                    sql = "SELECT COUNT(1) TOTALNUM FROM HSESSION WHERE ((INFOFORM='直接服务' AND ACTIVE='发起人取消') OR (ACTIVE <> '发起人取消' AND (SERVICETIME IS NULL OR SERVICETIME='' OR SERVICETIME='00:00:00')))"
                                        + " AND BEGINTIME>=@begin AND BEGINTIME<=@end";
                                    sql = sql + (string.IsNullOrEmpty(where) ? "" : " AND " + where + " ");

                                    items.ClientBackOutNum = helper.ExecuteScalar<int>(sql, sqlparam);
                                }

                                if (statustype == "" || statustype == "完成" || statustype.IndexOf("服务") > -1)
                                {
                                    // Completed statuses are looked up by name in
                                    // CFG_SERVICE_STATUS, and IFNULL makes the sum 0 when no rows
                                    // match, so Convert.ToInt32 never receives a database null.
                                    sql = "SELECT IFNULL(SUM(A.REALSERVICETIME),0) TOTALNUM FROM HSESSION A WHERE A.STATUS IN (SELECT ID FROM CFG_SERVICE_STATUS WHERE NAME='完成')"
                                        + " AND A.ACTIVE<>'发起人取消' AND A.BEGINTIME>=@begin AND A.BEGINTIME<=@end";
                                    sql = sql + (string.IsNullOrEmpty(where) ? "" : " AND " + where + " ");

                                    int totalServiceTime = Convert.ToInt32(helper.ExecuteScalar(sql, sqlparam));

                                    // The average divides by every session in the range, not just
                                    // completed ones, and the guard avoids dividing by zero,
                                    // leaving the field at its initial value. Convert.ToInt32
                                    // rounds halves to even: 3600 over 8 gives 450, and 10 over 4
                                    // gives 2.5, which becomes 2.
                                    if (items.ClientTotalNum > 0)
                                        items.ClientTotalServiceTime = Convert.ToInt32((double)totalServiceTime / (double)items.ClientTotalNum);

                                    sql = "SELECT IFNULL(SUM(A.WAITTIME),0) TOTALNUM FROM HSESSION A WHERE A.STATUS IN (SELECT ID FROM CFG_SERVICE_STATUS WHERE NAME='完成')"
                                        + " AND A.ACTIVE<>'发起人取消' AND A.BEGINTIME>=@begin AND A.BEGINTIME<=@end";
                                    sql = sql + (string.IsNullOrEmpty(where) ? "" : " AND " + where + " ");

                                    int totalWaitTime = Convert.ToInt32(helper.ExecuteScalar(sql, sqlparam));

                                    if (items.ClientTotalNum > 0)
                                        items.ClientTotalWaitTime = Convert.ToInt32((double)totalWaitTime / (double)items.ClientTotalNum);

                                    sql = "SELECT COUNT(1) TOTALNUM FROM HSESSION WHERE ATTENDSET='是' AND BEGINTIME>=@begin AND BEGINTIME<=@end";
                                    sql = sql + (string.IsNullOrEmpty(where) ? "" : " AND " + where + " ");

                                    items.ClientAttentionSetNum = helper.ExecuteScalar<int>(sql, sqlparam);

                                    // The rate is formatted with two decimals and a percent sign,
                                    // so 3 of 8 sessions gives "37.50%".
                                    if (items.ClientTotalNum > 0)
                                        items.ClientAttentionSetRate = (((double)items.ClientAttentionSetNum / (double)items.ClientTotalNum) * 100).ToString("0.00") + "%";

                                    // Statuses are selected by STYLE='1' in CFG_SERVICE_STATUS
                                    // rather than by name, and initiator-cancelled sessions are
                                    // excluded.
                                    sql = "SELECT COUNT(1) TOTALNUM FROM HSESSION WHERE STATUS IN (SELECT ID FROM CFG_SERVICE_STATUS WHERE STYLE='1') AND ACTIVE<>'发起人取消'"
                                        + " AND BEGINTIME>=@begin AND BEGINTIME<=@end";
                                    sql = sql + (string.IsNullOrEmpty(where) ? "" : " AND " + where + " ");

                                    items.ClientArriveCustomerNum = helper.ExecuteScalar<int>(sql, sqlparam);

                                    if (items.ClientArriveCustomerNum > 0 && items.ClientTotalNum > 0)
                                        items.ClientArriveRate = (((double)items.ClientArriveCustomerNum / (double)items.ClientTotalNum) * 100).ToString("0.00") + "%";

                                    // STRFTIME('%s') turns each time into Unix seconds, so the
                                    // difference is ENDTIME minus ACCEPTTIME in seconds and 300
                                    // means at least five minutes; a row with either time missing
                                    // gives NULL and fails the comparison.
                                    sql = "SELECT COUNT(1) TOTALNUM FROM HSESSION WHERE STATUS IN (SELECT ID FROM CFG_SERVICE_STATUS WHERE STYLE='1') AND ACTIVE<>'发起人取消'"
                                        + " AND ((STRFTIME('%s', ENDTIME)-STRFTIME('%s', ACCEPTTIME))>=300)"
                                        + " AND BEGINTIME>=@begin AND BEGINTIME<=@end";
                                    sql = sql + (string.IsNullOrEmpty(where) ? "" : " AND " + where + " ");

                                    items.ClientEvaluateByStarNum = helper.ExecuteScalar<int>(sql, sqlparam);

                                    if (items.ClientEvaluateByStarNum > 0 && items.ClientTotalNum > 0)
                                        items.ClientSatisfactionSpeedRate = (((double)items.ClientEvaluateByStarNum / (double)items.ClientTotalNum) * 100).ToString("0.00") + "%";
                                }

                                if (statustype == "" || statustype == "完成" || statustype.IndexOf("业务") > -1)
                                {
                                    // The three columns are added per row before summing, so a
                                    // NULL in any of them makes that row's total NULL, and SUM
                                    // leaves that row out.
                                    sql = "SELECT IFNULL(SUM(NORMALEVALUATION+MANNERSEVALUATION+EFFECIENCYEVALUATION),0) TOTALNUM FROM HSESSION A WHERE A.STATUS IN (SELECT ID FROM CFG_SERVICE_STATUS WHERE NAME='完成')"
                                        + " AND A.ACTIVE<>'发起人取消' AND A.BEGINTIME>=@begin AND A.BEGINTIME<=@end";
                                    sql = sql + (string.IsNullOrEmpty(where) ? "" : " AND " + where + " ");

                                    items.ClientEvaluationTotalValue = Convert.ToInt32(helper.ExecuteScalar(sql, sqlparam));

                                    sql = "SELECT IFNULL(SUM(MIDEVALUATION+OLDLIMITEVALUATION+PICCEVALUATION+OTHEREVALUATION),0) TOTALNUM FROM HSESSION A WHERE A.STATUS IN (SELECT ID FROM CFG_SERVICE_STATUS WHERE NAME='完成')"
                                        + " AND A.ACTIVE<>'发起人取消' AND A.BEGINTIME>=@begin AND A.BEGINTIME<=@end";
                                    sql = sql + (string.IsNullOrEmpty(where) ? "" : " AND " + where + " ");

                                    items.ClientCriticismTotalValue = Convert.ToInt32(helper.ExecuteScalar(sql, sqlparam));

                                    // This total reuses the direct and queue counts set in the
                                    // first group; when statustype selects this group without the
                                    // first, those fields still hold their initial values.
                                    items.ClientAcceptNum = items.ClientDirectNum + items.ClientWaitByQueueNum;
                                }

                                if (statustype == "" || statustype == "完成" || statustype.IndexOf("评价") > -1)
                                {
                                    // Counts sessions in a STYLE='1' status whose STATUS differs
                                    // from ACTIVE and whose evaluation tag is one of the three
                                    // listed values.
                                    sql = "SELECT COUNT(1) TOTALNUM FROM HSESSION WHERE STATUS IN (SELECT ID FROM CFG_SERVICE_STATUS WHERE STYLE='1') AND STATUS<>ACTIVE"
                                        + " AND PERSONALEVALUATIONTAG IS NOT NULL"
                                        + " AND PERSONALEVALUATIONTAG<>''"
                                        + " AND PERSONALEVALUATIONTAG IN ('好评','中评','差评') AND BEGINTIME>=@begin AND BEGINTIME<=@end";
                                    sql = sql + (string.IsNullOrEmpty(where) ? "" : " AND " + where + " ");

                                    items.EvaluateCount = helper.ExecuteScalar<int>(sql, sqlparam);

                                    // The per-tag counts and the rate run only when at least one
                                    // evaluation exists and the total is nonzero, so the division
                                    // below cannot be by zero.
                                    if (items.EvaluateCount > 0 && items.ClientTotalNum > 0)
                                    {
                                        sql = "SELECT COUNT(1) TOTALNUM FROM HSESSION WHERE STATUS IN (SELECT ID FROM CFG_SERVICE_STATUS WHERE STYLE='1') AND STATUS<>ACTIVE"
                                            + " AND PERSONALEVALUATIONTAG IN ('好评') AND BEGINTIME>=@begin AND BEGINTIME<=@end";
                                        sql = sql + (string.IsNullOrEmpty(where) ? "" : " AND " + where + " ");

                                        items.ClientEvaluateGoodNum = helper.ExecuteScalar<int>(sql, sqlparam);

                                        sql = "SELECT COUNT(1) TOTALNUM FROM HSESSION WHERE STATUS IN (SELECT ID FROM CFG_SERVICE_STATUS WHERE STYLE='1') AND STATUS<>ACTIVE"
                                            + " AND PERSONALEVALUATIONTAG IN ('中评') AND BEGINTIME>=@begin AND BEGINTIME<=@end";
                                        sql = sql + (string.IsNullOrEmpty(where) ? "" : " AND " + where + " ");

                                        items.ClientEvaluateMiddleNum = helper.ExecuteScalar<int>(sql, sqlparam);

                                        sql = "SELECT COUNT(1) TOTALNUM FROM HSESSION WHERE STATUS IN (SELECT ID FROM CFG_SERVICE_STATUS WHERE STYLE='1') AND STATUS<>ACTIVE"
                                            + " AND PERSONALEVALUATIONTAG IN ('差评') AND BEGINTIME>=@begin AND BEGINTIME<=@end";
                                        sql = sql + (string.IsNullOrEmpty(where) ? "" : " AND " + where + " ");

                                        items.ClientEvaluateBadNum = helper.ExecuteScalar<int>(sql, sqlparam);

                                        // The rate is the sum of the three tag counts over all
                                        // sessions in the range, so 2 good, 1 middle and 1 bad out
                                        // of 20 gives "20.00%".
                                        items.ClientEvaluateRate = (((double)(items.ClientEvaluateGoodNum + items.ClientEvaluateMiddleNum + items.ClientEvaluateBadNum) / (double)items.ClientTotalNum) * 100).ToString("0.00") + "%";
                                    }
                                }
                            }
                            catch (Exception ob)
                            {
                                // Any partial figures gathered before the error are discarded
                                // along with the item.
                                items = null;
                                LogHelper.Log("AppStartup SQLITE ERROR:" + ob.ToString());
                            }

                            // The connection is closed here on the normal path, and the using
                            // block also disposes it if an exception escapes.
                            conn.Close();
                        }
                    }
                }
                catch (Exception ex)
                {
                    // This outer catch handles errors outside the query sequence, such as opening
                    // the connection; items is not reset here, so it is only null if it was never
                    // assigned.
                    LogHelper.Log("AppStartup SQLITE ERROR:" + ex.ToString());
                }
                finally
                {
                    // Releasing in finally keeps the lock balanced on every path through the try
                    // block.
                    m_lock.ExitReadLock();
                }
            }
            else
            {
                LogHelper.Log("AppStartup SQLITE ERROR: connection string is empty");
            }
            
            // The caller receives the filled item, or null when the connection string was empty or
            // the query sequence failed.
            return items;
        }
    }
}
