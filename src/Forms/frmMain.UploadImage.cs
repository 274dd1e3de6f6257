/*
 * Uploads each given image file to the server's gallery-upload command, tagging the request with
 * the session, visitor and access-way headers. Files whose extension ends in "_thumb" are first
 * converted to a JPG in the image cache directory and checked against the send-size limit.
 * Oversized or, for Salebar sessions, very large-dimension images are shrunk to bytes before
 * sending. UI work is marshalled through BeginInvoke and guarded by handle and disposal checks,
 * and any exception is logged rather than rethrown.
 */
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using WCClient.Code.Common;
using WCClient.Code;
using Net.HtmlUI;
using WCClient.Code.Models;

namespace WCClient.Forms
{
    public partial class frmMain : Formium
    {

        /// <summary>
        /// 上传图片
        /// </summary>
        private void UploadImage(string[] uploads, SessionItem session, string visitorid)
        {
            try
            {
                bool success = false;
                string fName = string.Empty;
                FileInfo finfo = null;

                foreach (var item in uploads)
                {
                    fName = item;
                    finfo = new FileInfo(fName);

                    // The "_thumb" marker is part of the extension, e.g. "abc.PNG_thumb" becomes
                    // "abc.png.jpg" in the cache directory.
                    if (finfo.Extension.EndsWith("_thumb", StringComparison.OrdinalIgnoreCase))
                    {
                        string imageUrl = Path.Combine(Config.CacheImageDir, finfo.Name.ToLower().Replace("_thumb", "") + ".jpg");
                        if (!CImageLibrary.SaveBmpToJpg(fName, imageUrl))
                        {
                            // Returning here ends the whole method, so any remaining files are
                            // skipped and no success tip is shown.
                            return;
                        }

                        fName = imageUrl;
                        finfo = new FileInfo(fName);
                        // The limit is checked on the converted JPG, not on the original file.
                        if (finfo.Length > Config.Send_Pic_Size_Max)
                        {
                            if (IsHandleCreated && !IsDisposed)
                            {
                                BeginInvoke(new Action(ShowPictureTooLargeTip));
                            }
                            return;
                        }
                    }

                    var headers = new Dictionary<string, string>();
                    headers.Add("guid", StringHelper.GetGuidLongString());
                    headers.Add("sessionid", session.sessionid.ToString());
                    headers.Add("visitorid", visitorid);
                    headers.Add("scene", session.accessway.ToString());

                    // The ticks value gives each request URL a distinct query string.
                    string url = Config.ServerURL + "?cmd=" + CommandType.Cmd_UploadGalleryImage + "&accountid=" + Config.AccountID + "&t=" + DateTime.Now.Ticks;

                    string ret = string.Empty;

                    Size size = CImageLibrary.GetImageSize(fName);
                    // For a Salebar session, an image 1600 pixels wide counts as large even if its
                    // byte size is small.
                    bool isLargeSize = session.accessway == (int)AccessWay.Salebar && (size.Width > 1500 || size.Height > 1500);

                    // Files over the normal limit go as in-memory bytes: above the hard limit, or
                    // large, they become an 800 by 1024 thumbnail; otherwise they are compressed
                    // with argument 50.
                    if (finfo.Length > Config.Pic_Normal_Size_Max || isLargeSize)
                    {
                        byte[] data = null;
                        if (finfo.Length > Config.Pic_Size_Max || isLargeSize)
                        {
                            data = CImageLibrary.GetThumbnail(fName, 800, 1024);
                        }
                        else
                        {
                            data = (byte[])CImageLibrary.CompressToBytes(fName, 50L);
                        }

                        ret = RequestCommon.HttpGetData(url, "m", data, fName, headers);
                    }
                    else
                    {
                        ret = RequestCommon.HttpGetData(url, "m", fName, headers);
                    }

                    if (string.Compare("", ret) != 0)
                    {
                        JObject res = JsonConvert.DeserializeObject(ret) as JObject;
                        if (CheckData.Check_Bool(res["success"]))
                        {
                            break;
                        }
                        success = true;
                    }
                } // foreach

                // BeginInvoke throws if the window has no handle, so the tip is skipped once the
                // form is closing or closed.
                if (IsHandleCreated && !IsDisposed)
                {
                    BeginInvoke(new Action(() =>
                    {
                        if (success)
                        {
                            frmMsgbox msgbox = new frmMsgbox();
                            msgbox.ShowSendSuccessTip("图片发送成功！");
                        }
                    }));
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged; the caller gets no signal and no tip is shown.
                LogHelper.Log("UploadImage Error:" + ex.ToString());
            }

        }
    }
}
