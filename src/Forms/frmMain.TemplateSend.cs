/*
 * Uploads chat attachments and requests a template for a chat session over HTTP. chatTemplateSend
 * walks a list of local file paths and picks, per file, a plain upload, an in-memory resized or
 * compressed image upload, or a chunked upload for large non-image files. It stops the batch when
 * a response matches a fixed marker string or carries a true flag. sendTemplate posts the session
 * and visitor ids, passes any returned path to ProcessTemplate, and reports the outcome to
 * TemplateSendCompleted on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Net.HtmlUI;
using WCClient.Code;
using WCClient.Code.Common;
using Newtonsoft.Json.Linq;
using WCClient.Code.Models;
using Newtonsoft.Json;
using static ResourceLookup.StringTable;

namespace WCClient.Forms
{
    public partial class frmMain : Formium
    {
        /// <summary>
        /// Any exception ends the whole batch and is only logged, so the caller gets no result or
        /// error back.
        /// </summary>
        private void chatTemplateSend(SessionItem session, string visitorid, string[] uploads)
        {
            string filename;
            bool isimage;
            System.IO.FileInfo fi;
            try
            {
                JObject json = null;
                foreach (string upload in uploads)
                {
                    filename = upload;
                    isimage = CheckData.IsImage(System.IO.Path.GetExtension(filename).ToLower());
                    fi = new System.IO.FileInfo(filename);

                    Dictionary<string, string> par = new Dictionary<string, string>();
                    // Each file gets a fresh GUID string along with the session id, visitor id and
                    // access way.
                    par.Add(GetString(25312), StringHelper.GetGuidLongString());
                    par.Add(GetString(8570), session.sessionid.ToString());
                    par.Add(GetString(8504), visitorid);
                    par.Add(GetString(14702), session.accessway.ToString());

                    // Appending DateTime.Now.Ticks gives each request a distinct URL.
                    string url = Config.ServerURL + GetString(113686) + Config.AccountID + GetString(10704) + DateTime.Now.Ticks;
                    string result = "";

                    if (isimage)
                    {
                        // Matching files are first converted to JPEG in the cache image directory.
                        // If the conversion fails, the method returns, so the remaining uploads
                        // are skipped as well.
                        if (fi.Extension.EndsWith(GetString(88886), StringComparison.OrdinalIgnoreCase))
                        {
                            string jpgfile = System.IO.Path.Combine(Config.CacheImageDir, fi.Name.ToLower().Replace(GetString(88886), "") + GetString(19504));
                            if (!CImageLibrary.SaveBmpToJpg(filename, jpgfile))
                            {
                                return;
                            }
                            filename = jpgfile;
                            fi = new System.IO.FileInfo(filename);
                            // The size limit is checked on the converted file. An oversize file
                            // shows a tip on the UI thread and also ends the batch.
                            if (fi.Length > Config.Send_Pic_Size_Max)
                            {
                                if (IsHandleCreated && !IsDisposed)
                                {
                                    BeginInvoke(new Action(ShowPicTooLargeTip));
                                }
                                return;
                            }
                        }

                        Size pic_size = CImageLibrary.GetImageSize(filename);
                        // For access way 10, an image wider or taller than 1500 pixels is treated
                        // as oversized whatever its byte length, for example 1600x900.
                        bool bigsize = session.accessway == 10 && (pic_size.Width > 1500 || pic_size.Height > 1500);
                        // A file above Pic_Normal_Size_Max but within Pic_Size_Max is compressed.
                        // One above Pic_Size_Max, or flagged bigsize, is sent as an 800 by 1024
                        // thumbnail instead. Either way the bytes are uploaded in place of the
                        // file.
                        if (fi.Length > Config.Pic_Normal_Size_Max || bigsize)
                        {
                            byte[] bytes = null;
                            if (fi.Length > Config.Pic_Size_Max || bigsize)
                            {
                                bytes = CImageLibrary.GetThumbnail(filename, 800, 1024);
                            }
                            else
                            {
                                bytes = CImageLibrary.CompressToBytes(filename, 50L);
                            }
                            result = RequestCommon.HttpGetData(url, GetString(381550), bytes, filename, par);
                        }
                        else
                        {
                            result = RequestCommon.HttpGetData(url, GetString(381550), filename, par);
                        }
                    }
                    else
                    {
                        // 3145728 bytes is 3 MiB; non-image files larger than that are sent in
                        // chunks.
                        if (fi.Length > 3145728L)
                        {
                            result = RequestCommon.HttpChunkSendFile(url, GetString(381572), filename, par);
                        }
                        else
                        {
                            result = RequestCommon.HttpGetData(url, GetString(381602), filename, par);
                        }
                    }

                    // The marker response is checked before parsing, so it never reaches the JSON
                    // step.
                    if (string.Compare(GetString(27406), result) == 0)
                    {
                        break;
                    }

                    // If the result is not a JSON object, json is null and the indexer throws,
                    // which the catch below logs.
                    json = JsonConvert.DeserializeObject(result) as JObject;
                    if (CheckData.Check_Bool(json[GetString(27432)]))
                    {
                        break;
                    }
                }
            }
            catch (Exception err)
            {
                LogHelper.Log(GetString(381622) + err.ToString());
            }
        }

        private void sendTemplate(SessionItem session)
        {
            Dictionary<string, string> par = new Dictionary<string, string>();
            par.Add(GetString(8570), session.sessionid.ToString());
            par.Add(GetString(8504), session.visitorid);

            // The request carries only the session and visitor ids, and the URL is made unique
            // with the current ticks.
            string url = Config.ServerURL + GetString(89084) + Config.AccountID + GetString(10704) + DateTime.Now.Ticks;
            string result = RequestCommon.HttpGetData(url, GetString(381660), par);

            bool success = false;
            JObject json = null;
            string path = string.Empty;

            // success stays false when the marker string comes back or the flag is true. A path is
            // read only in the flagged case.
            if (string.Compare(GetString(27406), result) != 0)
            {
                json = JsonConvert.DeserializeObject(result) as JObject;
                if (!CheckData.Check_Bool(json[GetString(27432)]))
                {
                    success = true;
                }
                else
                {
                    path = (string)json[GetString(27450)];
                    // ProcessTemplate runs only when the returned path differs from this fixed
                    // string.
                    if (string.Compare(GetString(23526), path) != 0)
                    {
                        ProcessTemplate(session.sessionid, path);
                    }
                }
            }

            // If the form has no handle or is disposed, TemplateSendCompleted is never called.
            if (IsHandleCreated && !IsDisposed)
            {
                BeginInvoke(new Action(() => TemplateSendCompleted(success)));
            }
        }
    }
}
