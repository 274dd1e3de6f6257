/*
 * Keeps an in-memory cache of chat sessions, transfer records and cloud tasks in three tables of
 * one static DSSessionCache, all guarded by one static reader-writer lock. Each generic method
 * chooses its table from the simple name of its type argument. It filters rows with DataTable
 * filter and sort strings and maps rows to and from models through extension helpers. Readers hold
 * the read lock and writers the write lock, and writes end with AcceptChanges so added, edited and
 * deleted rows are committed together. Errors are logged and turned into a default result
 * (default(T), false, 0, MinValue or a list) rather than thrown, and timed-out sessions are
 * removed together with their messages, tracks and transfer rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading;
using WCClient.Code.Common;
using WCClient.Code.DS;
using WCClient.Code.Models;

namespace WCClient.Code
{
    /// <summary>
    /// 会话数据的缓存管理器
    /// </summary>
    public class SessionCacheManager
    {
        //会话锁
        private static ReaderWriterLockSlim DBLock;
        //会话虚拟表
        private static DSSessionCache CacheSession;

        #region 静态构造函数
        /// <summary>
        /// Both shared fields are assigned only here, before any static member runs, so every
        /// method can use the lock and the data set without a null check on the lock.
        /// </summary>
        static SessionCacheManager()
        {
            CacheSession = new DSSessionCache();
            DBLock = new ReaderWriterLockSlim();
        }
        #endregion

        #region 过滤条件转义
        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted DataTable filter literal;
        /// for example O'Neil becomes O''Neil, and the filter visitorid='O''Neil' then matches that
        /// exact id. Null is passed through unchanged.
        /// </summary>
        private static string EscapeFilter(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
        #endregion

        #region 清空
        /// <summary>
        /// 清空
        /// </summary>
        public static void Clear()
        {
            try
            {
                DBLock.EnterWriteLock();
                // Clear empties every table of the data set; AcceptChanges afterwards leaves no
                // pending changes, so HasChanges reports false.
                if (CacheSession != null)
                {
                    CacheSession.Clear();
                    CacheSession.AcceptChanges();
                }
            }
            catch (Exception E)
            {
                LogHelper.Log("数据库处理异常：" + E.ToString());
            }
            finally
            {
                DBLock.ExitWriteLock();
            }
        }
        #endregion

        #region 获取单个模块
        /// <summary>
        /// 获取单个模块
        /// </summary>
        /// <typeparam name="T">泛型参数</typeparam>
        /// <param name="where">条件</param>
        /// <returns>请求的模块</returns>
        public static T GetCacheModel<T>(string where = null, string orderby = "") where T : new()
        {
            // default(T) is returned when the table is empty, when no branch matches T, or when
            // the select or the mapping throws.
            T model = default(T);

            DBLock.EnterReadLock();
            try
            {
                // SessionItem and ChartMessageItem both read ChatSession and DummyCloudTaskItem
                // reads CloudTask; any other T, TransferItem included, gets default(T).
                switch (typeof(T).Name)
                {
                    case "SessionItem":
                        // Returning from inside try still runs finally, so the read lock is
                        // released on this early exit too.
                        if (CacheSession.ChatSession == null || CacheSession.ChatSession.Rows.Count == 0) return model;
                        // A null where selects all rows in the given sort order, and
                        // RowsToModel<T> builds one model from the selected rows.
                        model = CacheSession.ChatSession.Select(where, orderby).RowsToModel<T>();
                        break;
                    case "ChartMessageItem":
                        if (CacheSession.ChatSession == null || CacheSession.ChatSession.Rows.Count == 0) return model;
                        model = CacheSession.ChatSession.Select(where, orderby).RowsToModel<T>(); 
                        break;
                    case "DummyCloudTaskItem":
                        if (CacheSession.CloudTask == null || CacheSession.CloudTask.Rows.Count == 0) return model;
                        model = CacheSession.CloudTask.Select(where, orderby).RowsToModel<T>(); 
                        break;
                    default:
                        break;
                }
            }
            catch (Exception E)
            {
                LogHelper.Log("数据库处理异常：" + E.ToString());
            }
            finally
            {
                DBLock.ExitReadLock();
            }
            return model;
        }
        #endregion

        #region 新增单个模块
        /// <summary>
        /// 新增单个模块
        /// </summary>
        /// <typeparam name="T">泛型参数</typeparam>
        /// <param name="item">新增的模块</param>
        /// <returns>成功true失败false</returns>
        public static bool AddCacheModel<T>(T item) where T : new()
        {
            // A null item is refused before the lock is taken, so nothing is written and false
            // comes back.
            if (item == null) return false;
            DBLock.EnterWriteLock();
            try
            {
                DataRow row = null;
                // Each branch is an upsert through that table's Find method: sessions by
                // visitorid, transfers by sessionid and cloud tasks by id; a found row is
                // overwritten in place, otherwise a new row is added.
                switch (typeof(T).Name)
                {
                    case "SessionItem":
                        // ChangeType gives the item as its concrete model so its key field can be
                        // read.
                        var session = item.ChangeType<SessionItem>();
                        if (session != null)
                        {
                            row = CacheSession.ChatSession.FindByvisitorid(session.visitorid);
                            if (row != null)
                            {
                                row.ModifyModel<T>(item);//修改
                            }
                            else
                            {
                                // ImportRow copies the built row into the table, so the stored
                                // copy has to be found again before its istop column can be set.
                                CacheSession.ChatSession.ImportRow(item.ModelToRow<T>());//新增
                                // A newly added session takes its pinned state from the
                                // ChatTopCacheManager entry with the same visitorid, looked up
                                // with an escaped filter; when there is no such entry istop is
                                // left as built from the item.
                                var istop = ChatTopCacheManager.GetCacheModel("visitorid='" + EscapeFilter(session.visitorid) + "'");
                                if (istop != null)
                                {
                                    row = CacheSession.ChatSession.FindByvisitorid(session.visitorid);
                                    if (row != null) row["istop"] = istop.istop;
                                }
                            }
                        }
                        break;
                    case "TransferItem":
                        var transfer = item.ChangeType<TransferItem>();
                        if (transfer != null)
                        {
                            row = CacheSession.TransferSession.FindBysessionid(transfer.sessionid);
                            if (row != null)
                            {
                                row.ModifyModel<T>(item);//修改
                            }
                            else
                            {
                                CacheSession.TransferSession.ImportRow(item.ModelToRow<T>());//新增
                            }
                        }
                        break;
                    case "DummyCloudTaskItem":
                        var task = item.ChangeType<DummyCloudTaskItem>();
                        if (task != null)
                        {
                            row = CacheSession.CloudTask.FindByid(task.id);
                            if (row != null)
                            {
                                row.ModifyModel<T>(item);//修改
                            }
                            else
                            {
                                CacheSession.CloudTask.ImportRow(item.ModelToRow<T>());//新增
                            }
                        }
                        break;
                    default:
                        break;
                }
                // Commits the inserts and edits so no row stays pending; HasChanges skips the call
                // when nothing changed, as for an unlisted T.
                if (CacheSession.HasChanges()) CacheSession.AcceptChanges();
                // true is returned for an unlisted T as well, even though nothing was written.
                return true;
            }
            catch (Exception E)
            {
                LogHelper.Log("数据库处理异常：" + E.ToString());
                return false;
            }
            finally
            {
                DBLock.ExitWriteLock();
            }
        }
        #endregion

        #region 合并单个模块
        /// <summary>
        /// 合并单个模块
        /// </summary>
        /// <typeparam name="T">泛型参数</typeparam>
        /// <param name="item">新增的模块</param>
        /// <param name="ignores">忽略的模块字段</param>
        /// <returns>成功true失败false</returns>
        public static T MergeSessionCacheModel<T>(T item, string ignores = null) where T : new()
        {
            // Returns the session's previous values, or default(T) when the session was new, when
            // T is not SessionItem, or when the merge fails. ignores is passed on to
            // ModifyModelRow.
            T model = default(T);
            if (item == null) return model;
            DBLock.EnterWriteLock();
            try
            {
                switch (typeof(T).Name)
                {
                    case "SessionItem":
                        var session = item.ChangeType<SessionItem>();
                        if (session != null)
                        {
                            // The existing session row is looked up by visitorid, the same key
                            // AddCacheModel uses.
                            DataRow row = CacheSession.ChatSession.FindByvisitorid(session.visitorid);
                            if (row != null)
                            {
                                // The old values are copied into model before ModifyModelRow
                                // changes the row, so the caller receives the state as it was
                                // before the merge.
                                model = row.RowToModel<T>();//返回原始数据
                                row.ModifyModelRow<T>(item, ignores);//修改
                            }
                            else
                            {
                                // A new session leaves model as default(T) and takes istop from
                                // the pin cache exactly as in AddCacheModel.
                                CacheSession.ChatSession.ImportRow(item.ModelToRow<T>());//新增
                                var istop = ChatTopCacheManager.GetCacheModel("visitorid='" + EscapeFilter(session.visitorid) + "'");
                                if (istop != null)
                                {
                                    row = CacheSession.ChatSession.FindByvisitorid(session.visitorid);
                                    if (row != null) row["istop"] = istop.istop;
                                }
                            }
                        }
                        break;
                    default:
                        break;
                }
                // Commits the merged or inserted row while the write lock is still held.
                if (CacheSession.HasChanges()) CacheSession.AcceptChanges();
                return model;
            }
            catch (Exception E)
            {
                LogHelper.Log("数据库处理异常：" + E.ToString());
                return model;
            }
            finally
            {
                DBLock.ExitWriteLock();
            }
        }
        #endregion

        #region 获取最大Ticks
        /// <summary>
        /// 获取最大Ticks
        /// </summary>
        /// <typeparam name="T">泛型参数</typeparam>
        /// <param name="where">条件</param>
        /// <returns>最大值</returns>
        public static long GetMaxTicks<T>(string where = null) where T : new()
        {
            long ticks = 0;
            DBLock.EnterReadLock();
            try
            {
                // Only SessionItem and ChartMessageItem are handled, both over the talktime column
                // of ChatSession; any other T gives 0.
                switch (typeof(T).Name)
                {
                    case "SessionItem":
                        if (CacheSession.ChatSession == null || CacheSession.ChatSession.Rows.Count == 0) return ticks;
                        // Compute gives the largest talktime among rows matching where, and
                        // Check_Long turns that object into the returned long.
                        ticks = CacheSession.ChatSession.Compute("max(talktime)", where).Check_Long();
                        break;
                    case "ChartMessageItem":
                        if (CacheSession.ChatSession == null || CacheSession.ChatSession.Rows.Count == 0) return ticks;
                        ticks = CacheSession.ChatSession.Compute("max(talktime)", where).Check_Long();
                        break;
                    default:
                        break;
                }
            }
            catch (Exception E)
            {
                LogHelper.Log("数据库处理异常：" + E.ToString());
            }
            finally
            {
                DBLock.ExitReadLock();
            }
            return ticks;
        }
        #endregion

        #region 获取会话列表最后更新的时间
        /// <summary>
        ///  获取会话列表最后更新的时间
        /// </summary>
        /// <param name="where">条件</param>
        /// <returns>最大值</returns>
        public static DateTime GetSessionMinLastAccesstime(string where = null)
        {
            DateTime lastAccesstime = DateTime.MinValue;
            DBLock.EnterReadLock();
            try
            {
                // An empty or missing table returns DateTime.MinValue without calling Compute.
                if (CacheSession.ChatSession == null || CacheSession.ChatSession.Rows.Count == 0) return lastAccesstime;
                // Despite the method name, the value is the smallest talktime among rows matching
                // where, converted by Check_DateTime; errors also leave MinValue.
                lastAccesstime = CacheSession.ChatSession.Compute("min(talktime)", where).Check_DateTime();
            }
            catch (Exception E)
            {
                LogHelper.Log("数据库处理异常：" + E.ToString());
            }
            finally
            {
                DBLock.ExitReadLock();
            }
            return lastAccesstime;
        }
        #endregion

        #region 修改单个模块
        /// <summary>
        /// 修改单个模块
        /// </summary>
        /// <typeparam name="T">泛型参数</typeparam>
        /// <param name="dicData">修改的数据</param>
        /// <param name="where">条件</param>
        /// <returns>成功true失败false</returns>
        public static bool UpdateCacheModel<T>(Dictionary<string, object> dicData, string where = null) where T : new()
        {
            DBLock.EnterWriteLock();
            try
            {
                DataColumnCollection columns;
                DataRow[] rows;
                // Every branch runs the same copy: for each matched row, each column whose name is
                // a key in dicData is set to that value, and keys naming no column are ignored.
                // Example: dicData {istop:1, foo:2} on a table with an istop column but no foo
                // column changes only istop.
                switch (typeof(T).Name)
                {
                    case "SessionItem":
                        columns = CacheSession.ChatSession.Columns;
                        rows = CacheSession.ChatSession.Select(where);
                        // No matching row returns false with nothing changed; a null where matches
                        // every row of the table.
                        if (rows == null || rows.Length == 0) return false;
                        foreach (DataRow row in rows)
                        {
                            for (int i = 0; i < columns.Count; i++)
                            {
                                // The empty string is only a placeholder, since TryGetValue sets
                                // data before it is read; a null dicData throws here and the catch
                                // turns that into false.
                                object data = "";
                                if (dicData.TryGetValue(columns[i].ColumnName, out data))
                                {
                                    row[columns[i].ColumnName] = data;
                                }
                            }
                        }
                        break;
                    case "ChartMessageItem":
                        columns = CacheSession.ChatSession.Columns;
                        rows = CacheSession.ChatSession.Select(where);
                        if (rows == null || rows.Length == 0) return false;
                        foreach (DataRow row in rows)
                        {
                            for (int i = 0; i < columns.Count; i++)
                            {
                                object data = "";
                                if (dicData.TryGetValue(columns[i].ColumnName, out data))
                                {
                                    row[columns[i].ColumnName] = data;
                                }
                            }
                        }
                        break;
                    case "DummyCloudTaskItem":
                        columns = CacheSession.CloudTask.Columns;
                        rows = CacheSession.CloudTask.Select(where);
                        if (rows == null || rows.Length == 0) return false;
                        foreach (DataRow row in rows)
                        {
                            for (int i = 0; i < columns.Count; i++)
                            {
                                object data = "";
                                if (dicData.TryGetValue(columns[i].ColumnName, out data))
                                {
                                    row[columns[i].ColumnName] = data;
                                }
                            }
                        }
                        break;
                    default:
                        break;
                }
                // Commits the edited rows; an unlisted T reaches this point with no change and
                // still returns true.
                if (CacheSession.HasChanges()) CacheSession.AcceptChanges();
                return true;
            }
            catch (Exception E)
            {
                LogHelper.Log("数据库处理异常：" + E.ToString());
                return false;
            }
            finally
            {
                DBLock.ExitWriteLock();
            }
        }
        #endregion

        #region 获取列表
        /// <summary>
        /// 获取列表
        /// </summary>
        /// <typeparam name="T">泛型参数</typeparam>
        /// <param name="where">条件</param>
        /// <returns>列表</returns>
        public static List<T> GetCacheList<T>(string where = null, string orderby = "") where T : new()
        {
            // The list is created before the lock so an empty list, not null, comes back on an
            // empty table, an unlisted T or an error.
            List<T> lstItems = new List<T>();
            DBLock.EnterReadLock();
            try
            {
                // SessionItem, ChartMessageItem and DummyMessageItem are all built from
                // ChatSession rows; TransferItem uses TransferSession and DummyCloudTaskItem uses
                // CloudTask.
                switch (typeof(T).Name)
                {
                    case "SessionItem":
                        if (CacheSession.ChatSession == null || CacheSession.ChatSession.Rows.Count == 0) return lstItems;
                        // ConvertHelper<T>.RowsToList maps the selected rows, taken in the orderby
                        // sort, into a new list of T.
                        lstItems = ConvertHelper<T>.RowsToList(CacheSession.ChatSession.Select(where, orderby));
                        break;
                    case "ChartMessageItem":
                        if (CacheSession.ChatSession == null || CacheSession.ChatSession.Rows.Count == 0) return lstItems;
                        lstItems = ConvertHelper<T>.RowsToList(CacheSession.ChatSession.Select(where, orderby));
                        break;
                    case "TransferItem":
                        if (CacheSession.TransferSession == null || CacheSession.TransferSession.Rows.Count == 0) return lstItems;
                        lstItems = ConvertHelper<T>.RowsToList(CacheSession.TransferSession.Select(where, orderby));
                        break;
                    case "DummyMessageItem":
                        if (CacheSession.ChatSession == null || CacheSession.ChatSession.Rows.Count == 0) return lstItems;
                        lstItems = ConvertHelper<T>.RowsToList(CacheSession.ChatSession.Select(where, orderby));
                        break;
                    case "DummyCloudTaskItem":
                        if (CacheSession.CloudTask == null || CacheSession.CloudTask.Rows.Count == 0) return lstItems;
                        lstItems = ConvertHelper<T>.RowsToList(CacheSession.CloudTask.Select(where, orderby));
                        break;
                    default:
                        break;
                }
            }
            catch (Exception E)
            {
                LogHelper.Log("数据库处理异常：" + E.ToString());
            }
            finally
            {
                DBLock.ExitReadLock();
            }
            return lstItems;
        }
        #endregion

        #region 删除单个模块
        /// <summary>
        /// 删除单个模块
        /// </summary>
        /// <typeparam name="T">泛型参数</typeparam>
        /// <param name="where">条件</param>
        /// <returns>成功true失败false</returns>
        public static bool RemoveCacheModel<T>(string where = null) where T : new()
        {
            DBLock.EnterWriteLock();
            try
            {
                DataColumnCollection columns;
                DataRow[] rows;
                // SessionItem, TransferItem and DummyCloudTaskItem each delete from their own
                // table; any other T deletes nothing.
                switch (typeof(T).Name)
                {
                    case "SessionItem":
                        columns = CacheSession.ChatSession.Columns;
                        // A null where selects every row, so RemoveCacheModel<SessionItem>()
                        // with no argument deletes every session.
                        rows = CacheSession.ChatSession.Select(where);
                        // Nothing matching returns false; as in UpdateCacheModel, an unlisted T
                        // still returns true.
                        if (rows == null || rows.Length == 0) return false;
                        // Delete only marks each row; the AcceptChanges below is what takes the
                        // marked rows out of the table.
                        for (int i = 0; i < rows.Length; i++) rows[i].Delete();
                        break;
                    case "TransferItem":
                        columns = CacheSession.TransferSession.Columns;
                        rows = CacheSession.TransferSession.Select(where);
                        if (rows == null || rows.Length == 0) return false;
                        for (int i = 0; i < rows.Length; i++) rows[i].Delete();
                        break;
                    case "DummyCloudTaskItem":
                        columns = CacheSession.CloudTask.Columns;
                        rows = CacheSession.CloudTask.Select(where);
                        if (rows == null || rows.Length == 0) return false;
                        for (int i = 0; i < rows.Length; i++) rows[i].Delete();
                        break;
                    default:
                        break;
                }
                // Without this step deleted rows would remain in the table in the Deleted state
                // and HasChanges would stay true.
                if (CacheSession.HasChanges()) CacheSession.AcceptChanges();
                return true;
            }
            catch (Exception E)
            {
                LogHelper.Log("数据库处理异常：" + E.ToString());
                return false;
            }
            finally
            {
                DBLock.ExitWriteLock();
            }
        }
        #endregion

        #region 获取列表数量
        /// <summary>
        /// 获取列表数量
        /// </summary>
        /// <typeparam name="T">泛型参数</typeparam>
        /// <param name="where">条件</param>
        /// <returns>数量</returns>
        public static int GetCacheCount<T>(string where = null) where T : new()
        {
            // Count(ID) counts non-null ID values among the rows that match where. Only
            // TransferItem and SessionItem are counted; any other T gives 0.
            int count = 0;
            DBLock.EnterReadLock();
            try
            {
                switch (typeof(T).Name)
                {
                    case "TransferItem":
                        if (CacheSession.TransferSession == null || CacheSession.TransferSession.Rows.Count == 0) return count;
                        // Compute counts transfer rows matching where, and Check_Int turns the
                        // result into the returned int.
                        count = CacheSession.TransferSession.Compute("Count(ID)", where).Check_Int();
                        break;
                    case "SessionItem":
                        if (CacheSession.ChatSession == null || CacheSession.ChatSession.Rows.Count == 0) return count;
                        // For sessions the count is of non-null visitorid values among the rows
                        // matching where, not of ID.
                        count = CacheSession.ChatSession.Compute("Count(visitorid)", where).Check_Int();
                        break;
                    default:
                        break;
                }
            }
            catch (Exception E)
            {
                LogHelper.Log("数据库处理异常：" + E.ToString());
            }
            finally
            {
                DBLock.ExitReadLock();
            }
            return count;
        }
        #endregion

        #region 清除大于超时时间的会话
        /// <summary>
        /// 清除大于超时时间的会话超过了访问超时时间。
        /// </summary>
        /// <param name="timeout">失联超时时间</param>
        /// <returns>被清除会话的访客列表</returns>
        public static List<string> ClearTimeoutSessions(DateTime timeout)
        {
            // Holds the visitor ids of removed sessions, each id once, and is returned even when
            // nothing times out.
            List<string> lstOpens = new List<string>();
            // The write lock is held for the whole sweep, including the calls that clear messages
            // and tracks in the other managers.
            DBLock.EnterWriteLock();
            try
            {
                // Selects sessions with tstate 1 whose lastaccesstime is earlier than timeout,
                // newest first, so the returned ids run from the most recently accessed; the
                // timeout is written into the filter as text through DateTime.ToString().
                DataRow[] rows = CacheSession.ChatSession.Select("tstate = 1 and lastaccesstime < '" + timeout.ToString() + "'", "lastaccesstime desc");
                // No match returns the empty list without touching the tables.
                if (rows.Length == 0) return lstOpens;
                long fkey = 0;
                string servicer = string.Empty;
                for (int i = 0; i < rows.Length; i++)
                {
                    // ID and visitorid are read before Delete because a row marked deleted no
                    // longer exposes its current values.
                    fkey = rows[i]["ID"].Check_Long();
                    servicer = rows[i]["visitorid"].Check_String();
                    // One visitor can own several timed-out sessions, so Contains keeps each
                    // visitor id only once in the result.
                    if (!lstOpens.Contains(servicer))
                    {
                        lstOpens.Add(servicer);
                    }
                    //删除会话
                    rows[i].Delete();
                    //删除消息
                    MessageCacheManager.ClearMessages(fkey, servicer);
                    //删除轨迹
                    TrackCacheManager.ClearTracks(fkey, servicer);
                    //删除同名转移列表（转移表按 sessionid 存取，没有 fkey、visitorid 列）
                    DataRow[] delRows = CacheSession.TransferSession.Select("sessionid=" + fkey);
                    // Transfer rows whose sessionid equals the removed session's ID are marked
                    // deleted too; fkey is a long, so the filter compares it as an unquoted
                    // number.
                    for (int j = 0; j < delRows.Length; j++)
                    {
                        delRows[j].Delete();
                    }
                }
                // One commit after the loop takes out every session and transfer row marked
                // deleted above.
                if (CacheSession.HasChanges()) CacheSession.AcceptChanges();
            }
            catch (Exception E)
            {
                LogHelper.Log("数据库处理异常：" + E.ToString());
            }
            finally
            {
                DBLock.ExitWriteLock();
            }
            // After an exception the visitor ids gathered up to that point are still returned.
            return lstOpens;
        }
        #endregion
    }
}
