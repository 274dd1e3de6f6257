/*
 * Handles a recording request from the web page. RecordWord reads a voice name and an audio URL
 * from the JObject. For an .m4a URL it makes sure an MP3 copy exists in the voice cache: it
 * downloads the m4a if needed, then encodes it with FFmpeg, and points data["data"] at the MP3.
 * Any other URL is passed through unchanged. The result is then handed to the page's getMIMEResult
 * on the UI thread, while failures are only logged.
 */
using Chromium.WebBrowser;
using Chromium;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Windows.Forms;
using System.Net.NetworkInformation;
using WCClient.Code.JSObjects;
using WCClient.Code.Common;

using Net.HtmlUI;

namespace WCClient.Code.JSObjects
{
    /// <summary>
    /// 此类是和javascript进行交互的桥梁
    /// 一旦创建了一个JSObject的实例，那么在JavaScript端就会以window的一个同名对象存在，
    /// 如果JavaScript端要调用这里面的任何一个函数，那么它的名称必须和C#里面的函数名完全一致，
    /// 因为默认浏览器和Winform之间的JS调用是异步的，所以为了能够让javascript中获得C#的函数返回值，
    /// 所以需要使用Invoke回调
    /// </summary>
    public partial class JsKnowledgeObject : JSObject
    {
        /// <summary>
        /// 和js进行交互，录音制作
        /// *注意函数不要重载
        /// </summary>
        /// <param name="data"></param>
        public void RecordWord(JObject data)
        {
            // Captured by the callback below and set true only once data["data"] has been filled.
            bool success = false;
            try
            {
                int duration = CheckData.Check_Int(data["duration"]);

                string voice = string.Empty;
                string dest = string.Empty;    // 用于音频合成的mp3音频路径
                voice = CheckData.Check_String(data["voice"]);
                string url = CheckData.Check_String(data["url"]);
                // For voice "abc" this gives CacheVoiceDir\abc.mp3, which is the local output path
                // returned to the page.
                dest = Path.Combine(Config.CacheVoiceDir, voice + ".mp3");

                // The comparison is case-sensitive, so a ".M4A" URL takes the else branch and is
                // returned unconverted.
                string ext = Path.GetExtension(url);
                if (ext == ".m4a")
                {
                    // A voice name such as "..\x" resolves outside the cache and is rejected here,
                    // and the page receives no callback.
                    if (!IsUnderVoiceCacheDir(dest) || !IsUnderVoiceCacheDir(Path.Combine(Config.CacheVoiceDir, voice + ".m4a")))
                    {
                        LogHelper.Log("和JS交互，[RecordWord]处：音频名称无效。");
                        return;
                    }
                    // An MP3 already in the cache is reused, which skips both downloading and
                    // encoding.
                    if (!File.Exists(dest))
                    {
                        // 网页端音频在硬盘中的绝对路径
                        string src = Path.Combine(Config.CacheVoiceDir, voice + ".m4a");

                        // 将音频下载到临时文件夹
                        if (!File.Exists(src))
                        {
                            // The m4a is downloaded only when it is not already cached, and a
                            // failed download ends the call without notifying the page.
                            bool result = DownLoadFile.DownloadFile(src, url);
                            if (!result)
                            {
                                LogHelper.Log("和JS交互，[RecordWord]处：下载该音频失败，重新下载。");
                                return;
                            }
                        }

                        // 将音频放到音频合成器
                        VAEncoder encoder = new VAEncoder();
                        encoder.FFmpegPath = Config.FFmpegPath;
                        VAFile file = new VAFile(src);
                        EncodedVA result2 = encoder.EncodeVA(file, QuickAudioEncodingCommands.MP3128Kbps, dest);
                        if (!result2.Success)
                        {
                            LogHelper.Log("和JS交互，[RecordWord]处：VA failed to encode, please try again.");
                            return;
                        }
                    }
                    data["data"] = dest;
                }
                else
                {
                    data["data"] = url;
                }
                success = true;

                // 将录音成功的结果发送到web
                JsKnowledgeObject _this = this;
                // BeginInvoke queues the script on the control's thread and returns at once, so
                // RecordWord can finish before the page is called.
                _this.XjZmYAqdw4q.BeginInvoke(new Action(() =>
                {
                    if (success)
                    {
                        _this.XjZmYAqdw4q.Chromium.Browser.GetFrame("jQuery-2.2.3").ExecuteJavaScript(
                            "getMIMEResult(" + JsonConvert.SerializeObject(data, Formatting.None) + ");"
                        );
                    }
                    else
                    {
                        _this.XjZmYAqdw4q.Chromium.Browser.GetFrame("jQuery-2.2.3").ExecuteJavaScript(
                            "recordSuccess(" + success + ");"
                        );
                    }
                }));
            }
            catch(Exception err)
            {
                // Exceptions are swallowed after logging, and the page gets no result.
                LogHelper.Log("和JS交互，[RecordWord]处：" + err.ToString());
            }
        }

        /// <summary>
        /// The trailing separator stops a sibling such as "voice2" matching root "voice". An empty
        /// cache setting falls back to the current directory.
        /// </summary>
        private static bool IsUnderVoiceCacheDir(string path)
        {
            string baseDir = Config.CacheVoiceDir;
            string root = Path.GetFullPath(string.IsNullOrEmpty(baseDir) ? "." : baseDir);
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                root += Path.DirectorySeparatorChar;
            }
            return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }
    }

}
