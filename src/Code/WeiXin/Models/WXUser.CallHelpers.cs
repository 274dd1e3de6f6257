/*
 * Gathers small static bridges for WXUser. Each takes loosely typed object arguments, casts them
 * to a concrete type (string, WXMsg, CacheMsgItem, UserItem, WXUser, Hashtable,
 * ReaderWriterLockSlim, List or Dictionary) and forwards to a single framework or project call. A
 * wrong runtime type makes the cast throw InvalidCastException, while a null passes a reference
 * cast and reaches the target call. The lock helpers keep no state of their own, so callers must
 * pair each Enter with its Exit on the same lock and thread. The WXMsg getters line up with
 * CacheMsgItem setters of the same names, and the UserItem and WXUser setter families mirror each
 * other, so data can be copied across one field per call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Text.RegularExpressions;
using WCClient.Code.WeiXin.Services;
using WCClient.Code.Common;

namespace WCClient.Code.WeiXin.Models
{
    /// <summary>
    /// 微信用户
    /// </summary>
    public partial class WXUser
    {
        /// <summary>
        /// Joins four strings. string.Concat treats a null argument as empty, so Concat4("a", null,
        /// "b", "c") gives "abc". A non-string argument fails the cast before any concatenation.
        /// </summary>
        internal static object Concat4(object a, object b, object c, object d)
        {
            return string.Concat((string)a, (string)b, (string)c, (string)d);
        }

        /// <summary>
        /// Passes the text to LogHelper.Log. The argument must be a string or null.
        /// </summary>
        internal static void WriteLog(object message)
        {
            LogHelper.Log((string)message);
        }

        /// <summary>
        /// Three-string form of Concat4 with the same null handling, so Concat3("x", "y", null)
        /// gives "xy".
        /// </summary>
        internal static object Concat3(object a, object b, object c)
        {
            return string.Concat((string)a, (string)b, (string)c);
        }

        /// <summary>
        /// Returns the configured friend-avatar cache folder boxed as object, in the shape
        /// CombinePath accepts as its first part.
        /// </summary>
        internal static object GetCacheFriendAvatarPath()
        {
            return Config.CacheFriendAvatar;
        }

        /// <summary>
        /// Path.Combine adds a separator only when path1 lacks one, so ("cache", "a.jpg") gives
        /// "cache\a.jpg" on Windows. If path2 is rooted, path1 is dropped and path2 is returned. A
        /// null for either part throws ArgumentNullException.
        /// </summary>
        internal static object CombinePath(object path1, object path2)
        {
            return Path.Combine((string)path1, (string)path2);
        }

        /// <summary>
        /// File.Exists returns false rather than throwing for null, empty or invalid paths, and
        /// also when access is denied. A false result therefore does not prove the file is absent.
        /// </summary>
        internal static bool FileExists(object path)
        {
            return File.Exists((string)path);
        }

        /// <summary>
        /// Starts the Action on a thread-pool thread through the delegate's BeginInvoke and returns
        /// the IAsyncResult. A non-null callback runs when the action finishes, and state comes
        /// back as AsyncState. An exception inside the action surfaces only when EndInvoke is
        /// called on that result.
        /// </summary>
        internal static object BeginInvokeAction(object action, object callback, object state)
        {
            return ((Action)action).BeginInvoke((AsyncCallback)callback, state);
        }

        /// <summary>
        /// Ordinal, case-sensitive equality. Two nulls compare equal, and null never equals a
        /// non-null string.
        /// </summary>
        internal static bool StringEquals(object a, object b)
        {
            return (string)a == (string)b;
        }

        /// <summary>
        /// Culture-sensitive prefix test. A null text throws NullReferenceException, a null value
        /// throws ArgumentNullException, and an empty value yields true.
        /// </summary>
        internal static bool StartsWith(object text, object value)
        {
            return ((string)text).StartsWith((string)value);
        }

        /// <summary>
        /// The object must be a Dictionary&lt;string, WXUser&gt;. A null passes the cast and then
        /// throws NullReferenceException on Count.
        /// </summary>
        internal static int GetUserCount(object users)
        {
            return ((Dictionary<string, WXUser>)users).Count;
        }

        /// <summary>
        /// Blocks until read access is granted. Every call needs a matching ExitReadLock on the
        /// same thread. Under the default no-recursion policy, entering again on a thread that
        /// already holds the lock throws LockRecursionException.
        /// </summary>
        internal static void EnterReadLock(object rwLock)
        {
            ((ReaderWriterLockSlim)rwLock).EnterReadLock();
        }

        /// <summary>
        /// Count of a List&lt;WXMsg&gt;. A null list throws NullReferenceException.
        /// </summary>
        internal static int GetMsgCount(object msgs)
        {
            return ((List<WXMsg>)msgs).Count;
        }

        /// <summary>
        /// Releases one read hold. Calling it from a thread that holds no read lock throws
        /// SynchronizationLockException.
        /// </summary>
        internal static void ExitReadLock(object rwLock)
        {
            ((ReaderWriterLockSlim)rwLock).ExitReadLock();
        }

        /// <summary>
        /// Waits until no reader or writer holds the lock, then grants exclusive access. Each call
        /// must be paired with ExitWriteLock on the same thread.
        /// </summary>
        internal static void EnterWriteLock(object rwLock)
        {
            ((ReaderWriterLockSlim)rwLock).EnterWriteLock();
        }

        /// <summary>
        /// Reads SvrMsgId from a WXMsg and returns it as object.
        /// </summary>
        internal static object GetSvrMsgId(object msg)
        {
            return ((WXMsg)msg).SvrMsgId;
        }

        /// <summary>
        /// Culture-sensitive ordering: negative when a sorts first, zero when equal, positive
        /// otherwise. Null sorts before any string, so both ("a", "b") and (null, "") return a
        /// negative value.
        /// </summary>
        internal static int CompareStrings(object a, object b)
        {
            return string.Compare((string)a, (string)b);
        }

        internal static object GetMsgId(object msg)
        {
            return ((WXMsg)msg).MsgId;
        }

        /// <summary>
        /// RemoveAt shifts every later item down one slot. When removing several indexes in a loop,
        /// go from high to low or the remaining indexes go stale. An index below zero or at or past
        /// Count throws ArgumentOutOfRangeException.
        /// </summary>
        internal static void RemoveMsgAt(object msgs, int index)
        {
            ((List<WXMsg>)msgs).RemoveAt(index);
        }

        /// <summary>
        /// Releases the write lock. It throws SynchronizationLockException if the calling thread
        /// does not hold it.
        /// </summary>
        internal static void ExitWriteLock(object rwLock)
        {
            ((ReaderWriterLockSlim)rwLock).ExitWriteLock();
        }

        /// <summary>
        /// Hands the id string to CacheMsgManage.DeleteMsg and returns its bool result unchanged.
        /// </summary>
        internal static bool DeleteCacheMsg(object msgId)
        {
            return CacheMsgManage.DeleteMsg((string)msgId);
        }

        internal static int GetMsgType(object msg)
        {
            return ((WXMsg)msg).Type;
        }

        /// <summary>
        /// Returns the Hashtable's SyncRoot, the object to lock on with Monitor so that MonitorExit
        /// can later release it.
        /// </summary>
        internal static object GetSyncRoot(object table)
        {
            return ((Hashtable)table).SyncRoot;
        }

        /// <summary>
        /// Hashtable.Contains checks keys only, not values. A null key throws
        /// ArgumentNullException.
        /// </summary>
        internal static bool HashtableContains(object table, object key)
        {
            return ((Hashtable)table).Contains(key);
        }

        /// <summary>
        /// Removing an absent key does nothing. A null key throws ArgumentNullException.
        /// </summary>
        internal static void HashtableRemove(object table, object key)
        {
            ((Hashtable)table).Remove(key);
        }

        /// <summary>
        /// Monitor.Exit releases one entry held by the calling thread. If that thread does not own
        /// the lock on obj it throws SynchronizationLockException, and a null obj throws
        /// ArgumentNullException.
        /// </summary>
        internal static void MonitorExit(object obj)
        {
            Monitor.Exit(obj);
        }

        /// <summary>
        /// First of the CacheMsgItem setters. Each one casts the item and writes a single field,
        /// and most match a WXMsg getter of the same name (MsgId, CreateTime, Content, Type, Kind,
        /// GroupUser, AppMsgType).
        /// </summary>
        internal static void SetCacheMsgId(object item, object value)
        {
            ((CacheMsgItem)item).MsgId = (string)value;
        }

        internal static DateTime GetMsgCreateTime(object msg)
        {
            return ((WXMsg)msg).CreateTime;
        }

        internal static void SetCacheCreateTime(object item, DateTime value)
        {
            ((CacheMsgItem)item).CreateTime = value;
        }

        internal static object GetMsgContent(object msg)
        {
            return ((WXMsg)msg).Content;
        }

        internal static void SetCacheContent(object item, object value)
        {
            ((CacheMsgItem)item).Content = (string)value;
        }

        internal static void SetCacheType(object item, int value)
        {
            ((CacheMsgItem)item).Type = value;
        }

        internal static void SetCacheOwner(object item, object value)
        {
            ((CacheMsgItem)item).Owner = (string)value;
        }

        internal static void SetCacheOwnerNickName(object item, object value)
        {
            ((CacheMsgItem)item).OwnerNickName = (string)value;
        }

        internal static void SetCacheNickName(object item, object value)
        {
            ((CacheMsgItem)item).NickName = (string)value;
        }

        internal static void SetCacheDisplayName(object item, object value)
        {
            ((CacheMsgItem)item).DisplayName = (string)value;
        }

        internal static int GetMsgKind(object msg)
        {
            return ((WXMsg)msg).Kind;
        }

        internal static void SetCacheKind(object item, int value)
        {
            ((CacheMsgItem)item).Kind = value;
        }

        /// <summary>
        /// Passes value to CheckData.Check_Int without a cast, so any runtime type reaches that
        /// method.
        /// </summary>
        internal static int ToInt(object value)
        {
            return CheckData.Check_Int(value);
        }

        internal static void SetCacheOperatorID(object item, int value)
        {
            ((CacheMsgItem)item).OperatorID = value;
        }

        internal static void SetCacheOperatorName(object item, object value)
        {
            ((CacheMsgItem)item).OperatorName = (string)value;
        }

        internal static object GetMsgGroupUser(object msg)
        {
            return ((WXMsg)msg).GroupUser;
        }

        internal static void SetCacheGroupUser(object item, object value)
        {
            ((CacheMsgItem)item).GroupUser = (string)value;
        }

        internal static int GetMsgAppMsgType(object msg)
        {
            return ((WXMsg)msg).AppMsgType;
        }

        internal static void SetCacheAppMsgType(object item, int value)
        {
            ((CacheMsgItem)item).AppMsgType = value;
        }

        /// <summary>
        /// The cache-item getters read fields back after the setters above have filled them.
        /// </summary>
        internal static int GetCacheKind(object item)
        {
            return ((CacheMsgItem)item).Kind;
        }

        internal static object GetCacheContent(object item)
        {
            return ((CacheMsgItem)item).Content;
        }

        /// <summary>
        /// Regex.Match returns a Match, here as object. Its Success can be read through
        /// GroupSuccess because Match derives from Group. A null input or pattern throws
        /// ArgumentNullException, and an invalid pattern throws ArgumentException.
        /// </summary>
        internal static object RegexMatch(object input, object pattern, RegexOptions options)
        {
            return Regex.Match((string)input, (string)pattern, options);
        }

        /// <summary>
        /// Replaces every match, so RegexReplace("a1b22", @"\d+", "#", RegexOptions.None) gives
        /// "a#b#". The replacement may use group references such as $1.
        /// </summary>
        internal static object RegexReplace(object input, object pattern, object replacement, RegexOptions options)
        {
            return Regex.Replace((string)input, (string)pattern, (string)replacement, options);
        }

        /// <summary>
        /// Literal, non-regex replacement of every occurrence. An empty oldValue throws
        /// ArgumentException and a null one throws ArgumentNullException, while a null newValue
        /// simply deletes the occurrences.
        /// </summary>
        internal static object ReplaceText(object text, object oldValue, object newValue)
        {
            return ((string)text).Replace((string)oldValue, (string)newValue);
        }

        /// <summary>
        /// Works both for a Match returned by RegexMatch and for entries of its Groups collection,
        /// since Match derives from Group.
        /// </summary>
        internal static bool GroupSuccess(object group)
        {
            return ((Group)group).Success;
        }

        internal static int GetCacheType(object item)
        {
            return ((CacheMsgItem)item).Type;
        }

        /// <summary>
        /// Leaves the picture check to CheckData.IsPicContent.
        /// </summary>
        internal static bool IsPicContent(object content)
        {
            return CheckData.IsPicContent((string)content);
        }

        internal static int GetCacheAppMsgType(object item)
        {
            return ((CacheMsgItem)item).AppMsgType;
        }

        /// <summary>
        /// Adds the cache item through GlobalContext.AddToCacheMsgs.
        /// </summary>
        internal static void AddToCacheMsgs(object item)
        {
            GlobalContext.AddToCacheMsgs((CacheMsgItem)item);
        }

        internal static bool IsMsgReaded(object msg)
        {
            return ((WXMsg)msg).Readed;
        }

        /// <summary>
        /// Delegate.Combine appends b's invocation list after a's. A null on either side returns
        /// the other, so adding a handler to a null event field yields the handler itself. Two
        /// different delegate types throw ArgumentException.
        /// </summary>
        internal static object CombineDelegates(object a, object b)
        {
            return Delegate.Combine((Delegate)a, (Delegate)b);
        }

        /// <summary>
        /// Delegate.Remove drops the last occurrence of value's invocation list from source. If
        /// value is not found, source comes back unchanged, and removing the only handler returns
        /// null.
        /// </summary>
        internal static object RemoveDelegate(object source, object value)
        {
            return Delegate.Remove((Delegate)source, (Delegate)value);
        }

        internal static object GetUserNickName(object user)
        {
            return ((WXUser)user).NickName;
        }

        /// <summary>
        /// Culture-sensitive search: ("hello", "l") gives 2, a missing value gives -1, and an empty
        /// value gives 0.
        /// </summary>
        internal static int IndexOfText(object text, object value)
        {
            return ((string)text).IndexOf((string)value);
        }

        internal static object GetUserUserName(object user)
        {
            return ((WXUser)user).UserName;
        }

        /// <summary>
        /// UserItem setters, one per field. The SetTmp and SetChat families below write the same
        /// named properties onto a WXUser instead.
        /// </summary>
        internal static void SetSyncNickName(object user, object value)
        {
            ((UserItem)user).NickName = (string)value;
        }

        internal static void SetSyncDisplayName(object user, object value)
        {
            ((UserItem)user).DisplayName = (string)value;
        }

        internal static void SetSyncAlias(object user, object value)
        {
            ((UserItem)user).Alias = (string)value;
        }

        internal static void SetSyncRemarkName(object user, object value)
        {
            ((UserItem)user).RemarkName = (string)value;
        }

        internal static void SetSyncSex(object user, object value)
        {
            ((UserItem)user).Sex = (string)value;
        }

        internal static void SetSyncSignature(object user, object value)
        {
            ((UserItem)user).Signature = (string)value;
        }

        internal static void SetSyncCity(object user, object value)
        {
            ((UserItem)user).City = (string)value;
        }

        internal static void SetSyncProvince(object user, object value)
        {
            ((UserItem)user).Province = (string)value;
        }

        internal static void SetSyncPYQuanPin(object user, object value)
        {
            ((UserItem)user).PYQuanPin = (string)value;
        }

        internal static void SetSyncRemarkPYQuanPin(object user, object value)
        {
            ((UserItem)user).RemarkPYQuanPin = (string)value;
        }

        internal static void SetSyncIcon(object user, object value)
        {
            ((UserItem)user).Icon = (string)value;
        }

        internal static void SetSyncUserTag(object user, int value)
        {
            ((UserItem)user).UserTag = value;
        }

        internal static void SetSyncSeq(object user, long value)
        {
            ((UserItem)user).Seq = value;
        }

        internal static void SetSyncDelflag(object user, int value)
        {
            ((UserItem)user).delflag = value;
        }

        internal static void SetSyncCategory(object user, object value)
        {
            ((UserItem)user).Category = (string)value;
        }

        /// <summary>
        /// The SetTmp and SetChat families are interchangeable for the fields they share, since
        /// both cast to WXUser and assign the same properties. CName and Status are set only
        /// through this family.
        /// </summary>
        internal static void SetTmpCName(object user, object value)
        {
            ((WXUser)user).CName = (string)value;
        }

        internal static void SetTmpStatus(object user, int value)
        {
            ((WXUser)user).Status = value;
        }

        internal static void SetTmpSessionID(object user, object value)
        {
            ((WXUser)user).SessionID = (string)value;
        }

        internal static void SetTmpUin(object user, object value)
        {
            ((WXUser)user).Uin = (string)value;
        }

        internal static void SetTmpUserName(object user, object value)
        {
            ((WXUser)user).UserName = (string)value;
        }

        internal static void SetTmpNickName(object user, object value)
        {
            ((WXUser)user).NickName = (string)value;
        }

        internal static void SetTmpDisplayName(object user, object value)
        {
            ((WXUser)user).DisplayName = (string)value;
        }

        internal static void SetTmpAlias(object user, object value)
        {
            ((WXUser)user).Alias = (string)value;
        }

        internal static void SetTmpRemarkName(object user, object value)
        {
            ((WXUser)user).RemarkName = (string)value;
        }

        internal static void SetTmpRemark(object user, object value)
        {
            ((WXUser)user).Remark = (string)value;
        }

        internal static void SetTmpSex(object user, object value)
        {
            ((WXUser)user).Sex = (string)value;
        }

        internal static void SetTmpSignature(object user, object value)
        {
            ((WXUser)user).Signature = (string)value;
        }

        internal static void SetTmpCity(object user, object value)
        {
            ((WXUser)user).City = (string)value;
        }

        internal static void SetTmpProvince(object user, object value)
        {
            ((WXUser)user).Province = (string)value;
        }

        internal static void SetTmpPYQuanPin(object user, object value)
        {
            ((WXUser)user).PYQuanPin = (string)value;
        }

        internal static void SetTmpRemarkPYQuanPin(object user, object value)
        {
            ((WXUser)user).RemarkPYQuanPin = (string)value;
        }

        internal static void SetTmpIcon(object user, object value)
        {
            ((WXUser)user).Icon = (string)value;
        }

        internal static void SetTmpUserTag(object user, int value)
        {
            ((WXUser)user).UserTag = value;
        }

        internal static void SetTmpSeq(object user, long value)
        {
            ((WXUser)user).Seq = value;
        }

        internal static void SetTmpDelflag(object user, int value)
        {
            ((WXUser)user).delflag = value;
        }

        internal static void SetTmpCategory(object user, object value)
        {
            ((WXUser)user).Category = (string)value;
        }

        internal static void SetTmpShowName(object user, object value)
        {
            ((WXUser)user).ShowName = (string)value;
        }

        /// <summary>
        /// Chat-family setters. Each writes one WXUser property, just as its SetTmp twin does.
        /// </summary>
        internal static void SetChatSessionID(object user, object value)
        {
            ((WXUser)user).SessionID = (string)value;
        }

        internal static void SetChatUin(object user, object value)
        {
            ((WXUser)user).Uin = (string)value;
        }

        internal static void SetChatUserName(object user, object value)
        {
            ((WXUser)user).UserName = (string)value;
        }

        internal static void SetChatNickName(object user, object value)
        {
            ((WXUser)user).NickName = (string)value;
        }

        internal static void SetChatDisplayName(object user, object value)
        {
            ((WXUser)user).DisplayName = (string)value;
        }

        internal static void SetChatAlias(object user, object value)
        {
            ((WXUser)user).Alias = (string)value;
        }

        internal static void SetChatRemarkName(object user, object value)
        {
            ((WXUser)user).RemarkName = (string)value;
        }

        internal static void SetChatRemark(object user, object value)
        {
            ((WXUser)user).Remark = (string)value;
        }

        internal static void SetChatSex(object user, object value)
        {
            ((WXUser)user).Sex = (string)value;
        }

        internal static void SetChatSignature(object user, object value)
        {
            ((WXUser)user).Signature = (string)value;
        }

        internal static void SetChatCity(object user, object value)
        {
            ((WXUser)user).City = (string)value;
        }

        internal static void SetChatProvince(object user, object value)
        {
            ((WXUser)user).Province = (string)value;
        }

        internal static void SetChatPYQuanPin(object user, object value)
        {
            ((WXUser)user).PYQuanPin = (string)value;
        }

        internal static void SetChatRemarkPYQuanPin(object user, object value)
        {
            ((WXUser)user).RemarkPYQuanPin = (string)value;
        }

        internal static void SetChatIcon(object user, object value)
        {
            ((WXUser)user).Icon = (string)value;
        }

        internal static void SetChatUserTag(object user, int value)
        {
            ((WXUser)user).UserTag = value;
        }

        internal static void SetChatSeq(object user, long value)
        {
            ((WXUser)user).Seq = value;
        }

        internal static void SetChatDelflag(object user, int value)
        {
            ((WXUser)user).delflag = value;
        }

        internal static void SetChatCategory(object user, object value)
        {
            ((WXUser)user).Category = (string)value;
        }

        internal static void SetChatShowName(object user, object value)
        {
            ((WXUser)user).ShowName = (string)value;
        }

        /// <summary>
        /// Forwards to GlobalHelper.GetMsgText with the length limit and default text. msg must be
        /// a WXMsg and defaultText a string or null.
        /// </summary>
        internal static object GetMsgText(object msg, int maxlength, object defaultText)
        {
            return GlobalHelper.GetMsgText((WXMsg)msg, maxlength, (string)defaultText);
        }

        /// <summary>
        /// Converts markup to plain text through StringHelper.HtmlToTxt.
        /// </summary>
        internal static object HtmlToTxt(object html)
        {
            return StringHelper.HtmlToTxt((string)html);
        }

        /// <summary>
        /// LastMsgTxt is set only by this family.
        /// </summary>
        internal static void SetChatLastMsgTxt(object user, object value)
        {
            ((WXUser)user).LastMsgTxt = (string)value;
        }

        /// <summary>
        /// Converts the DateTime to a long through CheckData.ConvertToJSMilliseconds.
        /// </summary>
        internal static long ToJSMilliseconds(DateTime time)
        {
            return CheckData.ConvertToJSMilliseconds(time);
        }
    }
}
