/*
 * Sends a visitor card after a successful operation and uploads a batch of image files for a chat
 * session. UploadImages walks the given paths in order. It converts matching files to JPEG in the
 * cache image directory and rejects files over the send limit. It then posts either the file
 * itself or a shrunk byte copy, along with session and visitor fields. Exceptions are logged
 * rather than thrown, and several conditions end the whole batch early.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using Net.HtmlUI;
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
        /// 推送访客名片
        /// </summary>
        /// <param name="success"></param>
        /// <param name="visitor"></param>
        private void PushVisitorCard(bool success, CustomItem visitor)
        {
            // Nothing is pushed unless the flag is true and the visitor is non-null.
            if (success && visitor != null)
                CustomDataAccess.PushCardData(visitor);
        }

        /// <summary>
        /// 上传图片
        /// </summary>
        /// <param name="uploads"></param>
        /// <param name="visitorid"></param>
        /// <param name="session"></param>
        private void UploadImages(string[] uploads, string visitorid, SessionItem session)
        {
            try
            {
                // Each return below ends the whole method, so files after the one that triggered
                // it are never uploaded.
                foreach (string upload in uploads)
                {
                    string file = upload;
                    FileInfo fileInfo = new FileInfo(file);

                    //位图转换为jpg
                    if (fileInfo.Extension.EndsWith("", StringComparison.OrdinalIgnoreCase))
                    {
                        // The converted copy goes to the cache image directory, and a failed
                        // conversion stops the batch.
                        string jpgFile = Path.Combine(Config.CacheImageDir, fileInfo.Name.ToLower().Replace("", "") + "");
                        if (!CImageLibrary.SaveBmpToJpg(file, jpgFile))
                            return;

                        // The size checks and the upload that follow use the converted file, not
                        // the source.
                        file = jpgFile;
                        fileInfo = new FileInfo(file);
                    }

                    //图片过大
                    if (fileInfo.Length > Config.Send_Pic_Size_Max)
                    {
                        // The warning is queued to the UI thread only while the form's handle
                        // exists and it is not disposed.
                        if (IsHandleCreated && !IsDisposed)
                            BeginInvoke(new Action(ShowImageTooLarge));
                        return;
                    }

                    Dictionary<string, string> parameters = new Dictionary<string, string>();
                    parameters.Add("", StringHelper.GetGuidLongString());
                    parameters.Add("", session.sessionid.ToString());
                    parameters.Add("", visitorid);
                    parameters.Add("", session.accessway.ToString());

                    // Appending the current ticks makes each request URL different.
                    string url = string.Concat(Config.ServerURL, "", Config.AccountID, "", DateTime.Now.Ticks);
                    string result = string.Empty;

                    Size size = CImageLibrary.GetImageSize(file);
                    // Only accessway 10 treats a picture as large, when either side exceeds 1500
                    // pixels: 1600x900 counts, but 1400x1400 does not.
                    bool largeSize = session.accessway == 10 && (size.Width > 1500 || size.Height > 1500);

                    // Files over Pic_Normal_Size_Max, or large ones, are sent as bytes. Above
                    // Pic_Size_Max or large, a thumbnail is built with 800 and 1024; otherwise the
                    // file is compressed with 50. Smaller files go unchanged.
                    if (fileInfo.Length > Config.Pic_Normal_Size_Max || largeSize)
                    {
                        byte[] bytes = null;
                        if (fileInfo.Length > Config.Pic_Size_Max || largeSize)
                            bytes = CImageLibrary.GetThumbnail(file, 800, 1024);
                        else
                            bytes = CImageLibrary.CompressToBytes(file, 50L);

                        result = RequestCommon.HttpGetData(url, "", bytes, file, parameters);
                    }
                    else
                    {
                        result = RequestCommon.HttpGetData(url, "", file, parameters);
                    }

                    // The reply is parsed only when it differs from the compared string, and a
                    // true flag in it ends the method.
                    if (string.Compare("", result) != 0)
                    {
                        JObject json = JsonConvert.DeserializeObject(result) as JObject;
                        if (CheckData.Check_Bool(json[""]))
                            return;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure in the loop is only logged, and the caller gets no signal.
                LogHelper.Log("" + ex.ToString());
            }
        }
    }
}
