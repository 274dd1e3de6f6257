using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Threading;
using WCClient.Code.Common;
using WCClient.Code.Models;

namespace WCClient.Code.Data
{
    /// <summary>
    /// 本地字典（客户分组kind=1、客户标签kind=2等配置项）
    /// </summary>
    public class DictionaryData : BaseData
    {
        private static readonly ReaderWriterLockSlim rwlock = new ReaderWriterLockSlim();

        public DictionaryData() : base(LocalSchema.Dictionary, "dictionary.db")
        {
        }

        /// <summary>
        /// 本地字典的最大时间戳，用来向服务器取更新的数据；无法访问数据库时返回-1
        /// </summary>
        public long GetMaxTicks()
        {
            if (string.IsNullOrEmpty(_ConnectionString))
                return -1;
            long maxticks = -1;
            rwlock.EnterReadLock();
            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(_ConnectionString))
                {
                    conn.Open();
                    using (SQLiteCommand cmd = new SQLiteCommand(conn))
                    {
                        maxticks = CheckData.Check_Long(new SQLiteHelper(cmd).ExecuteScalar("select max(ticks) from dictionary"));
                    }
                    conn.Close();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("查询本地字典的最大时间戳失败" + ex.ToString());
            }
            finally
            {
                rwlock.ExitReadLock();
            }
            return maxticks;
        }

        /// <summary>
        /// 保存服务器下发的字典项（同dictid的覆盖）
        /// </summary>
        public void UpdateLocalDictionary(List<DictionaryItem> list)
        {
            if (string.IsNullOrEmpty(_ConnectionString) || list == null || list.Count == 0)
                return;
            rwlock.EnterWriteLock();
            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(_ConnectionString))
                {
                    conn.Open();
                    using (SQLiteCommand cmd = new SQLiteCommand(conn))
                    {
                        SQLiteHelper helper = new SQLiteHelper(cmd);
                        helper.BeginTransaction();
                        try
                        {
                            string sql = "replace into dictionary (dictid, id, kind, name, value, [Desc], ticks) values (@dictid, @id, @kind, @name, @value, @Desc, @ticks)";
                            Dictionary<string, object> dic = new Dictionary<string, object>();
                            foreach (DictionaryItem item in list)
                            {
                                dic.Clear();
                                dic.Add("@dictid", item.dictid);
                                dic.Add("@id", item.id);
                                dic.Add("@kind", item.kind);
                                dic.Add("@name", item.name);
                                dic.Add("@value", item.value);
                                dic.Add("@Desc", item.Desc);
                                dic.Add("@ticks", item.ticks);
                                helper.Execute(sql, dic);
                            }
                            helper.Commit();
                        }
                        catch (Exception ex)
                        {
                            helper.Rollback();
                            LogHelper.Log("保存本地字典失败" + ex.ToString());
                        }
                    }
                    conn.Close();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("保存本地字典失败" + ex.ToString());
            }
            finally
            {
                rwlock.ExitWriteLock();
            }
        }

        /// <summary>
        /// 全部字典项
        /// </summary>
        public DataTable GetDictionaryItemTable()
        {
            return Select("select * from dictionary");
        }

        /// <summary>
        /// 客户分组（kind=1）与客户标签（kind=2）
        /// </summary>
        public List<DictionaryItem> GetGroupTagList()
        {
            return CheckData.TableToList<DictionaryItem>(Select("select * from dictionary where kind in (1,2)")) ?? new List<DictionaryItem>();
        }

        private DataTable Select(string sql)
        {
            DataTable dt = null;
            if (string.IsNullOrEmpty(_ConnectionString))
                return dt;
            rwlock.EnterReadLock();
            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(_ConnectionString))
                {
                    conn.Open();
                    using (SQLiteCommand cmd = new SQLiteCommand(conn))
                    {
                        dt = new SQLiteHelper(cmd).Select(sql);
                    }
                    conn.Close();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("查询本地字典失败" + ex.ToString());
            }
            finally
            {
                rwlock.ExitReadLock();
            }
            return dt;
        }
    }
}
