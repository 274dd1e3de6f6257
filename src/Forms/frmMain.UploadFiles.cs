/*
 * Uploads each given file to the server's upload handler for one chat session, preparing images on
 * the way. A file whose extension ends with the convert marker is first saved as a JPG in the
 * cache image folder. Files over the normal size limit are then recompressed, and for access way
 * 10 large images are also thumbnailed. UI work goes through BeginInvoke only while the form's
 * handle exists and it is not disposed. Any exception is logged and never rethrown.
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
    using WCClient.Code;
    using WCClient.Code.Common;
    using WCClient.Code.Models;

    public partial class frmMain : Formium
    {
        private const string ConvertExtension = "[convert-extension]";
        private const string CompressedFilePrefix = "[compressed-prefix]";
        private const string ThumbnailFilePrefix = "[thumbnail-prefix]";
        private const string SkipUploadResponse = "[skip-response]";

        private void UploadFiles(SessionItem session, string visitorid, string[] uploads)
        {
            // 真正上传文件
            try
            {
                bool success = false;
                string file = string.Empty;
                FileInfo fi = null;

                foreach (string f in uploads)
                {
                    // file and fi follow the current upload through each rewrite, so later steps
                    // read the latest cached copy, not the caller's path.
                    file = f;
                    fi = new FileInfo(file);
                    bool needConvert = fi.Extension.EndsWith(ConvertExtension, StringComparison.OrdinalIgnoreCase);
                    if (needConvert)
                    {
                        // The name is lowercased before the marker is removed, so the
                        // case-insensitive extension match above also lets Replace find it.
                        string jpgFile = Path.Combine(WCClient.Code.Config.CacheImageDir,
                            fi.Name.ToLower().Replace(ConvertExtension, "") + ".jpg");
                        if (!CImageLibrary.SaveBmpToJpg(file, jpgFile))
                        {
                            // A failed conversion returns at once, so the remaining paths in
                            // uploads are never sent.
                            return;
                        }

                        file = jpgFile;
                        fi = new FileInfo(file);
                        if (fi.Length > WCClient.Code.Config.Send_Pic_Size_Max)
                        {
                            if (this.IsHandleCreated && !this.IsDisposed)
                            {
                                this.BeginInvoke(new Action(() => this.ExecuteJavascript(
                                    "angularCallBack('ShowMessage(\"" + TipMessages.GetPicTooLargeTip() + "\")');")));
                            }
                            // Too large after conversion: the tip is shown in the page and the
                            // whole batch stops, not just this file.
                            return;
                        }
                    }

                    Dictionary<string, string> param = new Dictionary<string, string>();
                    // Each file gets a fresh GUID key, so a batch of three sends three different
                    // keys.
                    param.Add("key", StringHelper.GetGuidLongString());
                    param.Add("sessionid", session.sessionid.ToString());
                    param.Add("openid", visitorid);
                    param.Add("accessway", session.accessway.ToString());

                    // The Ticks value makes each request URL distinct.
                    string url = WCClient.Code.Config.ServerURL +
                        "CHandler.ashx?action=CheckUploadInqueryGray" +
                        "&aid=" +
                        WCClient.Code.Config.AccountID +
                        "&random=" +
                        DateTime.Now.Ticks;

                    // 获取图片大小
                    Size size = CImageLibrary.GetImageSize(file);

                    // The size measured above comes from the file before compression, and the
                    // thumbnail check below uses those dimensions.
                    if (fi.Length > WCClient.Code.Config.Pic_Normal_Size_Max)
                    {
                        // 缩小图片
                        string cacheFile = Path.Combine(WCClient.Code.Config.CacheImageDir,
                            CompressedFilePrefix + Path.GetFileNameWithoutExtension(file) + ".jpg");
                        CImageLibrary.Compress(file, cacheFile, 50L);
                        file = cacheFile;
                    }

                    // Steps chain: a large "a.png" becomes the compressed-prefix "a.jpg", then the
                    // thumbnail prefix is added in front of that name.
                    if (session.accessway == 10 && (size.Width > 1500 || size.Height > 1500))
                    {
                        string thumbFile = Path.Combine(WCClient.Code.Config.CacheImageDir,
                            ThumbnailFilePrefix + Path.GetFileNameWithoutExtension(file) + ".jpg");
                        CImageLibrary.GetThumbnail(file, thumbFile, 800, 1024);
                        file = thumbFile;
                    }

                    string result = RequestCommon.HttpGetData(url, "file", file, param);
                    // An exact match on the skip response bypasses JSON parsing and moves on to
                    // the next file.
                    if (string.Compare(SkipUploadResponse, result) == 0)
                    {
                        continue;
                    }

                    // A reply that is not a JSON object leaves jo null, and the indexer then
                    // throws into the catch below.
                    JObject jo = JsonConvert.DeserializeObject(result) as JObject;
                    if (CheckData.Check_Bool(jo["success"]))
                    {
                        break;
                    }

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
            catch (Exception exOK)
            {
                // The full exception text is logged with the upload marker text.
                LogHelper.Log("err in upload" + exOK.ToString());
            }
        }
    }
}
