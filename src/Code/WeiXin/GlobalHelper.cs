/*
 * Turns chat messages into short display text and keeps lazily loaded emoticon lookup tables and
 * image caches shared across the program. `LoadGlobalImages` fills the emoji tables in the
 * background by calling `LoadFaceRecource`. `EmojiFormatTxt`, and through it `GetMsgText`, then
 * reads the bracketed-name-to-character table that this builds. The `GetMsgText` and
 * `GetMsgContent` overloads map a numeric message type to either the message text or a fixed
 * bracketed label. `DownLoadPic` fetches an image into the local cache folder on first use and
 * returns the path of a JPEG copy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using WCClient.Code.WeiXin.Models;
using System.Drawing;
using System.Drawing.Imaging;

using WCClient.Code.Common;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Windows.Forms;

namespace WCClient.Code.WeiXin
{
    /// <summary>
    /// Every member is static, so the caches and tables below are process-wide and shared by all
    /// callers.
    /// </summary>
    public class GlobalHelper
    {
        public static string tmpimage_base64 = "", map_base64 = "", voice_self_base64 = "", voice_guest_base64 = "", wxfolder_base64 = "", videoplay_base64 = "", imgtxt_base64 = "", nomsg_base64 = "", sendfail_base64 = "";

        /// <summary>
        /// Hashtable.Synchronized wraps the table so that writes from several threads are
        /// serialized through its lock.
        /// </summary>
        public static Hashtable HeadImages = Hashtable.Synchronized(new Hashtable());//头像缓存
        public static Hashtable MsgImages = Hashtable.Synchronized(new Hashtable());//消息的图片缓冲
        #region 加载表情
        /// <summary>
        /// Backing table for QQFaceMap. It stays null until that property is first read.
        /// </summary>
        private static Hashtable hash;
        private static readonly string qqFaceJsonPath = @"QQFace/qface.json";//QQ表情json格式
        private static readonly string emotionJsonPath = @"Emoji/emotion.json";//emoji格式

        /// <summary>
        /// Both tables are keyed by "[name]". _emojiHash holds a running index and _QQEmojiHash
        /// holds the replacement text. They are always created together.
        /// </summary>
        private static Hashtable _emojiHash;
        private static Hashtable _QQEmojiHash;

        private static string _FaceHtmlString = String.Empty;
        public static Hashtable QQFaceImages = Hashtable.Synchronized(new Hashtable());//表情图
        /// <summary>
        /// 载入聊天表情
        /// </summary>
        public static void LoadGlobalImages()
        {
            // The delegate's BeginInvoke runs the load on another thread and this method returns
            // at once. Callers can therefore reach EmojiFormatTxt before the tables are filled.
            // Any load failure is logged here rather than thrown.
            Action action = new Action(() =>
            {
                try
                {
                    LoadFaceRecource();
                }
                catch (Exception ex)
                {
                    LogHelper.Log("缓存表情错误：" + ex.ToString());
                }
            });
            action.BeginInvoke(null, null);
        }

        /// <summary>
        /// For text messages, the text is cut to maxlength characters plus "...". For example,
        /// maxlength 5 with "hello world" gives "hello...". Any exception, such as a null
        /// RecommendInfo on types 37 or 42, is logged and leaves the result as "".
        /// </summary>
        public static string GetMsgText(WXMsg msg, int maxlength,string self)
        {
            string result = "";
            try
            {
                string content = msg.Content;
                if (msg.Type == 1)
                {
                    if (msg.SubMsgType == 48)
                    {
                        // Only when splitting on the "x?x=x" marker yields more than one non-empty
                        // piece is the text reduced to the first piece; otherwise the content is
                        // kept whole.
                        string[] strlist = content.Split(new string[] { "x?x=x" }, StringSplitOptions.RemoveEmptyEntries);
                        if (strlist.Length > 1)
                        {
                            content = strlist[0];
                        }
                    }
                    else
                    {
                        // Emoji names are converted first, so the length check below counts the
                        // converted text. The regex then strips each opening <a ...> tag up to its
                        // first '>', while the link text stays.
                        content = EmojiFormatTxt(content);
                        content = Regex.Replace(content, "<a.*?>", "", RegexOptions.IgnoreCase);
                    }

                    if (content.Length > maxlength)
                    {
                        result = content.Substring(0, maxlength) + "...";
                    }
                    else
                    {
                        result = content;
                    }
                }
                else if (msg.Type == 3)
                {
                    result = "[图片]";
                }
                else if (msg.Type == 34)
                {
                    result = "[录音]";
                }
                else if (msg.Type == 37)
                {
                    result = string.Format("新朋友请求{0}", CheckData.HtmlToText(msg.RecommendInfo.NickName));
                }
                else if (msg.Type == 42)
                {
                    // The name card wording depends on whether the card was sent to the current
                    // user: an ordinal match of self against ToUserName gives "[名片]name", and
                    // anything else gives "name的名片".
                    if (string.Compare(self, msg.ToUserName) == 0)
                    {
                        result = string.Format("[名片]{0}", CheckData.HtmlToText(msg.RecommendInfo.NickName));
                    }
                    else
                    {
                        result = string.Format("{0}的名片", CheckData.HtmlToText(msg.RecommendInfo.NickName));
                    }
                }
                else if (msg.Type == 47)
                {
                    result = "[动画表情]";
                }
                else if (msg.Type == 49 && msg.AppMsgType == 6)
                {
                    result = "[文件]" + msg.FileName;
                }
                else if (msg.Type == 49 && msg.AppMsgType == 5)
                {
                    result = "[图文消息]" + msg.FileName;
                }
                else if (msg.Type == 49 && msg.AppMsgType == 2000)
                {
                    result = "[转账消息]";
                }
                else if (msg.Type == 62 || msg.Type == 43)
                {
                    result = "[视频]";
                }
                else if (msg.Type == 53)
                {
                    content = "群通知";
                    if (content.Length > maxlength)
                    {
                        result = content.Substring(0, maxlength) + "...";
                    }
                    else
                    {
                        result = content;
                    }
                }
                else if (msg.Type == 10000 || msg.Type == 10002)
                {
                    // System notices ignore maxlength and are always cut at 8 characters. For
                    // example, a 12-character notice becomes its first 8 characters plus "...".
                    content = Regex.Replace(content, "<a.*?>", "", RegexOptions.IgnoreCase);
                    if (content.Length > 8)
                    {
                        result = content.Substring(0, 8) + "...";
                    }
                    else
                    {
                        result = content;
                    }
                }
                else
                {
                    result = "[暂不支持的消息]";
                }
            }
            catch (Exception e)
            {

                LogHelper.Log("消息文本提取错误：" + e.ToString());
            }
            return result;
        }

        /// <summary>
        /// A simpler variant for contact-list items. Every type 49 message is labelled "[文件]", and
        /// text is returned untruncated and without emoji conversion. Exceptions are logged and
        /// give "".
        /// </summary>
        public static string GetMsgContent(MsgItem msg)
        {
            try
            {
                string result = string.Empty;
                if (msg.Type == 1)
                {
                    result = msg.Content;
                }
                else if (msg.Type == 3)
                {
                    result = "[图片]";
                }
                else if (msg.Type == 34)
                {
                    result = "[录音]";
                }
                else if (msg.Type == 47)
                {
                    result = "[动画表情]";
                }
                else if (msg.Type == 49)
                {
                    result = "[文件]";
                }
                else if (msg.Type == 62 || msg.Type == 43)
                {
                    result = "[视频]";
                }
                else if (msg.Type == 53)
                {
                    result = "群通知";
                }
                else if (msg.Type == 10000 || msg.Type == 10002)
                {
                    result = System.Text.RegularExpressions.Regex.Replace(msg.Content, @"<a.*?>", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                else
                {
                    result = "[暂不支持的消息]";
                }

                return result;
            }
            catch (Exception e)
            {
                LogHelper.Log("联系人列表消息文本提取错误：" + e.ToString());
                return "";
            }
        }

        /// <summary>
        /// Differs from the MsgItem overload in three ways: anchor tags are stripped from text
        /// messages, the image-text label is distinguished, and the final string goes through
        /// CheckData.HtmlToText.
        /// </summary>
        public static string  GetMsgContent(WXMsg msg)
        {
            try
            {
                string result = string.Empty;
                if (msg.Type == 1)
                {
                    result = msg.Content;
                    result = System.Text.RegularExpressions.Regex.Replace(result, @"<a.*?>", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                else if (msg.Type == 3)
                {
                    result = "[图片]";
                }
                else if(msg.Type==34)
                {
                    result = "[录音]";
                }
                else if(msg.Type==47)
                {
                    result = "[动画表情]";
                }
                else if (msg.Type == 49 && msg.AppMsgType == 5)
                {
                    result = "[图文消息]";
                }
                else if (msg.Type == 49)
                {
                    result = "[文件]";
                }
                else if(msg.Type==62||msg.Type==43)
                {
                    result = "[视频]";
                }
                else if (msg.Type == 53)
                {
                    result = "群通知";
                }
                else if(msg.Type==10000||msg.Type==10002)
                {
                    result = System.Text.RegularExpressions.Regex.Replace(msg.Content, @"<a.*?>", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                else
                {
                    result = "[暂不支持的消息]";
                }

                return CheckData.HtmlToText(result);
            }
            catch (Exception e)
            {

                LogHelper.Log("联系人列表消息文本提取错误：" + e.ToString());
                return "";
            }
        }

        /// <summary>
        /// The page is cached only once it reads back non-empty. A failed or empty read is logged
        /// and retried on the next access.
        /// </summary>
        public static string FaceHtml
        {
            get
            {
                if(string.IsNullOrEmpty(_FaceHtmlString))
                {
                    try
                    {
                        // The startup folder's directory separators are replaced with '/' before
                        // the fixed relative path is appended.
                        string path = Application.StartupPath.Replace(System.IO.Path.DirectorySeparatorChar.ToString(), "/");
                        path = path + "/Resources/qface.html";
                        using(StreamReader sr = new StreamReader(path))
                        {
                            _FaceHtmlString = sr.ReadToEnd();
                            sr.Close();
                        }
                    }
                    catch(Exception e)
                    {
                        LogHelper.Log("表情读取错误：" + e.ToString());
                    }
                }

                return _FaceHtmlString;
            }
        }

        /// <summary>
        /// Built once from the QQ face JSON, mapping "[propertyName]" to the property value as a
        /// string. The table is assigned before the file is read, so after a failed read later
        /// calls get the same empty table without retrying. The file path is relative, so it
        /// resolves against the current directory.
        /// </summary>
        public static Hashtable QQFaceMap
        {
            get
            {
                if(hash == null)
                {
                    hash = new Hashtable();
                    try
                    {
                        JObject json = JsonConvert.DeserializeObject(File.ReadAllText(qqFaceJsonPath)) as JObject;
                        if(json != null)
                        {
                            IEnumerable<JProperty> properties = json.Properties();
                            foreach(JProperty p in properties)
                            {
                                // When a property name repeats, the first value wins and later
                                // ones are skipped.
                                if(!hash.Contains("[" + p.Name + "]"))
                                {
                                    hash.Add("[" + p.Name + "]", p.Value.ToString());
                                }
                            }
                        }
                    }
                    catch(Exception e)
                    {
                        LogHelper.Log("表情处理错误：" + e.ToString());
                    }
                }
                return hash;
            }
        }

        /// <summary>
        /// If read before LoadFaceRecource has run, this creates both tables empty.
        /// LoadFaceRecource then sees a non-null _emojiHash and loads nothing, so the load must
        /// happen first.
        /// </summary>
        public static Hashtable EmojiFaceMap
        {
            get
            {
                if(_emojiHash == null)
                {
                    _emojiHash = new Hashtable();
                    _QQEmojiHash = new Hashtable();
                }
                return _emojiHash;
            }
        }

        /// <summary>
        /// Loads only while _emojiHash is null, so repeat calls do nothing. The keys are "[" +
        /// property value + "]"; _emojiHash stores a running index and _QQEmojiHash stores the
        /// property name.
        /// </summary>
        public static void LoadFaceRecource()
        {
            try
            {
                if(_emojiHash == null)
                {
                    _emojiHash = new Hashtable();
                    _QQEmojiHash = new Hashtable();
                   
                    JObject json = JsonConvert.DeserializeObject(File.ReadAllText(emotionJsonPath)) as JObject;
                    if(json != null)
                    {
                        IEnumerable<JProperty> properties = json.Properties();
                        // The index i advances only for new keys, so it stays dense. For values
                        // "a", "a", "b", the key "[a]" maps to 0 (with the first property's name)
                        // and "[b]" maps to 1.
                        int i = 0;
                        foreach(JProperty p in properties)
                        {
                            if(!_emojiHash.Contains("[" + p.Value?.ToString() + "]"))
                            {
                                _emojiHash.Add("[" + p.Value?.ToString() + "]", i);
                                _QQEmojiHash.Add("[" + p.Value?.ToString() + "]", p.Name.ToString());
                                i++;
                            }
                        }
                    }
                }

            }
            catch(Exception e)
            {
                LogHelper.Log("表情读取错误：" + e.ToString());
            }
        }

        /// <summary>
        /// Returns "" for null or empty input. Otherwise the text is passed to ConvertEmojiDecode
        /// and then EmojiFormat.
        /// </summary>
        public static string EmoticonFormat(string txt)
        {
            var result = "";
            if(string.IsNullOrEmpty(txt)) return result;

            txt = ConvertEmojiDecode(txt);
            if(string.IsNullOrEmpty(txt)) return string.Empty;

            result = EmojiFormat(txt);

            return result;
        }
        private static string ConvertEmojiDecode(object input)
        {
            try
            {
                return (string)input;
            }
            catch(Exception e)
            {
                LogHelper.Log("转换emojidcode错误：" + e.ToString());
                return (string)input;
            }
        }
        public static string EmojiFormat(string txt)
        {
            try
            {
                string regText = @"[\[][^\[|\]][0-9a-zA-Z\u4e00-\u9fa5]*[\]]?";
                Regex r_qq = new Regex(regText);

                return txt;

            }
            catch(Exception e)
            {
                LogHelper.Log("emoji格式错误：" + e.ToString());
                return txt;
            }
        }

        /// <summary>
        /// Each matched token that is a key in _QQEmojiHash has all of its occurrences replaced
        /// with the stored value. Unknown tokens are left as they are. If text contains a match
        /// before the tables exist, the lookup on the null _QQEmojiHash throws and the text is
        /// returned unconverted after logging.
        /// </summary>
        public static string EmojiFormatTxt(string txt)
        {
            try
            {
                //遍历emoji的转换，用于将[微笑]这个标识用微信的Emoji表情文字表示
                string regText = @"[\[][^\[|\]][0-9a-zA-Z\u4e00-\u9fa5]*[\]]?";//正则匹配，[开头，]结束，但不是[开头[结尾的情况 写成这样是为了兼容 [困]]
                // The pattern matches '[' followed by one character other than '[', '|' or ']',
                // then letters, digits or CJK characters, then an optional ']'. For example,
                // "[困]]" yields "[困]".
                Regex r = new Regex(regText);
                MatchCollection matchArray = r.Matches(txt);
                foreach(Match matchItem in matchArray)
                {
                    string currenttxt = matchItem.Value;
                    bool hasimage = _QQEmojiHash.Contains(currenttxt);
                    if(hasimage)
                    {
                        txt = txt.Replace(currenttxt, _QQEmojiHash[currenttxt].ToString());
                    }
                }
                return txt;
            }
            catch(Exception e)
            {
                LogHelper.Log("表情格式化错误：" + e.ToString());

                return txt;
            }
        }
        #endregion
        /// <summary>
        /// The list starts with "未分组" and "通讯录", then adds each category not already present, then
        /// appends "微信群" if it is missing. For example, categories A, 通讯录, A give 未分组, 通讯录, A, 微信群.
        /// GetCategoryList must not return null, because nothing here catches that.
        /// </summary>
        public static List<string> GetAllGroups()
        {
            List<string> results = new List<string>();
            List<string> groups = WeiXinApp.GetCategoryList();
            results.Add("未分组");
            results.Add("通讯录");
            foreach(string g in groups)
            {
                if(!results.Contains(g))
                {
                    results.Add(g);
                }
            }
            if (!results.Contains("微信群"))
                results.Add("微信群");

            return results;
        }

        /// <summary>
        /// 下载头像、表情图、会话图、群头像
        /// </summary>
        /// <returns></returns>
        public static string DownLoadPic(string filename)
        {
            FileInfo info;

            // Creates the cache folder on demand, so the first download also works on a fresh
            // install.
            var dir = Config.CacheImageDir;

            if(!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }

            var fi = Path.Combine(dir, filename);

            if(!File.Exists(fi))
            {
                // The download happens only when the file is not already cached. The URL is the
                // server address, then "/wc/upload/", the site ID and the file name. A failed
                // download is logged and returns an empty string instead of a path.
                string remoteurl = WeiXinApp.ServerURL + "/wc/upload/" + WeiXinApp.SiteID + "/" + filename;
                if(!DownLoadFile.DownloadFile(fi, remoteurl))
                {
                    LogHelper.Log("图片下载失败");
                    return string.Empty;
                }
            }

            info = new FileInfo(fi);
            // Files not already ending in ".asp" (ignoring case) are converted to JPEG and written
            // next to the original with that extension. For example, "a.png" gives the path
            // "a.asp". The conversion runs even when that file already exists; only the save is
            // skipped. The returned path is the converted copy.
            if(string.Compare(info.Extension, ".asp", true) != 0)
            {
                Image jpgimg = CImageLibrary.ToJPG(fi);
                fi = Path.ChangeExtension(info.FullName, ".asp");
                if(!File.Exists(fi))
                {
                    jpgimg.Save(fi, ImageFormat.Jpeg);
                }
            }

            return fi;
        }
    }
}
