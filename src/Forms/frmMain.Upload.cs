/*
 * Uploads local files to the chat server for a session and fetches session info, both over HTTP
 * through RequestCommon. For each upload, uploadFile picks a route by file type and size: bitmaps
 * are converted to JPEG first, large images are shrunk in memory, and big non-image files are sent
 * in chunks. Both methods read the JSON reply's success field. They then hand results to the UI
 * thread with BeginInvoke, and only while the form's handle exists and the form is not disposed.
 */
using Microsoft.Win32;
using Net.HtmlUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.Remoting.Messaging;
using System.Windows.Forms;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.Models;
using WCClient.Forms;
using WCClient.Properties;

namespace WCClient.Forms {
    public partial class frmMain : Formium {
        /// <summary>
        /// Goes through the paths in order and sends each with the session id, the visitor id, the
        /// access way and a fresh guid as form fields. Any exception ends the whole batch.
        /// </summary>
        internal void uploadFile(String[] uploads, SessionItem session, String visitorid) {
            try {
                bool success = false;
                JObject json = null;
                for (int i = 0; i < uploads.Length; i++) {
                    String filename = uploads[i];
                    bool isimage = CheckData.IsImage(Path.GetExtension(filename).ToLower());
                    FileInfo fi = new FileInfo(filename);
                    Dictionary<String, String> d = new Dictionary<String, String>();
                    d.Add("guid", StringHelper.GetGuidLongString());
                    d.Add("sessionid", session.sessionid.ToString());
                    d.Add("visitorid", visitorid);
                    d.Add("accessway", session.accessway.ToString());
                    // The tick count in the query string makes each request URL unique.
                    String url = Config.ServerURL + "/data/sendfile.ashx?account=" + Config.AccountID + "&t=" + DateTime.Now.Ticks;
                    String strRs = String.Empty;
                    if (isimage) {
                        if (fi.Extension.EndsWith(".bmp", StringComparison.OrdinalIgnoreCase)) {
                            String thumbfilename = Path.Combine(Config.CacheImageDir, fi.Name.ToLower().Replace(".bmp", "") + ".jpg");
                            // If conversion fails the method returns at once, so later files in
                            // the array are not sent either.
                            if (!CImageLibrary.SaveBmpToJpg(filename, thumbfilename)) return;
                            filename = thumbfilename;
                            fi = new FileInfo(filename);
                            // The size limit is checked against the converted JPEG, not the
                            // original bitmap.
                            if (fi.Length > Config.Send_Pic_Size_Max) {
                                if (IsHandleCreated && !IsDisposed) {
                                    BeginInvoke(new Action(ShowFileTooLarge));
                                }
                                return;
                            }
                        }
                        Size p = CImageLibrary.GetImageSize(filename);
                        // With access way 10, an image of 1600x900 counts as big, because its
                        // width is over 1500, whatever its byte size.
                        bool bigImage = session.accessway == 10 && (p.Width > 1500 || p.Height > 1500);
                        if (fi.Length > Config.Pic_Normal_Size_Max || bigImage) {
                            byte[] imageBytes = null;
                            // Files over Pic_Size_Max, and big images, become an 800x1024
                            // thumbnail. Files between Pic_Normal_Size_Max and Pic_Size_Max are
                            // compressed with the argument 50. Smaller ones are sent from disk
                            // unchanged.
                            if (fi.Length > Config.Pic_Size_Max || bigImage) {
                                imageBytes = CImageLibrary.GetThumbnail(filename, 800, 1024);
                            } else {
                                imageBytes = CImageLibrary.CompressToBytes(filename, 50L);
                            }
                            strRs = RequestCommon.HttpGetData(url, "/image/chunkupload", imageBytes, filename, d);
                        } else {
                            strRs = RequestCommon.HttpGetData(url, "/image/chunkupload", filename, d);
                        }
                    } else if (fi.Length > 3145728L) {
                        strRs = RequestCommon.HttpChunkSendFile(url, "/file/chunkupload", filename, d);
                    } else {
                        strRs = RequestCommon.HttpGetData(url, "/file/upload", filename, d);
                    }
                    // The loop moves to the next file only when the reply parses and Check_Bool
                    // rejects its success field. An exact match with the literal, or an accepted
                    // success value, ends the loop.
                    if (string.Compare("{\"success\":true}", strRs) != 0) {
                        json = JsonConvert.DeserializeObject(strRs) as JObject;
                        if (!CheckData.Check_Bool(json["success"])) {
                            success = true;
                            continue;
                        }
                    }
                    break;
                }
                if (IsHandleCreated && !IsDisposed) {
                    BeginInvoke(new Action(() => {
                        if (!success) {
                        }
                    }));
                }
            } catch (Exception err) {
                // Errors, including a reply that does not parse as a JSON object, are logged and
                // swallowed.
                LogHelper.Log("coreweb607Upload error" + err.ToString());
            }
        }

        /// <summary>
        /// Posts the session and visitor ids and caches a non-empty data field from the reply. The
        /// session and the computed flag then go to OnSessionInfoRequested on the UI thread.
        /// </summary>
        private void requestSessionInfo(SessionItem session) {
            bool success = false;
            Dictionary<String, String> d = new Dictionary<String, String>();
            d.Add("sessionid", session.sessionid.ToString());
            d.Add("visitorid", session.visitorid);
            String url = Config.ServerURL + "/data/sessioninfo.ashx?account=" + Config.AccountID + "&t=" + DateTime.Now.Ticks;
            String strRs = RequestCommon.HttpGetData(url, "/session/info", d);
            JObject json = null;
            String value = String.Empty;
            // An exact match with the literal skips both branches, so success stays false and the
            // cache is not touched.
            if (string.Compare("{\"success\":true}", strRs) != 0) {
                json = JsonConvert.DeserializeObject(strRs) as JObject;
                if (!CheckData.Check_Bool(json["success"])) {
                    success = true;
                } else {
                    value = Convert.ToString(json["data"]);
                    if (string.Compare("", value) != 0) {
                        RefreshSessionCache(session.sessionid, value);
                    }
                }
            }
            // This method has no catch, so a reply that is not a JSON object throws to the caller
            // before reaching this call.
            if (IsHandleCreated && !IsDisposed) {
                BeginInvoke(new Action(() => OnSessionInfoRequested(session, success)));
            }
        }
    }
}
