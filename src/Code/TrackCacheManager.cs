/*
 * Keeps one process-wide in-memory DataSet of ChatTrack rows, guarded by one static reader-writer
 * lock. Writers (clear, add, update, delete) take the write lock, change the ChatTrack table and
 * then call AcceptChanges, so pending changes are committed and deleted rows leave the table.
 * Readers take the read lock and query with DataTable filter and sort expressions. Generic methods
 * act only when T's type name is TmpTrackItem. Every method catches its own exceptions and logs
 * them rather than throwing, returning false, zero or an empty list where it has a result.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading;
using WCClient.Code.Common;

namespace WCClient.Code
{
    /// <summary>
    /// ChatTrack表缓存管理
    /// </summary>
    public class TrackCacheManager
    {
        /// <summary>
        /// DataSet读写锁
        /// </summary>
        static ReaderWriterLockSlim _SynLock;

        /// <summary>
        /// DataSet缓存
        /// </summary>
        static DS.DSTrackCache _dataCache;

        /// <summary>
        /// 构造
        /// </summary>
        static TrackCacheManager()
        {
            // Created once by the static constructor. The default ReaderWriterLockSlim is
            // non-recursive, so a method holding one of its locks must not call another method of
            // this class.
            _SynLock = new ReaderWriterLockSlim();
            _dataCache = new DS.DSTrackCache();
        }

        /// <summary>
        /// 清理缓存
        /// </summary>
        public static void Clear()
        {
            _SynLock.EnterWriteLock();
            try
            {
                if (_dataCache != null)
                {
                    // Clear empties every table in the DataSet, and AcceptChanges leaves it with
                    // no pending changes.
                    _dataCache.Clear();
                    _dataCache.AcceptChanges();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("清理数据库缓存异常：" + ex.ToString());
            }
            finally
            {
                _SynLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// 将创建好的ChatTrack对象缓存进行缓存
        /// </summary>
        public static bool AddCacheModel<T>(T item) where T : new()
        {
            // The null test runs before the lock is taken, so a null item returns false without
            // blocking.
            if (item == null) return false;
            _SynLock.EnterWriteLock();
            try
            {
                // The switch keys on the simple type name, so a TmpTrackItem class from any
                // namespace matches.
                string tabName = typeof(T).Name;
                switch (tabName)
                {
                    case "TmpTrackItem":
                        // ImportRow copies the row into ChatTrack. A T whose type name is not
                        // TmpTrackItem adds nothing but still returns true.
                        _dataCache.ChatTrack.ImportRow(item.ModelToRow());
                        break;
                }
                // Committing here marks the imported row Unchanged, so no pending changes are
                // carried between successful calls.
                if (_dataCache.HasChanges()) _dataCache.AcceptChanges();
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Log("数据库缓存AddCacheModel异常：" + ex.ToString());
                return false;
            }
            finally
            {
                _SynLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// 更新频道refer信息
        /// </summary>
        /// <param name="where"></param>
        /// <param name="refer"></param>
        /// <returns></returns>
        public static bool UpdatePageRefer(string where, string refer)
        {
            _SynLock.EnterWriteLock();
            try
            {
                // Select takes a DataTable filter expression, and a null or empty where matches
                // every row. The result is already a DataRow[], so the cast keeps the same array.
                var rows = _dataCache.ChatTrack.Select(where) as DataRow[];
                if (rows == null || rows.Length == 0)
                {
                    // When no row matches, the method returns false and leaves the cache
                    // unchanged.
                    return false;
                }

                foreach (var item in rows)
                {
                    // Every matching row gets the same refer value. If there is no refer column,
                    // the indexer throws, which is logged and returns false.
                    item["refer"]=refer;
                }
                if (_dataCache.HasChanges()) _dataCache.AcceptChanges();
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Log("数据库缓存UpdateCacheModel异常：" + ex.ToString());
                return false;
            }
            finally
            {
                _SynLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// 修改数据，数值型的字段默认需要传入2个值
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="dicData">需要修改的数据</param>
        /// <param name="where">修改的条件，为空表示修改所有的缓存数据　</param>
        /// <returns></returns>
        public static bool UpdateCacheModel<T>(Dictionary<string, object> dicData, string where = null) where T : new()
        {
            _SynLock.EnterWriteLock();
            try
            {
                string tabName = typeof(T).Name;
                switch (tabName)
                {
                    case "TmpTrackItem":
                        var Columns = _dataCache.ChatTrack.Columns;
                        // A null where, the default, selects every row, so the dictionary is then
                        // applied to the whole cache.
                        var rows = _dataCache.ChatTrack.Select(where);
                        if (rows == null || rows.Length == 0)
                        {
                            return false;
                        }
                        //修改列的数据，只修改真实存在的列的数值
                        foreach (var row in rows)
                        {
                            // Looping over the table's columns rather than the dictionary keys
                            // means keys with no matching column are ignored. For example, {refer:
                            // "x", foo: 1} writes only refer when refer is a column and foo is
                            // not.
                            for (int i = 0; i < Columns.Count; i++)
                            {
                                // TryGetValue always assigns value, so this empty string is never
                                // what gets written.
                                object value = "";
                                if (dicData.TryGetValue(Columns[i].ColumnName, out value))
                                {
                                    row[Columns[i].ColumnName] = value;
                                }
                            }
                        }
                        break;
                }
                //修改之后重置数据
                if (_dataCache.HasChanges()) _dataCache.AcceptChanges();
                // A T other than TmpTrackItem falls through the switch and still returns true with
                // nothing changed.
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Log("数据库缓存UpdateCacheModel异常：" + ex.ToString());
                return false;
            }
            finally
            {
                _SynLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// 获取指定表的最大时间戳
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="where"></param>
        /// <returns></returns>
        public static long GetMaxTicks<T>(string where = null) where T : new()
        {
            long maxTicks = 0;
            // Readers share the lock with each other but wait for any writer, so the maximum is
            // taken over a table no writer is changing.
            _SynLock.EnterReadLock();
            try
            {
                string tabName = typeof(T).Name;
                switch (tabName)
                {
                    case "TmpTrackItem":
                        // An empty table returns 0 before Compute runs, and the finally block
                        // still releases the read lock.
                        if (_dataCache.ChatTrack == null || _dataCache.ChatTrack.Rows.Count == 0)
                            return maxTicks;
                        // Compute takes MAX over the rows matching where, or over all rows when
                        // where is null. If none match it yields DBNull, and Check_Long converts
                        // the result to a long.
                        maxTicks = ((object)_dataCache.ChatTrack.Compute("MAX(ticks)", where)).Check_Long();
                        break;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("获取数据最大时间戳异常：" + ex.ToString());
            }
            finally
            {
                _SynLock.ExitReadLock();
            }
            // An exception leaves maxTicks at 0, because the assignment never completes.
            return maxTicks;
        }


        /// <summary>
        /// 通过泛型查询对应的列表
        /// </summary>
        /// <typeparam name="T">泛型类，只能是树形结构的泛型</typeparam>
        /// <param name="where">查询条件 json.chatid=1234567890</param>
        /// <param name="orderby">排序条件 ticks DESC</param>
        public static List<T> GetCacheList<T>(string where = null, string orderby = "") where T : new()
        {
            List<T> listData = new List<T>();
            _SynLock.EnterReadLock();
            try
            {
                string tabName = typeof(T).Name;
                switch (tabName)
                {
                    case "TmpTrackItem":
                        if (_dataCache.ChatTrack == null || _dataCache.ChatTrack.Rows.Count == 0)
                            return listData;
                        // orderby is a DataTable sort expression such as ticks DESC, and an empty
                        // string applies no sort.
                        listData = _dataCache.ChatTrack.Select(where, orderby).RowsToList<T>();
                        break;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("数据库查询异常：" + ex.ToString());
            }
            finally
            {
                _SynLock.ExitReadLock();
            }
            // An exception or an empty table yields the empty list created above, never null.
            return listData;
        }

        /// <summary>
        /// 展示的轨迹:获取时间最大的数据
        /// </summary>
        /// <param name="where"></param>
        /// <param name="orderby"></param>
        /// <returns></returns>
        public static List<Models.TmpTrackItem> GetDisplayTracks(string where, ref long maxticks, string orderby = "ticks ASC")
        {
            List<Models.TmpTrackItem> listData = new List<Models.TmpTrackItem>();
            _SynLock.EnterReadLock();
            try
            {
                if (_dataCache.ChatTrack == null || _dataCache.ChatTrack.Rows.Count == 0)
                    return listData;
                listData = _dataCache.ChatTrack.Select(where, orderby).RowsToList<Models.TmpTrackItem>();
                // maxticks is written only when rows are returned, so the caller's previous value
                // survives an empty result or an exception.
                if (listData.Count > 0)
                {
                    // The last element holds the largest ticks only because of the ticks ASC
                    // default. For example, ticks 100, 250 and 300 sorted ascending give maxticks
                    // 300, while passing ticks DESC would give 100.
                    maxticks = listData[listData.Count - 1].ticks;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("数据库查询异常：" + ex.ToString());
            }
            finally
            {
                _SynLock.ExitReadLock();
            }
            return listData;
        }

        /// <summary>
        /// 删除人员的轨迹
        /// </summary>
        /// <param name="sessionid"></param>
        /// <param name="visitorid"></param>
        /// <returns></returns>
        public static bool ClearTracks(long sessionid,string visitorid)
        {
            _SynLock.EnterWriteLock();
            try
            {
                // sessionid is compared as a quoted string. A null visitorid is treated as empty,
                // and each single quote is doubled, which is the escape for DataTable string
                // literals, so ab'c becomes 'ab''c'.
                var rows = _dataCache.ChatTrack.Select("sessionid='" + sessionid + "' AND visitorid='" + (visitorid ?? "").Replace("'", "''") + "'") as DataRow[];
                for (int i = 0; i < rows.Length; i++)
                {
                    // Delete only marks each row as Deleted, and the AcceptChanges below removes
                    // them from the table.
                    rows[i].Delete();
                }
                if (_dataCache.HasChanges()) _dataCache.AcceptChanges();
                // Unlike RemoveCacheModel, this returns true even when no row matches.
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Log("删除访客轨迹异常：" + ex.ToString());
                return false;
            }
            finally
            {
                _SynLock.ExitWriteLock();
            }
        }


        /// <summary>
        /// 清理缓存中已经同步的数据
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="where">清理指定的条件数据,如果为空表示所有数据</param>
        public static bool RemoveCacheModel<T>(string where = null) where T: new()
        {
            _SynLock.EnterWriteLock();
            try
            {
                string tabName = typeof(T).Name;
                switch (tabName)
                {
                    case "TmpTrackItem":
                        // A null where selects every row, so the default call empties ChatTrack.
                        var rows = _dataCache.ChatTrack.Select(where);
                        if (rows == null || rows.Length == 0)
                        {
                            // When there is nothing to delete, the method returns false.
                            return false;
                        }
                        // Rows are only marked as Deleted here. After the AcceptChanges below
                        // drops them, Rows.Count no longer counts them.
                        for (int i = 0; i < rows.Length; i++) rows[i].Delete();
                        break;
                }
                //修改之后重置数据
                if (_dataCache.HasChanges()) _dataCache.AcceptChanges();
                // Any T other than TmpTrackItem also returns true, with nothing removed.
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Log("数据库缓存RemoveCacheModel异常：" + ex.ToString());
                return false;
            }
            finally
            {
                _SynLock.ExitWriteLock();
            }
        }
    }
}
