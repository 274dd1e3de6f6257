/*
 * Keeps a local SQLite account cache for the chat client and reads and writes its contacts and
 * messages. GetFile finds the database file, copying a template from the application folder when
 * it is missing; every data method calls it first and returns an empty or default result when it
 * gives null. Each data method opens its own connection and takes the shared static reader-writer
 * lock: a read lock for queries, the write lock for UpdateLocalUsers. It runs its statements in
 * one transaction, logs any exception instead of throwing, and releases the lock in finally.
 * Contacts are stored in the WUser table, current messages in WChatMessage and older ones in
 * WChatMessage_old, and rows are mapped through CheckData into UserItem and MsgItem objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Threading;
using System.IO;
using Newtonsoft.Json.Linq;
using System.Windows.Forms;
using NPOI.HSSF.UserModel;
using WCClient.Code.WeiXin.Models;
using System.Data.SQLite;
using System.Data.Common;
using WCClient.Code.Common;

namespace WCClient.Code.WeiXin
{
    /// <summary>
    /// 本地数据管理
    /// </summary>
    public class LocalDataManage
    {
        /// <summary>
        /// 线程同步对象
        /// </summary>
        static ReaderWriterLockSlim _RWLock = new ReaderWriterLockSlim();
        /// <summary>
        /// Monitor target used by EnterLocker, ExitLocker and IsLockerFree. It is separate from
        /// _RWLock, so holding one never blocks or satisfies the other. The database methods below
        /// take only _RWLock, so locker does not by itself protect the SQLite file.
        /// </summary>
        static object locker = new object();

        /// <summary>
        /// Blocks the calling thread until it owns locker. Monitor ownership belongs to a thread
        /// and is re-entrant, so every EnterLocker must be paired with an ExitLocker on the same
        /// thread, and two nested enters need two exits before another thread can get in.
        /// </summary>
        private static void EnterLocker()
        {
            Monitor.Enter(locker);
        }

        private static void ExitLocker()
        {
            // Monitor.Exit throws SynchronizationLockException when the calling thread does not
            // own locker, so this may only follow a matching EnterLocker on the same thread.
            Monitor.Exit(locker);
        }

        /// <summary>
        /// Reports whether locker can be acquired by briefly taking it and handing it straight
        /// back, so the caller never keeps ownership. Because Monitor is re-entrant, a thread that
        /// already owns locker also gets true.
        /// </summary>
        private static bool IsLockerFree()
        {
            bool flag = Monitor.TryEnter(locker, -1);
            // Only a successful acquire is undone; when the attempt fails nothing is held, and
            // calling Exit then would throw.
            if (flag)
            {
                Monitor.Exit(locker);
            }
            return flag;
        }

        /// <summary>
        /// 获取文件性
        /// </summary>
        /// <param name="createfile">创建文件</param>
        /// <returns>返回文件性</returns>
        public static string GetFile(bool createfile)
        {
            // Returns the full path of the cache database, built as Config.AccountCacheDir plus
            // "\AccountCaches". It returns null when the file is absent and createfile is false,
            // or when any directory, copy or attribute call throws. Every caller in this class
            // passes true, so a deleted cache file is rebuilt from the template on the next data
            // call.
            string result;
            try
            {
                string file = Config.AccountCacheDir;
                // The folder must exist before File.Copy below can place the file in it.
                // CreateDirectory also creates any missing parent folders and does nothing harmful
                // if the folder appeared in the meantime.
                if (!Directory.Exists(file))
                {
                    Directory.CreateDirectory(file);
                }
                // The file name is fixed and joined with a backslash rather than Path.Combine, so
                // the resulting path is in Windows form, for example "C:\Cache\AccountCaches" for
                // a cache folder "C:\Cache".
                file += "\\AccountCaches";
                // The single & evaluates both operands, and the branch runs only when the file is
                // missing and the caller asked for creation. A missing file with createfile false
                // falls through to the else branch and yields null.
                if (!File.Exists(file) & createfile)
                {
                    // The template is the file AccountCache under Data_log in the application
                    // startup folder. File.Copy throws if that template is missing or the target
                    // already exists, and the exception ends in the catch below with a null
                    // result.
                    File.Copy(Path.Combine(Application.StartupPath, "Data_log\\AccountCache"), file);
                    result = file;
                }
                else
                {
                    // Reached when the file already exists, whatever createfile is, or when it is
                    // missing and creation was not asked for.
                    if (File.Exists(file))
                    {
                        // File.GetAttributes returns the whole flag set, so any flag other than
                        // plain Normal triggers the reset, for example ReadOnly, Hidden or
                        // Archive. Clearing them lets SQLite open the file for writing.
                        if (!File.GetAttributes(file).Equals(FileAttributes.Normal))
                        {
                            File.SetAttributes(file, FileAttributes.Normal);
                        }
                        result = file;
                    }
                    else
                    {
                        // A missing file without permission to create it is reported as null,
                        // which every caller treats as having no database.
                        result = null;
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged with their full text and not rethrown. The caller sees
                // only the null result and cannot tell a failed copy from a failed attribute
                // change.
                LogHelper.Log("获取本地文件异常" + ex.ToString());
                result = null;
            }
            return result;
        }

        /// <summary>
        /// 获取数据库最后一次更新时间
        /// </summary>
        public static long GetWUserSynchTick()
        {
            // Starts at 0 and stays 0 if the query throws. A missing database instead yields -1 in
            // the branch below, so a caller can tell no file from a failed or empty read.
            long result = 0L;
            string file = GetFile(true);
            long result2;
            // GetFile(true) tries to create the file from the template first, so null here means
            // creation or lookup failed, and -1 is returned without touching the lock.
            if (file == null)
            {
                result2 = -1L;
            }
            else
            {
                try
                {
                    // A read lock lets several queries run at the same time but waits while
                    // UpdateLocalUsers holds the write lock. The ReaderWriterLockSlim is created
                    // with default settings, which forbid recursion. Calling another method of
                    // this class that takes the lock from inside a locked region on the same
                    // thread would therefore throw LockRecursionException.
                    _RWLock.EnterReadLock();
                    // Each call builds its own connection from the file path. The using blocks
                    // close the connection and dispose the command even when a statement throws,
                    // so no handle to the file is left open.
                    using (SQLiteConnection sQLiteConnection = new SQLiteConnection(WeiXinApp.GetSQLiteConnectionString(file)))
                    {
                        sQLiteConnection.Open();
                        using (SQLiteCommand sQLiteCommand = new SQLiteCommand(sQLiteConnection))
                        {
                            // Asks SQLite for the largest LastEditTick over all WUser rows, which
                            // is the newest contact edit stored locally. On an empty table max
                            // returns NULL, and the value then handed back is whatever
                            // CheckData.Check_Long makes of it.
                            sQLiteCommand.CommandText = "select max(LastEditTick) from WUser";
                            result = CheckData.Check_Long(sQLiteCommand.ExecuteScalar());
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The error is logged and swallowed, so the method returns the initial 0
                    // rather than throwing.
                    LogHelper.Log("更新数据异常" + ex.ToString());
                }
                finally
                {
                    // Released in finally so that an exception in Open or in the query cannot
                    // leave later writers waiting forever.
                    _RWLock.ExitReadLock();
                }
                result2 = result;
            }
            return result2;
        }

        /// <summary>
        /// 更新本地联系人
        /// </summary>
        /// <param name="list">本地联系人</param>
        public static bool UpdateLocalUsers(List<UserItem> list)
        {
            // Writes every user in the list into WUser and the usernames table inside one
            // transaction. Either all rows of this call are stored, or, if any statement throws,
            // the uncommitted transaction is discarded and none are. A null or empty list and a
            // missing database both return false before the lock is taken.
            bool result = false;
            if (list == null || list.Count == 0)
            {
                result = false;
            }
            else
            {
                string file = GetFile(true);
                if (file == null)
                {
                    result = false;
                }
                else
                {
                    try
                    {
                        // The write lock is exclusive. It waits until every read in this class has
                        // finished and keeps new readers out until the batch has been committed
                        // and the lock released in finally.
                        _RWLock.EnterWriteLock();
                        using (SQLiteConnection sQLiteConnection = new SQLiteConnection(WeiXinApp.GetSQLiteConnectionString(file)))
                        {
                            sQLiteConnection.Open();
                            using (SQLiteCommand sQLiteCommand = new SQLiteCommand(sQLiteConnection))
                            {
                                sQLiteCommand.CommandText = "PRAGMA synchronous=OFF; PRAGMA journal_mode=wal;";
                                sQLiteCommand.ExecuteScalar();
                            }
                            // Disposing a transaction that was not committed rolls it back, so an
                            // exception for any user discards the rows already written for earlier
                            // users in this same call.
                            using (SQLiteTransaction trans = sQLiteConnection.BeginTransaction())
                            {
                                using (SQLiteCommand sQLiteCommand2 = new SQLiteCommand(sQLiteConnection))
                                {
                                    // One command and one parameter set serve every user and both
                                    // statements. Inside the loop only CommandText and the
                                    // parameter values change, so the parameter list is built once
                                    // per call rather than once per row.
                                    sQLiteCommand2.CommandText = "";
                                    // The DbType of each parameter sets how its value is bound.
                                    // Ids, tags and flags are Int32, times, ticks and Seq are
                                    // Int64, and every other field is bound as text.
                                    SQLiteParameter apv = new SQLiteParameter("@id", System.Data.DbType.Int32);
                                    sQLiteCommand2.Parameters.Add(apv);
                                    SQLiteParameter arr = new SQLiteParameter("@uin", System.Data.DbType.String);
                                    sQLiteCommand2.Parameters.Add(arr);
                                    SQLiteParameter buf = new SQLiteParameter("@UserName", System.Data.DbType.String);
                                    sQLiteCommand2.Parameters.Add(buf);
                                    SQLiteParameter cfg = new SQLiteParameter("@NickName", System.Data.DbType.String);
                                    sQLiteCommand2.Parameters.Add(cfg);
                                    SQLiteParameter cmd = new SQLiteParameter("@HeadImgUrl", System.Data.DbType.String);
                                    sQLiteCommand2.Parameters.Add(cmd);
                                    SQLiteParameter dic = new SQLiteParameter("@DisplayName", System.Data.DbType.String);
                                    sQLiteCommand2.Parameters.Add(dic);
                                    SQLiteParameter dir = new SQLiteParameter("@Alias", System.Data.DbType.String);
                                    sQLiteCommand2.Parameters.Add(dir);
                                    SQLiteParameter dpv = new SQLiteParameter("@RemarkName", System.Data.DbType.String);
                                    sQLiteCommand2.Parameters.Add(dpv);
                                    SQLiteParameter end = new SQLiteParameter("@Sex", System.Data.DbType.String);
                                    sQLiteCommand2.Parameters.Add(end);
                                    SQLiteParameter err = new SQLiteParameter("@Signature", System.Data.DbType.String);
                                    sQLiteCommand2.Parameters.Add(err);
                                    SQLiteParameter ext = new SQLiteParameter("@City", System.Data.DbType.String);
                                    sQLiteCommand2.Parameters.Add(ext);
                                    SQLiteParameter @for = new SQLiteParameter("@Province", System.Data.DbType.String);
                                    sQLiteCommand2.Parameters.Add(@for);
                                    SQLiteParameter frm = new SQLiteParameter("@PYQuanPin", System.Data.DbType.String);
                                    sQLiteCommand2.Parameters.Add(frm);
                                    SQLiteParameter get = new SQLiteParameter("@RemarkPYQuanPin", System.Data.DbType.String);
                                    sQLiteCommand2.Parameters.Add(get);
                                    SQLiteParameter gid = new SQLiteParameter("@Icon", System.Data.DbType.String);
                                    sQLiteCommand2.Parameters.Add(gid);
                                    SQLiteParameter hsh = new SQLiteParameter("@Owner", System.Data.DbType.String);
                                    sQLiteCommand2.Parameters.Add(hsh);
                                    SQLiteParameter hsi = new SQLiteParameter("@Category", System.Data.DbType.String);
                                    sQLiteCommand2.Parameters.Add(hsi);
                                    SQLiteParameter hsj = new SQLiteParameter("@LastChatTime", System.Data.DbType.Int64);
                                    sQLiteCommand2.Parameters.Add(hsj);
                                    SQLiteParameter hsk = new SQLiteParameter("@LastChatUser", System.Data.DbType.String);
                                    sQLiteCommand2.Parameters.Add(hsk);
                                    SQLiteParameter hsl = new SQLiteParameter("@CName", System.Data.DbType.String);
                                    sQLiteCommand2.Parameters.Add(hsl);
                                    SQLiteParameter hsm = new SQLiteParameter("@LastEditTick", System.Data.DbType.Int64);
                                    sQLiteCommand2.Parameters.Add(hsm);
                                    SQLiteParameter hsn = new SQLiteParameter("@Remark", System.Data.DbType.String);
                                    sQLiteCommand2.Parameters.Add(hsn);
                                    SQLiteParameter hso = new SQLiteParameter("@Tags", System.Data.DbType.String);
                                    sQLiteCommand2.Parameters.Add(hso);
                                    SQLiteParameter hsp = new SQLiteParameter("@UserTag", System.Data.DbType.Int32);
                                    sQLiteCommand2.Parameters.Add(hsp);
                                    SQLiteParameter hsq = new SQLiteParameter("@JoinTime", System.Data.DbType.Int64);
                                    sQLiteCommand2.Parameters.Add(hsq);
                                    SQLiteParameter hsr = new SQLiteParameter("@PhoneTag", System.Data.DbType.Int32);
                                    sQLiteCommand2.Parameters.Add(hsr);
                                    SQLiteParameter hss = new SQLiteParameter("@LastOperatorID", System.Data.DbType.String);
                                    sQLiteCommand2.Parameters.Add(hss);
                                    SQLiteParameter hst = new SQLiteParameter("@LastDepartmentID", System.Data.DbType.String);
                                    sQLiteCommand2.Parameters.Add(hst);
                                    SQLiteParameter hsu = new SQLiteParameter("@IsOwner", System.Data.DbType.Int32);
                                    sQLiteCommand2.Parameters.Add(hsu);
                                    SQLiteParameter hsv = new SQLiteParameter("@Seq", System.Data.DbType.Int64);
                                    sQLiteCommand2.Parameters.Add(hsv);
                                    SQLiteParameter hsw = new SQLiteParameter("@delflag", System.Data.DbType.Int32);
                                    sQLiteCommand2.Parameters.Add(hsw);
                                    // @uin2 and @UserName2 are used only by the second statement
                                    // in the loop, which writes the usernames row.
                                    SQLiteParameter hsx = new SQLiteParameter("@uin2", System.Data.DbType.String);
                                    sQLiteCommand2.Parameters.Add(hsx);
                                    SQLiteParameter hsy = new SQLiteParameter("@UserName2", System.Data.DbType.String);
                                    sQLiteCommand2.Parameters.Add(hsy);
                                    // Every parameter starts as DBNull so that a parameter not yet
                                    // given a value in the loop is bound as SQL NULL rather than
                                    // left unassigned.
                                    object value = DBNull.Value;
                                    hsw.Value = value;
                                    hsv.Value = value;
                                    hsu.Value = value;
                                    hst.Value = value;
                                    hss.Value = value;
                                    hsr.Value = value;
                                    hsq.Value = value;
                                    hsp.Value = value;
                                    hso.Value = value;
                                    hsn.Value = value;
                                    hsm.Value = value;
                                    hsl.Value = value;
                                    hsk.Value = value;
                                    hsj.Value = value;
                                    hsi.Value = value;
                                    hsh.Value = value;
                                    gid.Value = value;
                                    get.Value = value;
                                    frm.Value = value;
                                    @for.Value = value;
                                    ext.Value = value;
                                    err.Value = value;
                                    end.Value = value;
                                    dpv.Value = value;
                                    dir.Value = value;
                                    dic.Value = value;
                                    cmd.Value = value;
                                    cfg.Value = value;
                                    buf.Value = value;
                                    arr.Value = value;
                                    apv.Value = value;
                                    // Each user produces two statements in order: an upsert into
                                    // WUser carrying the full profile, then an upsert into
                                    // usernames that links the uin to the user name.
                                    foreach (UserItem current in list)
                                    {
                                        // CommandText is set again on every pass because the
                                        // usernames statement at the end of the loop replaces it.
                                        // INSERT OR REPLACE deletes any existing WUser row that
                                        // clashes on a primary or unique key and inserts the new
                                        // one. The stored row then becomes the incoming user as a
                                        // whole, and columns not named here fall back to their
                                        // defaults rather than keeping their old values.
                                        sQLiteCommand2.CommandText = "\r\n                                    INSERT OR REPLACE INTO [WUser](\r\n                                        uin,\r\n                                        UserName,\r\n                                        NickName,\r\n                                        HeadImgUrl,\r\n                                        DisplayName,\r\n                                        Alias,\r\n                                        RemarkName,\r\n                                        Sex,\r\n                                        Signature,\r\n                                        City,\r\n                                        Province,\r\n                                        PYQuanPin,\r\n                                        RemarkPYQuanPin,\r\n                                        Icon,\r\n                                        Owner,\r\n                                        Category,\r\n                                        LastChatTime,\r\n                                        LastChatUser,\r\n                                        CName,\r\n                                        LastEditTick,\r\n                                        Remark,\r\n                                        Tags,\r\n                                        UserTag,\r\n                                        JoinTime,\r\n                                        PhoneTag,\r\n                                        LastOperatorID,\r\n                                        LastDepartmentID,\r\n                                        IsOwner,\r\n                                        Seq,\r\n                                        delflag\r\n                                    ) VALUES (\r\n                                        @uin,\r\n                                        @UserName,\r\n                                        @NickName,\r\n                                        @HeadImgUrl,\r\n                                        @DisplayName,\r\n                                        @Alias,\r\n                                        @RemarkName,\r\n                                        @Sex,\r\n                                        @Signature,\r\n                                        @City,\r\n                                        @Province,\r\n                                        @PYQuanPin,\r\n                                        @RemarkPYQuanPin,\r\n                                        @Icon,\r\n                                        @Owner,\r\n                                        @Category,\r\n                                        @LastChatTime,\r\n                                        @LastChatUser,\r\n                                        @CName,\r\n                                        @LastEditTick,\r\n                                        @Remark,\r\n                                        @Tags,\r\n                                        @UserTag,\r\n                                        @JoinTime,\r\n                                        @PhoneTag,\r\n                                        @LastOperatorID,\r\n                                        @LastDepartmentID,\r\n                                        @IsOwner,\r\n                                        @Seq,\r\n                                        @delflag\r\n                                    )\r\n;";
                                        apv.Value = current.id;
                                        arr.Value = current.Uin;
                                        // Text fields pass through CheckData.Check_String, and the
                                        // three time values below go through CheckData.SqlNull.
                                        // How empty or null input is stored is decided by those
                                        // helpers, not here.
                                        buf.Value = CheckData.Check_String(current.UserName);
                                        cfg.Value = CheckData.Check_String(current.NickName);
                                        cmd.Value = CheckData.Check_String(current.HeadImgUrl);
                                        dic.Value = CheckData.Check_String(current.DisplayName);
                                        dir.Value = CheckData.Check_String(current.Alias);
                                        dpv.Value = CheckData.Check_String(current.RemarkName);
                                        end.Value = CheckData.Check_String(current.Sex);
                                        err.Value = CheckData.Check_String(current.Signature);
                                        ext.Value = CheckData.Check_String(current.City);
                                        @for.Value = CheckData.Check_String(current.Province);
                                        frm.Value = CheckData.Check_String(current.PYQuanPin);
                                        get.Value = CheckData.Check_String(current.RemarkPYQuanPin);
                                        gid.Value = CheckData.Check_String(current.Icon);
                                        hsh.Value = CheckData.Check_String(current.Owner);
                                        hsi.Value = CheckData.Check_String(current.Category);
                                        hsj.Value = CheckData.SqlNull(current.LastChatTime);
                                        hsk.Value = CheckData.Check_String(current.LastChatUser);
                                        hsl.Value = CheckData.Check_String(current.CName);
                                        hsm.Value = CheckData.SqlNull(current.LastEditTick);
                                        hsn.Value = CheckData.Check_String(current.Remark);
                                        hso.Value = CheckData.Check_String(current.Tags);
                                        // UserTag, PhoneTag, Seq and delflag are bound as the raw
                                        // values from the item, without a CheckData conversion.
                                        hsp.Value = current.UserTag;
                                        hsq.Value = CheckData.SqlNull(current.JoinTime);
                                        hsr.Value = current.PhoneTag;
                                        hss.Value = CheckData.Check_String(current.LastOperatorID);
                                        hst.Value = CheckData.Check_String(current.LastDepartmentID);
                                        // IsOwner is 1 only when the contact's uin is non-empty
                                        // and string.Compare, which is case-sensitive and
                                        // culture-aware, finds it equal to Owner. Uin "1001" with
                                        // Owner "1001" gives 1, Uin "1001" with Owner "1002" gives
                                        // 0, and an empty or null Uin gives 0 whatever Owner
                                        // holds.
                                        hsu.Value = ((string.IsNullOrEmpty(current.Uin) || string.Compare(current.Uin, current.Owner) != 0) ? 0 : 1);
                                        hsv.Value = current.Seq;
                                        hsw.Value = current.delflag;
                                        // The WUser statement runs before @uin2 and @UserName2
                                        // receive this user's values, which is fine because the
                                        // WUser text does not refer to them.
                                        sQLiteCommand2.ExecuteNonQuery();
                                        hsx.Value = current.Uin;
                                        hsy.Value = CheckData.Check_String(current.UserName);
                                        // The uin is written as the rowid, SQLite's integer row
                                        // key for the table. A second call for the same uin
                                        // therefore replaces the earlier usernames row instead of
                                        // adding another.
                                        sQLiteCommand2.CommandText = "\r\n                                    INSERT OR REPLACE INTO usernames   (\r\n                                        rowid ,username\r\n                                    ) VALUES (\r\n                                        @uin2 ,@UserName2\r\n                                    )";
                                        sQLiteCommand2.ExecuteNonQuery();
                                    }
                                }
                                // Commit is reached only after every user in the list has had both
                                // statements run without an exception.
                                trans.Commit();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // The failure is logged and the transaction is rolled back when it is
                        // disposed. The write lock is still released in finally, and the method
                        // returns normally.
                        LogHelper.Log("保存联系人数据异常" + ex.ToString());
                    }
                    finally
                    {
                        _RWLock.ExitWriteLock();
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 本地聊天记录查询
        /// </summary>
        /// <param name="currPage">当前页</param>
        /// <param name="pageSize">每页条数</param>
        /// <param name="recordCount">记录总数</param>
        /// <param name="begintime">开始时间</param>
        /// <param name="endtime">结束时间</param>
        /// <param name="sql">当前条件</param>
        /// <param name="order">排序</param>
        /// <returns>返回当前聊天记录</returns>
        public static List<MsgItem> GetChatData(int currPage, int pageSize, ref int recordCount, DateTime begintime, DateTime endtime, string sql, string order)
        {
            // The list is created before the file check so that every path returns a non-null
            // list. After an exception it holds the rows read before the failure, and recordCount
            // keeps whatever value the caller passed in.
            List<MsgItem> listMsgItem = new List<MsgItem>();
            string file = GetFile(true);
            List<MsgItem> list;
            if (file == null)
            {
                list = listMsgItem;
            }
            else
            {
                try
                {
                    _RWLock.EnterReadLock();
                    using (SQLiteConnection sQLiteConnection = new SQLiteConnection(WeiXinApp.GetSQLiteConnectionString(file)))
                    {
                        sQLiteConnection.Open();
                        // The page query and the count query run inside one transaction, so on the
                        // same connection both see the same database state even if another writer
                        // commits between them.
                        using (SQLiteTransaction trans = sQLiteConnection.BeginTransaction())
                        {
                            using (SQLiteCommand sQLiteCommand = new SQLiteCommand(sQLiteConnection))
                            {
                                // The time bounds are DateTime.Ticks, which count 100-nanosecond
                                // intervals since 0001-01-01. CreateTime must be stored in the
                                // same unit for the comparison to select anything.
                                SQLiteParameter p = new SQLiteParameter("@begintime", System.Data.DbType.Int64);
                                sQLiteCommand.Parameters.Add(p);
                                SQLiteParameter p2 = new SQLiteParameter("@endtime", System.Data.DbType.Int64);
                                sQLiteCommand.Parameters.Add(p2);
                                p.Value = begintime.Ticks;
                                p2.Value = endtime.Ticks;
                                // The page query keeps messages from begintime up to but not
                                // including endtime. The uin column is selected, but the mapping
                                // below does not copy it into the item.
                                string str = "select Id,Owner,uin,Kind,MsgId,FromUserID,ToUserID,CreateTime,Content,Type,OperatorID,OperatorName,GroupUser from WChatMessage where CreateTime>=@begintime and CreateTime<@endtime";
                                string str2 = "select count(0) from WChatMessage where CreateTime>=@begintime and CreateTime<=@endtime";
                                // sql is a caller-written condition joined with "and" and pasted
                                // into the text rather than bound. It must be a valid SQLite
                                // expression over WChatMessage columns, and the same text narrows
                                // both queries.
                                if (!string.IsNullOrEmpty(sql))
                                {
                                    str = str + " and " + sql;
                                    str2 = str2 + " and " + sql;
                                }
                                // order is appended with no separator of its own, so it must bring
                                // its leading space and keywords, for example " order by
                                // CreateTime desc". Without an order the page contents follow
                                // whatever order SQLite returns.
                                if (!string.IsNullOrEmpty(order))
                                {
                                    str += order;
                                }
                                // Paging uses limit and offset, with offset = (currPage - 1) *
                                // pageSize. For currPage 3 and pageSize 20 the text ends in "
                                // limit 20 offset 40" and returns the 41st to 60th matching rows,
                                // while currPage 1 gives offset 0.
                                str = str + " limit " + pageSize.ToString() + " offset " + ((CheckData.Check_Int(currPage) - 1) * CheckData.Check_Int(pageSize)).ToString();
                                sQLiteCommand.CommandText = str;
                                using (SQLiteDataReader sQLiteDataReader = sQLiteCommand.ExecuteReader())
                                {
                                    while (sQLiteDataReader.Read())
                                    {
                                        // Every column is read through CheckData, so NULLs and
                                        // values of an unexpected type are converted by those
                                        // helpers rather than cast directly. A bad value therefore
                                        // does not throw at this point unless CheckData throws.
                                        MsgItem item = new MsgItem
                                        {
                                            id = CheckData.Check_Int(sQLiteDataReader["Id"]),
                                            Owner = CheckData.Check_String(sQLiteDataReader["Owner"]),
                                            Kind = CheckData.Check_Int(sQLiteDataReader["Kind"]),
                                            MsgId = CheckData.Check_String(sQLiteDataReader["MsgId"]),
                                            FromUserID = CheckData.Check_Int(sQLiteDataReader["FromUserID"]),
                                            ToUserID = CheckData.Check_Int(sQLiteDataReader["ToUserID"]),
                                            CreateTime = CheckData.Check_Long(sQLiteDataReader["CreateTime"]),
                                            Content = CheckData.Check_String(sQLiteDataReader["Content"]),
                                            Type = CheckData.Check_Int(sQLiteDataReader["Type"]),
                                            OperatorID = CheckData.Check_Int(sQLiteDataReader["OperatorID"]),
                                            OperatorName = CheckData.Check_String(sQLiteDataReader["OperatorName"])
                                        };
                                        item.GroupUser = CheckData.Check_String(sQLiteDataReader["GroupUser"]);
                                        listMsgItem.Add(item);
                                    }
                                }
                                // The count reuses the command and its already bound time
                                // parameters once the reader's using block has closed the reader.
                                // Only the text changes.
                                sQLiteCommand.CommandText = str2;
                                // recordCount is the number of matches over all pages, not the
                                // length of this page. A caller can divide it by pageSize to find
                                // the number of pages.
                                recordCount = CheckData.Check_Int(sQLiteCommand.ExecuteScalar());
                            }
                            // Commit here only ends the transaction, because both statements are
                            // reads and change nothing.
                            trans.Commit();
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Log("获取聊天记录异常" + ex.ToString());
                }
                finally
                {
                    _RWLock.ExitReadLock();
                }
                list = listMsgItem;
            }
            return list;
        }

        /// <summary>
        /// 本地聊天记录查询（获取最后一页）
        /// </summary>
        /// <param name="currPage">当前页</param>
        /// <param name="pageSize">每页条数</param>
        /// <param name="recordCount">记录总数</param>
        /// <param name="begintime">开始时间</param>
        /// <param name="endtime">结束时间</param>
        /// <param name="sql">当前条件</param>
        /// <param name="order">排序</param>
        /// <returns>返回当前聊天记录</returns>
        public static List<MsgItem> GetChatDataLastPage(ref int currPage, int pageSize, ref int recordCount, DateTime begintime, DateTime endtime, string sql, string order)
        {
            // The caller does not pick the page here: the total is counted first, and currPage is
            // overwritten with the number of the last page before that page is read. The items
            // also carry AppMsgType, which the paged overload does not read.
            List<MsgItem> listMsgItem = new List<MsgItem>();
            string file = GetFile(true);
            List<MsgItem> list;
            if (file == null)
            {
                list = listMsgItem;
            }
            else
            {
                try
                {
                    _RWLock.EnterReadLock();
                    using (SQLiteConnection sQLiteConnection = new SQLiteConnection(WeiXinApp.GetSQLiteConnectionString(file)))
                    {
                        sQLiteConnection.Open();
                        using (SQLiteTransaction trans = sQLiteConnection.BeginTransaction())
                        {
                            using (SQLiteCommand sQLiteCommand = new SQLiteCommand(sQLiteConnection))
                            {
                                SQLiteParameter p = new SQLiteParameter("@begintime", System.Data.DbType.Int64);
                                sQLiteCommand.Parameters.Add(p);
                                SQLiteParameter p2 = new SQLiteParameter("@endtime", System.Data.DbType.Int64);
                                sQLiteCommand.Parameters.Add(p2);
                                p.Value = begintime.Ticks;
                                p2.Value = endtime.Ticks;
                                string str = "select Id,Owner,uin,Kind,MsgId,FromUserID,ToUserID,CreateTime,Content,Type,OperatorID,OperatorName,GroupUser,AppMsgType from WChatMessage where CreateTime>=@begintime and CreateTime<@endtime";
                                string str2 = "select count(0) from WChatMessage where CreateTime>=@begintime and CreateTime<=@endtime";
                                if (!string.IsNullOrEmpty(sql))
                                {
                                    str = str + " and " + sql;
                                    str2 = str2 + " and " + sql;
                                }
                                if (!string.IsNullOrEmpty(order))
                                {
                                    str += order;
                                }
                                // The count must run first because the number of the last page
                                // depends on the total.
                                sQLiteCommand.CommandText = str2;
                                recordCount = CheckData.Check_Int(sQLiteCommand.ExecuteScalar());
                                // A search with no matches still reports page 1, so a caller never
                                // gets page 0, and the offset below stays 0.
                                if (recordCount == 0)
                                {
                                    currPage = 1;
                                }
                                else
                                {
                                    // The last page is ceiling(recordCount / pageSize). For 45
                                    // rows and pageSize 20 this gives ceiling(2.25) = 3 and offset
                                    // 40, and the page holds the final 5 rows. For exactly 40 rows
                                    // it gives 2 and offset 20, a full page.
                                    currPage = (int)(Math.Ceiling((double)recordCount / (double)pageSize));
                                }
                                // The same offset formula as the paged query, now applied to the
                                // page number computed above.
                                str = str + " limit " + pageSize.ToString() + " offset " + ((CheckData.Check_Int(currPage) - 1) * CheckData.Check_Int(pageSize)).ToString();
                                sQLiteCommand.CommandText = str;
                                using (SQLiteDataReader sQLiteDataReader = sQLiteCommand.ExecuteReader())
                                {
                                    while (sQLiteDataReader.Read())
                                    {
                                        MsgItem item = new MsgItem
                                        {
                                            id = CheckData.Check_Int(sQLiteDataReader["Id"]),
                                            Owner = CheckData.Check_String(sQLiteDataReader["Owner"]),
                                            Kind = CheckData.Check_Int(sQLiteDataReader["Kind"]),
                                            MsgId = CheckData.Check_String(sQLiteDataReader["MsgId"]),
                                            FromUserID = CheckData.Check_Int(sQLiteDataReader["FromUserID"]),
                                            ToUserID = CheckData.Check_Int(sQLiteDataReader["ToUserID"]),
                                            CreateTime = CheckData.Check_Long(sQLiteDataReader["CreateTime"]),
                                            Content = CheckData.Check_String(sQLiteDataReader["Content"]),
                                            Type = CheckData.Check_Int(sQLiteDataReader["Type"]),
                                            OperatorID = CheckData.Check_Int(sQLiteDataReader["OperatorID"]),
                                            OperatorName = CheckData.Check_String(sQLiteDataReader["OperatorName"])
                                        };
                                        item.GroupUser = CheckData.Check_String(sQLiteDataReader["GroupUser"]);
                                        // AppMsgType is read here as well, so the table must have
                                        // that column for this query to succeed.
                                        item.AppMsgType = CheckData.Check_Int(sQLiteDataReader["AppMsgType"]);
                                        listMsgItem.Add(item);
                                    }
                                }
                            }
                            trans.Commit();
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Log("获取聊天记录异常" + ex.ToString());
                }
                finally
                {
                    _RWLock.ExitReadLock();
                }
                list = listMsgItem;
            }
            return list;
        }

        /// <summary>
        /// 本地聊天记录导出
        /// </summary>
        /// <param name="begintime">开始时间</param>
        /// <param name="endtime">结束时间</param>
        /// <param name="sql">当前条件</param>
        /// <param name="order">排序</param>
        /// <returns>返回当前聊天记录</returns>
        public static List<MsgItem> GetChatData(DateTime begintime, DateTime endtime, string sql, string order)
        {
            // Uses the same time, sql and order handling as the paged overload but adds no limit
            // or offset. Every matching message is therefore loaded into memory at once, and no
            // count is taken.
            List<MsgItem> listMsgItem = new List<MsgItem>();
            string file = GetFile(true);
            List<MsgItem> list;
            if (file == null)
            {
                list = listMsgItem;
            }
            else
            {
                try
                {
                    _RWLock.EnterReadLock();
                    using (SQLiteConnection sQLiteConnection = new SQLiteConnection(WeiXinApp.GetSQLiteConnectionString(file)))
                    {
                        sQLiteConnection.Open();
                        using (SQLiteTransaction trans = sQLiteConnection.BeginTransaction())
                        {
                            using (SQLiteCommand sQLiteCommand = new SQLiteCommand(sQLiteConnection))
                            {
                                SQLiteParameter p = new SQLiteParameter("@begintime", System.Data.DbType.Int64);
                                sQLiteCommand.Parameters.Add(p);
                                SQLiteParameter p2 = new SQLiteParameter("@endtime", System.Data.DbType.Int64);
                                sQLiteCommand.Parameters.Add(p2);
                                p.Value = begintime.Ticks;
                                p2.Value = endtime.Ticks;
                                // The range is again begintime inclusive up to endtime exclusive,
                                // and AppMsgType is selected along with the usual columns.
                                string text = "select Id,Owner,uin,Kind,MsgId,FromUserID,ToUserID,CreateTime,Content,Type,OperatorID,OperatorName,GroupUser,AppMsgType from WChatMessage where CreateTime>=@begintime and CreateTime<@endtime";
                                if (!string.IsNullOrEmpty(sql))
                                {
                                    text = text + " and " + sql;
                                }
                                if (!string.IsNullOrEmpty(order))
                                {
                                    text += order;
                                }
                                sQLiteCommand.CommandText = text;
                                using (SQLiteDataReader sQLiteDataReader = sQLiteCommand.ExecuteReader())
                                {
                                    while (sQLiteDataReader.Read())
                                    {
                                        MsgItem item = new MsgItem
                                        {
                                            id = CheckData.Check_Int(sQLiteDataReader["Id"]),
                                            Owner = CheckData.Check_String(sQLiteDataReader["Owner"]),
                                            Kind = CheckData.Check_Int(sQLiteDataReader["Kind"]),
                                            MsgId = CheckData.Check_String(sQLiteDataReader["MsgId"]),
                                            FromUserID = CheckData.Check_Int(sQLiteDataReader["FromUserID"]),
                                            ToUserID = CheckData.Check_Int(sQLiteDataReader["ToUserID"]),
                                            CreateTime = CheckData.Check_Long(sQLiteDataReader["CreateTime"]),
                                            Content = CheckData.Check_String(sQLiteDataReader["Content"]),
                                            Type = CheckData.Check_Int(sQLiteDataReader["Type"]),
                                            OperatorID = CheckData.Check_Int(sQLiteDataReader["OperatorID"]),
                                            OperatorName = CheckData.Check_String(sQLiteDataReader["OperatorName"])
                                        };
                                        item.GroupUser = CheckData.Check_String(sQLiteDataReader["GroupUser"]);
                                        item.AppMsgType = CheckData.Check_Int(sQLiteDataReader["AppMsgType"]);
                                        listMsgItem.Add(item);
                                    }
                                }
                            }
                            trans.Commit();
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Log("获取聊天记录异常" + ex.ToString());
                }
                finally
                {
                    _RWLock.ExitReadLock();
                }
                list = listMsgItem;
            }
            return list;
        }

        /// <summary>
        /// Pages through WChatMessage_old with no time range. sql, when given, becomes the whole
        /// where clause, order is appended as written, and offset is (currPage - 1) * pageSize.
        /// recordCount receives the number of rows that match sql over the whole table. On a
        /// missing database or an error the list is empty or partial, and recordCount is left
        /// unchanged.
        /// </summary>
        public static List<MsgItem> GetHistoryChatData(int currPage, int pageSize, ref int recordCount, string sql, string order)
        {
            List<MsgItem> listMsgItem = new List<MsgItem>();
            string file = GetFile(true);
            List<MsgItem> list;
            if (file == null)
            {
                list = listMsgItem;
            }
            else
            {
                try
                {
                    _RWLock.EnterReadLock();
                    using (SQLiteConnection sQLiteConnection = new SQLiteConnection(WeiXinApp.GetSQLiteConnectionString(file)))
                    {
                        sQLiteConnection.Open();
                        using (SQLiteTransaction trans = sQLiteConnection.BeginTransaction())
                        {
                            using (SQLiteCommand sQLiteCommand = new SQLiteCommand(sQLiteConnection))
                            {
                                string str = "select Id,Owner,uin,Kind,MsgId,FromUserID,ToUserID,CreateTime,Content,Type,OperatorID,OperatorName,GroupUser,AppMsgType from WChatMessage_old";
                                string str2 = "select count(0) from WChatMessage_old ";
                                if (!string.IsNullOrEmpty(sql))
                                {
                                    // Here sql is introduced with "where" rather than "and"
                                    // because no fixed condition comes before it. An empty sql
                                    // reads and counts the whole table.
                                    str = str + " where " + sql;
                                    str2 = str2 + " where " + sql;
                                }
                                if (!string.IsNullOrEmpty(order))
                                {
                                    str += order;
                                }
                                str = str + " limit " + pageSize.ToString() + " offset " + ((CheckData.Check_Int(currPage) - 1) * CheckData.Check_Int(pageSize)).ToString();
                                sQLiteCommand.CommandText = str;
                                using (SQLiteDataReader sQLiteDataReader = sQLiteCommand.ExecuteReader())
                                {
                                    while (sQLiteDataReader.Read())
                                    {
                                        MsgItem item = new MsgItem
                                        {
                                            id = CheckData.Check_Int(sQLiteDataReader["Id"]),
                                            Owner = CheckData.Check_String(sQLiteDataReader["Owner"]),
                                            Kind = CheckData.Check_Int(sQLiteDataReader["Kind"]),
                                            MsgId = CheckData.Check_String(sQLiteDataReader["MsgId"]),
                                            FromUserID = CheckData.Check_Int(sQLiteDataReader["FromUserID"]),
                                            ToUserID = CheckData.Check_Int(sQLiteDataReader["ToUserID"]),
                                            CreateTime = CheckData.Check_Long(sQLiteDataReader["CreateTime"]),
                                            Content = CheckData.Check_String(sQLiteDataReader["Content"]),
                                            Type = CheckData.Check_Int(sQLiteDataReader["Type"]),
                                            OperatorID = CheckData.Check_Int(sQLiteDataReader["OperatorID"]),
                                            OperatorName = CheckData.Check_String(sQLiteDataReader["OperatorName"])
                                        };
                                        item.GroupUser = CheckData.Check_String(sQLiteDataReader["GroupUser"]);
                                        item.AppMsgType = CheckData.Check_Int(sQLiteDataReader["AppMsgType"]);
                                        listMsgItem.Add(item);
                                    }
                                }
                                sQLiteCommand.CommandText = str2;
                                // This count ignores limit and offset, so it gives the total for
                                // every page of the history table.
                                recordCount = CheckData.Check_Int(sQLiteCommand.ExecuteScalar());
                            }
                            trans.Commit();
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Log("获取聊天记录异常" + ex.ToString());
                }
                finally
                {
                    _RWLock.ExitReadLock();
                }
                list = listMsgItem;
            }
            return list;
        }

        /// <summary>
        /// Last-page form of the history query. It counts first and sets currPage to
        /// ceiling(recordCount / pageSize), or to 1 when nothing matches, then reads that page. For
        /// example, 101 rows with pageSize 50 give currPage 3, offset 100 and a single row.
        /// </summary>
        public static List<MsgItem> GetHistoryChatDataLastPage(ref int currPage, int pageSize, ref int recordCount, string sql, string order)
        {
            List<MsgItem> listMsgItem = new List<MsgItem>();
            string file = GetFile(true);
            List<MsgItem> list;
            if (file == null)
            {
                list = listMsgItem;
            }
            else
            {
                try
                {
                    _RWLock.EnterReadLock();
                    using (SQLiteConnection sQLiteConnection = new SQLiteConnection(WeiXinApp.GetSQLiteConnectionString(file)))
                    {
                        sQLiteConnection.Open();
                        using (SQLiteTransaction trans = sQLiteConnection.BeginTransaction())
                        {
                            using (SQLiteCommand sQLiteCommand = new SQLiteCommand(sQLiteConnection))
                            {
                                string str = "select Id,Owner,uin,Kind,MsgId,FromUserID,ToUserID,CreateTime,Content,Type,OperatorID,OperatorName,GroupUser,AppMsgType from WChatMessage_old";
                                string str2 = "select count(0) from WChatMessage_old ";
                                if (!string.IsNullOrEmpty(sql))
                                {
                                    str = str + " where " + sql;
                                    str2 = str2 + " where " + sql;
                                }
                                if (!string.IsNullOrEmpty(order))
                                {
                                    str += order;
                                }
                                sQLiteCommand.CommandText = str2;
                                // The count comes before the page query because the page number
                                // computed next depends on it.
                                recordCount = CheckData.Check_Int(sQLiteCommand.ExecuteScalar());
                                if (recordCount == 0)
                                {
                                    currPage = 1;
                                }
                                else
                                {
                                    // With 100 rows and pageSize 50 this gives exactly 2, offset
                                    // 50 and a full final page of 50.
                                    currPage = (int)Math.Ceiling((double)recordCount / (double)pageSize);
                                }
                                str = str + " limit " + pageSize.ToString() + " offset " + ((CheckData.Check_Int(currPage) - 1) * CheckData.Check_Int(pageSize)).ToString();
                                sQLiteCommand.CommandText = str;
                                using (SQLiteDataReader sQLiteDataReader = sQLiteCommand.ExecuteReader())
                                {
                                    while (sQLiteDataReader.Read())
                                    {
                                        MsgItem item = new MsgItem
                                        {
                                            id = CheckData.Check_Int(sQLiteDataReader["Id"]),
                                            Owner = CheckData.Check_String(sQLiteDataReader["Owner"]),
                                            Kind = CheckData.Check_Int(sQLiteDataReader["Kind"]),
                                            MsgId = CheckData.Check_String(sQLiteDataReader["MsgId"]),
                                            FromUserID = CheckData.Check_Int(sQLiteDataReader["FromUserID"]),
                                            ToUserID = CheckData.Check_Int(sQLiteDataReader["ToUserID"]),
                                            CreateTime = CheckData.Check_Long(sQLiteDataReader["CreateTime"]),
                                            Content = CheckData.Check_String(sQLiteDataReader["Content"]),
                                            Type = CheckData.Check_Int(sQLiteDataReader["Type"]),
                                            OperatorID = CheckData.Check_Int(sQLiteDataReader["OperatorID"]),
                                            OperatorName = CheckData.Check_String(sQLiteDataReader["OperatorName"])
                                        };
                                        item.GroupUser = CheckData.Check_String(sQLiteDataReader["GroupUser"]);
                                        item.AppMsgType = CheckData.Check_Int(sQLiteDataReader["AppMsgType"]);
                                        listMsgItem.Add(item);
                                    }
                                }
                            }
                            trans.Commit();
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Log("获取聊天记录异常" + ex.ToString());
                }
                finally
                {
                    _RWLock.ExitReadLock();
                }
                list = listMsgItem;
            }
            return list;
        }

        /// <summary>
        /// 搜索聊天记录
        /// </summary>
        public static List<MsgItem> SearchChatData(string owners, string txt, DateTime begintime, DateTime endtime, string order, ref int recordCount, string category)
        {
            // Finds messages whose content contains txt, with CreateTime from begintime to endtime
            // including both ends. The search can be narrowed to contacts of one category, and
            // recordCount gets the number of all matches. A missing database gives an empty list
            // and leaves recordCount unchanged.
            List<MsgItem> listMsgItem = new List<MsgItem>();
            string file = GetFile(true);
            List<MsgItem> list;
            if (file == null)
            {
                list = listMsgItem;
            }
            else
            {
                try
                {
                    _RWLock.EnterReadLock();
                    using (SQLiteConnection sQLiteConnection = new SQLiteConnection(WeiXinApp.GetSQLiteConnectionString(file)))
                    {
                        sQLiteConnection.Open();
                        using (SQLiteTransaction trans = sQLiteConnection.BeginTransaction())
                        {
                            using (SQLiteCommand sQLiteCommand = new SQLiteCommand(sQLiteConnection))
                            {
                                SQLiteParameter p = new SQLiteParameter("@begintime", System.Data.DbType.Int64);
                                sQLiteCommand.Parameters.Add(p);
                                SQLiteParameter p2 = new SQLiteParameter("@endtime", System.Data.DbType.Int64);
                                sQLiteCommand.Parameters.Add(p2);
                                p.Value = begintime.Ticks;
                                p2.Value = endtime.Ticks;
                                SQLiteParameter p3 = new SQLiteParameter("@content", System.Data.DbType.String);
                                sQLiteCommand.Parameters.Add(p3);
                                // Wrapping txt in % makes LIKE match it anywhere in the content.
                                // SQLite's LIKE ignores case only for ASCII letters by default,
                                // and a % or _ inside txt acts as a wildcard too. An empty txt
                                // gives "%%", which matches every non-NULL content.
                                p3.Value = "%" + txt + "%";
                                SQLiteParameter p4 = new SQLiteParameter("@category", System.Data.DbType.String);
                                sQLiteCommand.Parameters.Add(p4);
                                // category is bound even when the clause that uses it is left out
                                // of the text, since an empty category drops that clause.
                                p4.Value = category;
                                // With a category, only messages whose uin belongs to some WUser
                                // row with Category or alias equal to it are kept. Because both
                                // are compared with one value, a category "vip" also matches a
                                // contact whose alias is "vip".
                                string str = "select Id,Owner,uin,Kind,MsgId,FromUserID,ToUserID,CreateTime,Content,Type,OperatorID,OperatorName,GroupUser,AppMsgType from WChatMessage where CreateTime>=@begintime and CreateTime<=@endtime and content like @content " + (string.IsNullOrEmpty(category) ? "" : " and uin in(select uin from WUser where Category=@category or alias=@category)");
                                string str2 = "select count(0) from WChatMessage where CreateTime>=@begintime and CreateTime<=@endtime and content like @content " + (string.IsNullOrEmpty(category) ? "" : " and uin in(select uin from WUser where Category=@category or alias=@category)");
                                if (!string.IsNullOrEmpty(owners))
                                {
                                    str = str + " and owner='" + owners;
                                    str2 = str2 + " and owner='" + owners;
                                }
                                if (!string.IsNullOrEmpty(order))
                                {
                                    str += order;
                                }
                                // At most 50000 rows are read into the list, while the count below
                                // has no limit. recordCount can therefore be larger than the list
                                // that is returned.
                                str += " limit 50000";
                                sQLiteCommand.CommandText = str;
                                using (SQLiteDataReader sQLiteDataReader = sQLiteCommand.ExecuteReader())
                                {
                                    while (sQLiteDataReader.Read())
                                    {
                                        MsgItem item = new MsgItem
                                        {
                                            id = CheckData.Check_Int(sQLiteDataReader["Id"]),
                                            Owner = CheckData.Check_String(sQLiteDataReader["Owner"]),
                                            Kind = CheckData.Check_Int(sQLiteDataReader["Kind"]),
                                            MsgId = CheckData.Check_String(sQLiteDataReader["MsgId"]),
                                            FromUserID = CheckData.Check_Int(sQLiteDataReader["FromUserID"]),
                                            ToUserID = CheckData.Check_Int(sQLiteDataReader["ToUserID"]),
                                            CreateTime = CheckData.Check_Long(sQLiteDataReader["CreateTime"]),
                                            Content = CheckData.Check_String(sQLiteDataReader["Content"]),
                                            Type = CheckData.Check_Int(sQLiteDataReader["Type"]),
                                            OperatorID = CheckData.Check_Int(sQLiteDataReader["OperatorID"]),
                                            OperatorName = CheckData.Check_String(sQLiteDataReader["OperatorName"])
                                        };
                                        item.GroupUser = CheckData.Check_String(sQLiteDataReader["GroupUser"]);
                                        listMsgItem.Add(item);
                                    }
                                }
                                sQLiteCommand.CommandText = str2;
                                // The count reuses every bound parameter, so it applies the same
                                // time range, pattern and category as the row query.
                                recordCount = CheckData.Check_Int(sQLiteCommand.ExecuteScalar());
                            }
                            trans.Commit();
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Log("获取聊天记录异常" + ex.ToString());
                }
                finally
                {
                    _RWLock.ExitReadLock();
                }
                list = listMsgItem;
            }
            return list;
        }

        /// <summary>
        /// 获取联系人字典
        /// </summary>
        public static Dictionary<string, UserItem> GetContacts(string owner)
        {
            // Returns the contacts in a dictionary keyed by the UinUserNameSeq or UinUserName
            // property of UserItem. On a missing database or an error the dictionary is empty or
            // holds the rows read before the failure.
            Dictionary<string, UserItem> dictionary = new Dictionary<string, UserItem>();
            string file = GetFile(true);
            bool flag = file == null;
            Dictionary<string, UserItem> result;
            if (flag)
            {
                result = dictionary;
            }
            else
            {
                try
                {
                    _RWLock.EnterReadLock();
                    using (SQLiteConnection sQLiteConnection = new SQLiteConnection(WeiXinApp.GetSQLiteConnectionString(file)))
                    {
                        sQLiteConnection.Open();
                        using (SQLiteTransaction trans = sQLiteConnection.BeginTransaction())
                        {
                            using (SQLiteCommand sQLiteCommand = new SQLiteCommand(sQLiteConnection))
                            {
                                string str = "select * from WUser";
                                // A null or empty owner leaves out the where clause and loads
                                // every contact in WUser.
                                if (!string.IsNullOrEmpty(owner))
                                {
                                    str += " where Owner=@owner";
                                }
                                sQLiteCommand.CommandText = str;
                                // @owner is bound in both cases; when the where clause is absent
                                // the text simply does not refer to it.
                                SQLiteParameter p = sQLiteCommand.Parameters.Add("@owner", System.Data.DbType.String);
                                p.Value = owner;
                                using (SQLiteDataReader sQLiteDataReader = sQLiteCommand.ExecuteReader())
                                {
                                    while (sQLiteDataReader.Read())
                                    {
                                        UserItem item = new UserItem
                                        {
                                            id = CheckData.Check_Int(sQLiteDataReader["id"]),
                                            Uin = CheckData.Check_String(sQLiteDataReader["uin"]),
                                            UserName = CheckData.Check_String(sQLiteDataReader["UserName"]),
                                            NickName = CheckData.Check_String(sQLiteDataReader["NickName"]),
                                            HeadImgUrl = CheckData.Check_String(sQLiteDataReader["HeadImgUrl"]),
                                            DisplayName = CheckData.Check_String(sQLiteDataReader["DisplayName"]),
                                            Alias = CheckData.Check_String(sQLiteDataReader["Alias"]),
                                            RemarkName = CheckData.Check_String(sQLiteDataReader["RemarkName"]),
                                            Sex = CheckData.Check_String(sQLiteDataReader["Sex"]),
                                            Signature = CheckData.Check_String(sQLiteDataReader["Signature"]),
                                            City = CheckData.Check_String(sQLiteDataReader["City"]),
                                            Province = CheckData.Check_String(sQLiteDataReader["Province"]),
                                            PYQuanPin = CheckData.Check_String(sQLiteDataReader["PYQuanPin"]),
                                            RemarkPYQuanPin = CheckData.Check_String(sQLiteDataReader["RemarkPYQuanPin"]),
                                            Icon = CheckData.Check_String(sQLiteDataReader["Icon"]),
                                            Owner = CheckData.Check_String(sQLiteDataReader["Owner"]),
                                            Category = CheckData.Check_String(sQLiteDataReader["Category"]),
                                            LastChatTime = CheckData.Check_Long(sQLiteDataReader["LastChatTime"]),
                                            LastChatUser = CheckData.Check_String(sQLiteDataReader["LastChatUser"]),
                                            CName = CheckData.Check_String(sQLiteDataReader["CName"]),
                                            LastEditTick = CheckData.Check_Long(sQLiteDataReader["LastEditTick"]),
                                            Remark = CheckData.Check_String(sQLiteDataReader["Remark"]),
                                            Tags = CheckData.Check_String(sQLiteDataReader["Tags"]),
                                            UserTag = CheckData.Check_Int(sQLiteDataReader["UserTag"]),
                                            JoinTime = CheckData.Check_Long(sQLiteDataReader["JoinTime"]),
                                            PhoneTag = CheckData.Check_Int(sQLiteDataReader["PhoneTag"]),
                                            LastOperatorID = CheckData.Check_String(sQLiteDataReader["LastOperatorID"]),
                                            LastDepartmentID = CheckData.Check_String(sQLiteDataReader["LastDepartmentID"]),
                                            Seq = CheckData.Check_Long(sQLiteDataReader["Seq"])
                                        };
                                        // A positive Seq selects the UinUserNameSeq key and any
                                        // other value selects UinUserName. When two rows produce
                                        // the same key, only the first one read is kept and later
                                        // ones are dropped without notice.
                                        if (item.Seq > 0L)
                                        {
                                            if (!dictionary.ContainsKey(item.UinUserNameSeq))
                                            {
                                                dictionary.Add(item.UinUserNameSeq, item);
                                            }
                                        }
                                        else
                                        {
                                            if (!dictionary.ContainsKey(item.UinUserName))
                                            {
                                                dictionary.Add(item.UinUserName, item);
                                            }
                                        }
                                    }
                                }
                            }
                            trans.Commit();
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Log("获取联系人异常" + ex.ToString());
                }
                finally
                {
                    _RWLock.ExitReadLock();
                }
                result = dictionary;
            }
            return result;
        }

        /// <summary>
        /// 根据昵称从本地数据库中得到联系人
        /// </summary>
        /// <param name="nickname">昵称</param>
        /// <returns>返回其联系人内容</returns>
        public static UserItem GetUserItemByNickName(string nickname, string alias, string owner)
        {
            // Returns the first matching WUser row, or null when nothing matches, the database is
            // missing or the query throws.
            UserItem result = null;
            string file = GetFile(true);
            UserItem result2;
            if (file == null)
            {
                result2 = result;
            }
            else
            {
                try
                {
                    _RWLock.EnterReadLock();
                    using (SQLiteConnection sQLiteConnection = new SQLiteConnection(WeiXinApp.GetSQLiteConnectionString(file)))
                    {
                        sQLiteConnection.Open();
                        using (SQLiteTransaction trans = sQLiteConnection.BeginTransaction())
                        {
                            using (SQLiteCommand sQLiteCommand = new SQLiteCommand(sQLiteConnection))
                            {
                                string str = "select * from WUser";
                                // A non-empty alias takes priority: the row is found by Alias
                                // alone, whatever owner is passed. Without an alias, NickName and
                                // Owner must both match exactly, and a null nickname or owner then
                                // matches no row, because NULL is never equal to anything in SQL.
                                if (!string.IsNullOrEmpty(alias))
                                {
                                    str += " where Alias=@Alias";
                                }
                                else
                                {
                                    str += " where NickName=@NickName and Owner=@Owner";
                                }
                                sQLiteCommand.CommandText = str;
                                // All three parameters are bound in every case, whichever clause
                                // the text uses.
                                sQLiteCommand.Parameters.Add("@NickName", System.Data.DbType.String).Value = nickname;
                                sQLiteCommand.Parameters.Add("@Alias", System.Data.DbType.String).Value = alias;
                                sQLiteCommand.Parameters.Add("@Owner", System.Data.DbType.String).Value = owner;
                                using (SQLiteDataReader sQLiteDataReader = sQLiteCommand.ExecuteReader())
                                {
                                    // Only the first row is read. The query has no order by, so
                                    // when several rows match, which one comes first is up to
                                    // SQLite.
                                    if (sQLiteDataReader.Read())
                                    {
                                        result = new UserItem
                                        {
                                            id = CheckData.Check_Int(sQLiteDataReader["id"]),
                                            Uin = CheckData.Check_String(sQLiteDataReader["uin"]),
                                            UserName = CheckData.Check_String(sQLiteDataReader["UserName"]),
                                            NickName = CheckData.Check_String(sQLiteDataReader["NickName"]),
                                            HeadImgUrl = CheckData.Check_String(sQLiteDataReader["HeadImgUrl"]),
                                            DisplayName = CheckData.Check_String(sQLiteDataReader["DisplayName"]),
                                            Alias = CheckData.Check_String(sQLiteDataReader["Alias"]),
                                            RemarkName = CheckData.Check_String(sQLiteDataReader["RemarkName"]),
                                            Sex = CheckData.Check_String(sQLiteDataReader["Sex"]),
                                            Signature = CheckData.Check_String(sQLiteDataReader["Signature"]),
                                            City = CheckData.Check_String(sQLiteDataReader["City"]),
                                            Province = CheckData.Check_String(sQLiteDataReader["Province"]),
                                            PYQuanPin = CheckData.Check_String(sQLiteDataReader["PYQuanPin"]),
                                            RemarkPYQuanPin = CheckData.Check_String(sQLiteDataReader["RemarkPYQuanPin"]),
                                            Icon = CheckData.Check_String(sQLiteDataReader["Icon"]),
                                            Owner = CheckData.Check_String(sQLiteDataReader["Owner"]),
                                            Category = CheckData.Check_String(sQLiteDataReader["Category"]),
                                            LastChatTime = CheckData.Check_Long(sQLiteDataReader["LastChatTime"]),
                                            LastChatUser = CheckData.Check_String(sQLiteDataReader["LastChatUser"]),
                                            CName = CheckData.Check_String(sQLiteDataReader["CName"]),
                                            LastEditTick = CheckData.Check_Long(sQLiteDataReader["LastEditTick"]),
                                            Remark = CheckData.Check_String(sQLiteDataReader["Remark"]),
                                            Tags = CheckData.Check_String(sQLiteDataReader["Tags"]),
                                            UserTag = CheckData.Check_Int(sQLiteDataReader["UserTag"]),
                                            JoinTime = CheckData.Check_Long(sQLiteDataReader["JoinTime"]),
                                            PhoneTag = CheckData.Check_Int(sQLiteDataReader["PhoneTag"]),
                                            LastOperatorID = CheckData.Check_String(sQLiteDataReader["LastOperatorID"]),
                                            LastDepartmentID = CheckData.Check_String(sQLiteDataReader["LastDepartmentID"]),
                                            Seq = CheckData.Check_Long(sQLiteDataReader["Seq"])
                                        };
                                    }
                                }
                            }
                            trans.Commit();
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Log("获取联系人异常" + ex.ToString());
                }
                finally
                {
                    _RWLock.ExitReadLock();
                }
                result2 = result;
            }
            return result2;
        }

        /// <summary>
        /// 根据昵称从本地数据库中得到联系人
        /// </summary>
        /// <param name="nickname">昵称</param>
        /// <returns>返回其联系人内容</returns>
        public static UserItem GetUserItemByNickNameSeq(string nickname, string alias, long seq, string owner)
        {
            // Like GetUserItemByNickName, but can also narrow the search by seq. A positive seq
            // adds "seq=@seq", and an alias or nickname then adds its own condition joined with
            // "and". It returns the first matching row, or null when none matches or on any
            // failure.
            UserItem result = null;
            string file = GetFile(true);
            UserItem result2;
            if (file == null)
            {
                result2 = result;
            }
            else
            {
                try
                {
                    _RWLock.EnterReadLock();
                    using (SQLiteConnection sQLiteConnection = new SQLiteConnection(WeiXinApp.GetSQLiteConnectionString(file)))
                    {
                        sQLiteConnection.Open();
                        using (SQLiteTransaction trans = sQLiteConnection.BeginTransaction())
                        {
                            using (SQLiteCommand sQLiteCommand = new SQLiteCommand(sQLiteConnection))
                            {
                                string str = "select * from WUser";
                                // seq 0 or below adds no condition, so the search falls back to
                                // alias or nickname alone.
                                if (seq > 0)
                                {
                                    str += " where seq=@seq";
                                }
                                // Example: seq 5, an empty alias and nickname "Tom" build "select
                                // * from WUser where seq=@seq and NickName=@NickName and
                                // Owner=@Owner". seq 0 with both alias and nickname empty leaves
                                // no where clause, and the first row of the whole table is
                                // returned.
                                if (!string.IsNullOrEmpty(nickname) || !string.IsNullOrEmpty(alias))
                                {
                                    if (!string.IsNullOrEmpty(alias))
                                    {
                                        // The choice of " and" or " where" depends on whether the
                                        // seq clause was added above, so the text always holds
                                        // exactly one where.
                                        str += (seq > 0 ? " and" : " where") + " Alias=@Alias";
                                    }
                                    else
                                    {
                                        str += (seq > 0 ? " and" : " where") + " NickName=@NickName and Owner=@Owner";
                                    }
                                }
                                sQLiteCommand.CommandText = str;
                                sQLiteCommand.Parameters.Add("@NickName", System.Data.DbType.String).Value = nickname;
                                sQLiteCommand.Parameters.Add("@Alias", System.Data.DbType.String).Value = alias;
                                sQLiteCommand.Parameters.Add("@Owner", System.Data.DbType.String).Value = owner;
                                // seq is bound even when it is 0 or below and the text does not
                                // use it.
                                sQLiteCommand.Parameters.Add("@seq", System.Data.DbType.Int64).Value = seq;
                                using (SQLiteDataReader sQLiteDataReader = sQLiteCommand.ExecuteReader())
                                {
                                    if (sQLiteDataReader.Read())
                                    {
                                        result = new UserItem
                                        {
                                            id = CheckData.Check_Int(sQLiteDataReader["id"]),
                                            Uin = CheckData.Check_String(sQLiteDataReader["uin"]),
                                            UserName = CheckData.Check_String(sQLiteDataReader["UserName"]),
                                            NickName = CheckData.Check_String(sQLiteDataReader["NickName"]),
                                            HeadImgUrl = CheckData.Check_String(sQLiteDataReader["HeadImgUrl"]),
                                            DisplayName = CheckData.Check_String(sQLiteDataReader["DisplayName"]),
                                            Alias = CheckData.Check_String(sQLiteDataReader["Alias"]),
                                            RemarkName = CheckData.Check_String(sQLiteDataReader["RemarkName"]),
                                            Sex = CheckData.Check_String(sQLiteDataReader["Sex"]),
                                            Signature = CheckData.Check_String(sQLiteDataReader["Signature"]),
                                            City = CheckData.Check_String(sQLiteDataReader["City"]),
                                            Province = CheckData.Check_String(sQLiteDataReader["Province"]),
                                            PYQuanPin = CheckData.Check_String(sQLiteDataReader["PYQuanPin"]),
                                            RemarkPYQuanPin = CheckData.Check_String(sQLiteDataReader["RemarkPYQuanPin"]),
                                            Icon = CheckData.Check_String(sQLiteDataReader["Icon"]),
                                            Owner = CheckData.Check_String(sQLiteDataReader["Owner"]),
                                            Category = CheckData.Check_String(sQLiteDataReader["Category"]),
                                            LastChatTime = CheckData.Check_Long(sQLiteDataReader["LastChatTime"]),
                                            LastChatUser = CheckData.Check_String(sQLiteDataReader["LastChatUser"]),
                                            CName = CheckData.Check_String(sQLiteDataReader["CName"]),
                                            LastEditTick = CheckData.Check_Long(sQLiteDataReader["LastEditTick"]),
                                            Remark = CheckData.Check_String(sQLiteDataReader["Remark"]),
                                            Tags = CheckData.Check_String(sQLiteDataReader["Tags"]),
                                            UserTag = CheckData.Check_Int(sQLiteDataReader["UserTag"]),
                                            JoinTime = CheckData.Check_Long(sQLiteDataReader["JoinTime"]),
                                            PhoneTag = CheckData.Check_Int(sQLiteDataReader["PhoneTag"]),
                                            LastOperatorID = CheckData.Check_String(sQLiteDataReader["LastOperatorID"]),
                                            LastDepartmentID = CheckData.Check_String(sQLiteDataReader["LastDepartmentID"]),
                                            Seq = CheckData.Check_Long(sQLiteDataReader["Seq"])
                                        };
                                    }
                                }
                            }
                            trans.Commit();
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Log("获取联系人异常" + ex.ToString());
                }
                finally
                {
                    _RWLock.ExitReadLock();
                }
                result2 = result;
            }
            return result2;
        }

        /// <summary>
        /// 根据ID获取用户资料
        /// </summary>
        public static UserItem GetUserItemByID(int id)
        {
            // Looks up one contact by its integer id and returns null when the id does not exist,
            // the database is missing or the query throws.
            UserItem result = null;
            string file = GetFile(true);
            UserItem result2;
            if (file == null)
            {
                result2 = result;
            }
            else
            {
                try
                {
                    _RWLock.EnterReadLock();
                    using (SQLiteConnection sQLiteConnection = new SQLiteConnection(WeiXinApp.GetSQLiteConnectionString(file)))
                    {
                        sQLiteConnection.Open();
                        using (SQLiteTransaction trans = sQLiteConnection.BeginTransaction())
                        {
                            using (SQLiteCommand sQLiteCommand = new SQLiteCommand(sQLiteConnection))
                            {
                                sQLiteCommand.CommandText = "select * from WUser where id=@id";
                                sQLiteCommand.Parameters.Add("@id", System.Data.DbType.Int32).Value = id;
                                using (SQLiteDataReader sQLiteDataReader = sQLiteCommand.ExecuteReader())
                                {
                                    // id is matched exactly, so at most the first matching row is
                                    // mapped into the result.
                                    if (sQLiteDataReader.Read())
                                    {
                                        result = new UserItem
                                        {
                                            id = CheckData.Check_Int(sQLiteDataReader["id"]),
                                            Uin = CheckData.Check_String(sQLiteDataReader["uin"]),
                                            UserName = CheckData.Check_String(sQLiteDataReader["UserName"]),
                                            NickName = CheckData.Check_String(sQLiteDataReader["NickName"]),
                                            HeadImgUrl = CheckData.Check_String(sQLiteDataReader["HeadImgUrl"]),
                                            DisplayName = CheckData.Check_String(sQLiteDataReader["DisplayName"]),
                                            Alias = CheckData.Check_String(sQLiteDataReader["Alias"]),
                                            RemarkName = CheckData.Check_String(sQLiteDataReader["RemarkName"]),
                                            Sex = CheckData.Check_String(sQLiteDataReader["Sex"]),
                                            Signature = CheckData.Check_String(sQLiteDataReader["Signature"]),
                                            City = CheckData.Check_String(sQLiteDataReader["City"]),
                                            Province = CheckData.Check_String(sQLiteDataReader["Province"]),
                                            PYQuanPin = CheckData.Check_String(sQLiteDataReader["PYQuanPin"]),
                                            RemarkPYQuanPin = CheckData.Check_String(sQLiteDataReader["RemarkPYQuanPin"]),
                                            Icon = CheckData.Check_String(sQLiteDataReader["Icon"]),
                                            Owner = CheckData.Check_String(sQLiteDataReader["Owner"]),
                                            Category = CheckData.Check_String(sQLiteDataReader["Category"]),
                                            LastChatTime = CheckData.Check_Long(sQLiteDataReader["LastChatTime"]),
                                            LastChatUser = CheckData.Check_String(sQLiteDataReader["LastChatUser"]),
                                            CName = CheckData.Check_String(sQLiteDataReader["CName"]),
                                            LastEditTick = CheckData.Check_Long(sQLiteDataReader["LastEditTick"]),
                                            Remark = CheckData.Check_String(sQLiteDataReader["Remark"]),
                                            Tags = CheckData.Check_String(sQLiteDataReader["Tags"]),
                                            UserTag = CheckData.Check_Int(sQLiteDataReader["UserTag"]),
                                            JoinTime = CheckData.Check_Long(sQLiteDataReader["JoinTime"]),
                                            PhoneTag = CheckData.Check_Int(sQLiteDataReader["PhoneTag"]),
                                            LastOperatorID = CheckData.Check_String(sQLiteDataReader["LastOperatorID"]),
                                            LastDepartmentID = CheckData.Check_String(sQLiteDataReader["LastDepartmentID"]),
                                            Seq = CheckData.Check_Long(sQLiteDataReader["Seq"])
                                        };
                                    }
                                }
                            }
                            trans.Commit();
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Log("获取联系人异常" + ex.ToString());
                }
                finally
                {
                    _RWLock.ExitReadLock();
                }
                result2 = result;
            }
            return result2;
        }

        /// <summary>
        /// 根据微信号从本地数据库中得到联系人
        /// </summary>
        /// <param name="uin">微信号</param>
        /// <returns>返回其联系人内容</returns>
        public static UserItem GetUserItemByUin(string uin)
        {
            // Looks up one contact by uin with an exact, case-sensitive text match. It returns the
            // first row found, or null when there is none, the database is missing or the query
            // throws.
            UserItem result = null;
            string file = GetFile(true);
            UserItem result2;
            if (file == null)
            {
                result2 = result;
            }
            else
            {
                try
                {
                    _RWLock.EnterReadLock();
                    using (SQLiteConnection sQLiteConnection = new SQLiteConnection(WeiXinApp.GetSQLiteConnectionString(file)))
                    {
                        sQLiteConnection.Open();
                        using (SQLiteTransaction trans = sQLiteConnection.BeginTransaction())
                        {
                            using (SQLiteCommand sQLiteCommand = new SQLiteCommand(sQLiteConnection))
                            {
                                // A null uin is bound as NULL, and "uin=NULL" is never true in
                                // SQL, so such a call always returns null.
                                sQLiteCommand.CommandText = "select * from WUser where uin=@uin";
                                sQLiteCommand.Parameters.Add("@uin", System.Data.DbType.String).Value = uin;
                                using (SQLiteDataReader sQLiteDataReader = sQLiteCommand.ExecuteReader())
                                {
                                    if (sQLiteDataReader.Read())
                                    {
                                        result = new UserItem
                                        {
                                            id = CheckData.Check_Int(sQLiteDataReader["id"]),
                                            Uin = CheckData.Check_String(sQLiteDataReader["uin"]),
                                            UserName = CheckData.Check_String(sQLiteDataReader["UserName"]),
                                            NickName = CheckData.Check_String(sQLiteDataReader["NickName"]),
                                            HeadImgUrl = CheckData.Check_String(sQLiteDataReader["HeadImgUrl"]),
                                            DisplayName = CheckData.Check_String(sQLiteDataReader["DisplayName"]),
                                            Alias = CheckData.Check_String(sQLiteDataReader["Alias"]),
                                            RemarkName = CheckData.Check_String(sQLiteDataReader["RemarkName"]),
                                            Sex = CheckData.Check_String(sQLiteDataReader["Sex"]),
                                            Signature = CheckData.Check_String(sQLiteDataReader["Signature"]),
                                            City = CheckData.Check_String(sQLiteDataReader["City"]),
                                            Province = CheckData.Check_String(sQLiteDataReader["Province"]),
                                            PYQuanPin = CheckData.Check_String(sQLiteDataReader["PYQuanPin"]),
                                            RemarkPYQuanPin = CheckData.Check_String(sQLiteDataReader["RemarkPYQuanPin"]),
                                            Icon = CheckData.Check_String(sQLiteDataReader["Icon"]),
                                            Owner = CheckData.Check_String(sQLiteDataReader["Owner"]),
                                            Category = CheckData.Check_String(sQLiteDataReader["Category"]),
                                            LastChatTime = CheckData.Check_Long(sQLiteDataReader["LastChatTime"]),
                                            LastChatUser = CheckData.Check_String(sQLiteDataReader["LastChatUser"]),
                                            CName = CheckData.Check_String(sQLiteDataReader["CName"]),
                                            LastEditTick = CheckData.Check_Long(sQLiteDataReader["LastEditTick"]),
                                            Remark = CheckData.Check_String(sQLiteDataReader["Remark"]),
                                            Tags = CheckData.Check_String(sQLiteDataReader["Tags"]),
                                            UserTag = CheckData.Check_Int(sQLiteDataReader["UserTag"]),
                                            JoinTime = CheckData.Check_Long(sQLiteDataReader["JoinTime"]),
                                            PhoneTag = CheckData.Check_Int(sQLiteDataReader["PhoneTag"]),
                                            LastOperatorID = CheckData.Check_String(sQLiteDataReader["LastOperatorID"]),
                                            LastDepartmentID = CheckData.Check_String(sQLiteDataReader["LastDepartmentID"]),
                                            Seq = CheckData.Check_Long(sQLiteDataReader["Seq"])
                                        };
                                    }
                                }
                            }
                            trans.Commit();
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Log("获取联系人异常" + ex.ToString());
                }
                finally
                {
                    _RWLock.ExitReadLock();
                }
                result2 = result;
            }
            return result2;
        }

        /// <summary>
        /// 去除相同数据
        /// </summary>
        public static string[] DelRepeatData(string[] array)
        {
            // Grouping each string by itself keeps one copy of every distinct value, in the order
            // each first appears. For example {"a","b","a","c"} gives {"a","b","c"}. Comparison is
            // ordinal and case-sensitive, so "A" and "a" both stay. A null array makes LINQ throw
            // ArgumentNullException, and null elements form one group of their own.
            return (from p in array
                    group p by p into m
                    select m.Key).ToArray();
        }

        /// <summary>
        /// 去掉数组中重复元素并用“|”拼接起来
        /// </summary>
        public static string RemoveRepeatData(string[] array)
        {
            string result;
            // A null or empty array gives an empty string. Otherwise the distinct values are
            // joined with "|" in order of first appearance, so {"x","y","x"} becomes "x|y".
            if (array != null && array.Length != 0)
            {
                result = string.Join("|", (from p in array
                                           group p by p into m
                                           select m.Key).ToArray());
            }
            else
            {
                result = "";
            }
            return result;
        }
    }
    }
