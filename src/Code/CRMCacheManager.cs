/*
 * Keeps a process-wide, in-memory cache of customer rows in a typed DataSet, guarded by one
 * reader/writer lock that every read and write method shares. The generic get, add, update and
 * list methods switch on the name of T and only touch the CRM table when T is CustomItem; any
 * other T does nothing. The GetCustomItem overloads first query the cache by customid, then fall
 * back to SynchCommonData.GetCrmItem, and write into the cache only when that call sets isCache to
 * true. Exceptions are logged and swallowed, so callers get null, an empty list or false instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using WCClient.Code.Models;
using WCClient.Code.Common;
using System.Threading;
using WCClient.Code.DS;

namespace WCClient.Code
{
    public class CRMCacheManager
    {
        /// <summary>
        /// Created with the default non-recursive policy, so a thread holding the read lock must
        /// not take it again or upgrade it. GetCustomItem releases the read lock by returning from
        /// GetCacheModel before AddCacheModel takes the write lock.
        /// </summary>
        private static readonly ReaderWriterLockSlim LockCache = new ReaderWriterLockSlim();
        static DSCRMCache dataCache;

        /// <summary>
        /// Runs once, before first use, so dataCache is never null for the other methods.
        /// </summary>
        static CRMCacheManager()
        {
            dataCache = new DSCRMCache();
        }

        /// <summary>
        /// 清除缓存数据
        /// </summary>
        public static void Clear()
        {
            try
            {
                LockCache.EnterWriteLock();
                if (dataCache != null)
                {
                    dataCache.Clear();
                    // Clear empties every table in the DataSet, and AcceptChanges leaves no
                    // pending row states behind.
                    dataCache.AcceptChanges();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("清除缓存数据异常:" + ex.ToString());
            }
            finally
            {
                LockCache.ExitWriteLock();
            }
        }

        #region 单条数据

        /// <summary>
        /// 获取缓存Model数据
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="where"></param>
        /// <param name="orderby"></param>
        /// <returns></returns>
        public static T GetCacheModel<T>(string where = null, string orderby = "") where T : new()
        {
            T model = default(T);
            // The lock is taken before the try, so the finally block releases only a lock that is
            // actually held.
            LockCache.EnterReadLock();

            try
            {
                string tableName = typeof(T).Name;

                switch (tableName)
                {
                    case "CustomItem":
                        // An empty table returns default(T), which is null for a class such as
                        // CustomItem; the GetCustomItem overloads test for that null.
                        if (dataCache.CRM == null || dataCache.CRM.Rows.Count == 0) return model;
                        // where is a DataTable filter expression, and null selects every row;
                        // orderby is a sort expression; RowsToModel turns the matched rows into
                        // one T.
                        model = dataCache.CRM.Select(where, orderby).RowsToModel<T>();
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("获取缓存Model数据异常:" + ex.ToString());
            }
            finally
            {
                LockCache.ExitReadLock();
            }
            return model;
        }

        /// <summary>
        /// 添加缓存数据
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="item"></param>
        /// <returns></returns>
        public static bool AddCacheModel<T>(T item) where T : new()
        {
            // A null item returns false without taking the lock.
            if (item == null) return false;

            LockCache.EnterWriteLock();

            try
            {
                DataRow dr = null;
                CustomItem model;
                string tableName = typeof(T).Name;
                switch (tableName)
                {
                    case "CustomItem":
                        model = item.ChangeType<CustomItem>();
                        // This is an upsert keyed on customid: an existing row is changed in
                        // place, otherwise a row built from the model is imported as a new row.
                        dr = dataCache.CRM.FindBycustomid(model.customid);
                        if (dr != null)
                        {
                            dr.ModifyModel<T>(item, "");
                        }
                        else
                        {
                            dataCache.CRM.ImportRow(model.ModelToRow<CustomItem>());
                        }
                        break;
                    default:
                        break;
                }

                // Commits the edits, so the cached rows carry no Added or Modified state.
                if (dataCache.HasChanges()) dataCache.AcceptChanges();
                // Also returns true when T matched no case and nothing was written.
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Log("添加缓存数据异常:" + ex.ToString());
                return false;
            }
            finally
            {
                LockCache.ExitWriteLock();
            }
        }

        /// <summary>
        /// For each row matched by where, sets every column whose name is a key in dicData; keys
        /// with no matching column are ignored. For example, {"name":"A","x":1} with where
        /// customid='c1' changes only the name of row c1. Returns false when no row matches or an
        /// exception is logged.
        /// </summary>
        public static bool UpdateCacheModel<T>(Dictionary<string, object> dicData, string where = null) where T : new()
        {
            LockCache.EnterWriteLock();
            try
            {
                DataColumnCollection columns;
                DataRow[] rows;
                string tableName = typeof(T).Name;
                switch (tableName)
                {
                    case "CustomItem":
                        columns = dataCache.CRM.Columns;
                        rows = dataCache.CRM.Select(where);
                        if (rows == null || rows.Length == 0) return false;

                        foreach (DataRow dr in rows)
                        {
                            for (int i = 0; i < columns.Count; i++)
                            {
                                // The initial value is overwritten by TryGetValue and only matters
                                // for readability.
                                object tmp = "";
                                if (dicData.TryGetValue(columns[i].ColumnName, out tmp))
                                {
                                    dr[columns[i].ColumnName] = tmp;
                                }
                            }
                        }
                        break;
                    default:
                        break;
                }

                if (dataCache.HasChanges()) dataCache.AcceptChanges();
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Log("更新缓存数据异常:" + ex.ToString());
                return false;
            }
            finally
            {
                LockCache.ExitWriteLock();
            }
        }


        #region 列表数据

        /// <summary>
        /// Always returns a list, which is empty for an unknown T, an empty table or a logged
        /// exception.
        /// </summary>
        public static List<T> GetCacheList<T>(string where = null, string orderby = "") where T : new()
        {
            List<T> list = new List<T>();
            LockCache.EnterReadLock();

            try
            {
                string tableName = typeof(T).Name;
                switch (tableName)
                {
                    case "CustomItem":
                        if (dataCache.CRM == null || dataCache.CRM.Rows.Count == 0) return list;
                        list = ConvertHelper<T>.RowsToList(dataCache.CRM.Select(where, orderby));
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("获取缓存列表异常:" + ex.ToString());
            }
            finally
            {
                LockCache.ExitReadLock();
            }
            return list;
        }

        #endregion

        #region 特殊处理

        public static CustomItem GetCustomItem(SessionItem session)
        {
            CustomItem item = null;
            try
            {
                //从缓存获取
                item = GetCacheModel<CustomItem>("customid='" + (session.visitorid ?? "").Replace("'", "''") + "'", "");
                if (item == null)
                {
                    bool isCache = false;

                    //从crm获取
                    item = SynchCommonData.GetCrmItem(session.visitorid, ref isCache);
                    // When the CRM result is not meant to be cached, it is returned as is,
                    // possibly null, and the cache is left untouched.
                    if (!isCache) return item;

                    if (item == null)
                    {
                        // If the CRM returns nothing, a placeholder customer is built and cached,
                        // named by nickname or else visitorname, so the next lookup hits the
                        // cache.
                        item = new CustomItem();
                        item.customid = session.visitorid;
                        item.name = string.IsNullOrEmpty(session.nickname) ? session.visitorname : session.nickname;
                        item.createtime = DateTime.Now;
                        item.updatetime = DateTime.Now;
                    }

                    // Runs after the read lock is released; the bool result is ignored, so a
                    // failed add still returns the item.
                    AddCacheModel<CustomItem>(item);
                }
            }
            catch (Exception ex)
            {
                // On an exception, whatever item had been assigned so far is returned.
                LogHelper.Log("获取客户信息异常:" + ex.ToString());
            }
            return item;
        }

        /// <summary>
        /// Same lookup as the SessionItem overload, for an HSessionItem.
        /// </summary>
        public static CustomItem GetCustomItem(HSessionItem session)
        {
            CustomItem item = null;
            try
            {
                //从缓存获取
                item = GetCacheModel<CustomItem>("customid='" + (session.visitorid ?? "").Replace("'", "''") + "'", "");
                if (item == null)
                {
                    bool isCache = false;

                    //从crm获取
                    item = SynchCommonData.GetCrmItem(session.visitorid, ref isCache);
                    if (!isCache) return item;

                    if (item == null)
                    {
                        item = new CustomItem();
                        item.customid = session.visitorid;
                        item.name = string.IsNullOrEmpty(session.nickname) ? session.visitorname : session.nickname;
                        item.createtime = DateTime.Now;
                        item.updatetime = DateTime.Now;
                    }

                    AddCacheModel<CustomItem>(item);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("获取客户信息异常:" + ex.ToString());
            }
            return item;
        }

        /// <summary>
        /// Same lookup keyed by customid directly, with the placeholder named by the
        /// caller-supplied name.
        /// </summary>
        public static CustomItem GetCustomItem(string customid, string name)
        {
            CustomItem item = null;
            try
            {
                //从缓存获取
                item = GetCacheModel<CustomItem>("customid='" + (customid ?? "").Replace("'", "''") + "'", "");
                if (item == null)
                {
                    bool isCache = false;

                    //从crm获取
                    item = SynchCommonData.GetCrmItem(customid, ref isCache);
                    if (!isCache) return item;

                    if (item == null)
                    {
                        item = new CustomItem();
                        item.customid = customid;
                        item.name = name;
                        item.createtime = DateTime.Now;
                        item.updatetime = DateTime.Now;
                    }

                    AddCacheModel<CustomItem>(item);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("获取客户信息异常:" + ex.ToString());
            }
            return item;
        }

        /// <summary>
        /// Unlike the other overloads, this one never builds a placeholder: it returns null when
        /// neither the cache nor the CRM has the customer, and caches only a non-null CRM result.
        /// </summary>
        public static CustomItem GetCustomItem(string customid)
        {
            CustomItem item = null;
            try
            {
                //从缓存获取
                item = GetCacheModel<CustomItem>("customid='" + (customid ?? "").Replace("'", "''") + "'", "");
                if (item == null)
                {
                    bool isCache = false;

                    //从crm获取
                    item = SynchCommonData.GetCrmItem(customid, ref isCache);
                    if (!isCache) return item;

                    if (item != null)
                    {
                        AddCacheModel<CustomItem>(item);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("获取客户信息异常:" + ex.ToString());
            }
            return item;
        }
        #endregion

        #endregion
    }
}
