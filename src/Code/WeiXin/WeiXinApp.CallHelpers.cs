/*
 * Static one-line wrappers on the WeiXinApp partial class, each forwarding to a single framework
 * call, property access or helper object so other members can reach them through one place. Calls
 * pass straight through with no caching, locking or checks of their own, so each wrapper throws
 * whatever the wrapped member throws. The only state kept here is the static robot reply settings,
 * shared by every caller in the process. The crypto wrappers must be called in order: key and IV
 * first, then the transform, then write, flush final block, and read the buffer.
 */
using System;
using System.Drawing;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code.Common;
using WCClient.Code.WeiXin.Models;
using WCClient.Code.WeiXin.Services;

namespace WCClient.Code.WeiXin
{
    public partial class WeiXinApp
    {
        #region 文本

        /// <summary>
        /// string.Compare is culture-sensitive and returns negative, zero or positive; null sorts
        /// before any string, and two nulls compare equal.
        /// </summary>
        internal static int CompareText(string first, string second)
        {
            return string.Compare(first, second);
        }

        /// <summary>
        /// True for null or "" only; a string of spaces counts as not empty.
        /// </summary>
        internal static bool IsEmpty(string value)
        {
            return string.IsNullOrEmpty(value);
        }

        /// <summary>
        /// value must be non-null. With RemoveEmptyEntries, "a,,b" split on ',' gives ["a","b"];
        /// with None it gives ["a","","b"].
        /// </summary>
        internal static string[] SplitText(string value, char[] separators, StringSplitOptions options)
        {
            return value.Split(separators, options);
        }

        /// <summary>
        /// Decodes %XX escapes as UTF-8 and turns '+' into a space, so "a%20b+c" becomes "a b c".
        /// </summary>
        internal static string UrlDecode(string value)
        {
            return System.Web.HttpUtility.UrlDecode(value);
        }

        /// <summary>
        /// Culture-sensitive search that returns -1 when search is absent and 0 when search is "".
        /// </summary>
        internal static int IndexOfText(string value, string search)
        {
            return value.IndexOf(search);
        }

        /// <summary>
        /// Null arguments are treated as empty, so the result is never null.
        /// </summary>
        internal static string ConcatText(string first, string second, string third)
        {
            return string.Concat(first, second, third);
        }

        internal static string ConcatAll(string[] values)
        {
            return string.Concat(values);
        }

        /// <summary>
        /// The format may use only placeholder {0}; a {1} throws FormatException.
        /// </summary>
        internal static string FormatText(string format, object arg)
        {
            return string.Format(format, arg);
        }

        internal static StringBuilder AppendFormat(StringBuilder builder, string format, object arg)
        {
            return builder.AppendFormat(format, arg);
        }

        internal static int GetLength(string value)
        {
            return value.Length;
        }

        /// <summary>
        /// Throws ArgumentOutOfRangeException when start + length exceeds the string length.
        /// </summary>
        internal static string SubstringOf(string value, int start, int length)
        {
            return value.Substring(start, length);
        }

        /// <summary>
        /// fromBase must be 2, 8, 10 or 16; for example "1f" in base 16 gives 31.
        /// </summary>
        internal static int ToInt32(string value, int fromBase)
        {
            return Convert.ToInt32(value, fromBase);
        }

        internal static bool IsMatch(string input, string pattern)
        {
            return Regex.IsMatch(input, pattern);
        }

        /// <summary>
        /// Lowercases using the current culture, so results can differ between machine locales.
        /// </summary>
        internal static string ToLowerText(string value)
        {
            return value.ToLower();
        }

        /// <summary>
        /// Culture-sensitive suffix test.
        /// </summary>
        internal static bool EndsWithText(string value, string suffix)
        {
            return value.EndsWith(suffix);
        }

        /// <summary>
        /// Local machine time, not UTC.
        /// </summary>
        internal static DateTime GetNow()
        {
            return DateTime.Now;
        }

        #endregion

        #region 网络与JSON

        internal static void SetPostMode(HttpHelper helper, int value)
        {
            helper.PostMode = value;
        }

        internal static void SetHandleCookies(HttpHelper helper, bool value)
        {
            helper.HandleCookies = value;
        }

