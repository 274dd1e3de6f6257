/*
 * Static helpers for handling visit data: mapping a search-engine enum value to its domain,
 * pulling the host, a dotted domain or a search keyword out of a referrer URL, turning a dotted
 * IPv4 string into a number, formatting byte counts, and creating and checking visitor IDs, login
 * names and WeChat signatures. The methods share no state and none depends on another's prior
 * call; only GetDomain calls itself. Bad input usually yields an empty string, 0 or false, and the
 * encoding and size helpers also catch exceptions and log them through LogHelper.WriteError.
 */
using System;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Security;
using System.Net.Mail; 
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Windows.Forms;

namespace WCClient.Code.Common
{
    public static partial class CheckData
    {

        #region 获取搜索引擎域名
        /// <summary>
        /// 获取搜索引擎域名
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetSearchEngineDomain(this SearchEngine se)
        {
            // Extension method, so callers write se.GetSearchEngineDomain(). Each known engine
            // maps to a fixed domain; SearchEngine.none and any value not listed here fall through
            // to the empty string.
            string domain = string.Empty;
            if (se == SearchEngine.baidu)
            {
                domain = "baidu.com";
                return domain;
            }
            if (se == SearchEngine.google)
            {
                domain = "google.com";
                return domain;
            }
            if (se == SearchEngine.so360)
            {
                domain = "360.cn";
                return domain;
            }
            if (se == SearchEngine.sogou)
            {
                domain = "sogou.com";
                return domain;
            }
            if (se == SearchEngine.sm)
            {
                domain = "sm.cn";
                return domain;
            }
            if (se == SearchEngine.soso)
            {
                domain = "soso.com";
                return domain;
            }
            if (se == SearchEngine.bing)
            {
                domain = "cn.bing.com";
                return domain;
            }
            if (se == SearchEngine.yahoo)
            {
                domain = "cn.yahoo.com";
                return domain;
            }
            if (se == SearchEngine.youdao)
            {
                domain = "youdao.com";
                return domain;
            }
            if (se == SearchEngine.woso)
            {
                domain = "wosoin.com";
                return domain;
            }
            if (se == SearchEngine.haosou)
            {
                domain = "haosou.com";
                return domain;
            }
            if (se == SearchEngine.toutiao)
            {
                domain = "toutiao.com";
                return domain;
            }
            if (se == SearchEngine.easou)
            {
                domain = "easou.com";
                return domain;
            }
            if (se == SearchEngine.none)
            {
                domain = string.Empty;
                return domain;
            }
            return domain;
        }
        #endregion

        #region 获取IP段数值
        /// <summary>
        /// 获取IP段数值
        /// 如IP为192.168.0.1应返回如下值（3232235521）
        /// </summary>
        /// <param name="ip"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static long IPToLong(string ip)
        {
            string[] strArray;
            
            // Null or empty input, or anything not made of exactly four dot-separated parts, gives
            // 0. A part that is not numeric makes Convert.ToInt64 throw, and nothing here catches
            // it.
            if ((ip != null) && (ip.Length != 0))
            {
                strArray = ip.Split(new char[] { '.' });
                if (strArray.Length == 4)
                {
                    return (((((Convert.ToInt64(strArray[0]) * 0x1000000L) + (Convert.ToInt64(strArray[1]) * 0x10000L)) + (Convert.ToInt64(strArray[2]) * 0x100L)) + Convert.ToInt64(strArray[3])));
                }
            }
            return 0L;
        }
        #endregion

        #region 将字符串编码为常规ASCii码形式、并返回编码后的字符串
        /// <summary>
        /// 将字符串编码为常规ASCii码形式、并返回编码后的字符串
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string EncodeUnicode(string str)
        {
            string encoded;
            try
            {
                if (string.IsNullOrEmpty(str))
                {
                    encoded = "";
                    return encoded;
                }
                // Uri.EscapeUriString percent-encodes spaces and non-ASCII characters but leaves
                // URI delimiters such as / ? & = unchanged, so a whole URL can be passed in.
                str = Uri.EscapeUriString(str);
                encoded = str;
                return encoded;
            }
            catch (Exception exception)
            {
                LogHelper.WriteError("【CheckData.EncodeUnicode】" + exception.ToString());
                encoded = "";
            }
            return encoded;
        }
        #endregion

