/*
 * Handles the page's VADialogueAudio request by making sure an MP3 of a voice message exists in
 * the voice cache directory and then telling the chat page where to find it. The work runs on a
 * background task. For msgType 5, the message is found through the account's ChatService and
 * ChatContext, marked played, and its bytes are written as the MP3. For any other type, a cached
 * MessageItem is marked read, a WAV is downloaded from the request url if needed, and ffmpeg
 * converts it to MP3. IsInCacheVoiceDir checks every cache path before it is used, and the reply
 * is posted back to the UI thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;
using Net.HtmlUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code.Common;
using WCClient.Code.Models;
using WCClient.Code.WeiXin.Models;
using WCClient.Code.WeiXin.Services;

namespace WCClient.Code.JSObjects
{
    public partial class JsMainDialogueObject
    {
        /// <summary>
        /// 读取语音
        /// </summary>
        [JsMetodHandlerName("VADialogueAudio")]
        private void DialogueAudio(JObject data)
        {
            // Runs off the caller's thread. Each early return below ends the task without sending
            // any callback to the page.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    bool success = false;
                    string mp3url = string.Empty;
                    int msgType = CheckData.Check_Int(data["msgType"]);
                    string msgid = string.Empty;
                    string mp3file = string.Empty;
                    if (msgType == 5)
                    {
                        // Messages of type 5 need all three keys. Without any one of them there is
                        // no way to locate the message.
                        msgid = CheckData.Check_String(data["vamsgid"]);
                        string username = CheckData.Check_String(data["username"]);
                        string talker = CheckData.Check_String(data["talker"]);
                        if (string.IsNullOrEmpty(msgid) || string.IsNullOrEmpty(username) || string.IsNullOrEmpty(talker))
                        {
                            return;
                        }
                        //聊天服务器
                        ChatService wcsv = (ChatService)GlobalService.GetService(username);
                        if (wcsv == null)
                        {
                            return;
                        }
                        ChatContext context = GlobalContext.GetChatContext(username);
                        if (context == null)
                        {
                            return;
                        }
                        WXUser user = context.GetContactInAll(talker) as WXUser;
                        if (user == null)
                        {
                            return;
                        }
                        WXMsg msg = user.GetMsg(msgid);
                        if (msg == null)
                        {
                            return;
                        }
                        // Sets the played flag on the in-memory message before the file is
                        // produced, so it is set even if a later step exits.
                        if (msg.Played != 1)
                        {
                            msg.Played = 1;
                        }
                        // The file name comes from the request's msgid, e.g. "abc" gives
                        // <CacheVoiceDir>/abc.mp3. A msgid such as "..\x" resolves outside that
                        // directory, and the check below rejects it.
                        mp3file = Path.Combine(Config.CacheVoiceDir, msgid + ".mp3");
                        if (!IsInCacheVoiceDir(mp3file))
                        {
                            return;
                        }
                        // An MP3 already in the cache is reused, so the voice bytes are fetched
                        // only on the first play.
                        if (!File.Exists(mp3file))
                        {
                            //取出语音内容
                            byte[] bytes = wcsv.GetVoiceBytes(msgid);
                            if (bytes != null)
                            {
                                //将语音内容保存成文件
                                File.WriteAllBytes(mp3file, bytes);
                            }
                        }
                        success = true;
                    }
                    else
                    {
                        msgid = CheckData.Check_String(data["vamsgid"]);
                        // Cache entries are keyed as "msgitem_<msgid>_cache".
                        MessageItem item = MessageCacheManager.GetCacheModel<MessageItem>("msgitem_" + msgid + "_cache", "");
                        if (item == null)
                        {
                            return;
                        }
                        if (item.read == 0)
                        {
                            // Only the read field is changed. The key is built from the msgid
                            // stored on the cached item.
                            MessageCacheManager.UpdateCacheModel<MessageItem>(new Dictionary<string, object>() { { "read", 1 } }, "msgitem_" + item.msgid + "_cache");
                        }
                        string url = CheckData.Check_String(data["url"]);
                        mp3file = Path.Combine(Config.CacheVoiceDir, msgid + ".mp3");
                        if (!IsInCacheVoiceDir(mp3file))
                        {
                            return;
                        }
                        if (!File.Exists(mp3file))
                        {
                            string wavfile = Path.Combine(Config.CacheVoiceDir, msgid + ".wav");
                            if (!IsInCacheVoiceDir(wavfile))
                            {
                                return;
                            }
                            // Any WAV left from an earlier attempt is reused, so a failed
                            // conversion does not trigger another download.
                            if (!File.Exists(wavfile))
                            {
                                if (!DownLoadFile.DownloadFile(wavfile, url))
                                {
                                    LogHelper.Log("语音下载失败");
                                    return;
                                }
                            }
                            VAEncoder Encoder = new VAEncoder();
                            Encoder.FFmpegPath = "ffmpeg.exe";
                            VAFile vaFile = new VAFile(wavfile);
                            // Encodes the WAV to a 128 kbps MP3 at the path that was checked
                            // above.
                            EncodedVA returnedFile = Encoder.EncodeVA(vaFile, QuickAudioEncodingCommands.MP3128Kbps, mp3file);
                            if (returnedFile.Success == false)
                            {
                                LogHelper.Log("语音转码失败");
                                return;
                            }
                        }
                        success = true;
                    }
                    // Posts the reply to the form's UI thread without waiting for it to run.
                    formium.BeginInvoke(new Action(() =>
                    {
                        if (success)
                        {
                            if (string.IsNullOrEmpty(mp3url))
                            {
                                // The page receives a path relative to its own location, e.g.
                                // "voice/abc.mp3". JObject.Add throws if the request already
                                // carries an "mp3url" key.
                                data.Add("mp3url", (JToken)("voice/" + msgid + ".mp3"));
                            }
                            else
                            {
                                data.Add("mp3url", (JToken)mp3url);
                            }
                            var frame = formium.Chromium.Browser.GetFrame("chatFrame");
                            // Sends the whole request object back, serialized to single-line JSON
                            // and placed inside a single-quoted JavaScript string argument.
                            frame.ExecuteJavaScript("VWeChatCallback('VADialogueAudioCallbackToMP3','" + JsonConvert.SerializeObject(data, Formatting.None) + "');");
                        }
                        else
                        {
                            formium.ExecuteJavascript("VWeChatCallback('VADialogueAudioCallback','" + ResultHelper.Fail() + "');");
                        }
                    }));
                }
                catch (Exception ex)
                {
                    // This catches only exceptions thrown on the background task. Code inside the
                    // BeginInvoke callback runs later and is outside this handler.
                    LogHelper.Log("读取语音异常:" + ex.ToString());
                }
            });
        }

        /// <summary>
        /// Resolves both paths to absolute form and checks that the candidate lies under the voice
        /// cache directory. An empty directory setting means the current directory. A trailing
        /// separator is added so that a sibling folder such as "voice2" does not pass as being
        /// inside "voice". The comparison ignores case.
        /// </summary>
        private static bool IsInCacheVoiceDir(string path)
        {
            string baseDir = Path.GetFullPath(string.IsNullOrEmpty(Config.CacheVoiceDir) ? "." : Config.CacheVoiceDir);
            if (!baseDir.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                baseDir += Path.DirectorySeparatorChar;
            }
            return Path.GetFullPath(path).StartsWith(baseDir, StringComparison.OrdinalIgnoreCase);
        }
    }
}