        internal static void SetKeepAlive(HttpHelper helper, bool value)
        {
            helper.KeepAlive = value;
        }

        /// <summary>
        /// These three rely on Json.NET's implicit conversions, wrapping the value in a new JValue
        /// token.
        /// </summary>
        internal static JToken StringToken(string value)
        {
            return value;
        }

        internal static JToken IntToken(int value)
        {
            return value;
        }

        internal static JToken LongToken(long value)
        {
            return value;
        }

        /// <summary>
        /// JObject.Add throws ArgumentException when a property with the same name already exists;
        /// use the indexer to overwrite.
        /// </summary>
        internal static void AddProperty(JObject obj, string name, JToken value)
        {
            obj.Add(name, value);
        }

        /// <summary>
        /// Formatting.Indented adds line breaks and indentation, and Formatting.None gives compact
        /// one-line JSON.
        /// </summary>
        internal static string SerializeObject(object value, Formatting formatting)
        {
            return JsonConvert.SerializeObject(value, formatting);
        }

        /// <summary>
        /// On a JObject a string key returns null for a missing property; on a JArray the key must
        /// be an int index.
        /// </summary>
        internal static JToken GetItem(JToken token, object key)
        {
            return token[key];
        }

        /// <summary>
        /// These four pass raw JSON values to CheckData for conversion to the target type.
        /// </summary>
        internal static bool CheckBool(object value)
        {
            return CheckData.Check_Bool(value);
        }

        internal static string CheckString(object value)
        {
            return CheckData.Check_String(value);
        }

        internal static long CheckLong(object value)
        {
            return CheckData.Check_Long(value);
        }

        internal static int CheckInt(object value)
        {
            return CheckData.Check_Int(value);
        }

        #endregion

        #region 联系人

        internal static ChatContext GetChatContext(string userName)
        {
            return GlobalContext.GetChatContext(userName);
        }

        internal static object GetService(string userName)
        {
            return GlobalService.GetService(userName);
        }

        /// <summary>
        /// The direct cast throws InvalidCastException if the lookup returns an object that is not
        /// a WXUser.
        /// </summary>
        internal static WXUser GetContactInAll(ChatContext context, string userName)
        {
            return (WXUser)context.GetContactInAll(userName);
        }

        internal static bool VerifyUser(ChatService service, string userName, string content)
        {
            return service.WxVerifyUser(userName, content);
        }

        internal static bool EditRemark(ChatService service, string userName, string remark)
        {
            return service.WxEditRemark(userName, remark);
        }

        internal static object GetUserMsg(WXUser user, string msgId)
        {
            return user.GetMsg(msgId);
        }

        internal static int GetMsgType(WXMsg msg)
        {
            return msg.Type;
        }

        internal static void SetMsgOther(WXMsg msg, string other)
        {
            msg.Other = other;
        }

        internal static int GetUserId(WXUser user)
        {
            return user.id;
        }

        internal static string GetNickName(WXUser user)
        {
            return user.NickName;
        }

        internal static string GetDisplayName(WXUser user)
        {
            return user.DisplayName;
        }

        internal static string GetAlias(WXUser user)
        {
            return user.Alias;
        }

        internal static object GetSex(WXUser user)
        {
            return user.Sex;
        }

        internal static string GetSignature(WXUser user)
        {
            return user.Signature;
        }

        internal static string GetCity(WXUser user)
        {
            return user.City;
        }

        internal static string GetProvince(WXUser user)
        {
            return user.Province;
        }

        internal static string GetPYQuanPin(WXUser user)
        {
            return user.PYQuanPin;
        }

        internal static string GetRemarkPYQuanPin(WXUser user)
        {
            return user.RemarkPYQuanPin;
        }

        internal static string GetUinUserName(WXUser user)
        {
            return user.UinUserName;
        }

        internal static int GetUserTag(WXUser user)
        {
            return user.UserTag;
        }

        internal static string GetCategory(WXUser user)
        {
            return user.Category;
        }

        internal static void SetCategory(WXUser user, string category)
        {
            user.Category = category;
        }

