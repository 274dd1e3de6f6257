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
    /// ChatMessage表(消息)缓存管理，MoreMessage表存放更早的消息
    /// </summary>
    public class MessageCacheManager
    {
        /// <summary>
        /// DataSet读写锁
        /// </summary>
        static ReaderWriterLockSlim _SynLock;

        /// <summary>
        /// DataSet缓存
        /// </summary>
        static DSMessageCache _dataCache;

        static MessageCacheManager()
        {
            _SynLock = new ReaderWriterLockSlim();
            _dataCache = new DSMessageCache();
        }

        /// <summary>
        /// 初始化缓存(新建空的缓存)
        /// </summary>
        public static void Init()
        {
            _SynLock.EnterWriteLock();
            try
            {
                _dataCache = new DSMessageCache();
            }
            finally
            {
                _SynLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// 缓存消息，msgid相同的消息存在时更新该消息
        /// </summary>
        public static bool AddCacheModel<T>(T item) where T : new()
        {
            if (item == null) return false;
            _SynLock.EnterWriteLock();
            try
            {
                switch (typeof(T).Name)
                {
                    case "MessageItem":
                        var msg = item.ChangeType<MessageItem>();
                        var rows = _dataCache.ChatMessage.Select("msgid='" + (msg.msgid ?? "").Replace("'", "''") + "'");
                        if (rows.Length > 0)
                        {
                            rows[0].ModifyModel<T>(item, "");
                        }
                        else
                        {
                            _dataCache.ChatMessage.ImportRow(item.ModelToRow<T>());
                        }
                        break;
                }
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
        /// 修改数据，只修改存在的列
        /// </summary>
        /// <param name="dicData">需要修改的数据</param>
        /// <param name="where">修改的条件，为空表示修改所有的缓存数据</param>
        public static bool UpdateCacheModel<T>(Dictionary<string, object> dicData, string where = null) where T : new()
        {
            _SynLock.EnterWriteLock();
            try
            {
                switch (typeof(T).Name)
                {
                    case "MessageItem":
                        var Columns = _dataCache.ChatMessage.Columns;
                        var rows = _dataCache.ChatMessage.Select(where);
                        if (rows == null || rows.Length == 0)
                        {
                            return false;
                        }
                        foreach (var row in rows)
                        {
                            for (int i = 0; i < Columns.Count; i++)
                            {
                                object value = "";
                                if (dicData.TryGetValue(Columns[i].ColumnName, out value))
                                {
                                    row[Columns[i].ColumnName] = value;
                                }
                            }
                        }
                        break;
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
        /// 获取指定表的最大时间戳
        /// </summary>
        public static long GetMaxTicks<T>(string where = null) where T : new()
        {
            long maxTicks = 0;
            _SynLock.EnterReadLock();
            try
            {
                switch (typeof(T).Name)
                {
                    case "MessageItem":
                        if (_dataCache.ChatMessage == null || _dataCache.ChatMessage.Rows.Count == 0)
                            return maxTicks;
                        maxTicks = _dataCache.ChatMessage.Compute("MAX(ticks)", where).Check_Long();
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
            return maxTicks;
        }

        /// <summary>
        /// 通过泛型查询对应的列表
        /// </summary>
        public static List<T> GetCacheList<T>(string where = null, string orderby = "") where T : new()
        {
            List<T> listData = new List<T>();
            _SynLock.EnterReadLock();
            try
            {
                switch (typeof(T).Name)
                {
                    case "MessageItem":
                        if (_dataCache.ChatMessage == null || _dataCache.ChatMessage.Rows.Count == 0)
                            return listData;
                        listData = _dataCache.ChatMessage.Select(where, orderby).RowsToList<T>();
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
            return listData;
        }

        /// <summary>
        /// 删除会话的消息
        /// </summary>
        public static bool ClearMessages(long sessionid, string visitorid)
        {
            _SynLock.EnterWriteLock();
            try
            {
                var rows = _dataCache.ChatMessage.Select("sessionid='" + sessionid + "' AND visitorid='" + (visitorid ?? "").Replace("'", "''") + "'");
                for (int i = 0; i < rows.Length; i++)
                {
                    rows[i].Delete();
                }
                if (_dataCache.HasChanges()) _dataCache.AcceptChanges();
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Log("删除访客消息异常：" + ex.ToString());
                return false;
            }
            finally
            {
                _SynLock.ExitWriteLock();
            }
        }
    }
}
