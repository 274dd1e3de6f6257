/*
 * Caches a message's video locally and reports back to the page. It builds a file name from msgid
 * and checks that the path stays inside the cache folder. It downloads only when the file is
 * absent, then on the UI thread calls v86 with either the data plus a relative video path or
 * JyQqUJhDJf's result.
 */
using Chromium.WebBrowser;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using WCClient.Code.Common;
using static GESjIr5o6jJo2nt7OB.b29hMshVVec180eFVq;
using Net.HtmlUI;

namespace WCClient.Code.JSObjects
{
    public partial class JsLeaveMessageObject : JSObject
    {
        public void exeLeaveMessage(JObject data)
        {
            try
            {
                bool success = false;
                string videopath = string.Empty;
                string msgid = string.Empty;
                //留言的消息包含视频，缓存到本地
                msgid = CheckData.Check_String(data["msgid"]);
                string videourl = CheckData.Check_String(data["videourl"]);
                // msgid comes from the page, so it may contain "..\" segments that resolve outside
                // the cache folder; the next check catches that.
                videopath = Path.Combine(Config.CacheVideoDir, msgid + "_BlockMsg.mp4");
                if (!IsInsideFolder(Config.CacheVideoDir, videopath))
                {
                    LogHelper.Log("下载视频失败");
                }
                else if (!File.Exists(videopath))
                {
                    bool down = DownLoadFile.DownloadFile(videopath, videourl);
                    if (!down)
                    {
                        LogHelper.Log("下载视频失败");
                    }
                    else
                    {
                        success = true;
                    }
                }
                else
                {
                    success = true;
                }
                // Runs on the form's UI thread; the lambda captures success and msgid.
                HostForm.BeginInvoke(new Action(() =>
                {
                    if (success)
                    {
                        // Adds a path relative to the page, not the full disk path.
                        data.Add("videopath", "video/" + msgid + "_BlockMsg.mp4");
                        HostForm.Chromium.ExecuteJavascript("v86(" + JsonConvert.SerializeObject(data, Formatting.None) + ")");
                    }
                    else
                    {
                        HostForm.Chromium.ExecuteJavascript("v86(" + JyQqUJhDJf() + ")");
                    }
                }));
            }
            catch (Exception ex)
            {
                // An exception here ends the call without ever invoking v86.
                LogHelper.Log(string.Concat("错误信息：", ex.ToString()));
            }
        }

        private static bool IsInsideFolder(string folder, string path)
        {
            string baseFull = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
            // The trailing separator stops "C:\cache2\a.mp4" from passing as inside "C:\cache".
            if (!baseFull.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                baseFull += Path.DirectorySeparatorChar;
            }
            // "C:\cache\..\x.mp4" resolves to "C:\x.mp4", which fails the prefix test.
            return Path.GetFullPath(path).StartsWith(baseFull, StringComparison.OrdinalIgnoreCase);
        }
    }
}
