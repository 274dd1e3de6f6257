/*
 * Uploads local files to the server for a chat session, and separately asks the server for a
 * session's state, by building URLs from Config.ServerURL, a string-table path, Config.AccountID
 * and a tick timestamp, then posting through RequestCommon. FILESEND sends each path in turn:
 * bitmaps become JPEGs first, large images are shrunk, and big non-image files go in chunks. It
 * stops at the first reply that matches a string-table value or whose JSON flag is true.
 * SyncSessionInfo posts the session id, may refresh the session cache, and then queues
 * RunSessionFlow on the form's thread with its result.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Net.HtmlUI;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using WCClient.Code;
using WCClient.Code.Models;
using WCClient.Code.Common;

namespace WCClient.Forms
{
    public partial class frmMain : Formium
    {
        
        #region 文件上传下载
        //文件发送
        public void FILESEND(string[] uploads, SessionItem session, string visitorid)
        {
            string filename;
            bool isimage;
            FileInfo fi;
            try
            {
                Dictionary<string, string> pars;
                string url = string.Empty;
                string r = string.Empty;
                JObject jo = null;
                // Files are sent in array order, and a break or return ends the whole batch, so
                // later paths are then left unsent.
                foreach (var item in uploads)
                {
                    filename = item;
                    isimage = CheckData.IsImage(Path.GetExtension(filename).ToLower());
                    fi = new FileInfo(filename);

                    pars = new Dictionary<string, string>();
                    // Each file gets a new request id, so two uploads never share one.
                    pars.Add("questid", StringHelper.GetGuidLongString());
                    pars.Add("sessionid", session.sessionid.ToString());
                    pars.Add("visitorid", visitorid);
                    pars.Add("accessway", session.accessway.ToString());
                    // The tick timestamp makes each URL differ from the last, even for the same
                    // account.
                    url = Config.ServerURL + (string)StringResources.StringTable.GetString(109018) + Config.AccountID + "&timestamp=" + DateTime.Now.Ticks;
                    r = string.Empty;

                    if (isimage)
                    {
                        string bmpext = (string)StringResources.StringTable.GetString(84172);
                        if (fi.Extension.EndsWith(bmpext, StringComparison.OrdinalIgnoreCase))
                        {
                            string newfile = Path.Combine(Config.CacheImageDir, fi.Name.ToLower().Replace(bmpext, "") + (string)StringResources.StringTable.GetString(17384));
                            // A failed conversion returns from the method, so none of the
                            // remaining files are sent.
                            if (!CImageLibrary.SaveBmpToJpg(filename, newfile))
                                return;
                            filename = newfile;
                            fi = new FileInfo(filename);
                            // Only converted bitmaps are checked against Send_Pic_Size_Max; when
                            // one is too large, PushPageStateCopy is queued on the UI thread and
                            // the method returns.
                            if (fi.Length > Config.Send_Pic_Size_Max)
                            {
                                if (this.IsHandleCreated && !this.IsDisposed)
                                    this.BeginInvoke(new Action(this.PushPageStateCopy));
                                return;
                            }
                        }

                        Size size = CImageLibrary.GetImageSize(filename);
                        // For example, a 1600x900 image counts as big because its width passes
                        // 1500.
                        bool isbig = size.Width > 1500 || size.Height > 1500;
                        if (fi.Length > Config.Pic_Normal_Size_Max || (session.accessway == 10 && isbig))
                        {
                            byte[] bs = null;
                            // Tiers: above Pic_Size_Max, or big with accessway 10, sends a
                            // thumbnail bounded by 800 and 1024; between Pic_Normal_Size_Max and
                            // Pic_Size_Max, sends a quality-50 compressed copy; otherwise sends
                            // the file unchanged.
                            if (fi.Length > Config.Pic_Size_Max || (session.accessway == 10 && isbig))
                                bs = CImageLibrary.GetThumbnail(filename, 800, 1024);
                            else
                                bs = CImageLibrary.CompressToBytes(filename, 50L);
                            r = RequestCommon.HttpGetData(url, "图片上传", bs, filename, pars);
                        }
                        else
                            r = RequestCommon.HttpGetData(url, "图片上传", filename, pars);
                    }
                    else
                    {
                        // 3145728 bytes is 3 MiB, so a 4 MiB file is sent in chunks and a 2 MiB
                        // file in a single request.
                        if (fi.Length > 3145728L)
                            r = RequestCommon.HttpChunkSendFile(url, (string)StringResources.StringTable.GetString(363316), filename, pars);
                        else
                            r = RequestCommon.HttpGetData(url, (string)StringResources.StringTable.GetString(363346), filename, pars);
                    }

                    // This reply is compared before any JSON parsing, so it is never deserialized.
                    if (string.Compare((string)StringResources.StringTable.GetString(25222), r) == 0)
                        break;

                    jo = JsonConvert.DeserializeObject(r) as JObject;
                    // A true flag ends the batch, so later files are sent only while each reply's
                    // flag stays false.
                    if (CheckData.Check_Bool(jo[(string)StringResources.StringTable.GetString(25248)]))
                        break;
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged here, and the files after the failing one are skipped.
                LogHelper.Log("发生文件时发生异常:" + ex.ToString());
            }
        }
        #endregion

        private void SyncSessionInfo(SessionItem session)
        {
            bool success = false;
            Dictionary<string, string> pars = new Dictionary<string, string>();
            pars.Add("sessionid", session.sessionid.ToString());
            string url = Config.ServerURL + (string)StringResources.StringTable.GetString(84380) + Config.AccountID + "&timestamp=" + DateTime.Now.Ticks;
            string r = RequestCommon.HttpGetData(url, (string)StringResources.StringTable.GetString(363404), pars);
            JObject jo = null;
            string value = string.Empty;
            // When the reply equals this string-table value, success stays false and the cache is
            // left unchanged.
            if (string.Compare((string)StringResources.StringTable.GetString(25222), r) != 0)
            {
                jo = JsonConvert.DeserializeObject(r) as JObject;
                // A false flag means success; a true flag instead supplies a value that refreshes
                // the cache unless it matches another string-table entry.
                if (!CheckData.Check_Bool(jo[(string)StringResources.StringTable.GetString(25248)]))
                {
                    success = true;
                }
                else
                {
                    value = CheckData.Check_String(jo[(string)StringResources.StringTable.GetString(25266)]);
                    if (string.Compare((string)StringResources.StringTable.GetString(21374), value) != 0)
                        this.UpdateSessionCache(session.sessionid, value);
                }
            }

            // BeginInvoke needs a live window handle, so a closed or not-yet-shown form skips
            // RunSessionFlow.
            if (this.IsHandleCreated && !this.IsDisposed)
                this.BeginInvoke(new Action(() => this.RunSessionFlow(session, success)));
        }
    }
}
