/*
 * Sends an image or voice file picked on the page to a contact in a chat. SendSelectedFile checks
 * the content type and file name, puts the file in the image or voice cache directory, and uses
 * IsInsideFolder to make sure the path stays there. It downloads the file if it is missing and
 * checks its size, stopping at the first failed check. The send itself is queued with BeginInvoke,
 * which looks up the chat context and the contact before handing the file to WeiXinApp.
 */
using System;
using System.IO;
using System.Web;
using System.Windows.Forms;
using Chromium;
using Chromium.WebBrowser;
using Net.HtmlUI;
using WCClient.Code.Common;
using WCClient.Code.Models;
using WCClient.Code.WeiXin;
using WCClient.Code.WeiXin.Models;
using WCClient.Code.WeiXin.Services;
using WCClient.Properties;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
namespace WCClient.Code.JSObjects
{
    /// <summary>
    /// 主对话对象
    /// </summary>
    public partial class JsMainDialogueObject : JSObject
    {
        /// <summary>
        /// 失败时通知页面
        /// </summary>
        /// <param name="success">是否成功</param>
        private void ShowUserInfo(bool success)
        {
            // Nothing happens on success; on failure the page's SetUserInfo script runs with the
            // string returned by the call.
            if (!success)
            {
                this.lHnmHrYmPZk.Chromium.ExecuteJavascript("SetUserInfo('" + LN8K0GDVoautjanoaK.ut9Du2WVWKguLglrjN.HoM6G6wN0S() + "');");
            }
        }
        /// <summary>
        /// 发送选中的文件
        /// </summary>
        /// <param name="data">页面传入的数据</param>
        private void SendSelectedFile(JObject data)
        {
            try
            {
                var selected = data[""].ToString();
                var kind = (EnumSelectedKind)CheckData.Check_Int(data[""]);
                var url = string.Empty;
                var file = string.Empty;
                var contenttype = 0;

                // Only the wchat kind is validated here; other kinds go straight to the send with
                // an empty file path and content type 0.
                if (kind == EnumSelectedKind.wchat)
                {
                    contenttype = CheckData.Check_Int(data[""]);
                    var filename = CheckData.Check_String(data[""]);

                    // Type 1 is the image cache and 4 the voice cache, as the branches below show;
                    // any other type, or an empty name, returns without telling the page.
                    if ((contenttype != 1 && contenttype != 4) || string.IsNullOrEmpty(filename))
                        return;

                    url = Config.UploadURL + filename;
                    file = string.Empty;
                    if (contenttype == 1)
                        file = Path.Combine(Config.CacheImageDir, filename);
                    else
                        file = Path.Combine(Config.CacheVoiceDir, filename);

                    // The combined path can escape the cache directory if the name is rooted or
                    // contains "..", so it is checked before any download or read.
                    if (!IsInsideFolder(contenttype == 1 ? Config.CacheImageDir : Config.CacheVoiceDir, file))
                        return;

                    if (!File.Exists(file))
                    {
                        if (!DownLoadFile.DownloadFile(file, url))
                        {
                            this.lHnmHrYmPZk.BeginInvoke(new Action(this.ubjmHCtEndc));
                            return;
                        }
                    }

                    var info = new FileInfo(file);
                    if (contenttype == 1)
                    {
                        // The limits are strict: a file exactly Pic_Size_Max bytes long passes.
                        if (info.Length > Config.Pic_Size_Max)
                        {
                            this.lHnmHrYmPZk.BeginInvoke(new Action(this.o8fmH1cqKGT));
                            return;
                        }
                    }
                    else if (info.Length > Config.Voice_Size_Max)
                    {
                        this.lHnmHrYmPZk.BeginInvoke(new Action(this.QqmmHpHHgh7));
                        return;
                    }
                }

                // Exceptions thrown inside this queued action are not caught by the surrounding
                // try, which covers only the queuing.
                this.lHnmHrYmPZk.BeginInvoke(new Action(() =>
                {
                    // The selection is "openid|userName", so "abc|bob" gives openid "abc" and
                    // userName "bob".
                    var items = selected.Split(new char[] { '|' });
                    var openid = items[0];
                    var userName = items[1];
                    var context = GlobalContext.GetChatContext(openid);

                    if (context == null) return;

                    if (context.Status == ChatStatus.offline)
                    {
                        this.lHnmHrYmPZk.ExecuteJavascript("SetUserInfo('" + dPLra1TnifENTVx3da.HEshcCKRJchEuMRVOB.eGW3UJRBwb() + "');");
                        return;
                    }

                    var visitor = context.GetContactInAll(userName) as WXUser;
                    if (visitor == null) return;

                    // Images are sent with an empty last argument, and voice with a value returned
                    // by the call.
                    if (contenttype == 1)
                        ((WeiXinApp)WeiXinApp.Instance).SendFileToWXUser(file, visitor, context.me, "");
                    else
                        ((WeiXinApp)WeiXinApp.Instance).SendFileToWXUser(file, visitor, context.me, dPLra1TnifENTVx3da.HEshcCKRJchEuMRVOB.DpU3TSIU5x());
                }));
            }
            catch (Exception ex)
            {
                // Errors are logged, not rethrown, so the page gets no reply.
                LogHelper.Log("" + ex.ToString());
            }
        }

        private static bool IsInsideFolder(string folder, string path)
        {
            // The trailing separator stops "C:\cache" from matching "C:\cache2\a.jpg", and an
            // empty folder means the current directory.
            var baseDir = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            var fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase);
        }
    }
}