        internal static object GetTags(WXUser user)
        {
            return user.Tags;
        }

        internal static long GetSeq(WXUser user)
        {
            return user.Seq;
        }

        internal static string GetUserName(WXUser user)
        {
            return user.UserName;
        }

        internal static string GetRemarkName(WXUser user)
        {
            return user.RemarkName;
        }

        internal static string GetRemark(WXUser user)
        {
            return user.Remark;
        }

        #endregion

        #region TelsaRen

        /// <summary>
        /// Each Invoke wrapper calls the delegate directly with no null check, so the caller must
        /// pass a non-null handler.
        /// </summary>
        internal static void InvokeLoginSuccess(OnTelsaRenLoginSuccessHandler handler)
        {
            handler.Invoke();
        }

        internal static void InvokeLoginFail(OnTelsaRenLoginFailHandler handler, string error)
        {
            handler.Invoke(error);
        }

        internal static void InvokeLogout(OnTelsaRenLogoutHandler handler, string reason)
        {
            handler.Invoke(reason);
        }

        internal static void InvokeMsgSent(OnTelsaRenMsgSentEventHandler handler, WXMsg msg, string tip)
        {
            handler.Invoke(msg, tip);
        }

        internal static void InvokeMsgSentResult(OnTelsaRenMsgSentResultEventHandler handler, WXMsg msg, int status, string tip)
        {
            handler.Invoke(msg, status, tip);
        }

        internal static void InvokeMsgRecved(OnTelsaRenMsgRecvedEventHandler handler, WXMsg msg, string tip)
        {
            handler.Invoke(msg, tip);
        }

        /// <summary>
        /// Adding the same handler twice subscribes it twice. Removal needs the same delegate
        /// instance that was added.
        /// </summary>
        internal static void AddSynchSuccess(TelsaRenSynchData synch, OnTelsaRenSynchDataSuccessHandler handler)
        {
            synch.OnSuccess += handler;
        }

        internal static void AddSynchError(TelsaRenSynchData synch, OnTelsaRenSynchDataErrorHandler handler)
        {
            synch.OnError += handler;
        }

        internal static void RemoveSynchSuccess(TelsaRenSynchData synch, OnTelsaRenSynchDataSuccessHandler handler)
        {
            synch.OnSuccess -= handler;
        }

        internal static void RemoveSynchError(TelsaRenSynchData synch, OnTelsaRenSynchDataErrorHandler handler)
        {
            synch.OnError -= handler;
        }

        /// <summary>
        /// The bool is passed straight through to TelsaRenSynchData.Start.
        /// </summary>
        internal static void StartSynch(TelsaRenSynchData synch, bool start)
        {
            synch.Start(start);
        }

        internal static void StopSynch(TelsaRenSynchData synch)
        {
            synch.Stop();
        }

        internal static void RemoveAllContexts()
        {
            GlobalContext.RemoveAll();
        }

        internal static void StopThreadCheck()
        {
            GlobalContext.StopThreadCheck();
        }

        #endregion

        #region 机器人设置

        /// <summary>
        /// Static settings, so every WeiXinApp instance and thread shares one set of robot reply
        /// values; the Set methods below assign the same properties as these setters.
        /// </summary>
        public static string RobotName { get; set; }
        public static string RobotEnterReply { get; set; }
        public static string RobotNoAnswerReply { get; set; }
        public static string RobotReceiveSoundReply { get; set; }
        public static string RobotRepeatReply { get; set; }
        public static int RobotAutoReplyOnce { get; set; }
        public static int RobotReplyDelay { get; set; }
        public static int RobotMatchMode { get; set; }

        internal static void SetRobotName(string value)
        {
            RobotName = value;
        }

        internal static void SetRobotEnterReply(string value)
        {
            RobotEnterReply = value;
        }

        internal static void SetRobotNoAnswerReply(string value)
        {
            RobotNoAnswerReply = value;
        }

        internal static void SetRobotRepeatReply(string value)
        {
            RobotRepeatReply = value;
        }

        internal static void SetRobotReplyDelay(int value)
        {
            RobotReplyDelay = value;
        }

        internal static void SetRobotMatchMode(int value)
        {
            RobotMatchMode = value;
        }

