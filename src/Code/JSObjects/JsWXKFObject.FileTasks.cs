/*
 * Exposes background file and request tasks to JavaScript running in the embedded Chromium
 * browser, and reports their results back to the page. Each handler receives a JSON object as text
 * in its first argument and parses it. It checks a required field and, for save and open, shows a
 * modal dialog on the calling thread. It then queues the real work (SaveToFile, HandleOpenedFile
 * or ProcessTask1 to ProcessTask5) with delegate BeginInvoke, so the handler returns to the page
 * without waiting. The Notify methods send data back by building a script around GetResultJson,
 * GetInfoJson or GetStatusJson and running it in mainForm.Browser.
 */
using System;
using System.Windows.Forms;
using System.Runtime.CompilerServices;

using Chromium.Remote.Event;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Chromium.Event;
using Chromium;
using Chromium.WebBrowser;

using Microsoft.Win32;
using WCClient.Code;
using System.IO;
using System.Drawing.Printing;
using ICSharpCode.SharpZipLib.Zip;
using System.Web;

namespace WCClient.Code.JSObjects
{
    public partial class JsWXKFObject : JSObject
    {
        /// <summary>
        /// 选择保存文件后在后台保存
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void saveFile(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            // The try covers parsing, the dialog and queuing the work; exceptions thrown later
            // inside SaveToFile run on the background delegate and are outside this catch.
            try
            {
                // Calls with no arguments do nothing; only the first argument is read, and any
                // extra ones are ignored.
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    // Malformed JSON makes JsonConvert throw, and the catch below logs it; the
                    // JSON text null deserializes to a null JObject instead.
                    JObject json = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    // The cast to object makes this a plain reference check against null.
                    if ((object)json != null)
                    {
                        string url = (string)json["url"];
                        // A missing width or height gives a null token, which Convert.ToInt32
                        // turns into 0; a numeric string such as "800" converts to 800, and
                        // non-numeric text throws and is logged.
                        int width = Convert.ToInt32(json["width"]);
                        int height = Convert.ToInt32(json["height"]);
                        // The check runs before decoding, so a url that is missing or empty ends
                        // the call before any dialog appears.
                        if (string.IsNullOrEmpty(url))
                        {
                            return;
                        }
                        // Percent escapes and plus signs are decoded, so "a%20b+c" becomes "a b c"
                        // before it reaches SaveToFile.
                        url = HttpUtility.UrlDecode(url);

                        SaveFileDialog sfd = new SaveFileDialog();
                        sfd.Filter = "";
                        // The dialog starts in the folder that holds the executable.
                        sfd.InitialDirectory = Application.StartupPath;
                        // ShowDialog blocks this handler until the user closes the dialog;
                        // anything but OK, such as Cancel, ends the call without saving.
                        if (sfd.ShowDialog() != DialogResult.OK)
                        {
                            return;
                        }

                        // FilterIndex is 1-based, so the first filter entry gives 1. It is copied
                        // into locals with the file name, so the background delegate uses plain
                        // values rather than the dialog.
                        int index = sfd.FilterIndex;
                        string savefile = sfd.FileName;
                        // BeginInvoke queues SaveToFile asynchronously and passes no callback or
                        // state. Nothing calls EndInvoke, so the handler never sees the outcome.
                        new Action(() => SaveToFile(url, savefile, index, width, height)).BeginInvoke(null, null);
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged; the page receives no error from this handler.
                LogHelper.WriteLog("" + ex.ToString());
            }
        }

        /// <summary>
        /// 选择打开文件后在后台处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void openFile(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            // Follows the same parse, check and dialog sequence as saveFile, but the whole parsed
            // JSON goes to the background work.
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    JObject json = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if ((object)json != null)
                    {
                        // Casting a missing token to string gives null, which ends the call; a
                        // token that is an object or array makes the cast throw, and the catch
                        // logs it.
                        if (string.IsNullOrEmpty((string)json[""]))
                        {
                            return;
                        }

                        OpenFileDialog ofd = new OpenFileDialog();
                        // The filter string comes from Share.OpenFileFilter, so changing it there
                        // changes which file types this dialog offers.
                        ofd.Filter = Share.OpenFileFilter;
                        if (ofd.ShowDialog() != DialogResult.OK)
                        {
                            return;
                        }

                        // The closure captures both the parsed json and the dialog instance, so
                        // HandleOpenedFile reads the chosen file from the dialog after it has
                        // closed.
                        new Action(() => HandleOpenedFile(json, ofd)).BeginInvoke(null, null);
                    }
                }
            }
            catch (Exception ex)
            {
                // As in saveFile, only failures up to the point of queuing are logged here.
                LogHelper.WriteLog("" + ex.ToString());
            }
        }

        /// <summary>
        /// 在后台执行请求
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void requestTask1(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            // requestTask1 to requestTask5 share one shape: parse the first argument, require one
            // field to be non-empty, then queue the matching ProcessTask with the whole JSON
            // object.
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    JObject json = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if ((object)json != null)
                    {
                        // An empty or missing required field makes the request a silent no-op; the
                        // page gets no result and no error.
                        if (string.IsNullOrEmpty((string)json[""]))
                        {
                            return;
                        }
                        // ProcessTask1 runs asynchronously, so the page can call again before an
                        // earlier task finishes, and two tasks may then run at the same time.
                        new Action(() => ProcessTask1(json)).BeginInvoke(null, null);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("" + ex.ToString());
            }
        }

        /// <summary>
        /// 在后台执行请求
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void requestTask2(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    JObject json = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if ((object)json != null)
                    {
                        if (string.IsNullOrEmpty((string)json[""]))
                        {
                            return;
                        }
                        // Same flow as requestTask1, with the work handed to ProcessTask2.
                        new Action(() => ProcessTask2(json)).BeginInvoke(null, null);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("" + ex.ToString());
            }
        }

        /// <summary>
        /// 在后台执行请求
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void requestTask3(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    JObject json = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if ((object)json != null)
                    {
                        if (string.IsNullOrEmpty((string)json[""]))
                        {
                            return;
                        }
                        // Same flow as requestTask1, with the work handed to ProcessTask3.
                        new Action(() => ProcessTask3(json)).BeginInvoke(null, null);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("" + ex.ToString());
            }
        }

        /// <summary>
        /// 在后台执行请求
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void requestTask4(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    JObject json = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if ((object)json != null)
                    {
                        if (string.IsNullOrEmpty((string)json[""]))
                        {
                            return;
                        }
                        // Same flow as requestTask1, with the work handed to ProcessTask4.
                        new Action(() => ProcessTask4(json)).BeginInvoke(null, null);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("" + ex.ToString());
            }
        }

        /// <summary>
        /// 在后台执行请求
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void requestTask5(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    JObject json = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if ((object)json != null)
                    {
                        if (string.IsNullOrEmpty((string)json[""]))
                        {
                            return;
                        }
                        // Same flow as requestTask1, with the work handed to ProcessTask5.
                        new Action(() => ProcessTask5(json)).BeginInvoke(null, null);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("" + ex.ToString());
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void NotifyResult1()
        {
            // The text from GetResultJson is joined into the script source, so it must form valid
            // script once it sits between the fixed prefix and suffix.
            mainForm.Browser.ExecuteJavascript("" + GetResultJson() + "");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void NotifyPath()
        {
            // Sends the page a path built from the executable's folder by Path.Combine, inserted
            // directly into the script text.
            mainForm.Browser.ExecuteJavascript("" + Path.Combine(Application.StartupPath, "") + "");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void NotifyResult2()
        {
            // Same reporting pattern as NotifyResult1, reading whatever GetResultJson returns when
            // it is called.
            mainForm.Browser.ExecuteJavascript("" + GetResultJson() + "");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void NotifyResult3()
        {
            mainForm.Browser.ExecuteJavascript("" + GetResultJson() + "");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void NotifyResult4()
        {
            mainForm.Browser.ExecuteJavascript("" + GetResultJson() + "");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void NotifyResult5()
        {
            mainForm.Browser.ExecuteJavascript("" + GetResultJson() + "");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void NotifyResult6()
        {
            // Each NotifyResult method calls GetResultJson again, so the page gets the result
            // state at the moment of the call, not at the moment the task was queued.
            mainForm.Browser.ExecuteJavascript("" + GetResultJson() + "");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void NotifyInfo()
        {
            // Uses GetInfoJson instead of GetResultJson, so this notification carries different
            // data from the result notifications.
            mainForm.Browser.ExecuteJavascript("" + GetInfoJson() + "");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void NotifyResult7()
        {
            mainForm.Browser.ExecuteJavascript("" + GetResultJson() + "");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void NotifyResult8()
        {
            mainForm.Browser.ExecuteJavascript("" + GetResultJson() + "");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void NotifyResult9()
        {
            mainForm.Browser.ExecuteJavascript("" + GetResultJson() + "");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void NotifyResult10()
        {
            // Same reporting pattern as the other NotifyResult methods.
            mainForm.Browser.ExecuteJavascript("" + GetResultJson() + "");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void NotifyStatus()
        {
            // Reports status through GetStatusJson, then updates a child control of the browser.
            mainForm.Browser.ExecuteJavascript("" + GetStatusJson() + "");
            // The child control is found by key through the browser's Controls collection and is
            // only updated after the script has been handed to the browser.
            mainForm.Browser.Controls[""].Text = "";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void NotifyResult11()
        {
            // Last of the result notifications; it uses the same script prefix and suffix pattern.
            mainForm.Browser.ExecuteJavascript("" + GetResultJson() + "");
        }
    }
}
