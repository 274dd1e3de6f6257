/*
 * Computes session and message statistics from the SQLite history database for reporting. The two
 * conversation methods walk from a truncated start time to end in steps of one day or one hour.
 * For each step they run four count or average queries and emit one StatisticConversation.
 * StatisticMessage works the same way per day, over the viewmessage and operatormessage tables.
 * StatisticEvaluate counts sessions per rating category over the whole range, plus an unrated
 * bucket. Each method holds a read lock on the shared m_lock for its whole run, opens its own
 * connection from _ConnectionString, appends the optional where text to most of its queries, and
 * returns null when the connection string is empty or a query throws.
 */
using System;
using System.Data.SQLite;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;


using WCClient.Code.Common;
using WCClient.Code.Models;


using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace WCClient.Code.Data.History
{
    /// <summary>
    /// 历史会话数据接口实现类
    /// </summary>
    public partial class HSessionData : BaseData
    {
        /// <summary>
        /// 按天查询对话数
        /// </summary>
        /// <param name="begin">开始时间</param>
        /// <param name="end">结束时间</param>
        /// <returns>对话数量</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<StatisticConversation> StatisticConversationByDay(DateTime begin, DateTime end, string where = "")
        {
            // Stays null on every failure path, so callers must treat null as no result rather
            // than as an empty report.
            List<StatisticConversation> list = null;
            if (string.IsNullOrEmpty(_ConnectionString))
            {
                LogHelper.Log("[History.HSessionData.StatisticConversation] 数据库连接字符串为空");
                // Returns before the lock is taken, so the finally block that exits the read lock
                // never runs for this case.
                return list;
            }
            try
            {
                // Held across the whole loop of queries, so anything taking the write side of
                // m_lock waits until all steps are read; it is released in the finally below.
                m_lock.EnterReadLock();
                using (SQLiteConnection conn = new SQLiteConnection(_ConnectionString))
                {
                    using (SQLiteCommand command = new SQLiteCommand())
                    {
                        conn.Open();
                        command.Connection = conn;
                        // Every query in the loop goes through this one helper bound to the open
                        // command.
                        SQLiteHelper helper = new SQLiteHelper(command);
                        try
                        {
                            string sql = string.Empty;
                            // Parameter dictionary shared by every query in the loop; its two keys
                            // are overwritten with the indexer each step, since Add would throw on
                            // the second pass.
                            Dictionary<string, object> dic = new Dictionary<string, object>();

                            //时间整理
                            begin = new DateTime(begin.Year, begin.Month, begin.Day, 0, 0, 0);

                            // begin was truncated to midnight just above, so each step covers a
                            // whole calendar day; for example a begin of 14:35 becomes 00:00 of
                            // that day.
                            DateTime temDT = begin;
                            list = new List<StatisticConversation>();
                            // end is not truncated: if end is 10:00 on the last day, that day's
                            // 00:00 still satisfies the test and the day is reported in full up to
                            // 23:59:59. If end is before the truncated begin, the loop never runs
                            // and an empty list is returned.
                            while (temDT <= end)
                            {
                                //时间
                                dic["@begin"] = temDT;
                                // Inclusive window from 00:00:00 to 23:59:59; stepping one second
                                // back keeps the next midnight out, so a session beginning exactly
                                // at midnight is counted only in its own day.
                                dic["@end"] = temDT.AddDays(1).AddSeconds(-1);
                               

                                //本次查看数据
                                StatisticConversation stc = new StatisticConversation();
                                //总会话量 
                                sql = "select count(*) from session where status>0 and begin>=@begin and begin<=@end";
                                // The optional where text is appended as written after " and ", so
                                // it must be a complete condition on session columns; the same
                                // suffix follows each of the four queries.
                                sql += string.IsNullOrEmpty(where) ? "" : " and " + where + " ";
                                // The total counts status above 0, while the valid and invalid
                                // counts below use the sets 2–4 and 0–1, so the three figures come
                                // from different status sets.
                                stc.vcount = helper.ExecuteScalar<int>(sql, dic);
                                //有效会话量
                                sql = "select count(*) from session where status in(2,3,4) and begin>=@begin and begin<=@end";
                                sql += string.IsNullOrEmpty(where) ? "" : " and " + where + " ";
                                stc.validchat = helper.ExecuteScalar<int>(sql, dic);
                                //无效会话量
                                sql = "select count(*) from session where status in(0,1) and begin>=@begin and begin<=@end";
                                sql += string.IsNullOrEmpty(where) ? "" : " and " + where + " ";
                                stc.invalidcount = helper.ExecuteScalar<int>(sql, dic);
                                //平均接入时长
                                sql = "select avg(operatoridspan) from session where status in(2,3,4) and begin>=@begin and begin<=@end";
                                sql += string.IsNullOrEmpty(where) ? "" : " and " + where + " ";
                                // avg returns NULL when no valid session falls in the window, so
                                // the raw scalar goes through CheckData.Check_Int instead of the
                                // typed ExecuteScalar<int> used for the counts.
                                stc.avgspan = CheckData.Check_Int(helper.ExecuteScalar(sql, dic));

                                // The label is the step's date only, in yyyy-MM-dd form, matching
                                // the day-sized window.
                                stc.time = temDT.ToString("yyyy-MM-dd");


                                //添加本次查询
                                list.Add(stc);

                                //循环
                                temDT = temDT.AddDays(1);
                            }

                        }
                        catch (Exception ex)
                        {
                            // Discards any days already added, so a failure on one step yields
                            // null rather than a partial list.
                            list = null;
                            LogHelper.Log("[History.HSessionData.StatisticConversation] 查询数据错误:" + ex.ToString());
                        }

                        conn.Close();
                    }

                }

            }
            catch (Exception ex)
            {
                // Reached when opening the connection or setting up the command throws; list is
                // still null then.
                LogHelper.Log("[History.HSessionData.StatisticConversation] 查询数据错误:" + ex.ToString());
            }
            finally
            {
                // Runs on every path after the lock attempt, including after the inner catch has
                // cleared the list.
                m_lock.ExitReadLock();
            }
            return list;
        }

        /// <summary>
        /// 按小时查询对话数
        /// </summary>
        /// <param name="begin">开始时间</param>
        /// <param name="end">结束时间</param>
        /// <returns>对话数量</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<StatisticConversation> StatisticConversationByHour(DateTime begin, DateTime end, string where = "")
        {
            List<StatisticConversation> list = null;
            if (string.IsNullOrEmpty(_ConnectionString))
            {
                LogHelper.Log("[History.HSessionData.StatisticConversation] 数据库连接字符串为空");
                return list;
            }
            try
            {
                m_lock.EnterReadLock();
                using (SQLiteConnection conn = new SQLiteConnection(_ConnectionString))
                {
                    using (SQLiteCommand command = new SQLiteCommand())
                    {
                        conn.Open();
                        command.Connection = conn;
                        SQLiteHelper helper = new SQLiteHelper(command);
                        try
                        {
                            string sql = string.Empty;
                            Dictionary<string, object> dic = new Dictionary<string, object>();

                            //时间整理,这里是按小时算
                            begin = new DateTime(begin.Year,begin.Month,begin.Day,begin.Hour,0,0);

                            // begin was cut to the start of its hour, so for a begin of 14:35 the
                            // first window is 14:00:00 to 14:59:59.
                            DateTime temDT = begin;
                            list = new List<StatisticConversation>();
                            // Steps one hour at a time, so a range spanning a full day yields 24
                            // entries, each costing four queries.
                            while (temDT <= end)
                            {
                                //时间
                                dic["@begin"] = temDT;
                                // The same inclusive, one-second-short window as the daily method,
                                // here one hour wide.
                                dic["@end"] = temDT.AddHours(1).AddSeconds(-1);


                                //本次查看数据
                                StatisticConversation stc = new StatisticConversation();
                                //总会话量 
                                sql = "select count(*) from session where status>0 and begin>=@begin and begin<=@end";
                                sql += string.IsNullOrEmpty(where) ? "" : " and " + where + " ";
                                stc.vcount = helper.ExecuteScalar<int>(sql, dic);
                                //有效会话量
                                sql = "select count(*) from session where status in(2,3,4) and begin>=@begin and begin<=@end";
                                sql += string.IsNullOrEmpty(where) ? "" : " and " + where + " ";
                                stc.validchat = helper.ExecuteScalar<int>(sql, dic);
                                //无效会话量
                                sql = "select count(*) from session where status in(0,1) and begin>=@begin and begin<=@end";
                                sql += string.IsNullOrEmpty(where) ? "" : " and " + where + " ";
                                stc.invalidcount = helper.ExecuteScalar<int>(sql, dic);
                                //平均接入时长
                                sql = "select avg(operatoridspan) from session where status in(2,3,4) and begin>=@begin and begin<=@end";
                                sql += string.IsNullOrEmpty(where) ? "" : " and " + where + " ";
                                // As in the daily method, the average may be NULL for an hour with
                                // no valid session, so it goes through Check_Int.
                                stc.avgspan = CheckData.Check_Int(helper.ExecuteScalar(sql, dic));

                                // Joins the date, the two-digit 24-hour value and the 时 suffix;
                                // for example, a step at 14:00 ends in " 14时".
                                stc.time = temDT.ToString("yyyy-MM-dd") + " " + temDT.ToString("HH") + "时";


                                //添加本次查询
                                list.Add(stc);

                                //循环
                                temDT = temDT.AddHours(1);
                            }

                        }
                        catch (Exception ex)
                        {
                            // As in the daily method, one failing hour discards the whole list.
                            list = null;
                            LogHelper.Log("[History.HSessionData.StatisticConversation] 查询数据错误:" + ex.ToString());
                        }

                        conn.Close();
                    }

                }

            }
            catch (Exception ex)
            {
                LogHelper.Log("[History.HSessionData.StatisticConversation] 查询数据错误:" + ex.ToString());
            }
            finally
            {
                m_lock.ExitReadLock();
            }
            return list;
        }

        /// <summary>
        /// 统计客服后评价信息
        /// </summary>
        /// <param name="begin">开始时间</param>
        /// <param name="end">结束时间</param>
        /// <param name="evaluatetypes">评价分类</param>
        /// <param name="where">附加查询条件</param>
        /// <returns>各评价分类的数量</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<StatisticEvaluate> StatisticEvaluate(DateTime begin, DateTime end,List<DictionaryItem> evaluatetypes, string where = "")
        {
            List<StatisticEvaluate> list = null;
            // A null or empty category list returns null without logging or touching the database,
            // so callers cannot tell this apart from a failure.
            if (evaluatetypes == null || evaluatetypes.Count == 0)
                return list;

            if (string.IsNullOrEmpty(_ConnectionString))
            {
                LogHelper.Log("[History.HSessionData.StatisticEvaluate] 数据库连接字符串为空");
                return list;
            }
            try
            {
                m_lock.EnterReadLock();
                using (SQLiteConnection conn = new SQLiteConnection(_ConnectionString))
                {
                    using (SQLiteCommand command = new SQLiteCommand())
                    {
                        conn.Open();
                        command.Connection = conn;
                        SQLiteHelper helper = new SQLiteHelper(command);
                        try
                        {
                            Dictionary<string, object> dic = new Dictionary<string, object>();
                            // Unlike the other methods, begin and end are used exactly as given,
                            // with no truncation, forming one window over the whole range.
                            dic.Add("@begin", begin);
                            dic.Add("@end",end);
                            string sql=string.Empty;
                            list = new List<StatisticEvaluate>();

                            StatisticEvaluate stc=null;
                            int temCount=0;
                            //各分类
                            foreach (DictionaryItem item in evaluatetypes)
                            {
                                stc=new StatisticEvaluate();
                                // One query per category; dictid is placed into the SQL text while
                                // the time bounds stay parameters, and only sessions with
                                // evaluator above 0 are counted.
                                sql = "select count(*) from session where evaluator>0 and evaluatetype=" + item.dictid.ToString() + " and begin>=@begin and begin<=@end";
                                sql += string.IsNullOrEmpty(where) ? "" : " and " + where + " ";
                                // The count goes through Check_Int, and evaluateid below is
                                // likewise converted from dictid through Check_Int.
                                temCount=CheckData.Check_Int(helper.ExecuteScalar(sql, dic));

                                stc.msgcount=temCount;
                                stc.evaluateid = CheckData.Check_Int(item.dictid);
                                stc.name = item.name;

                                // Entries keep the order of evaluatetypes, with the unrated entry
                                // appended after them.
                                list.Add(stc);
                                
                            }

                            //无评价
                            stc=new StatisticEvaluate();
                            // The unrated bucket matches evaluator 0 or NULL, applies no status or
                            // evaluatetype filter, and is stored with evaluateid 0.
                            sql = "select count(*) from session where (evaluator=0 or evaluator is null) and begin>=@begin and begin<=@end";
                            sql += string.IsNullOrEmpty(where) ? "" : " and " + where + " ";
                            temCount=CheckData.Check_Int(helper.ExecuteScalar(sql, dic));

                            stc.msgcount=temCount;
                            stc.evaluateid = 0;
                            stc.name = "未评价";

                            list.Add(stc);
                        }
                        catch (Exception ex)
                        {
                            // Clearing here means no partial category list reaches the caller.
                            list = null;
                            LogHelper.Log("[History.HSessionData.StatisticEvaluate] 查询数据错误:" + ex.ToString());
                        }

                        conn.Close();
                    }

                }

            }
            catch (Exception ex)
            {
                LogHelper.Log("[History.HSessionData.StatisticEvaluate] 查询数据错误:" + ex.ToString());
            }
            finally
            {
                m_lock.ExitReadLock();
            }
            return list;
        }


        /// <summary>
        /// 查询详细消息统计
        /// </summary>
        /// <param name="begin">开始时间</param>
        /// <param name="end">结束时间</param>
        /// <param name="where">附加查询条件</param>
        /// <returns>数量字典</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Dictionary<string, StatisticsMessageItem> StatisticMessage(DateTime begin,DateTime end, string where = "")
        {
            // Stays null when the connection string is empty or any query fails, as in the other
            // methods.
            Dictionary<string, StatisticsMessageItem> dic = null;
            if (string.IsNullOrEmpty(_ConnectionString))
            {
                LogHelper.Log("[History.HSessionData.StatisticMessage] 数据库连接字符串为空");
                return dic;
            }
            try
            {
                m_lock.EnterReadLock();
                using (SQLiteConnection conn = new SQLiteConnection(_ConnectionString))
                {
                    using (SQLiteCommand command = new SQLiteCommand())
                    {
                        conn.Open();
                        command.Connection = conn;
                        SQLiteHelper helper = new SQLiteHelper(command);
                        try
                        {
                            Dictionary<string, object> tmp = new Dictionary<string, object>();
                            // Keyed by the yyyy-MM-dd label of each day; keys stay unique because
                            // begin advances one day per pass, so Add never meets a duplicate.
                            dic = new Dictionary<string, StatisticsMessageItem>();
                            string sql = string.Empty;
                            // The begin parameter itself is truncated to midnight and then reused
                            // as the loop cursor.
                            begin = new DateTime(begin.Year, begin.Month, begin.Day, 0, 0, 0);
                            // As in the daily conversation method, the last day is included whole
                            // when end falls partway through it.
                            while (begin <= end)
                            {
                                tmp["@begin"] = begin;
                                tmp["@end"] = begin.AddDays(1).AddSeconds(-1);
                                StatisticsMessageItem temStatisticsData = new StatisticsMessageItem();
                                //总有效会话数
                                sql = "select count(*) from session where status in(2,3,4) and begin>=@begin and begin<=@end";
                                // This valid-session count gets no where suffix, so where narrows
                                // only the two message counts below, while the averages still
                                // divide by all valid sessions of the day.
                                temStatisticsData.validchat = helper.ExecuteScalar<int>(sql, tmp);
                                //客户消息量
                                sql = @"select count(*) from viewmessage where begin>=@begin and begin<=@end";
                                sql += string.IsNullOrEmpty(where) ? "" : " and " + where + " ";
                                // Customer messages from viewmessage, filtered by the same window
                                // and where text as the operator count below.
                                temStatisticsData.vcount = CheckData.Check_Int(helper.ExecuteScalar(sql, tmp));
                                //客服消息量
                                sql = @"select count(*) from operatormessage where begin>=@begin and begin<=@end";
                                sql += string.IsNullOrEmpty(where) ? "" : " and " + where + " ";
                                temStatisticsData.ocount = CheckData.Check_Int(helper.ExecuteScalar(sql, tmp));
                                //总消息量
                                temStatisticsData.msgcount = temStatisticsData.vcount + temStatisticsData.ocount;
                                //平均每次会话消息量 = 总消息量  / 总有效会话数 向上取整 
                                if (temStatisticsData.msgcount > 0 && temStatisticsData.validchat > 0)
                                {
                                    // Rounded up; for example, 7 messages over 3 valid sessions
                                    // gives 7/3 ≈ 2.33 and stores 3. The guard leaves the field
                                    // unset when either side is 0, which avoids an infinite or NaN
                                    // result.
                                    temStatisticsData.avgmsgcount = Math.Ceiling((double)temStatisticsData.msgcount / (double)temStatisticsData.validchat);
                                }
                                //平均每次会话客户发送消息数 = 客户发送消息总数 / 总有效会话数 向上取整 
                                if (temStatisticsData.vcount > 0 && temStatisticsData.validchat > 0)
                                {
                                    // Same rounding-up rule, using only customer messages; 4
                                    // messages over 3 valid sessions stores 2.
                                    temStatisticsData.avgcustomcount = Math.Ceiling((double)temStatisticsData.vcount / (double)temStatisticsData.validchat);
                                }
                                //客服平均每次会话发送消息数 = 客服发送消息总数  / 总有效会话数  向上取整
                                if (temStatisticsData.ocount > 0 && temStatisticsData.validchat > 0)
                                {
                                    // Same rounding-up rule, using only operator messages.
                                    temStatisticsData.avgoperatoridcount = Math.Ceiling((double)temStatisticsData.ocount / (double)temStatisticsData.validchat);
                                }
                           

                                //添加结果
                                temStatisticsData.time = begin.ToString("yyyy-MM-dd");
                                // The key and the item's time field share the same day label.
                                dic.Add(begin.ToString("yyyy-MM-dd"), temStatisticsData);
                                //修改开始时间，继续以天为单位计算
                                begin = begin.AddDays(1);
                            }
                        }
                        catch (Exception ex)
                        {
                            // One failing day discards every day already collected, so the caller
                            // gets null rather than a partial dictionary.
                            dic = null;
                            LogHelper.Log("[History.HSessionData.StatisticMessage] " + ex.ToString());
                        }
                        conn.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("[History.HSessionData.StatisticMessage] " + ex.ToString());
            }
            finally
            {
                m_lock.ExitReadLock();
            }
            return dic;
          
        }
    }
}
