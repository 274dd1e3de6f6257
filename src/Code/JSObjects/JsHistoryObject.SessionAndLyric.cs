/*
 * Serves two history requests from the embedded page: fetching the file behind a stored history
 * message, and preparing a cached voice clip. Each method does its download or conversion work on
 * the calling thread. Status and result scripts are queued through WinFormium.BeginInvoke, so the
 * page sees a progress message first and the outcome last. getHistoryLyric relies on
 * IsPathUnderDir to keep its derived cache path inside Config.CacheVoiceDir before any file is
 * read or written.
 */
using Chromium.WebBrowser;
using Net.HtmlUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using WCClient.Code.Common;
using WCClient.Code.Data.History;
using WCClient.Code.Models;

namespace WCClient.Code.JSObjects
{
    public partial class JsHistoryObject : JSObject
    {

        /// <summary>
        /// Looks up the stored message by id and downloads its media into the folder held in
        /// visitorid, using the message id and the current session key. It then reports the outcome
        /// to the page and, on success, also sends the serialized message.
        /// </summary>
        public void getHistorySession(long sessionid)
        {
            // Stays false when accessway matches none of the cases, so such messages end in the
            // failure message without any download.
            bool success = false;
            TmpMessageItem msg = HSessionData.GetHSessionItem(sessionid);
            if (msg != null)
            {
                switch (msg.accessway)
                {
                    case HWX_CLASSIFY.FILE_TYPE_FACE_VIDEO:
                    case HWX_CLASSIFY.FILE_TYPE_FILE:
                    case HWX_CLASSIFY.FILE_TYPE_PICS:
                    case HWX_CLASSIFY.FILE_TYPE_OTHER:
                    case HWX_CLASSIFY.FILE_TYPE_SMALL_VIDEO:
                    case HWX_CLASSIFY.FILE_TYPE_VOICE:
                    case HWX_CLASSIFY.FILE_TYPE_EMOTICON:
                        // The progress scripts are queued before the blocking download so the page
                        // can show the downloading state while it runs.
                        WinFormium.BeginInvoke(new Action(() =>
                        {
                            WinFormium.Chromium.ExecuteJavascript("setHistoryDownload('正在下载...','');");
                            WinFormium.Chromium.ExecuteJavascript("downLoadStart();");
                        }));
                        success = DownLoadFile.DownloadFile($"http://file.{WeChatClient.instance().GetDomain()}/cgi-bin/mmwebwx-bin/webwxgetmsgimg?MsgID={msg.sessionid}&skey={WeChatClient.instance().GetSKey()}", (string)msg.visitorid, (string)msg.appid);
                        break;
                    case HWX_CLASSIFY.FILE_TYPE_VOICE_NEW:
                        WinFormium.BeginInvoke(new Action(() =>
                        {
                            WinFormium.Chromium.ExecuteJavascript("setHistoryDownload('正在下载...','');");
                            WinFormium.Chromium.ExecuteJavascript("downLoadStart();");
                        }));
                        success = DownLoadFile.DownloadFile($"http://file.{WeChatClient.instance().GetDomain()}/cgi-bin/mmwebwx-bin/webwxgetvoice?msgid={msg.sessionid}&skey={WeChatClient.instance().GetSKey()}", (string)msg.visitorid, (string)msg.appid);
                        break;
                    case HWX_CLASSIFY.FILE_TYPE_VIDEO:
                        WinFormium.BeginInvoke(new Action(() =>
                        {
                            WinFormium.Chromium.ExecuteJavascript("setHistoryDownload('正在下载...','');");
                            WinFormium.Chromium.ExecuteJavascript("downLoadStart();");
                        }));
                        string appid1 = (string)msg.appid;
                        // For appid "10002" the same URL is fetched three times into part files
                        // and then merged. For example, openid "a.mp4" gives a_0.mp4, a_1.mp4 and
                        // a_2.mp4, which are merged into a.mp4 inside the visitorid folder.
                        if (appid1 == "10002")
                        {
                            success = DownLoadFile.DownloadFile($"http://file.{WeChatClient.instance().GetDomain()}/cgi-bin/mmwebwx-bin/webwxgetvideo?msgid={msg.sessionid}&skey={WeChatClient.instance().GetSKey()}", (string)msg.visitorid, ((string)msg.openid).Replace(".mp4", @"_0.mp4"));
                            // The && short-circuits, so once one part fails the remaining
                            // downloads and the merge are skipped and success stays false.
                            success = success && DownLoadFile.DownloadFile($"http://file.{WeChatClient.instance().GetDomain()}/cgi-bin/mmwebwx-bin/webwxgetvideo?msgid={msg.sessionid}&skey={WeChatClient.instance().GetSKey()}", (string)msg.visitorid, ((string)msg.openid).Replace(".mp4", @"_1.mp4"));
                            success = success && DownLoadFile.DownloadFile($"http://file.{WeChatClient.instance().GetDomain()}/cgi-bin/mmwebwx-bin/webwxgetvideo?msgid={msg.sessionid}&skey={WeChatClient.instance().GetSKey()}", (string)msg.visitorid, ((string)msg.openid).Replace(".mp4", @"_2.mp4"));

                            success = success && VideoLib.MergeFile(Path.Combine((string)msg.visitorid, ((string)msg.openid).Replace(".mp4", @"_0.mp4")), Path.Combine((string)msg.visitorid, ((string)msg.openid).Replace(".mp4", @"_1.mp4")), Path.Combine((string)msg.visitorid, ((string)msg.openid).Replace(".mp4", @"_2.mp4")), Path.Combine((string)msg.visitorid, (string)msg.openid));
                        }
                        else
                        {
                            success = DownLoadFile.DownloadFile($"http://file.{WeChatClient.instance().GetDomain()}/cgi-bin/mmwebwx-bin/webwxgetvideo?msgid={msg.sessionid}&skey={WeChatClient.instance().GetSKey()}", (string)msg.visitorid, (string)msg.openid);
                        }
                        break;
                }
                // The closure reads success after every download in the chosen case has returned,
                // so the page sees the final result.
                WinFormium.BeginInvoke(new Action(() =>
                {
                    if (success)
                    {
                        WinFormium.Chromium.ExecuteJavascript("setHistoryDownload('下载成功','');");
                        WinFormium.Chromium.ExecuteJavascript("setHistorySession(" + JsonConvert.SerializeObject(msg, Formatting.None, Consts.DateTimeConverter) + ");");
                    }
                    else
                    {
                        WinFormium.Chromium.ExecuteJavascript("setHistoryDownload('下载失败','');");
                    }
                }));
            }
            else
            {
                // Reached when no stored message matches the id; nothing is downloaded.
                WinFormium.BeginInvoke(new Action(() =>
                {
                    WinFormium.Chromium.ExecuteJavascript("setHistoryDownload('历史记录已不存在','');");
                }));
            }
        }