        #region 将字符串中的空格替换为+号
        /// <summary>
        /// 将字符串中的空格替换为+号
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string EncodeReplaceSpaces(string str)
        {
            string encoded;
            try
            {
                if (string.IsNullOrEmpty(str))
                {
                    encoded = "";
                    return encoded;
                }
                // Only the plain space character is replaced; tabs and other whitespace stay as
                // they are.
                str = str.Replace(" ", "+");
                encoded = str;
                return encoded;
            }
            catch (Exception exception)
            {
                LogHelper.WriteError("【CheckData.EncodeReplaceSpaces】" + exception.ToString());
                encoded = "";
            }
            return encoded;
        }
        #endregion

        #region 获取域名
        /// <summary>
        /// 获取域名
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetDomain(string _url)
        {
            int num;
            string str;

            if (string.IsNullOrEmpty(_url))
            {
                str = "";
            }
            else if (_url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || _url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                str = GetDomain(_url.Substring(_url.IndexOf(Uri.SchemeDelimiter, StringComparison.Ordinal) + Uri.SchemeDelimiter.Length));
            }
            else
            {
                _url = _url.Trim().ToLower();
                if (_url.Contains(Uri.SchemeDelimiter))
                {
                    _url = _url.Replace("http://", "").Replace("https://", "");
                }
                // Only the path is dropped, so a port or query stays in the result: "a.com:8080/x"
                // gives "a.com:8080", and "a.com?q=1" is returned unchanged.
                num = _url.IndexOf("/", 0);
                if (num == -1)
                {
                    str = _url;
                }
                else
                {
                    str = _url.Substring(0, num);
                }
            }
            return str;
        }
        #endregion

        #region 匹配顶级域名
        /// <summary>
        /// 匹配顶级域名
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetUrlDomain(string url)
        {
            string pattern;
            Regex regex;
            Match match;
            string domain;
            if (string.IsNullOrEmpty(url))
            {
                domain = string.Empty;
            }
            else
            {
                string matchedDomain;
                pattern = @"[a-zA-Z0-9][-a-zA-Z0-9]{0,62}(\.[a-zA-Z0-9][-a-zA-Z0-9]{0,62})+\.?";
                regex = new Regex(pattern, RegexOptions.IgnoreCase);
                match = regex.Match(url);
                if (match.Success)
                {
                    matchedDomain = match.Value;
                }
                else
                {
                    matchedDomain = string.Empty;
                }
                domain = matchedDomain;
            }
            return domain;
        }
        #endregion

        #region 获取来源地址中的搜索关键词
        /// <summary>
        /// 获取来源地址中的搜索关键词（按 wd、word、q、query、p、keyword 顺序取第一个有值的参数）
        /// </summary>
        /// <param name="url">来源地址</param>
        /// <returns>已解码的关键词，取不到时为空字符串</returns>
        public static string GetSearchKey(string url)
        {
            if (string.IsNullOrEmpty(url) || url.IndexOf('?') == -1)
            {
                return string.Empty;
            }
            // Everything after the first '?' is parsed; HttpUtility.ParseQueryString URL-decodes
            // names and values, so "%E4%B8%AD" comes back as the decoded character.
            string query = url.Substring(url.IndexOf('?') + 1);
            System.Collections.Specialized.NameValueCollection values = HttpUtility.ParseQueryString(query);
            // The order decides which value wins: for "?q=&wd=abc" the empty q is skipped and
            // "abc" is returned, while "?p=2&keyword=x" returns "2" because p is checked before
            // keyword.
            foreach (string name in new string[] { "wd", "word", "q", "query", "p", "keyword" })
            {
                string value = values[name];
                if (!string.IsNullOrEmpty(value))
                {
                    return value.Trim();
                }
            }
            return string.Empty;
        }
        #endregion

