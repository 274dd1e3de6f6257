/*
 * Exposes named functions to JavaScript running in the Chromium browser on a cloud-task form, and
 * carries out each call against that form. The constructor binds each script-visible name to a
 * handler. Handlers parse their first argument as a JSON object and then act on the form. Most of
 * them pass the object's "docData" string to the form's downloadFile on a background delegate, so
 * the V8 callback returns at once. Others show a file picker or a share window through the form's
 * Invoke, and report back to the page by running script callbacks such as errorCallBack and
 * successPicCallBack.
 */
using Chromium.Remote.Event;
using Chromium.WebBrowser;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using WCClient.Forms;

namespace WCClient.Code.JSObjects
{
    public partial class JsAppletCloudTaskObject : JSObject
    {
        /// <summary>
        /// Stores the form before hooking up the handlers, because every handler reaches the
        /// browser and downloadFile through it; each string is the exact function name page script
        /// calls.
        /// </summary>
        internal JsAppletCloudTaskObject(frmCloudTask frm)
        {
            this.frm = frm;
            AddFunction("selectImage").Execute += new CfrV8HandlerExecuteEventHandler(selectImageFrom);
            AddFunction("OpenURLByBrowser").Execute += new CfrV8HandlerExecuteEventHandler(OpenURLByBrowser);
            AddFunction("getFValue").Execute += new CfrV8HandlerExecuteEventHandler(getFValue);
            AddFunction("getLoginInfo").Execute += new CfrV8HandlerExecuteEventHandler(getLoginInfo);
            AddFunction("TaskUploadSuccess").Execute += new CfrV8HandlerExecuteEventHandler(TaskUploadSuccess);
            AddFunction("getTaskUploadInfo").Execute += new CfrV8HandlerExecuteEventHandler(getTaskUploadInfo);
            AddFunction("getItemValue").Execute += new CfrV8HandlerExecuteEventHandler(getItemValue);
            AddFunction("getTaskInfo").Execute += new CfrV8HandlerExecuteEventHandler(getTaskInfo);
            AddFunction("closeWindow").Execute += new CfrV8HandlerExecuteEventHandler(closeWindow);
            AddFunction("copyText").Execute += new CfrV8HandlerExecuteEventHandler(copyText);
            AddFunction("getUploadMsg").Execute += new CfrV8HandlerExecuteEventHandler(getUploadMsg);
            AddFunction("uploadVideoAndCallBack").Execute += new CfrV8HandlerExecuteEventHandler(uploadVideoAndCallBack);
            AddFunction("ShareMaterial").Execute += new CfrV8HandlerExecuteEventHandler(ShareMaterial);
        }

