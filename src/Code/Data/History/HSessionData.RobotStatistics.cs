/*
 * Builds report statistics from the SQLite history database: hourly reception counts per operator,
 * whole-range and per-day robot figures, and per-day or per-hour robot visitor counts. Each public
 * method uses the same frame. It returns null when _ConnectionString is empty, takes m_lock's read
 * lock, opens a fresh SQLiteConnection, wraps the command in SQLiteHelper, and runs parameterized
 * queries with @begtime/@endtime bound once per time bucket. Each method builds its buckets by
 * truncating begin to the hour or day and stepping forward. Each bucket ends one second before the
 * next one starts, so the inclusive BETWEEN never counts a boundary row twice. An exception during
 * the queries is logged and gives a null result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SQLite;
using System.Data;
using WCClient.Code.Models;
using WCClient.Code.Common;

namespace WCClient.Code.Data.History {
    /// <summary>
    /// 历史会话 DAL 层
    /// </summary>
    public partial class HSessionData : BaseData {
        /// <summary>
        /// 按统计报表页面 各个客服接待量统计接口（按小时）
        /// </summary>
        public List<StatisticsReception> StatisticReceptionlByHour(DateTime begin, DateTime end, int receptionstatus, string where = "") {
            // Stays null unless at least one operator id survives the filtering below, so callers
            // must handle a null result as well as an empty one.
            List<StatisticsReception> list = null;
            // This check runs before the lock is taken, so this early return needs no
            // ExitReadLock.
            if (string.IsNullOrEmpty(_ConnectionString)) {
                LogHelper.Log("aaaa查询_ConnectionString未初始化，请重新登录刷新");
                return list;
            }
            try {
                // The read lock lets these report queries run alongside other readers. The finally
                // block below releases it on every path that got past this point, including the
                // early return inside the inner try.
                m_lock.EnterReadLock();
                using (SQLiteConnection conn = new SQLiteConnection(_ConnectionString)) {
                    using (SQLiteCommand cmd = new SQLiteCommand()) {
                        conn.Open();
                        cmd.Connection = conn;
                        SQLiteHelper his_dll = new SQLiteHelper(cmd);
                        try {
                            Dictionary<string, object> pmtDict = new Dictionary<string, object>();
                            pmtDict.Add("begtime", begin);
                            pmtDict.Add("endtime", end);

                            string strSql = string.Empty;
                            // Picks the source of candidate operator ids. ALL and ALLENDED read
                            // every tb_custom row in the range, while RECEPTIONED reads only
                            // tb_customqueue rows with type=1. Any other status value leaves
                            // strSql empty.
                            if (receptionstatus == (int)ReceptionStatusEnum.ALL || receptionstatus == (int)ReceptionStatusEnum.ALLENDED) {
                                strSql = @"select a.fromid from tb_custom as a 
                                                            where  stoptime between @begtime and @endtime";//带入参数
                                strSql += string.IsNullOrEmpty(where) ? "" : " and " + where + " ";

                            } else if (receptionstatus == (int)ReceptionStatusEnum.RECEPTIONED) {
                                strSql = @"select a.fromid from tb_customqueue as a where a.type=1 and stoptime between @begtime and @endtime ";//带入参数
                                strSql += string.IsNullOrEmpty(where) ? "" : " and " + where + " ";
                            }
                            DataTable dt = his_dll.Select(strSql, pmtDict);
                            // If no rows are found, the method returns null here. The finally
                            // block still releases the lock and the using blocks close the
                            // connection.
                            if (dt == null || dt.Rows.Count == 0) {
                                return list;
                            }
                            string fromids = string.Empty;
                            string[] arrfromids = null;

                            foreach (DataRow dr in dt.Rows) {
                                // Every fromid gets a trailing '|', so splitting the joined string
                                // always yields one empty final element, which the check below
                                // skips.
                                fromids += dr["fromid"].ToString() + "|";
                            }
                            if (!string.IsNullOrEmpty(fromids)) {
                                // Removes the robot's id text from the joined string, so the
                                // robot's entries become empty strings that the non-empty check
                                // skips. Distinct then keeps each remaining id once. For example,
                                // "12|R|12|7|" (with R as the robot id) becomes {"12", "", "7"}.
                                arrfromids = fromids.Replace(Config.RobotID, "").Split('|').Distinct().ToArray();
                            }
                            if (arrfromids != null) {
                                list = new List<StatisticsReception>();
                                Dictionary<string, object> pmtDict2 = new Dictionary<string, object>();
                                StatisticsReception rModel = null;
                                List<StatisticsReceptionItem> listModel = null;
                                // Truncates begin to the start of its hour so each bucket lines up
                                // on whole hours. For example, 09:37:15 becomes 09:00:00.
                                begin = new DateTime(begin.Year, begin.Month, begin.Day, begin.Hour, 0, 0);//转换成此小时的起始时间
                                foreach (string toid in arrfromids) {
                                    // Keeps only ids that CheckData.Check_Int turns into a
                                    // positive number. Each kept id gets its own
                                    // StatisticsReception with one item per hour.
                                    if (toid != "" && CheckData.Check_Int(toid) > 0) {
                                        listModel = new List<StatisticsReceptionItem>();
                                        rModel = new StatisticsReception();
                                        rModel.operatorid = CheckData.Check_Long(toid);
                                        //再根据开始和结束时间按小时进行统计
                                        DateTime beginTempTime = begin;
                                        string where2 = string.Empty;
                                        // The per-hour filter follows the status. ALL and ALLENDED
                                        // count type 1 or 3, RECEPTIONED counts only type 1, and
                                        // any other value leaves where2 empty, so no type or toid
                                        // filter is added.
                                        if (receptionstatus == (int)ReceptionStatusEnum.ALL) {
                                            where2 = "(type=1 or type=3 ) and toid=@toid ";
                                        } else if (receptionstatus == (int)ReceptionStatusEnum.RECEPTIONED) {
                                            where2 = "type=1 and toid=@toid ";
                                        } else if (receptionstatus == (int)ReceptionStatusEnum.ALLENDED) {
                                            where2 = "(type=1 or type=3 ) and toid=@toid ";
                                        }
                                        // The operator id is bound as @toid for every hourly query
                                        // of this operator. Only the time parameters change inside
                                        // the loop.
                                        pmtDict2["toid"] = toid;
                                        // Uses a strict < end, so the hour that starts exactly at
                                        // end is not counted. For example, begin 09:37 and end
                                        // 12:00 give the buckets 09, 10 and 11.
                                        for (; beginTempTime < end; beginTempTime = beginTempTime.AddHours(1)) {
                                            pmtDict2["begtime"] = beginTempTime;
                                            // The bucket ends at hh:59:59. For example, 09:00:00
                                            // gives 09:59:59, which keeps the inclusive BETWEEN
                                            // from overlapping the next hour.
                                            pmtDict2["endtime"] = beginTempTime.AddHours(1).AddSeconds(-1);
                                            StatisticsReceptionItem rrModel = new StatisticsReceptionItem();
                                            strSql = @"select COUNT(0) from tb_custom as a where  stoptime between @begtime and @endtime ";
                                            strSql += string.IsNullOrEmpty(where2) ? "" : " and " + where2 + " ";
                                            rrModel.visitorcount = his_dll.ExecuteScalar<int>(strSql, pmtDict2);
                                            strSql = @"select COUNT(0) from tb_msg as a where stoptime between @begtime and @endtime ";
                                            strSql += string.IsNullOrEmpty(where2) ? "" : " and " + where2 + " ";
                                            rrModel.chatcount = his_dll.ExecuteScalar<int>(strSql, pmtDict2);
                                            strSql = @" SELECT SUM(msgnum) FROM tb_custom as a WHERE  stoptime  between @begtime and @endtime ";
                                            strSql += string.IsNullOrEmpty(where2) ? "" : " and " + where2 + " ";
                                            // SUM yields NULL when no row matches. Here the raw
                                            // scalar goes through CheckData.Check_Int rather than
                                            // the typed ExecuteScalar<int>.
                                            int totalrec = CheckData.Check_Int(his_dll.ExecuteScalar(strSql, pmtDict2));
                                            strSql = @" SELECT SUM(msgthirdnum) FROM tb_custom as a WHERE  stoptime  between @begtime and @endtime ";
                                            strSql += string.IsNullOrEmpty(where2) ? "" : " and " + where2 + " ";
                                            int totaltherec = CheckData.Check_Int(his_dll.ExecuteScalar(strSql, pmtDict2));
                                            // The message count adds the two per-session columns.
                                            // For example, msgnum totals 40 and msgthirdnum totals
                                            // 5, so msgcount is 45.
                                            rrModel.msgcount = totalrec + totaltherec;
                                            // The label holds only the hour, so a range that spans
                                            // several days repeats labels such as "09:00--09:59"
                                            // once per day.
                                            rrModel.time = beginTempTime.ToString("HH") + ":00" + "--" + beginTempTime.ToString("HH") + ":59";
                                            listModel.Add(rrModel);
                                        }
                                        rModel.receptionlist = listModel;
                                        list.Add(rModel);
                                    }
                                }

                            }
                        }
                        catch (Exception ex) {
                            // A query failure discards any partly built list, so callers get null
                            // instead of incomplete figures.
                            list = null;
                            LogHelper.Log("活动历史会话统计报表【各个客服接待量统计接口（按天）】【数据库操作异常】" + ex.ToString());
                        }
                        conn.Close();
                    }
                }

            }
            catch (Exception ex) {
                LogHelper.Log("活动历史会话统计报表【各个客服接待量统计接口（按天）】【数据库操作异常】" + ex.ToString());
            }
            finally {
                m_lock.ExitReadLock();
            }

            return list;
        }
        /// <summary>
        /// 按统计报表页面 机器人统计接口（按天）
        /// </summary>
        public Dictionary<string, StatisticsRobot> StatisticRobot(DateTime begin, DateTime end, string where = "") {
            // Keyed by the day string "yyyy-MM-dd". Because each loop pass advances by exactly one
            // day, the keys never repeat and dic.Add cannot throw for a duplicate key.
            Dictionary<string, StatisticsRobot> dic = null;
            if (string.IsNullOrEmpty(_ConnectionString)) {
                LogHelper.Log("aaaa查询_ConnectionString未初始化，请重新登录刷新");
                return dic;
            }
            try {
                m_lock.EnterReadLock();
                using (SQLiteConnection conn = new SQLiteConnection(_ConnectionString)) {
                    using (SQLiteCommand cmd = new SQLiteCommand()) {
                        conn.Open();
                        cmd.Connection = conn;
                        SQLiteHelper hisDll = new SQLiteHelper(cmd);
                        try {
                            Dictionary<string, object> pmtDict = new Dictionary<string, object>();
                            dic = new Dictionary<string, StatisticsRobot>();
                            StatisticsRobot rModel = null;
                            string strSql = string.Empty;
                            pmtDict["begtime"] = begin;
                            pmtDict["endtime"] = end;
                            // @curid is the robot's id. The per-day queries below use it to leave
                            // out rows whose fromid is the robot.
                            pmtDict["curid"] = Config.RobotID;
                            strSql = @"select COUNT(0) from tb_custom as a where a.createtime between @begtime and @endtime ";
                            strSql += string.IsNullOrEmpty(where) ? "" : " and " + where + " ";
                            // Counts sessions created over the whole requested range, not per day.
                            // The total is assigned only to the first day's model.
                            int visitorcount = hisDll.ExecuteScalar<int>(strSql, pmtDict);
                            strSql = @" SELECT SUM(msgnum) FROM tb_custom WHERE  createtime between @begtime and @endtime ";
                            strSql += string.IsNullOrEmpty(where) ? "" : " and " + where + " ";
                            int chatcount = hisDll.ExecuteScalar<int>(strSql, pmtDict);
                            //并按天进行统计
                            begin = new DateTime(begin.Year, begin.Month, begin.Day, 0, 0, 0);
                            while (begin <= end) {
                                // These assignments overwrite the whole-range parameters that were
                                // used for the two totals above.
                                pmtDict["begtime"] = begin;
                                pmtDict["endtime"] = begin.AddDays(1).AddSeconds(-1);
                                rModel = new StatisticsRobot();
                                rModel.visitorcount = visitorcount;
                                rModel.chatcount = chatcount;
                                strSql = @"select count(0) from tb_msg as a 
                                                  where fromid<>@curid and  a.createtime between @begtime and @endtime ";
                                strSql += string.IsNullOrEmpty(where) ? "" : " and " + where + " ";
                                // Counts this day's tb_msg rows that were not sent by the robot.
                                rModel.validcustom = hisDll.ExecuteScalar<int>(strSql, pmtDict);

                                strSql = @"select count(0) from tb_custom as a 
                                                  where fromid<>@curid and  exists(select  0 from tb_msg as b where  a.fromid=b.Fromid and b.fromid<>@curid  and a.createtime<b.createtime and b.createtime<@endtime) and a.createtime between @begtime and @endtime  ";
                                strSql += string.IsNullOrEmpty(where) ? "" : " and " + where + " ";
                                // Counts this day's non-robot sessions for which the same fromid
                                // sent a non-robot message after the session was created and
                                // before the day's end.
                                rModel.newdialogue = hisDll.ExecuteScalar<int>(strSql, pmtDict);

                                strSql = @"select count(0) from tb_custom as a 
                                                  where fromid<>@curid and   exists(select  0 from tb_msg as b where  a.fromid=b.Fromid and b.fromid<>@curid  and b.createtime<a.createtime and b.createtime>=@begtime) and  a.createtime between @begtime and @endtime  ";
                                strSql += string.IsNullOrEmpty(where) ? "" : " and " + where + " ";
                                // Counts this day's non-robot sessions for which the same fromid
                                // already sent a non-robot message earlier that day, before the
                                // session was created.
                                rModel.olddialogue = hisDll.ExecuteScalar<int>(strSql, pmtDict);
                                rModel.time = (begin.ToString("yyyy-MM-dd"));
                                dic.Add(begin.ToString("yyyy-MM-dd"), rModel);
                                begin = begin.AddDays(1);
                                // Zeroing the totals after the first pass means only the first day
                                // carries the range-wide visitor and chat figures. Every later day
                                // reports 0 for both.
                                visitorcount = chatcount = 0;

                            }

                        }
                        catch (Exception ex) {
                            // A failure discards any days already added and returns null.
                            dic = null;
                            LogHelper.Log("活动历史会话统计报表【机器人统计接口（按天）】【数据库操作异常】" + ex.ToString());
                        }
                        conn.Close();
                    }
                }

            }
            catch (Exception ex) {
                LogHelper.Log("活动历史会话统计报表【机器人统计接口（按天）】【数据库操作异常】" + ex.ToString());
            }
            finally {
                m_lock.ExitReadLock();
            }

            return dic;
        }
        /// <summary>
        /// 按统计报表页面 机器人统计接口（按天）
        /// </summary>
        public List<StatisticsReception> StatisticRobotByDay(DateTime begin, DateTime end, string where = "") {
            List<StatisticsReception> list = null;
            if (string.IsNullOrEmpty(_ConnectionString)) {
                LogHelper.Log("aaaa查询_ConnectionString未初始化，请重新登录刷新");
                return list;
            }
            try {
                m_lock.EnterReadLock();
                using (SQLiteConnection conn = new SQLiteConnection(_ConnectionString)) {
                    using (SQLiteCommand cmd = new SQLiteCommand()) {
                        conn.Open();
                        cmd.Connection = conn;
                        SQLiteHelper hisDll = new SQLiteHelper(cmd);
                        try {
                            Dictionary<string, object> pmtDict = new Dictionary<string, object>();
                            pmtDict.Add("begtime", begin);
                            pmtDict.Add("endtime", end);
                            string strSql = string.Empty;
                            // Builds a single StatisticsReception for the robot. It carries one
                            // item per day instead of one entry per operator.
                            list = new List<StatisticsReception>();
                            Dictionary<string, object> pmtDict2 = new Dictionary<string, object>();
                            StatisticsReception rModel = null;
                            List<StatisticsReceptionItem> listModel = null;
                            // Truncates begin to midnight, so the first day is counted in full
                            // even when begin falls mid-day.
                            begin = new DateTime(begin.Year, begin.Month, begin.Day, 0, 0, 0);//转换成此天的起始时间
                            rModel = new StatisticsReception();
                            rModel.operatorname = Config.RobotName;
                            DateTime beginTempTime = begin;//从此天起始时间开始按天循环统计 
                            listModel = new List<StatisticsReceptionItem>();
                            //再根据开始和结束时间按天进行统计
                            for (; beginTempTime <= end; beginTempTime = beginTempTime.AddDays(1)) {
                                pmtDict2["begtime"] = beginTempTime;
                                // The day ends at 23:59:59, for example 2nd 00:00:00 through 2nd
                                // 23:59:59. This keeps adjacent days from sharing a boundary row.
                                pmtDict2["endtime"] = beginTempTime.AddDays(1).AddSeconds(-1);
                                StatisticsReceptionItem rrModel = new StatisticsReceptionItem();
                                strSql = @"select COUNT(0) from tb_custom as a where a.createtime between @begtime and @endtime ";
                                strSql += string.IsNullOrEmpty(where) ? "" : " and " + where + " ";
                                // Only the session count by createtime is filled in for each day.
                                // The caller-supplied where clause is applied to every day's
                                // query.
                                rrModel.visitorcount = hisDll.ExecuteScalar<int>(strSql, pmtDict2);
                                rrModel.time = beginTempTime.ToString("yyyy-MM-dd");
                                listModel.Add(rrModel);
                            }
                            rModel.receptionlist = listModel;
                            list.Add(rModel);
                        }
                        catch (Exception ex) {
                            // On failure the method returns null instead of a list that may hold
                            // only some of the days.
                            list = null;
                            LogHelper.Log("活动历史会话统计报表【机器人统计接口(按天内各个时间段)】【数据库操作异常】" + ex.ToString());
                        }
                        conn.Close();
                    }
                }

            }
            catch (Exception ex) {
                LogHelper.Log("活动历史会话统计报表【机器人统计接口(按天内各个时间段)】【数据库操作异常】" + ex.ToString());
            }
            finally {
                m_lock.ExitReadLock();
            }

            return list;
        }
        /// <summary>
        /// 按统计报表页面 机器人统计接口(按天内各个时间段)
        /// </summary>
        public List<StatisticsReception> StatisticRobotByHour(DateTime begin, DateTime end, string where = "") {
            List<StatisticsReception> list = null;
            if (string.IsNullOrEmpty(_ConnectionString)) {
                LogHelper.Log("aaaa查询_ConnectionString未初始化，请重新登录刷新");
                return list;
            }
            try {
                m_lock.EnterReadLock();
                using (SQLiteConnection conn = new SQLiteConnection(_ConnectionString)) {
                    using (SQLiteCommand cmd = new SQLiteCommand()) {
                        conn.Open();
                        cmd.Connection = conn;
                        SQLiteHelper hisDll = new SQLiteHelper(cmd);
                        try {
                            Dictionary<string, object> pmtDict = new Dictionary<string, object>();
                            pmtDict.Add("begtime", begin);
                            pmtDict.Add("endtime", end);
                            string strSql = string.Empty;
                            list = new List<StatisticsReception>();
                            Dictionary<string, object> pmtDict2 = new Dictionary<string, object>();
                            StatisticsReception rModel = null;
                            List<StatisticsReceptionItem> listModel = null;
                            // Truncates begin to the start of its hour. For example, 14:20 becomes
                            // 14:00.
                            begin = new DateTime(begin.Year, begin.Month, begin.Day, begin.Hour, 0, 0);//转换成此小时的起始时间
                            listModel = new List<StatisticsReceptionItem>();
                            rModel = new StatisticsReception();
                            rModel.operatorname = Config.RobotName;
                            //再根据开始和结束时间按小时进行统计
                            for (DateTime beginTempTime = begin; beginTempTime <= end; beginTempTime = beginTempTime.AddHours(1)) {
                                pmtDict2["begtime"] = beginTempTime;
                                // Each bucket covers hh:00:00 through hh:59:59.
                                pmtDict2["endtime"] = beginTempTime.AddHours(1).AddSeconds(-1);
                                StatisticsReceptionItem rrModel = new StatisticsReceptionItem();
                                strSql = @"select COUNT(0) from tb_custom as a where a.createtime between @begtime and @endtime ";
                                strSql += string.IsNullOrEmpty(where) ? "" : " and " + where + " ";
                                rrModel.visitorcount = hisDll.ExecuteScalar<int>(strSql, pmtDict2);
                                // The label holds only the hour, so a range spanning several days
                                // yields repeated labels, one per day.
                                rrModel.time = beginTempTime.ToString("HH") + ":00" + "--" + beginTempTime.ToString("HH") + ":59";
                                listModel.Add(rrModel);
                            }
                            rModel.receptionlist = listModel;
                            list.Add(rModel);

                        }
                        catch (Exception ex) {
                            // A query failure makes the method return null instead of a partial
                            // hourly series.
                            list = null;
                            LogHelper.Log("活动历史会话统计报表【机器人统计接口(按天内各个时间段)】【数据库操作异常】" + ex.ToString());
                        }
                        conn.Close();
                    }
                }

            }
            catch (Exception ex) {
                LogHelper.Log("活动历史会话统计报表【机器人统计接口(按天内各个时间段)】【数据库操作异常】" + ex.ToString());
            }
            finally {
                // Releases the read lock taken at the top of the try, whether the queries
                // succeeded, failed or returned early.
                m_lock.ExitReadLock();
            }

            return list;
        }
    }
}
