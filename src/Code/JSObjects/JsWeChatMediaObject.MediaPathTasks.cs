/*
 * Serves calls from page JavaScript that arrive through Chromium V8 handlers on this partial
 * JSObject class. Each handler expects JSON text as its first V8 argument, parses it into a
 * JObject, and returns without a result when there are no arguments or the JSON is the null
 * literal. Every handler except the download one also stops when the "path" value is empty. Path
 * work is passed as a delegate to BeginTask, while export and download first ask the user for a
 * target file through a SaveFileDialog. Exceptions thrown directly in a handler are caught and
 * written to the log rather than returned to the page.
 */
using System;
using System.Windows.Forms;
using Chromium.WebBrowser;
using Chromium.Remote;
using Chromium.Remote.Event;
using System.Net;
using System.IO;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Runtime.CompilerServices;
using System.Runtime;
using WCClient.Forms;

namespace WCClient.Code.JSObjects
{
    public partial class JsWeChatMediaObject : JSObject
    {
        /// <summary>
        /// Applies the shared guard: it needs a JSON object with a non-empty "path" before it hands
        /// a delegate to BeginTask.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BeginMediaPathTask(object sender, CfrV8HandlerExecuteEventArgs evArgs)
        {
            try
            {
                if (evArgs.Arguments != null && evArgs.Arguments.Length > 0)
                {
                    // The argument goes through ToString, so the page must send the JSON text
                    // itself; malformed text throws here and ends up in the catch below.
                    var jsondata = JsonConvert.DeserializeObject<JObject>(evArgs.Arguments[0].ToString());
                    if (jsondata == null)
                        return;
                    // An empty "path" ends the call before any task is queued.
                    if (string.IsNullOrEmpty(Util.ToString(jsondata["path"])))
                        return;
                    BeginTask(() =>
                    {
                    }, null, null);
                }
            }
            catch (Exception e)
            {
                Log.write("Media path task failed: " + e.ToString());
            }
        }

