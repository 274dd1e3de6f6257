using System;
using System.IO;

namespace WCClient.Code.Common
{
    /// <summary>
    /// 日志帮助类：把日志按天写入程序目录下的 Log 文件夹
    /// </summary>
    public static class LogHelper
    {
        private static readonly object lockObj = new object();

        /// <summary>
        /// 日志目录（程序目录\Log）
        /// </summary>
        public static string LogDir
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log"); }
        }

        public static void Log(string message)
        {
            Write("INFO", message);
        }

        public static void WriteLog(string message) { Write("INFO", message); }
        public static void WriteDebug(string message) { Write("DEBUG", message); }
        public static void Error(string message) { Write("ERROR", message); }
        public static void WriteError(string message) { Write("ERROR", message); }
        public static void HandleException(string message) { Write("ERROR", message); }

        private static void Write(string level, string message)
        {
            try
            {
                lock (lockObj)
                {
                    Directory.CreateDirectory(LogDir);
                    string file = Path.Combine(LogDir, DateTime.Now.ToString("yyyy-MM-dd") + ".log");
                    File.AppendAllText(file, DateTime.Now.ToString("HH:mm:ss.fff") + " [" + level + "] " + message + Environment.NewLine);
                }
            }
            catch
            {
            }
        }
    }
}
