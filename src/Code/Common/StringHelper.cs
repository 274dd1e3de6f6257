using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Web;
using Newtonsoft.Json.Linq;

namespace WCClient.Code.Common
{
    /// <summary>
    /// 字符串处理
    /// </summary>
    public static class StringHelper
    {
        /// <summary>
        /// 由GUID生成的长整数字符串(用作唯一标识)
        /// </summary>
        public static string GetGuidLongString()
        {
            byte[] buffer = Guid.NewGuid().ToByteArray();
            return BitConverter.ToInt64(buffer, 0).ToString();
        }

        /// <summary>
        /// 拼在SQL字符串中的值：单引号转义
        /// </summary>
        public static string StripSQLInjection(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                return string.Empty;
            }
            return str.Replace("'", "''");
        }

        /// <summary>
        /// 放入查询条件的文本：单引号转义；like为true时，LIKE的通配符([ ] * %)按原字符匹配
        /// </summary>
        public static string SqlSafeString(string str, bool like)
        {
            if (string.IsNullOrEmpty(str))
            {
                return string.Empty;
            }
            str = str.Replace("'", "''");
            if (like)
            {
                str = Regex.Replace(str, @"[\[\]\*%]", "[$0]");
            }
            return str;
        }

        public static string Trim(string str, char c)
        {
            if (string.IsNullOrEmpty(str))
            {
                return string.Empty;
            }
            return str.Trim(c);
        }

        /// <summary>
        /// 分隔后的第一个非空项
        /// </summary>
        public static string GetSplitFirstString(string str, char c)
        {
            if (string.IsNullOrEmpty(str))
            {
                return string.Empty;
            }
            string[] arr = str.Split(new char[] { c }, StringSplitOptions.RemoveEmptyEntries);
            return arr.Length > 0 ? arr[0] : string.Empty;
        }

        /// <summary>
        /// 解析 a=1&amp;b=2 形式的参数(可带?前缀)，值经URL解码
        /// </summary>
        public static Dictionary<string, string> GetURLParameters(string query)
        {
            Dictionary<string, string> result = new Dictionary<string, string>();
            if (string.IsNullOrEmpty(query))
            {
                return result;
            }
            int index = query.IndexOf('?');
            if (index != -1)
            {
                query = query.Substring(index + 1);
            }
            foreach (string item in query.Split(new char[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int pos = item.IndexOf('=');
                string key = pos == -1 ? item : item.Substring(0, pos);
                string value = pos == -1 ? string.Empty : HttpUtility.UrlDecode(item.Substring(pos + 1));
                if (!result.ContainsKey(key))
                {
                    result.Add(key, value);
                }
            }
            return result;
        }

        /// <summary>
        /// 对象转为JSON对象
        /// </summary>
        public static JToken Serialize(object obj)
        {
            if (obj == null)
            {
                return null;
            }
            return JToken.FromObject(obj);
        }
    }
}
