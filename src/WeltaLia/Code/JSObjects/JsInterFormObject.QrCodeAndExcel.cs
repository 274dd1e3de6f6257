/*
 * Exposes QR code generation and JSON-to-Excel export to page script through the browser-bound
 * object. Each method hands its work to the form's CrossThreadCall. When the work finishes, and
 * the form still has a handle and is not disposed, the method posts its result back with
 * BeginInvoke. The result reaches the page either as a script call on the Chromium control or
 * through the OnQrcodeCreated callback. Exceptions are only logged, so the page gets no message
 * when a step throws.
 */
using Chromium.WebBrowser;
using Net.HtmlUI;
using ThoughtWorks.QRCode.Codec;
using System.Data;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WeltaLia.Code.Common;

namespace WeltaLia.Code.JSObjects
{
    public partial class JsInterFormObject : JSObject
    {
        public void show_qrcode(JObject data)
        {
            this.form.CrossThreadCall(() =>
            {
                try
                {
                    // The value under "url" goes through Check_String before encoding, so a
                    // missing key is handled there rather than here.
                    string url = (string)WeltaLia.Code.Common.CheckData.Check_String(data["url"]);
                    QRCodeEncoder qrCodeEncoder = new QRCodeEncoder();
                    // Byte mode with level M error correction lets roughly 15% of the code be
                    // damaged and still read. Scale 5 draws each module as a 5x5 pixel block.
                    // Version 0 leaves the symbol size to the encoder.
                    qrCodeEncoder.QRCodeEncodeMode = QRCodeEncoder.ENCODE_MODE.BYTE;
                    qrCodeEncoder.QRCodeErrorCorrect = QRCodeEncoder.ERROR_CORRECTION.M;
                    qrCodeEncoder.QRCodeScale = 5;
                    qrCodeEncoder.QRCodeVersion = 0;
                    Image image = qrCodeEncoder.Encode(url);

                    var show_url = WeltaLia.Code.Common.CImageLibrary.ToBase64(image);
                    // BeginInvoke throws on a form without a handle, so the result is dropped once
                    // the window is gone.
                    if (this.form.IsHandleCreated && !this.form.IsDisposed)
                    {
                        this.form.BeginInvoke(new Action(() =>
                        {
                            // The Base64 text needs no escaping inside the double quotes, because
                            // its alphabet has no quote or backslash.
                            this.form.Chromium.ExecuteJavascript(string.Concat(new object[]
                            {
                         "show_url(\"",
                         show_url,
                         "\")"
                            }));
                        }));
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Log("创建可原生二维码异常" + ex.ToString());
                }
            });
        }
        public void create_qrcode(Int32 width, Int32 height, string url, string savefile, int index)
        {
            this.form.CrossThreadCall(() =>
            {
                try
                {
                    Image image = null;
                    QRCodeEncoder qrCodeEncoder = new QRCodeEncoder();
                    qrCodeEncoder.QRCodeEncodeMode = QRCodeEncoder.ENCODE_MODE.BYTE;
                    qrCodeEncoder.QRCodeErrorCorrect = QRCodeEncoder.ERROR_CORRECTION.M;
                    qrCodeEncoder.QRCodeScale = 5;
                    qrCodeEncoder.QRCodeVersion = 0;
                    image = qrCodeEncoder.Encode(url);

                    // The code is stretched to exactly width by height without keeping its aspect
                    // ratio. For example, a 300x150 request squashes the square code vertically.
                    Bitmap bitmap = new Bitmap(width, height);
                    Graphics graphics = Graphics.FromImage(bitmap);
                    graphics.DrawImage(image, new Rectangle(0, 0, width, height));
                    // Index 0 saves a JPEG, and any other value saves a PNG.
                    bitmap.Save(savefile, index == 0 ? ImageFormat.Jpeg : ImageFormat.Png);

                    image.Dispose();
                    graphics.Dispose();

                    if (this.form.IsHandleCreated && !this.form.IsDisposed)
                    {
                        // OnQrcodeCreated runs only after the file has been written, because any
                        // save failure jumps to the catch block.
                        this.form.BeginInvoke(new Action(this.OnQrcodeCreated));
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Log("创建aspose畅捷通二维码异常" + ex.ToString());
                }
            });
        }
        //json转为excel
        public void JsonToExcel(string json, string filename)
        {
            this.form.CrossThreadCall(() =>
            {
                try
                {
                    DataTable data = null;
                    // The JSON must be an array of objects, and each object becomes one row.
                    data = JsonConvert.DeserializeObject<DataTable>(json);
                    var success = WeltaLia.Code.Common.NPOIHelper.DataTableToExcel(data, filename, true);
                    if (this.form.IsHandleCreated && !this.form.IsDisposed)
                    {
                        this.form.BeginInvoke(new Action(() =>
                        {
                            // A false result from DataTableToExcel shows an error notice, while an
                            // exception only writes to the log.
                            if (success)
                            {
                                BrowserCore chromium_p = ((WinFormium)this.form).Chromium;
                                chromium_p.ExecuteJavascript("show_notice(\"" + "导出成功，点击右上角↗打开文件。" + "\", \"\"" + ")");
                                SynchCommonData.ReportActionLog(EnumActionModule.hdpt, EnumActionKind.hdpt_bd, EnumActionSub.export, "导出" + "导出excel", "");
                            }
                            else
                            {
                                BrowserCore chromium_p = ((WinFormium)this.form).Chromium;
                                chromium_p.ExecuteJavascript("show_error(\"" + "excel打开失败，请稍后再试。" + "\", \"\"" + ")");
                            }
                        }));
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Log("json转excel失败" + ex.ToString());
                }
            });
        }
    }
}
