/*
 * Keeps per-month synchronization progress in the synmark table of the history database, with one
 * row per datamonth value. One read method loads the row for a month. When no row exists it
 * returns an unsaved blank item carrying that month. Four write methods each upsert their own
 * column group: the session group (historynumber, historyreadline, historyticks) and the editlog,
 * operatorlog and replylog read-line and ticks pairs. Every method opens its own SQLite connection
 * from the inherited connection string and runs under one static reader-writer lock. Failures are
 * logged and returned as null or false rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.Linq;
using System.Threading;
using WCClient.Code.Common;
using WCClient.Code.Models;

namespace WCClient.Code.Data.History
{
    /// <summary>
    /// The connection string comes from BaseData, and each method returns null or false at once
    /// when it is null or empty.
    /// </summary>
    public class HSynMarkData : BaseData
    {
        /// <summary>
        /// Binds the base class to the History schema and the history.db file, which is where
        /// _ConnectionString comes from.
        /// </summary>
        public HSynMarkData() : base(LocalSchema.History, "history.db")
        {
        }
        /// <summary>
        /// Static, so every instance shares it: reads may overlap, while writes through this class
        /// are exclusive across the whole process. It uses the default no-recursion policy, so a
        /// thread holding the lock inside one of these methods must not call another of them, or
        /// the nested Enter call throws.
        /// </summary>
        private static ReaderWriterLockSlim m_RWLock = new ReaderWriterLockSlim();

        #region 会话
        /// <summary>
        /// Returns the stored row for dm, or a new HistorySynMarkItem with only datamonth set when
        /// no row matches. It returns null when the connection string is empty or the query throws,
        /// so callers must tell null apart from a fresh item. A fresh item is not written to the
        /// table until an update method is called with it.
        /// </summary>
        public HistorySynMarkItem GetSynMarkItem(DateTime dm)
        {
            HistorySynMarkItem synMarkItem = null;
            if (string.IsNullOrEmpty(this._ConnectionString))
            {
                LogHelper.Log("GetSynMarkItem ConnectionString is empty");
                return synMarkItem;
            }
            try
            {
                // Read lock only: several threads may load marks at once, but none can do so while
                // an update holds the write lock.
                m_RWLock.EnterReadLock();
                // Matching is exact equality on the stored value, so dm must be the same DateTime
                // the update methods wrote, not just any moment inside that month.
                string strCmd = "select * from synmark where datamonth=@datamonth ";
                using (SQLiteConnection dbConnection = new SQLiteConnection(_ConnectionString))
                {
                    using (SQLiteCommand dbCommand = new SQLiteCommand())
                    {
                        dbConnection.Open();
                        dbCommand.Connection = dbConnection;
                        Dictionary<string, object> cmdParams = new Dictionary<string, object>();
                        cmdParams.Add("@datamonth", dm);
                        SQLiteHelper sQLiteHelper = new SQLiteHelper(dbCommand);
                        
                        try
                        {
                            DataTable dt = sQLiteHelper.Select(strCmd, cmdParams);
                            // If several rows share the month, only the first returned row is
                            // mapped, and a null or empty table counts as no row.
                            if (dt != null && dt.Rows.Count > 0) {
                                synMarkItem = CheckData.RowToModel<HistorySynMarkItem>(dt.Rows[0]);
                            } else {
                                synMarkItem = new HistorySynMarkItem();
                                synMarkItem.datamonth = dm;

                            }
                        }
                        catch (Exception ex)
                        {
                            // The exception is swallowed here, which leaves synMarkItem null
                            // rather than a blank item.
                            LogHelper.Log("GetSynMarkItem Exception:" + ex.ToString());
                        }
                        dbConnection.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("GetSynMarkItem Exception:" + ex.ToString());
            }
            finally
            {
                // Released in finally so that a throwing query does not leave later readers or
                // writers blocked.
                m_RWLock.ExitReadLock();
            }
            return synMarkItem;
        }

        //更新会话
        public bool UpdateSessionSynMarkItem(HistorySynMarkItem mark)
        {
            // This upsert pattern is shared by all four update methods. An UPDATE of just this
            // method's columns for mark.datamonth runs first, and only if it touched zero rows
            // does an INSERT add a new row, both inside one transaction under the write lock. The
            // result is true when either statement affected at least one row, and false on an
            // empty connection string or any exception.
            bool executeResult = false;
            if (string.IsNullOrEmpty(this._ConnectionString))
            {
                LogHelper.Log("UpdateSessionSynMarkItem ConnectionString is empty");
                return false;
            }
            try
            {
                // The write lock also excludes readers, so GetSynMarkItem never sees the state
                // between an UPDATE that matched nothing and the INSERT that follows it.
                m_RWLock.EnterWriteLock();
                string strCmd = string.Empty;
                using (SQLiteConnection dbConnection = new SQLiteConnection(_ConnectionString))
                {
                    dbConnection.Open();
                    using (SQLiteTransaction dbTransaction = (SQLiteTransaction)dbConnection.BeginTransaction())
                    {
                        using (SQLiteCommand dbCommand = new SQLiteCommand(dbConnection))
                        {
                            Dictionary<string, object> cmdParams = new Dictionary<string, object>();
                            // One parameter dictionary serves both the UPDATE and the INSERT, so
                            // every placeholder in either statement needs a key here.
                            cmdParams.Add("@datamonth", mark.datamonth);
                            cmdParams.Add("@historynumber", mark.historynumber);
                            cmdParams.Add("@historyreadline", mark.historyreadline);
                            cmdParams.Add("@historyticks", mark.historyticks);
                            SQLiteHelper sQLiteHelper = new SQLiteHelper(dbCommand);
                            
                            try
                            {
                                // Only the session columns are set, so an existing row keeps its
                                // log read-line and ticks values and the four update methods can
                                // advance independently on the same month row.
                                strCmd = "update synmark set historynumber=@historynumber,historyreadline=@historyreadline,historyticks=@historyticks where datamonth=@datamonth";
                                int affectedRow = 0;
                                affectedRow = sQLiteHelper.ExecuteNonQuery(strCmd, cmdParams);
                                // Zero rows means no row exists for this month yet. Example: on
                                // the first save for a new month the UPDATE returns 0, the INSERT
                                // returns 1 and the result is true; a later save for that month
                                // gets 1 from the UPDATE and skips the INSERT.
                                if (affectedRow == 0)
                                {
                                    // The new row receives only these columns, and the other
                                    // columns hold whatever defaults the table defines until their
                                    // own update method runs.
                                    strCmd = "insert into synmark (datamonth,historynumber,historyreadline,historyticks) values(@datamonth,@historynumber,@historyreadline,@historyticks)";
                                    affectedRow = sQLiteHelper.ExecuteNonQuery(strCmd, cmdParams);
                                }
                                dbTransaction.Commit();
                                // Set only after Commit returned without throwing. If several rows
                                // share the month, the UPDATE count exceeds 1 and still yields
                                // true.
                                executeResult = affectedRow > 0;
                            }
                            catch (Exception ex)
                            {
                                LogHelper.Log("UpdateSessionSynMarkItem Exception:" + ex.ToString());
                                // Undoes a partial UPDATE or INSERT so the month row is not left
                                // half written, and executeResult stays false.
                                dbTransaction.Rollback();
                            }
                        }
                    }
                    dbConnection.Close();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("UpdateSessionSynMarkItem Exception:" + ex.ToString());
            }
            finally
            {
                // The lock is held across the open, both statements and the commit, so two writers
                // for the same month cannot both see zero rows and insert duplicate rows through
                // this class.
                m_RWLock.ExitWriteLock();
            }
            return executeResult;
        }

        /// <summary>
        /// Same upsert as the session method, but it touches only editlogreadline and editlogticks
        /// for mark.datamonth and ignores every other field of mark.
        /// </summary>
        public bool UpdateEditLogSynMarkItem(HistorySynMarkItem mark)
        {
            bool executeResult = false;
            if (string.IsNullOrEmpty(this._ConnectionString))
            {
                LogHelper.Log("UpdateEditLogSynMarkItem ConnectionString is empty");
                return false;
            }
            try
            {
                m_RWLock.EnterWriteLock();
                string strCmd = string.Empty;
                using (SQLiteConnection dbConnection = new SQLiteConnection(_ConnectionString))
                {
                    dbConnection.Open();
                    using (SQLiteTransaction dbTransaction = (SQLiteTransaction)dbConnection.BeginTransaction())
                    {
                        using (SQLiteCommand dbCommand = new SQLiteCommand(dbConnection))
                        {
                            Dictionary<string, object> cmdParams = new Dictionary<string, object>();
                            cmdParams.Add("@datamonth", mark.datamonth);
                            cmdParams.Add("@editlogreadline", mark.editlogreadline);
                            cmdParams.Add("@editlogticks", mark.editlogticks);
                            SQLiteHelper sQLiteHelper = new SQLiteHelper(dbCommand);
                            
                            try
                            {
                                // An existing row keeps its session, operatorlog and replylog
                                // columns untouched.
                                strCmd = "update synmark set editlogreadline=@editlogreadline,editlogticks=@editlogticks where datamonth=@datamonth";
                                int affectedRow = 0;
                                affectedRow = sQLiteHelper.ExecuteNonQuery(strCmd, cmdParams);
                                if (affectedRow == 0)
                                {
                                    // If the first save for a month comes through this method, it
                                    // creates the row with only datamonth and the editlog pair
                                    // set.
                                    strCmd = "insert into synmark (datamonth,editlogreadline,editlogticks) values(@datamonth,@editlogreadline,@editlogticks)";
                                    affectedRow = sQLiteHelper.ExecuteNonQuery(strCmd, cmdParams);
                                }
                                dbTransaction.Commit();
                                executeResult = affectedRow > 0;
                            }
                            catch (Exception ex)
                            {
                                LogHelper.Log("UpdateEditLogSynMarkItem Exception:" + ex.ToString());
                                dbTransaction.Rollback();
                            }
                        }
                    }
                    dbConnection.Close();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("UpdateEditLogSynMarkItem Exception:" + ex.ToString());
            }
            finally
            {
                m_RWLock.ExitWriteLock();
            }
            return executeResult;
        }

        /// <summary>
        /// Upserts only operatorlogreadline and operatorlogticks for mark.datamonth, under the same
        /// lock, transaction and true/false rules as the other update methods.
        /// </summary>
        public bool UpdateOperatorLogSynMarkItem(HistorySynMarkItem mark)
        {
            bool executeResult = false;
            if (string.IsNullOrEmpty(this._ConnectionString))
            {
                LogHelper.Log("UpdateOperatorLogSynMarkItem ConnectionString is empty");
                return false;
            }
            try
            {
                m_RWLock.EnterWriteLock();
                string strCmd = string.Empty;
                using (SQLiteConnection dbConnection = new SQLiteConnection(_ConnectionString))
                {
                    dbConnection.Open();
                    using (SQLiteTransaction dbTransaction = (SQLiteTransaction)dbConnection.BeginTransaction())
                    {
                        using (SQLiteCommand dbCommand = new SQLiteCommand(dbConnection))
                        {
                            Dictionary<string, object> cmdParams = new Dictionary<string, object>();
                            cmdParams.Add("@datamonth", mark.datamonth);
                            cmdParams.Add("@operatorlogreadline", mark.operatorlogreadline);
                            cmdParams.Add("@operatorlogticks", mark.operatorlogticks);
                            SQLiteHelper sQLiteHelper = new SQLiteHelper(dbCommand);
                            
                            try
                            {
                                strCmd = "update synmark set operatorlogreadline=@operatorlogreadline,operatorlogticks=@operatorlogticks where datamonth=@datamonth";
                                int affectedRow = 0;
                                affectedRow = sQLiteHelper.ExecuteNonQuery(strCmd, cmdParams);
                                if (affectedRow == 0)
                                {
                                    // A row created here sets only datamonth and the operatorlog
                                    // pair, and the session, editlog and replylog columns wait for
                                    // their own methods.
                                    strCmd = "insert into synmark (datamonth,operatorlogreadline,operatorlogticks) values(@datamonth,@operatorlogreadline,@operatorlogticks)";
                                    affectedRow = sQLiteHelper.ExecuteNonQuery(strCmd, cmdParams);
                                }
                                dbTransaction.Commit();
                                executeResult = affectedRow > 0;
                            }
                            catch (Exception ex)
                            {
                                LogHelper.Log("UpdateOperatorLogSynMarkItem Exception:" + ex.ToString());
                                dbTransaction.Rollback();
                            }
                        }
                    }
                    dbConnection.Close();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("UpdateOperatorLogSynMarkItem Exception:" + ex.ToString());
            }
            finally
            {
                m_RWLock.ExitWriteLock();
            }
            return executeResult;
        }

        /// <summary>
        /// Upserts only replylogreadline and replylogticks for mark.datamonth, with the same
        /// locking, rollback and result rules as the other update methods.
        /// </summary>
        public bool UpdateReplyLogSynMarkItem(HistorySynMarkItem mark)
        {
            bool executeResult = false;
            if (string.IsNullOrEmpty(this._ConnectionString))
            {
                LogHelper.Log("replylogticks");
                return false;
            }
            try
            {
                m_RWLock.EnterWriteLock();
                string strCmd = string.Empty;
                using (SQLiteConnection dbConnection = new SQLiteConnection(_ConnectionString))
                {
                    dbConnection.Open();
                    using (SQLiteTransaction dbTransaction = (SQLiteTransaction)dbConnection.BeginTransaction())
                    {
                        using (SQLiteCommand dbCommand = new SQLiteCommand(dbConnection))
                        {
                            Dictionary<string, object> cmdParams = new Dictionary<string, object>();
                            cmdParams.Add("@datamonth", mark.datamonth);
                            cmdParams.Add("@replylogreadline", mark.replylogreadline);
                            cmdParams.Add("@replylogticks", mark.replylogticks);
                            SQLiteHelper sQLiteHelper = new SQLiteHelper(dbCommand);
                            
                            try
                            {
                                // The other column groups on an existing month row are left as
                                // they are.
                                strCmd = "update synmark set replylogreadline=@replylogreadline,replylogticks=@replylogticks where datamonth=@datamonth";
                                int affectedRow = 0;
                                affectedRow = sQLiteHelper.ExecuteNonQuery(strCmd, cmdParams);
                                if (affectedRow == 0)
                                {
                                    // The month row may first be created here, and then the
                                    // session and other log columns stay at their table defaults
                                    // until their own methods run.
                                    strCmd = "insert into synmark (datamonth,replylogreadline,replylogticks) values(@datamonth,@replylogreadline,@replylogticks)";
                                    affectedRow = sQLiteHelper.ExecuteNonQuery(strCmd, cmdParams);
                                }
                                dbTransaction.Commit();
                                executeResult = affectedRow > 0;
                            }
                            catch (Exception ex)
                            {
                                LogHelper.Log("UpdateReplyLogSynMarkItem Exception:" + ex.ToString());
                                dbTransaction.Rollback();
                            }
                        }
                    }
                    dbConnection.Close();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("UpdateReplyLogSynMarkItem Exception:" + ex.ToString());
            }
            finally
            {
                // Released in finally after the transaction is committed or rolled back, so that
                // waiting readers and writers can proceed.
                m_RWLock.ExitWriteLock();
            }
            // False covers an empty connection string, an exception that was rolled back, or both
            // statements affecting no rows.
            return executeResult;
        }
        #endregion
    }
}
