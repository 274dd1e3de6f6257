/*
 * Finds or creates a local SQLite database file in a cache folder and builds the connection string
 * used to open it. The protected constructor chains GetSqliteFile and GetSQLiteConnectionString
 * and stores the result in _ConnectionString. A missing file is created by running the template
 * SQL against it, and any failure leaves the string empty. UserHistoryPwd selects which configured
 * password the two methods use.
 */
using System;
using System.IO;
using System.Windows.Forms;
using WCClient.Code.Common;
using System.Data.SQLite;
using System.Runtime.CompilerServices;

namespace WCClient.Code.Data
{
    public class BaseData
    {
        /// <summary>
        /// Stays empty when GetSqliteFile returns null.
        /// </summary>
        public string _ConnectionString = string.Empty;
        public bool UserHistoryPwd = false;
        public BaseData()
        {
        }
        /// <summary>
        /// 打开本地数据库（文件不存在时按建表SQL创建），连接字符串存入_ConnectionString
        /// </summary>
        protected BaseData(string template, string filename)
        {
            string file = GetSqliteFile(template, filename);
            if (file != null)
            {
                _ConnectionString = GetSQLiteConnectionString(file);
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual string GetSqliteFile(string template, string filename, string path = null)
        {
            string filePath;
            try
            {
                // A null or empty path falls back to Config.AccountCacheDir.
                string folder = string.IsNullOrEmpty(path) ? Config.AccountCacheDir : path;
                if (!Directory.Exists(folder))
                {
                    Directory.CreateDirectory(folder);
                }
                // Plain concatenation adds no separator, so folder must already end with one, for
                // example "cache\" + "a.db".
                filePath = folder + filename;
                if (!File.Exists(filePath))
                {
                    // 模板即建表SQL（见LocalSchema）：按它创建数据库文件
                    using (SQLiteConnection conn = new SQLiteConnection(GetSQLiteConnectionString(filePath)))
                    {
                        conn.Open();
                        new SQLiteHelper(new SQLiteCommand(conn)).Execute(template);
                    }
                    // The password is set only on a freshly created file, so existing files
                    // keep theirs.
                    if (UserHistoryPwd)
                    {
                        SQLiteHelper.ResetPassword(filePath, Config.HistoryPWD, Encryption.Decrypt("以理服人", Config.EncryptKey));
                    }
                }
                else if (File.GetAttributes(filePath) != FileAttributes.Normal)
                {
                    // Any attribute set other than exactly Normal, such as ReadOnly or Archive, is
                    // cleared.
                    File.SetAttributes(filePath, FileAttributes.Normal);
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one from creating the folder or running the template
                // SQL, is logged and makes the method return null.
                LogHelper.Log("GetSqliteFile失败" + ex.ToString());
                filePath = null;
            }
            return filePath;
        }
        /// <summary>
        /// 连接字符串（或条件文本）非空时为true
        /// </summary>
        public bool CheckConnectionString(string text)
        {
            return !string.IsNullOrEmpty(text);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual string GetSQLiteConnectionString(string sqlitePath)
        {
            // FailIfMissing=false lets SQLite create the file if it is absent.
            string text = "Data Source=" + sqlitePath + ";Pooling=true;FailIfMissing=false";
            // When UserHistoryPwd is set, Config.HistoryPWD is used; otherwise the decrypted
            // configured key is used.
            if (UserHistoryPwd)
            {
                text = string.Format(text, Config.HistoryPWD);
            }
            else
            {
                text = string.Format(text, Encryption.Decrypt("以理服人", Config.EncryptKey));
            }
            return text;
        }
    }
}
