/*
 * Provides static helpers that clean, screen and convert loosely typed input, such as request text
 * or database values. One group swaps characters for entity text and back, or turns an XML string
 * into a Json.NET object. A second group screens strings for SQL keywords or markup and
 * punctuation fragments. The Check_ extension methods turn any object into a concrete type and
 * fall back to false, 0 or an empty string rather than throwing on null, empty or unparseable
 * input. Some of them report caught exceptions through LogHelper.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Web;
using System.Xml;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code.Common;

namespace WCClient.Code.Common
{
    /// <summary>
    /// 数据检查类
    /// </summary>
    public static partial class CheckData
    {
        private static DateTime LogTime;
        private static DateTime TestTime;
        private static long LogLen;
        private static long TestLen;
        /// <summary>
        /// 过滤HTML标记
        /// </summary>
        /// <param name="str"></param>
        /// <returns>已过滤的字符串</returns>
        public static string HtmlEncode(string str)
        {
            // Null or empty input yields an empty string, never null.
            string encoded = "";
            if (!string.IsNullOrEmpty(str))
            {
                // The ampersand must be replaced first; otherwise the ampersands introduced by
                // &gt;, &lt; and &quot; would be escaped again. A single quote is doubled rather
                // than turned into an entity, so "it's" becomes "it''s".
                encoded = str.Replace("&", "&amp;").Replace(">", "&gt;").Replace("<", "&lt;")
                          .Replace("\"", "&quot;")
                          .Replace("'", "''");
            }
            return encoded;
        }
        /// <summary>
        /// 反过滤HTML标记
        /// </summary>
        /// <param name="str"></param>
        /// <returns>已过滤的字符串</returns>
        public static string HtmlDecode(string str)
        {
            string decoded = "";
            if (!string.IsNullOrEmpty(str))
            {
                // Reverses HtmlEncode, and also accepts &lt and &gt without the trailing
                // semicolon. For example, "a&lt;b &amp;&amp; c&gt" becomes "a<b && c>". Null or
                // empty input yields an empty string.
                decoded = str.Replace("''", "'").Replace("&amp;", "&")
                 .Replace("&quot;", "\"")
                .Replace("&lt;", "<").Replace("&lt", "<")
                .Replace("&gt;", ">").Replace("&gt", ">");
            }
            return decoded;
        }
        /// <summary>
        /// XML类型转换为JSON类型
        /// </summary>
        /// <param name="xml"></param>
        /// <returns></returns>
        public static JObject XML2JSON(string xml)
        {
            // Null is returned for empty input and for any failure, including malformed XML,
            // because the catch swallows every exception.
            JObject obj = null;
            try
            {
                if (string.IsNullOrEmpty(xml))
                {
                    obj = null;
                }
                else
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.LoadXml(xml);
                    // Json.NET maps the root element to a property of the resulting object. For
                    // example, "<a>1</a>" becomes {"a":"1"}, and attributes appear as properties
                    // prefixed with @.
                    obj = JsonConvert.DeserializeObject(JsonConvert.SerializeXmlNode(xmlDoc)) as JObject;
                }
            }
            catch
            {

            }
            return obj;
        }
        /// <summary>
        /// 过滤SQL语句
        /// </summary>
        /// <param name="inputString"></param>
        /// <returns>是否不存在SQL敏感字符</returns>
        public static bool ProcessSqlStr(string inputString)
        {
            string SqlStr = "";
            Regex Sqlpattern;
            bool ReturnValue;
            // The spaces are part of the pattern, so each alternative must be bordered by spaces
            // as written. " exec " matches only with a space on both sides, "and " needs only a
            // trailing space, and " declare" needs only a leading one.
            SqlStr = @"and | exec | insert | select | delete | update | count | chr | mid | master | truncate | char | declare";
            try
            {
                if (inputString != null && inputString != string.Empty)
                {
                    Sqlpattern = new Regex("(" + SqlStr + ")", RegexOptions.IgnoreCase);
                    // Returns true when nothing matches. The match can sit anywhere in the text
                    // and ignores case, so "x AND y" gives false while "select" alone, with no
                    // spaces around it, gives true.
                    ReturnValue = !Sqlpattern.IsMatch(inputString);
                }
                else
                {
                    ReturnValue = true;
                }
            }
            catch
            {
                // A regex failure counts as unsafe input, so the method returns false.
                ReturnValue = false;
            }

            return ReturnValue;
        }
        /// <summary>
        /// 过滤数据库敏感词
        /// </summary>
        /// <param name="str"></param>
        /// <param name="accountid"></param>
        /// <returns></returns>
        public static bool CheckQuote(string str, long accountid = 0)
        {
            // Returns true when the input contains any listed fragment, and false for null or
            // empty input.
            bool isSql =false;
            if (string.IsNullOrEmpty(str))
            {
                return isSql;
            }

            List<string> xssList = new List<string>();
            xssList.AddRange(new string[] { "<frameset", "<script", "<img", "<frame", "src", "<iframe", "<html>", "</html>", ">", "<body>", "</body>", "<base", "<object", "<embed", "<meta", "onmouseover" });
            // The list includes a single space, a quote, an apostrophe, an ampersand and a bare
            // ">". Any text with one of these, such as "hello world", is therefore reported as
            // containing a sensitive fragment.
            xssList.AddRange(new string[] { "--", ";--", "\"", "';--", "\";--", "'", "&", "');--", "\");--", "%27", "/**/", "..", "<HEAD", "<HTML", " ", "');--" });
            xssList.AddRange(new string[] { "onmouseout", "script:", "eval(", "expression(", "javascript:", "background:url", "onclick", "onkeyup", "applet" });
            // Only the default account id 0 and other ids apart from these two add the three
            // keywords. Calls with 100000 or 111111 skip them, so "drop" alone passes for those
            // ids.
            if (accountid != 100000 && accountid != 111111)
            {
                xssList.AddRange(new string[] { "cancel", "drop", "grant" });
            }
            int index = 0;
            while (index < xssList.Count)
            {
                // The search is a case-insensitive substring search and stops at the first hit.
                // "SCRIPT:" therefore matches "script:", and "dropdown" matches "drop".
                if (str.IndexOf(xssList[index], StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    isSql = true;
                    break;
                }
                index++;
            }
            return isSql;
        }
        /// <summary>
        /// 数据库字段返回值为null 转换
        /// 若SQL为nullable类型，则读出为DBNull
        /// DBNull无法转换成类
        /// 在此先做个判断
        /// 如为null值，则调用的赋值为null
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static object SqlNull(object obj)
        {
            // Maps null to DBNull.Value, the form a database parameter needs for a NULL value.
            // Every other object, DBNull included, is returned unchanged.
            if (obj == null)
            {
                return System.DBNull.Value;
            }
            else
            {
                return obj;
            }
        }

        #region 转换数据类型(Check_开头)

        /// <summary>
        /// 转换为布尔型
        /// </summary>
        /// <param name="_o"></param>
        /// <returns></returns>
        public static bool Check_Bool(this object _o)
        {
            bool returnValue;
            try
            {
                // DBNull and empty strings give false here, because their ToString is empty.
                if (_o == null || string.IsNullOrEmpty(_o.ToString()))
                {
                    returnValue = false;
                }
                else if (_o.GetType().Equals(Type.GetType("System.Boolean")))
                {
                    returnValue = (Boolean)_o;
                }
                else if (string.Compare(_o.ToString(), "ON", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    returnValue = true;
                }
                else if (string.Compare(_o.ToString(), "FALSE") == 0)
                {
                    returnValue = false;
                }
                else
                {
                    bool result;
                    // bool.TryParse accepts only "true" or "false", in any case and with
                    // surrounding whitespace. Values such as "1" or "yes" give false.
                    if (bool.TryParse(_o.ToString(), out result))
                    {
                        returnValue = result;
                    }
                    else
                    {
                        returnValue = false;
                    }
                }
            }
            catch (Exception ex)
            {
                // The log line holds the exception, the runtime type and the text of the value.
                LogHelper.Log(string.Concat("CheckData.Check_Bool(" + ex + " ", _o.GetType().ToString(), " " + _o.ToString()));
                returnValue = false;
            }
            return returnValue;
        }

        /// <summary>
        /// 转换Long typeF
        /// </summary>
        /// <param name="_o"></param>
        /// <returns></returns>
        public static long Check_Long(this object _o)
        {
            long returnValue;
            try
            {
                if (_o == null || string.IsNullOrEmpty(_o.ToString()))
                {
                    returnValue = 0;
                }
                else if (_o.GetType().Equals(Type.GetType("System.Int64")))
                {
                    // Only a boxed long is unboxed directly; a boxed int falls through to the text
                    // parse, so 5 becomes "5" and then 5L.
                    returnValue = (long)_o;
                }
                else
                {
                    long result = 0;
                    // When parsing fails, result is left at 0. That covers "12.5" and values
                    // beyond the long range such as "99999999999999999999".
                    Int64.TryParse(_o.ToString(), out result);
                    returnValue = result;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("CheckData.Check_Long(" + ex + " " + _o.GetType().ToString() + " " + _o.ToString());
                returnValue = 0;
            }
            return returnValue;
        }

        /// <summary>
        /// 转换 整型
        /// </summary>
        /// <param name="_o"></param>
        /// <returns></returns>
        public static int Check_Int(this object _o)
        {
            int returnValue;
            // Unlike its neighbours, this method has no try/catch, so any exception would reach
            // the caller.
            if (_o == null)
            {
                returnValue = 0;
            }
            else if (_o.GetType().Equals(Type.GetType("System.Int32")))
            {
                // Only a boxed int is unboxed directly. A boxed long 3000000000 is parsed as text,
                // overflows int, and gives 0.
                returnValue = (int)_o;
            }
            else
            {
                string temp = _o.ToString();
                // DBNull and empty strings return 0 here, before any parse is tried.
                if (string.IsNullOrEmpty(temp))
                {
                    return 0;
                }
                int result;
                if (int.TryParse(temp, out result))
                {
                    returnValue = result;
                }
                else
                {
                    returnValue = 0;
                }
            }
            return returnValue;
        }

        /// <summary>
        /// 转换 字符型
        /// </summary>
        /// <param name="_o"></param>
        /// <returns></returns>
        public static string Check_String(this object _o)
        {
            string returnValue;
            try
            {
                if (_o == null)
                {
                    returnValue = "";
                }
                else if (string.IsNullOrEmpty(_o.ToString()))
                {
                    returnValue = "";
                }
                else
                {
                    returnValue = _o.ToString();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("CheckData.Check_String: " + ex.ToString());
                returnValue = "";
            }
            return returnValue;
        }

        /// <summary>
        /// 转换浮点型
        /// </summary>
        /// <param name="_o"></param>
        /// <returns></returns>
        public static double Check_Double(this object _o)
        {
            double returnValue;
            if (_o != null)
            {
                if (string.IsNullOrEmpty(_o.ToString()))
                {
                    returnValue = 0.0;
                }
                else if (_o.GetType().Equals(Type.GetType("System.Double")))
                {
                    // Only a boxed double is unboxed; a boxed float or int is parsed from its
                    // text.
                    returnValue = (double)_o;
                }
                else
                {
                    double result;
                    // Parsing uses the current culture. On a failed parse result is 0, so "abc"
                    // gives 0.0 while "1e3" gives 1000.
                    double.TryParse(_o.ToString(), out result);
                    returnValue = result;
                }
            }
            else
            {
                returnValue = 0.0;
            }
            return returnValue;
        }

        /// <summary>
        /// 转换 decimal
        /// </summary>
        /// <param name="_o"></param>
        /// <returns></returns>
        public static decimal Check_Decimal(this object _o)
        {
            decimal ReturnValue;
            try
            {
                if (_o != null)
                {
                    if (string.IsNullOrEmpty(_o.ToString()))
                    {
                        ReturnValue = 0m;
                    }
                    else if (_o.GetType().Equals(Type.GetType("System.Decimal")))
                    {
                        // A boxed decimal is returned as is. Other types go through their text, so
                        // double 0.1 becomes "0.1" and then 0.1m, parsed with the current culture.
                        ReturnValue = (decimal)_o;
                    }
                    else
                    {
                        string temp = _o.ToString();
                        decimal result;
                        if (decimal.TryParse(temp, out result))
                        {
                            ReturnValue = result;
                        }
                        else
                        {
                            ReturnValue = 0m;
                        }
                    }
                }
                else
                {
                    ReturnValue = 0m;
                }
            }
            catch (Exception ex)
            {
                // The log line holds the exception, the runtime type and the text of the value.
                // The method then returns 0.
                LogHelper.Log("CheckData.Check_Decimal(" + ex + " " + _o.GetType().ToString() + " " + _o.ToString());
                ReturnValue = 0m;
            }
            return ReturnValue;
        }
        #endregion
    }
}
