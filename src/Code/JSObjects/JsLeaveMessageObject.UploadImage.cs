/*
 * Uploads a leave-message image to the server, then reports the result to the embedded page. The
 * image goes first to the acceptleavemsg endpoint, shrunk or recompressed if it is large. That
 * reply gives a stored file name and path. These are posted through PostLeaveMessage together with
 * the message id and send mode. The second reply is marshalled to the UI thread, where
 * ShowSendResult runs page script with the reply data or shows an error box. Exceptions are logged
 * and swallowed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Chromium.Remote;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using WCClient.Code.Common;
using System.Text;
using Chromium;
using Chromium.Remote.Event;
using Chromium.WebBrowser;
using ICSharpCode.SharpZipLib.Zip;
using Net.HtmlUI;
using NPOI.HPSF;
using NPOI.OpenXmlFormats.Dml;
using NPOI.POIFS.FileSystem;
using WCClient.Code;
using WCClient.Properties;
using Encoding = System.Text.Encoding;
using Task = System.Threading.Tasks.Task;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
namespace WCClient.Code.JSObjects
{
    public partial class JsLeaveMessageObject : Chromium.WebBrowser.JSObject
    {
        #region Private methods

        /// <summary>
        /// 将基本信息和图片发往服务器
        /// </summary>
        private void UploadLeaveMessageImage(string filename, FileInfo fi, long id, int sendmode)
        {
            try
            {
                JObject jData = null;
                bool success = false;
                //获取基本信息
                string url = Config.ServerURL + "/serverApi/acceptleavemsg?accountId=" + Config.AccountID + "&random=" +
                             DateTime.Now.Ticks;
                string results = string.Empty;
                //获取图片信息
                Size szandroid = CImageLibrary.GetImageSize(filename);

                //如果文件过大
                if (fi.Length > Config.Pic_Normal_Size_Max || szandroid.Width > 1500 || szandroid.Height > 1500)
                {
                    byte[] bdata = null;
                    // Images over Pic_Size_Max bytes or 1500 px on a side become a thumbnail
                    // bounded by 800 and 1024. Images that are only over Pic_Normal_Size_Max bytes
                    // are compressed with the value 50 instead.
                    if (fi.Length > Config.Pic_Size_Max || szandroid.Width > 1500 || szandroid.Height > 1500)
                    {
                        bdata = CImageLibrary.GetThumbnail(filename, 800, 1024);
                    }
                    else
                    {
                        bdata = CImageLibrary.CompressToBytes(filename, 50L);
                    }
                    results = RequestCommon.HttpGetData(url, "GET", bdata, filename, (Dictionary<string, string>)null);
                }
                else
                {
                    results = RequestCommon.HttpGetData(url, "GET", filename, (Dictionary<string, string>)null);
                }

                string fileValue = string.Empty;
                string pathValue = string.Empty;
                jData = null;
                success = false;
                // The string "emptyResult" marks a failed request. Any other reply is parsed as
                // JSON and counts as success only when Check_Bool on flagField returns false.
                if (string.Compare("emptyResult", results) != 0)
                {
                    jData = JsonConvert.DeserializeObject(results) as JObject;
                    if (!CheckData.Check_Bool(jData["flagField"]))
                    {
                        success = true;
                        fileValue = jData["dataField"]["fileField"].ToString();
                        pathValue = jData["dataField"]["pathField"].ToString();
                    }
                }

                // A failed upload stops here, so the second request is never sent without a stored
                // file and path.
                if (success == false)
                {
                    HostForm.Chromium.ExecuteJavascript("MessageBoxBaby('发送发生错误:" + ErrorMessage.GetNetworkError() + "',2000)");
                    return;
                }

                // The second request ties the uploaded file to message id, with sendmode passed
                // through as text.
                Dictionary<string, string> postData = new Dictionary<string, string>();
                postData.Add("idField", id.ToString());
                postData.Add("fileField", fileValue);
                postData.Add("typeField", "typeValue");
                postData.Add("pathField", pathValue);
                postData.Add("modeField", sendmode.ToString());
                results = PostLeaveMessage(postData);
                // The flag is reset so that only the second reply decides what ShowSendResult
                // reports.
                success = false;

                if (string.Compare("emptyResult", results) != 0)
                {
                    jData = JsonConvert.DeserializeObject(results) as JObject;
                    if (!CheckData.Check_Bool(jData["flagField"]))
                    {
                        success = true;
                    }
                }

                // BeginInvoke needs a live window handle, so the result is dropped if the form is
                // not yet created or already disposed.
                if (!HostForm.IsHandleCreated || HostForm.IsDisposed)
                {
                    return;
                }

                // The success flag and parsed reply are captured here and handed to the UI thread
                // for script execution.
                HostForm.BeginInvoke(new Action(() => ShowSendResult(success, jData)));
            }
            catch (Exception e)
            {
                // Parse failures and missing JSON keys also end here; the page gets no message in
                // that case.
                LogHelper.Log("图文发送信息失败:" + e.ToString());
            }
        }

        private void ShowSendResult(bool success, JObject jData)
        {
            if (success)
            {
                // The reply's dataField is serialized as compact JSON and passed as the script
                // function's argument.
                HostForm.Chromium.ExecuteJavascript("UpdateSendResultByAccountId(" +
                    JsonConvert.SerializeObject(jData["dataField"], Newtonsoft.Json.Formatting.None) + ")");
                return;
            }

            HostForm.Chromium.ExecuteJavascript("MessageBoxBaby('发送发生错误:" + ErrorMessage.GetNetworkError() + "',2000)");
        }
        #endregion


    }
}
