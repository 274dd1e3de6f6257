/*
 * Adds to ChatContext a set of static pass-through helpers that take and return plain object
 * values. Each casts its arguments to a chat message, user, recommendation, stored item, HTTP
 * helper, list or dictionary type, then forwards to one property, method or library call. The
 * helpers hold no state of their own; apart from the setters, which change the object passed in,
 * the result depends only on the arguments, and on Config for the cache-directory getter. Each is
 * marked NoInlining, so every use stays a real method call and is not folded into its caller. An
 * argument of the wrong type fails at its cast with InvalidCastException, and a null message, user
 * or helper object fails as soon as its member is reached.
 */
using ICSharpCode.SharpZipLib.Zip;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security;
using System.Security.Permissions;
using WCClient.Code.Common;
using WCClient.Code.WeiXin;
using WCClient.Code.WeiXin.Models;
using WCClient.Code.WeiXin.Services;

namespace WCClient.Code.WeiXin.Services
{
    public partial class ChatContext
    {
        /// <summary>
        /// The value arrives as a long and is stored unchanged, with no cast, unlike the string
        /// setters below.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetPlayLength(object msg,long value)
        {
            ((WXMsg) msg).PlayLength = value;
        }
        
        /// <summary>
        /// The (string) cast passes a null value through as a null file name, but any non-string
        /// object throws InvalidCastException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetFileName(object msg,object value)
        {
            ((WXMsg) msg).FileName = (string) value;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetFileSize(object msg,object value)
        {
            ((WXMsg) msg).FileSize = (string) value;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetMediaId(object msg,object value)
        {
            ((WXMsg) msg).MediaId = (string) value;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetAppMsgType(object msg,int value)
        {
            ((WXMsg) msg).AppMsgType = value;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetUrl(object msg,object value)
        {
            ((WXMsg) msg).Url = (string) value;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetSubMsgType(object msg,int value)
        {
            ((WXMsg) msg).SubMsgType = value;
        }
        
        /// <summary>
        /// Getters typed int or long return plain values, while getters typed object return
        /// references that the caller must cast back to string or to the model type.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetMsgType(object msg)
        {
            return ((WXMsg) msg).Type;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetRecommendUserName(object recommend)
        {
            return ((RecommendMsg) recommend).UserName;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetRecommendTicket(object recommend)
        {
            return ((RecommendMsg) recommend).Ticket;
        }
        
        /// <summary>
        /// The userName and ticket parameters are strings, matching what GetRecommendUserName and
        /// GetRecommendTicket read from a RecommendMsg, and the bool comes straight from
        /// ChatService.WxVerifyUser.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool CallWxVerifyUser(object service,object userName,object ticket)
        {
            return ((ChatService) service).WxVerifyUser((string) userName,(string) ticket);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetStatusNotifyCode(object msg)
        {
            return ((WXMsg) msg).StatusNotifyCode;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetStatusNotifyUserName(object msg)
        {
            return ((WXMsg) msg).StatusNotifyUserName;
        }
        
        /// <summary>
        /// With separators ',' and RemoveEmptyEntries, "a,,b" gives ["a","b"]; with None it gives
        /// ["a","","b"]. The result is a string[] returned as object.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object SplitString(object text,object separators,StringSplitOptions options)
        {
            return ((string) text).Split((char[]) separators,options);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool CallIsNormalUser(object userName)
        {
            return WeiXinApp.IsNormalUser((string) userName);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetFromUserName(object msg)
        {
            return ((WXMsg) msg).FromUserName;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetToUserName(object msg)
        {
            return ((WXMsg) msg).ToUserName;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void CallSendMsg(object user,object msg,bool showOnly)
        {
            ((WXUser) user).SendMsg((WXMsg) msg,showOnly);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void CallReceiveMsg(object user,object msg)
        {
            ((WXUser) user).ReceiveMsg((WXMsg) msg);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetRecommendInfo(object msg)
        {
            return ((WXMsg) msg).RecommendInfo;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool CallIsGroupChat(object userName)
        {
            return IsGroupChat((string) userName);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static long GetUserSeq(object user)
        {
            return ((WXUser) user).Seq;
        }
        
        /// <summary>
        /// Arguments are forwarded in the same order. The long seq has the same type as the value
        /// GetUserSeq returns.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object CallGetUserItemByNickNameSeq(object first,object second,long seq,object third)
        {
            return LocalDataManage.GetUserItemByNickNameSeq((string) first,(string) second,seq,(string) third);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object CallGetUserItemByNickName(object first,object second,object third)
        {
            return LocalDataManage.GetUserItemByNickName((string) first,(string) second,(string) third);
        }
        
        /// <summary>
        /// Pairs with SetUserRemark, which accepts the remark as a string, so a stored item's
        /// remark can be copied onto a WXUser. GetItemTags and SetUserTags work the same way for
        /// tags.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetItemRemark(object item)
        {
            return ((UserItem) item).Remark;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetUserRemark(object user,object value)
        {
            ((WXUser) user).Remark = (string) value;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetItemTags(object item)
        {
            return ((UserItem) item).Tags;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetUserTags(object user,object value)
        {
            ((WXUser) user).Tags = (string) value;
        }
        
        /// <summary>
        /// Category has a getter here and GetUserCategory on the user side, but no setter in this
        /// class.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetItemCategory(object item)
        {
            return ((UserItem) item).Category;
        }

        /// <summary>
        /// Invoking the delegate runs every subscriber in its invocation list in order, and a null
        /// handler throws NullReferenceException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void InvokeSyncHandler(object handler,object userName,object msg)
        {
            ((WXSyncEventHandler) handler).Invoke((string) userName,(WXMsg) msg);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetCacheImageDir()
        {
            return Config.CacheImageDir;
        }
        
        /// <summary>
        /// Directory.Exists returns false for a null or malformed path rather than throwing.
        /// File.Exists below behaves the same way.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool DirectoryExists(object path)
        {
            return Directory.Exists((string) path);
        }
        
        /// <summary>
        /// CreateDirectory also creates any missing parent folders and does nothing if the folder
        /// already exists. Its DirectoryInfo comes back as object.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object CreateDirectoryAt(object path)
        {
            return Directory.CreateDirectory((string) path);
        }
        
        /// <summary>
        /// If second is a rooted path, first is dropped. For example, ("cache","a.jpg") gives
        /// "cache\a.jpg" on Windows.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object CombinePath(object first,object second)
        {
            return Path.Combine((string) first,(string) second);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool FileExists(object path)
        {
            return File.Exists((string) path);
        }

        /// <summary>
        /// Forwards the message id string and the slave flag unchanged, and returns whatever
        /// GetMsgImg produces as object.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object CallGetMsgImg(object service,object msgId,bool slave)
        {
            return ((ChatService) service).GetMsgImg((string) msgId,slave);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetJpegFormat()
        {
            return ImageFormat.Jpeg;
        }
        
        /// <summary>
        /// The format argument must be an ImageFormat, such as the one GetJpegFormat returns; a
        /// path that cannot be written makes Image.Save throw.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SaveImage(object image,object path,object format)
        {
            ((Image) image).Save((string) path,(ImageFormat) format);
        }
        
        /// <summary>
        /// Uses the string[] overload of Path.Combine; a null element throws ArgumentNullException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object CombinePaths(object paths)
        {
            return Path.Combine((string[]) paths);
        }
        
        /// <summary>
        /// The two-argument File.Copy never overwrites, so an existing destination throws
        /// IOException; FileExists can test that first.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void CopyFile(object source,object destination)
        {
            File.Copy((string) source,(string) destination);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void HttpAddPostKey(object http,object key,object value)
        {
            ((HttpHelper) http).AddPostKey((string) key,(string) value);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object HttpGetUrl(object http,object url)
        {
            return ((HttpHelper) http).GetUrl((string) url);
        }
        
        /// <summary>
        /// Reads only the Error flag. GetHttpErrorMsg returns the ErrorMsg text from the same
        /// HttpHelper as object.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool GetHttpError(object http)
        {
            return ((HttpHelper) http).Error;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetHttpErrorMsg(object http)
        {
            return ((HttpHelper) http).ErrorMsg;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object CallGetGroupContact(object service,object userNames)
        {
            return ((ChatService) service).GetGroupContact((string[]) userNames);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool CallIsRoomContact(object userName)
        {
            return WeiXinApp.isRoomContact((string) userName);
        }
        
        /// <summary>
        /// For list ["a","b","c","d"] with index 1, arrayIndex 0 and count 2, the array receives
        /// ["b","c"]. The array must already have room for count items from arrayIndex.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void CopyListRange(object list,int index,object array,int arrayIndex,int count)
        {
            ((List<string>) list).CopyTo(index,(string[]) array,arrayIndex,count);
        }
        
        /// <summary>
        /// Given the same index and count as CopyListRange, this removes exactly the copied slice.
        /// A range past the end of the list throws ArgumentException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void RemoveListRange(object list,int index,int count)
        {
            ((List<string>) list).RemoveRange(index,count);
        }
        
        /// <summary>
        /// ToArray builds a new array, so calling ClearList afterwards does not empty the returned
        /// array.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ListToArray(object list)
        {
            return ((List<string>) list).ToArray();
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ClearList(object list)
        {
            ((List<string>) list).Clear();
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetHeadImgUrl(object user)
        {
            return ((WXUser) user).HeadImgUrl;
        }
        
        /// <summary>
        /// With trimChars ['/'], "path//" becomes "path". An empty or null char array trims
        /// trailing white space instead.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object TrimEndChars(object text,object trimChars)
        {
            return ((string) text).TrimEnd((char[]) trimChars);
        }
        
        /// <summary>
        /// The cast needs a Dictionary&lt;string,WXUser&gt;; a dictionary with any other value type
        /// fails, which is why GetItemCount casts to the UserItem version separately.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetUserCount(object users)
        {
            return ((Dictionary<string,WXUser>) users).Count;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetItemCount(object items)
        {
            return ((Dictionary<string,UserItem>) items).Count;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetUinUserNameSeq(object user)
        {
            return ((WXUser) user).UinUserNameSeq;
        }
        
        /// <summary>
        /// Both id accessors use int, so a stored item's id can be placed on a WXUser through
        /// SetUserId with no conversion.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetItemId(object item)
        {
            return ((UserItem) item).id;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetUserId(object user,int value)
        {
            ((WXUser) user).id = value;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetUserCategory(object user)
        {
            return ((WXUser) user).Category;
        }

        /// <summary>
        /// Returns UinUserName as object. GetUinUserNameSeq reads the separate UinUserNameSeq
        /// property of the same user.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetUinUserName(object user)
        {
            return ((WXUser) user).UinUserName;
        }
    }
}
