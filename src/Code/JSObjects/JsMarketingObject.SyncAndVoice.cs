/*
 * Handles two page callbacks for a marketing page hosted in a Chromium browser, and answers each
 * by running script in that page. CheckUserSynchColumn reports a column sync result and, on
 * success, pushes remark names and card data before reloading the page. ProcVoiceWavFunc turns a
 * voice source into a playable local id: it downloads .amr files and converts them into cached
 * MP3s, then hands the updated data back to the page. IsInCacheVoiceDir checks every cache path
 * built from the page-supplied name.
 */
using System;
using System.IO;
using Chromium;
using Chromium.WebBrowser;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code.Common;
using WCClient.Code.Models;

namespace WCClient.Code.JSObjects
{
    public partial class JsMarketingObject : JSObject
    {
        /// <summary>
        /// On failure only synchFailed runs and nothing is pushed; on success the reload comes
        /// last, after any syncing and the card push.
        /// </summary>
        private void CheckUserSynchColumn(bool success, HSessionItem item, CustomItem visitor, string column, string value)
        {
            if (!success)
            {
                hostForm.Chromium.ExecuteJavascript("ixvaviaCard.synchFailed()");
                return;
            }

            // Only access ways 3, 4, 6 and 7 sync a remark name. With a visitor, its name, group
            // id and tags are sent. Without one, only a "cname" change sends the new value, with
            // null group and tags.
            if (item.accessway == 3 || item.accessway == 4 || item.accessway == 6 || item.accessway == 7)
            {
                if (visitor != null)
                    SynchCommonData.SynchVisitorRemarkName(item.accessway, item.appid, item.openid, visitor.name, visitor.groupid.ToString(), visitor.tags);
                else if (string.Compare(column, "cname") == 0)
                    SynchCommonData.SynchVisitorRemarkName(item.accessway, item.appid, item.openid, value, null, null);
            }

            if (visitor != null)
                CustomDataAccess.PushCardData(visitor);

            hostForm.Chromium.ExecuteJavascript("ixvaviaCard.reload()");
        }

        /// <summary>
        /// The result reaches the page through hostForm.BeginInvoke, so this can run off the UI
        /// thread. Exceptions are logged, and the page then gets no callback.
        /// </summary>
        private void ProcVoiceWavFunc(JObject data)
        {
            try
            {
                bool success = false;
                string localName = (string)CheckData.Check_String(data["localName"]);
                string srcUrl = (string)CheckData.Check_String(data["srcUrl"]);
                string mp3Path = Path.Combine(Config.CacheVoiceDir, localName + "_Quick.mp3");

                // Only .amr sources are cached and converted; any other extension passes srcUrl
                // straight through as localId. The extension match is case-sensitive.
                if (Path.GetExtension(srcUrl) == ".amr")
                {
                    // localName comes from the page, so a value such as "..\x" could resolve
                    // outside the cache directory; such paths are rejected before any file access.
                    if (!IsInCacheVoiceDir(mp3Path))
                    {
                        LogHelper.Log("ProcVoiceWavFunc->invalid localName");
                        return;
                    }

                    // An existing MP3 is reused, which skips both download and encoding; an
                    // existing .amr skips only the download.
                    if (!File.Exists(mp3Path))
                    {
                        string amrPath = Path.Combine(Config.CacheVoiceDir, localName + ".amr");
                        if (!IsInCacheVoiceDir(amrPath))
                        {
                            LogHelper.Log("ProcVoiceWavFunc->invalid localName");
                            return;
                        }
                        if (!File.Exists(amrPath))
                        {
                            if (!DownLoadFile.DownloadFile(amrPath, srcUrl))
                            {
                                LogHelper.Log("ProcVoiceWavFunc->download failed");
                                return;
                            }
                        }

                        //转换格式
                        VAEncoder _va = new VAEncoder();
                        _va.FFmpegPath = "|DataDirectory|\\WCClient.exe";
                        VAFile file = new VAFile(amrPath);
                        EncodedVA encoded = _va.EncodeVA(file, QuickAudioEncodingCommands.MP3128Kbps, mp3Path);
                        if (!encoded.Success)
                        {
                            LogHelper.Log("ProcVoiceWavFunc->encode failed");
                            return;
                        }
                    }

                    data["localId"] = "local://voice/" + localName + "_Quick.mp3";
                }
                else
                {
                    data["localId"] = srcUrl;
                }

                success = true;
                hostForm.BeginInvoke(new Action(() =>
                {
                    if (success)
                        hostForm.Chromium.ExecuteJavascript("jQuery.ajaxSettingsExt.done(" + JsonConvert.SerializeObject(data, Newtonsoft.Json.Formatting.None) + ")");
                    else
                        hostForm.Chromium.ExecuteJavascript("ixvaviaCard.reload()");
                }));
            }
            catch (Exception ex)
            {
                LogHelper.Log("ProcVoiceWavFunc->" + ex.ToString());
            }
        }

        /// <summary>
        /// The trailing separator stops a sibling folder such as "Voice2" from matching the base
        /// "Voice". The match ignores case, and an empty CacheVoiceDir falls back to the current
        /// directory.
        /// </summary>
        private static bool IsInCacheVoiceDir(string path)
        {
            string baseDir = Path.GetFullPath(string.IsNullOrEmpty(Config.CacheVoiceDir) ? "." : Config.CacheVoiceDir)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase);
        }
    }
}
