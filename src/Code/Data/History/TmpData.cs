using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Threading;
using WCClient.Code.Common;
using WCClient.Code.Models;

namespace WCClient.Code.Data.History
{
    /// <summary>
    /// 临时库中的会话与消息（尚未进入历史库的记录，datasource为1）
    /// </summary>
    public class TmpData : BaseData
    {
        private static readonly ReaderWriterLockSlim rwlock = new ReaderWriterLockSlim();

        public TmpData() : base(LocalSchema.Tmp, "tmp.db")
        {
        }

        /// <summary>
        /// 修改会话的列
        /// </summary>
        public void UpdateColumns(long sessionid, Dictionary<string, object> dicData)
        {
            if (string.IsNullOrEmpty(_ConnectionString) || dicData == null || dicData.Count == 0)
                return;
            rwlock.EnterWriteLock();
            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(_ConnectionString))
                {
                    conn.Open();
                    using (SQLiteCommand command = new SQLiteCommand(conn))
                    {
                        new SQLiteHelper(command).Update("tmpsession", dicData, "sessionid", sessionid);
                    }
                    conn.Close();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("TmpData UpdateColumns 出现异常 " + ex.ToString());
            }
            finally
            {
                rwlock.ExitWriteLock();
            }
        }

        /// <summary>
        /// 查询会话：initiator与receiver都为0时按访客查，否则只按where条件查；按开始时间倒序
        /// </summary>
        public List<HSessionItem> GetHistorySessions(string visitorid, string where, long initiator = 0, long receiver = 0)
        {
            List<HSessionItem> list = new List<HSessionItem>();
            if (string.IsNullOrEmpty(_ConnectionString))
                return list;
            rwlock.EnterReadLock();
            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(_ConnectionString))
                {
                    conn.Open();
                    using (SQLiteCommand command = new SQLiteCommand(conn))
                    {
                        Dictionary<string, object> dic = new Dictionary<string, object>();
                        string sql = "select * from tmpsession where 1=1";
                        if (initiator == 0 && receiver == 0)
                        {
                            sql += " and visitorid=@visitorid";
                            dic.Add("@visitorid", visitorid);
                        }
                        else
                        {
                            dic.Add("@initiator", initiator);
                            dic.Add("@receiver", receiver);
                        }
                        if (!string.IsNullOrEmpty(where)) sql += " and " + where;
                        sql += " order by sessionstarttime desc";
                        DataTable dt = new SQLiteHelper(command).Select(sql, dic);
                        list = CheckData.TableToList<HSessionItem>(dt) ?? list;
                    }
                    conn.Close();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("TmpData GetHistorySessions 出现异常 " + ex.ToString());
            }
            finally
            {
                rwlock.ExitReadLock();
            }
            return list;
        }

        /// <summary>
        /// 取会话的消息，按时间先后
        /// </summary>
        public List<TmpMessageItem> GetMessageBySessionId(string sessionid)
        {
            List<TmpMessageItem> list = new List<TmpMessageItem>();
            if (string.IsNullOrEmpty(_ConnectionString))
                return list;
            rwlock.EnterReadLock();
            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(_ConnectionString))
                {
                    conn.Open();
                    using (SQLiteCommand command = new SQLiteCommand(conn))
                    {
                        Dictionary<string, object> dic = new Dictionary<string, object>();
                        dic.Add("@sessionid", CheckData.Check_Long(sessionid));
                        DataTable dt = new SQLiteHelper(command).Select("select * from tmpmsgs where sessionid=@sessionid order by createtime asc", dic);
                        list = CheckData.TableToList<TmpMessageItem>(dt) ?? list;
                    }
                    conn.Close();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("TmpData GetMessageBySessionId 出现异常 " + ex.ToString());
            }
            finally
            {
                rwlock.ExitReadLock();
            }
            return list;
        }
    }
}
