/*
 * Stores and queries chat message history in a local SQLite file, using the connection string held
 * by BaseData. Each public method opens its own short-lived connection and runs SQL through a
 * SQLiteHelper bound to one command. All instances share one static ReaderWriterLockSlim. The
 * lookup and statistics methods take the read lock, so they can overlap each other, while the
 * three insert methods take the write lock, so an insert runs alone. Writes use REPLACE INTO on
 * messagelist, and the list writers put a whole list inside one transaction; reads map rows back
 * to TmpMessageItem or count rows; every method logs its failures and returns null, false or an
 * empty list instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WCClient.Code.Models;

using System.Data;
using System.Data.SQLite;
using System.Threading;
using WCClient.Code.Common;

namespace WCClient.Code.Data.History
{
    public class HMessageData : BaseData
    {
        /// <summary>
        /// Passes the history schema and the file name "history.db" to BaseData; every method below
        /// reads the inherited _ConnectionString and does nothing but log if it is null or empty.
        /// </summary>
        public HMessageData() : base(LocalSchema.History, "history.db")
        {
        }
        /// <summary>
        /// 静态读写锁
        /// </summary>
        static ReaderWriterLockSlim rwlock;

        /// <summary>
        /// 静态块，只执行一次
        /// </summary>
        static HMessageData()
        {

            // Created once for the whole process, so every HMessageData instance synchronizes on
            // the same lock. With the default no-recursion policy, a thread that already holds it
            // and calls another method of this class gets a LockRecursionException.
            rwlock = new ReaderWriterLockSlim();
        }

        /// <summary>
        /// 获取消息历史记录
        /// </summary>
        /// <param name="visitorid"></param>
        /// <param name="begintime">格式：2011-12-12</param>
        /// <param name="maxcount"></param>
        /// <returns></returns>
        public List<TmpMessageItem> GetHistoryMessages(string visitorid, DateTime begintime, int maxcount = 50)
        {
            // Stays null, not an empty list, when the connection string is missing or the query
            // fails, so callers must check for null.
            List<TmpMessageItem> items = null;
            if (string.IsNullOrEmpty(_ConnectionString))
            {
                LogHelper.Log("GetHistoryMessages 访问消息库，获取消息历史记录 链接不能为null");
                return items;
            }
            try
            {
                // The read lock lets several lookups run at once and waits while any insert holds
                // the write lock; the finally below releases it.
                rwlock.EnterReadLock();

                string sql = string.Empty;

                // A new connection per call, disposed by the using blocks, so no connection state
                // is shared between calls or threads.
                using (SQLiteConnection conn = new SQLiteConnection(_ConnectionString))
                {
                    using (SQLiteCommand command = new SQLiteCommand())
                    {
                        conn.Open();
                        command.Connection = conn;
                        SQLiteHelper sh = new SQLiteHelper(command);

                        // Query or mapping errors are caught here so conn.Close still runs; items
                        // then keeps its null value.
                        try
                        {
                            Dictionary<string, object> paramters = new Dictionary<string, object>();

                            paramters.Add("@visitorid", visitorid);
                            // begintime is bound as a parameter and compared with a strict
                            // greater-than, so a message stamped exactly at begintime is not
                            // returned.
                            paramters.Add("@createtime", begintime);

                            sql = "Select ";
                            sql += "*";
                            // maxcount is concatenated as an integer; with the default 50 the
                            // clause is "limit 0,50", so after the descending sort it yields the
                            // 50 newest messages after begintime. 0 yields no rows, and in SQLite
                            // a negative limit removes the upper bound.
                            sql +=
                                 " from messagelist " +
                                 " where visitorid = @visitorid and createtime > @createtime"
                                 + " order by createtime desc limit 0," + maxcount.ToString();

                            DataTable dt = sh.Select(sql, paramters);
                            items = ConvertHelper<TmpMessageItem>.DataTableToList(dt);
                        }
                        catch (Exception ex)
                        {
                            LogHelper.Log("GetHistoryMessages 访问消息库，获取消息历史记录 出现异常 " + ex.ToString());
                        }
                        conn.Close();
                    }

                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("GetHistoryMessages 访问消息库，获取消息历史记录 出现异常 " + ex.ToString());
            }
            finally
            {
                rwlock.ExitReadLock();
            }
            return items;
        }

        /// <summary>
        /// 保存消息
        /// </summary>
        /// <param name="msgitem"></param>
        /// <returns></returns>
        public bool AddMessageItem(TmpMessageItem msgitem)
        {
            // Becomes true only after Execute returns without an exception.
            bool isok = false;
            if (string.IsNullOrEmpty(_ConnectionString))
            {
                LogHelper.Log("AddMessageItem 访问消息库，添加 链接不能为null");
                return isok;
            }
            try
            {
                // The write lock shuts out all readers and other writers in every instance until
                // the finally below releases it.
                rwlock.EnterWriteLock();
                using (SQLiteConnection conn = new SQLiteConnection(_ConnectionString))
                {
                    conn.Open();
                    using (SQLiteCommand command = new SQLiteCommand(conn))
                    {
                        // With REPLACE INTO, a row that conflicts on a unique key is deleted and
                        // this one inserted, so the call overwrites instead of failing. Columns
                        // not listed here, such as appdata, interrupt, visitorid and clientdata,
                        // take their defaults in the new row and do not keep earlier values.
                        string sql = @"REPLACE INTO messagelist 
                (msgid,  sessionid, content, msgtype,contenttype,createtime,sender,
                sendername,receiver,receivername,other,logtype) 
                VALUES(@msgid, @sessionid,@content,@msgtype,@contenttype,@createtime,@sender,
                @sendername ,@receiver,@receivername,@other,@logtype)";


                        Dictionary<string, object> paramters = new Dictionary<string, object>();
                        paramters.Add("@msgid", msgitem.msgid);
                        paramters.Add("@sessionid", msgitem.sessionid);
                        paramters.Add("@content", msgitem.content);
                        paramters.Add("@msgtype", msgitem.msgtype);
                        paramters.Add("@contenttype", msgitem.contenttype);
                        paramters.Add("@createtime", msgitem.createtime);

                        paramters.Add("@sender", msgitem.sender);
                        paramters.Add("@sendername", msgitem.sendername);
                        paramters.Add("@receiver", msgitem.receiver);
                        paramters.Add("@receivername", msgitem.receivername);
                        paramters.Add("@other", msgitem.other);
                        paramters.Add("@logtype", msgitem.logtype);

                        SQLiteHelper sh = new SQLiteHelper(command);
                        sh.Execute(sql, paramters);
                        isok = true;
                        // Returning from inside the using blocks still runs the finally, so the
                        // write lock is released on success too.
                        return isok;
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("AddMessageItem 访问消息库，添加 出现异常 " + ex.ToString());
            }
            finally
            {
                rwlock.ExitWriteLock();
            }

            // Reached only after an exception has been logged, so isok is still false here.
            return isok;
        }

        /// <summary>
        /// 保存消息
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public bool AddHMessageList(List<TmpMessageItem> list)
        {
            bool isok = false;
            // A null or empty list returns false at once, without logging, taking the lock or
            // opening the database.
            if (list == null || list.Count == 0)
                return isok;
            if (string.IsNullOrEmpty(_ConnectionString))
            {
                LogHelper.Log("AddHMessageList 访问消息库，添加 链接不能为null");
                return isok;
            }
            // The lock is taken before the try, so it is released in two places: by the inner
            // finally once the transaction block was entered, or by the outer catch if the failure
            // came earlier.
            rwlock.EnterWriteLock();
            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(_ConnectionString))
                {
                    conn.Open();
                    // All rows share one transaction, so the list is stored whole or not at all.
                    // Example: in a list of three, if the second Execute throws, the rollback
                    // discards the first row too and the method returns false.
                    using (SQLiteTransaction tran = conn.BeginTransaction())
                    {
                        try
                        {
                            using (SQLiteCommand command = new SQLiteCommand())
                            {
                                command.Connection = conn;
                                string sql = "";
                                // This statement writes clientdata but not logtype, the reverse of
                                // AddHMessageListByReply. Because REPLACE rebuilds a conflicting
                                // row, a column left out here loses any value stored there before.
                                sql = @"REPLACE INTO messagelist 
                (msgid, sessionid,content,msgtype,contenttype,createtime,sender,
                sendername,receiver,receivername,other,appdata,interrupt,visitorid,clientdata) 
                VALUES(@msgid, @sessionid,@content,@msgtype,@contenttype,@createtime,@sender,
                @sendername ,@receiver,@receivername,@other,@appdata,@interrupt,@visitorid,@clientdata)";

                                SQLiteHelper sh = new SQLiteHelper(command);

                                // One dictionary is reused for every item; Clear before the Adds
                                // is required, since Add throws on a key that is already present.
                                Dictionary<string, object> paramters = new Dictionary<string, object>();
                                foreach (TmpMessageItem msgitem in list)
                                {
                                    paramters.Clear();
                                    paramters.Add("@msgid", msgitem.msgid);
                                    paramters.Add("@sessionid", msgitem.sessionid);
                                    paramters.Add("@content", msgitem.content);
                                    paramters.Add("@msgtype", msgitem.msgtype);
                                    paramters.Add("@contenttype", msgitem.contenttype);
                                    paramters.Add("@createtime", msgitem.createtime);

                                    paramters.Add("@sender", msgitem.sender);
                                    paramters.Add("@sendername", msgitem.sendername);
                                    paramters.Add("@receiver", msgitem.receiver);
                                    paramters.Add("@receivername", msgitem.receivername);
                                    paramters.Add("@other", msgitem.other);
                                    paramters.Add("@appdata", msgitem.appdata);
                                    paramters.Add("@interrupt", msgitem.interrupt);

                                    paramters.Add("@visitorid", msgitem.visitorid);
                                    paramters.Add("@clientdata", msgitem.clientdata);
                                    sh.Execute(sql, paramters);
                                }
                            }
                            tran.Commit();
                            isok = true;
                        }
                        catch (Exception)
                        {
                            // After the rollback the exception is rethrown so that the outer catch
                            // logs it; the inner finally still runs first.
                            isok = false;
                            tran.Rollback();
                            throw;
                        }
                        finally
                        {
                            // Runs on both commit and failure: the transaction is disposed, the
                            // connection closed if open, and the write lock released.
                            tran.Dispose();
                            if (conn.State == System.Data.ConnectionState.Open)
                                conn.Close();
                            rwlock.ExitWriteLock();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("AddHMessageList 访问消息库，添加 出现异常 " + ex.ToString());
                // If the exception came through the inner finally, the lock is already released
                // and this check skips a second exit. If Open or BeginTransaction threw, that
                // finally never ran and the lock is still held, so it is released here.
                if (rwlock.IsWriteLockHeld)
                    rwlock.ExitWriteLock();
            }


            return isok;
        }



        /// <summary>
        /// Works like AddHMessageList, with the same lock, transaction and release rules, but
        /// writes logtype instead of clientdata. Returns false for a null or empty list or on any
        /// failure.
        /// </summary>
        public bool AddHMessageListByReply(List<TmpMessageItem> list)
        {
            bool isok = false;
            if (list == null || list.Count == 0)
                return isok;
            if (string.IsNullOrEmpty(_ConnectionString))
            {
                LogHelper.Log("AddHMessageListByReply 访问消息库，添加 链接不能为null");
                return isok;
            }
            rwlock.EnterWriteLock();
            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(_ConnectionString))
                {
                    conn.Open();
                    using (SQLiteTransaction tran = conn.BeginTransaction())
                    {
                        try
                        {
                            using (SQLiteCommand command = new SQLiteCommand())
                            {
                                command.Connection = conn;
                                string sql = "";
                                // Columns not listed, clientdata among them, take their defaults
                                // when REPLACE rebuilds a conflicting row.
                                sql = @"REPLACE INTO messagelist 
                (msgid, sessionid,content,msgtype,contenttype,createtime,sender,
                sendername,receiver,receivername,other,appdata,interrupt,visitorid,logtype) 
                VALUES(@msgid, @sessionid,@content,@msgtype,@contenttype,@createtime,@sender,
                @sendername ,@receiver,@receivername,@other,@appdata,@interrupt,@visitorid,@logtype)";

                                SQLiteHelper sh = new SQLiteHelper(command);

                                Dictionary<string, object> paramters = new Dictionary<string, object>();
                                foreach (TmpMessageItem msgitem in list)
                                {
                                    paramters.Clear();
                                    paramters.Add("@msgid", msgitem.msgid);
                                    paramters.Add("@sessionid", msgitem.sessionid);
                                    paramters.Add("@content", msgitem.content);
                                    paramters.Add("@msgtype", msgitem.msgtype);
                                    paramters.Add("@contenttype", msgitem.contenttype);
                                    paramters.Add("@createtime", msgitem.createtime);

                                    paramters.Add("@sender", msgitem.sender);
                                    paramters.Add("@sendername", msgitem.sendername);
                                    paramters.Add("@receiver", msgitem.receiver);
                                    paramters.Add("@receivername", msgitem.receivername);
                                    paramters.Add("@other", msgitem.other);
                                    paramters.Add("@appdata", msgitem.appdata);
                                    paramters.Add("@interrupt", msgitem.interrupt);

                                    paramters.Add("@visitorid", msgitem.visitorid);
                                    paramters.Add("@logtype", msgitem.logtype);
                                    sh.Execute(sql, paramters);
                                }
                            }
                            tran.Commit();
                            isok = true;
                        }
                        catch (Exception)
                        {
                            isok = false;
                            tran.Rollback();
                            throw;
                        }
                        finally
                        {
                            tran.Dispose();
                            if (conn.State == System.Data.ConnectionState.Open)
                                conn.Close();
                            rwlock.ExitWriteLock();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("AddHMessageListByReply 访问消息库，添加 出现异常 " + ex.ToString());
                if (rwlock.IsWriteLockHeld)
                    rwlock.ExitWriteLock();
            }


            return isok;
        }




        /// <summary>
        /// Overload keyed by a numeric session id. It returns every message of the session with no
        /// limit, or null on failure, unlike GetMessageBySessionId, which returns an empty list.
        /// </summary>
        public List<TmpMessageItem> GetHistoryMessages(long sessionid)
        {
            List<TmpMessageItem> items = null;
            if (string.IsNullOrEmpty(_ConnectionString))
            {
                LogHelper.Log("GetHistoryMessages 访问消息库，获取消息历史记录 链接不能为null");
                return items;
            }
            try
            {
                rwlock.EnterReadLock();

                string sql = string.Empty;

                using (SQLiteConnection conn = new SQLiteConnection(_ConnectionString))
                {
                    using (SQLiteCommand command = new SQLiteCommand())
                    {
                        conn.Open();
                        command.Connection = conn;
                        SQLiteHelper sh = new SQLiteHelper(command);

                        try
                        {
                            sql = "Select ";
                            sql += "*";
                            // There is no ORDER BY, so rows come back in whatever order SQLite
                            // reads them; callers that need time order must sort the list
                            // themselves.
                            sql += " from messagelist where sessionid = @sessionid";


                            Dictionary<string, object> paramters = new Dictionary<string, object>();
                            paramters.Add("@sessionid", sessionid);

                            DataTable dt = sh.Select(sql, paramters);
                            items = ConvertHelper<TmpMessageItem>.DataTableToList(dt);
                        }
                        catch (Exception ex)
                        {
                            LogHelper.Log("GetHistoryMessages 访问消息库，获取消息历史记录 出现异常 " + ex.ToString());
                        }
                        conn.Close();
                    }

                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("GetHistoryMessages 访问消息库，获取消息历史记录 出现异常 " + ex.ToString());
            }
            finally
            {
                rwlock.ExitReadLock();
            }
            return items;
        }

        public List<TmpMessageItem> GetMessageBySessionId(string sessionid)
        {
            // Starts as an empty list, so a missing connection string or an exception raised
            // before the assignment below yields an empty list, not null.
            List<TmpMessageItem> items = new List<TmpMessageItem>();
            if (string.IsNullOrEmpty(_ConnectionString))
            {
                LogHelper.Log("GetMessageBySessionId 访问消息库，通过 sessionid 获取单个消息及其回复 链接不能为null");
                return items;
            }
            try
            {
                rwlock.EnterReadLock();

                string sql = "";

                using (SQLiteConnection conn = new SQLiteConnection(_ConnectionString))
                {
                    using (SQLiteCommand command = new SQLiteCommand())
                    {
                        conn.Open();
                        command.Connection = conn;
                        SQLiteHelper sh = new SQLiteHelper(command);

                        try
                        {
                            Dictionary<string, object> paramters = new Dictionary<string, object>();

                            paramters["@sessionid"] = sessionid;

                            sql = "Select ";
                            sql += "*";
                            sql += " from messagelist" +
                                " where sessionid = @sessionid order by createtime asc";

                            DataTable dt = sh.Select(sql, paramters);
                            items = ConvertHelper<TmpMessageItem>.DataTableToList(dt);
                        }
                        catch (Exception ex)
                        {
                            LogHelper.Log("GetMessageBySessionId 访问消息库，通过 sessionid 获取单个消息及其回复 出现异常 " + ex.ToString());
                        }
                        conn.Close();
                    }

                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("GetMessageBySessionId 访问消息库，通过 sessionid 获取单个消息及其回复 出现异常 " + ex.ToString());
            }
            finally
            {
                rwlock.ExitReadLock();
            }
            return items;
        }

        public StatisticsTransferItem GetTransferStatistics(DateTime begin, DateTime end, long operatorid)
        {
            // Stays null when the connection string is missing or either count fails.
            StatisticsTransferItem item = null;
            if (string.IsNullOrEmpty(_ConnectionString))
            {
                LogHelper.Log("GetTransferStatistics 访问消息库，通过 datetime longvisitorid  limit 获取消息 链接不能为null");
                return item;
            }
            try
            {
                rwlock.EnterReadLock();
                using (SQLiteConnection conn = new SQLiteConnection(_ConnectionString))
                {
                    using (SQLiteCommand command = new SQLiteCommand())
                    {
                        conn.Open();
                        command.Connection = conn;
                        SQLiteHelper sh = new SQLiteHelper(command);

                        try
                        {
                            // Both queries reuse this dictionary, since each needs only @begin and
                            // @end.
                            Dictionary<string, object> paramters = new Dictionary<string, object>();
                            paramters.Add("@begin", begin);
                            paramters.Add("@end", end);

                            // The window excludes both ends, since both comparisons are strict.
                            // operatorid is appended as the decimal text of the long, not bound as
                            // a parameter, and this query counts rows in messagelog, not
                            // messagelist.
                            string sql = "SELECT count(*) FROM messagelog where createtime>@begin and createtime<@end ";
                            sql += " and transferkfid=" + operatorid.ToString();

                            // Created before the first count; the catch sets it back to null, so a
                            // failed second query never returns a half-filled item.
                            item = new StatisticsTransferItem();
                            item.transferchat = CheckData.Check_Int(sh.ExecuteScalar(sql, paramters));

                            // Same window and operator, narrowed to eventid 100, 101 or 102, so
                            // transferedchat never exceeds transferchat. Example: ten rows in the
                            // window, four with those event ids, give transferchat 10 and
                            // transferedchat 4.
                            sql = "SELECT count(*) FROM messagelog where eventid in(100,101,102) and createtime>@begin and createtime<@end ";
                            sql += " and transferkfid=" + operatorid.ToString();

                            item.transferedchat = CheckData.Check_Int(sh.ExecuteScalar(sql, paramters));

                        }
                        catch (Exception ex)
                        {
                            item = null;
                            LogHelper.Log("GetTransferStatistics 访问消息库，通过 datetime longvisitorid  limit 获取消息 出现异常 " + ex.ToString());
                        }
                        conn.Close();
                    }

                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("GetTransferStatistics 访问消息库，通过 datetime longvisitorid  limit 获取消息 出现异常 " + ex.ToString());
            }
            finally
            {
                rwlock.ExitReadLock();
            }
            return item;
        }

        public StatisticMessageRobot GetRobotMessage(DateTime begin, DateTime end, string operatorid)
        {
            // Stays null when the connection string is missing or a query fails.
            StatisticMessageRobot item = null;
            if (string.IsNullOrEmpty(_ConnectionString))
            {
                LogHelper.Log("GetRobotMessage 访问消息库，获取与机器人对话的数量 链接不能为null");
                return item;
            }
            try
            {
                rwlock.EnterReadLock();
                using (SQLiteConnection conn = new SQLiteConnection(_ConnectionString))
                {
                    using (SQLiteCommand command = new SQLiteCommand())
                    {
                        conn.Open();
                        command.Connection = conn;
                        SQLiteHelper sh = new SQLiteHelper(command);

                        try
                        {
                            Dictionary<string, object> paramters = new Dictionary<string, object>();
                            paramters.Add("@begin", begin);
                            paramters.Add("@end", end);
                            // A null operatorid is replaced by an empty string, so the parameter
                            // always carries a string value.
                            paramters.Add("@operatorid", operatorid ?? string.Empty);

                            string sql = "";
                            item = new StatisticMessageRobot();

                            // Counts distinct sessions, not messages: many logtype 1 rows sent by
                            // the operator in one session add only one.
                            sql = "SELECT count(DISTINCT(sessionid)) FROM messagelist where  sender=@operatorid and createtime>@begin and createtime<@end and logtype=1";
                            item.directcount = CheckData.Check_Int(sh.ExecuteScalar(sql, paramters));

                            sql = "SELECT count(DISTINCT(sessionid)) FROM messagelist where  sender=@operatorid and createtime>@begin and createtime<@end and logtype=2";
                            item.unknowncount = CheckData.Check_Int(sh.ExecuteScalar(sql, paramters));

                            // The sum counts a session once per logtype. Example: sessions A and B
                            // have logtype 1 rows and B and C have logtype 2 rows, so directcount
                            // 2 and unknowncount 2 give answercount 4, although only three
                            // sessions took part.
                            item.answercount = item.directcount + item.unknowncount;

                        }
                        catch (Exception ex)
                        {
                            // Set to null so that a failure during either count never returns a
                            // partly filled result.
                            item = null;
                            LogHelper.Log("GetRobotMessage 访问消息库，获取与机器人对话的数量 出现异常 " + ex.ToString());
                        }
                        conn.Close();
                    }

                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("GetRobotMessage 访问消息库，获取与机器人对话的数量 出现异常 " + ex.ToString());
            }
            finally
            {
                // Releases the shared read lock taken at the start of the try.
                rwlock.ExitReadLock();
            }
            return item;
        }


        
    }
}
