using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using WCClient.Code.Common;
using WCClient.Code.Models;

namespace WCClient.Code.Data
{
    /// <summary>
    /// 本地留言备注库(leavemessage.db)：给客户添加的留言备注
    /// </summary>
    public class MySqliteDb : BaseData
    {
        public static MySqliteDb Instance
        {
            get { return new MySqliteDb(); }
        }

        public MySqliteDb() : base(LocalSchema.LeaveMessage, "leavemessage.db")
        {
        }

        /// <summary>
        /// 按处理状态查询留言备注
        /// </summary>
        public List<LeaveMessageItem> LeaveMessageQuery(int status)
        {
            List<LeaveMessageItem> list = new List<LeaveMessageItem>();
            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(_ConnectionString))
                using (SQLiteCommand cmd = new SQLiteCommand("select id, customid, notes, status from leavemessage where status=@status order by id", conn))
                {
                    cmd.Parameters.AddWithValue("@status", status);
                    conn.Open();
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            list.Add(new LeaveMessageItem { id = reader["id"].Check_Long(), customid = reader["customid"].Check_String(), notes = reader["notes"].Check_String(), status = reader["status"].Check_Int() });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("查询留言备注异常：" + ex.ToString());
            }
            return list;
        }

        /// <summary>
        /// 添加留言备注
        /// </summary>
        public bool AddLeaveMessage(string customid, string notes, string date)
        {
            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(_ConnectionString))
                using (SQLiteCommand cmd = new SQLiteCommand("insert into leavemessage (customid, notes, createtime) values (@customid, @notes, @createtime)", conn))
                {
                    cmd.Parameters.AddWithValue("@customid", customid);
                    cmd.Parameters.AddWithValue("@notes", notes);
                    cmd.Parameters.AddWithValue("@createtime", date);
                    conn.Open();
                    return cmd.ExecuteNonQuery() > 0;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("添加留言备注异常：" + ex.ToString());
                return false;
            }
        }
    }
}
