/*
 * Uploads a session's selected files to the server and asks the server for a session's state.
 * UploadFiles handles one path at a time: bitmaps are converted to JPEG, large images are shrunk,
 * and big non-image files are sent in chunks. Each file goes to the same upload endpoint with the
 * same session fields. RequestSessionState posts the session and visitor ids, may refresh the
 * session cache from the reply, then passes a flag to the callback on the form's thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;
using Net.HtmlUI;
using WCClient.Code;
using Newtonsoft.Json;
using WCClient.Code.Common;
using WCClient.Code.Models;

namespace WCClient.Forms
{
    public partial class frmMain : Formium
    {
        /// <summary>
        /// The loop stops early when the reply equals a looked-up string or its success field
        /// checks true. Each return inside the loop leaves the whole method, so later files are
        /// skipped and the final BeginInvoke never runs.
        /// </summary>
        void UploadFiles(SessionItem session, string visitorid, string[] uploads, bool isimage)
        {
            try
            {
                bool success = false;
                for (int i = 0; i < uploads.Length; i++)
                {
                    string filename = uploads[i];
                    isimage = CheckData.IsImage(Path.GetExtension(filename).ToLower());
                    FileInfo fi = new FileInfo(filename);
                    Dictionary<string, string> dict = new Dictionary<string, string>();
                    // A new token is made for each file, so no two uploads share one.
                    dict.Add("access-token", StringHelper.GetGuidLongString());
                    dict.Add("session", session.sessionid.ToString());
                    dict.Add("visitorid", visitorid);
                    dict.Add(ResourceLookup.StringTable.kfkltptokUF(14552), session.accessway.ToString());
                    // Adding the current Ticks makes each request URL differ.
                    string url = Config.ServerURL + "api/uploadfile2?accountid=" + WCClient.Code.Config.AccountID + "&t=" + DateTime.Now.Ticks;
                    string data = string.Empty;
                    if (isimage)
                    {
                        if (fi.Extension.EndsWith(ResourceLookup.StringTable.kfkltptokUF(86016), StringComparison.OrdinalIgnoreCase))
                        {
                            // The converted copy goes in the cache image folder. Its name is the
                            // lowercased file name with the matched extension text removed and
                            // ".jpg" added.
                            string new_filename = Path.Combine(Config.CacheImageDir, fi.Name.ToLower().Replace(ResourceLookup.StringTable.kfkltptokUF(86016), "") + ".jpg");
                            // If the conversion fails, the method ends and nothing more is
                            // uploaded.
                            if (!CImageLibrary.SaveBmpToJpg(filename, new_filename))
                                return;
                            filename = new_filename;
                            fi = new FileInfo(filename);
                            // The size limit is checked only for converted bitmaps. A converted
                            // file that is still too large makes the form run
                            // ExecuteScriptWithLanguage on its own thread, and uploading stops.
                            if (fi.Length > Config.Send_Pic_Size_Max)
                            {
                                if (this.IsHandleCreated && !this.IsDisposed)
                                    this.BeginInvoke(new Action(ExecuteScriptWithLanguage));
                                return;
                            }
                        }

                        var size = CImageLibrary.GetImageSize(filename);
                        // For example, a 1600x900 image counts as large because its width is over
                        // 1500.
                        bool largeSize = size.Width > 1500 || size.Height > 1500;
                        // There are three tiers. Files above Pic_Size_Max, or large images when
                        // accessway is 10, get an 800x1024 thumbnail. Files above
                        // Pic_Normal_Size_Max only are compressed with 50. All other images are
                        // sent unchanged.
                        if (fi.Length > Config.Pic_Normal_Size_Max || (session.accessway == 10 && largeSize))
                        {
                            byte[] thumb_bytes = null;
                            if (fi.Length > Config.Pic_Size_Max || (session.accessway == 10 && largeSize))
                                thumb_bytes = CImageLibrary.GetThumbnail(filename, 800, 1024);
                            else
                                thumb_bytes = CImageLibrary.CompressToBytes(filename, 50);
                            data = RequestCommon.HttpGetData(url, "file", thumb_bytes, filename, dict);
                        }
                        else
                        {
                            data = RequestCommon.HttpGetData(url, "file", filename, dict);
                        }
                    }
                    else
                    {
                        //如果是大文件，需要分割
                        if (fi.Length > 3145728)
                        {
                            data = RequestCommon.HttpChunkSendFile(url, "file", filename, dict);
                        }
                        else
                        {
                            data = RequestCommon.HttpGetData(url, ResourceLookup.StringTable.kfkltptokUF(368976), filename, dict);
                        }
                    }
                    if (string.Compare(ResourceLookup.StringTable.kfkltptokUF(25694), data) == 0)
                        break;
                    // A reply that is not JSON makes this line throw, and the exception ends up in
                    // the catch below.
                    JObject jsonData = JsonConvert.DeserializeObject(data) as JObject;
                    if (CheckData.Check_Bool(jsonData["success"]))
                        break;
                    success = true;
                }
                // Marshalling is skipped when the form has no window handle or has been disposed.
                if (this.IsHandleCreated && !this.IsDisposed)
                {
                    this.BeginInvoke(new Action(() =>
                    {
                        if (!success)
                        {
                        }
                    }));
                }
            }
            catch (Exception err)
            {
                // Exceptions, such as file I/O or JSON parse errors, are only logged. The caller
                // gets no signal.
                LogHelper.Log("UploadFiles:" + err.ToString());
            }
        }

        /// <summary>
        /// This method has no try block, so parse errors reach the caller. If the form has no
        /// handle or is disposed, the callback is never called.
        /// </summary>
        internal void RequestSessionState(SessionItem session, Action<bool> callback)
        {
            bool success = false;
            Dictionary<string, string> dict = new Dictionary<string, string>();
            dict.Add("session", session.sessionid.ToString());
            dict.Add("visitorid", session.visitorid);
            string url = Config.ServerURL + ResourceLookup.StringTable.kfkltptokUF(86224) + WCClient.Code.Config.AccountID + "&t=" + DateTime.Now.Ticks;
            string data = RequestCommon.HttpGetData(url, ResourceLookup.StringTable.kfkltptokUF(369034), dict);
            success = false;
            JObject jsonData = null;
            string value = string.Empty;
            // success is set to true only when the reply is not the looked-up string and its
            // success field checks false.
            if (string.Compare(ResourceLookup.StringTable.kfkltptokUF(25694), data) != 0)
            {
                jsonData = JsonConvert.DeserializeObject(data) as JObject;
                if (!CheckData.Check_Bool(jsonData["success"]))
                {
                    success = true;
                }
                else
                {
                    // When the field value differs from the second looked-up string,
                    // RefreshSessionCache saves it for this session id.
                    value = CheckData.Check_String(jsonData[ResourceLookup.StringTable.kfkltptokUF(25738)]);
                    if (string.Compare(ResourceLookup.StringTable.kfkltptokUF(21864), value) != 0)
                    {
                        RefreshSessionCache(session.sessionid, value);
                    }
                }
            }
            if (this.IsHandleCreated && !this.IsDisposed)
            {
                // BeginInvoke queues the callback to run on the form's thread, after this method
                // has returned.
                this.BeginInvoke(new Action(() => callback(success)));
            }
        }
    }
}
