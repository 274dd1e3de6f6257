/*
 * Uploads a list of image files for a chat session to the server, then hands the outcome back to
 * the owning form's thread through BeginInvoke. ImageUploadState carries the form, session,
 * visitor id and file paths; ProcessUpload handles the paths in order. For each file it may first
 * convert it to a cached JPEG, then send it as is, compressed or as a thumbnail, choosing by size
 * and dimensions, and finally read the JSON reply. UploadResult carries the success flag into the
 * callback, and any exception is logged instead of rethrown.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.Models;

namespace WCClient.Forms
{
    public partial class frmMain : Formium
    {
        /// <summary>
        /// All four fields must be set before ProcessUpload runs; a null uploads array throws
        /// inside the try block and is only logged.
        /// </summary>
        private sealed class ImageUploadState
        {
            public frmMain owner;
            public SessionItem session;
            public string visitorid;
            public string[] uploads;

            internal void ProcessUpload()
            {
                try
                {
                    UploadResult result = new UploadResult();
                    result.success = false;
                    string path = string.Empty;
                    FileInfo fileInfo = null;
                    string[] files = uploads;
                    for (int index = 0; index < files.Length; index++)
                    {
                        path = files[index];
                        fileInfo = new FileInfo(path);
                        if (fileInfo.Extension.EndsWith(LookupString(84172), StringComparison.OrdinalIgnoreCase))
                        {
                            // The cache file name is the lowercased original name with the matched
                            // extension text removed, plus a second suffix.
                            string jpgPath = Path.Combine(Config.CacheImageDir, fileInfo.Name.ToLower().Replace(LookupString(84172), "") + LookupString(17384));
                            if (!CImageLibrary.SaveBmpToJpg(path, jpgPath))
                            {
                                // A failed conversion ends the whole batch, and no completion
                                // callback is posted.
                                return;
                            }
                            path = jpgPath;
                            fileInfo = new FileInfo(path);
                            // Only converted files are checked against Send_Pic_Size_Max; an
                            // oversized one posts PushPageState and stops the batch.
                            if (fileInfo.Length > Config.Send_Pic_Size_Max)
                            {
                                if (owner.IsHandleCreated && !owner.IsDisposed)
                                {
                                    owner.BeginInvoke(new Action(owner.PushPageState));
                                }
                                return;
                            }
                        }

                        Dictionary<string, string> parameters = new Dictionary<string, string>();
                        // A new GUID string is generated for every file.
                        parameters.Add(LookupString(23110), StringHelper.GetGuidLongString());
                        parameters.Add(LookupString(8128), session.sessionid.ToString());
                        parameters.Add(LookupString(8062), visitorid);
                        parameters.Add(LookupString(14084), session.accessway.ToString());
                        // Appending DateTime.Now.Ticks makes each request URL different.
                        string url = string.Concat(new object[]
                        {
                            Config.ServerURL,
                            LookupString(109018),
                            Config.AccountID,
                            LookupString(10246),
                            DateTime.Now.Ticks
                        });
                        string response = string.Empty;
                        Size imageSize = CImageLibrary.GetImageSize(path);

                        // Example: a 2000x1000 image with accessway 10 is resized even if its byte
                        // size is small, because the dimension test also forces the thumbnail
                        // branch below.
                        bool needCompress = fileInfo.Length > Config.Pic_Normal_Size_Max
                            || (session.accessway == 10 && (imageSize.Width > 1500 || imageSize.Height > 1500));
                        if (needCompress)
                        {
                            byte[] buffer = null;
                            bool useThumbnail = fileInfo.Length > Config.Pic_Size_Max
                                || (session.accessway == 10 && (imageSize.Width > 1500 || imageSize.Height > 1500));
                            if (useThumbnail)
                            {
                                // The thumbnail is requested at 800 by 1024, which keeps oversized
                                // or large-dimension images within a fixed bound.
                                buffer = CImageLibrary.GetThumbnail(path, 800, 1024);
                            }
                            else
                            {
                                buffer = CImageLibrary.CompressToBytes(path, 50L);
                            }
                            response = RequestCommon.HttpGetData(url, LookupString(363294), buffer, path, parameters);
                        }
                        else
                        {
                            response = RequestCommon.HttpGetData(url, LookupString(363294), path, parameters);
                        }

                        // When the response equals this lookup string, the file changes neither
                        // the loop nor the success flag.
                        if (string.Compare(LookupString(25222), response) != 0)
                        {
                            JObject json = JsonConvert.DeserializeObject(response) as JObject;
                            // A true value here ends the loop early, so success keeps whatever an
                            // earlier file set.
                            if (CheckData.Check_Bool(json[LookupString(25248)]))
                            {
                                break;
                            }
                            // success is never reset, so one accepted file is enough for a true
                            // result.
                            result.success = true;
                        }
                    }

                    // Posting is skipped once the form has no handle or is disposed, because
                    // BeginInvoke needs a live handle.
                    if (owner.IsHandleCreated && !owner.IsDisposed)
                    {
                        owner.BeginInvoke(new Action(result.OnUploadComplete));
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Log(LookupString(23602) + ex.ToString());
                }
            }

            private static string LookupString(int id)
            {
                return (string)StringResources.StringTable.uh64Pyi0bfp(id);
            }
        }

        private sealed class UploadResult
        {
            internal bool success;

            internal void OnUploadComplete()
            {
            }
        }
    }
}
