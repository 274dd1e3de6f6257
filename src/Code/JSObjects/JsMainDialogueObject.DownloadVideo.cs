/*
 * Fetches a chat message's video or other media into the local video cache when the page asks,
 * then reports back to the page through a JavaScript callback. Type 5 is downloaded through the
 * ChatService found for the sender, and any other type from the URL in m_oSavePicInfo. Both paths
 * build the cache file name from msgid plus m_nsExtendInfo. Both reject names that resolve outside
 * the cache directory. A file already on disk counts as success without downloading again.
 */
using Chromium.WebBrowser;
using Newtonsoft.Json.Linq;
using System;
using WCClient.Code.Common;
using WCClient.Code.WeiXin.Services;
using Newtonsoft.Json;
using System.Windows.Forms;

namespace WCClient.Code.JSObjects
{
    public partial class JsMainDialogueObject : JSObject    
    {
        /// 点击下载视频处理函数
        public void onClickDownLoadVideo(object data)
        {
            // Early returns and exceptions end the call without sending any callback to the page.
            try
            {               
                JObject json = (JObject)data;
                bool success = false;
                int type = CheckData.Check_Int(json["type"]);
                string msgid = string.Empty;
                string filename = string.Empty;
                bool isVideo = type == 5;
                if (isVideo)
                {
                    msgid = (string)CheckData.Check_String(json["msgid"]);
                    string fromUser = (string)CheckData.Check_String(json["m_nsFromUsr"]);
                    if (string.IsNullOrEmpty(msgid) || string.IsNullOrEmpty(fromUser))
                    {
                        return;
                    }

                    ChatService service = (ChatService)GlobalService.GetService(fromUser);
                    if (service == null)
                    {
                        return;
                    }

                    // The extension text is appended straight to msgid, e.g. "123" and ".mp4" give
                    // CacheVideoDir\123.mp4; both parts come from page data, hence the containment
                    // check next.
                    filename = System.IO.Path.Combine(Config.CacheVideoDir, msgid + (string)CheckData.Check_String(json["m_nsExtendInfo"]));
                    if (!IsInVideoCacheDir(filename))
                    {
                        return;
                    }
                    bool requestDownload = !System.IO.File.Exists(filename);
                    if (requestDownload)
                    {
                        success = service.DownLoadVideoFile(msgid, filename, 0);
                    }
                    else
                    {
                        success = true;
                    }
                }
                else
                {
                    msgid = (string)CheckData.Check_String(json["msgid"]);
                    string url = (string)CheckData.Check_String(json["m_oSavePicInfo"]);
                    filename = System.IO.Path.Combine(Config.CacheVideoDir, msgid + (string)CheckData.Check_String(json["m_nsExtendInfo"]));
                    if (!IsInVideoCacheDir(filename))
                    {
                        return;
                    }
                    bool requestDownload = !System.IO.File.Exists(filename);
                    if (requestDownload)
                    {
                        // A failed URL download logs and returns, so this path never sends the
                        // failure callback at 87.
                        if (!DownLoadFile.DownloadFile(filename, url))
                        {
                            LogHelper.Log("下载图片文件出错：");
                            return;
                        }
                    }

                    success = true;
                }

                // BeginInvoke queues the reply on the form's UI thread, and this method returns
                // without waiting for it.
                formiumWeb.BeginInvoke(new Action(() =>
                {
                    if (success)
                    {
                        // The page receives only the name relative to the cache directory, not the
                        // full path.
                        json.Add("filename", msgid + (string)CheckData.Check_String(json["m_nsExtendInfo"]));
                        string jsondata = JsonConvert.SerializeObject(json, Formatting.None);
                        formiumWeb.Chromium.Browser.GetFrame(CommFunc.MainFrameName).ExecuteJavaScript("onClickDownLoadVideo_call(" + jsondata + ")");
                    }
                    else
                    {
                        formiumWeb.ExecuteJavascript("onClickDownLoadVideo_call(" + TipText.GetDownloadFailed() + ")");
                    }
                }));
            }
            catch (Exception err)
            {
                LogHelper.Log("Error " + err.ToString());
            }
        }

        private static bool IsInVideoCacheDir(string path)
        {
            // An empty cache setting falls back to the current directory.
            string baseDir = string.IsNullOrEmpty(Config.CacheVideoDir) ? "." : Config.CacheVideoDir;
            // The trailing separator stops a sibling such as "Cache2" from matching the prefix
            // "Cache".
            string root = System.IO.Path.GetFullPath(baseDir).TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar;
            // GetFullPath resolves ".." segments, so a name like "..\x" lands outside root and
            // fails the prefix test.
            string full = System.IO.Path.GetFullPath(path);
            return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }
    }
}
