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
    /// 历史坐席状态日志
    /// </summary>
    public class HOperatorLogData : BaseData
    {
        private static readonly ReaderWriterLockSlim rwlock = new ReaderWriterLockSlim();

        public HOperatorLogData() : base(LocalSchema.History, "history.db")
        {
        }

        /// <summary>
        /// 批量保存坐席状态日志
        /// </summary>
        public bool SaveOperatorLogData(List<HOperatorStatusItem> list)
        {
            bool isok = false;
            if (list == null || list.Count == 0)
                return isok;
            if (string.IsNullOrEmpty(_ConnectionString))
            {
                LogHelper.Log("SaveOperatorLogData 链接不能为null");
                return isok;
            }
            rwlock.EnterWriteLock();
            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(_ConnectionString))
                {
                    conn.Open();
                    using (SQLiteCommand command = new SQLiteCommand(conn))
                    {
                        SQLiteHelper sh = new SQLiteHelper(command);
                        sh.BeginTransaction();
                        try
                        {
                            string sql = @"INSERT INTO operatorlog
                (operatorname, ip, iplocation, acttime, status, device, [trigger], mac, wxnickname, qqnickname, date, operator, nickname, account)
                VALUES(@operatorname, @ip, @iplocation, @acttime, @status, @device, @trigger, @mac, @wxnickname, @qqnickname, @acttime, @operatorname, @wxnickname, @operatorname)";
                            Dictionary<string, object> paramters = new Dictionary<string, object>();
                            foreach (HOperatorStatusItem item in list)
                            {
                                paramters.Clear();
                                paramters.Add("@operatorname", item.operatorname);
                                paramters.Add("@ip", item.ip);
                                paramters.Add("@iplocation", item.iplocation);
                                paramters.Add("@acttime", item.acttime);
                                paramters.Add("@status", item.status);
                                paramters.Add("@device", item.device);
                                paramters.Add("@trigger", item.trigger);
                                paramters.Add("@mac", item.mac);
                                paramters.Add("@wxnickname", item.wxnickname);
                                paramters.Add("@qqnickname", item.qqnickname);
                                sh.Execute(sql, paramters);
                            }
                            sh.Commit();
                            isok = true;
                        }
                        catch (Exception ex)
                        {
                            sh.Rollback();
                            LogHelper.Log("SaveOperatorLogData 出现异常 " + ex.ToString());
                        }
                    }
                    conn.Close();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("SaveOperatorLogData 出现异常 " + ex.ToString());
            }
            finally
            {
                rwlock.ExitWriteLock();
            }
            return isok;
        }

        /// <summary>
        /// 按页取时间段内的坐席状态日志（page从1开始），total为符合条件的总条数
        /// </summary>
        public DataTable GetStateStatisticsDataTable(DateTime begin, DateTime end, int page, int pagesize, ref int total, string where)
        {
            DataTable dt = null;
            if (string.IsNullOrEmpty(_ConnectionString))
            {
                LogHelper.Log("GetStateStatisticsDataTable 链接不能为null");
                return dt;
            }
            rwlock.EnterReadLock();
            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(_ConnectionString))
                {
                    conn.Open();
                    using (SQLiteCommand command = new SQLiteCommand(conn))
                    {
                        SQLiteHelper sh = new SQLiteHelper(command);
                        Dictionary<string, object> paramters = new Dictionary<string, object>();
                        paramters.Add("@begin", begin);
                        paramters.Add("@end", end);
                        string condition = " where acttime>=@begin and acttime<=@end" + (string.IsNullOrEmpty(where) ? "" : " and " + where);
                        total = CheckData.Check_Int(sh.ExecuteScalar("select count(*) from operatorlog" + condition, paramters));
                        paramters.Add("@limit", pagesize);
                        paramters.Add("@offset", (page - 1) * pagesize);
                        dt = sh.Select("select * from operatorlog" + condition + " order by acttime limit @limit offset @offset", paramters);
                    }
                    conn.Close();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("GetStateStatisticsDataTable 出现异常 " + ex.ToString());
            }
            finally
            {
                rwlock.ExitReadLock();
            }
            return dt;
        }
    }
}
