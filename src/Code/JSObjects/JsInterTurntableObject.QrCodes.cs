/*
 * Builds QR codes and queries a lottery service for the page's JavaScript, reporting back by
 * running script callbacks. Each handler reads its arguments from a JObject and does its work.
 * Then, only when mydm30F23Pl has a handle and is not disposed, it queues the callback with
 * BeginInvoke so that the script runs on that control's thread. Failures inside each try block are
 * logged and not passed back to the page.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Chromium;
using Chromium.WebBrowser;
using ThoughtWorks.QRCode.Codec;
using System.Drawing;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code;
using WCClient.Code.Common;

namespace WCClient.Code.JSObjects
{
    /// <summary>
    /// 转盘JS公共类
    /// </summary>
    public partial class JsInterTurntableObject:JSObject
    {
    

        #region 生成二维码

        /// <summary>
        /// 转盘活动二维码
        /// </summary>
        private void MiLuckDrawQrCodeCreate(JObject data) {
            try
            {
                string url = CheckData.Check_String(data["qrcode_url"]);
                QRCodeEncoder qrCodeEncoder = new QRCodeEncoder();
                // Byte mode encodes the URL as raw bytes, at 5 pixels per module. Error correction
                // level M lets a scanner recover roughly 15% damaged codewords.
                qrCodeEncoder.QRCodeEncodeMode = QRCodeEncoder.ENCODE_MODE.BYTE;
                qrCodeEncoder.QRCodeScale = 5;
                qrCodeEncoder.QRCodeVersion = 0;
                qrCodeEncoder.QRCodeErrorCorrect = QRCodeEncoder.ERROR_CORRECTION.M;
                Image image = (Image)qrCodeEncoder.Encode(url);
                string show_url = CImageLibrary.ToBase64(image);
                
                if (this.mydm30F23Pl.IsHandleCreated && !this.mydm30F23Pl.IsDisposed)
                {
                    mydm30F23Pl.BeginInvoke(new Action(delegate
                    {
                        // The base64 image is embedded inside single quotes, and the second
                        // callback argument is always 0.
                        this.mydm30F23Pl.Chromium.ExecuteJavascript(string.Format("OnCreatQRCodeSuccess('{0}','{1}');", "data:image/jpeg;base64," + show_url, 0));
                    }));
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("MiLuckDrawQrCodeCreate:" + "数据处理发生异常" + ex.ToString());
            }
        }

        /// <summary>
        /// JS转盘生成二维码接口
        /// </summary>
        private void InterQRCodeCreate(JObject data)
        {
            // These reads run before the try block, so the catch below covers only encoding,
            // drawing, saving and the callback.
            string url = CheckData.Check_String(data["url"]);
            int width = CheckData.Check_Int(data["width"]);
            int height = CheckData.Check_Int(data["height"]);
            string savefile = CheckData.Check_String(data["savepath"]); //保存路径
            int index = CheckData.Check_Int(data["index"]);
            try
            {
                QRCodeEncoder qrCodeEncoder = new QRCodeEncoder();
                qrCodeEncoder.QRCodeEncodeMode = QRCodeEncoder.ENCODE_MODE.BYTE;
                qrCodeEncoder.QRCodeScale = 5;
                qrCodeEncoder.QRCodeVersion = 0;
                qrCodeEncoder.QRCodeErrorCorrect = QRCodeEncoder.ERROR_CORRECTION.M;
                //先生成二维码
                System.Drawing.Image code = (System.Drawing.Image)qrCodeEncoder.Encode(url);
                //把二维码放大成width*height, 直接用画的来做其实只是把二维码进行放大
                System.Drawing.Bitmap map = new System.Drawing.Bitmap(width, height);
                System.Drawing.Graphics gra = System.Drawing.Graphics.FromImage(map);
                gra.DrawImage(code, 0, 0, width, height);
                // An index of 0 saves as JPEG; any other value, such as 1, saves as PNG.
                map.Save(savefile, index == 0 ? System.Drawing.Imaging.ImageFormat.Jpeg : System.Drawing.Imaging.ImageFormat.Png);
                code.Dispose();
                gra.Dispose();
                if (this.mydm30F23Pl.IsHandleCreated && !this.mydm30F23Pl.IsDisposed)
                {
                    // AQqm3k2duIC is queued without arguments, so the page gets no path or size
                    // back from this call.
                    mydm30F23Pl.BeginInvoke(new Action(this.AQqm3k2duIC));
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("InterQRCodeCreate:" + "数据处理发生异常" + ex.ToString());
            }
        }

        #endregion

        #region 抽取手机号

        /// <summary>
        /// 获取抽奖手机号
        /// </summary>
        private void InterGetLuckDrawPhoneNum(JObject data)
        {
            Dictionary<string, string> json = new Dictionary<string, string>();
            JObject jsondata = null;
            string result = string.Empty;
            bool success = false;
            string show_url = string.Empty;
            try
            {
                json.Add("mobile", CheckData.Check_String(data["mobile"]));
                // Sends the mobile number to the lottery endpoint, with an empty string as the
                // third argument.
                result = this.UKgm39aAsDp("wd.mi.lottery.user.lottery.act/v1.0", json, "");
                success = false;
                jsondata = null;
                show_url = string.Empty;
                // A reply of exactly "error" or "null" skips parsing, leaving success false and
                // the message empty.
                if (string.Compare("error", result) != 0 && string.Compare("null", result) != 0)
                {
                    jsondata = JsonConvert.DeserializeObject(result) as JObject;
                    if (CheckData.Check_Bool(jsondata["success"]))
                    {
                        success = true;
                    }
                    else
                    {
                        // On a failed lottery call, the service's msg text is what the page
                        // receives as the message.
                        show_url = CheckData.Check_String(jsondata["msg"]);
                    }
                }
                if (this.mydm30F23Pl.IsHandleCreated && !this.mydm30F23Pl.IsDisposed)
                {
                    mydm30F23Pl.BeginInvoke(new Action(delegate
                    {
                        // The bool is formatted as True or False inside quotes, so the page gets a
                        // string. JsonConvert.ToString with a single quote builds an escaped
                        // literal, for example 'It\'s', so {1} needs no extra quotes.
                        this.mydm30F23Pl.Chromium.ExecuteJavascript(string.Format("GetPhoneNumSuccess('{0}',{1},'{2}');", success, JsonConvert.ToString(show_url, '\''), 0));
                    }));
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("InterGetLuckDrawPhoneNum:" + "数据处理发生异常" + ex.ToString());
            }
        }

        #endregion
    }
}