        /// <summary>
        /// Uses the same guard as BeginMediaPathTask and differs only in its log message.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BeginMediaPathTask2(object sender, CfrV8HandlerExecuteEventArgs evArgs)
        {
            try
            {
                if (evArgs.Arguments != null && evArgs.Arguments.Length > 0)
                {
                    var jsondata = JsonConvert.DeserializeObject<JObject>(evArgs.Arguments[0].ToString());
                    if (jsondata == null)
                        return;
                    if (string.IsNullOrEmpty(Util.ToString(jsondata["path"])))
                        return;
                    BeginTask(() =>
                    {
                    }, null, null);
                }
            }
            catch (Exception e)
            {
                Log.write("Media path task 2 failed: " + e.ToString());
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CopyMediaPath(object sender, CfrV8HandlerExecuteEventArgs evArgs)
        {
            try
            {
                if (evArgs.Arguments != null && evArgs.Arguments.Length > 0)
                {
                    var jsondata = JsonConvert.DeserializeObject<JObject>(evArgs.Arguments[0].ToString());
                    if (jsondata == null)
                        return;
                    if (string.IsNullOrEmpty(Util.ToString(jsondata["path"])))
                        return;
                    // The closure captures jsondata, so "path" is read again when the task runs,
                    // not when the handler returns.
                    BeginTask(() =>
                    {
                        var path = Util.ToString(jsondata["path"]);
                        Clipboard.SetText(path);
                    }, null, null);
                }
            }
            catch (Exception e)
            {
                Log.write("Media path copy failed: " + e.ToString());
            }
        }

        /// <summary>
        /// Uses the same guard as BeginMediaPathTask, and its log message is the same text as the
        /// copy handler's.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BeginMediaPathTask3(object sender, CfrV8HandlerExecuteEventArgs evArgs)
        {
            try
            {
                if (evArgs.Arguments != null && evArgs.Arguments.Length > 0)
                {
                    var jsondata = JsonConvert.DeserializeObject<JObject>(evArgs.Arguments[0].ToString());
                    if (jsondata == null)
                        return;
                    if (string.IsNullOrEmpty(Util.ToString(jsondata["path"])))
                        return;
                    BeginTask(() =>
                    {
                    }, null, null);
                }
            }
            catch (Exception e)
            {
                Log.write("Media path copy failed: " + e.ToString());
            }
        }

        /// <summary>
        /// 导出媒体
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ExportMediaPages(object sender, CfrV8HandlerExecuteEventArgs evArgs)
        {
            try
            {
                if (evArgs.Arguments != null && evArgs.Arguments.Length > 0)
                {
                    var jsondata = JsonConvert.DeserializeObject<JObject>(evArgs.Arguments[0].ToString());
                    if (jsondata == null)
                        return;
                    if (string.IsNullOrEmpty(Util.ToString(jsondata["path"])))
                        return;

                    // The file is chosen before any paging starts, so cancelling leaves the status
                    // label untouched and queues no task.
                    SaveFileDialog dialog = new SaveFileDialog();
                    dialog.Filter = "Html文件|*.htm;*.html|Excel文件|*.xls";
                    dialog.FileName = "选择文件夹";
                    if (dialog.ShowDialog() != DialogResult.OK)
                        return;

                    // Missing keys pass through Util.ToInt; the JSON key names must match exactly.
                    var number = Util.ToInt(jsondata["number"]);
                    var pagesize = Util.ToInt(jsondata["pagesize"]);
                    var count = Util.ToInt(jsondata["count"]);
                    // Rounds the page count up, e.g. count 45 with pagesize 20 gives 2.25, which
                    // becomes 3 pages. A count of 0 gives 0 pages.
                    var totalpage = (int)Math.Ceiling((double)count / pagesize);
                    // The menu item with key "exportStatus" shows page 1 of the total before the
                    // task starts. Later progress goes through PromptHelp notifications, not this
                    // label.
                    m_OwnerForm.MainMenuStrip.Items["exportStatus"].Text = "Exporting page " + string.Format("{0}/{1}", 1, totalpage) + " ...";
                    // Copied to a local so the task works with the path chosen now.
                    var filename = dialog.FileName;

                    BeginTask(() =>
                    {
                        // Pages are 1-based and inclusive of totalpage. With 0 pages the body
                        // never runs.
                        for (var i = 1; i <= totalpage; i++)
                        {
                            // Termination is checked before each page, so a page already fetched
                            // is still written before the loop stops.
                            if (clienttermination == true)
                                return;
                            // For each page: fetch page i for this number, notify progress with
                            // number, pagesize, totalpage and i, then write page i to the same
                            // chosen file.
                            m_WeChatMedia.GetPage(number, i);
                            EminentUI.PromptHelp.NotifyShow(YW.GetTextResource("file.exportpagerate_prompt", number.ToString(), pagesize.ToString(), totalpage.ToString(), i.ToString()));
                            m_WeChatMedia.WriteHTML(filename, i);
                        }
                    }, null, null);
                }
            }
            catch (Exception e)
            {
                Log.write("Media export failed: " + e.ToString());
            }
        }

        /// <summary>
        /// Needs only a JSON object with a "url" key and no "path" check. The HTTP transfer runs on
        /// the calling thread, not through BeginTask.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DownloadMediaFile(object sender, CfrV8HandlerExecuteEventArgs evArgs)
        {
            try
            {
                if (evArgs.Arguments != null && evArgs.Arguments.Length > 0)
                {
                    var jsondata = JsonConvert.DeserializeObject<JObject>(evArgs.Arguments[0].ToString());
                    if (jsondata == null)
                        return;

                    SaveFileDialog dialog = new SaveFileDialog();
                    dialog.Filter = "All files|*.*";
                    // RestoreDirectory puts the process working directory back after the dialog,
                    // and the dialog opens in the application's startup folder.
                    dialog.FilterIndex = 0;
                    dialog.RestoreDirectory = true;
                    dialog.InitialDirectory = Application.StartupPath;
                    dialog.FileName = "download";
                    if (dialog.ShowDialog() != DialogResult.OK)
                        return;

                    var filename = dialog.FileName;
                    // Invoke blocks until OnDownloadStart has run on the form's UI thread.
                    m_OwnerForm.Invoke(new Action(OnDownloadStart));
                    // Checked after the Invoke so the download is skipped if the form has no
                    // handle or was disposed.
                    if (!m_OwnerForm.IsHandleCreated || m_OwnerForm.IsDisposed)
                        return;

                    // The URL is read from "url", and the response stream is opened before the
                    // target file is created.
                    var request = (HttpWebRequest)WebRequest.Create(Util.ToString(jsondata["url"]));
                    var stream = request.GetResponse().GetResponseStream();
                    // Copies in 512-byte chunks. Read returns 0 only at the end of the stream, so
                    // a 1300-byte body is read as 512, 512 and 276 bytes, then 0.
                    var buffer = new byte[512];
                    var size = stream.Read(buffer, 0, buffer.Length);
                    // File.Create replaces any existing file with the chosen name.
                    var file = File.Create(filename);
                    while (size > 0)
                    {
                        // Writes only the bytes just read, since the last chunk is usually shorter
                        // than the buffer.
                        file.Write(buffer, 0, size);
                        size = stream.Read(buffer, 0, buffer.Length);
                    }
                    file.Close();
                    stream.Close();
                }
            }
            catch (Exception e)
            {
                Log.write("Media download failed: " + e.ToString());
            }
        }

        /// <summary>
        /// Uses the same guard as BeginMediaPathTask with its own log message.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BeginMediaPathTask4(object sender, CfrV8HandlerExecuteEventArgs evArgs)
        {
            try
            {
                if (evArgs.Arguments != null && evArgs.Arguments.Length > 0)
                {
                    var jsondata = JsonConvert.DeserializeObject<JObject>(evArgs.Arguments[0].ToString());
                    if (jsondata == null)
                        return;
                    if (string.IsNullOrEmpty(Util.ToString(jsondata["path"])))
                        return;
                    BeginTask(() =>
                    {
                    }, null, null);
                }
            }
            catch (Exception e)
            {
                Log.write("Media path task 4 failed: " + e.ToString());
            }
        }

        /// <summary>
        /// Uses the same guard as BeginMediaPathTask with its own log message.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BeginMediaPathTask5(object sender, CfrV8HandlerExecuteEventArgs evArgs)
        {
            try
            {
                if (evArgs.Arguments != null && evArgs.Arguments.Length > 0)
                {
                    var jsondata = JsonConvert.DeserializeObject<JObject>(evArgs.Arguments[0].ToString());
                    if (jsondata == null)
                        return;
                    if (string.IsNullOrEmpty(Util.ToString(jsondata["path"])))
                        return;
                    BeginTask(() =>
                    {
                    }, null, null);
                }
            }
            catch (Exception e)
            {
                Log.write("Media path task 5 failed: " + e.ToString());
            }
        }
    }
}
