/*
 * Takes a leave-message voice request on a thread-pool thread and, when the source file is an amr,
 * makes sure it is downloaded into the voice cache and encoded with ffmpeg into a cached .ov file.
 * It then passes the updated data back to the page by running a script on the UI thread. Any other
 * file type passes its original location through unchanged. A failure at any step is logged, and
 * the page is not called.
 */
using System;
using System.Threading;
using System.IO;

using Chromium;
using Chromium.WebBrowser;
using Chromium.Remote;
using Chromium.Remote.Event;

using Net.HtmlUI;

using WCClient;
using WCClient.Code.Models;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;

using Newtonsoft.Json;
using System.Web;
using WCClient.Code;
using WCClient.Code.Common;

namespace WCClient.Code.JSObjects
{
    public partial class JsLeaveMessageObject : JSObject
    {
        #region 发送留言声音
        /// <summary>
        /// 发送留言声音
        /// </summary>
        /// <param name="data"></param>
        private void SendLeaveMessageVoice(JObject data)
        {
            // Download and encoding block, so the work runs off the UI thread and the caller
            // returns at once.
            ThreadPool.QueueUserWorkItem(o =>
                {
                    try
                    {
                        //设置状态
                        bool setstate = false;
                        string id = string.Empty;
                        string path = string.Empty;
                        id = CheckData.Check_String(data["id"]);
                        string exit = CheckData.Check_String(data["czfile"]);
                        // The id becomes part of the cache file names, so ids with characters not
                        // allowed in file names are refused, which keeps the paths below inside
                        // the cache directory.
                        if (id.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
                        {
                            LogHelper.Log("SendLeaveMessageVoice无效的id");
                            return;
                        }
                        // If this converted file already exists, both the download and the
                        // conversion are skipped.
                        path = Path.Combine(Config.CacheVoiceDir, id + ".ov");
                        //判断是否是amr
                        if (Path.GetExtension(exit) == ".amr")
                        {
                            //判断文件是否已转换
                            if (!File.Exists(path))
                            {
                                // The downloaded original keeps the same id, so a retry after a
                                // failed conversion reuses it instead of downloading again.
                                string amrPath = Path.Combine(Config.CacheVoiceDir, id + ".amr");
                                //判断文件是否已下载
                                if (!File.Exists(amrPath))
                                {
                                    //下载音频文件
                                    bool download_ok = DownLoadFile.DownloadFile(amrPath, exit);
                                    if (!download_ok)
                                    {
                                        LogHelper.Log("SendLeaveMessageVoice下载失败");
                                        return;
                                    }
                                }
                                VAEncoder vaencoder = new VAEncoder();
                                vaencoder.FFmpegPath = GlobalVar.Vxffmpegpath;
                                VAFile vaInput = new VAFile(amrPath);
                                //转换为mp3
                                EncodedVA encodedVA5 = vaencoder.EncodeVA(vaInput, QuickAudioEncodingCommands.MP3128Kbps, path);
                                // If encoding fails, the method returns without telling the page.
                                if (!encodedVA5.Success)
                                {
                                    LogHelper.Log("SendLeaveMessageVoice转换失败");
                                    return;
                                }
                            }
                            // The page gets a relative cache path, not the local full path; for
                            // example, id "42" gives "cachevoice/42.ov".
                            data["voicefile"] = "cachevoice/" + id + ".ov";
                        }
                        else
                        {
                            data["voicefile"] = exit;
                        }
                        setstate = true;
                        //通知页面发送
                        form.BeginInvoke(new Action(() =>
                        {
                            if (setstate)
                            {
                                // BeginInvoke runs this on the form's thread, which owns the
                                // Chromium control, and the data is passed as a one-line JSON
                                // literal.
                                form.Chromium.ExecuteJavascript("wmm_sendLeaveMessageVoice(" + JsonConvert.SerializeObject(data, Formatting.None) + ")");
                            }
                            else
                            {
                                form.Chromium.ExecuteJavascript("wmm_alert('" + LanguageHelper.GetSendFailedText() + "')");
                            }
                        }));
                    }
                    catch (Exception ex)
                    {
                        // Exceptions are only logged, and the page gets no reply.
                        LogHelper.Log("SendLeaveMessageVoice" + ex.ToString());
                    }
                });
        }
        #endregion 发送留言声音
    }
}
