/*
 * Uploads a batch of local image files for one chat session to the server, one HTTP request per
 * file, after optional format conversion and shrinking, then hands the outcome back to the form on
 * its UI thread. UploadImagesState carries the form, session, visitor id and file paths that
 * Upload reads, and UploadCompletion records whether any file went through before its OnUploaded
 * is queued with BeginInvoke. Failures are logged and no completion is queued.
 */
using System.Web;
using Net.HtmlUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Management;
using System.Windows.Forms;
using ThoughtWorks.QRCode.Codec;
using Microsoft.CSharp;

using NPOI.XSSF.UserModel;
using NPOI.XSSF.Util;

using WeltaLia.Code;
using WeltaLia.Code.Common;
using WeltaLia.Code.Models;

namespace WeltaLia.Forms
{
    public partial class frmMain : Net.HtmlUI.Formium
    {
        private sealed class UploadImagesState
        {
            internal frmMain form;

            internal WeltaLia.Code.Models.SessionItem session;

            internal string[] uploads;

            internal string visitorid;

            /// <summary>
            /// Looks up a text resource by numeric id; every key, suffix and URL fragment below
            /// comes from here.
            /// </summary>
            private static string ResourceText(int id)
            {
                return (string)eGKGIohuK8adWFBgua2.FOQOSLhbqvC0NQ6NWND.U9fJSWxMdrP(id);
            }

            internal void Upload()
            {
                try
                {
                    // success starts false and is set true once any file passes the response
                    // check, never reset afterwards.
                    UploadCompletion completion = new UploadCompletion();
                    completion.success = false;
                    string[] files = uploads;
                    for (int index = 0; index < files.Length; index++)
                    {
                        string path = files[index];
                        FileInfo file = new FileInfo(path);
                        // Files whose extension ends with this resource suffix (case-insensitive)
                        // are first converted into the cache directory and uploaded from there.
                        if (file.Extension.EndsWith(ResourceText(88392), StringComparison.OrdinalIgnoreCase))
                        {
                            string convertedPath = Path.Combine(WeltaLia.Code.Config.CacheImageDir, file.Name.ToLower().Replace(ResourceText(88392), "") + ResourceText(19418));
                            if (!WeltaLia.Code.Common.CImageLibrary.SaveBmpToJpg(path, convertedPath))
                            {
                                // A failed conversion ends the whole batch silently: no completion
                                // is queued and later files are skipped.
                                return;
                            }
                            path = convertedPath;
                            file = new FileInfo(path);
                            if (file.Length > WeltaLia.Code.Config.Send_Pic_Size_Max)
                            {
                                // BeginInvoke throws when the form has no window handle, so both
                                // checks guard every post back to the UI thread.
                                if (form.IsHandleCreated && !form.IsDisposed)
                                {
                                    form.BeginInvoke(new Action(form.QHUFZbaLmw));
                                }
                                return;
                            }
                        }

                        Dictionary<string, string> parameters = new Dictionary<string, string>();
                        // A fresh GUID-based value is generated for every file.
                        parameters.Add(ResourceText(25226), WeltaLia.Code.Common.StringHelper.GetGuidLongString());
                        parameters.Add(ResourceText(8570), session.sessionid.ToString());
                        parameters.Add(ResourceText(8504), visitorid);
                        parameters.Add(ResourceText(14702), session.accessway.ToString());
                        // The tick count appended at the end makes each request URL differ.
                        string url = WeltaLia.Code.Config.ServerURL + ResourceText(113214) + WeltaLia.Code.Config.AccountID + ResourceText(10704) + DateTime.Now.Ticks;
                        string response = string.Empty;
                        Size size = WeltaLia.Code.Common.CImageLibrary.GetImageSize(path);
                        // Only sessions with accessway 10 have a dimension limit: a 1600x900 image
                        // is oversized there even when small on disk, while 1500x1500 is not.
                        bool isOversized = session.accessway == 10 && (size.Width > 1500 || size.Height > 1500);

                        // Three paths: above Pic_Size_Max or oversized sends an 800x1024
                        // thumbnail, above Pic_Normal_Size_Max sends a quality-50 recompression,
                        // anything else sends the file unchanged.
                        if (file.Length > WeltaLia.Code.Config.Pic_Normal_Size_Max || isOversized)
                        {
                            byte[] bytes = null;
                            if (file.Length > WeltaLia.Code.Config.Pic_Size_Max || isOversized)
                            {
                                bytes = WeltaLia.Code.Common.CImageLibrary.GetThumbnail(path, 800, 1024);
                            }
                            else
                            {
                                bytes = WeltaLia.Code.Common.CImageLibrary.CompressToBytes(path, 50L);
                            }
                            response = WeltaLia.Code.RequestCommon.HttpGetData(url, ResourceText(378708), bytes, path, parameters);
                        }
                        else
                        {
                            response = WeltaLia.Code.RequestCommon.HttpGetData(url, ResourceText(378708), path, parameters);
                        }

                        // Responses equal to this resource text are skipped without parsing and
                        // leave success unchanged.
                        if (string.Compare(ResourceText(27320), response) != 0)
                        {
                            JObject json = JsonConvert.DeserializeObject(response) as JObject;
                            if (WeltaLia.Code.Common.CheckData.Check_Bool(json[ResourceText(27346)]))
                            {
                                // When this flag checks true, the remaining files are not sent;
                                // success keeps whatever earlier files set.
                                break;
                            }
                            completion.success = true;
                        }
                    }

                    // Reached only after the loop, so one completion callback is queued per batch.
                    if (form.IsHandleCreated && !form.IsDisposed)
                    {
                        form.BeginInvoke(new Action(completion.OnUploaded));
                    }
                }
                catch (Exception ex)
                {
                    WeltaLia.Code.Common.LogHelper.Log(ResourceText(25700) + ex.ToString());
                }
            }
        }

        private sealed class UploadCompletion
        {
            internal bool success;

            internal void OnUploaded()
            {
                if (!success)
                {
                    return;
                }
            }
        }

        private sealed class CallbackState
        {
        }
    }
}
