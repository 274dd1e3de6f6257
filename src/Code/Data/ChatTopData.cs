/*
 * Stores and reads per-visitor chat pinning records in the local SQLite table support_chattop,
 * which has the columns visitorid, istop, settime and operatorid. Each method opens its own
 * connection, runs one statement through SQLiteHelper and closes the connection again. Failures
 * are logged instead of thrown, so callers get false or null back. One static reader/writer lock
 * is shared by every instance. Set and remove take it exclusively, while the two lookups take it
 * in shared mode, so reads can overlap each other but never a write made through this class.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using System.Data.SQLite;
using WCClient.Code.Common;
using WCClient.Code.Models;

namespace WCClient.Code.Data
{
    public class ChatTopData : BaseData
    {
        /// <summary>
        /// Passes the ChatTop schema and the database file name to BaseData. Every method below
        /// checks the inherited _ConnectionString and does nothing but log when it is empty.
        /// </summary>
        public ChatTopData() : base(LocalSchema.ChatTop, "chattop.db")
        {
        }
        /// <summary>
        /// Because the lock is static, separate ChatTopData instances still serialize their writes
        /// against one another. A write lock is held for the whole open, transaction and close
        /// sequence.
        /// </summary>
        static System.Threading.ReaderWriterLockSlim dataLocker = new System.Threading.ReaderWriterLockSlim();
        /// <summary>
        /// 设置消息置顶(添加操作)
        /// </summary>
        /// <param name="item">置顶项</param>
        public bool SetChatTopItem(ChatTopItem item)
        {
            bool success = false;
            // A null item returns false without any log entry. Only an empty connection string is
            // logged, in the else-if branch below.
            if (!string.IsNullOrEmpty(_ConnectionString) && item != null)
            {
                dataLocker.EnterWriteLock();
                try
                {
                    using (System.Data.SQLite.SQLiteConnection conn = new SQLiteConnection(_ConnectionString))
                    {
                        using (System.Data.SQLite.SQLiteCommand cmd = new System.Data.SQLite.SQLiteCommand())
                        {
                            conn.Open();
                            cmd.Connection = conn;
                            SQLiteHelper help = new SQLiteHelper(cmd);
                            // The single statement runs inside a transaction, so a failure in
                            // Execute is rolled back in the inner catch before the connection
                            // closes.
                            help.BeginTransaction();
                            try
                            {
                                string CommandText = "";
                                Dictionary<string, object> dic = new Dictionary<string, object>();
                                dic.Add("visitorid", item.visitorid);
                                dic.Add("istop", item.istop);
                                dic.Add("settime", item.settime);
                                dic.Add("operatorid", item.operatorid);
                                // SQLite's REPLACE deletes any existing row that conflicts on a
                                // unique constraint and then inserts the new row. Calling this
                                // again for the same visitor therefore overwrites the earlier
                                // istop, settime and operatorid values instead of failing.
                                CommandText = "replace into support_chattop (visitorid, istop, settime,operatorid)"
                                    + "VALUES (@visitorid,@istop,@settime,@operatorid)";
                                help.Execute(CommandText, dic);
                                help.Commit();
                                // success becomes true only after Commit returns, so a failure in
                                // Execute or Commit leaves the method returning false.
                                success = true;
                            }
                            catch (Exception ex)
                            {
                                LogHelper.Log("Exception：" + ex.ToString());
                                help.Rollback();
                            }
                        }
                        conn.Close();
                    }
                }
                catch (Exception ex)
                {
                    // This outer catch covers failures before the transaction exists, such as
                    // conn.Open throwing. Those are logged and the method still reaches the lock
                    // release below.
                    LogHelper.Log("Exception：" + ex.ToString());
                }
                dataLocker.ExitWriteLock();
            }
            else if (string.IsNullOrEmpty(_ConnectionString))
            {
                LogHelper.Log("无法连接本地置顶数据库！");
            }
            return success;
        }

        /// <summary>
        /// 移除置顶操作
        /// </summary>
        /// <param name="visitorid">访客ID</param>
        public bool RemoveChatTopItem(string visitorid)
        {
            bool success = false;
            if (!string.IsNullOrEmpty(_ConnectionString))
            {
                dataLocker.EnterWriteLock();
                try
                {
                    using (System.Data.SQLite.SQLiteConnection conn = new SQLiteConnection(_ConnectionString))
                    {
                        using (System.Data.SQLite.SQLiteCommand cmd = new System.Data.SQLite.SQLiteCommand())
                        {
                            conn.Open();
                            cmd.Connection = conn;
                            SQLiteHelper help = new SQLiteHelper(cmd);
                            help.BeginTransaction();
                            try
                            {
                                string CommandText = "";
                                Dictionary<string, object> dic = new Dictionary<string, object>();
                                dic.Add("visitorid", visitorid);
                                // Deleting a visitorid that has no row is not an error: the
                                // statement affects zero rows, commits, and the method still
                                // returns true.
                                CommandText = "delete from support_chattop where visitorid=@visitorid";
                                help.Execute(CommandText, dic);
                                help.Commit();
                                success = true;
                            }
                            catch (Exception ex)
                            {
                                LogHelper.Log("Exception：" + ex.ToString());
                                help.Rollback();
                            }
                        }
                        conn.Close();
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Log("Exception：" + ex.ToString());
                }
                dataLocker.ExitWriteLock();
            }
            else
            {
                LogHelper.Log("无法连接本地置顶数据库！");
            }
            return success;
        }

        /// <summary>
        /// 获取消息置顶项
        /// </summary>
        /// <param name="visitorid">访客ID</param>
        /// <returns></returns>
        public ChatTopItem GetChatTopItem(string visitorid)
        {
            // The method returns null in three cases: the connection string is empty, no row
            // matches, or the query throws.
            ChatTopItem result = null;
            if (!string.IsNullOrEmpty(_ConnectionString))
            {
                // A read lock lets several lookups run together but waits while SetChatTopItem or
                // RemoveChatTopItem holds the write lock.
                dataLocker.EnterReadLock();
                try
                {
                    string sql = "Select visitorid, istop, settime,operatorid from support_chattop where visitorid=@visitorid";
                    using (SQLiteConnection conn = new SQLiteConnection(_ConnectionString))
                    {
                        using (System.Data.SQLite.SQLiteCommand cmd = new System.Data.SQLite.SQLiteCommand())
                        {
                            conn.Open();
                            cmd.Connection = conn;

                            Dictionary<string, object> dic = new Dictionary<string, object>();
                            dic.Add("visitorid", visitorid);
                            SQLiteHelper help = new SQLiteHelper(cmd);
                            try
                            {
                                DataTable table = help.Select(sql, dic);
                                if (table != null && table.Rows.Count > 0)
                                {
                                    // Only the first matching row is converted.
                                    // CheckData.RowToModel maps it to a ChatTopItem.
                                    result = CheckData.RowToModel<ChatTopItem>(table.Rows[0]);
                                }
                            }
                            catch (Exception ex)
                            {
                                LogHelper.Log("Exception：" + ex.ToString());
                            }
                        }
                        conn.Close();
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Log("Exception：" + ex.ToString());
                }
                dataLocker.ExitReadLock();
            }
            else
            {
                LogHelper.Log("无法连接本地数据库！");
            }
            return result;
        }
        /// <summary>
        /// 查询置顶列表
        /// </summary>
        public DataTable GetChatTopItemTable(int maxcount = 500)
        {
            DataTable result = null;
            if (!string.IsNullOrEmpty(_ConnectionString))
            {
                dataLocker.EnterReadLock();
                try
                {
                    // The aliases rename the columns in the returned DataTable to visitorId,
                    // IsTop, SetTime and OperatorId, unlike the unaliased names in GetChatTopItem.
                    string sql = "Select visitorid AS visitorId, istop as IsTop, settime AS SetTime, operatorid  AS OperatorId"
                        + " from support_chattop ORDER BY settime DESC LIMIT 0," + maxcount.ToString();
                    using (SQLiteConnection conn = new SQLiteConnection(_ConnectionString))
                    {
                        using (System.Data.SQLite.SQLiteCommand cmd = new System.Data.SQLite.SQLiteCommand())
                        {
                            conn.Open();
                            cmd.Connection = conn;
                            SQLiteHelper help = new SQLiteHelper(cmd);
                            try
                            {
                                // The result stays null if the query throws, so callers must check
                                // for null as well as for an empty table.
                                result = help.Select(sql) as DataTable;
                            }
                            catch (Exception ex)
                            {
                                LogHelper.Log("Exception：" + ex.ToString());
                            }
                        }
                        conn.Close();
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Log("Exception：" + ex.ToString());
                }
                // The read lock is released only after the connection is closed. A concurrent
                // writer therefore never starts while this query is still reading.
                dataLocker.ExitReadLock();
            }
            else
            {
                LogHelper.Log("无法连接本地数据库！");
            }
            return result;
        }
    }
}