        /// <summary>
        /// With no arguments, or a JSON null that deserializes to null, nothing happens. A parse
        /// failure is logged and reported to the page through errorCallBack.
        /// </summary>
        private void getFValue(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (data != null)
                    {
                        // BeginInvoke runs downloadFile off the browser callback thread with no
                        // completion callback, and its result is never collected. Exceptions
                        // thrown by downloadFile therefore do not reach the catch below.
                        new Action(() =>
                        {
                            this.frm.downloadFile(data.Value<string>("docData"));
                        }).BeginInvoke(null, null);
                    }
                }
            }
            catch (Exception hm)
            {
                LogHelper.Error("getFValue" + hm.ToString());
                // Msg.Failure is placed between single quotes without escaping, so it must contain
                // no quote or backslash for the script to stay valid.
                this.frm.chromiumWebBrowser.ExecuteJavascript("errorCallBack('" + Msg.Failure + "')");
            }
        }

        /// <summary>
        /// Same steps as getFValue, sending "docData" to downloadFile; only the log tag differs.
        /// </summary>
        private void getItemValue(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (data != null)
                    {
                        new Action(() =>
                        {
                            this.frm.downloadFile(data.Value<string>("docData"));
                        }).BeginInvoke(null, null);
                    }
                }
            }
            catch (Exception hm)
            {
                LogHelper.Error("getItemValue" + hm.ToString());
                this.frm.chromiumWebBrowser.ExecuteJavascript("errorCallBack('" + Msg.Failure + "')");
            }
        }

        /// <summary>
        /// Same steps as getFValue, sending "docData" to downloadFile; only the log tag differs.
        /// </summary>
        private void getTaskInfo(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (data != null)
                    {
                        new Action(() =>
                        {
                            this.frm.downloadFile(data.Value<string>("docData"));
                        }).BeginInvoke(null, null);
                    }
                }
            }
            catch (Exception hm)
            {
                LogHelper.Error("getTaskInfo" + hm.ToString());
                this.frm.chromiumWebBrowser.ExecuteJavascript("errorCallBack('" + Msg.Failure + "')");
            }
        }

        /// <summary>
        /// Same steps as getFValue, sending "docData" to downloadFile; only the log tag differs.
        /// </summary>
        private void getUploadMsg(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (data != null)
                    {
                        new Action(() =>
                        {
                            this.frm.downloadFile(data.Value<string>("docData"));
                        }).BeginInvoke(null, null);
                    }
                }
            }
            catch (Exception hm)
            {
                LogHelper.Error("getUploadMsg" + hm.ToString());
                this.frm.chromiumWebBrowser.ExecuteJavascript("errorCallBack('" + Msg.Failure + "')");
            }
        }

        /// <summary>
        /// Opens a share window configured from the JSON "type", "link" and "url" values. Failures
        /// are only logged and the page gets no error callback.
        /// </summary>
        private void ShareMaterial(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (data != null)
                    {
                        frmWeAppShareMaterial frmweapp = new frmWeAppShareMaterial();
                        frmweapp.ITEM_TYPE = data.Value<int>("type");
                        frmweapp.link = data.Value<string>("link");
                        frmweapp.url = data.Value<string>("url");
                        // Returns without showing the window if its DialogResult already holds a
                        // value other than None.
                        if (frmweapp.DialogResult != DialogResult.None)
                        {
                            return;
                        }
                        // Invoke needs a live window handle, so this check skips the call when the
                        // host form has no handle yet or has been disposed. Show then runs on the
                        // UI thread, whose message loop drives the new window.
                        if (this.frm.IsHandleCreated && !this.frm.IsDisposed)
                        {
                            this.frm.Invoke(new Action(() =>
                            {
                                frmweapp.Show();
                            }));
                        }
                    }
                }
            }
            catch (Exception hm)
            {
                LogHelper.Error("ShareMaterial:" + hm.ToString());
            }
        }

        /// <summary>
        /// Takes e.Arguments[0] without checking the count, so a call with no arguments throws;
        /// that exception is caught and logged like any other failure here.
        /// </summary>
        private void uploadVideoAndCallBack(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog file = null;
            try
            {
                JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                if (data == null)
                {
                    return;
                }
                file = new System.Windows.Forms.OpenFileDialog();
                file.Filter = Config.UploadFileFilter;
                DialogResult result = DialogResult.Cancel;
                // Invoke blocks until the dialog closes because ShowDialog must run on the form's
                // UI thread. The closure copies the choice back into result, which stays Cancel if
                // the dialog is dismissed.
                this.frm.Invoke(new Action(() =>
                {
                    result = file.ShowDialog();
                }));
                if (result != DialogResult.OK)
                {
                    return;
                }
                string filename = file.FileName;
                FileInfo fi = new FileInfo(filename);
                // Compares the file's size in bytes with Config.Pic_Size_Max; a larger file gets
                // errorCallBack with FileSizeExceeded and no success call.
                if (fi.Length > Config.Pic_Size_Max)
                {
                    this.frm.chromiumWebBrowser.ExecuteJavascript("errorCallBack('" + Msg.FileSizeExceeded + "')");
                    return;
                }
                string fileName = Path.GetFileNameWithoutExtension(filename);
                // The full path is UTF-8 encoded and then Base64 encoded, so it contains only
                // letters, digits, '+', '/' and '=' and can go between quotes unescaped. For
                // example, "ab" becomes "YWI=".
                string filePath = Convert.ToBase64String(Encoding.UTF8.GetBytes(filename));
                // JsonConvert.ToString with a quote character of '\'' emits a single-quoted,
                // escaped script literal. For a picked file C:\v\clip.mp4 this runs
                // successPicCallBack('clip','<Base64 of the full path>','clip.mp4'): the name
                // without extension, the encoded path, then the name with extension.
                this.frm.chromiumWebBrowser.ExecuteJavascript("successPicCallBack(" + JsonConvert.ToString(fileName, '\'') + ",'" + filePath + "'," + JsonConvert.ToString(file.SafeFileName, '\'') + ")");
            }
            catch (Exception hm)
            {
                LogHelper.Error("uploadVideoAndCallBack:" + hm.ToString());
            }
        }

        /// <summary>
        /// Same steps as getFValue, except a parse failure is only logged and errorCallBack is not
        /// run.
        /// </summary>
        private void getTaskUploadInfo(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (data != null)
                    {
                        new Action(() =>
                        {
                            this.frm.downloadFile(data.Value<string>("docData"));
                        }).BeginInvoke(null, null);
                    }
                }
            }
            catch (Exception hm)
            {
                LogHelper.Error("getTaskUploadInfo" + hm.ToString());
            }
        }

        /// <summary>
        /// Same steps as getTaskUploadInfo: "docData" goes to downloadFile in the background, and
        /// failures are only logged.
        /// </summary>
        private void TaskUploadSuccess(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (data != null)
                    {
                        new Action(() =>
                        {
                            this.frm.downloadFile(data.Value<string>("docData"));
                        }).BeginInvoke(null, null);
                    }
                }
            }
            catch (Exception hm)
            {
                LogHelper.Error("TaskUploadSuccess" + hm.ToString());
            }
        }
    }
}
