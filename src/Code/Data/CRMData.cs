/*
 * Keeps a local SQLite copy of CRM customer records and answers the client's queries against it.
 * The MaxTicks readers report the highest ticks value in the custom, customgroup and customtag
 * tables, for comparison with server data. The upsert methods then write server batches or single
 * edited customers into custom. Other methods patch columns, load one customer, count customers
 * per group or tag, and page through filtered lists. Every method opens and closes its own
 * connection inside one static reader-writer lock shared by all instances. Errors are logged and
 * turned into the method's default return value rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SQLite;
using WCClient.Code.Models;
using WCClient.Code.Common;

namespace WCClient.Code.Data {
    /// <summary>
    /// 获客CRM的相关操作
    /// </summary>
    public class CRMData : BaseData {
        /// <summary>
        /// The schema and the database file name go to BaseData; every method below reads the
        /// inherited _ConnectionString and stops early when it is empty.
        /// </summary>
        public CRMData() : base(LocalSchema.CRM, "crm.db") {
        }

        /// <summary>
        /// 共享锁，因为SQLite最大的问题就是在并发读写超大数据时，容易产生Busy错误。
        /// </summary>
        private static System.Threading.ReaderWriterLockSlim rw_lock = new System.Threading.ReaderWriterLockSlim();

        /// <summary>
        /// 获取本地数据库中最大的时间戳,用来判断服务器端数据是否比本地数据更新
        /// </summary>
        /// <returns></returns>
        public long GetMaxTicks() {
            // Returns -1 when there is no connection string, and also when the query or the
            // connection fails, because maxticks keeps its initial value. What an empty table's
            // NULL maximum becomes is decided by CheckData.Check_Long.
            var dbConnectionString = this._ConnectionString;
            //如果连接字符串为空，则返回-1
            if (string.IsNullOrEmpty(dbConnectionString)) {
                LogHelper.Log("进行操作时连接字符串为空!");
                return -1;
            }

            long maxticks = -1;

            //读锁定
            rw_lock.EnterReadLock();
            // EnterReadLock comes before the try, so the finally only releases a lock that was
            // actually taken.
            try {
                string sql = "SELECT max(ticks) FROM custom";
                using (SQLiteConnection conn = new SQLiteConnection(dbConnectionString)) {
                    using (SQLiteCommand cmd = new SQLiteCommand()) {
                        conn.Open();
                        cmd.Connection = conn;
                        SQLiteHelper helper = new SQLiteHelper(cmd);
                        // The inner catch handles a failed query; the outer catch at 57 handles a
                        // failed Open. Either way the result stays -1.
                        try {
                            maxticks = CheckData.Check_Long(helper.ExecuteScalar(sql));
                        }
                        catch (Exception ex) {
                            LogHelper.Log("查询本地数据表的最大时间戳失败" + ex.ToString());
                        }
                        // The using blocks also dispose the connection on the exception path, so
                        // Close here only matters on the success path.
                        conn.Close();
                    }
                }
            }
            catch (Exception ex) {
                LogHelper.Log("查询本地数据表的最大时间戳失败" + ex.ToString());
            }
            finally {
                // Runs on every path after the lock is entered, including early exceptions, so a
                // failure cannot leave writers blocked forever.
                rw_lock.ExitReadLock();
            }
            return maxticks;
        }

        /// <summary>
        /// 获取本地数据库中最大的时间戳,用来判断服务器端数据是否比本地数据更新
        /// </summary>
        /// <returns></returns>
        public long GetGroupMaxTicks() {
            // Same pattern as GetMaxTicks, applied to the customgroup table.
            var dbConnectionString = this._ConnectionString;
            //如果连接字符串为空，则返回-1
            if (string.IsNullOrEmpty(dbConnectionString)) {
                LogHelper.Log("进行操作时连接字符串为空!");
                return -1;
            }

            long maxticks = -1;

            //读锁定
            rw_lock.EnterReadLock();
            try {
                string sql = "SELECT max(ticks) FROM customgroup";
                using (SQLiteConnection conn = new SQLiteConnection(dbConnectionString)) {
                    using (SQLiteCommand cmd = new SQLiteCommand()) {
                        conn.Open();
                        cmd.Connection = conn;
                        SQLiteHelper helper = new SQLiteHelper(cmd);
                        try {
                            maxticks = CheckData.Check_Long(helper.ExecuteScalar(sql));
                        }
                        catch (Exception ex) {
                            LogHelper.Log("查询本地数据表的最大时间戳失败" + ex.ToString());
                        }
                        conn.Close();
                    }
                }
            }
            catch (Exception ex) {
                LogHelper.Log("查询本地数据表的最大时间戳失败" + ex.ToString());
            }
            finally {
                rw_lock.ExitReadLock();
            }
            return maxticks;
        }

        /// <summary>
        /// 获取本地数据库中最大的时间戳,用来判断服务器端数据是否比本地数据更新
        /// </summary>
        /// <returns></returns>
        public long GetTagMaxTicks() {
            // Same pattern as GetMaxTicks, applied to the customtag table.
            var dbConnectionString = this._ConnectionString;
            //如果连接字符串为空，则返回-1
            if (string.IsNullOrEmpty(dbConnectionString)) {
                LogHelper.Log("进行操作时连接字符串为空!");
                return -1;
            }

            long maxticks = -1;

            //读锁定
            rw_lock.EnterReadLock();
            try {
                string sql = "SELECT max(ticks) FROM customtag";
                using (SQLiteConnection conn = new SQLiteConnection(dbConnectionString)) {
                    using (SQLiteCommand cmd = new SQLiteCommand()) {
                        conn.Open();
                        cmd.Connection = conn;
                        SQLiteHelper helper = new SQLiteHelper(cmd);
                        try {
                            maxticks = CheckData.Check_Long(helper.ExecuteScalar(sql));
                        }
                        catch (Exception ex) {
                            LogHelper.Log("查询本地数据表的最大时间戳失败" + ex.ToString());
                        }
                        conn.Close();
                    }
                }
            }
            catch (Exception ex) {
                LogHelper.Log("查询本地数据表的最大时间戳失败" + ex.ToString());
            }
            finally {
                rw_lock.ExitReadLock();
            }
            return maxticks;
        }

        /// <summary>
        /// 将服务器端获取的数据插入/更新至本地数据库
        /// </summary>
        /// <param name="items"></param>
        /// <returns></returns>
        public bool UpdateLocalData(List<CustomItem> items) {
            // Returns true only after the commit succeeds. A null or empty list still opens and
            // commits an empty transaction and returns true, so the result means "nothing failed",
            // not "rows were written".
            bool res = false;
            //如果连接字符串为空，则返回false
            if (string.IsNullOrEmpty(_ConnectionString)) {
                LogHelper.Log("进行操作时连接字符串为空!");
                return res;
            }

            //写锁定
            rw_lock.EnterWriteLock();
            // The write lock keeps every reader method out until the whole batch is committed or
            // rolled back, so readers never see half a batch.
            try {
                using (SQLiteConnection conn = new SQLiteConnection(_ConnectionString)) {
                    using (SQLiteCommand cmd = new SQLiteCommand()) {
                        conn.Open();
                        cmd.Connection = conn;
                        SQLiteHelper helper = new SQLiteHelper(cmd);
                        //开启事务
                        helper.BeginTransaction();
                        try {
                            string sql = "";
                            Dictionary<string, object> dicContent = new Dictionary<string, object>();

                            if (items != null && items.Count > 0) {
                                // INSERT OR REPLACE deletes any existing row that conflicts with a
                                // unique constraint and inserts the new one. All 49 columns are
                                // listed, so the stored row fully matches the server item and no
                                // old values survive.
                                sql = "INSERT OR REPLACE INTO custom (customid,channel,channelnote,webid,oaid,oamark,appid,appmark,wxid,wxuin,name,age,sex,tel,qq,weixin,weibo,address,email,remark,company,os,browser,pageurl,pagetitle,pagerefer,searchkey,country,province,city,createtime,updatetime,modifier,owner,shares,groupid,tags,ticks,isdel,contact,field1,field2,field3,field4,field5,field6,field7,field8,field9) Values( @customid,@channel,@channelnote,@webid,@oaid,@oamark,@appid,@appmark,@wxid,@wxuin,@name,@age,@sex,@tel,@qq,@weixin,@weibo,@address,@email,@remark,@company,@os,@browser,@pageurl,@pagetitle,@pagerefer,@searchkey,@country,@province,@city,@createtime,@updatetime,@modifier,@owner,@shares,@groupid,@tags,@ticks,@isdel,@contact,@field1,@field2,@field3,@field4,@field5,@field6,@field7,@field8,@field9)";
                                foreach (var item in items) {
                                    // One dictionary is reused for every item. Clear is required
                                    // because Dictionary.Add throws on a key that is already
                                    // present: without it, the second item would throw on
                                    // "@customid" and the whole batch would roll back.
                                    dicContent.Clear();
                                    dicContent.Add("@customid", item.customid);
                                    dicContent.Add("@channel", item.channel);
                                    dicContent.Add("@channelnote", item.channelnote);
                                    dicContent.Add("@webid", item.webid);
                                    dicContent.Add("@oaid", item.oaid);
                                    dicContent.Add("@oamark", item.oamark);
                                    dicContent.Add("@appid", item.appid);
                                    dicContent.Add("@appmark", item.appmark);
                                    dicContent.Add("@wxid", item.wxid);
                                    dicContent.Add("@wxuin", item.wxuin);
                                    dicContent.Add("@name", item.name);
                                    dicContent.Add("@age", item.age);
                                    dicContent.Add("@sex", item.sex);
                                    dicContent.Add("@tel", item.tel);
                                    dicContent.Add("@qq", item.qq);
                                    dicContent.Add("@weixin", item.weixin);
                                    dicContent.Add("@weibo", item.weibo);
                                    dicContent.Add("@address", item.address);
                                    dicContent.Add("@email", item.email);
                                    dicContent.Add("@remark", item.remark);
                                    dicContent.Add("@company", item.company);
                                    dicContent.Add("@os", item.os);
                                    dicContent.Add("@browser", item.browser);
                                    dicContent.Add("@pageurl", item.pageurl);
                                    dicContent.Add("@pagetitle", item.pagetitle);
                                    dicContent.Add("@pagerefer", item.pagerefer);
                                    dicContent.Add("@searchkey", item.searchkey);
                                    dicContent.Add("@country", item.country);
                                    dicContent.Add("@province", item.province);
                                    dicContent.Add("@city", item.city);
                                    dicContent.Add("@createtime", item.createtime);
                                    dicContent.Add("@updatetime", item.updatetime);
                                    dicContent.Add("@modifier", item.modifier);
                                    dicContent.Add("@owner", item.owner);
                                    dicContent.Add("@shares", item.shares);
                                    dicContent.Add("@groupid", item.groupid);
                                    dicContent.Add("@tags", item.tags);
                                    // The server's ticks are stored unchanged here, unlike
                                    // UpdateCustomItem, which forces 0. That way GetMaxTicks
                                    // afterwards returns the largest server value in the table.
                                    dicContent.Add("@ticks", item.ticks);
                                    dicContent.Add("@isdel", item.isdel);
                                    dicContent.Add("@contact", item.contact);
                                    dicContent.Add("@field1", item.field1);
                                    dicContent.Add("@field2", item.field2);
                                    dicContent.Add("@field3", item.field3);
                                    dicContent.Add("@field4", item.field4);
                                    dicContent.Add("@field5", item.field5);
                                    dicContent.Add("@field6", item.field6);
                                    dicContent.Add("@field7", item.field7);
                                    dicContent.Add("@field8", item.field8);
                                    dicContent.Add("@field9", item.field9);
                                    // The helper wraps this same cmd. Emptying its parameter
                                    // collection before each Execute keeps the previous row's
                                    // parameters off the command.
                                    cmd.Parameters.Clear();
                                    helper.Execute(sql, dicContent);
                                }
                            }
                            //提交事务
                            helper.Commit();
                            // This line is only reached when every Execute and the Commit
                            // succeeded.
                            res = true;
                        }
                        catch (Exception e1) {
                            LogHelper.Log("执行事务时出现异常:" + e1.ToString());
                            // This undoes every row of the batch written so far. res stays false.
                            helper.Rollback();
                        }
                        conn.Close();
                    }
                }
            }
            catch (Exception e) {
                // This catches failures before the inner try, such as Open or BeginTransaction. No
                // rollback is needed there, because no rows were written.
                LogHelper.Log("执行事务时出现异常:" + e.ToString());
            }
            finally {
                rw_lock.ExitWriteLock();
            }
            return res;
        }

        /// <summary>
        /// 修改本地数据库中指定客户的字段
        /// </summary>
        /// <param name="id"></param>
        /// <param name="dicData"></param>
        /// <returns></returns>
        public bool UpdateCustomColumns(string id, Dictionary<string, object> dicData) {
            // An empty dictionary or an empty id returns true without touching the database. A
            // false result comes only from an exception inside the lock.
            bool res = true;
            if (string.IsNullOrEmpty(this._ConnectionString)) {
                LogHelper.Log("进行操作时连接字符串为空!");
                return res;
            }
            if (dicData == null || dicData.Count == 0 || string.IsNullOrEmpty(id)) {
                return res;
            }
            //写锁定
            rw_lock.EnterWriteLock();
            try {
                using (SQLiteConnection conn = new SQLiteConnection(this._ConnectionString)) {
                    using (SQLiteCommand cmd = new SQLiteCommand()) {
                        conn.Open();
                        cmd.Connection = conn;
                        SQLiteHelper helper = new SQLiteHelper(cmd);
                        try {
                            // dicData keys name the custom columns to change, and the row is
                            // matched on customid = id. Unlike the upsert methods, this runs
                            // without BeginTransaction, as a single statement.
                            helper.Update("custom", dicData, "customid", id);
                        }
                        catch (Exception e1) {
                            res = false;
                            LogHelper.Log("修改客户信息时出现异常:" + e1.ToString());
                        }
                        conn.Close();
                    }
                }
            }
            catch (Exception e) {
                res = false;
                LogHelper.Log("修改客户信息时出现异常:" + e.ToString());
            }
            finally {
                rw_lock.ExitWriteLock();
            }
            return res;
        }

        /// <summary>
        /// 将客户信息插入/更新至本地数据库
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public bool UpdateCustomItem(CustomItem item) {
            // Upserts one locally edited customer with the same 49-column statement as
            // UpdateLocalData. It returns false for a null item, for an empty connection string,
            // and for any failure.
            bool res = false;
            //如果连接字符串为空，则返回false
            if (string.IsNullOrEmpty(this._ConnectionString)) {
                LogHelper.Log("进行操作时连接字符串为空!");
                return res;
            }
            if (item == null) {
                return res;
            }

            //写锁定
            rw_lock.EnterWriteLock();
            try {
                using (SQLiteConnection conn = new SQLiteConnection(this._ConnectionString)) {
                    using (SQLiteCommand cmd = new SQLiteCommand()) {
                        conn.Open();
                        cmd.Connection = conn;
                        SQLiteHelper helper = new SQLiteHelper(cmd);
                        //开启事务
                        helper.BeginTransaction();
                        try {
                            // This resets the caller's own object as well, because item is a
                            // reference. Stored with ticks 0, the row never raises GetMaxTicks: if
                            // the server rows hold ticks up to 500, the maximum stays 500 after
                            // this save.
                            item.ticks = 0;
                            Dictionary<string, object> dicContent = new Dictionary<string, object>();
                            dicContent.Add("@customid", item.customid);
                            dicContent.Add("@channel", item.channel);
                            dicContent.Add("@channelnote", item.channelnote);
                            dicContent.Add("@webid", item.webid);
                            dicContent.Add("@oaid", item.oaid);
                            dicContent.Add("@oamark", item.oamark);
                            dicContent.Add("@appid", item.appid);
                            dicContent.Add("@appmark", item.appmark);
                            dicContent.Add("@wxid", item.wxid);
                            dicContent.Add("@wxuin", item.wxuin);
                            dicContent.Add("@name", item.name);
                            dicContent.Add("@age", item.age);
                            dicContent.Add("@sex", item.sex);
                            dicContent.Add("@tel", item.tel);
                            dicContent.Add("@qq", item.qq);
                            dicContent.Add("@weixin", item.weixin);
                            dicContent.Add("@weibo", item.weibo);
                            dicContent.Add("@address", item.address);
                            dicContent.Add("@email", item.email);
                            dicContent.Add("@remark", item.remark);
                            dicContent.Add("@company", item.company);
                            dicContent.Add("@os", item.os);
                            dicContent.Add("@browser", item.browser);
                            dicContent.Add("@pageurl", item.pageurl);
                            dicContent.Add("@pagetitle", item.pagetitle);
                            dicContent.Add("@pagerefer", item.pagerefer);
                            dicContent.Add("@searchkey", item.searchkey);
                            dicContent.Add("@country", item.country);
                            dicContent.Add("@province", item.province);
                            dicContent.Add("@city", item.city);
                            dicContent.Add("@createtime", item.createtime);
                            dicContent.Add("@updatetime", item.updatetime);
                            dicContent.Add("@modifier", item.modifier);
                            dicContent.Add("@owner", item.owner);
                            dicContent.Add("@shares", item.shares);
                            dicContent.Add("@groupid", item.groupid);
                            dicContent.Add("@tags", item.tags);
                            dicContent.Add("@ticks", item.ticks);
                            dicContent.Add("@isdel", item.isdel);
                            dicContent.Add("@contact", item.contact);
                            dicContent.Add("@field1", item.field1);
                            dicContent.Add("@field2", item.field2);
                            dicContent.Add("@field3", item.field3);
                            dicContent.Add("@field4", item.field4);
                            dicContent.Add("@field5", item.field5);
                            dicContent.Add("@field6", item.field6);
                            dicContent.Add("@field7", item.field7);
                            dicContent.Add("@field8", item.field8);
                            dicContent.Add("@field9", item.field9);
                            string sql = "INSERT OR REPLACE INTO custom (customid,channel,channelnote,webid,oaid,oamark,appid,appmark,wxid,wxuin,name,age,sex,tel,qq,weixin,weibo,address,email,remark,company,os,browser,pageurl,pagetitle,pagerefer,searchkey,country,province,city,createtime,updatetime,modifier,owner,shares,groupid,tags,ticks,isdel,contact,field1,field2,field3,field4,field5,field6,field7,field8,field9) Values( @customid,@channel,@channelnote,@webid,@oaid,@oamark,@appid,@appmark,@wxid,@wxuin,@name,@age,@sex,@tel,@qq,@weixin,@weibo,@address,@email,@remark,@company,@os,@browser,@pageurl,@pagetitle,@pagerefer,@searchkey,@country,@province,@city,@createtime,@updatetime,@modifier,@owner,@shares,@groupid,@tags,@ticks,@isdel,@contact,@field1,@field2,@field3,@field4,@field5,@field6,@field7,@field8,@field9)";
                            // INSERT OR REPLACE replaces a conflicting row as a whole, so every
                            // column of the old row is overwritten with item's values.
                            helper.Execute(sql, dicContent);
                            //提交事务
                            helper.Commit();
                            res = true;
                        }
                        catch (Exception e1) {
                            LogHelper.Log("执行事务时出现异常:" + e1.ToString());
                            // The rollback discards the single upsert. The caller's item keeps
                            // ticks 0 even though nothing was saved.
                            helper.Rollback();
                        }
                        conn.Close();
                    }
                }
            }
            catch (Exception e) {
                LogHelper.Log("执行事务时出现异常:" + e.ToString());
            }
            finally {
                rw_lock.ExitWriteLock();
            }
            return res;
        }

        /// <summary>
        /// 根据查询条件获取本地数据库中客户信息
        /// </summary>
        /// <param name="where"></param>
        /// <returns></returns>
        public CustomItem GetCustomItem(string where, bool ignoredeleted = true) {
            // Returns null when the connection string is empty, when nothing matches, or when the
            // query fails. Only the first row is mapped, and there is no ORDER BY, so with several
            // matches SQLite decides which row comes back.
            CustomItem item = null;
            //如果连接字符串为空，则返回空
            if (string.IsNullOrEmpty(this._ConnectionString)) {
                LogHelper.Log("进行操作时连接字符串为空!");
                return item;
            }
            //读锁定
            rw_lock.EnterReadLock();
            try {
                //需要执行的SQL
                string sql = "select * from custom where 1=1";
                if (!string.IsNullOrEmpty(where)) {
                    // where is raw SQL text, so the caller must supply valid SQL with its own
                    // quoting. For example, "customid='a1'" with the default flag gives "select *
                    // from custom where 1=1 and customid='a1' and isdel=0". The "1=1" lets each
                    // optional condition start with " and ".
                    sql = sql + " and " + where;
                }
                if (ignoredeleted) {
                    // Passing ignoredeleted = false also returns rows whose isdel is not 0.
                    sql = sql + " and isdel=0";
                }

                using (SQLiteConnection conn = new SQLiteConnection(_ConnectionString)) {
                    using (SQLiteCommand cmd = new SQLiteCommand()) {
                        conn.Open();
                        cmd.Connection = conn;
                        SQLiteHelper helper = new SQLiteHelper(cmd);
                        try {
                            DataTable dt = helper.Select(sql);
                            if (dt != null && dt.Rows.Count > 0) {
                                item = CheckData.RowToModel<CustomItem>(dt.Rows[0]);
                            }
                        }
                        catch (Exception e1) {
                            LogHelper.Log("获取客户详情时出现异常:" + e1.ToString());
                        }
                        conn.Close();
                    }
                }
            }
            catch (Exception e) {
                LogHelper.Log("获取客户详情时出现异常:" + e.ToString());
            }
            finally {
                rw_lock.ExitReadLock();
            }
            return item;
        }

        /// <summary>
        /// 将从本地数据库获得的各种分类计数加到对应的字典项上面
        /// </summary>
        /// <param name="dic"></param>
        /// <returns></returns>
        public List<DictionaryItem> GetGroupTagCount(List<DictionaryItem> dic, string sql = "") {
            // Fills num on the caller's DictionaryItem objects in place and returns the same list.
            // A null or empty list comes back as is, and items whose kind is neither 1 nor 2 keep
            // their num.
            if (dic == null || dic.Count == 0) return dic;

            if (string.IsNullOrEmpty(_ConnectionString)) {
                LogHelper.Log("进行操作时连接字符串为空!");
                return dic;
            }

            //读锁定
            rw_lock.EnterReadLock();
            try {
                using (SQLiteConnection conn = new SQLiteConnection(_ConnectionString)) {
                    using (SQLiteCommand cmd = new SQLiteCommand()) {
                        conn.Open();
                        cmd.Connection = conn;
                        SQLiteHelper helper = new SQLiteHelper(cmd);
                        try {
                            foreach (var item in dic) {
                                // kind 1 counts live customers whose groupid equals the item's
                                // dictid. The optional sql text is appended as one more raw AND
                                // condition.
                                if (item.kind == 1) {
                                    item.num = CheckData.Check_Int(helper.ExecuteScalar("select count(*) from custom where groupid=" + item.dictid.ToString() + " and isdel=0" + (!string.IsNullOrEmpty(sql) ? " and " + sql : "")));
                                }
                                else if (item.kind == 2) {
                                    // kind 2 treats tags as a comma-separated id list. Wrapping
                                    // both sides in commas matches whole ids only: with tags
                                    // "3,15", dictid 15 finds ",15," in ",3,15," but dictid 5 does
                                    // not, so 15 is not counted as 5.
                                    item.num = CheckData.Check_Int(helper.ExecuteScalar("select count(*) from custom where  instr(','||tags||',', '," + item.dictid.ToString() + ",')>0 and isdel=0" + (!string.IsNullOrEmpty(sql) ? " and " + sql : "")));
                                }
                            }
                        }
                        catch (Exception e1) {
                            // One failed count ends the loop. Earlier items keep their new counts,
                            // and later items keep their old num.
                            LogHelper.Log("获取客户列表时出现异常:" + e1.ToString());
                        }
                        conn.Close();
                    }
                }
            }
            catch (Exception e) {
                LogHelper.Log("获取客户列表时出现异常:" + e.ToString());
            }
            finally {
                rw_lock.ExitReadLock();
            }

            return dic;
        }

        /// <summary>
        /// 根据记录根据查询条件查找客户记录
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public List<CustomItem> GetCustomList(int currPage, int pageSize, ref int recordCount, string sql, string order) {
            // Always returns a list: an empty one when the connection string is empty or a query
            // fails. Unlike GetCustomItem, no isdel filter is added, so the caller's sql condition
            // decides whether deleted rows appear.
            var lists = new List<CustomItem>();
            //如果连接字符串为空，则返回空
            if (string.IsNullOrEmpty(_ConnectionString)) {
                LogHelper.Log("进行操作时连接字符串为空!");
                return lists;
            }

            //读锁定
            rw_lock.EnterReadLock();
            try {
                using (SQLiteConnection conn = new SQLiteConnection(_ConnectionString)) {
                    using (SQLiteCommand cmd = new SQLiteCommand()) {
                        conn.Open();
                        cmd.Connection = conn;
                        SQLiteHelper helper = new SQLiteHelper(cmd);
                        try {
                            string sql_get = "select * from custom where 1=1";
                            string sql_count = "select count(*) from custom where 1=1";
                            if (!string.IsNullOrEmpty(sql)) {
                                sql_get = sql_get + " and " + sql;
                                sql_count = sql_count + " and " + sql;
                            }
                            if (!string.IsNullOrEmpty(order)) {
                                // order is appended with no separator, so it must start with a
                                // space, for example " order by ticks desc".
                                sql_get += order;
                            }
                            // The offset skips the earlier pages: currPage 3 with pageSize 20
                            // gives "limit 20 offset 40", which returns rows 41 to 60.
                            sql_get += " limit " + pageSize.ToString() + " offset " + ((CheckData.Check_Int(currPage) - 1) * CheckData.Check_Int(pageSize)).ToString();
                            var dt = helper.Select(sql_get);
                            // The conversion runs before the count query. If it throws,
                            // recordCount keeps the caller's value and the list stays empty.
                            lists = ConvertHelper<CustomItem>.DataTableToList(dt);
                            cmd.Parameters.Clear();
                            // The count uses the same filter with no order or limit, so
                            // recordCount is the total number of matches for the pager, not the
                            // size of this page.
                            recordCount = CheckData.Check_Int(helper.ExecuteScalar(sql_count));
                        }
                        catch (Exception e1) {
                            LogHelper.Log("获取客户列表时出现异常:" + e1.ToString());
                        }
                        conn.Close();
                    }
                }
            }
            catch (Exception e) {
                LogHelper.Log("获取客户列表时出现异常:" + e.ToString());
            }
            finally {
                rw_lock.ExitReadLock();
            }
            return lists;
        }

        /// <summary>
        /// 根据记录根据查询条件查找客户记录,以DataTable形式返回结果
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public DataTable GetCustomTable(int currPage, int pageSize, ref int recordCount, string sql, string order) {
            // Same paging and counting as GetCustomList, but it returns the raw DataTable. Here
            // the result is null, not empty, when the connection string is empty or the select
            // fails, so callers must check for null.
            DataTable dtable = null;
            //如果连接字符串为空，则返回空
            if (string.IsNullOrEmpty(this._ConnectionString)) {
                LogHelper.Log("进行操作时连接字符串为空!");
                return dtable;
            }

            //读锁定
            rw_lock.EnterReadLock();
            try {
                using (SQLiteConnection conn = new SQLiteConnection(_ConnectionString)) {
                    using (SQLiteCommand cmd = new SQLiteCommand()) {
                        conn.Open();
                        cmd.Connection = conn;
                        SQLiteHelper helper = new SQLiteHelper(cmd);
                        try {
                            string sql_get = "select * from custom where 1=1";
                            string sql_count = "select count(*) from custom where 1=1";
                            if (!string.IsNullOrEmpty(sql)) {
                                sql_get = sql_get + " and " + sql;
                                sql_count = sql_count + " and " + sql;
                            }
                            if (!string.IsNullOrEmpty(order)) {
                                sql_get += order;
                            }
                            // The same limit and offset arithmetic as GetCustomList: page 1 gives
                            // offset 0, and page n skips (n-1)*pageSize rows.
                            sql_get += " limit " + pageSize.ToString() + " offset " + ((CheckData.Check_Int(currPage) - 1) * CheckData.Check_Int(pageSize)).ToString();
                            dtable = helper.Select(sql_get);
                            cmd.Parameters.Clear();
                            // The count runs on the same command after clearing parameters. If the
                            // select above throws, this line is skipped and recordCount keeps its
                            // incoming value.
                            recordCount = CheckData.Check_Int(helper.ExecuteScalar(sql_count));
                        }
                        catch (Exception e1) {
                            LogHelper.Log("获取客户列表时出现异常:" + e1.ToString());
                        }
                        conn.Close();
                    }
                }
            }
            catch (Exception e) {
                LogHelper.Log("获取客户列表时出现异常:" + e.ToString());
            }
            finally {
                rw_lock.ExitReadLock();
            }
            return dtable;
        }
    }
}