        internal static void SetRobotReceiveSoundReply(string value)
        {
            RobotReceiveSoundReply = value;
        }

        internal static void SetRobotAutoReplyOnce(int value)
        {
            RobotAutoReplyOnce = value;
        }

        #endregion

        #region 加密

        /// <summary>
        /// Forwards to Decrypt with the same text and key.
        /// </summary>
        internal static string DecryptText(string text, string key)
        {
            return Decrypt(text, key);
        }

        /// <summary>
        /// Encoding.Default is the system ANSI code page on .NET Framework and UTF-8 on .NET Core,
        /// so bytes can differ between runtimes.
        /// </summary>
        internal static System.Text.Encoding GetDefaultEncoding()
        {
            return System.Text.Encoding.Default;
        }

        /// <summary>
        /// ASCII encoding turns any character above 127 into '?'.
        /// </summary>
        internal static System.Text.Encoding GetAsciiEncoding()
        {
            return System.Text.Encoding.ASCII;
        }

        internal static byte[] GetBytes(System.Text.Encoding encoding, string value)
        {
            return encoding.GetBytes(value);
        }

        internal static string GetString(System.Text.Encoding encoding, byte[] bytes)
        {
            return encoding.GetString(bytes);
        }

        /// <summary>
        /// The key length must be valid for the algorithm, or setting it throws
        /// CryptographicException.
        /// </summary>
        internal static void SetKey(SymmetricAlgorithm algorithm, byte[] key)
        {
            algorithm.Key = key;
        }

        internal static void SetIV(SymmetricAlgorithm algorithm, byte[] iv)
        {
            algorithm.IV = iv;
        }

        /// <summary>
        /// The transform captures the Key and IV at creation, so set both before calling this or
        /// CreateDecryptor.
        /// </summary>
        internal static ICryptoTransform CreateEncryptor(SymmetricAlgorithm algorithm)
        {
            return algorithm.CreateEncryptor();
        }

        internal static ICryptoTransform CreateDecryptor(SymmetricAlgorithm algorithm)
        {
            return algorithm.CreateDecryptor();
        }

        internal static void WriteStream(Stream stream, byte[] buffer, int offset, int count)
        {
            stream.Write(buffer, offset, count);
        }

        /// <summary>
        /// Writes the final padded block; call it once, after the last WriteStream and before
        /// ToArray, or the output ends short.
        /// </summary>
        internal static void FlushFinalBlock(CryptoStream stream)
        {
            stream.FlushFinalBlock();
        }

        /// <summary>
        /// Copies the whole buffer and still works after the MemoryStream is closed.
        /// </summary>
        internal static byte[] ToArray(MemoryStream stream)
        {
            return stream.ToArray();
        }

        #endregion

        #region 文件缓存

        internal static string GetCacheAvatarDir()
        {
            return Config.CacheAvatarDir;
        }

        internal static string GetCacheImageDir()
        {
            return Config.CacheImageDir;
        }

        internal static string GetClientID()
        {
            return Config.ClientID;
        }

        internal static bool DirectoryExists(string path)
        {
            return Directory.Exists(path);
        }

        /// <summary>
        /// Creates any missing parent directories and does nothing if the path already exists.
        /// </summary>
        internal static DirectoryInfo CreateDirectory(string path)
        {
            return Directory.CreateDirectory(path);
        }

        /// <summary>
        /// If second is an absolute path, Path.Combine returns second unchanged and drops first.
        /// </summary>
        internal static string CombinePath(string first, string second)
        {
            return Path.Combine(first, second);
        }

        internal static bool FileExists(string path)
        {
            return File.Exists(path);
        }

        /// <summary>
        /// Forwards the path and image to CImageLibrary.SaveFile.
        /// </summary>
        internal static void SaveImage(string path, Image image)
        {
            CImageLibrary.SaveFile(path, image);
        }

        /// <summary>
        /// Includes the leading dot, as in ".jpg", and is "" when the name has no extension.
        /// </summary>
        internal static string GetExtension(FileSystemInfo info)
        {
            return info.Extension;
        }

        #endregion
    }
}
