/*
 * Builds per-landing-page-domain visit and chat statistics from the SQLite history database for a
 * time range. It first reads the distinct domains from the v_lstat view. For each domain it then
 * runs a series of scalar count queries that share one parameter dictionary, with the optional
 * where filter appended to every query. The statustype argument decides whether the
 * session-status, message and satisfaction groups are also computed. The read lock on m_lock is
 * held for the whole run. The method returns null when there is no connection string, no domains,
 * a zero visitor count or an error.
 */
using System;
using System.ComponentModel.Design;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using WCClient.Code.Common;
using System.Data;
using System.Data.SQLite;
using WCClient.Code.Models;
using System.Collections.Concurrent;
using System.Data.Common;

namespace WCClient.Code.Data.History
{
    /// <summary>
    /// 历史会话数据操作类
    /// </summary>
    public partial class HSessionData : BaseData
    {
        /// <summary>
        /// 获取指定条件 着陆页域名 统计信息
        /// </summary>
        /// <param name="begin">开始时间</param>
        /// <param name="end">结束时间</param>
        /// <param name="where">条件</param>
        /// <returns>统计信息列表</returns>
        public List<StatisticsItem> GetLandPageDomainStatisticsList(DateTime begin, DateTime end, string where,string statustype)
        {
            List<StatisticsItem> list = null;
            // The check happens before the lock is taken, so this early return never reaches the
            // finally block that exits the lock.
            if (string.IsNullOrEmpty(this._ConnectionString))
            {
                LogHelper.Log("HSessionData.GetLandPageDomainStatisticsList，数据连接串未初始化");
                return list;
            }
            try
            {
                // The lock is entered inside the outer try, and the finally block exits it on
                // every later path, including the returns from inside the using blocks.
                m_lock.EnterReadLock();
                using (SQLiteConnection conn = new SQLiteConnection(this._ConnectionString))
                {
                    using (SQLiteCommand cmd = new SQLiteCommand())
                    {
                        // An exception from Open is outside the inner try, so only the outer catch
                        // handles it and list stays null.
                        conn.Open();
                        cmd.Connection = conn;
                        SQLiteHelper helper = new SQLiteHelper(cmd);
                        try
                        {
                            // @begin and @end stay in the dictionary for every query below; only
                            // @landingpagedomain changes per row.
                            Dictionary<string, object> paramDic = new Dictionary<string, object>();
                            paramDic.Add("@begin", begin);
                            paramDic.Add("@end", end);
                            // The domains are sorted ascending, so the returned items follow the
                            // domain order. The where text is spliced into this query and every
                            // later one, so it must be valid against both v_lstat and v_mstat.
                            string sql = "SELECT distinct(landingpagedomain) AS landingpagedomain FROM v_lstat where created_on>=@begin and created_on<=@end";
                            sql += (string.IsNullOrEmpty(where) ? "" : " and " + where + "");
                            sql += " order by landingpagedomain asc;";
                            DataTable dt = helper.Select(sql, paramDic);
                            // An empty result yields null rather than an empty list, so callers
                            // cannot tell "no data" apart from the other null cases by the return
                            // value alone.
                            if (dt == null || dt.Rows.Count == 0)
                            {
                                return list;
                            }
                            list = new List<StatisticsItem>();
                            string landingpagedomain = string.Empty;
                            foreach (DataRow dr in dt.Rows)
                            {
                                landingpagedomain = dr["landingpagedomain"].ToString();
                                // The indexer adds the key on the first row and overwrites it on
                                // later rows. Calling Add here would throw on the second domain.
                                paramDic["@landingpagedomain"] = landingpagedomain;
                                StatisticsItem item = new StatisticsItem();
                                item.source = landingpagedomain; //当前2级域名
                                //--访问人数--
                                sql = "SELECT count(*) AS landingpagedomain FROM (SELECT distinct(visitor_id) AS landingpagedomain,landingpagedomain FROM v_lstat where created_on>=@begin and created_on<=@end and landingpagedomain=@landingpagedomain";
                                sql += (string.IsNullOrEmpty(where) ? "" : " and " + where + "");
                                sql += ")";
                                item.visitorcount = helper.ExecuteScalar<int>(sql, paramDic);
                                if (item.visitorcount == 0)//如果访客人数没有数据，则可能总体的访客人数也没有数据，跳出循环，结束
                                {
                                    // Returning here drops the items already built for earlier
                                    // domains, so the caller receives null for the whole range.
                                    // The finally block still releases the lock.
                                    return null;
                                }
                                //--访问数--
                                sql = "SELECT count(*) AS landingpagedomain FROM (SELECT distinct(visit_id) AS landingpagedomain,landingpagedomain FROM v_lstat where created_on>=@begin and created_on<=@end and landingpagedomain=@landingpagedomain";
                                sql += (string.IsNullOrEmpty(where) ? "" : " and " + where + "");
                                sql += ")";
                                item.visitcount = helper.ExecuteScalar<int>(sql, paramDic);
                                //--浏览页面数（浏览量）--
                                sql = "SELECT count(*) AS landingpagedomain FROM (SELECT distinct(id) AS landingpagedomain,landingpagedomain FROM v_lstat where created_on>=@begin and created_on<=@end and landingpagedomain=@landingpagedomain";
                                sql += (string.IsNullOrEmpty(where) ? "" : " and " + where + "");
                                sql += ")";
                                item.pagecount = CheckData.Check_Int(helper.ExecuteScalar(sql, paramDic));
                                //--访问IP
                                sql = "SELECT count(*) AS landingpagedomain FROM (SELECT distinct(ip) AS landingpagedomain,landingpagedomain FROM v_lstat where created_on>=@begin and created_on<=@end and landingpagedomain=@landingpagedomain";
                                sql += (string.IsNullOrEmpty(where) ? "" : " and " + where + "");
                                sql += ")";
                                item.ipcount = helper.ExecuteScalar<int>(sql, paramDic);
                                //--平均访问页数
                                if (item.pagecount > 0 && item.visitorcount > 0)
                                {
                                    // Pages per visitor is rounded up. For example, 7 pages over 3
                                    // visitors gives 2.33, which becomes 3. When either count is
                                    // zero the value is left unassigned.
                                    item.avgpagecount = Math.Ceiling(item.pagecount / (double)item.visitorcount);
                                }
                                //--跳出数
                                sql = "select count(*) as jumpcount from (select visit_id, count(visit_id) as pagecount  from v_lstat where created_on>=@begin and created_on<=@end and landingpagedomain=@landingpagedomain";
                                sql += (string.IsNullOrEmpty(where) ? "" : " and " + where + "");
                                sql += " group by visit_id having pagecount=1)";
                                item.jumpcount = helper.ExecuteScalar<int>(sql, paramDic);
                                if (item.jumpcount > 0 && item.visitcount > 0)
                                {
                                    // The bounce rate is bounces over visits, formatted to two
                                    // decimals. For example, 3 bounces over 8 visits gives
                                    // "37.50%".
                                    item.jumprate = (CheckData.Check_Double(item.jumpcount) / CheckData.Check_Double(item.visitcount) * 100).ToString("f2") + "%";
                                }
                                //--发起会话--
                                sql = "select count(*) as customcount from (select visit_id, count(visit_id) as pagecount from v_lstat where created_on>=@begin and created_on<=@end and landingpagedomain=@landingpagedomain and custom=1";
                                sql += (string.IsNullOrEmpty(where) ? "" : " and " + where + "");
                                sql += " group by visit_id)";
                                item.customcount = helper.ExecuteScalar<int>(sql, paramDic);
                                if (item.customcount > 0 && item.visitorcount > 0)
                                {
                                    // For example, 4 custom visits over 20 visitors gives
                                    // "20.00%". When either count is zero, customrate keeps
                                    // whatever StatisticsItem holds by default.
                                    item.customrate = (CheckData.Check_Double(item.customcount) / CheckData.Check_Double(item.visitorcount) * 100).ToString("f2") + "%";
                                }
                                //--接待访客
                                sql = "select count(distinct(visitor_id)) as chatcount from v_lstat where created_on>=@begin and created_on<=@end and landingpagedomain=@landingpagedomain and chat=1";
                                sql += (string.IsNullOrEmpty(where) ? "" : " and " + where + "");
                                item.chatcount = helper.ExecuteScalar<int>(sql, paramDic);
                                if (item.chatcount > 0 && item.visitorcount > 0)
                                {
                                    item.chatrate = (CheckData.Check_Double(item.chatcount) / CheckData.Check_Double(item.visitorcount) * 100).ToString("f2") + "%";
                                }
                                // An empty statustype or "客户端" enables every optional group. Any
                                // other value enables a group only if it contains that group's
                                // keyword. A null statustype fails the equality tests and throws
                                // in IndexOf; the inner catch then turns the whole result into
                                // null.
                                if ((statustype == "" || statustype == "客户端") || statustype.IndexOf("访客") > -1)
                                {
                                    //--无效会话--统计访客改为访问
                                    sql = "select count(distinct(visit_id)) as invalidcount from v_lstat where created_on>=@begin and created_on<=@end and landingpagedomain=@landingpagedomain and chat=1 and status='非会话'";
                                    sql += (string.IsNullOrEmpty(where) ? "" : " and " + where + "");
                                    item.invalidcount = helper.ExecuteScalar<int>(sql, paramDic);
                                    //--一般会话--
                                    sql = "select count(distinct(visit_id)) as generalcount from v_lstat where created_on>=@begin and created_on<=@end and landingpagedomain=@landingpagedomain and chat=1 and status='一般会话'";
                                    sql += (string.IsNullOrEmpty(where) ? "" : " and " + where + "");
                                    item.generalcount = helper.ExecuteScalar<int>(sql, paramDic);
                                    //--有效会话--
                                    sql = "select count(distinct(visit_id)) as goodcount from v_lstat where created_on>=@begin and created_on<=@end and landingpagedomain=@landingpagedomain and chat=1 and status='有效会话'";
                                    sql += (string.IsNullOrEmpty(where) ? "" : " and " + where + "");
                                    item.goodcount = helper.ExecuteScalar<int>(sql, paramDic);
                                    //--最佳会话--
                                    sql = "select count(distinct(visit_id)) as bestcount from v_lstat where created_on>=@begin and created_on<=@end and landingpagedomain=@landingpagedomain and chat=1 and status='最佳会话'";
                                    sql += (string.IsNullOrEmpty(where) ? "" : " and " + where + "");
                                    item.bestcount = helper.ExecuteScalar<int>(sql, paramDic);
                                }
                                if ((statustype == "" || statustype == "客户端") || statustype.IndexOf("留言") > -1)
                                {
                                    // The message figures come from v_mstat instead of v_lstat.
                                    // ifnull makes the sum 0 when no rows match, so Check_Int
                                    // receives a number instead of DBNull.
                                    sql = "select ifnull(sum(vcount),0) as vcount from v_mstat where created_on>=@begin and created_on<=@end and landingpagedomain=@landingpagedomain";
                                    sql += (string.IsNullOrEmpty(where) ? "" : " and " + where + "");
                                    item.vcount = CheckData.Check_Int(helper.ExecuteScalar(sql, paramDic));
                                    sql = "select ifnull(sum(ocount),0) as ocount from v_mstat where created_on>=@begin and created_on<=@end and landingpagedomain=@landingpagedomain";
                                    sql += (string.IsNullOrEmpty(where) ? "" : " and " + where + "");
                                    item.ocount = CheckData.Check_Int(helper.ExecuteScalar(sql, paramDic));
                                    // The total message count is the sum of the two v_mstat
                                    // columns. The sum is only computed when the message group is
                                    // enabled.
                                    item.msgcount = item.vcount + item.ocount;
                                }
                                //满意度
                                if ((statustype == "" || statustype == "客户端") || statustype.IndexOf("满意度") > -1)
                                {
                                    // Rated chats exclude empty scores and the "未评分" label.
                                    sql = "select count(1) as scorecount from v_lstat where created_on>=@begin and created_on<=@end and landingpagedomain=@landingpagedomain and chat=1 and chat_score<>'' and chat_score<>'未评分'";
                                    sql += (string.IsNullOrEmpty(where) ? "" : " and " + where + "");
                                    item.scorecount = helper.ExecuteScalar<int>(sql, paramDic);
                                    // The breakdown runs only when there are rated chats and a
                                    // non-zero chat count. This keeps the divisor in scorerate
                                    // above zero.
                                    if (item.scorecount > 0 && item.chatcount > 0)
                                    {
                                        // Each query counts rows for one literal score label. The
                                        // three counts are only used summed together in scorerate.
                                        sql = "select count(1) as scoregood from v_lstat where created_on>=@begin and created_on<=@end and landingpagedomain=@landingpagedomain and chat=1 and chat_score='一般'";
                                        sql += (string.IsNullOrEmpty(where) ? "" : " and " + where + "");
                                        item.scoregood = helper.ExecuteScalar<int>(sql, paramDic);
                                        sql = "select count(1) as scoregeneral from v_lstat where created_on>=@begin and created_on<=@end and landingpagedomain=@landingpagedomain and chat=1 and chat_score='满意'";
                                        sql += (string.IsNullOrEmpty(where) ? "" : " and " + where + "");
                                        item.scoregeneral = helper.ExecuteScalar<int>(sql, paramDic);
                                        sql = "select count(1) as scorebad from v_lstat where created_on>=@begin and created_on<=@end and landingpagedomain=@landingpagedomain and chat=1 and chat_score='非常满意'";
                                        sql += (string.IsNullOrEmpty(where) ? "" : " and " + where + "");
                                        item.scorebad = helper.ExecuteScalar<int>(sql, paramDic);
                                        // The rate is rated rows in the three labels over chatting
                                        // visitors. For example, 5 + 3 + 2 over 40 gives "25.00%".
                                        // The numerator counts rows while the divisor counts
                                        // distinct visitors.
                                        item.scorerate = (CheckData.Check_Double(item.scoregood + item.scoregeneral + item.scorebad) / CheckData.Check_Double(item.chatcount) * 100).ToString("f2") + "%";
                                    }
                                }
                                // The item is added only after all enabled queries have succeeded,
                                // so a failing query leaves no half-built item in the list.
                                list.Add(item);
                            }
                        }
                        catch (Exception ex)
                        {
                            // Any query failure discards all items collected so far, so the caller
                            // never receives a partial list.
                            list = null;
                            LogHelper.Log("HSessionData.GetLandPageDomainStatisticsList，" + ex.ToString());
                        }
                        // Close is reached after both a normal loop and the inner catch; the using
                        // block disposes the connection as well.
                        conn.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                // The outer catch logs failures from opening the connection or creating the
                // helper. list is still null at that point, so null is returned.
                LogHelper.Log("HSessionData.GetLandPageDomainStatisticsList，" + ex.ToString());
            }
            finally
            {
                // The lock is exited here for every path past the lock entry, including the early
                // null returns inside the loop.
                m_lock.ExitReadLock();
            }
            // On success this returns one StatisticsItem per distinct domain, in ascending domain
            // order.
            return list;
        }
    }
}
