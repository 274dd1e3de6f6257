/*
 * Handlers called from pages in the embedded Chromium browser that start image and file uploads
 * and write the results back into named frames through ExecuteJavaScript. The two image handlers
 * only ask a frame to run its own uploadImage function. The two file handlers show an
 * OpenFileDialog, add account and file-name fields to the incoming JObject, send it with the
 * chosen file through WeChatProgramHttpRequest, and then fill hidden inputs in the page on the
 * main form's thread.
 */
using System;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code.Common;
using Chromium.Remote;
using Chromium;
using Chromium.WebBrowser;
using WCClient.Code;
using System.Windows.Forms;
using WCClient.Forms;

namespace WCClient.Code.JSObjects
{
    public partial class JsWeChatProgramObject: JSObject
    {
        /// <summary>
        /// Runs uploadImage in frame "frmweapp#" with the id from data and frmweapp.OpenInfo; any
        /// exception from the frame lookup or the script is swallowed.
        /// </summary>
        public void SelectWeChatProgramImage(JObject data)
        {
            try
            {
                this.mainForm.Chromium.Browser.GetFrame("frmweapp#").ExecuteJavaScript("uploadImage(" + CheckData.Check_String(data["id"]) + ",'" + frmweapp.OpenInfo + "')");
            }
            catch(Exception ex)
            {

            }
        }
        /// <summary>
        /// Same as the handler above, but targets frame "frmWeAppShareMaterial#" and passes only
        /// the id.
        /// </summary>
        public void SelectWeChatProgramImage1(JObject data)
        {
            try
            {
                this.mainForm.Chromium.Browser.GetFrame("frmWeAppShareMaterial#").ExecuteJavaScript("uploadImage(" + CheckData.Check_String(data["id"]) + ")");
            }
            catch (Exception ex)
            {

            }
        }
        public void SelectWeChatProgramFile(JObject data)
        {
            OpenFileDialog ofd = new OpenFileDialog();
            // The dialog's owner is MediaContent of a newly constructed frmWeAppShareMaterial;
            // cancelling returns before data is changed.
            if(ofd.ShowDialog(new frmWeAppShareMaterial().MediaContent)!=DialogResult.OK)
            {
                return;
            }
            string filename = ofd.FileName;
            // The Action is invoked at once, so the upload runs synchronously on the calling
            // thread, not on a worker.
            new Action(() =>
            {
                try
                {
                    // JObject.Add throws if the key already exists, for example when the same
                    // object is passed twice; the catch below logs it.
                    data.Add("Accountid", Config.OperatorID);
                    string op = string.Empty;
                    // Drops the last extension: "photo.final.png" gives "photo.final"; a name with
                    // no dot leaves Filename empty.
                    if (ofd.SafeFileName.LastIndexOf('.') > -1)
                    {
                        op = ofd.SafeFileName.Substring(0, ofd.SafeFileName.LastIndexOf('.'));
                    }
                    data.Add("Filename", op);
                    data.Add("ispublic", ofd.SafeFileName);
                    string ret = this.mainForm.WeChatProgramHttpRequest(DataFlagHelper.UploadOpenAccountFileSuccess, data, filename);
                    bool success = false;
                    JObject jData = null;
                    string error = string.Empty;
                    // Compare returns 0 only when ret is exactly "0"; that case stays a failure,
                    // and any other response is parsed as a JSON object whose "error" flag decides
                    // success and whose "msg" is kept.
                    int errcode = string.Compare("0", ret);
                    if (errcode != 0)
                    {
                        jData = JsonConvert.DeserializeObject(ret) as JObject;
                        if (CheckData.Check_Bool(jData["error"]))
                        {
                            error = CheckData.Check_String(jData["msg"]);
                        }
                        else
                        {
                            success = true;
                        }
                    }
                    // BeginInvoke needs a live window handle, so the UI update is skipped once the
                    // form is gone.
                    if (!this.mainForm.IsHandleCreated || this.mainForm.IsDisposed)
                    {
                        return;
                    }
                    this.mainForm.BeginInvoke(new Action(() =>
                    {
                        if (success)
                        {
                            // A non-empty "type" puts only the returned Filename into #cbshowfile;
                            // otherwise the whole response goes into #materialHide. ToString with
                            // '\'' yields an escaped single-quoted JavaScript literal.
                            if (!string.IsNullOrEmpty(CheckData.Check_String(data["type"])))
                            {
                                this.mainForm.Chromium.Browser.GetFrame("frmweapp#").ExecuteJavaScript("$('#cbshowfile').val(" + JsonConvert.ToString(jData["Filename"].ToString(), '\'') + ")");
                            }
                            else
                            {
                                this.mainForm.Chromium.Browser.GetFrame("frmweapp#").ExecuteJavaScript("$('#materialHide').val(" + JsonConvert.ToString(ret, '\'') + ")");
                            }
                        }
                        else
                        {
                            // Any failure, including a "0" response, shows an alert in the main
                            // browser with a fixed message.
                            string message = "上传失败";
                            this.mainForm.Chromium.ExecuteJavascript("alert('" + message + "')");
                        }
                    }));
                }
                catch (Exception ex)
                {
                    LogHelper.Log("SelectWeChatProgramFile:" + ex.ToString());
                }
            }).Invoke();
        }
        /// <summary>
        /// Image-only variant for the share-material frame; the fields are added to data before the
        /// upload starts.
        /// </summary>
        public void SelectWeChatProgramFile1(JObject data)
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Filter = "图片|*.jpg;*.jpeg;*.png;*.bmp;*.gif";
            if (ofd.ShowDialog(new frmWeAppShareMaterial().MediaContent) != DialogResult.OK)
            {
                return;
            }
            string op = string.Empty;
            op = ofd.SafeFileName.Substring(0, ofd.SafeFileName.LastIndexOf('.'));
            data.Add("Accountid", Config.OperatorID);
            data.Add("Filename", op);
            bool isshare = false;
            if (ofd.SafeFileName.LastIndexOf('.') > -1)
            {
                isshare = true;
            }
            // ispublic carries Check_String's text for whether the file name contains a dot.
            data.Add("ispublic", CheckData.Check_String(isshare));
            new Action(() =>
            {
                // Polls once a second until the form is disposed or its handle exists; being
                // invoked directly, this blocks the caller while waiting.
                for (; ; )
                {
                    if (this.mainForm.IsDisposed)
                    {
                        break;
                    }
                    if (this.mainForm.IsHandleCreated)
                    {
                        break;
                    }
                    System.Threading.Thread.Sleep(1000);
                }
                if (this.mainForm.IsDisposed)
                {
                    return;
                }
                // The HTTP request itself runs inside this callback, on the form's UI thread.
                this.mainForm.BeginInvoke(new Action(() => {

                    try
                    {
                        string ret = this.mainForm.WeChatProgramHttpRequest(DataFlagHelper.UploadOpenAccountFileSuccess, data, ofd.FileName);
                        int errcode = string.Compare("0", ret);
                        // A response other than "0" fills #materialHide with the whole response
                        // and #cbshowfile with its Filename; a "0" response or any exception
                        // clears both.
                        if (errcode != 0)
                        {
                            JObject jData = JsonConvert.DeserializeObject(ret) as JObject;
                            string error = CheckData.Check_String(jData["Filename"]);
                            this.mainForm.Chromium.Browser.GetFrame("frmWeAppShareMaterial#").ExecuteJavaScript(string.Format("$('#materialHide').val({0}); $('#cbshowfile').val({1})", JsonConvert.ToString(ret, '\''), JsonConvert.ToString(error, '\'')));
                        }
                        else
                        {
                            this.mainForm.Chromium.Browser.GetFrame("frmWeAppShareMaterial#").ExecuteJavaScript(string.Format("$('#materialHide').val(''); $('#cbshowfile').val('')"));
                        }
                    }
                    catch
                    {
                        this.mainForm.Chromium.Browser.GetFrame("frmWeAppShareMaterial#").ExecuteJavaScript(string.Format("$('#materialHide').val(''); $('#cbshowfile').val('')"));
                    }
                }));
            }).Invoke();
        }
    }
}