        /// <summary>
        /// Makes sure a playable copy of the requested voice exists in the voice cache. It then
        /// sends the request object back to the page with its lyric field set to the name to play.
        /// </summary>
        public void getHistoryLyric(JObject data)
        {
            try
            {
                bool success = false;
                string lyric = CheckData.Check_String(data["lyric"]);
                string voice = CheckData.Check_String(data["voice"]);
                // The converted file is lyric plus "_0" in the voice cache. The check below
                // rejects a lyric value such as "..\x", whose combined path leaves that directory.
                string visitorid = Path.Combine(Config.CacheVoiceDir, lyric + "_0");
                if (!IsPathUnderDir(Config.CacheVoiceDir, visitorid))
                {
                    LogHelper.Log("语音路径无效");
                    return;
                }
                // Only voices ending in "_1" are converted. The "_1" file is the source and "_0"
                // the output, and each is reused when it is already cached.
                if (voice.EndsWith("_1"))
                {
                    if (!File.Exists(visitorid))
                    {
                        string mp3 = Path.Combine(Config.CacheVoiceDir, lyric + "_1");
                        if (!File.Exists(mp3))
                        {
                            // On a failed download the method logs and returns, so the page gets
                            // no reply.
                            if (!DownLoadFile.DownloadFile(mp3, voice))
                            {
                                LogHelper.Log("语音下载失败");
                                return;
                            }
                        }
                        VAEncoder encoder = new VAEncoder();
                        encoder.FFmpegPath = "ffmpeg.exe";
                        VAFile va = new VAFile(mp3);
                        // Encodes the source to 128 kbps MP3, written at the "_0" path that was
                        // checked above.
                        EncodedVA encoded = encoder.EncodeVA(va, QuickAudioEncodingCommands.MP3128Kbps, visitorid);
                        if (!encoded.Success)
                        {
                            LogHelper.Log("语音转换失败");
                            return;
                        }
                    }
                    // The page receives the converted name. In the else branch the voice value is
                    // passed through unchanged.
                    data["lyric"] = lyric + "_0";
                }
                else
                {
                    data["lyric"] = voice;
                }
                success = true;
                WinFormium.BeginInvoke(new Action(() =>
                {
                    if (success)
                    {
                        WinFormium.Chromium.ExecuteJavascript("setHistoryLyric(" + JsonConvert.SerializeObject(data, Formatting.None) + ");");
                    }
                    else
                    {
                        WinFormium.Chromium.ExecuteJavascript("setHistoryDownload('系统默认语音获取错误','');");
                    }
                }));
            }
            catch(Exception ex)
            {
                // Any exception is only logged, so the page receives no reply in that case.
                LogHelper.Log("语音异常:" + ex.ToString());
            }
        }

        /// <summary>
        /// Resolves both paths to absolute form and tests whether the target lies under the base
        /// directory. An empty base means the current directory.
        /// </summary>
        private static bool IsPathUnderDir(string baseDir, string path)
        {
            string root = Path.GetFullPath(string.IsNullOrEmpty(baseDir) ? "." : baseDir);
            // Appending the separator keeps a sibling such as C:\cachefoo from passing the prefix
            // test against C:\cache, since the root becomes C:\cache\.
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                root += Path.DirectorySeparatorChar;
            }
            // GetFullPath collapses ".." segments, so C:\cache\..\x_0 becomes C:\x_0 and fails the
            // test.
            string full = Path.GetFullPath(path);
            return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }
    }
}
