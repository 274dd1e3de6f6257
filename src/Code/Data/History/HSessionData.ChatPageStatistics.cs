/*
 * Computes visitor and chat statistics from the SQLite tables hsession and chat for a caller-given
 * time window. Each method opens its own connection while holding m_lock in read mode, and
 * releases the lock in a finally block. Each method sets @begin and @end in a parameter
 * dictionary, appends the optional caller `where` text to every query, and fills a result object
 * from many scalar COUNT or SUM queries. GetChatPageStatisticsList breaks results down by sfrom
 * value, StatisticVConver by calendar day, and GetVConver gives totals for the whole window. An
 * exception thrown after the connection opens makes the method return null.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using WCClient.Code.Common;
using WCClient.Code.Models;
using System.Linq;

namespace WCClient.Code.Data.History
{
    public partial class HSessionData : BaseData
    {
        /// <summary>
        /// Builds one StatisticsItem per distinct sfrom value found in the window. It returns null
        /// when the connection string is empty, when no sessions match, or when a query throws, so
        /// callers must handle null and not just an empty list.
        /// </summary>
        public List<StatisticsItem> GetChatPageStatisticsList(DateTime begin, DateTime end, string where, string statustype)
        {
            List<StatisticsItem> list = null;
            if (string.IsNullOrEmpty(_ConnectionString))
            {
                LogHelper.Log("数据库为空");
                return list;
            }
            try
            {
                // Read mode is held across the whole query sequence, and the finally block below
                // releases it even when a query throws.
                m_lock.EnterReadLock();
                using (SQLiteConnection conn = new SQLiteConnection(_ConnectionString))
                {
                    using (SQLiteCommand comm = new SQLiteCommand())
                    {
                        conn.Open();
                        comm.Connection = conn;
                        SQLiteHelper access = new SQLiteHelper(comm);
                        try
                        {
                            // One parameter dictionary serves every query in this method: @begin
                            // and @end are set once here, and @sfrom is overwritten on each loop
                            // pass.
                            Dictionary<string, object> prams = new Dictionary<string, object>();
                            prams.Add("@begin", begin);
                            prams.Add("@end", end);

                            // A session counts only if it starts at or after begin and ends
                            // strictly before end. With a window of 00:00 to 24:00, a session from
                            // 23:50 to 00:10 the next day is left out.
                            string sql = "select sfrom from hsession where (btime>=@begin and etime<@end)";
                            // The `where` text is appended as raw SQL after an "and", so it must
                            // be a complete condition. In the joined queries below it sits beside
                            // the w and c aliases, so a column name present in both tables needs
                            // an alias prefix there.
                            sql += string.IsNullOrEmpty(where) ? "" : " and " + where + " ";
                            sql += " group by sfrom";
                            DataTable dt = access.Select(sql, prams);
                            // No sources in the window gives null rather than an empty list.
                            if (dt == null || dt.Rows.Count == 0) return list;
                            list = new List<StatisticsItem>();
                            string _sfrom = string.Empty;
                            foreach (DataRow drow in dt.Rows)
                            {
                                _sfrom = drow["sfrom"].ToString();
                                StatisticsItem item = new StatisticsItem();
                                item.source = _sfrom;
                                // The indexer is used instead of Add, so each later pass replaces
                                // the value and does not throw on a duplicate key.
                                prams["@sfrom"] = _sfrom;
                                // Every per-source query below compares sfrom_type with the
                                // current sfrom value and repeats the same time window and `where`
                                // text.
                                sql = "select count(0) from hsession where sfrom_type=@sfrom and (btime>=@begin and etime<@end)";
                                sql += string.IsNullOrEmpty(where) ? "" : " and " + where + " ";
                                item.visitorcount = access.ExecuteScalar<int>(sql, prams);
                                // A source with no matching sessions is skipped before any other
                                // query runs and is not added to the list.
                                if(item.visitorcount == 0) continue;
                                sql = "select sum(sum) from hsession where sfrom_type=@sfrom and (btime>=@begin and etime<@end)";
                                sql += string.IsNullOrEmpty(where) ? "" : " and " + where + " ";
                                item.visitcount = access.ExecuteScalar<int>(sql, prams);
                                sql = "select sum(pagecount) from hsession where sfrom_type=@sfrom and (btime>=@begin and etime<@end)";
                                sql += string.IsNullOrEmpty(where) ? "" : " and " + where + " ";
                                // This sum goes through CheckData.Check_Int on the untyped scalar
                                // instead of the generic ExecuteScalar<int> used for the other
                                // counts.
                                item.pagecount = CheckData.Check_Int(access.ExecuteScalar(sql, prams));
                                // Counts distinct IP addresses by counting the groups of the inner
                                // GROUP BY.
                                sql = "select count(0) from (select ipaddress from hsession where sfrom_type=@sfrom and (btime>=@begin and etime<@end)";
                                sql += string.IsNullOrEmpty(where) ? "" : " and " + where + " ";
                                sql += " group by ipaddress)";
                                item.ipcount = access.ExecuteScalar<int>(sql, prams);
                                if (item.pagecount > 0 && item.visitorcount > 0)
                                {
                                    // The page average is rounded up: 7 pages over 3 visitors
                                    // gives 2.33, stored as 3. It stays at its default when either
                                    // count is zero, which also avoids dividing by zero.
                                    item.avgpagecount = Math.Ceiling((double)item.pagecount / (double)item.visitorcount);
                                }
                                // jumpcount is the number of IP addresses with exactly one
                                // matching session in the window.
                                sql = "select count(0) from (select ipaddress,count(0) as sum from hsession where sfrom_type=@sfrom and (btime>=@begin and etime<@end)";
                                sql += string.IsNullOrEmpty(where) ? "" : " and " + where + " ";
                                sql += " group by ipaddress having (sum = 1))";
                                item.jumpcount = access.ExecuteScalar<int>(sql, prams);
                                if (item.jumpcount > 0 && item.visitcount > 0)
                                {
                                    // Rates are stored as strings with two decimals and a percent
                                    // sign, using the current culture's number format: 4 jumps
                                    // over 25 visits gives "16.00%". The denominator here is
                                    // visitcount, not visitorcount.
                                    item.jumprate = ((CheckData.Check_Double(item.jumpcount) / CheckData.Check_Double(item.visitcount)) * 100).ToString("N2") + "%";
                                }
                                // customcount is the number of distinct chat IP addresses among
                                // chat rows whose fid is the id of a matching session.
                                sql = "select count(0) from (select distinct ipaddress from chat where fid in (select id from hsession where sfrom_type=@sfrom and (btime>=@begin and etime<@end)";
                                sql += string.IsNullOrEmpty(where) ? "" : " and " + where + " ";
                                sql += "))";
                                item.customcount = access.ExecuteScalar<int>(sql, prams);
                                if (item.customcount > 0 && item.visitorcount > 0)
                                {
                                    item.customrate = ((CheckData.Check_Double(item.customcount) / CheckData.Check_Double(item.visitorcount)) * 100).ToString("N2") + "%";
                                }
                                // The LEFT JOIN yields one row per chat row, or one row for a
                                // session with no chat rows. So a session with 3 chat rows adds 3
                                // and a session with none adds 1.
                                sql = "select count(0) from hsession as w left join chat as c on w.id=c.fid where w.sfrom_type=@sfrom and (w.btime>=@begin and w.etime<@end)";
                                sql += string.IsNullOrEmpty(where) ? "" : " and " + where + " ";
                                item.chatcount = access.ExecuteScalar<int>(sql, prams);
                                if (item.chatcount > 0 && item.visitorcount > 0)
                                {
                                    item.chatrate = ((CheckData.Check_Double(item.chatcount) / CheckData.Check_Double(item.visitorcount)) * 100).ToString("N2") + "%";
                                }
                                // statustype works as a set of digit characters. Null or empty
                                // enables all three groups, and "13" enables groups 1 and 3. The
                                // test is a substring search, so any string containing "1" (for
                                // example "10") enables group 1.
                                if (statustype == "" || statustype == null || statustype.IndexOf("1") > -1)
                                {
                                    // invalidcount is the number of distinct Message values that
                                    // occur exactly once among the joined chat rows.
                                    sql = "select count(0) from (select Message,count(0) as sum from chat as c left join hsession as w on c.fid=w.id where w.sfrom_type=@sfrom and (w.btime>=@begin and w.etime<@end)";
                                    sql += string.IsNullOrEmpty(where) ? "" : " and " + where + " ";
                                    sql += " group by Message having sum=1)";
                                    item.invalidcount = access.ExecuteScalar<int>(sql, prams);

                                    // generalcount counts every chat row joined to a matching
                                    // session; the outer count(0) over the subquery equals the
                                    // subquery's row count.
                                    sql = "select count(0) from (select fid from chat as c left join hsession as w on c.fid=w.id where w.sfrom_type=@sfrom and (w.btime>=@begin and w.etime<@end)";
                                    sql += string.IsNullOrEmpty(where) ? "" : " and " + where + " ";
                                    sql += ")";
                                    item.generalcount = access.ExecuteScalar<int>(sql, prams);

                                    // goodcount is the number of fid values with exactly two chat
                                    // rows whose Message contains the fixed text in the LIKE
                                    // pattern.
                                    sql = "select count(0) from (select fid,count(0) as sum from chat as c left join hsession as w on c.fid=w.id where Message like '%咨询%' and w.sfrom_type=@sfrom and (w.btime>=@begin and w.etime<@end)";
                                    sql += string.IsNullOrEmpty(where) ? "" : " and " + where + " ";
                                    sql += " group by fid having sum=2)";
                                    item.goodcount = access.ExecuteScalar<int>(sql, prams);

                                    // bestcount is the same kind of count with a different fixed
                                    // pattern, but requires exactly one matching row per fid.
                                    sql = "select count(0) from (select fid,count(0) as sum from chat as c left join hsession as w on c.fid=w.id where Message like '%再见%' and w.sfrom_type=@sfrom and (w.btime>=@begin and w.etime<@end)";
                                    sql += string.IsNullOrEmpty(where) ? "" : " and " + where + " ";
                                    sql += " group by fid having sum=1)";
                                    item.bestcount = access.ExecuteScalar<int>(sql, prams);
                                }
                                if (statustype == "" || statustype == null || statustype.IndexOf("2") > -1)
                                {
                                    // vcount counts chat rows with Status 0 and ocount those with
                                    // Status 1. msgcount is their sum, so rows with any other
                                    // Status value are not included in it.
                                    sql = "select count(0) from chat as c left join hsession as w on c.fid=w.id where c.Status=0 and w.sfrom_type=@sfrom and (w.btime>=@begin and w.etime<@end)";
                                    sql += string.IsNullOrEmpty(where) ? "" : " and " + where + " ";
                                    item.vcount = CheckData.Check_Int(access.ExecuteScalar(sql, prams));
                                    sql = "select count(0) from chat as c left join hsession as w on c.fid=w.id where c.Status=1 and w.sfrom_type=@sfrom and (w.btime>=@begin and w.etime<@end)";
                                    sql += string.IsNullOrEmpty(where) ? "" : " and " + where + " ";
                                    item.ocount = CheckData.Check_Int(access.ExecuteScalar(sql, prams));
                                    item.msgcount = item.vcount + item.ocount;
                                }
                                if (statustype == "" || statustype == null || statustype.IndexOf("3") > -1)
                                {
                                    // scorecount counts every chat row with statistics above 0,
                                    // including values above 3. The breakdown below runs only when
                                    // both scorecount and chatcount are positive, so the division
                                    // cannot be by zero.
                                    sql = "select count(0) from chat as c left join hsession as w on c.fid=w.id where c.statistics>0 and w.sfrom_type=@sfrom and (w.btime>=@begin and w.etime<@end)";
                                    sql += string.IsNullOrEmpty(where) ? "" : " and " + where + " ";
                                    item.scorecount = access.ExecuteScalar<int>(sql, prams);
                                    if (item.scorecount > 0 && item.chatcount > 0)
                                    {
                                        sql = "select count(0) from chat as c left join hsession as w on c.fid=w.id where c.statistics=3 and w.sfrom_type=@sfrom and (w.btime>=@begin and w.etime<@end)";
                                        sql += string.IsNullOrEmpty(where) ? "" : " and " + where + " ";
                                        item.scoregood = access.ExecuteScalar<int>(sql, prams);
                                        sql = "select count(0) from chat as c left join hsession as w on c.fid=w.id where c.statistics=2 and w.sfrom_type=@sfrom and (w.btime>=@begin and w.etime<@end)";
                                        sql += string.IsNullOrEmpty(where) ? "" : " and " + where + " ";
                                        item.scoregeneral = access.ExecuteScalar<int>(sql, prams);
                                        sql = "select count(0) from chat as c left join hsession as w on c.fid=w.id where c.statistics=1 and w.sfrom_type=@sfrom and (w.btime>=@begin and w.etime<@end)";
                                        sql += string.IsNullOrEmpty(where) ? "" : " and " + where + " ";
                                        item.scorebad = access.ExecuteScalar<int>(sql, prams);
                                        // scorerate counts only statistics values 1 to 3 and
                                        // divides them by chatcount, not by scorecount. 3 good, 1
                                        // general and 1 bad over 20 chat rows gives "25.00%".
                                        item.scorerate = ((CheckData.Check_Double(item.scoregood + item.scoregeneral + item.scorebad) / CheckData.Check_Double(item.chatcount)) * 100).ToString("N2") + "%";
                                    }
                                }
                                list.Add(item);
                            }
                        }
                        catch (Exception ex)
                        {
                            // Items already built are thrown away, so a failure partway through
                            // returns null and never a partial list. conn.Close below still runs.
                            list = null;
                            LogHelper.Log("获取聊天回话数据统计时：" + ex.ToString());
                        }
                        conn.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                // Reached when opening the connection fails. The list is still null from its
                // initialisation, so null is returned.
                LogHelper.Log("获取聊天回话数据统计时：" + ex.ToString());
            }
            finally
            {
                m_lock.ExitReadLock();
            }
            return list;
        }
        /// <summary>
        /// Returns one StatisticsVConverItem per calendar day from begin's date through end, keyed
        /// by the day as yyyyMMdd. It returns null on an empty connection string or on any query
        /// failure.
        /// </summary>
        public Dictionary<string, StatisticsVConverItem> StatisticVConver(DateTime begin, DateTime end, string where = "")
        {
            Dictionary<string, StatisticsVConverItem> dic = null;
            if (string.IsNullOrEmpty(_ConnectionString))
            {
                LogHelper.Log("数据库为空");
                return dic;
            }
            try
            {
                m_lock.EnterReadLock();
                using (SQLiteConnection conn = new SQLiteConnection(_ConnectionString))
                {
                    using (SQLiteCommand comm = new SQLiteCommand())
                    {
                        conn.Open();
                        comm.Connection = conn;
                        SQLiteHelper access = new SQLiteHelper(comm);
                        try
                        {
                            Dictionary<string, object> prams = new Dictionary<string, object>();
                            dic = new Dictionary<string, StatisticsVConverItem>();
                            string sql = string.Empty;
                            // Only begin is moved back to midnight; end is used as given. With
                            // begin at 15:00 on day 1 and end at 00:00 on day 3, the loop covers
                            // days 1, 2 and 3, because day 3's midnight is not later than end.
                            begin = new DateTime(begin.Year, begin.Month, begin.Day, 0, 0, 0);
                            while (begin <= end)
                            {
                                prams["@begin"] = begin;
                                // Each day's window ends one second before the next midnight.
                                // Combined with the strict etime<@end test, a session ending in
                                // that day's last second or later is not counted for the day.
                                prams["@end"] = begin.AddDays(1).AddSeconds(-1);
                                StatisticsVConverItem item = new StatisticsVConverItem();
                                sql = "select count(0) from hsession where (btime>=@begin and etime<@end)";
                                sql += string.IsNullOrEmpty(where) ? "" : " and " + where + " ";
                                item.visitorcount = access.ExecuteScalar<int>(sql, prams);
                                // validcustom counts the day's sessions whose has column equals 1.
                                sql = "select count(0) from hsession where has=1 and (btime>=@begin and etime<@end)";
                                sql += string.IsNullOrEmpty(where) ? "" : " and " + where + " ";
                                item.validcustom = access.ExecuteScalar<int>(sql, prams);
                                // newdialogue counts sessions in the window with no earlier
                                // session, anywhere in the table, from the same ipaddress that
                                // meets both through conditions. The olddialogue query below uses
                                // EXISTS with the same subquery instead of NOT EXISTS.
                                sql = "select count(0) from hsession as w where not exists (select 1 from hsession as a where a.btime<w.btime and a.ipaddress=w.ipaddress and w.through<>a.through and a.through<>w.from_through) and (w.btime>=@begin and w.etime<@end)";
                                sql += string.IsNullOrEmpty(where) ? "" : " and " + where + " ";
                                item.newdialogue = access.ExecuteScalar<int>(sql, prams);
                                sql = "select count(0) from hsession as w where (w.btime>=@begin and w.etime<@end) and exists (select 1 from hsession as a where a.btime<w.btime and a.ipaddress=w.ipaddress and w.through<>a.through and a.through<>w.from_through)";
                                sql += string.IsNullOrEmpty(where) ? "" : " and " + where + " ";
                                item.olddialogue = access.ExecuteScalar<int>(sql, prams);
                                if (item.olddialogue > 0 && item.visitorcount > 0)
                                {
                                    // Same percentage format as above: 3 returning sessions out of
                                    // 40 visitors gives "7.50%". The value stays unset when either
                                    // count is zero.
                                    item.olddialoguechat = ((CheckData.Check_Double(item.olddialogue) / CheckData.Check_Double(item.visitorcount)) * 100).ToString("N2") + "%";
                                }
                                item.time = begin.ToString("yyyyMMdd");
                                // Keys cannot collide, because begin advances exactly one day per
                                // pass and the format keeps year, month and day.
                                dic.Add(begin.ToString("yyyyMMdd"), item);
                                begin = begin.AddDays(1);
                            }
                        }
                        catch (Exception ex)
                        {
                            // Any failure on any day discards every day already computed and
                            // returns null.
                            dic = null;
                            LogHelper.Log("获取聊天回话-访客客户转化测试统计时：" + ex.ToString());
                        }
                        conn.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("获取聊天回话-访客客户转化测试统计时：" + ex.ToString());
            }
            finally
            {
                m_lock.ExitReadLock();
            }
            return dic;
        }

        /// <summary>
        /// Computes the same visitor, new, returning and has=1 counts as StatisticVConver, but once
        /// for the whole begin to end window with no day split and no adjustment of either bound.
        /// It returns null on an empty connection string or on failure.
        /// </summary>
        public VConverItem GetVConver(DateTime begin, DateTime end, string where = "")
        {
            VConverItem item = null;
            if (string.IsNullOrEmpty(_ConnectionString))
            {
                LogHelper.Log("数据库为空");
                return item;
            }
            try
            {
                m_lock.EnterReadLock();
                using (SQLiteConnection conn = new SQLiteConnection(_ConnectionString))
                {
                    using (SQLiteCommand comm = new SQLiteCommand())
                    {
                        conn.Open();
                        comm.Connection = conn;
                        SQLiteHelper access = new SQLiteHelper(comm);
                        try
                        {
                            Dictionary<string, object> prams = new Dictionary<string, object>();
                            
                            string sql;
                            item = new VConverItem();
                            
                            prams["@begin"] = begin;
                            prams["@end"] = end;
                            sql = "select count(0) from hsession where (btime>=@begin and etime<@end)";
                            sql += string.IsNullOrEmpty(where) ? "" : " and " + where + " ";
                            item.visitorcount = access.ExecuteScalar<int>(sql, prams);
                            sql = "select count(0) from hsession as w where not exists (select 1 from hsession as a where a.btime<w.btime and a.ipaddress=w.ipaddress and w.through<>a.through and a.through<>w.from_through) and (w.btime>=@begin and w.etime<@end)";
                            sql += string.IsNullOrEmpty(where) ? "" : " and " + where + " ";
                            item.newdialogue = access.ExecuteScalar<int>(sql, prams);
                            sql = "select count(0) from hsession as w where (w.btime>=@begin and w.etime<@end) and exists (select 1 from hsession as a where a.btime<w.btime and a.ipaddress=w.ipaddress and w.through<>a.through and a.through<>w.from_through)";
                            sql += string.IsNullOrEmpty(where) ? "" : " and " + where + " ";
                            item.olddialogue = access.ExecuteScalar<int>(sql, prams);

                            sql = "select count(0) from hsession where has=1 and (btime>=@begin and etime<@end)";
                            sql += string.IsNullOrEmpty(where) ? "" : " and " + where + " ";
                            item.validcustom = access.ExecuteScalar<int>(sql, prams);
                            // validolddialoguechat is a plain sum, so a session that both has
                            // has=1 and counts as returning is counted twice.
                            item.validolddialoguechat = item.validcustom + item.olddialogue;
                        }
                        catch (Exception ex)
                        {
                            // A failure discards the partly filled item, so callers get null
                            // rather than partial counts.
                            item = null;
                            LogHelper.Log("获取聊天回话-访客客户转化测试统计时：" + ex.ToString());
                        }
                        conn.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                // Reached when opening the connection fails, in which case item is still null.
                LogHelper.Log("获取聊天回话-访客客户转化测试统计时：" + ex.ToString());
            }
            finally
            {
                m_lock.ExitReadLock();
            }
            return item;
        }
    }
}
