/*
 * Turns data from the page into voice playback and work-order updates, then sends the results back
 * to the page's JavaScript. UpdateWorkOrderDialogue makes sure a voice file exists in the voice
 * cache, downloading and converting it to MP3 when needed, then calls a script with the adjusted
 * data. MyUpdateWorkOrderDialogue fetches one work order update from the server, stores it,
 * refreshes counts and the list, and pushes both to a frame. Both methods do their page work
 * through vbLmLqCSSf0.BeginInvoke, so the scripts run on the control's UI thread.
 */
using System;
using System.Collections.Generic;
using Chromium.Remote;
using System.Web;
using System.Security.Cryptography;
using Chromium;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Chromium.Event;
using System.Windows.Forms;
using System.IO;
using NPOI.HPSF;
using WCClient.Code.Common;
using WCClient.Code.Models;
using Chromium.WebBrowser;
using WCClient.Code.Data;
using NPOI.HSSF.Record;

namespace WCClient.Code.JSObjects
{
    public partial class JsWorkOrderDialogueObject : Chromium.WebBrowser.JSObject
    {
        /// <summary>
        /// Returns the text stored under a numeric id by calling I39m704EPVs and casting the result
        /// to string; every JSON key, URL fragment and script piece in this file comes from here.
        /// </summary>
        private static string LookupText(int id)
        {
            return (string)s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(id);
        }

        private static bool IsInsideFolder(string baseDir, string path)
        {
            // Turns both paths into absolute form and compares them ignoring case; a null or empty
            // baseDir means the current directory.
            string root = Path.GetFullPath(string.IsNullOrEmpty(baseDir) ? "." : baseDir);
            // The trailing separator keeps a sibling folder from passing: with root "C:\voice\",
            // the path "C:\voice2\a.mp3" no longer matches.
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                root += Path.DirectorySeparatorChar;
            }
            // GetFullPath collapses ".." segments, so a name such as "..\x" resolves outside the
            // root and the check returns false.
            string full = Path.GetFullPath(path);
            return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        private void UpdateWorkOrderDialogue(JObject data)
        {
            try
            {
                bool success = false;
                string name = CheckData.Check_String(data[LookupText(94324)]);
                string url = CheckData.Check_String(data[LookupText(8346)]);
                // The name comes from the page data, so it is checked against the cache folder
                // before any file is touched.
                string mp3file = Path.Combine(Config.CacheVoiceDir, name + LookupText(119560));
                // A local conversion is done only when the url's extension equals this text;
                // otherwise the url is passed on unchanged.
                if (Path.GetExtension(url) == LookupText(399526))
                {
                    if (!IsInsideFolder(Config.CacheVoiceDir, mp3file))
                    {
                        LogHelper.Log("Invalid voice file name: " + name);
                        return;
                    }
                    // An existing converted file is reused, so each name is downloaded and
                    // converted at most once.
                    if (!File.Exists(mp3file))
                    {
                        string srcfile = Path.Combine(Config.CacheVoiceDir, name + LookupText(399526));
                        if (!IsInsideFolder(Config.CacheVoiceDir, srcfile))
                        {
                            LogHelper.Log("Invalid voice file name: " + name);
                            return;
                        }
                        if (!File.Exists(srcfile))
                        {
                            // If the download fails, the method logs and returns without calling
                            // the page.
                            if (!DownLoadFile.DownloadFile(srcfile, url))
                            {
                                LogHelper.Log(LookupText(458986));
                                return;
                            }
                        }
                        VAEncoder encoder = new VAEncoder();
                        encoder.FFmpegPath = LookupText(399616);
                        VAFile vafile = new VAFile(srcfile);
                        // On a failed encode, no MP3 exists, so the method stops before the data
                        // is changed.
                        if (!encoder.EncodeVA(vafile, QuickAudioEncodingCommands.MP3128Kbps, mp3file).Success)
                        {
                            LogHelper.Log(LookupText(459080));
                            return;
                        }
                    }
                    // The field now points at the cached MP3 through a fixed prefix, the name and
                    // the suffix, instead of the remote url.
                    data[LookupText(45490)] = (JToken)(LookupText(13680) + name + LookupText(119560));
                }
                else
                {
                    data[LookupText(45490)] = (JToken)url;
                }
                success = true;
                vbLmLqCSSf0.BeginInvoke(new Action(() =>
                {
                    if (success)
                    {
                        vbLmLqCSSf0.Chromium.Browser.GetFrame(LookupText(19330)).ExecuteJavaScript(LookupText(459178) + JsonConvert.SerializeObject(data, Newtonsoft.Json.Formatting.None) + LookupText(399840));
                    }
                    else
                    {
                        vbLmLqCSSf0.Chromium.ExecuteJavascript(LookupText(458496) + GESjIr5o6jJo2nt7OB.b29hMshVVec180eFVq.SQ7QSqfEoW() + LookupText(8526));
                    }
                }));
            }
            catch (Exception ex)
            {
                // Any exception, including one from file or lookup work, is logged, and no script
                // runs.
                LogHelper.Log(LookupText(208058) + ex.ToString());
            }
        }

