/*
 * Reads and writes rows of the SQLite table hsession, which holds stored visitor session history,
 * as one part of the HSessionData class. GetHistoryDataPage counts rows that match an optional
 * start-time range plus a caller-supplied SQL condition, and turns that count into a page total.
 * GetHistorySessions loads matching rows, newest first, into HSessionItem objects, and
 * AddHSessionList writes a batch of items in one transaction. Each method opens its own connection
 * from _ConnectionString and closes it before returning. All three share m_lock: the readers take
 * it in read mode and the batch writer in write mode, so a write never overlaps a read done
 * through these methods.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using WCClient.Code.Common;
using WCClient.Code.Models;

namespace WCClient.Code.Data.History
{
    public partial class HSessionData : BaseData
    {
        /// <summary>
        /// Counts hsession rows matching the filters and returns that count, while writing into
        /// recordTotalPage the number of pages of size pageSize. The date range is applied only
        /// when both begintime and endtime differ from DateTime.MinValue, and both ends are
        /// inclusive; if only one is set, no date filter is used. If the connection string check
        /// fails, 0 is returned and recordTotalPage is left as passed in.
        /// </summary>
        public int GetHistoryDataPage(int pageSize, DateTime begintime, DateTime endtime, string sql, ref int recordTotalPage)
        {
            int rowTotalCount = 0;
            if (CheckConnectionString(this._ConnectionString))
            {
                try
                {
                    // Read mode lets this count run alongside other readers, but it waits while
                    // AddHSessionList holds the lock in write mode. The finally block below
                    // releases it.
                    m_lock.EnterReadLock();
                    using (SQLiteConnection conn = new System.Data.SQLite.SQLiteConnection(this._ConnectionString))
                    {
                        using (SQLiteCommand cmd = new SQLiteCommand())
                        {
                            conn.Open();
                            cmd.Connection = conn;
                            SQLiteHelper helper = new System.Data.SQLite.SQLiteHelper(cmd);
                            try
                            {
                                string stRecord = "Select Count(sessionid) from hsession ";
                                Dictionary<string, object> dic = new Dictionary<string, object>();
                                // Records whether a WHERE clause has already been started, so the
                                // extra condition below is joined with And rather than opening a
                                // second where.
                                bool whereb = false;
                                if (begintime != DateTime.MinValue && endtime != DateTime.MinValue)
                                {
                                    whereb = true;
                                    stRecord += " where sessionstarttime >= @begintime and sessionstarttime <= @endtime ";
                                    dic.Add("@begintime", begintime);
                                    dic.Add("@endtime", endtime);
                                }
                                // The extra filter is SQL text rather than a parameter and goes
                                // into the statement as written, so it must be a complete
                                // condition on hsession columns.
                                if (CheckConnectionString(sql))
                                {
                                    if (whereb) stRecord += " And " + sql;
                                    else stRecord += " where " + sql;
                                }
                                // Count(sessionid) counts only rows whose sessionid is not null.
                                rowTotalCount = Convert.ToInt32(helper.ExecuteScalar(stRecord, dic));
                                // Rounds up so a partial last page still counts: 45 rows with
                                // pageSize 20 gives 45 / 20.0 = 2.25, so 3 pages. With pageSize 0
                                // the division yields infinity or NaN and Convert.ToInt32 throws.
                                // The catch below then logs it, recordTotalPage keeps its incoming
                                // value, and the count is still returned.
                                recordTotalPage = Convert.ToInt32(Math.Ceiling(rowTotalCount / (double)pageSize));
                            }
                            catch (Exception ex) { LogHelper.Log("【获取历史数据量出现异常】" + ex.ToString()); }
                            // Reached even after the inner catch has logged an error, because that
                            // catch does not rethrow.
                            conn.Close();
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Log("【获取历史数据量出现异常】" + ex.ToString());
                }
                finally
                {
                    m_lock.ExitReadLock();
                }

                // Returns the row count, not the page count; the page total comes back only
                // through recordTotalPage.
                return rowTotalCount;
            }
            else
            {
                rowTotalCount = 0;
                return rowTotalCount;
            }
        }
        /// <summary>
        /// 获得历史数据
        /// </summary>
        /// <param name="visitorid">访客ID</param>
        /// <param name="where">查询条件 SQL型</param>
        /// <param name="initiator">邀请端坐席</param>
        /// <param name="receiver">受邀端坐席</param>
        /// <returns>历史会话下的所有符合条件的历史会话</returns>
        public List<HSessionItem> GetHistorySessions(string visitorid, string where, long initiator = 0, long receiver = 0)
        {
            // Starts empty, so any failure below returns an empty list rather than null.
            List<HSessionItem> list = new List<HSessionItem>();
            if (string.IsNullOrEmpty(this._ConnectionString))
            { LogHelper.Log("【链接字符串为空】"); return list; }
            try
            {
                m_lock.EnterReadLock();
                string st = "select * from hsession where visitorid=@visitorid";

                using (SQLiteConnection conn = new System.Data.SQLite.SQLiteConnection(this._ConnectionString))
                {
                    using (SQLiteCommand cmd = new SQLiteCommand())
                    {
                        conn.Open();
                        cmd.Connection = conn;
                        SQLiteHelper helper = new System.Data.SQLite.SQLiteHelper(cmd);
                        try
                        {
                            Dictionary<string, object> dic = new Dictionary<string, object>();
                            // visitorid filters the query only when both agent IDs are 0. If
                            // either ID is non-zero, the base query drops the visitorid condition
                            // and selects from all of hsession, leaving any narrowing to the where
                            // text.
                            if (initiator == 0 && receiver == 0)
                            {
                                dic.Add("@visitorid", visitorid);
                            }
                            else
                            {
                                st = "select * from hsession";
                                dic.Add("@initiator", initiator);
                                dic.Add("@receiver", receiver);
                            }
                            // The joiner matches the base query: when the visitorid condition is
                            // already present, where is joined with and; otherwise it starts the
                            // WHERE clause. Example: with visitorid "v1", where "sessiontype=1"
                            // and both IDs 0, the statement becomes select * from hsession where
                            // visitorid=@visitorid and sessiontype=1 order by sessionstarttime
                            // desc.
                            if (!string.IsNullOrEmpty(where)) st = st + ((initiator == 0 && receiver == 0) ? " and " : " where ") + where;
                            st = st + " order by sessionstarttime desc";
                            DataTable dt = helper.Select(st, dic);
                            // ConvertHelper maps the DataTable rows onto HSessionItem objects.
                            // list is replaced only after Select succeeds, so a failed query
                            // leaves the empty list in place.
                            list = ConvertHelper<HSessionItem>.DataTableToList(dt);
                        }
                        catch (System.Exception ex)
                        {
                            LogHelper.Log("【查询历史会话记录出现异常】" + ex.ToString());
                        }
                        conn.Close();
                    }
                }
            }
            catch (System.Exception ex)
            {
                LogHelper.Log("【查询历史会话记录出现异常】" + ex.ToString());
            }
            finally
            {
                m_lock.ExitReadLock();
            }
            return list;
        }
        /// <summary>
        /// 批量插入历史会话
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public bool AddHSessionList(List<HSessionItem> list)
        {
            bool rd = false;
            // A null or empty batch returns false without touching the lock or the database, so
            // false by itself does not mean that a write failed.
            if (list == null || list.Count == 0) return rd;
            if (string.IsNullOrEmpty(this._ConnectionString))
            {
                LogHelper.Log("【链接字符串为空】");
                return rd;
            }
            // Write mode on the lock shared with the read methods in this class. It is released in
            // the finally block of the outer try below.
            m_lock.EnterWriteLock();
            string sql = "";
            try
            {
                using (SQLiteConnection conn = new System.Data.SQLite.SQLiteConnection(this._ConnectionString))
                {
                    conn.Open();
                    // One transaction covers the whole batch: either every item is written at
                    // commit, or the rollback below discards all of them.
                    using (SQLiteTransaction transaction = conn.BeginTransaction())
                    {
                        try
                        {
                            using (SQLiteCommand cmd = new SQLiteCommand(conn))
                            {
                                // replace into is SQLite's insert-or-replace, so a row that
                                // conflicts with a stored one on a unique or primary key replaces
                                // it instead of failing. The column list and the @ names must stay
                                // in the same order as each other and match the keys added for
                                // each item below.
                                sql = @"replace into hsession(sessionid
,visitorid
,visitorname
,sessionstarttime
,accessway
,leavetime
,firstvisittime
,lastvisittime
,visittimes
,visitpages
,os
,resolution
,screenbitdepth
,timezone
,lng
,browser
,useragent
,ip
,iplocation
,ipexplain
,invitetimes
,refusetimes
,initiator
,receiver
,sitename
,pageurl
,pagetitle
,pagerefer
,searchkey
,chatpage
,chatpagetitle
,inviteoperators
,firstinviteoperator
,chatoperators
,firstchatoperator
,chatbegintype
,chatendtype
,memberid
,membername
,memberinfo
,other
,geographic
,trackcontent
,currentvisitpages
,chatmsgs
,scoremsgs
,scoreremark
,explainmsgs
,chaspan
,chatendtime
,accesstime
,responsetime
,avgtime
,vcount
,ocount
,sessiontype
,evaluateid
,evaluateremark
,tags
,lastgroupid
,chatstarttime
,customid
,lastoperator
,robotchated
,isdelete
,stayspan
,visitway
,pageurldomain
,pagereferdomain
,chatpagedomain
,appid
,apptype
,appname
,openid
,sex
,country
,province
,city
,avatar
,nickname
,appkind
,scored
,oscored
,firstchatoid
,firstchatgid
,refertype
,chatoperatorids
,inviteoperatorids
,scene
,ipv6
,winfoid
,awake
,xst
)values(
@sessionid
,@visitorid
,@visitorname
,@sessionstarttime
,@accessway
,@leavetime
,@firstvisittime
,@lastvisittime
,@visittimes
,@visitpages
,@os
,@resolution
,@screenbitdepth
,@timezone
,@lng
,@browser
,@useragent
,@ip
,@iplocation
,@ipexplain
,@invitetimes
,@refusetimes
,@initiator
,@receiver
,@sitename
,@pageurl
,@pagetitle
,@pagerefer
,@searchkey
,@chatpage
,@chatpagetitle
,@inviteoperators
,@firstinviteoperator
,@chatoperators
,@firstchatoperator
,@chatbegintype
,@chatendtype
,@memberid
,@membername
,@memberinfo
,@other
,@geographic
,@trackcontent
,@currentvisitpages
,@chatmsgs
,@scoremsgs
,@scoreremark
,@explainmsgs
,@chaspan
,@chatendtime
,@accesstime
,@responsetime
,@avgtime
,@vcount
,@ocount
,@sessiontype
,@evaluateid
,@evaluateremark
,@tags
,@lastgroupid
,@chatstarttime
,@customid
,@lastoperator
,@robotchated
,@isdelete
,@stayspan
,@visitway
,@pageurldomain
,@pagereferdomain
,@chatpagedomain
,@appid
,@apptype
,@appname
,@openid
,@sex
,@country
,@province
,@city
,@avatar
,@nickname
,@appkind
,@scored
,@oscored
,@firstchatoid
,@firstchatgid
,@refertype
,@chatoperatorids
,@inviteoperatorids
,@scene
,@ipv6
,@winfoid
,@awake
,@xst
);
";
                                // The helper and the parameter dictionary are created once and
                                // reused for every item. Every statement runs on conn, inside the
                                // transaction begun above.
                                SQLiteHelper helper = new SQLiteHelper(cmd);
                                Dictionary<string, object> dic = new Dictionary<string, object>();
                                foreach (HSessionItem item in list)
                                {
                                    // Clearing for each item is required because Dictionary.Add
                                    // throws on a key that is already present. Without it the
                                    // second item would fail and roll back the whole batch.
                                    dic.Clear();
                                    dic.Add("@sessionid", item.sessionid);
                                    dic.Add("@visitorid", item.visitorid);
                                    dic.Add("@visitorname", item.visitorname);
                                    dic.Add("@sessionstarttime", item.sessionstarttime);
                                    dic.Add("@accessway", item.accessway);
                                    dic.Add("@leavetime", item.leavetime);
                                    dic.Add("@firstvisittime", item.firstvisittime);
                                    dic.Add("@lastvisittime", item.lastvisittime);
                                    dic.Add("@visittimes", item.visittimes);
                                    dic.Add("@visitpages", item.visitpages);
                                    dic.Add("@os", item.os);
                                    dic.Add("@resolution", item.resolution);
                                    dic.Add("@screenbitdepth", item.screenbitdepth);
                                    dic.Add("@timezone", item.timezone);
                                    dic.Add("@lng", item.lng);
                                    dic.Add("@browser", item.browser);
                                    dic.Add("@useragent", item.useragent);
                                    dic.Add("@ip", item.ip);
                                    dic.Add("@iplocation", item.iplocation);
                                    dic.Add("@ipexplain", item.ipexplain);
                                    dic.Add("@invitetimes", item.invitetimes);
                                    dic.Add("@refusetimes", item.refusetimes);
                                    dic.Add("@initiator", item.initiator);
                                    dic.Add("@receiver", item.receiver);
                                    dic.Add("@sitename", item.sitename);
                                    dic.Add("@pageurl", item.pageurl);
                                    dic.Add("@pagetitle", item.pagetitle);
                                    dic.Add("@pagerefer", item.pagerefer);
                                    dic.Add("@searchkey", item.searchkey);
                                    dic.Add("@chatpage", item.chatpage);
                                    dic.Add("@chatpagetitle", item.chatpagetitle);
                                    dic.Add("@inviteoperators", item.inviteoperators);
                                    dic.Add("@firstinviteoperator", item.firstinviteoperator);
                                    dic.Add("@chatoperators", item.chatoperators);
                                    dic.Add("@firstchatoperator", item.firstchatoperator);
                                    dic.Add("@chatbegintype", item.chatbegintype);
                                    dic.Add("@chatendtype", item.chatendtype);
                                    dic.Add("@memberid", item.memberid);
                                    dic.Add("@membername", item.membername);
                                    dic.Add("@memberinfo", item.memberinfo);
                                    dic.Add("@other", item.other);
                                    dic.Add("@geographic", item.geographic);
                                    dic.Add("@trackcontent", item.trackcontent);
                                    dic.Add("@currentvisitpages", item.currentvisitpages);
                                    dic.Add("@chatmsgs", item.chatmsgs);
                                    dic.Add("@scoremsgs", item.scoremsgs);
                                    dic.Add("@scoreremark", item.scoreremark);
                                    dic.Add("@explainmsgs", item.explainmsgs);
                                    dic.Add("@chaspan", item.chaspan);
                                    dic.Add("@chatendtime", item.chatendtime);
                                    dic.Add("@accesstime", item.accesstime);
                                    dic.Add("@responsetime", item.responsetime);
                                    dic.Add("@avgtime", item.avgtime);
                                    dic.Add("@vcount", item.vcount);
                                    dic.Add("@ocount", item.ocount);
                                    dic.Add("@sessiontype", item.sessiontype);
                                    dic.Add("@evaluateid", item.evaluateid);
                                    dic.Add("@evaluateremark", item.evaluateremark);
                                    dic.Add("@tags", item.tags);
                                    dic.Add("@lastgroupid", item.lastgroupid);
                                    dic.Add("@chatstarttime", item.chatstarttime);
                                    dic.Add("@customid", item.customid);
                                    dic.Add("@lastoperator", item.lastoperator);
                                    dic.Add("@robotchated", item.robotchated);
                                    // isdelete is always written as 0, whatever the item holds, so
                                    // every row written here is stored with isdelete 0.
                                    dic.Add("@isdelete", 0);
                                    dic.Add("@stayspan", item.stayspan);
                                    dic.Add("@visitway", item.visitway);
                                    dic.Add("@pageurldomain", item.pageurldomain);
                                    dic.Add("@pagereferdomain", item.pagereferdomain);
                                    dic.Add("@chatpagedomain", item.chatpagedomain);

                                    dic.Add("@appid", item.appid);
                                    dic.Add("@apptype", item.apptype);
                                    dic.Add("@appname", item.appname);
                                    dic.Add("@openid", item.openid);
                                    dic.Add("@sex", item.sex);
                                    dic.Add("@country", item.country);
                                    dic.Add("@province", item.province);
                                    dic.Add("@city", item.city);
                                    dic.Add("@avatar", item.avatar);
                                    dic.Add("@nickname", item.nickname);
                                    dic.Add("@appkind", item.appkind);
                                    dic.Add("@scored", item.scored);
                                    dic.Add("@oscored", item.oscored);
                                    dic.Add("@firstchatoid", item.firstchatoid);
                                    dic.Add("@firstchatgid", item.firstchatgid);
                                    dic.Add("@refertype", item.refertype);
                                    dic.Add("@chatoperatorids", item.chatoperatorids);
                                    dic.Add("@inviteoperatorids", item.inviteoperatorids);
                                    dic.Add("@scene", item.scene);
                                    dic.Add("@ipv6", item.ipv6);
                                    dic.Add("@winfoid", item.winfoid);
                                    dic.Add("@awake", item.awake);
                                    dic.Add("@xst", item.xst);
                                    // Runs one replace per item, in list order. If two items in
                                    // the batch conflict on a unique key, the later one is the row
                                    // that remains.
                                    helper.Execute(sql, dic);
                                }
                            }
                            // Commit happens only after every item has executed; any exception
                            // skips it and goes to the rollback.
                            transaction.Commit();
                            rd = true;
                        }
                        catch (Exception)
                        {
                            rd = false;
                            transaction.Rollback();
                            // Rethrowing after the rollback sends the exception to the outer
                            // catch, which logs it. The method therefore returns false instead of
                            // passing the exception to the caller.
                            throw;
                        }
                        finally
                        {
                            transaction.Dispose();
                            // The connection is closed here whether the batch committed or rolled
                            // back.
                            if (conn.State == System.Data.ConnectionState.Open) conn.Close();
                        }
                    }
                }
            }
            catch (Exception ex) { LogHelper.Log("【插入记录出现异常】" + ex.ToString()); }
            finally { m_lock.ExitWriteLock(); }
            // true only when the transaction committed; the write lock has already been released
            // by the finally block above.
            return rd;
        }
    }
}
