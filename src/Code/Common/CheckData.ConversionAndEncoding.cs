/*
 * Static helpers, several of them extension methods on object, that turn loosely typed values into
 * dates, epoch milliseconds or other types, check by reflection whether an object has a property
 * or field, resolve text encodings from strings, test characters against Unicode ranges and
 * two-byte GB2312, GBK and Big5 patterns, and collect regex matches. Most methods return a
 * fallback such as DateTime.MinValue, null, false or an empty list instead of throwing, and some
 * log the failure through LogHelper. IsNullOrEmpty is the emptiness test that most of the other
 * methods use. IsOnlyContainsChinese combines IsChineseChar and IsGBCode for each character.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Web;
using System.Security.Cryptography;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using ICSharpCode.SharpZipLib;
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Zip;

namespace WCClient.Code.Common
{
    public static partial class CheckData
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static DateTime Check_DateTime(this object _o)
        {
            // The checks run in order: null, then text that prints as empty, then an already boxed
            // DateTime, which is unboxed as is, and only then parsing of the text with
            // Convert.ToDateTime under the current culture.
            DateTime result = DateTime.MinValue;
            try
            {
                if (_o != null)
                {
                    if (CheckData.IsNullOrEmpty(_o.ToString()))
                    {
                        result = DateTime.MinValue;
                    }
                    else if (_o.GetType().Equals(new DateTime().GetType()))
                    {
                        result = (DateTime)_o;
                    }
                    else
                    {
                        result = Convert.ToDateTime(_o.ToString());
                    }
                }
                else
                {
                    result = DateTime.MinValue;
                }
            }
            catch (Exception ex)
            {
                // _o is non-null here, because only the non-null branch can throw.
                LogHelper.Log("CheckData.Check_DateTime出错" + ex.ToString() + "\t" + _o.GetType().ToString() + "\t" + _o.ToString());
                result = DateTime.MinValue;
            }
            return result;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static DateTime TicksToDateTime(string ticks)
        {
            DateTime result;
            if (!CheckData.IsNullOrEmpty(ticks))
            {
                long tickCount;
                // Text that is not a whole long, and a count outside what DateTime can hold, such
                // as "-1", both give DateTime.MinValue, the same result as "0".
                if (long.TryParse(ticks, out tickCount))
                {
                    try
                    {
                        result = new DateTime(tickCount);
                    }
                    catch
                    {
                        result = DateTime.MinValue;
                    }
                }
                else
                {
                    result = DateTime.MinValue;
                }
            }
            else
            {
                result = DateTime.MinValue;
            }
            return result;
        }

        /// <summary>
        /// 转为 JS 时间戳（自 1970-01-01 UTC 起的毫秒数）
        /// </summary>
        public static long ConvertToJSMilliseconds(DateTime time)
        {
            // ToUniversalTime treats an Unspecified kind as local time, and the cast drops any
            // fraction of a millisecond: a UTC time 1.9999 seconds after the epoch gives 1999.
            return (long)(time.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static T ChangeType<T>(this object value)
        {
            // Throws when value is null and T is a value type, or when value does not implement
            // IConvertible.
            return (T)Convert.ChangeType(value, typeof(T));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool EnumIsDefined<T>(object o)
        {
            // Enum.IsDefined takes either a member name as a string or a value of the enum's
            // underlying type; it throws when T is not an enum or when o is of another integral
            // type.
            return Enum.IsDefined(typeof(T), o);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool ContainProperty(object instance, string propertyName)
        {
            bool result;
            if (instance == null || CheckData.IsNullOrEmpty(propertyName))
            {
                result = false;
            }
            else
            {
                // The lookup uses the runtime type of instance, is case-sensitive and finds only
                // public members, so a private property gives false.
                PropertyInfo pi = instance.GetType().GetProperty(propertyName);
                result = pi != null;
            }
            return result;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool ContainField(object instance, string fieldName)
        {
            bool result;
            if (instance == null || CheckData.IsNullOrEmpty(fieldName))
            {
                result = false;
            }
            else
            {
                // This is the same lookup as in ContainProperty but for fields: public only,
                // case-sensitive, on the runtime type.
                FieldInfo fi = instance.GetType().GetField(fieldName);
                result = fi != null;
            }
            return result;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static Encoding GetEncoding1(string ie)
        {
            Encoding result;
            if (CheckData.IsNullOrEmpty(ie))
            {
                result = null;
            }
            else
            {
                try
                {
                    // A string containing "chrome", or one containing both "linux" and "gb2312",
                    // is forced to "gb2312". Any other string is passed to Encoding.GetEncoding as
                    // a name, and an unknown name lands in the catch and gives null.
                    if (ie.IndexOf("chrome", StringComparison.OrdinalIgnoreCase) != -1 || (ie.IndexOf("linux", StringComparison.OrdinalIgnoreCase) != -1 && ie.IndexOf("gb2312", StringComparison.OrdinalIgnoreCase) != -1))
                    {
                        ie = "gb2312";
                    }
                    result = Encoding.GetEncoding(ie);
                }
                catch
                {
                    result = null;
                }
            }
            return result;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string DecodeURL2(string uriString)
        {
            string result;
            // uriString must not be null. UTF-8 is chosen if "utf-8" appears anywhere in the text,
            // even inside the query, and GB2312 is used otherwise.
            if (uriString.IndexOf("utf-8", StringComparison.OrdinalIgnoreCase) != -1)
            {
                result = HttpUtility.UrlDecode(uriString, Encoding.GetEncoding("UTF-8"));
            }
            else
            {
                result = HttpUtility.UrlDecode(uriString, Encoding.GetEncoding("GB2312"));
            }
            return result;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool above65520(string s)
        {
            int i = 0;
            bool result = false;
            // The loop stops at the first character outside 0x0000–0x007F, 0x2000–0x22FF and
            // 0x3040–0x9FFF. "Aé" returns true at 'é' (233), while "A" and the empty string return
            // false.
            while (i < s.Length)
            {
                int c = (int)s[i];
                if (!((c >= 0 && c <= 127) || (c >= 8192 && c <= 8959) || (c >= 12352 && c <= 40959)))
                {
                    result = true;
                    break;
                }
                i++;
            }
            return result;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static Encoding GetEncodingByCharset(object charset)
        {
            string _ie = "";
            Encoding result;
            // A name is taken only when "charset=" is present and a ';' follows at a position past
            // zero. "charset=utf-8;" becomes "utf-8;" and then "utf-8", while "charset=utf-8" with
            // no semicolon falls through to the gb2312 default.
            if (charset.ToString().IndexOf("charset=") != -1)
            {
                charset = charset.ToString().Replace("charset=", "");
                _ie = "";
                // Any mention of gb2312 returns early, before quotes are removed or a name is cut
                // out.
                if (charset.ToString().IndexOf("gb2312", StringComparison.OrdinalIgnoreCase) != -1)
                {
                    _ie = "gb2312";
                    result = Encoding.GetEncoding("gb2312");
                    return result;
                }
                charset = charset.ToString().Replace("\"", "");
                if (charset.ToString().IndexOf(";") > 0)
                {
                    _ie = charset.ToString().Substring(0, charset.ToString().IndexOf(";"));
                    if (string.Compare(_ie.ToString(), "GB2312", true) == 0)
                    {
                        result = Encoding.GetEncoding("gb2312");
                        return result;
                    }
                    result = Encoding.GetEncoding(_ie.ToString());
                    return result;
                }
            }
            result = Encoding.GetEncoding("gb2312");
            return result;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool IsOnlyContainsChinese(string testStr)
        {
            char[] chars = testStr.ToCharArray();
            int i = 0;
            bool result;
            while (i < chars.Length)
            {
                // Each character must pass both IsChineseChar and IsGBCode; an empty string
                // has no characters and so returns true.
                if (!CheckData.IsChineseChar(chars[i].ToString()) || !CheckData.IsGBCode(chars[i].ToString()))
                {
                    result = false;
                    return result;
                }
                i++;
            }
            result = true;
            return result;
        }

        /// <summary>
        /// 是否为汉字（基本区 \u4e00-\u9fa5）
        /// </summary>
        public static bool IsChineseChar(string word)
        {
            // Every character of the string must lie in the range, so "中a" is false and null or
            // empty is false.
            return !string.IsNullOrEmpty(word) && Regex.IsMatch(word, "^[\u4e00-\u9fa5]+$");
        }

        /// <summary>
        /// 值为 null 或其文本为空
        /// </summary>
        public static bool IsNullOrEmpty(object _o)
        {
            // Emptiness is judged by ToString, so any object whose text is empty counts, for
            // example an empty StringBuilder or DBNull.Value.
            return _o == null || string.IsNullOrEmpty(_o.ToString());
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool IsGBCode(string word)
        {
            // Encoding.Default depends on the machine's code page, so the same word can give
            // different results on different systems.
            byte[] buffer = Encoding.Default.GetBytes(word);
            bool result;
            // Only the first two bytes are checked, so a word is judged by its first character,
            // and one that encodes to a single byte, such as 'A', is false.
            if (buffer.Length <= 1)
            {
                result = false;
            }
            else
            {
                byte byte1 = buffer[0];
                byte byte2 = buffer[1];
                // True only when the lead byte is in 0xB0–0xF7 and the second byte is in
                // 0xA0–0xFE.
                result = !(byte1 < 176 || byte1 > 247 || byte2 < 160 || byte2 > 254);
            }
            return result;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool IsGBKCode(string word)
        {
            byte[] buffer = Encoding.GetEncoding("GBK").GetBytes(word.ToString());
            bool result;
            if (buffer.Length <= 1)
            {
                result = false;
            }
            else
            {
                byte byte1 = buffer[0];
                byte byte2 = buffer[1];
                // The lead byte must be in 0x81–0xFE and the trail byte in 0x40–0xFE. "A中" is
                // false because its first byte is 0x41.
                result = !(byte1 < 129 || byte1 > 254 || byte2 < 64 || byte2 > 254);
            }
            return result;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool IsBig5Code(string word)
        {
            byte[] buffer = Encoding.GetEncoding("Big5").GetBytes(word.ToString());
            bool result;
            if (buffer.Length <= 1)
            {
                result = false;
            }
            else
            {
                byte byte1 = buffer[0];
                byte byte2 = buffer[1];
                // The trail byte may fall in either of two bands, 0x40–0x7E or 0xA1–0xFE, so 0x80
                // fails while 0x7E and 0xA1 both pass.
                result = !(byte1 < 129 || byte1 > 254 || ((byte2 < 64 || byte2 > 126) && (byte2 < 161 || byte2 > 254)));
            }
            return result;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static List<string> MatchKeyWords(string str, string reg)
        {
            List<string> list = new List<string>();
            try
            {
                // Matching ignores case and collects each match's whole text. An invalid pattern
                // or null input is logged and returns the list as filled so far, which is usually
                // empty.
                for (Match m = Regex.Match(str, reg, RegexOptions.IgnoreCase); m.Success; m = m.NextMatch())
                {
                    list.Add(m.Groups[0].Value);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("MatchKeyWords" + ex.ToString());
            }
            return list;
        }
    }
}
