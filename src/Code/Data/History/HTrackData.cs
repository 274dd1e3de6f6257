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
    /// 历史访问轨迹
    /// </summary>
    public class HTrackData : BaseData
    {
        /// <summary>
        /// 静态读写锁
        /// </summary>
        private static readonly ReaderWriterLockSlim rwlock = new ReaderWriterLockSlim();

        public HTrackData() : base(LocalSchema.History, "history.db")
        {
        }

        /// <summary>
        /// 批量保存访问轨迹
        /// </summary>
        public bool AddHTrackList(List<HTrackItem> list)
        {
            bool isok = false;
            if (list == null || list.Count == 0)
                return isok;
            if (string.IsNullOrEmpty(_ConnectionString))
            {
                LogHelper.Log("AddHTrackList 访问轨迹库，添加 链接不能为null");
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
                            string sql = @"REPLACE INTO htrack
                (trackid, sessionid, visitorid, createtime, pagerefer, pagetitle, pageurl, accessway,
                ip, iplocation, visitway, searchkey, searchengine, sessiontype)
                VALUES(@trackid, @sessionid, @visitorid, @createtime, @pagerefer, @pagetitle, @pageurl, @accessway,
                @ip, @iplocation, @visitway, @searchkey, @searchengine, @sessiontype)";
                            Dictionary<string, object> paramters = new Dictionary<string, object>();
                            foreach (HTrackItem track in list)
                            {
                                paramters.Clear();
                                paramters.Add("@trackid", track.trackid);
                                paramters.Add("@sessionid", track.sessionid);
                                paramters.Add("@visitorid", track.visitorid);
                                paramters.Add("@createtime", track.createtime);
                                paramters.Add("@pagerefer", track.pagerefer);
                                paramters.Add("@pagetitle", track.pagetitle);
                                paramters.Add("@pageurl", track.pageurl);
                                paramters.Add("@accessway", track.accessway);
                                paramters.Add("@ip", track.ip);
                                paramters.Add("@iplocation", track.iplocation);
                                paramters.Add("@visitway", track.visitway);
                                paramters.Add("@searchkey", track.searchkey);
                                paramters.Add("@searchengine", track.searchengine);
                                paramters.Add("@sessiontype", track.sessiontype);
                                sh.Execute(sql, paramters);
                            }
                            sh.Commit();
                            isok = true;
                        }
                        catch (Exception ex)
                        {
                            sh.Rollback();
                            LogHelper.Log("AddHTrackList 访问轨迹库，添加 出现异常 " + ex.ToString());
                        }
                    }
                    conn.Close();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("AddHTrackList 访问轨迹库，添加 出现异常 " + ex.ToString());
            }
            finally
            {
                rwlock.ExitWriteLock();
            }
            return isok;
        }

        /// <summary>
        /// 取会话的访问轨迹，按时间先后
        /// </summary>
        public List<TmpTrackItem> GetTrackItem(long sessionid)
        {
            List<TmpTrackItem> items = new List<TmpTrackItem>();
            if (string.IsNullOrEmpty(_ConnectionString))
            {
                LogHelper.Log("GetTrackItem 访问轨迹库，查询 链接不能为null");
                return items;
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
                        paramters.Add("@sessionid", sessionid);
                        DataTable dt = sh.Select("select * from htrack where sessionid = @sessionid order by createtime asc", paramters);
                        items = CheckData.TableToList<TmpTrackItem>(dt) ?? items;
                    }
                    conn.Close();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("GetTrackItem 访问轨迹库，查询 出现异常 " + ex.ToString());
            }
            finally
            {
                rwlock.ExitReadLock();
            }
            return items;
        }
    }
}
