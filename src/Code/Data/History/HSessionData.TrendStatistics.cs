/*
 * Builds statistics from the HSession and OperatorStatusLog SQLite tables: per-day counts of valid
 * sessions by rating, per-operator appraisal counts and rates, and per-operator per-day reception
 * counts. Each of the three public methods follows the same pattern. It returns null when
 * _ConnectionString is empty, takes the read side of m_lock, and opens a new connection wrapped by
 * SQLiteHelper. It then runs one COUNT or SUM query per figure, bound to @begin/@end, with an
 * optional caller-supplied where fragment appended in parentheses. Errors are logged and turned
 * into a null result instead of propagating. The two per-operator methods first collect distinct
 * operator ids from session rows, remove Config.RobotID, then query once per id.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Runtime.CompilerServices;
using WCClient.Code.Common;
using WCClient.Code.Models;

namespace WCClient.Code.Data.History
{
    //历史记录
    public partial class HSessionData : BaseData
    {
        /// <summary>
        /// 根据日期段 按天返回统计结果
        /// </summary>
        /// <param name="begin"></param>
        /// <param name="end"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Dictionary<string, StatisticsItem> GetTrendStatistics(DateTime begin, DateTime end, string where = "")
        {
            // Stays null when the connection string is missing or any query fails, so callers must
            // treat null as failure; an empty dictionary only results when end falls before
            // midnight of begin's day.
            Dictionary<string, StatisticsItem> trend = null;
            if (string.IsNullOrEmpty(_ConnectionString))
            {
                LogHelper.Log("_ConnectionString错误");
                return trend;
            }
            try
            {
                try
                {
                    // The read lock lets these queries run alongside other readers of m_lock; the
                    // ExitReadLock in the outer finally pairs with it after normal completion and
                    // after caught exceptions.
                    m_lock.EnterReadLock();
                    using (SQLiteConnection connection = new SQLiteConnection(_ConnectionString))
                    {
                        using (SQLiteCommand command = new SQLiteCommand())
                        {
                            connection.Open();
                            command.Connection = connection;
                            // The helper wraps this one command, so every query below runs on the
                            // single connection opened here.
                            SQLiteHelper helper = new SQLiteHelper(command);
                            try
                            {
                                Dictionary<string, object> map = new Dictionary<string, object>();
                                trend = new Dictionary<string, StatisticsItem>();
                                string sql = string.Empty;
                                // Truncating begin to midnight makes each pass cover a whole
                                // calendar day, e.g. a begin at 15:30 becomes 00:00 of the same
                                // day.
                                begin = new DateTime(begin.Year, begin.Month, begin.Day, 0, 0, 0);
                                // The loop continues while the day start t is not after end, so
                                // end's own day is included; e.g. begin at day 1 15:30 and end at
                                // 00:00 on day 3 give t = day 1, day 2, day 3 and three entries.
                                for (DateTime t = begin; t <= end; t = t.AddDays(1))
                                {
                                    map["@begin"] = t;
                                    // Both parameters are overwritten on each pass, and the window
                                    // ends one second before the next midnight, so with the
                                    // inclusive BETWEEN a row stamped exactly at midnight belongs
                                    // only to the day it starts.
                                    map["@end"] = t.AddDays(1).AddSeconds(-1);
                                    StatisticsItem item = new StatisticsItem();
                                    // Valid sessions with industrialrating 2 go to scoregood; the
                                    // next two queries use ratings 1 and 0 for scoregeneral and
                                    // scorebad, so other rating values are not counted in this
                                    // trend.
                                    sql = @"SELECT COUNT(1) 
FROM HSession 
WHERE buildtime BETWEEN @begin AND @end AND valid=1 AND industrialrating = 2";
                                    // The caller's where text is wrapped in parentheses so an OR
                                    // inside it stays bound to the date and rating conditions; it
                                    // must be valid SQLite over HSession columns.
                                    sql += string.IsNullOrEmpty(where) ? "" : " AND (" + where + ")";
                                    item.scoregood = helper.ExecuteScalar<int>(sql, map);

                                    sql = @"SELECT COUNT(1) 
FROM HSession 
WHERE buildtime BETWEEN @begin AND @end AND valid=1 AND industrialrating = 1 ";
                                    sql += string.IsNullOrEmpty(where) ? "" : " AND (" + where + ")";
                                    item.scoregeneral = helper.ExecuteScalar<int>(sql, map);

                                    sql = @"SELECT COUNT(1) 
FROM HSession 
WHERE buildtime BETWEEN @begin AND @end AND valid=1 AND industrialrating = 0 ";
                                    sql += string.IsNullOrEmpty(where) ? "" : " AND (" + where + ")";
                                    item.scorebad = helper.ExecuteScalar<int>(sql, map);

                                    // Key and time share the same yyyy-MM-dd text; Add throws on a
                                    // duplicate key, which cannot arise because t moves forward a
                                    // whole day each pass.
                                    item.time = t.ToString("yyyy-MM-dd");
                                    trend.Add(t.ToString("yyyy-MM-dd"), item);
                                }
                            }
                            catch (Exception ex)
                            {
                                // Discarding the partial dictionary means a failure on any single
                                // day yields null rather than a shortened trend.
                                trend = null;
                                LogHelper.Log("GetTrendStatistics错误：" + ex.ToString());
                            }

                            connection.Close();
                        }
                    }

                }
                catch (Exception ex)
                {

                    // Failures here, such as the connection failing to open, are only logged;
                    // trend is still null unless the inner block had already filled it.
                    LogHelper.Log("GetTrendStatistics错误：" + ex.ToString());
                }
            }
            finally
            {
                m_lock.ExitReadLock();
            }
            return trend;
        }



        /// <summary>
        /// 绩效统计
        /// </summary>
        /// <param name="begin"></param>
        /// <param name="end"></param>
        /// <param name="receptionstatus">3:用户端（含转接前）；1：转接前；2：转接后</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<StatisticsAppraiseItem> GetAppraiseStatistics(DateTime begin, DateTime end, int receptionstatus,
            string where, string statustype)
        {
            //0:后台 1:客服人员 2:机器人 3:正常 4:闲置 5:休息
            List<StatisticsAppraiseItem> list = null;
            if (string.IsNullOrEmpty(_ConnectionString))
            {
                LogHelper.Log("_ConnectionString错误");
                return list;
            }
            try
            {
                try
                {
                    m_lock.EnterReadLock();
                    using (SQLiteConnection connection = new SQLiteConnection(_ConnectionString))
                    {
                        using (SQLiteCommand command = new SQLiteCommand())
                        {
                            connection.Open();
                            command.Connection = connection;
                            SQLiteHelper helper = new SQLiteHelper(command);
                            try
                            {
                                Dictionary<string, object> map = new Dictionary<string, object>();
                                // Unlike the trend method, begin and end are used as given,
                                // without truncation, for every query in this method.
                                map.Add("@begin", begin);
                                map.Add("@end", end);
                                string sql = string.Empty;
                                // receptionstatus picks where ids come from: 1 and 3 read
                                // operatorids, while 2 reads transferto aliased as operatorids so
                                // the loop below reads one column name; any other value leaves sql
                                // empty.
                                if (receptionstatus == 1 || receptionstatus == 3)
                                {
                                    sql = @"SELECT operatorids FROM HSession WHERE buildtime BETWEEN @begin AND @end";
                                    sql += string.IsNullOrEmpty(where) ? "" : " AND (" + where + ")";
                                }
                                else if (receptionstatus == 2)
                                {
                                    // Sessions whose transferto is empty are excluded, so for
                                    // status 2 only transferred sessions supply ids.
                                    sql = @"SELECT transferto AS operatorids FROM HSession WHERE buildtime BETWEEN @begin AND @end  AND transferto != ''";
                                    sql += string.IsNullOrEmpty(where) ? "" : " AND (" + where + ")";
                                }

                                DataTable dt = helper.Select(sql, map);
                                // No matching sessions returns null, not an empty list; the
                                // finally block still releases the lock on this early return.
                                if (dt == null || dt.Rows.Count == 0)
                                    return list;

                                string strids = string.Empty;
                                string[] keys = null;
                                foreach (DataRow item in dt.Rows)
                                {
                                    // When a where filter is given, a row's id text is kept only
                                    // if that whole text occurs somewhere inside the where string.
                                    if (string.IsNullOrEmpty(where) || where.IndexOf(item["operatorids"].ToString()) > -1)
                                    {
                                        // Each row's ids get a trailing | so the combined string
                                        // splits cleanly, e.g. rows '5|7' and '7' build '5|7|7|'.
                                        strids = strids + item["operatorids"].ToString() + "|";
                                    }
                                }
                                if (!string.IsNullOrEmpty(strids))
                                {
                                    // RobotID is removed by plain text replacement, then the split
                                    // and Distinct keep each fragment once in first-seen order,
                                    // e.g. '5|7|7|' splits to 5, 7, 7 and an empty entry, then
                                    // becomes 5, 7 and the empty entry.
                                    keys = strids.Replace(Config.RobotID, "").Split('|').Distinct().ToArray();
                                }

                                // keys stays null only when no row passed the filter, in which
                                // case list also stays null.
                                if (keys != null)
                                {
                                    list = new List<StatisticsAppraiseItem>();
                                    foreach (string item in keys)
                                    {
                                        // The empty fragment left by the trailing | is skipped, as
                                        // is any fragment for which Check_Int does not return a
                                        // positive number.
                                        if (item != "" && CheckData.Check_Int(item) > 0)
                                        {
                                            string operatorwhere = string.Empty;
                                            // operatorwhere ties every per-operator query to this
                                            // id. For 1 and 3, prefixing operatorids with | and
                                            // matching '%|id|%' finds the id at any position in
                                            // the list, e.g. '5|7|' becomes '|5|7|' and matches id
                                            // 7, while '77|' does not. For 2, 'id|%' matches only
                                            // when the id is the first entry.
                                            if (receptionstatus == 1)
                                            {
                                                operatorwhere = " ('|' || operatorids) LIKE '%|" + item + "|%' ";
                                            }
                                            else if (receptionstatus == 2)
                                            {
                                                operatorwhere = " operatorids LIKE '" + item + "|%' "; //转接后的排在前面
                                            }
                                            else if (receptionstatus == 3)
                                            {
                                                operatorwhere = " ('|' || operatorids) LIKE '%|" + item + "|%' ";
                                            }

                                            StatisticsAppraiseItem model = new StatisticsAppraiseItem();
                                            model.operatorid = CheckData.Check_Long(item);

                                            //总接次
                                            sql = @"SELECT COUNT(1) FROM HSession WHERE buildtime BETWEEN @begin AND @end ";
                                            sql += string.IsNullOrEmpty(operatorwhere) ? "" : " AND (" + operatorwhere + ")";
                                            // Counts every session in the range for this operator,
                                            // valid or not; the caller's where fragment is not
                                            // applied to any per-operator query.
                                            model.chatcount = helper.ExecuteScalar<int>(sql, map);


                                            //无交工量
                                            sql = @"SELECT COUNT(1) FROM HSession WHERE buildtime BETWEEN @begin AND @end AND valid = 0 ";
                                            sql += string.IsNullOrEmpty(operatorwhere) ? "" : " AND (" + operatorwhere + ")";
                                            // Sessions with valid = 0 are counted separately and
                                            // are left out of validchat below.
                                            model.invalidcount = helper.ExecuteScalar<int>(sql, map);

                                            //一般
                                            sql = @"SELECT COUNT(1) FROM HSession WHERE buildtime BETWEEN @begin AND @end AND valid=1 AND industrialrating = 1 ";
                                            sql += string.IsNullOrEmpty(operatorwhere) ? "" : " AND (" + operatorwhere + ")";
                                            // Ratings 1, 2 and 3 fill generalcount, goodcount and
                                            // bestcount, and validchat is their sum, so valid
                                            // sessions with any other rating are in chatcount but
                                            // not in validchat.
                                            model.generalcount = helper.ExecuteScalar<int>(sql, map);

                                            //满意
                                            sql = @"SELECT COUNT(1) FROM HSession WHERE buildtime BETWEEN @begin AND @end AND valid=1 AND industrialrating = 2 ";
                                            sql += string.IsNullOrEmpty(operatorwhere) ? "" : " AND (" + operatorwhere + ")";
                                            model.goodcount = helper.ExecuteScalar<int>(sql, map);

                                            //非常满意
                                            sql = @"SELECT COUNT(1) FROM HSession WHERE buildtime BETWEEN @begin AND @end AND valid=1 AND industrialrating = 3 ";
                                            sql += string.IsNullOrEmpty(operatorwhere) ? "" : " AND (" + operatorwhere + ")";
                                            model.bestcount = helper.ExecuteScalar<int>(sql, map);

                                            //有效会话
                                            model.validchat = model.generalcount + model.goodcount + model.bestcount;
                                            // An empty or null statustype, or any statustype text
                                            // containing the character 3, enables the
                                            // OperatorStatusLog queries; otherwise vcount, ocount
                                            // and msgcount are not set here.
                                            if (statustype == "" || statustype == null || statustype.IndexOf("3") > -1)
                                            {
                                                //正常状态持续时间
                                                sql = @"SELECT SUM(strftime('%s',endtime) - strftime('%s',begintime)) FROM OperatorStatusLog WHERE statustype=3 AND begintime BETWEEN @begin AND @end ";
                                                // The same operatorwhere is applied to
                                                // OperatorStatusLog, matching that table's own
                                                // operatorids column; strftime('%s') turns times
                                                // into seconds, so a 09:00 to 09:30 entry adds 1800.
                                                sql += string.IsNullOrEmpty(operatorwhere) ? "" : " AND (" + operatorwhere + ")";
                                                // SQLite's SUM gives NULL when no rows match, so the
                                                // raw scalar goes through Check_Int instead of
                                                // ExecuteScalar<int>.
                                                model.vcount = CheckData.Check_Int(helper.ExecuteScalar(sql, map));
                                                //正常状态时会话次数
                                                sql = @"SELECT SUM(chatcount) FROM OperatorStatusLog WHERE statustype=3 AND begintime BETWEEN @begin AND @end ";
                                                sql += string.IsNullOrEmpty(operatorwhere) ? "" : " AND (" + operatorwhere + ")";
                                                // Sums the chatcount column of status-3 log rows
                                                // whose begintime lies in the range, again passed
                                                // through Check_Int.
                                                model.ocount = CheckData.Check_Int(helper.ExecuteScalar(sql, map));

                                                model.msgcount = model.vcount + model.ocount;
                                            }

                                            //评价量
                                            sql = @"SELECT COUNT(1) FROM HSession WHERE buildtime BETWEEN @begin AND @end AND scorelevel != ''";
                                            sql += string.IsNullOrEmpty(operatorwhere) ? "" : " AND (" + operatorwhere + ")";
                                            // Any session with a non-empty scorelevel counts as
                                            // appraised, including levels other than the three
                                            // counted below.
                                            model.scorecount = helper.ExecuteScalar<int>(sql, map);


                                            //评价率[评价/会话次数]
                                            if (model.scorecount > 0 && model.chatcount > 0)
                                            {
                                                //好评
                                                sql = @"SELECT COUNT(1) FROM HSession WHERE buildtime BETWEEN @begin AND @end AND scorelevel = '5' ";
                                                sql += string.IsNullOrEmpty(operatorwhere) ? "" : " AND (" + operatorwhere + ")";
                                                // This block runs only when scorecount and chatcount
                                                // are both positive, which also keeps the rate
                                                // divisions off zero; levels '5', '3' and '1' fill
                                                // scoregood, scoregeneral and scorebad.
                                                model.scoregood = helper.ExecuteScalar<int>(sql, map);

                                                //中评
                                                sql = @"SELECT COUNT(1) FROM HSession WHERE buildtime BETWEEN @begin AND @end AND scorelevel = '3' ";
                                                sql += string.IsNullOrEmpty(operatorwhere) ? "" : " AND (" + operatorwhere + ")";
                                                model.scoregeneral = helper.ExecuteScalar<int>(sql, map);

                                                //差评
                                                sql = @"SELECT COUNT(1) FROM HSession WHERE buildtime BETWEEN @begin AND @end AND scorelevel = '1' ";
                                                sql += string.IsNullOrEmpty(operatorwhere) ? "" : " AND (" + operatorwhere + ")";
                                                // The rate that follows is scorecount over chatcount
                                                // as a percentage with two decimals, e.g. 3
                                                // appraised out of 12 chats gives 25.00%.
                                                model.scorebad = helper.ExecuteScalar<int>(sql, map);

                                                //评价率
                                                model.scorerate = (CheckData.Check_Double(model.scorecount) / CheckData.Check_Double(model.chatcount) * 100).ToString("f2") + "%";

                                                sql = @"SELECT COUNT(1) FROM HSession WHERE buildtime BETWEEN @begin AND @end AND oscorelevel != ''";
                                                sql += string.IsNullOrEmpty(operatorwhere) ? "" : " AND (" + operatorwhere + ")";
                                                // Counts sessions with a non-empty oscorelevel;
                                                // Check_Int is applied to the raw scalar as with the
                                                // SUM queries.
                                                model.oscoredcount = CheckData.Check_Int(helper.ExecuteScalar(sql, map));
                                                // oscoredrate is set only when at least one such
                                                // session exists, e.g. 1 of 8 chats gives 12.50%;
                                                // chatcount is already known to be positive here.
                                                if (model.oscoredcount > 0)
                                                {
                                                    model.oscoredrate = (CheckData.Check_Double(model.oscoredcount) / CheckData.Check_Double(model.chatcount) * 100).ToString("f2") + "%";
                                                }

                                            }

                                            // One model is added per accepted id, in the order the
                                            // ids first appeared.
                                            list.Add(model);
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // Dropping the partial list means a failure for any operator
                                // yields null for the whole call.
                                list = null;
                                LogHelper.Log("GetAppraiseStatistics错误：" + ex.ToString());
                            }
                            connection.Close();
                        }
                    }

                }
                catch (Exception ex)
                {

                    // Failures outside the query block are only logged; list keeps its current
                    // value.
                    LogHelper.Log("GetAppraiseStatistics错误：" + ex.ToString());
                }
            }
            finally
            {
                m_lock.ExitReadLock();
            }
            return list;
        }


        /// <summary>
        /// 接待统计
        /// </summary>
        /// <param name="begin"></param>
        /// <param name="end"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<StatisticsReception> StatisticReceptionByDay(DateTime begin, DateTime end, int receptionstatus, string where = "")
        {
            //0:后台 1:客服人员 2:机器人 3:正常 4:闲置 5:休息
            List<StatisticsReception> list = null;
            if (string.IsNullOrEmpty(_ConnectionString))
            {
                LogHelper.Log("_ConnectionString错误");
                return list;
            }
            try
            {
                try
                {
                    m_lock.EnterReadLock();
                    using (SQLiteConnection connection = new SQLiteConnection(_ConnectionString))
                    {
                        using (SQLiteCommand command = new SQLiteCommand())
                        {
                            connection.Open();
                            command.Connection = connection;
                            SQLiteHelper helper = new SQLiteHelper(command);
                            try
                            {
                                string sql = string.Empty;

                                Dictionary<string, object> map = new Dictionary<string, object>();
                                map.Add("@begin", begin);
                                map.Add("@end", end);
                                // The same id selection as the appraisal method: 1 and 3 read
                                // operatorids, 2 reads non-empty transferto under the same alias.
                                if (receptionstatus == 1 || receptionstatus == 3)
                                {
                                    sql = @"SELECT operatorids FROM HSession WHERE buildtime BETWEEN @begin AND @end";
                                    sql += string.IsNullOrEmpty(where) ? "" : " AND (" + where + ")";
                                }
                                else if (receptionstatus == 2)
                                {
                                    sql = @"SELECT transferto AS operatorids FROM HSession WHERE buildtime BETWEEN @begin AND @end  AND transferto != ''";
                                    sql += string.IsNullOrEmpty(where) ? "" : " AND (" + where + ")";
                                }
                                DataTable dt = helper.Select(sql, map);
                                // No matching sessions returns null rather than an empty list.
                                if (dt == null || dt.Rows.Count == 0)
                                    return list;

                                string strids = string.Empty;
                                string[] keys = null;
                                foreach (DataRow item in dt.Rows)
                                {
                                    // Unlike GetAppraiseStatistics, every row's ids are collected
                                    // without a check against where; the where fragment has
                                    // already narrowed the selected sessions.
                                    strids = strids + item["operatorids"].ToString() + "|";
                                }
                                if (!string.IsNullOrEmpty(strids))
                                {
                                    // Text removal of RobotID, split on | and Distinct give the
                                    // unique fragments, including the empty one from the trailing
                                    // |.
                                    keys = strids.Replace(Config.RobotID, "").Split('|').Distinct().ToArray();
                                }

                                if (keys != null)
                                {
                                    list = new List<StatisticsReception>();
                                    // map1 holds the per-day window and is overwritten on each
                                    // day, while map keeps the full range used for id discovery.
                                    Dictionary<string, object> map1 = new Dictionary<string, object>();
                                    StatisticsReception model = null;
                                    List<StatisticsReceptionItem> sublist = null;
                                    // begin is truncated only after the id query, so ids come from
                                    // the exact range while the daily rows start at midnight.
                                    begin = new DateTime(begin.Year, begin.Month, begin.Day, 0, 0, 0);
                                    foreach (string item in keys)
                                    {


                                        if (item != "" && CheckData.Check_Int(item) > 0)
                                        {
                                            model = new StatisticsReception();
                                            model.operatorid = CheckData.Check_Long(item);
                                            // t restarts at begin for every operator, so each
                                            // operator's receptionlist covers the same sequence of
                                            // days.
                                            DateTime t = begin;
                                            sublist = new List<StatisticsReceptionItem>();
                                            string operatorwhere = string.Empty;
                                            if (receptionstatus == 1)
                                            {
                                                operatorwhere = " ('|' || operatorids) LIKE '%|" + item + "|%' ";
                                            }
                                            else if (receptionstatus == 2)
                                            {
                                                // For status 2 only sessions listing this id first
                                                // are counted, as in the appraisal method.
                                                operatorwhere = " operatorids LIKE '" + item + "|%' "; //转接后的排在前面
                                            }
                                            else if (receptionstatus == 3)
                                            {
                                                operatorwhere = " ('|' || operatorids) LIKE '%|" + item + "|%' ";
                                            }

                                            // Includes end's own day, as in the trend method; e.g.
                                            // begin on day 1 and end at 10:00 on day 2 give two
                                            // items per operator.
                                            for (; t <= end; t = t.AddDays(1))
                                            {
                                                map1["@begin"] = t;
                                                // The day window runs from midnight to 23:59:59 of
                                                // the same day.
                                                map1["@end"] = t.AddDays(1).AddSeconds(-1);
                                                StatisticsReceptionItem subitem = new StatisticsReceptionItem();
                                                sql = @"SELECT COUNT(1) FROM HSession WHERE buildtime BETWEEN @begin AND @end";
                                                sql += string.IsNullOrEmpty(operatorwhere) ? "" : " AND (" + operatorwhere + ")";
                                                // This query and the chatcount query below differ
                                                // only by a trailing space, so visitorcount and
                                                // chatcount always hold the same number.
                                                subitem.visitorcount = helper.ExecuteScalar<int>(sql, map1);

                                                //总接次
                                                sql = @"SELECT COUNT(1) FROM HSession WHERE buildtime BETWEEN @begin AND @end ";
                                                sql += string.IsNullOrEmpty(operatorwhere) ? "" : " AND (" + operatorwhere + ")";
                                                subitem.chatcount = helper.ExecuteScalar<int>(sql, map1);

                                                sql = @"SELECT SUM(msgcount) FROM HSession WHERE buildtime BETWEEN @begin AND @end ";
                                                sql += string.IsNullOrEmpty(operatorwhere) ? "" : " AND (" + operatorwhere + ")";
                                                // SUM yields NULL on a day with no matching
                                                // sessions, so the raw scalar is converted by
                                                // Check_Int.
                                                int chatmsgcount = CheckData.Check_Int(helper.ExecuteScalar(sql, map1));

                                                sql = @"SELECT SUM(autoreplycount) FROM HSession WHERE buildtime BETWEEN @begin AND @end ";
                                                sql += string.IsNullOrEmpty(operatorwhere) ? "" : " AND (" + operatorwhere + ")";
                                                int chatmsgautocount = CheckData.Check_Int(helper.ExecuteScalar(sql, map1));

                                                // The day's message count adds both sums, e.g. 40
                                                // messages and 6 auto replies give 46.
                                                subitem.msgcount = chatmsgcount + chatmsgautocount;

                                                // time uses the same yyyy-MM-dd text as the trend
                                                // method, so both results line up by day.
                                                subitem.time = t.ToString("yyyy-MM-dd");
                                                sublist.Add(subitem);
                                            }
                                            model.receptionlist = sublist;
                                            list.Add(model);
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // Any failure discards the whole list, including operators already
                                // finished.
                                list = null;
                                LogHelper.Log("StatisticReceptionByDay错误：" + ex.ToString());
                            }
                            connection.Close();
                        }
                    }

                }
                catch (Exception ex)
                {

                    LogHelper.Log("StatisticReceptionByDay错误：" + ex.ToString());
                }
            }
            finally
            {
                m_lock.ExitReadLock();
            }
            // Null means no connection string, no matching sessions, no usable ids or an error;
            // otherwise one entry per operator id.
            return list;
        }
    }
}
