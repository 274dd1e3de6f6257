/*
 * Sends a list of local files to the server's Service.ashx endpoint on a background thread, then
 * makes a separate request that tells the server the batch is finished. DownLoadFileMore sends the
 * paths in order and chooses, per file, whether to convert, shrink, chunk or send it whole. It
 * stops at the first reply of "0" or the first reply whose "filename" field checks true.
 * DownLoadFileMoreEnd reads the server's reply, may pass its "msg" text on, and reports the result
 * through OnUploadEnd. Both methods hand UI work back with BeginInvoke only while the form's
 * handle exists and the form is not disposed.
 */
namespace WCClient.Forms
{
    using Net.HtmlUI;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.IO;
    using System.Threading;
    using System.Windows.Forms;
    using WCClient.Code;
    using WCClient.Code.Common;
    using WCClient.Code.Models;

    public partial class frmMain : Formium
    {

        /// <summary>
        /// Returns at once because the uploads run on a new thread, so the caller gets no result
        /// from this method.
        /// </summary>
        private void DownLoadFileMore(SessionItem session, string visitorid, string[] uploads)
        {
            // These locals sit outside the lambda and are overwritten for each file, so they hold
            // the state of the file currently being sent.
            string filename = null;
            FileInfo info = null;
            bool isimage = false;
            new Thread(() =>
            {
                try
                {
                    bool success = false;
                    JObject obj2 = null;
                    // Files are sent one at a time in array order; an empty array sends nothing.
                    for (int i = 0; i < uploads.Length; i++)
                    {
                        filename = uploads[i];
                        // The extension is lowercased first, so "PHOTO.PNG" and "photo.png" are
                        // treated alike.
                        isimage = CheckData.IsImage(Path.GetExtension(filename).ToLower());
                        info = new FileInfo(filename);
                        Dictionary<string, string> parameters = new Dictionary<string, string>();
                        parameters.Add("guid", StringHelper.GetGuidLongString());
                        parameters.Add("sessionid", session.sessionid.ToString());
                        parameters.Add("visitorid", visitorid);
                        parameters.Add("accessway", session.accessway.ToString());
                        // Ticks is appended as t so that each request URL differs.
                        string str = string.Concat(new object[] { WCClient.Code.Config.ServerURL, "/API/Service.ashx?Action=DownLoadFileMore&AccountID=", WCClient.Code.Config.AccountID, "&t=", DateTime.Now.Ticks });
                        string str2 = string.Empty;
                        if (isimage)
                        {
                            if (info.Extension.EndsWith(".bmp", StringComparison.OrdinalIgnoreCase))
                            {
                                // A .bmp is re-encoded as a .jpg with the same lowercased base
                                // name in the image cache folder, so "Scan.BMP" becomes
                                // "scan.jpg", and later steps send that file.
                                string jpgfile = Path.Combine(WCClient.Code.Config.CacheImageDir, info.Name.ToLower().Replace(".bmp", "") + ".jpg");
                                if (!CImageLibrary.SaveBmpToJpg(filename, jpgfile))
                                {
                                    // A failed conversion ends the whole thread, so later files in
                                    // uploads are not sent.
                                    return;
                                }
                                filename = jpgfile;
                                info = new FileInfo(filename);
                                // The limit is checked against the converted jpg. An oversized
                                // result shows the too-large notice on the UI thread and ends the
                                // batch.
                                if (info.Length > WCClient.Code.Config.Send_Pic_Size_Max)
                                {
                                    if (this.IsHandleCreated && !this.IsDisposed)
                                    {
                                        this.BeginInvoke(new Action(this.ShowFileTooLarge));
                                    }
                                    return;
                                }
                            }
                            Size size = CImageLibrary.GetImageSize(filename);
                            // Large means that either side exceeds 0x5dc (1500).
                            bool large = (size.Width > 0x5dc) || (size.Height > 0x5dc);
                            // Images over the normal size limit, or large images when accessway is
                            // 10, are re-encoded in memory and sent as a byte buffer; all other
                            // images are sent as the file itself.
                            if ((info.Length > WCClient.Code.Config.Pic_Normal_Size_Max) || ((session.accessway == 10) && large))
                            {
                                byte[] buffer = null;
                                // Past the hard limit, or large with accessway 10, the image
                                // becomes a thumbnail built with 800 and 0x400 (1024). Otherwise
                                // it is compressed with 50 as the quality argument.
                                if ((info.Length > WCClient.Code.Config.Pic_Size_Max) || ((session.accessway == 10) && large))
                                {
                                    buffer = CImageLibrary.GetThumbnail(filename, 800, 0x400);
                                }
                                else
                                {
                                    buffer = CImageLibrary.CompressToBytes(filename, 50L);
                                }
                                str2 = RequestCommon.HttpGetData(str, "&Action=DownLoadFileMore", buffer, filename, parameters);
                            }
                            else
                            {
                                str2 = RequestCommon.HttpGetData(str, "&Action=DownLoadFileMore", filename, parameters);
                            }
                        }
                        else if (info.Length > 0x300000L)
                        {
                            // Non-images over 0x300000 bytes (3 MB) are sent in chunks; smaller
                            // ones go in a single request.
                            str2 = RequestCommon.HttpChunkSendFile(str, "&Action=DownLoadFileMore", filename, parameters);
                        }
                        else
                        {
                            str2 = RequestCommon.HttpGetData(str, "&Action=DownLoadFileMore", filename, parameters);
                        }
                        // A reply of exactly "0" stops the loop, and the remaining files are
                        // skipped.
                        if (string.Compare("0", str2) == 0)
                        {
                            break;
                        }
                        // Any other reply is parsed as JSON. If the reply is not an object, obj2
                        // is null and the indexer below throws; the catch then logs the exception.
                        obj2 = JsonConvert.DeserializeObject(str2) as JObject;
                        if (CheckData.Check_Bool(obj2["filename"]))
                        {
                            break;
                        }
                        // Once set after the first accepted file, success is never cleared.
                        success = true;
                    }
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
                catch (Exception exception)
                {
                    // Any exception from conversion, sending or parsing ends the batch and is only
                    // logged.
                    WCClient.Code.Common.LogHelper.Log("DownLoadFileMore:" + exception.ToString());
                }
            }).Start();
        }

        /// <summary>
        /// Closes the batch for the session on a new thread and passes the outcome to OnUploadEnd
        /// on the UI thread.
        /// </summary>
        private void DownLoadFileMoreEnd(SessionItem session)
        {
            new Thread(() =>
            {
                bool success = false;
                Dictionary<string, string> parameters = new Dictionary<string, string>();
                parameters.Add("sessionid", session.sessionid.ToString());
                parameters.Add("visitorid", session.visitorid);
                string str = string.Concat(new object[] { WCClient.Code.Config.ServerURL, "/API/Service.ashx?Action=DownLoadFileMoreEnd&AccountID=", WCClient.Code.Config.AccountID, "&t=", DateTime.Now.Ticks });
                string str4 = RequestCommon.HttpGetData(str, "&Action=DownLoadFileMoreEnd", parameters);
                JObject obj2 = null;
                string filet = string.Empty;
                // A "0" reply skips parsing and leaves success false.
                if (string.Compare("0", str4) != 0)
                {
                    try
                    {
                        obj2 = JsonConvert.DeserializeObject(str4) as JObject;
                        if (obj2 == null)
                        {
                        }
                        else if (!CheckData.Check_Bool(obj2["filename"]))
                        {
                            success = true;
                        }
                        else
                        {
                            // When "filename" checks true, the reply's "msg" text goes to
                            // ShowSessionMessage for this session, unless it is empty.
                            filet = (string) obj2["msg"];
                            if (string.Compare("", filet) != 0)
                            {
                                this.ShowSessionMessage(session.sessionid, filet);
                            }
                        }
                    }
                    catch (Exception exception)
                    {
                        WCClient.Code.Common.LogHelper.Log("DownLoadFileMoreEnd:" + exception.ToString());
                    }
                }
                // OnUploadEnd still runs after a "0" reply or a parse error, and reports false in
                // those cases.
                if (this.IsHandleCreated && !this.IsDisposed)
                {
                    this.BeginInvoke(new Action(() => this.OnUploadEnd(session, success)));
                }
            }).Start();
        }

    }
}
