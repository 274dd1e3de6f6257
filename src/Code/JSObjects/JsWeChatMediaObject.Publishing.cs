/*
 * Handlers that a page in the embedded Chromium browser calls from JavaScript. Each reads its
 * first argument as a JSON string and parses it into a JObject. Publish and login requests are
 * passed to MainForm on a delegate started with BeginInvoke, so the browser call returns before
 * that work finishes. Two handlers only store settings on MainForm (SingleAdvert and
 * SingleSendTime). previewImg downloads an image, scales it and saves it to a file the user picks,
 * then reports back on the form's UI thread. Exceptions raised while parsing or checking the input
 * are written to LogHelper and are not passed back to the page.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Windows.Forms;
using Chromium.Remote.Event;
using System.Drawing;
using System.Runtime;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using Timer = System.Timers.Timer;
using WCClient.Code;
using System.Data.SQLite;
using System.Net;

namespace WCClient.Code.JSObjects
{
    /// <summary>
    /// 微信公众号素材中心 相关
    /// </summary>
    public partial class JsWeChatMediaObject : Chromium.WebBrowser.JSObject
    {
        /// <summary>
        /// Expects JSON with "accountId", "content" and an optional boolean "isSingle", and
        /// forwards them to MainForm.Publish with 1 as the third argument.
        /// </summary>
        private void PublishText(object a, CfrV8HandlerExecuteEventArgs b)
        {
            try
            {
                if (b.Arguments != null && b.Arguments.Length > 0)
                {
                    // A missing argument or one that is not a JSON object stops here or throws;
                    // the catch below logs the exception.
                    var data = JsonConvert.DeserializeObject<JObject>(b.Arguments[0].ToString());

                    if (data == null)
                    {
                        return;
                    }

                    // If the "content" key is absent, the indexer returns null and ToString
                    // throws, which is logged. A JSON null or an empty string returns without
                    // publishing.
                    if (String.IsNullOrEmpty(data["content"].ToString()))
                    {
                        return;
                    }

                    // BeginInvoke runs the lambda on another thread. The try/catch here only
                    // covers the parsing and checks above, so exceptions inside the lambda are not
                    // logged by it.
                    new Action(() =>
                    {
                        var isSingle = false;
                        // Boolean.Parse accepts the JToken text "True" or "False". Other text
                        // throws on the background thread.
                        if (data["isSingle"] != null)
                        {
                            isSingle = Boolean.Parse(data["isSingle"].ToString());
                        }

                        MainForm.Publish(data["accountId"].ToString(), data["content"].ToString(), 1, isSingle);
                    }).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("PublishText error: " + ex.ToString());
            }
        }

        /// <summary>
        /// Forwards "accountId" to MainForm.LoginAccount. When the key is absent, nothing happens.
        /// </summary>
        private void LoginAccount(object a, CfrV8HandlerExecuteEventArgs b)
        {
            try
            {
                if (b.Arguments != null && b.Arguments.Length > 0)
                {
                    var data = JsonConvert.DeserializeObject<JObject>(b.Arguments[0].ToString());

                    if (data == null)
                    {
                        return;
                    }

                    new Action(() =>
                    {
                        if (data["accountId"] != null)
                        {
                            MainForm.LoginAccount(data["accountId"].ToString());
                        }
                    }).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("LoginAccount error: " + ex.ToString());
            }
        }

        /// <summary>
        /// 单图文编辑器广告开关
        /// </summary>
        private void toggleSingleAdvert(object a, CfrV8HandlerExecuteEventArgs b)
        {
            try
            {
                if (b.Arguments != null && b.Arguments.Length > 0)
                {
                    var data = JsonConvert.DeserializeObject<JObject>(b.Arguments[0].ToString());

                    if (data == null)
                    {
                        return;
                    }

                    new Action(() =>
                    {
                        var result = false;
                        // If "open" is absent, the setting becomes false, so a call without it
                        // turns the option off.
                        if (data["open"] != null)
                        {
                            result = bool.Parse(data["open"].ToString());
                        }
                        // Shared state on MainForm, assigned from the background thread rather
                        // than the UI thread.
                        MainForm.SingleAdvert = result;
                    }).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("toggleSingleAdvert error: " + ex.ToString());
            }
        }

        /// <summary>
        /// 单图文编辑器计划群发时间
        /// </summary>
        private void setSinglePlanSendTime(object a, CfrV8HandlerExecuteEventArgs b)
        {
            try
            {
                if (b.Arguments != null && b.Arguments.Length > 0)
                {
                    var data = JsonConvert.DeserializeObject<JObject>(b.Arguments[0].ToString());

                    if (data == null)
                    {
                        return;
                    }

                    new Action(() =>
                    {
                        // If "time" is absent, an empty string is stored, which replaces any time
                        // set earlier.
                        var result = "";
                        if (data["time"] != null)
                        {
                            result = data["time"].ToString();
                        }
                        MainForm.SingleSendTime = result;
                    }).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("setSinglePlanSendTime error: " + ex.ToString());
            }
        }

        /// <summary>
        /// Same checks as PublishText, but calls the two-argument overload of Publish with no type
        /// or single flag.
        /// </summary>
        private void multiPublishText(object a, CfrV8HandlerExecuteEventArgs b)
        {
            try
            {
                if (b.Arguments != null && b.Arguments.Length > 0)
                {
                    var data = JsonConvert.DeserializeObject<JObject>(b.Arguments[0].ToString());

                    if (data == null)
                    {
                        return;
                    }

                    if (String.IsNullOrEmpty(data["content"].ToString()))
                    {
                        return;
                    }

                    new Action(() =>
                    {
                        MainForm.Publish(data["accountId"].ToString(), data["content"].ToString());
                    }).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("Publish error: " + ex.ToString());
            }
        }

        /// <summary>
        /// Same input rules as PublishText. It passes 2, false and "video" to Publish, which is the
        /// same call PublishVideoBatch makes.
        /// </summary>
        private void PublishVideoOfBrowser(object a, CfrV8HandlerExecuteEventArgs b)
        {
            try
            {
                if (b.Arguments != null && b.Arguments.Length > 0)
                {
                    var data = JsonConvert.DeserializeObject<JObject>(b.Arguments[0].ToString());

                    if (data == null)
                    {
                        return;
                    }

                    if (String.IsNullOrEmpty(data["content"].ToString()))
                    {
                        return;
                    }

                    new Action(() =>
                    {
                        MainForm.Publish(data["accountId"].ToString(), data["content"].ToString(), 2, false, "video");
                    }).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("Publish error: " + ex.ToString());
            }
        }

        /// <summary>
        /// 图片及图文消息预览
        /// </summary>
        private void previewImg(object a, CfrV8HandlerExecuteEventArgs b)
        {
            try
            {
                if (b.Arguments != null && b.Arguments.Length > 0)
                {
                    var data = JsonConvert.DeserializeObject<JObject>(b.Arguments[0].ToString());

                    if (data == null)
                    {
                        return;
                    }

                    // The url, width and height are read before the empty-url check. A missing key
                    // therefore throws, and the exception is logged before any dialog appears.
                    String url = data["url"].ToString();

                    // The explicit int conversion needs a numeric token. For example,
                    // {"width":200} gives 200, but a missing key or non-numeric text throws.
                    int width = (int)data["width"];

                    int height = (int)data["height"];

                    if (String.IsNullOrEmpty(url))
                    {
                        return;
                    }

                    url = url.Trim();

                    // The dialog offers a single PNG filter and starts in the process's current
                    // directory. RestoreDirectory puts that directory back after the dialog
                    // closes.
                    SaveFileDialog saveDialog = new SaveFileDialog();
                    saveDialog.InitialDirectory = Environment.CurrentDirectory;
                    saveDialog.FilterIndex = 0;
                    saveDialog.RestoreDirectory = true;
                    saveDialog.Title = Application.ProductName;
                    saveDialog.Filter = "图片|*.png";

                    // Cancelling the dialog ends the call without downloading anything.
                    if (saveDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                    {
                        return;
                    }

                    // The saved format follows the filter index the dialog reports: 0 gives JPEG
                    // and any other value gives PNG.
                    int filterIndex = saveDialog.FilterIndex;
                    String filename = saveDialog.FileName;

                    HttpWebRequest webRequest = ((HttpWebRequest)(WebRequest.Create(url)));

                    // This is a blocking download on the calling thread. A network error or data
                    // that is not an image throws and is logged.
                    System.Drawing.Image image = System.Drawing.Bitmap.FromStream(webRequest.GetResponse().GetResponseStream());

                    // The image is stretched to exactly width by height. For example, a 1000x500
                    // source with width 200 and height 300 is drawn into 200x300 without keeping
                    // its aspect ratio.
                    Bitmap bmp = new Bitmap(width, height);

                    Graphics g = System.Drawing.Graphics.FromImage(bmp);

                    g.DrawImage(image, 0, 0, width, height);

                    bmp.Save(filename, filterIndex == 0 ? System.Drawing.Imaging.ImageFormat.Jpeg : System.Drawing.Imaging.ImageFormat.Png);
                    image.Dispose();
                    g.Dispose();

                    // Invoke on a form whose handle does not exist or that has been disposed would
                    // throw. In that case the file is still saved, but no notice is shown.
                    if (!MainForm.IsHandleCreated || MainForm.IsDisposed)
                    {
                        return;
                    }

                    // Invoke runs OnPreviewImageSaved on the form's UI thread and waits for it to
                    // finish.
                    MainForm.Invoke(new Action(OnPreviewImageSaved));
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("previewImg error: " + ex.ToString());
            }
        }

        /// <summary>
        /// 资源库上传视频并推送
        /// </summary>
        private void PublishVideoBatch(object a, CfrV8HandlerExecuteEventArgs b)
        {
            try
            {
                if (b.Arguments != null && b.Arguments.Length > 0)
                {
                    var data = JsonConvert.DeserializeObject<JObject>(b.Arguments[0].ToString());

                    if (data == null)
                    {
                        return;
                    }

                    // Input rules match PublishText. A missing "content" throws and is logged, and
                    // an empty value returns.
                    if (String.IsNullOrEmpty(data["content"].ToString()))
                    {
                        return;
                    }

                    // This calls Publish with the same arguments as PublishVideoOfBrowser: type 2,
                    // not single, kind "video".
                    new Action(() =>
                    {
                        MainForm.Publish(data["accountId"].ToString(), data["content"].ToString(), 2, false, "video");
                    }).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("PublishVideoBatch error: " + ex.ToString());
            }
        }

        /// <summary>
        /// 资源中心推送-文字/图片/语音/视频
        /// </summary>
        private void PublishImageBatch(object a, CfrV8HandlerExecuteEventArgs b)
        {
            try
            {
                if (b.Arguments != null && b.Arguments.Length > 0)
                {
                    var data = JsonConvert.DeserializeObject<JObject>(b.Arguments[0].ToString());

                    if (data == null)
                    {
                        return;
                    }

                    if (String.IsNullOrEmpty(data["content"].ToString()))
                    {
                        return;
                    }

                    new Action(() =>
                    {
                        // Uses the two-argument Publish, the same call as multiPublishText. No
                        // type code is added here for the text, image, voice or video content this
                        // handler accepts.
                        MainForm.Publish(data["accountId"].ToString(), data["content"].ToString());
                    }).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("PublishImageBatch error: " + ex.ToString());
            }
        }
    }
}
