/*
 * Handles JavaScript calls from an embedded Chromium page, one method per page action. Each
 * handler parses its first argument as a JSON object and returns quietly when that object is null.
 * UploadImage and OpenWXLog do their work directly. Most other handlers fill a state object with
 * owner = this and the parsed data, and sometimes with a confirmed dialog, then start its Execute.
 * Execute runs either asynchronously through delegate BeginInvoke or synchronously on hostForm's
 * UI thread through Invoke. Exceptions are only logged through PlusInterface.RecordLog, and script
 * fragments and most log prefixes are looked up by numeric id.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

using Chromium.Remote.Event;
using Chromium.WebBrowser;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using System.IO;
namespace WCClient.Code.JSObjects
{
    public partial class JsRecentChatOperationObject : JSObject
    {
        /// <summary>
        /// Passes the numeric id to a helper of another class and returns the text it gives back;
        /// callers concatenate these pieces into script or log text.
        /// </summary>
        private static string GetResourceString(int id) { return s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(id); }
        /// <summary>
        /// Accepts one or more JavaScript identifiers joined by single dots, e.g. "app.onImage" or
        /// "$cb", and rejects "a..b", "a(1)", spaces, quotes and brackets, so the name can be
        /// spliced in front of an argument list.
        /// </summary>
        private static readonly Regex CallbackNamePattern = new Regex(@"^[A-Za-z_$][A-Za-z0-9_$]*(\.[A-Za-z_$][A-Za-z0-9_$]*)*$");

        private static bool IsCallbackName(string name)
        {
            // Null or empty returns false before the regex runs.
            return !string.IsNullOrEmpty(name) && CallbackNamePattern.IsMatch(name);
        }

        /// <summary>
        /// Lets the page pick a local image, checks its byte size, then calls the named page
        /// function with the encoded image, the Base64 path and the escaped file name.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UploadImage(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                // With no arguments this indexing throws, and the catch below only logs it.
                JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());

                if (data == null)
                {
                    return;
                }

                // A missing key gives a null token, which the explicit string cast turns into
                // null; IsCallbackName then rejects it before any dialog opens.
                string callback = (string)data[GetResourceString(113378)];
                if (!IsCallbackName(callback))
                {
                    return;
                }

                OpenFileDialog dialog = new OpenFileDialog();
                // The dialog starts in the process's current working directory.
                dialog.InitialDirectory = Environment.CurrentDirectory;

                // On cancel, no script runs, so the page never hears back.
                if (dialog.ShowDialog() != DialogResult.OK)
                {
                    return;
                }

                string url = dialog.FileName;

                FileInfo fileInfo = new FileInfo(url);

                //检验文件大小
                if (fileInfo.Length > Config.Pic_Size_Max)
                {
                    // FileInfo.Length is in bytes and is compared directly with the configured
                    // maximum; an oversized file gets a message script in the host browser instead
                    // of the callback.
                    hostForm.Browser.ExecuteJavascript(GetResourceString(145734) + GetPicSizeLimitMessage() + GetResourceString(8526));
                    return;
                }

                string fileContent = PicToBase96String(url);

                // Base64 output uses only letters, digits, '+', '/' and '=', so the path cannot
                // break the script string; "C:\a.png" becomes "QzpcYS5wbmc=".
                string pathData = Convert.ToBase64String(Encoding.UTF8.GetBytes(url));

                // Backslashes are escaped before quotes, otherwise the backslashes added for
                // quotes would be doubled again; "it's.png" becomes "it\'s.png".
                string fileName = dialog.SafeFileName.Replace("\\", "\\\\").Replace("'", "\\'").Replace("\"", "\\\"");

                // The script is the callback name followed by resourced fragments around content,
                // path and name, run in a frame chosen by resource id; null and 0 are CEF's script
                // URL and start line.
                hostForm.Browser.Browser.GetFrame(GetResourceString(36348)).ExecuteJavaScript(callback + GetResourceString(145982) + fileContent + GetResourceString(9674) + pathData + GetResourceString(9674) + fileName + GetResourceString(8526), null, 0);
            }
            catch (Exception ex)
            {
                // Any failure, such as an unreadable file, is logged only and leaves the page
                // without a callback.
                PlusInterface.RecordLog("图片发送过程出现异常:" + ex.ToString());
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OpenWXLog(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                // ShowWXUserLog runs asynchronously, so this returns at once; the try covers only
                // starting it, and errors inside it are not caught here.
                new Action(ShowWXUserLog).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                PlusInterface.RecordLog(GetResourceString(126454) + ex.ToString());
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OpenWeAppTemplate(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            OpenWeAppTemplateState data = new OpenWeAppTemplateState();

            bool IsNull = false;
            try
            {
                if (e.Arguments != null)
                {
                    if (e.Arguments.Length > 0)
                    {
                        data.data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    }
                }

                // Missing arguments or a JSON null leave data null, and the handler returns
                // without starting anything.
                IsNull = data.data == null;

                data.owner = this;
                if (IsNull)
                    return;

                // Execute runs asynchronously, so the page call returns before the template work
                // finishes.
                new System.Action(data.Execute).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                PlusInterface.RecordLog("启动小程序模板发生错误！Exception:" + ex.ToString());
                // This is the one handler shown that also tells the page about a failure, through
                // a message script in the host browser.
                hostForm.Browser.ExecuteJavascript(GetResourceString(145734) + GetOpenTemplateErrorMessage() + GetResourceString(8526));
            }

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PlayChatVideo(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            PlayChatVideoState state = new PlayChatVideoState();
            Boolean isNull = false;
            try
            {
                if (e.Arguments != null)
                {
                    if (e.Arguments.Length > 0)
                    {
                        // owner is set only when an argument exists; without one, data stays null
                        // and the check below returns.
                        state.owner = this;
                        state.data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    }
                }

                isNull = state.data == null;

                if (isNull)
                    return;

                // Execute runs asynchronously, so errors inside it are not caught by this
                // handler's try.
                new System.Action(state.Execute).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                PlusInterface.RecordLog(GetResourceString(146162) + ex.ToString());
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OpenMapLocation(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            OpenMapLocationState state = new OpenMapLocationState();
            Boolean isNull = false;
            try
            {
                if (e.Arguments != null)
                {
                    if (e.Arguments.Length > 0)
                    {
                        state.owner = this;
                        state.data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    }
                }

                isNull = state.data == null;

                if (isNull)
                    return;

                new System.Action(state.Execute).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                // Uses the same log prefix id as PlayChatVideo, so both failures read alike in the
                // log.
                PlusInterface.RecordLog(GetResourceString(146162) + ex.ToString());
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SendWeApp(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            SendWeAppState state = new SendWeAppState();
            bool flag;

            try
            {
                // Argument presence is checked up front here rather than through nested ifs.
                if (e.Arguments == null || e.Arguments.Length == 0)
                {
                    return;
                }

                state.owner = this;
                state.data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());

                if (state.data == null)
                {
                    return;
                }

                state.frmmp = new WCClient.Forms.frmMPTemplate();
                // A missing key gives a null MaterialName instead of throwing, because of the
                // explicit string cast.
                state.frmmp.MaterialName = (string)state.data[GetResourceString(9410)];
                // flag is true when the modal dialog was not confirmed with OK.
                flag = !(state.frmmp.ShowDialog() == DialogResult.OK);

                if (!flag)
                {
                    // Invoke needs a live window handle, so Execute is skipped when the form has
                    // no handle yet or is already disposed.
                    if (hostForm.IsHandleCreated && !hostForm.IsDisposed)
                    {
                        // Invoke blocks until Execute has finished on the UI thread.
                        hostForm.Invoke(new System.Action(state.Execute));
                    }
                }
            }
            catch (System.Exception ex)
            {
                PlusInterface.RecordLog(GetResourceString(146244) + ex.ToString());
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShareWeApp(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            ShareWeAppState state = new ShareWeAppState();
            Boolean isNull = false, cancelled = false;
            try
            {
                if (e.Arguments != null)
                {
                    if (e.Arguments.Length > 0)
                    {
                        state.owner = this;
                        state.data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    }
                }

                isNull = state.data == null;

                if (isNull)
                    return;

                state.frmweapp = new WCClient.Forms.frmWeAppShareMaterial();
                state.frmweapp.MaterialName = (string)state.data[GetResourceString(9410)];
                // Unlike the name cast above, ToString on a missing key throws
                // NullReferenceException, which ends in the catch log without showing the dialog.
                state.frmweapp.MaterialPath = state.data[GetResourceString(9424)].ToString();
                state.frmweapp.MaterialImageUrl = state.data[GetResourceString(9448)].ToString();
                // Any result other than OK, including closing the window, counts as cancelled.
                cancelled = state.frmweapp.ShowDialog() != DialogResult.OK;

                if (cancelled)
                {
                    return;
                }

                if (!hostForm.IsHandleCreated || hostForm.IsDisposed)
                {
                    return;
                }
                // Execute runs synchronously on the form's UI thread after the dialog has been
                // confirmed.
                hostForm.Invoke(new System.Action(state.Execute));
            }
            catch (Exception ex)
            {
                PlusInterface.RecordLog(GetResourceString(146330) + ex.ToString());
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShareMP(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            ShareMPState state = new ShareMPState();
            Boolean isNull = false, cancelled = false;
            try
            {
                if (e.Arguments != null)
                {
                    if (e.Arguments.Length > 0)
                    {
                        state.owner = this;
                        state.data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    }
                }

                isNull = state.data == null;

                if (isNull)
                    return;

                state.frmmp = new WCClient.Forms.frmMPShareMaterial();
                state.frmmp.MaterialName = (string)state.data[GetResourceString(9410)];
                // Path and image URL must both be present, or ToString throws before the dialog
                // appears.
                state.frmmp.MaterialPath = state.data[GetResourceString(9424)].ToString();
                state.frmmp.MaterialImageUrl = state.data[GetResourceString(9448)].ToString();
                cancelled = state.frmmp.ShowDialog() != DialogResult.OK;
                if (cancelled)
                    return;

                if (!hostForm.IsHandleCreated || hostForm.IsDisposed)
                {
                    return;
                }
                // The handle and disposal check above has to come first, because Invoke fails on a
                // form without a usable handle.
                hostForm.Invoke(new System.Action(state.Execute));

            }
            catch (Exception ex)
            {
                PlusInterface.RecordLog(GetResourceString(146428) + ex.ToString());
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ChooseFile(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            ChooseFileState state = new ChooseFileState();
            Boolean isNull = false, cancelled = false, noTarget = false;
            try
            {
                if (e.Arguments != null)
                {
                    if (e.Arguments.Length > 0)
                    {
                        state.owner = this;
                        state.data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    }
                }

                isNull = state.data == null;
                if (isNull)
                    return;

                // The value under this key must be a non-empty string, otherwise no file dialog is
                // shown.
                noTarget = string.IsNullOrEmpty((string)state.data[GetResourceString(9410)]);
                if (noTarget)
                    return;

                state.successCallBack = string.Empty;
                // A missing SuccessCallBack key stores null in the field.
                state.successCallBack = (string)state.data["SuccessCallBack"];

                // The dialog is kept on the state object rather than in a local, so Execute has it
                // together with data and successCallBack.
                state.ofd = new OpenFileDialog();
                state.ofd.InitialDirectory = Environment.CurrentDirectory;
                cancelled = state.ofd.ShowDialog() != DialogResult.OK;
                if (cancelled)
                {
                    return;
                }

                // Execute starts asynchronously only after the modal dialog has closed with OK.
                new System.Action(state.Execute).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                PlusInterface.RecordLog(GetResourceString(146514) + ex.ToString());
            }
        }
    }
}
