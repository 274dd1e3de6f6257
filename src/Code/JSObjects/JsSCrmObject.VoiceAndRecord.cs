using Chromium.Remote;
using Net.HtmlUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using WCClient.Code.Common;
using WCClient.Code.Data;
using WCClient.Code.Models;

namespace WCClient.Code.JSObjects
{
    public partial class JsSCrmObject : Chromium.WebBrowser.JSObject
    {
        // 42.8 播放语音文件
        public void PlayVoice(object requestObj)
        {
            try
            {
                JObject data = (JObject)requestObj;

                bool success = false;

                string msgid = string.Empty;
                string mp3File = string.Empty;

                // msgid is used directly in file names, so the paths built from it are checked
                // against the cache directory before any file is touched.
                msgid = CheckData.Check_String(data["msgid"]);
                string downUrl = CheckData.Check_String(data["url"]);

                string voiceDir = Config.CacheVoiceDir;
                mp3File = Path.Combine(voiceDir, msgid + ".mp3");

                // The comparison is exact and case-sensitive, so a URL ending in ".SILK" takes the
                // pass-through branch.
                bool silkVoice = Path.GetExtension(downUrl) == ".silk";

                if (silkVoice)
                {
                    // A msgid such as "..\x" resolves outside voiceDir and is rejected before any
                    // download.
                    if (!IsPathInVoiceDir(voiceDir, mp3File) || !IsPathInVoiceDir(voiceDir, Path.Combine(voiceDir, msgid + ".silk")))
                    {
                        LogHelper.Log("PlayVoice 语音文件名无效");
                        // Returns without calling back into the page.
                        return;
                    }

                    // An MP3 left by an earlier call is reused, which skips both the download and
                    // the conversion.
                    bool mp3Missing = !File.Exists(mp3File);

                    if (mp3Missing)
                    {
                        string silkFile = Path.Combine(voiceDir, msgid + ".silk");

                        bool silkMissing = !File.Exists(silkFile);
                        if (silkMissing)
                        {
                            // A cached .silk file is reused even when its MP3 is missing, so only
                            // the conversion is repeated.
                            bool downLoadFailed = !DownLoadFile.DownloadFile(silkFile, downUrl);
                            if (downLoadFailed)
                            {
                                LogHelper.Log("PlayVoice 下载语音文件失败");
                                goto notify;
                            }
                        }

                        VAEncoder encoder = new VAEncoder();
                        encoder.FFmpegPath = "ffmpeg.exe";

                        VAFile vAFile = new VAFile(silkFile);

                        bool encodeFailed = !encoder.EncodeVA(vAFile, QuickAudioEncodingCommands.MP3128Kbps, mp3File).Success;
                        if (encodeFailed)
                        {
                            LogHelper.Log("PlayVoice 语音转码失败");
                            goto notify;
                        }
                    }

                    data["url"] = "voice://" + msgid + ".mp3";
                }
                else
                {
                    data["url"] = downUrl;
                }

                success = true;

            // Both failure gotos jump here with success still false, so the page gets Fail. The
            // invalid-name return and any exception skip the callback entirely.
            notify:
                mainFrm.BeginInvoke(new Action(() =>
                {
                    if (success)
                    {
                        mainFrm.Chromium.ExecuteJavascript(string.Format("WebWCF.PlayVoice.Ret({0});", JsonConvert.SerializeObject(data, Formatting.None)));
                    }
                    else
                    {
                        // string.Empty produces the call "WebWCF.PlayVoice.Fail();" with no
                        // argument.
                        mainFrm.Chromium.ExecuteJavascript(string.Format("WebWCF.PlayVoice.Fail({0});", string.Empty));
                    }
                }));
            }
            catch (Exception ex)
            {
                LogHelper.Log("PlayVoice" + ex.ToString());
            }
        }

        private static bool IsPathInVoiceDir(string dir, string path)
        {
            // An empty dir falls back to the current working directory.
            string baseDir = Path.GetFullPath(string.IsNullOrEmpty(dir) ? "." : dir);
            // The trailing separator stops a sibling such as "C:\voice2\x" from matching the base
            // "C:\voice".
            if (!baseDir.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                baseDir += Path.DirectorySeparatorChar;
            }
            return Path.GetFullPath(path).StartsWith(baseDir, StringComparison.OrdinalIgnoreCase);
        }

        public void GetChatRecord(object requestObj, string visitorid)
        {
            try
            {
                JArray history = null;
                Dictionary<HSessionItem, List<TmpMessageItem>> dic = HistoryData.GetHistoryRecord(visitorid, 0, 0);
                // A null or empty result leaves history null, which is serialized and sent to the
                // page as "null".
                if (dic != null && dic.Count > 0)
                {
                    history = new JArray();
                    foreach (KeyValuePair<HSessionItem, List<TmpMessageItem>> kv in dic)
                    {
                        JObject o = new JObject();
                        o.Add("session", JToken.FromObject(kv.Key));
                        o.Add("messages", JToken.FromObject(kv.Value));
                        history.Add(o);
                    }
                }

                // The callback is skipped when the form has no handle or is disposed, because
                // BeginInvoke would throw in that state.
                if (mainFrm.IsHandleCreated && !mainFrm.IsDisposed)
                {
                    mainFrm.BeginInvoke(new Action(() =>
                    {
                        // Each element has the shape {session, messages}, and
                        // Consts.DateTimeConverter controls how dates are written.
                        mainFrm.Chromium.ExecuteJavascript(
                            string.Format("KYDCRM.GetChatRecord.Ret({0});",
                                          JsonConvert.SerializeObject(history, Formatting.None, new JsonConverter[] { Consts.DateTimeConverter }))
                        );
                    }));
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged, and the page receives no callback.
                LogHelper.Log("获取会话聊天记录失败" + ex.ToString());
            }
        }
    }
}
