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
    /// 客服、客服组与角色的缓存管理器(登录时由服务器数据填充)。
    /// 客服表按 operatorid、角色表按 roleid、客服组表按 groupid 区分各行；
    /// OperatorItem 与 SimpleOperatorItem 都读写客服表
    /// </summary>
    public class OperatorCacheManager
    {
        /// <summary>
        /// 角色的缓存键前缀(KEY_ROLE + 角色ID)
        /// </summary>
        public const string KEY_ROLE = "role_";

        private static readonly ReaderWriterLockSlim LockCache = new ReaderWriterLockSlim();
        static DSOperatorCache dataCache;
        /// <summary>
        /// 客服组表，列为 OperatorGroupItem 的属性
        /// </summary>
        static DataTable groupTable;

        static OperatorCacheManager()
        {
            dataCache = new DSOperatorCache();
            groupTable = new DataTable("OperatorGroups");
            foreach (System.Reflection.PropertyInfo property in typeof(OperatorGroupItem).GetProperties())
            {
                groupTable.Columns.Add(property.Name, Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType);
            }
            dataCache.Tables.Add(groupTable);
        }

        /// <summary>
        /// 类型对应的缓存表，没有对应的表时返回null
        /// </summary>
        private static DataTable GetTable(string tableName)
        {
            switch (tableName)
            {
                case "OperatorItem":
                case "SimpleOperatorItem":
                    return dataCache.Operators;
                case "RoleItem":
                    return dataCache.OperatorRoles;
                case "OperatorGroupItem":
                    return groupTable;
                default:
                    return null;
            }
        }

        /// <summary>
        /// 表的主键列
        /// </summary>
        private static string GetKeyColumn(DataTable table)
        {
            if (table == dataCache.OperatorRoles) return "roleid";
            if (table == groupTable) return "groupid";
            return "operatorid";
        }

        /// <summary>
        /// 缓存键(如 operator_1001、role_1、role-1、Rid1 或单独的 1)转为按主键查询的条件，其他条件原样返回
        /// </summary>
        private static string KeyToWhere(DataTable table, string where)
        {
            var match = System.Text.RegularExpressions.Regex.Match(where ?? string.Empty, @"^(?:[A-Za-z]+[-_]?)?(\d+)$");
            return match.Success ? GetKeyColumn(table) + "=" + match.Groups[1].Value : where;
        }

        #region 单条数据

        /// <summary>
        /// 获取缓存Model数据
        /// </summary>
        public static T GetCacheModel<T>(string where = null, string orderby = "") where T : new()
        {
            T model = default(T);
            LockCache.EnterReadLock();
            try
            {
                DataTable table = GetTable(typeof(T).Name);
                if (table == null || table.Rows.Count == 0) return model;
                model = table.Select(KeyToWhere(table, where), orderby).RowsToModel<T>();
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
        /// 添加缓存数据，主键相同的行存在时更新该行
        /// </summary>
        public static bool AddCacheModel<T>(T item) where T : new()
        {
            if (item == null) return false;

            LockCache.EnterWriteLock();
            try
            {
                DataTable table = GetTable(typeof(T).Name);
                if (table != null)
                {
                    DataRow row = item.ModelToRow<T>();
                    string key = GetKeyColumn(table);
                    DataRow[] rows = table.Select(key + "=" + row[key].Check_Long());
                    if (rows.Length > 0)
                    {
                        rows[0].ModifyModel<T>(item, "");
                    }
                    else
                    {
                        table.ImportRow(row);
                    }
                }
                if (dataCache.HasChanges()) dataCache.AcceptChanges();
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
        /// 批量添加到缓存
        /// </summary>
        public static void AddListToCache<T>(List<T> list) where T : new()
        {
            if (list == null || list.Count == 0)
                return;
            foreach (var item in list)
            {
                AddCacheModel<T>(item);
            }
        }

        #endregion

        #region 列表数据

        public static List<T> GetCacheList<T>(string where = null, string orderby = "") where T : new()
        {
            List<T> list = new List<T>();
            LockCache.EnterReadLock();
            try
            {
                DataTable table = GetTable(typeof(T).Name);
                if (table == null || table.Rows.Count == 0) return list;
                list = table.Select(where, orderby).RowsToList<T>();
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

        /// <summary>
        /// 所有客服
        /// </summary>
        public static List<SimpleOperatorItem> GetOperators()
        {
            return GetCacheList<SimpleOperatorItem>(null, "");
        }

        #endregion
    }
}
