/*
 * Handles a page request to play a voice message by producing an MP3 in the voice cache directory
 * and reporting its path back to the page. The file stem comes from the request's username and
 * requestId. If a raw voice file with that stem is already cached, it is converted straight to
 * MP3. Otherwise the URL stored for the message id is downloaded as a .wav and converted. After a
 * successful conversion, the pending entry for the message id is dropped and the page's
 * sethtml.htm frame is told through VWeChatCallback with VADialogueAudioCallback.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Net.HtmlUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code.Common;
using WCClient.Code.WeiXin.Models;
using WCClient.Code.WeiXin.Services;

namespace WCClient.Code.JSObjects
{
    public partial class JsMainDialogueObject
    {
        /// <summary>
        /// 读取语音
        /// </summary>
        [JsMetodHandlerName("VADialogueAudio1")]
        private void DialogueAudio1(JObject data)
        {
            // The username and requestId values become the cache file stem, so they feed every
            // path below.
            string username = (string)data[CheckData.Check_String("username")];
            string msgid = (string)data[CheckData.Check_String("requestId")];

            //取出语音内容
            byte[] bytes = null;
            //将语音内容保存成文件
            string voicefile = Config.CacheVoiceDir + username + msgid;
            // The stem is a plain concatenation with no separator: username "alice" and requestId
            // "123" give "alice123". The .wav and .mp3 files reuse that stem with a suffix.
            voicefile = Path.Combine(Config.CacheVoiceDir, username + msgid);
            // All three derived paths must pass IsInCacheVoiceDir. If any one fails, the method
            // returns without sending any callback to the page.
            if (!IsInCacheVoiceDir(voicefile)
                || !IsInCacheVoiceDir(Path.Combine(Config.CacheVoiceDir, username + msgid + ".wav"))
                || !IsInCacheVoiceDir(Path.Combine(Config.CacheVoiceDir, username + msgid + ".mp3")))
            {
                return;
            }
            // A cached raw voice file is read into bytes. When no file exists, bytes stays null,
            // which leads to the download path below.
            if (File.Exists(voicefile))
            {
                using (FileStream fs = new FileStream(voicefile, FileMode.Open, FileAccess.Read))
                {
                    int length = (int)fs.Length;
                    bytes = new byte[length];
                    fs.Read(bytes, 0, (int)length);
                }
            }
            string mp3url = "";
            // The branch depends on whether the raw file exists. If it does not, the audio is
            // fetched and converted; otherwise the cached file is converted in place.
            if (File.Exists(voicefile) == false)
            {
                if (bytes == null)
                {
                    // The download URL is looked up by message id in DownLoadAsyiv, the same entry
                    // that is removed after a successful conversion.
                    string url = DownLoadAsyiv.GetValue(msgid);
                    // The download is written to the .wav path, which then serves as the encoder's
                    // input.
                    bool isok = DownLoadFile.DownloadFile(Path.Combine(Config.CacheVoiceDir, username + msgid + ".wav"), url);
                    if (isok)
                    {
                        VAEncoder Encoder = new VAEncoder();
                        // This path gives the bare name ffmpeg.exe, while the cached-file branch
                        // points at ffmpeg.exe inside the cache directory.
                        Encoder.FFmpegPath = "ffmpeg.exe";
                        VAFile vaFile = new VAFile(Path.Combine(Config.CacheVoiceDir, username + msgid + ".wav"));
                        EncodedVA returnedFile = Encoder.EncodeVA(vaFile, QuickAudioEncodingCommands.MP3128Kbps, Path.Combine(Config.CacheVoiceDir, username + msgid + ".mp3"));
                        // A failed conversion ends the call without a callback, and the
                        // DownLoadAsyiv entry for msgid is kept.
                        if (returnedFile.Success == false)
                        {
                            return;
                        }

                        // Removal is wrapped so that an exception is only logged and does not stop
                        // the success callback.
                        try
                        {
                            DownLoadAsyiv.Remove(msgid);

                        }
                        catch (Exception ex)
                        {
                            LogHelper.Log(ex.ToString());
                        }
                        mp3url = Path.Combine(Config.CacheVoiceDir, username + msgid + ".mp3");
                        // Backslashes in the path are doubled because the JSON text sits inside a
                        // single-quoted JavaScript string literal, where \\ becomes one backslash.
                        // For example, C:\v\a.mp3 reaches the page as C:\v\a.mp3.
                        InvokeAfter(formium,() =>
                        {
                            //获取聊天对话层的Form
                            var frame = formium.Chromium.Browser.GetFrame(MainContext.MainContext.GetPageName("sethtml.htm"));
                            //执行js
                            frame.ExecuteJavaScript("VWeChatCallback('VADialogueAudioCallback','{\"success\":true,\"mp3url\":\"" + mp3url.Replace("\\", "\\\\") + "\",\"msgid\":\"" + msgid + "\"}');");
                        });

                    }
                    else
                    {
                        // A failed download reports success false and carries no mp3url or msgid.
                        InvokeAfter(formium, () =>
                        {
                            var frame = formium.Chromium.Browser.GetFrame(MainContext.MainContext.GetPageName("sethtml.htm"));
                            //执行js
                            frame.ExecuteJavaScript("VWeChatCallback('VADialogueAudioCallback','{\"success\":false}');");
                        });
                    }
                }
                else
                {
                    bool haswav = false;
                    if(File.Exists(Path.Combine(Config.CacheVoiceDir, username + msgid + ".wav")))
                    {
                        haswav = true;
                    }

                    InvokeAfter(formium, () => {
                        //获取聊天对话层的Form
                        var frame = formium.Chromium.Browser.GetFrame(MainContext.MainContext.GetPageName("sethtml.htm"));
                        //执行js
                        if (haswav)
                        {
                            frame.ExecuteJavaScript("VWeChatCallback('VADialogueAudioCallbackWav','{\"success\":true,\"wavurl\":\"" + Path.Combine(Config.CacheVoiceDir, username + msgid + ".wav").Replace("\\", "\\\\") + "\",\"msgid\":\"" + msgid + "\"}');");
                        }
                        else
                        {
                            frame.ExecuteJavaScript("VWeChatCallback('VADialogueAudioCallback','{\"success\":false}');");
                        }
                    });
                }
            }
            else
            {
                // The cached raw file is encoded directly to MP3 at 128 kbps with no .wav step.
                VAEncoder Encoder = new VAEncoder();
                Encoder.FFmpegPath =  Config.CacheVoiceDir+ "ffmpeg.exe";
                VAFile vaFile = new VAFile(voicefile);
                EncodedVA returnedFile = Encoder.EncodeVA(vaFile,QuickAudioEncodingCommands.MP3128Kbps, Path.Combine(Config.CacheVoiceDir, username + msgid + ".mp3"));
                // As in the download branch, an encoding failure returns silently and leaves the
                // DownLoadAsyiv entry in place.
                if (returnedFile.Success == false)
                {
                    return;
                }
                try
                {
                    DownLoadAsyiv.Remove(msgid);
                }
                catch (Exception ex)
                {
                    LogHelper.Log(ex.ToString());
                }
                mp3url = Path.Combine(Config.CacheVoiceDir, username + msgid + ".mp3");
                // The reply has the same shape as the download branch's success reply, so the page
                // handles both sources alike.
                InvokeAfter(formium, () => {
                    //获取聊天对话层的Form
                    var frame = formium.Chromium.Browser.GetFrame(MainContext.MainContext.GetPageName("sethtml.htm"));
                    
                    //执行js
                    frame.ExecuteJavaScript("VWeChatCallback('VADialogueAudioCallback','{\"success\":true,\"mp3url\":\"" + mp3url.Replace("\\", "\\\\") + "\",\"msgid\":\"" + msgid + "\"}');");
                });
               
            }
        }
    }
}
