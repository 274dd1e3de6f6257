using System.Collections.Generic;

namespace System.Data.SQLite
{
    /// <summary>
    /// SQLite命令的辅助类：在调用方打开的连接和命令上执行SQL，参数以字典传入（键为参数名）
    /// </summary>
    public class SQLiteHelper
    {
        private SQLiteCommand cmd = null;

        public SQLiteHelper(SQLiteCommand command)
        {
            cmd = command;
        }

        #region 参数
        private void SetCommand(string sql, Dictionary<string, object> dicParameters)
        {
            cmd.CommandText = sql;
            cmd.Parameters.Clear();
            if (dicParameters != null)
            {
                foreach (KeyValuePair<string, object> kv in dicParameters)
                {
                    cmd.Parameters.AddWithValue(kv.Key, kv.Value ?? DBNull.Value);
                }
            }
        }
        #endregion

        #region 查询
        public DataTable Select(string sql)
        {
            return Select(sql, null);
        }

        public DataTable Select(string sql, Dictionary<string, object> dicParameters)
        {
            SetCommand(sql, dicParameters);
            DataTable dt = new DataTable();
            using (SQLiteDataAdapter da = new SQLiteDataAdapter(cmd))
            {
                da.Fill(dt);
            }
            return dt;
        }
        #endregion

        #region 执行
        public void Execute(string sql)
        {
            Execute(sql, null);
        }

        public void Execute(string sql, Dictionary<string, object> dicParameters)
        {
            SetCommand(sql, dicParameters);
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// 执行SQL，返回受影响的行数
        /// </summary>
        public int ExecuteNonQuery(string sql, Dictionary<string, object> dicParameters)
        {
            SetCommand(sql, dicParameters);
            return cmd.ExecuteNonQuery();
        }

        public object ExecuteScalar(string sql)
        {
            return ExecuteScalar(sql, null);
        }

        public object ExecuteScalar(string sql, Dictionary<string, object> dicParameters)
        {
            SetCommand(sql, dicParameters);
            return cmd.ExecuteScalar();
        }

        /// <summary>
        /// 执行SQL并把第一行第一列转为T；无结果或为NULL时返回default(T)
        /// </summary>
        public T ExecuteScalar<T>(string sql, Dictionary<string, object> dicParameters)
        {
            object result = ExecuteScalar(sql, dicParameters);
            if (result == null || result == DBNull.Value)
            {
                return default(T);
            }
            return (T)Convert.ChangeType(result, typeof(T));
        }
        #endregion

        #region 更新
        /// <summary>
        /// update tableName set 列=值... where 条件列=条件值（dicCond中的每一项以and连接）
        /// </summary>
        public void Update(string tableName, Dictionary<string, object> dicData, Dictionary<string, object> dicCond)
        {
            Dictionary<string, object> dicParameters = new Dictionary<string, object>();
            List<string> sets = new List<string>();
            List<string> conds = new List<string>();
            foreach (KeyValuePair<string, object> kv in dicData)
            {
                sets.Add("`" + kv.Key + "`=@v_" + kv.Key);
                dicParameters["@v_" + kv.Key] = kv.Value;
            }
            foreach (KeyValuePair<string, object> kv in dicCond)
            {
                conds.Add("`" + kv.Key + "`=@c_" + kv.Key);
                dicParameters["@c_" + kv.Key] = kv.Value;
            }
            string sql = "update `" + tableName + "` set " + string.Join(",", sets) + " where " + string.Join(" and ", conds);
            Execute(sql, dicParameters);
        }

        public void Update(string tableName, Dictionary<string, object> dicData, string colCond, object varCond)
        {
            Update(tableName, dicData, new Dictionary<string, object> { { colCond, varCond } });
        }
        #endregion

        #region 事务
        private SQLiteTransaction transaction = null;

        public void BeginTransaction()
        {
            transaction = cmd.Connection.BeginTransaction();
            cmd.Transaction = transaction;
        }

        public void Commit()
        {
            transaction.Commit();
            cmd.Transaction = null;
        }

        public void Rollback()
        {
            transaction.Rollback();
            cmd.Transaction = null;
        }
        #endregion

        #region 密码
        /// <summary>
        /// 把数据库文件的密码由oldPassword改为newPassword
        /// </summary>
        public static void ResetPassword(string dbFile, string newPassword, string oldPassword)
        {
            string connStr = "Data Source=" + dbFile + ";Pooling=false";
            if (!string.IsNullOrEmpty(oldPassword))
            {
                connStr += ";Password=" + oldPassword;
            }
            using (SQLiteConnection conn = new SQLiteConnection(connStr))
            {
                conn.Open();
                conn.ChangePassword(newPassword);
                conn.Close();
            }
        }
        #endregion
    }
}