        private void MyUpdateWorkOrderDialogue(long orderid, string cc)
        {
            try
            {
                bool success = false;
                WorkOrderCount workordercount = null;
                WorkOrderUpdateMsg updatemsg = null;
                JObject update = null;
                // Appending the current ticks makes every request URL different.
                string url = Config.ServerURL + LookupText(66944) + Config.AccountID.ToString() + LookupText(10802) + DateTime.Now.Ticks.ToString();
                string temp = RequestCommon.HttpGetData(url, LookupText(459248), new Dictionary<string, string> { { LookupText(208376), orderid.ToString() }, { LookupText(208368), cc } });
                // When the response equals this fixed text, nothing is parsed and success stays
                // false.
                if (string.Compare(LookupText(27596), temp) != 0)
                {
                    JToken tmptoken = JsonConvert.DeserializeObject(temp) as JObject;
                    // The update is read only when this flag is false.
                    if (!CheckData.Check_Bool(tmptoken[LookupText(27622)]))
                    {
                        updatemsg = JsonConvert.DeserializeObject<WorkOrderUpdateMsg>(tmptoken[LookupText(27676)].ToString());
                        success = updatemsg != null;
                        if (success)
                        {
                            // The item is stored before GetWorkOrderCount runs, so the counts
                            // include it.
                            HFGmL3CiVvw.AddWorkOrderItem(updatemsg.update);
                            workordercount = HFGmL3CiVvw.GetWorkOrderCount(Config.OperatorID, Config.GroupID, false);
                            vbLmLqCSSf0.UpdateToList(updatemsg.update);
                            update = new JObject();
                            update.Add(LookupText(65190), workordercount == null ? null : JToken.FromObject(workordercount));
                            update.Add(LookupText(435312), updatemsg.update == null ? null : JToken.FromObject(updatemsg.update));
                        }
                    }
                }
                // BeginInvoke needs a live window handle, so the method returns quietly if the
                // control has none or is disposed.
                if (!vbLmLqCSSf0.IsHandleCreated || vbLmLqCSSf0.IsDisposed)
                {
                    return;
                }
                vbLmLqCSSf0.BeginInvoke(new Action(() =>
                {
                    // The frame is looked up first, so the script runs only if that frame exists.
                    if (success && update != null && vbLmLqCSSf0.Chromium.Browser.GetFrame(LookupText(66936)) != null)
                    {
                        vbLmLqCSSf0.Chromium.Browser.GetFrame(LookupText(66936)).ExecuteJavaScript(LookupText(27500) + JsonConvert.SerializeObject(update, Newtonsoft.Json.Formatting.None) + ");");
                    }
                }));
            }
            catch (Exception ex)
            {
                LogHelper.Log(LookupText(208394) + ex.ToString());
            }
        }

    }
}
