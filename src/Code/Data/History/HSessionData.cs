/*
 * Reads and updates rows of the hsession table in the local SQLite history database, and
 * coordinates access through one static reader-writer lock shared by every instance. Each method
 * first checks the inherited connection string. It then takes the read lock for queries or the
 * write lock for updates, opens a new connection for the call, runs SQL through an SQLiteHelper
 * wrapped around a command, and releases the lock in a finally block. Failures are logged instead
 * of thrown, so callers get null, an empty or partly filled list, or a bool result. The visitor
 * overload of GetHistoryData also loads each session's messages and tracks through HMessageData
 * and HTrackData while it still holds the read lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using WCClient.Code.Models;
using WCClient.Code.Common;
using System.Data.SQLite;
using System.Runtime.CompilerServices;
using System.Threading;

namespace WCClient.Code.Data.History
{
    /// <summary>
    /// 历史会话
    /// </summary>
    public partial class HSessionData : BaseData
    { //读写锁
        /// <summary>
        /// Static, so every HSessionData in the process shares it: many queries can run at once,
        /// while an update waits for them to finish and then blocks new readers until it is done.
        /// </summary>
        private static readonly ReaderWriterLockSlim m_lock = new ReaderWriterLockSlim();

        /// <summary>
        /// Binds the instance to the history schema and the history.db file through the base
        /// constructor; every method below bails out early if the inherited _ConnectionString is
        /// empty.
        /// </summary>
        public HSessionData() : base(LocalSchema.History, "history.db")
        {
        }
       

        /// <summary>
        /// 获取历史会话
        /// </summary>
        /// <param name="sessionid"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public HSessionItem GetHSessionItem(long sessionid)
        {
            HSessionItem retItem = null;
            // With no connection string the method logs and returns null without ever taking the
            // lock, so the finally below is not reached.
            if (string.IsNullOrEmpty(this._ConnectionString))
            {
                LogHelper.Log("HSessionData GetHSessionItem_ConnectionString  is null");
                return retItem;
            }

            try
            {
                // The lock is entered inside the try so that the finally always pairs it with
                // ExitReadLock, even when opening the connection throws.
                m_lock.EnterReadLock();
                using (SQLiteConnection conn = new SQLiteConnection(_ConnectionString))
                {
                    using (SQLiteCommand comm = new SQLiteCommand())
                    {
                        conn.Open();
                        comm.Connection = conn;
                        SQLiteHelper helper = new SQLiteHelper(comm);
                        // A query or mapping failure is caught here, so the connection is still
                        // closed and the method returns null rather than throwing.
                        try
                        {
                            string sql = "select * from  hsession where sessionid=@sessionid";
                            Dictionary<string, object> cd = new Dictionary<string, object>();
                            cd.Add("sessionid", sessionid);
                            System.Data.DataTable dt = helper.Select(sql, cd);
                            // Only the first matching row is mapped; any further rows with the
                            // same sessionid are ignored.
                            if (dt != null && dt.Rows.Count > 0)
                            {
                                retItem = CheckData.RowToModel<HSessionItem>(dt.Rows[0]);
                            }
                        }
                        catch (Exception ex)
                        {
                            LogHelper.Log("HSessionData GetHSessionItem  is failed," + ex.ToString());
                        }
                        conn.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("HSessionData GetHSessionItem  is failed," + ex.ToString());
            }
            finally
            {
                m_lock.ExitReadLock();

            }
            return retItem;
        }

        #region 更新字段
        /// <summary>
        /// 更新会话字段信息
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool UpdateColumns(Dictionary<string, object> dic, Dictionary<string, object> dicData)
        {
            bool result = true;
            // An empty connection string counts as success: nothing is written and true is
            // returned.
            if (string.IsNullOrEmpty(this._ConnectionString))
            {
                LogHelper.Log("HSessionData UpdateSession  ConnectionString  is null");
                return result;
            }

            // Missing or empty dictionaries are also treated as success with no database call.
            if (dicData == null || dicData.Count == 0 || dic == null || dic.Count == 0)
                return result;

            try
            {
                m_lock.EnterWriteLock();
                using (SQLiteConnection conn = new SQLiteConnection(_ConnectionString))
                {
                    using (SQLiteCommand comm = new SQLiteCommand())
                    {
                        conn.Open();
                        comm.Connection = conn;
                        SQLiteHelper helper = new SQLiteHelper(comm);
                        try
                        {

                            // dicData goes before dic in the call; the batch overload below passes
                            // each pair's Value and then its Key in the same order, so a Key plays
                            // the role of dic here.
                            helper.Update("hsession", dicData, dic);
                        }
                        catch (Exception ex)
                        {
                            // An Update failure is swallowed here and result stays true; only
                            // exceptions outside this inner try, such as a failed Open, reach the
                            // outer catch and return false.
                            LogHelper.Log("HSessionData UpdateSession  is failed," + ex.ToString());
                        }
                        conn.Close();                       
                    }
                }
            }
            catch (Exception ex)
            {
                result = false;
                LogHelper.Log("HSessionData UpdateSession  is failed," + ex.ToString());
            }
            finally
            {
                m_lock.ExitWriteLock();
            }

            return result;
        }

        /// <summary>
        /// 批量更新
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool UpdateColumns(Dictionary<Dictionary<string, object>, Dictionary<string, object>> list)
        {
            bool result = true;
            if (string.IsNullOrEmpty(this._ConnectionString))
            {
                LogHelper.Log("HSessionData UpdateSession  ConnectionString  is null");
                return result;
            }

            if (list == null || list.Count == 0)
                return result;

            try
            {
                m_lock.EnterWriteLock();
                using (SQLiteConnection conn = new SQLiteConnection(_ConnectionString))
                {

                    // The connection must be open before BeginTransaction can start a transaction
                    // on it.
                    conn.Open();
                    using (SQLiteTransaction trans = conn.BeginTransaction())
                    {
                        try
                        {
                            using (SQLiteCommand comm = new SQLiteCommand())
                            {
                                comm.Connection = conn;
                                SQLiteHelper helper = new SQLiteHelper(comm);
                                foreach (KeyValuePair<Dictionary<string, object>, Dictionary<string, object>> kv in list)
                                {
                                    // Each entry's Value is passed as the data argument and its
                                    // Key as the second dictionary, the same order as dicData and
                                    // dic in the single-row overload.
                                    helper.Update("hsession", kv.Value,kv.Key);
                                }
                            }
                            trans.Commit();
                            result = true;
                        }
                        catch (Exception)
                        {
                            result = false;
                            trans.Rollback();
                            // Rethrowing after the rollback sends the error to the outer catch,
                            // which logs it and sets the false result.
                            throw;
                        }
                        finally
                        {
                            // The transaction is disposed and the connection closed here, before
                            // the enclosing using blocks end.
                            trans.Dispose();
                            if (conn.State == ConnectionState.Open)
                                conn.Close();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                result = false;
                LogHelper.Log("HSessionData UpdateSession  is failed," + ex.ToString());
            }
            finally
            {
                m_lock.ExitWriteLock();
            }

            return result;
        }

        #endregion
        /// <summary>
        /// 获取历史会话
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<HSessionItem> GetHSessionList(int currPage, int pageSize, ref int recordCount, DateTime begintime, DateTime endtime, string sql, string order)
        {
            List<HSessionItem> retList = new List<HSessionItem>();
            if (string.IsNullOrEmpty(this._ConnectionString))
            {
                LogHelper.Log("HSessionList GetHSessionItem_ConnectionString  is null");
                return retList;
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
                        SQLiteHelper helper = new SQLiteHelper(comm);
                        try
                        {
                            // With begintime at DateTime.MinValue the filter is the always-true
                            // 1=1, so appended conditions still follow a valid WHERE and endtime
                            // is ignored. Otherwise both bounds are exclusive.
                            string selectsql = "select * from hsession where "
                            + (begintime == DateTime.MinValue ? " 1=1 " : "sessionstarttime>@begintime and sessionstarttime<@endtime ");

                            // The count query shares the same WHERE text but has no order or
                            // limit, so recordCount is the total number of matches across all
                            // pages.
                            string selcountsql = "select count(sessionid) as cc from hsession where "
                            + (begintime == DateTime.MinValue ? " 1=1 " : "sessionstarttime>@begintime and sessionstarttime<@endtime ");

                            // The extra text is placed right after the WHERE condition with a
                            // single space, so it has to continue that clause; it is added to both
                            // queries so the page and the count agree.
                            if (!string.IsNullOrEmpty(sql))
                            {
                            selectsql = selectsql + " " + sql;
                            selcountsql=selcountsql+" "+sql;
                            }

                            // order is concatenated with no separator, so it must carry its own
                            // leading space and ORDER BY keyword.
                            if (!string.IsNullOrEmpty(order))
                            {
                                selectsql += order;
                            }
                            // The offset skips the earlier pages: currPage 3 with pageSize 20
                            // gives limit 20 offset (3-1)*20 = 40, that is, rows 41 to 60.
                            selectsql = selectsql + " limit " + pageSize.ToString()
                            + " offset " + ((CheckData.Check_Int(currPage) - 1) * CheckData.Check_Int(pageSize)).ToString();

                            Dictionary<string, object> dic = new Dictionary<string, object>();
                            // Both times are always bound, including when the 1=1 branch leaves no
                            // placeholder for them.
                            dic.Add("begintime", begintime);
                            dic.Add("endtime", endtime);

                         

                            DataTable dt = helper.Select(selectsql, dic);
                            retList = ConvertHelper<HSessionItem>.DataTableToList(dt);
                            // The parameters left over from the select are cleared so the count
                            // query starts from a clean command before the same dictionary is
                            // bound again.
                            comm.Parameters.Clear();
                            // recordCount is only assigned here; if an earlier step throws, the
                            // caller's value stays unchanged.
                            recordCount = CheckData.Check_Int(helper.ExecuteScalar(selcountsql, dic));
                        }
                        catch (Exception ex)
                        {
                            LogHelper.Log("HSessionList GetHSessionItem  is failed," + ex.ToString());
                        }
                        conn.Close();                       
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("HSessionList GetHSessionItem  is failed," + ex.ToString());
            }
            finally
            {
                m_lock.ExitReadLock();
            }
            return retList;
        }

        /// <summary>
        /// 获取历史会话记录
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<TmpSessionData> GetHistoryData(string visitorid, long initiator = 0, long receiver = 0)
        {
            List<TmpSessionData> retList = new List<TmpSessionData>();
            if (string.IsNullOrEmpty(this._ConnectionString))
            {
                LogHelper.Log("GetHistoryData _ConnectionString is null");
                return retList;
            }

            //权限判断
            string authSql = string.Empty;
            // Without the k4 permission, results are limited to sessions whose agentid equals the
            // current operator's name; with it, every agent's sessions are visible.
            if (!PermissionHelper.CheckPermission(Config.Permission, EnumOperatorPermission.k4))//没有查询全部坐席的权限 
            {
                authSql = " and agentid=@agentid ";
            }


            try
            {

                m_lock.EnterReadLock();
                string select_sessionSql = "select * from  hsession where visitorid=@visitorid "
                + (string.IsNullOrEmpty(authSql) ? "" : authSql);
                using (SQLiteConnection conn = new SQLiteConnection(_ConnectionString))
                {
                    using (SQLiteCommand comm = new SQLiteCommand())
                    {
                        conn.Open();
                        comm.Connection = conn;
                        SQLiteHelper helper = new SQLiteHelper(comm);
                        try
                        {
                            try
                            {
                                Dictionary<string, object> parip1 = new Dictionary<string, object>();

                                // When initiator and receiver are both zero, sessions are looked
                                // up by visitor. Otherwise the query is replaced by an
                                // initiator/receiver match and visitorid is not used at all.
                                if (initiator == 0 && receiver == 0)
                                {
                                    parip1.Add("visitorid", visitorid);
                                }
                                else
                                {
                                    select_sessionSql = "select * from  hsession where initiator=@initiator and receiver=@receiver "
                                    + (string.IsNullOrEmpty(authSql) ? "" : authSql);
                                    parip1.Add("initiator", initiator);
                                    parip1.Add("receiver", receiver);

                                }

                                if (!string.IsNullOrEmpty(authSql))
                                {
                                    parip1.Add("agentid", Config.OperatorName);
                                }

                                System.Data.DataTable dt = helper.Select(select_sessionSql, parip1);
                                List<HSessionItem> sesionList = ConvertHelper<HSessionItem>.DataTableToList(dt);
                                // If no sessions are found, the method returns the empty list
                                // early; the finally blocks still close the connection and release
                                // the lock.
                                if (sesionList == null || sesionList.Count == 0)
                                    return retList;
                                parip1.Clear();
                                // Each session is returned with its messages and tracks, fetched
                                // by sessionid through new HMessageData and HTrackData instances.
                                // Both lists are created up front, so they are empty rather than
                                // null when nothing is found.
                                foreach (HSessionItem session in sesionList)
                                {
                                    TmpSessionData sessionData = new TmpSessionData();
                                    sessionData.session = session;
                                    sessionData.msgs = new List<TmpMessageItem>();
                                    sessionData.tracks = new List<TmpTrackItem>();

                                    HMessageData msgdata = new HMessageData();
                                    List<TmpMessageItem> msglist = msgdata.GetHistoryMessages(session.sessionid);
                                    if (msglist != null && msglist.Count > 0)
                                    {
                                        sessionData.msgs.AddRange(msglist);
                                    }

                                    HTrackData tackData = new HTrackData();
                                    List<TmpTrackItem> trackList = tackData.GetTrackItem(session.sessionid);
                                    if (trackList != null && trackList.Count > 0)
                                    {
                                        sessionData.tracks.AddRange(trackList);
                                    }
                                    retList.Add(sessionData);
                                }
                            }
                            catch (Exception ex)
                            {
                                // A failure partway through the loop is logged here, and the
                                // sessions already added remain in retList, so callers can receive
                                // a partial result.
                                LogHelper.Log("GetHistoryData is failed," + ex.ToString());
                            }
                        }
                        finally
                        {
                            conn.Close();
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                LogHelper.Log("GetHistoryData is failed," + ex.ToString());
            }
            finally
            {
                m_lock.ExitReadLock();
            }
            return retList;
        }

       
        /// <summary>
        /// Returns the matching hsession rows as a raw DataTable instead of mapped items, or null
        /// if there is no connection string or the query fails.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DataTable GetHistoryData(DateTime begintime, DateTime endtime, string sql, string order, int max=60000, int min=0)
        {
            DataTable retBn = null;
            if (string.IsNullOrEmpty(this._ConnectionString))
            {
                LogHelper.Log("GetHistoryData _ConnectionString is null");
                return retBn;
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
                        SQLiteHelper helper = new SQLiteHelper(comm);
                        try
                        {
                            Dictionary<string, object> parip1 = new Dictionary<string, object>();
                            string selectsql = "select * from  hsession where 1=1 ";

                            // The time filter applies only when both bounds are set, and its
                            // parameters are added only then; GetHSessionList, by contrast, checks
                            // begintime alone and always binds both values.
                            if (begintime != DateTime.MinValue
                                && endtime != DateTime.MinValue)
                            {
                                selectsql = selectsql + " and sessionstarttime>@begintime and sessionstarttime<@endtime ";
                                parip1.Add("begintime", begintime);
                                parip1.Add("endtime", endtime);
                            }

                            // As in GetHSessionList, sql must continue the WHERE clause, and order
                            // must begin with its own space.
                            if (!string.IsNullOrEmpty(sql))
                            {
                                selectsql = selectsql + " " + sql;
                            }

                            if (!string.IsNullOrEmpty(order))
                            {
                                selectsql += order;
                            }

                            // max is the page size and min the page number: min 2 with max 60000
                            // gives limit 60000 offset (2-1)*60000 = 60000, and min 1 starts at
                            // the first row.
                            selectsql += " limit " + max.ToString()
                            + " offset " + ((CheckData.Check_Int(min) - 1) * CheckData.Check_Int(max)).ToString();


                            retBn = helper.Select(selectsql, parip1);
                        }
                        catch (Exception ex)
                        {
                            LogHelper.Log("GetHistoryData is failed," + ex.ToString());
                        }
                        conn.Close();                       
                    }
                }

            }
            catch (Exception ex)
            {
                LogHelper.Log("GetHistoryData is failed," + ex.ToString());
            }
            finally
            {
                m_lock.ExitReadLock();
            }
            return retBn;
        }

    }
}
