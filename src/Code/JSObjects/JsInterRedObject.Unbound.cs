using Chromium;
using Chromium.Remote.Event;
using Chromium.WebBrowser;
using Newtonsoft.Json.Linq;
using System;
using WCClient.Code.Modal;
using System.Windows.Forms;
using WCClient.Forms;
using WCClient.Resources.Controllers;
using Newtonsoft.Json;
using WCClient.Common;
using System.IO;
using System.Drawing;

namespace WCClient.Code.JSObjects
{
    public partial class JsInterRedObject : JSObject
    {



        /// <summary>
        /// 设置红包标题、红包规则说明、分享标题、分享描述。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void bindText(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                string msg = string.Empty;
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    // A JS null or undefined argument gives null here, while no argument at all
                    // leaves the empty string.
                    msg = (string)e.Arguments[0]?.ToString();
                }
                frm.BindText(msg);
            }
            catch (Exception ex)
            {
                LogHelper.WriteError($"JavaScript调用{JsGlobalFunc.JS_BIND_TXT}出错" + ex.ToString());
            }

        }

        private void regional_screen_capture(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                JToken data = null;
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                }
                if (data == null) return;

                // Delegate.BeginInvoke runs the capture on a thread-pool thread, so the V8
                // callback returns at once; exceptions thrown inside the lambda never reach the
                // catch below, and EndInvoke is never called.
                new Action(() =>
                {
                    // A missing "rcid" makes SelectToken return null, and the ToString call then
                    // throws on the background thread.
                    frm.regional_screenshot(data.SelectToken("rcid").ToString());
                }).BeginInvoke(null, null);

            }
            catch (Exception ex)
            {
                LogHelper.WriteError($"JavaScript调用{JsGlobalFunc.JS_REGIONAL_SCREEN_CAPTURE}出错" + ex.ToString());
            }
        }


        /// <summary>
        /// 绑定红包批次
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void bind_selectedRedTask(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                JToken data = null;
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                }
                if (data == null) return;

                // Runs BandTask on a thread-pool thread, so the page does not wait for it.
                new Action(() =>
                {
                    frm.BandTask(data);
                }).BeginInvoke(null, null);



            }
            catch (Exception ex)
            {
                LogHelper.WriteError($"JavaScript调用{JsGlobalFunc.JS_BIND_SELECTEDREDTASK}出错" + ex.ToString());
            }
        }

        /// <summary>
        /// 设置底边栏,最小化、最大化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void setMinBox(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                JToken data = null;
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                }
                if (data == null) return;

                // Runs setMinBox on a thread-pool thread, so the page does not wait for it.
                new Action(() =>
                {
                    frm.setMinBox(data);
                }).BeginInvoke(null, null);

            }
            catch (Exception ex)
            {
                LogHelper.WriteError($"JavaScript调用{JsGlobalFunc.JS_SET_MIN_BOX}出错" + ex.ToString());
            }
        }

        /// <summary>
        /// 打开图片选择弹窗
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void openImgPickerDialog(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            JToken data = null;
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    // DeserializeObject returns null for the JSON literal null; text that is not a
                    // JSON object throws and is logged by the catch.
                    if (data == null) return;

                    frmMPShareMaterial dlg = new frmMPShareMaterial();
                    dlg.SetCurrentDays((String)data.SelectToken("currentDays"));
                    // An explicit int cast throws when "width" or "height" is missing; the catch
                    // logs it and no dialog is shown.
                    dlg.SetImgWidth((int)data.SelectToken("width"));
                    dlg.SetImgHeight((int)data.SelectToken("height"));
                    if (dlg.ShowDialog() != DialogResult.OK) return;

                    // Invoke throws when the form has no handle or is disposed, which can happen
                    // while the modal dialog is open; this check skips the callback instead.
                    if (!frm.IsHandleCreated || frm.IsDisposed) return;

                    // Invoke blocks until CallBackBrowserImageToJS finishes on the form's UI
                    // thread.
                    frm.Invoke(new Action(delegate
                    {
                        frm.CallBackBrowserImageToJS(dlg, data);
                    }));
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteError($"JavaScript调用{JsGlobalFunc.JS_OPEN_IMGPICKER_DIALOG}出错" + ex.ToString());
            }
        }

        /// <summary>
        /// 保存保存文件位置
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void saveFileName(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                string filename = string.Empty;
                JObject data = null;
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());

                    if (data == null) return;

                    SaveFileDialog dlg = new SaveFileDialog();
                    dlg.Filter = FileExts.GetImageSaveFilter();
                    dlg.FilterIndex = 0;
                    dlg.RestoreDirectory = true;
                    dlg.FileName = SystemUtil.GetDefaultImageName();
                    dlg.Title = "保存图片";

                    // Cancelling the dialog ends the call without decoding or saving anything, and
                    // the page gets no callback.
                    if (dlg.ShowDialog() != DialogResult.OK) return;

                    filename = dlg.FileName;
                    Image img = (Image)ImageHelper.Base64ToImage((string)data.SelectToken("img"));
                    img.Save(filename);

                    // The image has already been written to disk at this point, so it stays saved
                    // even when the form is gone and the callback is skipped.
                    if (!frm.IsHandleCreated || frm.IsDisposed) return;

                    frm.Invoke(new Action(saveImageCallBack));
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteError($"JavaScript调用{JsGlobalFunc.JS_SAVE_FILE_NAME}出错" + ex.ToString());
            }
        }

        /// <summary>
        /// 绑定图片
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void bindImg(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            JToken data = null;
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (data == null) return;

                    OpenFileDialog dlg = new OpenFileDialog();
                    dlg.Filter = FileExts.GetImageFilter();
                    if (dlg.ShowDialog() != DialogResult.OK) return;

                    string filename = dlg.FileName;
                    FileInfo file = new FileInfo(filename);
                    // FileInfo.Length is in bytes and the test is strictly greater, so a file
                    // exactly at Config.Poster_Size_Max passes and one byte more is rejected with
                    // an alert and no callback.
                    if (file.Length > Config.Poster_Size_Max)
                    {
                        frm.MainBrowser.ExecuteJavascript("alert('图片大小不能超过" + Config.GetPosterSizeMaxText() + "');");
                        return;
                    }

                    // chooseFileCallBack runs off the calling thread, after the size check has
                    // passed.
                    new Action(delegate
                    {
                        frm.chooseFileCallBack(filename, data);
                    }).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteError($"JavaScript调用{JsGlobalFunc.JS_BIND_IMG}出错" + ex.ToString());
            }
        }
    }
}
