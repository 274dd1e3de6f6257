/*
 * Handles calls from the page in the embedded Chromium browser that ask the desktop client to pick
 * files or shared material. Each handler reads a JSON object from its first argument, shows a
 * native dialog where needed, and answers by running "jsfunc(result)" in the page, where jsfunc is
 * the callback name taken from that object. Exceptions are caught and logged inside each handler,
 * so none of them reaches the V8 handler that called it.
 */
using Chromium.Remote.Event;
using Chromium.WebBrowser;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Windows.Forms;
using WCClient.Code.Common;
using WCClient.Forms;

namespace WCClient.Code.JSObjects
{
    /// <summary>
    /// 营销工具类
    /// </summary>
    public partial class JsMarketingObject : JSObject
    {
        /// <summary>
        ///     选择文件
        /// </summary>
        private void AddFuncClipboardSelectFile_Execute(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                // Without arguments there is no callback name, so the handler returns silently and
                // the page gets no reply.
                if (e.Arguments == null || e.Arguments.Length == 0) return;

                var data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                if (data == null) return;

                // The delegate's BeginInvoke runs the callback asynchronously, so this handler
                // returns without waiting. The page always receives null here and no dialog is
                // shown.
                new Action(() =>
                {
                    mainForm.Chromium.ExecuteJavascript(CheckData.Check_String(data["jsfunc"]) + "(null)");
                }).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.Log("打开选择文件出错" + ex.ToString());
            }
        }

        /// <summary>
        ///     选择图文
        /// </summary>
        private void AddFuncMpImageAndTextSelector_Execute(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments == null || e.Arguments.Length == 0) return;

                var data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                if (data == null) return;

                // The three fields are read from the request before the modal dialog opens.
                // Check_Int converts "storage" and "replydata" to numbers for the form.
                frmMPShareMaterial form = new frmMPShareMaterial();
                form.AppID = CheckData.Check_String(data["appid"]);
                form.Media_type = CheckData.Check_Int(data["storage"]);
                form.Replytype = CheckData.Check_Int(data["replydata"]);

                // The page is called back only if the user confirms and the main form still has a
                // live handle. Calling BeginInvoke on a disposed form would throw.
                if (form.ShowDialog() == DialogResult.OK && mainForm.IsHandleCreated && !mainForm.IsDisposed)
                {
                    mainForm.BeginInvoke(new Action(() =>
                    {
                        // SelectNewsFiles is inserted into the script as it is, with no quoting,
                        // so it must already be a valid JavaScript expression.
                        mainForm.Chromium.ExecuteJavascript(CheckData.Check_String(data["jsfunc"]) + "(" + form.SelectNewsFiles + ")");
                    }));
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("打开选择图文数据出错" + ex.ToString());
            }
        }

        /// <summary>
        ///     选择图片
        /// </summary>
        private void AddFuncToolsClipboardSelectFile_Execute(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments == null || e.Arguments.Length == 0) return;

                var data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                if (data == null) return;
                // Requests without an appid stop here, before any dialog is shown.
                if (string.IsNullOrEmpty(CheckData.Check_String(data["appid"]))) return;

                OpenFileDialog ofd = new OpenFileDialog();
                ofd.Filter = FileFilters.Picture;
                if (ofd.ShowDialog() != DialogResult.OK) return;

                string filename = ofd.FileName;
                FileInfo fileInfo = new FileInfo(filename);
                // The size limit applies only when storage is "channels". Other storage values
                // accept a file of any size.
                if (CheckData.Check_String(data["storage"]) == "channels" && fileInfo.Length > Config.KF_Size_Max)
                {
                    // The tip text is wrapped in single quotes, so it must not contain a single
                    // quote of its own.
                    mainForm.Chromium.ExecuteJavascript("layer.msg('" + TipText.KfSizeOverLimit + "')");
                    return;
                }

                new Action(() =>
                {
                    // JsonConvert.ToString returns the path as a quoted, escaped literal. For
                    // example, C:\a.png becomes "C:\\a.png", which the page reads back as the
                    // original path.
                    mainForm.Chromium.ExecuteJavascript(CheckData.Check_String(data["jsfunc"]) + "(" + JsonConvert.ToString(filename) + ")");
                }).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.Log("打开选择图片/视频出错" + ex.ToString());
            }
        }

        /// <summary>
        ///     选择图片
        /// </summary>
        private void AddFuncClipboardSelectSPFile_Execute(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments == null || e.Arguments.Length == 0) return;

                var data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                if (data == null) return;

                OpenFileDialog ofd = new OpenFileDialog();
                ofd.Filter = FileFilters.Picture;
                if (ofd.ShowDialog() != DialogResult.OK) return;

                string filename = ofd.FileName;
                FileInfo fileInfo = new FileInfo(filename);
                // Unlike the previous handler, this one applies Pic_Size_Max to every request and
                // does not check appid or storage.
                if (fileInfo.Length > Config.Pic_Size_Max)
                {
                    mainForm.Chromium.ExecuteJavascript("layer.msg('" + TipText.PicSizeOverLimit + "')");
                    return;
                }

                new Action(() =>
                {
                    mainForm.Chromium.ExecuteJavascript(CheckData.Check_String(data["jsfunc"]) + "(" + JsonConvert.ToString(filename) + ")");
                }).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.Log("打开选择视频出错" + ex.ToString());
            }
        }
    }
}
