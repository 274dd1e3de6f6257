/*
 * Builds a QR code image from text and saves it at a requested size, and sends page-supplied
 * parameters, optionally with a chosen file, through the screen's HTTP helper. Each request method
 * returns silently on an empty reply and parses the rest as a JSON object. It then posts a
 * callback to the screen with BeginInvoke, but only while the screen's handle exists and it is not
 * disposed. Which callback runs depends on whether the reply parsed and on a boolean field in it.
 */
using System;
using System.Windows.Forms;

using Chromium;
using Chromium.WebBrowser;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using Newtonsoft.Json;
using ThoughtWorks.QRCode.Codec;
using System.Drawing;
using System.Drawing.Imaging;
using System.Data.SQLite;
using System.Runtime.Remoting.Channels;
using WCClient.Code.Common;

namespace WCClient.Code.JSObjects
{
    public partial class JsWXKFObject : JSObject
    {
        /**
         * 创建二维码
         * @param url   二维码的内容 
         * @param width    生成的图片的宽度
         * @param height     生成的图片的高度
         * @param savefile  生存文件名
         * @param index   0表示jpeg 其他png
         */
        private void CreatePic(String url, int width, int height, String savefile, int index)
        {
            try
            {
                QRCodeEncoder qrCodeEncoder = new QRCodeEncoder();
                String encoderContent;
                encoderContent = url;

                qrCodeEncoder.QRCodeEncodeMode = QRCodeEncoder.ENCODE_MODE.BYTE;
                qrCodeEncoder.QRCodeScale = 5;
                // Version 0 leaves the encoder to choose the symbol size from the content length.
                qrCodeEncoder.QRCodeVersion = 0;
                qrCodeEncoder.QRCodeErrorCorrect = QRCodeEncoder.ERROR_CORRECTION.M;

                Image img = qrCodeEncoder.Encode(encoderContent);

                Bitmap bmap1 = new Bitmap(width, height);

                Graphics gp = Graphics.FromImage(bmap1);
                // The encoded image is stretched to exactly width by height, so a 145-pixel code
                // drawn into 300 by 300 is enlarged about twofold, and unequal sizes distort it.
                gp.DrawImage(img, 0, 0, width, height);

                bmap1.Save(savefile, (index == 0 ? ImageFormat.Jpeg : ImageFormat.Png));
                img.Dispose();
                gp.Dispose();

                // BeginInvoke on a control without a live handle throws, so the finished callback
                // is skipped when the window is gone.
                if (Screen.IsHandleCreated && !Screen.IsDisposed)
                {
                    Screen.BeginInvoke(new Action(OnCreatePicFinished));
                }
            }
            catch (Exception e)
            {
                // Any encoding, drawing or saving failure is logged and swallowed, and
                // OnCreatePicFinished is then never raised.
                LogHelper.Log("CreatePic " + e.ToString());
            }
              
        }

        /**
         * 上传选中的文件
         * @param data   页面传入的参数
         * @param ofd    选择文件的对话框
         */
        private void UploadFile(JObject data, OpenFileDialog ofd)
        {
            // Read before the request because it later becomes the start of the script run on
            // failure.
            string type = CheckData.Check_String(data[""]);
            string fileName = ofd.FileName;

            Dictionary<string, string> param = new Dictionary<string, string>();
            param[""] = CheckData.Check_String(data[""]);

            string result = Screen.WXKFHttpRequest("", param, fileName);
            if (string.Compare("", result) == 0)
            {
                return;
            }

            // A reply that is valid JSON but not an object, such as an array, yields null and is
            // reported through OnUploadFileEmpty.
            JObject jobj = JsonConvert.DeserializeObject(result) as JObject;
            // Checked after the request, since the window may have closed while it was waiting.
            if (!Screen.IsHandleCreated || Screen.IsDisposed)
            {
                return;
            }

            if (jobj == null)
            {
                Screen.BeginInvoke(new Action(OnUploadFileEmpty));
            }
            else if (Convert.ToBoolean(jobj[""]))
            {
                Screen.BeginInvoke(new Action(OnUploadFileSucceeded));
            }
            else
            {
                // The two reply values are escaped before being joined with type into script, so
                // quotes in server text cannot end the string literal early.
                Screen.BeginInvoke((Action)delegate
                {
                    string firstValue = EscapeJsString(CheckData.Check_String(jobj[""]));
                    string secondValue = EscapeJsString(CheckData.Check_String(jobj[""]));
                    Screen.Chromium.Browser.GetFrame("").ExecuteJavaScript(type + "" + firstValue + "" + secondValue + "");
                });
            }
        }

        private static string EscapeJsString(string value)
        {
            // Produces a double-quoted JSON literal with HTML-sensitive characters also escaped.
            // Substring drops the outer quotes so the text can sit inside an existing literal,
            // e.g. a"b becomes "a\"b" then a\"b. Null is treated as empty.
            string quoted = JsonConvert.ToString(value ?? string.Empty, '"', StringEscapeHandling.EscapeHtml);
            return quoted.Substring(1, quoted.Length - 2);
        }

        /**
         * 发送请求
         * @param data   页面传入的参数
         */
        private void SendRequest(JObject data)
        {
            Dictionary<string, string> param = new Dictionary<string, string>();
            param[""] = CheckData.Check_String(data[""]);
            param[""] = CheckData.Check_String(data[""]);

            string result = Screen.WXKFHttpRequest("", param, "");
            if (string.Compare("", result) == 0)
            {
                return;
            }

            JObject jobj = JsonConvert.DeserializeObject(result) as JObject;
            if (!Screen.IsHandleCreated || Screen.IsDisposed)
            {
                return;
            }

            // Uses the same parse rules as UploadFile, but on failure it passes no reply values to
            // the page.
            if (jobj == null)
            {
                Screen.BeginInvoke(new Action(OnRequestEmpty));
            }
            else if (Convert.ToBoolean(jobj[""]))
            {
                Screen.BeginInvoke(new Action(OnRequestSucceeded));
            }
            else
            {
                Screen.BeginInvoke(new Action(OnRequestFailed));
            }
        }

    }
} 