        #region 将字节转换为大小
        /// <summary>
        /// 将字节转换为大小
        /// </summary>
        /// <param name="length"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string Check_Size(long length)
        {
            string str;
            try
            {
                long num = length;

                // Both thresholds are strict, so exactly 1048576 bytes falls to the KB branch and
                // shows as "1024KB", and 1536 bytes shows as "1.5KB". Math.Round uses banker's
                // rounding to two places, and the number is turned into text with the current
                // culture's format.
                if (num > 0x40000000L) //GB
                {
                    str = Math.Round(((num + 0.0) / 1073741824.0), 2) + "GB";
                }
                else if (num > 0x100000L) //同上原理
                {
                    str = Math.Round(((num + 0.0) / 1048576.0), 2) + "MB";
                }
                else
                {
                    str = Math.Round(((num + 0.0) / 1024.0), 2) + "KB";
                }
            }
            catch (Exception exception)
            {
                LogHelper.WriteError("【CheckData.Check_Size】" + exception.ToString());
                str = "";
            }

            return str;
        }
        #endregion

        #region 生成访客ID（以当前时间开头并随机生成尾数）
        /// <summary>
        /// 生成访客ID（以当前时间开头并随机生成尾数）
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string CreateVisitorID()
        {
            string str;
            DateTime now;

            str = "";
            now = DateTime.Now;
            // The result is 18 characters: a 14-digit local timestamp and a four-digit tail.
            // Random.Next excludes its upper bound, so the tail runs from 1000 to 9998.
            str = now.ToString("yyyyMMddHHmmss") + new Random().Next(1000, 9999).ToString();
            return str;
        }
        #endregion

        #region 检测访客ID是否有效
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool CheckVisitorID(string visitorId)
        {
            // Any failed check returns false at once; true is reached only after all checks pass.
            bool valid;
            valid = false;

            if (string.IsNullOrEmpty(visitorId))
            {
                return valid;
            }
            // A valid ID is exactly 22 characters: 18 that Encrypt.TraDecrypt turns into a
            // DateTime, followed by a 4-digit tail.
            if (visitorId.Length != 22)
            {
                return valid;
            }
            try
            {
                // Any exception thrown while decoding the first 18 characters is caught below and
                // treated as an invalid ID.
                DateTime time = Code.Common.Encrypt.TraDecrypt(visitorId.Substring(0, 18));
                // The decoded time must not be more than one minute ahead of the local clock and
                // not before 1 January 2012.
                if (time > DateTime.Now.AddMinutes(1.0))
                {
                    return valid;
                }
                if (time < new DateTime(2012, 1, 1))
                {
                    return valid;
                }
            }
            catch
            {
                return valid;
            }
            int tail;
            if (!int.TryParse(visitorId.Substring(18, 4), out tail))
            {
                return valid;
            }
            // 0x3e8 is 1000 and 0x270f is 9999, so the tail must be a four-digit number; "0999"
            // parses to 999 and is rejected.
            if (tail < 0x3e8 || tail > 0x270f)
            {
                return valid;
            }
            valid = true;
            return valid;
        }
        #endregion

        #region 匹配登录账号
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool CheckLoginName(string loginName)
        {
            bool valid;
            if (string.IsNullOrEmpty(loginName))
            {
                valid = false;
            }
            else if (loginName.IndexOf(".") > -1)
            {
                valid = false;
            }
            else if (loginName.IndexOfAny(new char[] { '\'', ' ', '@', ',' }) > -1)
            {
                valid = false;
            }
            else
            {
                valid = true;
            }
            return valid;
        }
        #endregion

        #region 微信验证消息
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool CheckSignature(string signature, string timestamp, string nonce, string token)
        {
            string[] arrTmp;
            string tmpStr;
            // WeChat's server check: sort token, timestamp and nonce, join them with no separator,
            // SHA-1 hash the result and compare it with the signature sent in the request.
            arrTmp = new string[] { token, timestamp, nonce };
            Array.Sort<string>(arrTmp);
            tmpStr = string.Join("", arrTmp);
            // HashPasswordForStoringInConfigFile returns uppercase hexadecimal; the
            // case-insensitive compare below lets a lowercase hex signature match it.
            tmpStr = FormsAuthentication.HashPasswordForStoringInConfigFile(tmpStr, "SHA1");
            return string.Compare(signature, tmpStr, true) == 0;
        }
        #endregion
    }
}
