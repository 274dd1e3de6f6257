/*
 * Reads and writes the client's local SQLite work order table, using a connection string from
 * BaseData and a new SQLiteHelper for each call. Every public method follows the same pattern. It
 * checks that _ConnectionString is set, takes one shared ReaderWriterLockSlim (a read lock for
 * queries, the write lock for inserts and updates), opens a fresh connection, runs its statements,
 * closes, and releases the lock in finally. Exceptions are caught and logged rather than thrown,
 * so callers get a default result: -1, zeros, an empty list, null, or true/false. The count and
 * list methods filter on the same workorder columns: isdel, hide, state, cc and platform.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Data;
using System.Threading;
using System.Runtime.CompilerServices;
using WCClient.Code.Common;

namespace WCClient.Code.Data
{
    /// <summary>
    /// 工单主表访问类
    /// </summary>
    public class WorkOrderData : BaseData
    {
        /// <summary>
        /// Passes the work order schema and the database file name to BaseData. Every method below
        /// checks the inherited _ConnectionString first and, when it is empty, logs "主数据库不存在" and
        /// returns its default without taking the lock.
        /// </summary>
        public WorkOrderData() : base(LocalSchema.WorkOrder, "workorder.db")
        {
        }
        /// <summary>
        /// Static, so all WorkOrderData instances in the process share this one lock. Any number of
        /// the Get and Count methods can read at once, while AddWorkOrderItem, UpdateLocalData and
        /// UpdateWorkOrderColumns each run alone. The lock is created with the default no-recursion
        /// policy, so a thread already holding it must not call another method of this class that
        /// enters it again; ReaderWriterLockSlim throws LockRecursionException in that case.
        /// </summary>
        private static ReaderWriterLockSlim rwLock = new ReaderWriterLockSlim();
        /// <summary>
        /// 获取最大修改ticks
        /// </summary>
        /// <returns>找到返回修改ticks，否则返回-1</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public long GetMaxTicks()
        {
            // Stays -1 when the database is not configured or when opening the connection or
            // running the query throws, so callers can tell "no value" from a real ticks value.
            long result = -1;
            if ((!string.IsNullOrEmpty(_ConnectionString)))
            {
                try
                {
                    // The lock is entered inside the try, so the finally below releases it on
                    // every path that follows.
                    rwLock.EnterReadLock();

                    string sql = "SELECT max(ticks) from workorder";
                    using (SQLiteConnection conn = new SQLiteConnection(_ConnectionString))
                    {
                        using (SQLiteCommand cmd = new SQLiteCommand())
                        {
                            conn.Open();
                            cmd.Connection = conn;
                            SQLiteHelper db = new SQLiteHelper(cmd);
                            try
                            {
                                // The inner catch handles a failing query and still reaches Close;
                                // the outer catch handles failures while creating or opening the
                                // connection. Both only log.
                                result = CheckData.Check_Long(db.ExecuteScalar(sql));
                            }
                            catch (Exception ex)
                            {
                                WCClient.Code.Common.LogHelper.Log("WorkOrderData：" + ex.ToString());
                            }
                            conn.Close();
                        }
                    }
                }
                catch (Exception ex)
                {
                    WCClient.Code.Common.LogHelper.Log("WorkOrderData：" + ex.ToString());

                }
                finally
                {
                    rwLock.ExitReadLock();
                }

            }
            else
            {

                WCClient.Code.Common.LogHelper.Log("WorkOrderData - GetMaxTicks:主数据库不存在");
                result = -1;
            }
            return result;
        }

        /// <summary>
        /// 获取工单数量
        /// </summary>
        /// <param name="operatorid">客服编号</param>
        /// <returns>各类工单数量</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int[] GetCount(long operatorid)
        {
            // Five counters in a fixed order, all limited to rows with isdel=0. Slot 0 counts
            // orders assigned to the operator, slot 1 counts orders whose cc list names the
            // operator, and slots 2, 3 and 4 count states 2, 1 and 3. The queries run in order, so
            // if one throws, the earlier slots keep their counts and the later ones stay 0.
            int[] result = new int[5];

            if ((!string.IsNullOrEmpty(_ConnectionString)))
            {
                try
                {

                    rwLock.EnterReadLock();

                    using (SQLiteConnection conn = new SQLiteConnection(_ConnectionString))
                    {
                        using (SQLiteCommand cmd = new SQLiteCommand())
                        {
                            conn.Open();
                            cmd.Connection = conn;
                            SQLiteHelper db = new SQLiteHelper(cmd);
                            try
                            {
                                string sql = string.Empty;
                                // operatorid is a long, so the concatenated text is digits with an
                                // optional minus sign.
                                sql = @"select count(*) from workorder where allotoperatorid="+operatorid+ " and isdel=0;";
                                result[0] = CheckData.Check_Int(db.ExecuteScalar(sql));
                                // cc holds comma-separated operator ids, and a comma is added to
                                // each end before the LIKE. This makes the match exact per token.
                                // For example, cc "12,345" becomes ",12,345,", which matches
                                // "%,345,%" for operator 345 but not "%,34,%" for operator 34.
                                // This query also skips hidden rows (hide=0), which the other four
                                // counts do not.
                                sql = @"select count(1) from workorder where isdel=0 and hide=0 and ( ','||cc||',' like '%," + operatorid + ",%');";
                                result[1] = CheckData.Check_Int(db.ExecuteScalar(sql));
                                sql = @"select count(*) from workorder where state = 2 and isdel=0;";
                                result[2] = CheckData.Check_Int(db.ExecuteScalar(sql));
                                sql = @"select count(*) from workorder where state = 1 and isdel=0;";
                                result[3] = CheckData.Check_Int(db.ExecuteScalar(sql));
                                sql = @"select count(*) from workorder where state = 3 and isdel=0;";
                                result[4] = CheckData.Check_Int(db.ExecuteScalar(sql));
                            }
                            catch (Exception ex)
                            {
                                WCClient.Code.Common.LogHelper.Log("WorkOrderData - GetCount：" + ex.ToString());
                            }
                            conn.Close();
                        }
                    }
                }
                catch (Exception ex)
                {
                    WCClient.Code.Common.LogHelper.Log("WorkOrderData - GetCount：" + ex.ToString());
                }
                finally
                {
                    rwLock.ExitReadLock();
                }
            }
            else
            {

                WCClient.Code.Common.LogHelper.Log("WorkOrderData - GetCount:主数据库不存在");
            }
            return result;
        }

        /// <summary>
        /// 获取工单数量
        /// </summary>
        /// <param name="operatorid">客服id</param>
        /// <param name="groupid">客服组id</param>
        /// <returns>工单数量</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public WCClient.Code.Models.WorkOrderCount GetWorkOrderCount(long operatorid, long groupid,bool onlyself= false)
        {
            // Each field keeps its default if its query is not reached because an earlier query
            // threw.
            WCClient.Code.Models.WorkOrderCount result = new WCClient.Code.Models.WorkOrderCount();
            if ((!string.IsNullOrEmpty(_ConnectionString)))
            {
                try
                {

                    rwLock.EnterReadLock();

                    using (SQLiteConnection conn = new SQLiteConnection(_ConnectionString))
                    {
                        using (SQLiteCommand cmd = new SQLiteCommand())
                        {
                            conn.Open();
                            cmd.Connection = conn;
                            SQLiteHelper db = new SQLiteHelper(cmd);
                            try
                            {
                                string sql = string.Empty;

                                // waitme counts undeleted state-1 orders that have no handler yet
                                // (handler=0) and are assigned either to this operator or to this
                                // operator's group.
                                sql = @" select count(1) from workorder where handler =0 and state=1  and isdel=0 and (allotoperatorid=" + operatorid + " or allotgroupid=" + groupid + ");";
                                result.waitme = CheckData.Check_Int(db.ExecuteScalar(sql));
                                // Uses the same comma-wrapped cc match as GetCount, so ccme equals
                                // slot 1 of GetCount for the same operator.
                                sql = @"select count(1) from workorder where isdel=0 and hide=0 and ( ','||cc||',' like '%," + operatorid + ",%');";
                                result.ccme = CheckData.Check_Int(db.ExecuteScalar(sql));
                                // With onlyself, a row passes in three cases: its platform is 0;
                                // its platform is -1 and operator equals operatorid; or its
                                // platform is any other value that is not operatorid. For operator
                                // 7, platform 0, platform -1 with operator 7, and platform 5 are
                                // counted, and platform 7 is left out. Without onlyself, every
                                // undeleted, unhidden state-3 row is counted.
                                sql = @"select count(1) from workorder where state = 3 and isdel=0 and hide=0" + (onlyself ? " and( platform=0 or ( platform=-1 and operator=" + operatorid + ")  or ( platform !=-1 and platform !=0 and platform!=" + operatorid + " ) )" : "");
                                result.waitallot = CheckData.Check_Int(db.ExecuteScalar(sql));
                                // waitreply has no state filter, so it counts every undeleted,
                                // unhidden row that passes the platform clause. AND binds tighter
                                // than OR in SQLite, so the middle group reads as (platform=-1 and
                                // operator=X) or (platform=-1 and creator=X). A platform -1 row
                                // therefore also counts when the operator created it.
                                sql = @"select count(1) from workorder where isdel=0 and hide=0" + (onlyself ? " and( platform=0 or ( platform=-1 and operator=" + operatorid + " or platform=-1 and creator=" + operatorid + ")  or ( platform !=-1 and platform !=0 and platform!=" + operatorid + " ) )" : "");
                                result.waitreply = CheckData.Check_Int(db.ExecuteScalar(sql));
                                // Same platform clause as waitreply, narrowed to state 2.
                                sql = @"select count(1) from workorder where state = 2 and isdel=0 and hide=0" + (onlyself ? " and( platform=0 or ( platform=-1 and operator=" + operatorid + " or platform=-1 and creator=" + operatorid + ")  or ( platform !=-1 and platform !=0 and platform!=" + operatorid + " ) )" : "");
                                result.processing = CheckData.Check_Int(db.ExecuteScalar(sql));
                            }
                            catch (Exception ex)
                            {
                                WCClient.Code.Common.LogHelper.Log("WorkOrderData - GetCount：" + ex.ToString());
                            }
                            conn.Close();
                        }
                    }
                }
                catch (Exception ex)
                {
                    WCClient.Code.Common.LogHelper.Log("WorkOrderData - GetWorkOrderCount：" + ex.ToString());
                }
                finally
                {
                    rwLock.ExitReadLock();
                }
            }
            else
            {
                WCClient.Code.Common.LogHelper.Log("WorkOrderData - GetWorkOrderCount:主数据库不存在");
            }
            return result;
        }

        /// <summary>
        /// 添加工单
        /// </summary>
        /// <param name="item">工单</param>
        /// <returns>添加成功返回true,否则返回false</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool AddWorkOrderItem(WCClient.Code.Models.WorkOrderItem item)
        {
            // A null item returns false before the write lock is taken.
            bool result = false;
            if (string.IsNullOrEmpty(_ConnectionString))
            {
                WCClient.Code.Common.LogHelper.Log("WorkOrderData - AddWorkOrderItem:主数据库不存在");
                return false;
            }
            if (item == null)
                return false;
            try
            {

                // The write lock keeps every reader in this class out until the insert commits or
                // rolls back, so counts and lists never see a half-written row.
                rwLock.EnterWriteLock();

                using (SQLiteConnection conn = new SQLiteConnection(_ConnectionString))
                {
                    using (SQLiteCommand cmd = new SQLiteCommand())
                    {
                        conn.Open();
                        cmd.Connection = conn;
                        SQLiteHelper db = new SQLiteHelper(cmd);
                        // The single insert runs in a transaction. If anything throws before
                        // Commit, the catch rolls back and the method returns false.
                        db.BeginTransaction();
                        try
                        {
                            // This also changes the caller's object: the row is stored with ticks
                            // 0 no matter what value the item carried.
                            item.ticks = 0;
                            string sql = "";
                            // handletime and handler are not in this column list, so a new row
                            // gets whatever the table defines for them. UpdateLocalData, by
                            // contrast, writes both.
                            sql = @"insert into workorder(id, createtime, state, typeid, creator, allotoperatorid, groupid, cc, channel, deadline, replys, level, content, contenttype, isdel, ticks, visitorid, sessionid, title, attachment,hide)  values(@id, @createtime, @state, @typeid, @creator, @allotoperatorid, @groupid, @cc, @channel, @deadline, @replys, @level, @content, @contenttype, @isdel, @ticks, @visitorid, @sessionid, @title, @attachment ,@hide)";
                            Dictionary<string, object> param = new Dictionary<string, object>();
                            param.Add("@id", item.id);
                            param.Add("@createtime", item.createtime);
                            param.Add("@state", item.state);
                            param.Add("@typeid", item.typeid);
                            param.Add("@creator", item.creator);
                            param.Add("@allotoperatorid", item.allotoperatorid);
                            param.Add("@groupid", item.groupid);
                            param.Add("@cc", item.cc);
                            param.Add("@channel", item.channel);
                            // DateTime.MinValue means "no deadline" and is stored as NULL. Any
                            // other value is stored as given.
                            param.Add("@deadline", item.deadline == DateTime.MinValue ? (object)DBNull.Value : item.deadline);
                            param.Add("@replys", item.replys);
                            param.Add("@level", item.level);
                            param.Add("@content", item.content);
                            param.Add("@contenttype", item.contenttype);
                            param.Add("@isdel", item.isdel);
                            param.Add("@ticks", item.ticks);
                            param.Add("@visitorid", item.visitorid);
                            param.Add("@sessionid", item.sessionid);
                            param.Add("@title", item.title);
                            param.Add("@attachment", item.attachment);
                            param.Add("@hide", item.hide);
                            db.Execute(sql, param);
                            db.Commit();

                            result = true;
                        }
                        catch (Exception ex)
                        {
                            WCClient.Code.Common.LogHelper.Log("WorkOrderData - AddWorkOrderItem：" + ex.ToString());
                            result = false;
                            db.Rollback();
                        }

                        conn.Close();
                    }
                }
            }
            catch (Exception ex)
            {

                WCClient.Code.Common.LogHelper.Log("WorkOrderData - AddWorkOrderItem：" + ex.ToString());
            }
            finally
            {

                rwLock.ExitWriteLock();
            }
            return result;
        }
        
        /// <summary>
        /// 更新本地数据
        /// </summary>
        /// <param name="list">数据列表</param>
        /// <returns>是否处理成功</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public  bool UpdateLocalData(List<WCClient.Code.Models.WorkOrderItem> list)
        {
            bool result = false;
            if (string.IsNullOrEmpty(_ConnectionString))
            {
                WCClient.Code.Common.LogHelper.Log("WorkOrderData - UpdateLocalData:主数据库不存在");
                return result;
            }
            // A null list returns false. An empty list still opens and commits an empty
            // transaction and returns true.
            if (list == null)
                return result;
            try
            {

                rwLock.EnterWriteLock();
                using (SQLiteConnection conn = new SQLiteConnection(_ConnectionString))
                {
                    using (SQLiteCommand cmd = new SQLiteCommand())
                    {
                        conn.Open();
                        cmd.Connection = conn;
                        SQLiteHelper db = new SQLiteHelper(cmd);
                        // The whole batch is one transaction. If any row fails, Rollback undoes
                        // the rows already written in this call and the method returns false.
                        db.BeginTransaction();
                        try
                        {

                            string sql = "";

                            // SQLite's INSERT OR REPLACE deletes any existing row that conflicts
                            // on a unique key and inserts this one. The list names every synced
                            // column, including handletime and handler, so the stored row fully
                            // reflects the incoming item.
                            sql = @"insert or replace into workorder(id, createtime, state, typeid, creator, allotoperatorid, groupid, cc, channel, deadline, handletime, handler, replys, level, content, contenttype, isdel, ticks, visitorid, sessionid, title, attachment,hide)  values(@id, @createtime, @state, @typeid, @creator, @allotoperatorid, @groupid, @cc, @channel, @deadline, @handletime, @handler, @replys, @level, @content, @contenttype, @isdel, @ticks, @visitorid, @sessionid, @title, @attachment,@hide);";

                            // One dictionary is reused for every item. The indexer overwrites each
                            // key, so every Execute sees only the current item's values; Add would
                            // throw on the second item.
                            Dictionary<string, object> param = new Dictionary<string, object>();
                            foreach (WCClient.Code.Models.WorkOrderItem item in list)
                            {
                                param["@id"] = item.id;
                                param["@createtime"] = item.createtime;
                                param["@state"] = item.state;
                                param["@typeid"] = item.typeid;
                                param["@creator"] = item.creator;
                                param["@allotoperatorid"] = item.allotoperatorid;
                                param["@groupid"] = item.groupid;
                                param["@cc"] = item.cc;
                                param["@channel"] = item.channel;
                                // The deadline is passed through unchanged here. Unlike
                                // AddWorkOrderItem, DateTime.MinValue is not turned into NULL.
                                param["@deadline"] = item.deadline;
                                param["@handletime"] = item.handletime;
                                param["@handler"] = item.handler;
                                param["@replys"] = item.replys;
                                param["@level"] = item.level;
                                param["@content"] = item.content;
                                param["@contenttype"] = item.contenttype;
                                param["@isdel"] = item.isdel;
                                param["@ticks"] = item.ticks;
                                param["@visitorid"] = item.visitorid;
                                param["@sessionid"] = item.sessionid;
                                param["@title"] = item.title;
                                param["@attachment"] = item.attachment;
                                param["@hide"] = item.hide;
                                db.Execute(sql, param);
                            }
                            db.Commit();
                            result = true;
                        }
                        catch (Exception ex)
                        {
                            WCClient.Code.Common.LogHelper.Log("WorkOrderData - UpdateLocalData：" + ex.ToString());
                            db.Rollback();
                        }

                        conn.Close();
                    }
                }
            }
            catch (Exception ex)
            {

                WCClient.Code.Common.LogHelper.Log("WorkOrderData - UpdateLocalData：" + ex.ToString());
            }
            finally
            {

                rwLock.ExitWriteLock();
            }
            return result;
        }

        /// <summary>
        /// 更新工单信息
        /// </summary>
        /// <param name="id">工单号</param>
        /// <param name="dicData">要更新的字段数据</param>
        /// <returns>成功返回true,否则返回false</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool UpdateWorkOrderColumns(string id,Dictionary<string,object> dicData)
        {
            // Starts as true, so the early returns for a missing database, an empty id, or no
            // columns report success even though nothing was written. It becomes false only when
            // an exception is caught.
            bool result = true;
            if (string.IsNullOrEmpty(_ConnectionString))
            {
                WCClient.Code.Common.LogHelper.Log("WorkOrderData - UpdateWorkOrderColumns:主数据库不存在");
                return result;
            }
            if (dicData == null || dicData.Count == 0||string.IsNullOrEmpty(id))
                return result;
            try
            {

                rwLock.EnterWriteLock();

                using (SQLiteConnection conn = new SQLiteConnection(_ConnectionString))
                {
                    using (SQLiteCommand cmd = new SQLiteCommand())
                    {
                        conn.Open();
                        cmd.Connection = conn;
                        SQLiteHelper db = new SQLiteHelper(cmd);
                        try
                        {
                            // Hands the table name, the column-value pairs, the key column name
                            // and the key value to SQLiteHelper.Update. Unlike the two insert
                            // methods, this runs without an explicit transaction.
                            db.Update("workorder", dicData, "id", id);
                        }
                        catch (Exception ex)
                        {
                            WCClient.Code.Common.LogHelper.Log("WorkOrderData - UpdateWorkOrderColumns：" + ex.ToString());
                            result = false;
                        }

                        conn.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                result = false;
                WCClient.Code.Common.LogHelper.Log("WorkOrderData - UpdateWorkOrderColumns：" + ex.ToString());
            }
            finally
            {

                rwLock.ExitWriteLock();
            }
            return result;
        }

        /// <summary>
        /// 获取工单列表
        /// </summary>
        /// <param name="sql">sql</param>
        /// <returns>工单列表</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<WCClient.Code.Models.WorkOrderItem> GetWorkOrderList(int currPage, int pageSize, ref int recordCount, string sql, string order)
        {
            // sql is a condition fragment without the word "where", which this method adds. order
            // is appended as-is directly after it, so it must bring its own leading space and
            // "order by".
            List<WCClient.Code.Models.WorkOrderItem> result = new List<Models.WorkOrderItem>();
            if (string.IsNullOrEmpty(_ConnectionString))
            {
                WCClient.Code.Common.LogHelper.Log("WorkOrderData - GetWorkOrderList:主数据库不存在");
                return result;
            }
            try
            {

                rwLock.EnterReadLock();

                using (SQLiteConnection conn = new SQLiteConnection(_ConnectionString))
                {
                    using (SQLiteCommand cmd = new SQLiteCommand())
                    {
                        conn.Open();
                        cmd.Connection = conn;
                        SQLiteHelper db = new SQLiteHelper(cmd);
                        try
                        {
                            // Left-joins member on visitorid, so every work order is returned even
                            // when no member matches, with that member's columns beside the
                            // order's columns. The count query uses the same join and condition so
                            // the total matches the paged rows.
                            string data_sql = @"select * from workorder a left join member b on a.visitorid=b.id ";
                            string count_sql = @"select count(1) from workorder a left join member b on a.visitorid=b.id ";
                            if (!string.IsNullOrEmpty(sql))
                            {
                                data_sql = data_sql + " where " + sql;
                                count_sql = count_sql + " where " + sql;
                            }
                            if (!string.IsNullOrEmpty(order))
                            {
                                data_sql += order;
                            }

                            // The offset is (currPage - 1) * pageSize. For example, currPage 3
                            // with pageSize 20 gives "limit 20 offset 40", which is rows 41 to 60
                            // in the given order. currPage 1 gives offset 0.
                            data_sql = data_sql + " limit " + pageSize.ToString() + " offset " + ((CheckData.Check_Int(currPage) - 1) * CheckData.Check_Int(pageSize)).ToString();

                            DataTable dt = db.Select(data_sql);
                            result = WCClient.Code.Common.ConvertHelper<WCClient.Code.Models.WorkOrderItem>.DataTableToList(dt);
                            // Clears any parameters left on the command after Select, before the
                            // count query reuses it.
                            cmd.Parameters.Clear();
                            // recordCount is the total of matching rows with no limit, for working
                            // out the page count. It is written only if both queries succeed;
                            // otherwise the caller's value is left as it was.
                            recordCount = CheckData.Check_Int(db.ExecuteScalar(count_sql));
                        }
                        catch (Exception ex)
                        {
                            WCClient.Code.Common.LogHelper.Log("WorkOrderData - GetWorkOrderList：" + ex.ToString());
                        }
                        conn.Close();
                    }
                }
            }
            catch (Exception ex)
            {

                WCClient.Code.Common.LogHelper.Log("WorkOrderData - GetWorkOrderList：" + ex.ToString());
            }
            finally
            {

                rwLock.ExitReadLock();
            }
            return result;
        }

        /// <summary>
        /// 获取工单
        /// </summary>
        /// <param name="sql">sql</param>
        /// <returns>找到返回工单,否则返回null</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public WCClient.Code.Models.WorkOrderItem GetWorkOrderItem(string sql)
        {
            // Returns null when the database is missing, nothing matches, or a query fails.
            WCClient.Code.Models.WorkOrderItem result = null;
            if (string.IsNullOrEmpty(_ConnectionString))
            {
                WCClient.Code.Common.LogHelper.Log("WorkOrderData - GetWorkOrderItem:主数据库不存在");
                return result;
            }
            try
            {

                rwLock.EnterReadLock();

                using (SQLiteConnection conn = new SQLiteConnection(_ConnectionString))
                {
                    using (SQLiteCommand cmd = new SQLiteCommand())
                    {
                        conn.Open();
                        cmd.Connection = conn;
                        SQLiteHelper db = new SQLiteHelper(cmd);
                        try
                        {
                            // Selects only workorder columns with no member join, unlike the list
                            // methods. "limit 1" with no order returns whichever matching row
                            // SQLite produces first, and an empty condition returns the first row
                            // of the table.
                            string data_sql = @"select a.* from workorder a ";
                            if (!string.IsNullOrEmpty(sql))
                            {
                                data_sql = data_sql + " where " + sql;
                            }
                            data_sql = data_sql + " limit 1";

                            DataTable dt = db.Select(data_sql);
                            if (dt != null && dt.Rows.Count > 0)
                            {
                                result = WCClient.Code.Common.CheckData.RowToModel<WCClient.Code.Models.WorkOrderItem>(dt.Rows[0]);
                            }

                        }
                        catch (Exception ex)
                        {
                            WCClient.Code.Common.LogHelper.Log("WorkOrderData - GetWorkOrder：" + ex.ToString());
                        }
                        conn.Close();
                    }
                }
            }
            catch (Exception ex)
            {

                WCClient.Code.Common.LogHelper.Log("WorkOrderData - GetWorkOrder：" + ex.ToString());
            }
            finally
            {

                rwLock.ExitReadLock();
            }
            return result;
        }

        /// <summary>
        /// 获取工单列表
        /// </summary>
        /// <param name="sql">sql</param>
        /// <param name="order">排序</param>
        /// <returns>工单列表</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<WCClient.Code.Models.WorkOrderItem> GetWorkOrderList(string sql,string order=null)
        {
            // The same query as the paged overload, but with no limit, offset or total count, so
            // it returns every matching row.
            List<WCClient.Code.Models.WorkOrderItem> result = new List<Models.WorkOrderItem>();
            if (string.IsNullOrEmpty(_ConnectionString))
            {
                WCClient.Code.Common.LogHelper.Log("WorkOrderData - GetWorkOrderList:主数据库不存在");
                return result;
            }
            try
            {

                rwLock.EnterReadLock();

                using (SQLiteConnection conn = new SQLiteConnection(_ConnectionString))
                {
                    using (SQLiteCommand cmd = new SQLiteCommand())
                    {
                        conn.Open();
                        cmd.Connection = conn;
                        SQLiteHelper db = new SQLiteHelper(cmd);
                        try
                        {
                            string data_sql = @"select * from workorder a left join member b on a.visitorid=b.id ";
                            if (!string.IsNullOrEmpty(sql))
                            {
                                data_sql = data_sql + " where " + sql;
                            }
                            if (!string.IsNullOrEmpty(order))
                            {
                                data_sql += order;
                            }
                            DataTable dt = db.Select(data_sql);
                            result = WCClient.Code.Common.ConvertHelper<WCClient.Code.Models.WorkOrderItem>.DataTableToList(dt);
                            cmd.Parameters.Clear();
                        }
                        catch (Exception ex)
                        {
                            WCClient.Code.Common.LogHelper.Log("WorkOrderData - GetWorkOrderList：" + ex.ToString());
                        }
                        conn.Close();
                    }
                }
            }
            catch (Exception ex)
            {

                WCClient.Code.Common.LogHelper.Log("WorkOrderData - GetWorkOrderList：" + ex.ToString());
            }
            finally
            {

                rwLock.ExitReadLock();
            }
            return result;
        }
        /// <summary>
        /// 根据访客ID获取工单列表
        /// </summary>
        /// <param name="visitorid">访客ID</param>
        /// <returns>工单列表</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<WCClient.Code.Models.WorkOrderItem> GetWorkOrderListByVisitorID(string visitorid,int hide=0,int max=50)
        {
            List<WCClient.Code.Models.WorkOrderItem> result = new List<Models.WorkOrderItem>();
            if (string.IsNullOrEmpty(_ConnectionString))
            {
                WCClient.Code.Common.LogHelper.Log("WorkOrderData - GetWorkOrderListByVisitorID:主数据库不存在");
                return result;
            }
            try
            {

                rwLock.EnterReadLock();

                using (SQLiteConnection conn = new SQLiteConnection(_ConnectionString))
                {
                    using (SQLiteCommand cmd = new SQLiteCommand())
                    {
                        conn.Open();
                        cmd.Connection = conn;
                        SQLiteHelper db = new SQLiteHelper(cmd);
                        try
                        {

                            // visitorid is bound as a parameter. hide and max are ints
                            // concatenated into the text.
                            Dictionary<string, object> param=new Dictionary<string, object>();
                            param.Add("@visitorid", visitorid);
                            // Only undeleted rows with the given hide value are returned, newest
                            // createtime first, and at most max rows (50 by default).
                            string data_sql = @"select * from workorder where visitorid=@visitorid and isdel=0 and hide="+hide +" order by createtime desc";

                            data_sql = data_sql + " limit " + max.ToString();
                            DataTable dt = db.Select(data_sql, param);
                            result = WCClient.Code.Common.ConvertHelper<WCClient.Code.Models.WorkOrderItem>.DataTableToList(dt);
                        }
                        catch (Exception ex)
                        {
                            WCClient.Code.Common.LogHelper.Log("WorkOrderData - GetWorkOrderListByVisitorID：" + ex.ToString());
                        }
                        conn.Close();
                    }
                }
            }
            catch (Exception ex)
            {

                WCClient.Code.Common.LogHelper.Log("WorkOrderData - GetWorkOrderListByVisitorID：" + ex.ToString());
            }
            finally
            {

                rwLock.ExitReadLock();
            }
            return result;
        }
        /// <summary>
        /// 获取未处理数量
        /// </summary>
        /// <param name="operatorid">客服编号</param>
        /// <returns>未处理数量</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetUntreatedCount(long operatorid = 0)
        {
            // Stays 0 when the database is missing or a query fails, so an error reads the same as
            // "nothing untreated".
            int result = 0;
            if ((!string.IsNullOrEmpty(_ConnectionString)))
            {
                try
                {

                    rwLock.EnterReadLock();

                    // Without an operator, this counts undeleted work orders not in state 3.
                    string sql = "SELECT count(*) from workorder where state !=3 and isdel = 0;";
                    if (operatorid > 0)
                    {
                        // With a positive operatorid, this counts messages instead. A row counts
                        // when its message is addressed to this reader, not marked as read, and
                        // not deleted. The where clause filters on b, so orders with no message
                        // drop out. An order with several unread messages for this reader adds one
                        // per message.
                        sql = "SELECT count(*)  from workorder a left join message b on b.workorderid =a.id where b.reader =" + operatorid + " and b.markasread=0 and b.isdel=0;";
                    }
                    using (SQLiteConnection conn = new SQLiteConnection(_ConnectionString))
                    {
                        using (SQLiteCommand cmd = new SQLiteCommand())
                        {
                            conn.Open();
                            cmd.Connection = conn;
                            SQLiteHelper db = new SQLiteHelper(cmd);
                            try
                            {
                                result = CheckData.Check_Int(db.ExecuteScalar(sql));
                            }
                            catch (Exception ex)
                            {
                                WCClient.Code.Common.LogHelper.Log("WorkOrderData - GetUntreatedCount：" + ex.ToString());
                            }
                            conn.Close();
                        }
                    }
                }
                catch (Exception ex)
                {
                    WCClient.Code.Common.LogHelper.Log("WorkOrderData - GetUntreatedCount：" + ex.ToString());

                }
                finally
                {
                    rwLock.ExitReadLock();
                }
            }
            else
            {

                WCClient.Code.Common.LogHelper.Log("WorkOrderData - GetUntreatedCount:主数据库不存在");
                // The empty-database branch also returns 0, the same as when nothing is untreated.
                result = 0;
            }
            return result;
        }
    }
}
