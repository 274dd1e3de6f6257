/*
 * Callbacks that steer the embedded Chromium browser held by yf5mdDNX8we, which every method here
 * uses. Most of them point the page at one of several ConstData URLs by running a window.location
 * script. The calendar, tab and group callbacks first call CefWinForm.BrowserOffLine() in that
 * script and then send another ConstData script to the frame named "main". fnWXKF_GetQRURL builds
 * a QR code image from the "openid" value off the calling thread, turns it into Base64 and hands
 * it to a page script on the UI thread.
 */
using System;
using Chromium.WebBrowser;
using Net.HtmlUI;
using Chromium.Event;
using System.Web;
using Chromium.Remote.Event;


using NPOI.XSSF.UserModel;
using NPOI.HSSF.UserModel;
using System.Windows.Forms;

using Newtonsoft.Json.Linq;
using Newtonsoft.Json;


using WCClient.Code.Common;

using System.Drawing;
using WCClient.Code.Space;
using ThoughtWorks.QRCode.Codec;

namespace WCClient.Code.JSObjects
{
    public partial class JsWXKFObject : JSObject
    {

        #region javascript回调方法
        private void fnWXKF_OpenUrl()
        {
            // Navigation happens inside the page by assigning window.location from JavaScript,
            // with the URL wrapped in single quotes.
            yf5mdDNX8we.Chromium.ExecuteJavascript("window.location='" + ConstData.CEF_URL_WEIXINKEFU + "'");
        }

        private void fnWXKF_OpenUrl_For_All_Calendar()
        {
            yf5mdDNX8we.Chromium.ExecuteJavascript("CefWinForm.BrowserOffLine();window.location='" + ConstData.CEF_URL_WEIXINKEFU_CALENDAR + "'");
            // This script goes to the "main" frame right after the navigation script is issued;
            // nothing here waits for the new page to load first.
            yf5mdDNX8we.Chromium.Browser.GetFrame("main").ExecuteJavaScript(ConstData.JO_JSQIAOBJECT_METHOD_WXKF_CALENDAR);
        }


        private void fnWXKF_InitStatus()
        {
            // Same target URL as fnWXKF_OpenUrl, as are fnWXKF_Load_Again, fnWXKF_Load_Finished,
            // fnWXKF_Reload, fnWXKF_GoBack and fnWXKF_Refresh.
            yf5mdDNX8we.Chromium.ExecuteJavascript("window.location='" + ConstData.CEF_URL_WEIXINKEFU + "'");
        }

        /// <summary>
        /// 重得企业目录列表
        /// </summary>
        private void fnWXKF_Get_userList()
        {
            yf5mdDNX8we.Chromium.ExecuteJavascript("window.location='" + ConstData.CEF_URL_WEIXINKEFU_USERLIST + "'");
        }

        private void fnWXKF_OpenUrl_Setting()
        {
            yf5mdDNX8we.Chromium.ExecuteJavascript("window.location='" + ConstData.CEF_URL_WEIXINKEFU_SETTING + "'");
        }
        
        private void fnWXKF_Load_Again()
        {
            yf5mdDNX8we.Chromium.ExecuteJavascript("window.location='" + ConstData.CEF_URL_WEIXINKEFU + "'");
        }

        private void fnWXKF_SetTab()
        {
            yf5mdDNX8we.Chromium.ExecuteJavascript("CefWinForm.BrowserOffLine();window.location='" + ConstData.CEF_URL_WEIXINKEFU_TAB + "'");
            // The "main" frame gets the tab script right after BrowserOffLine and the navigation
            // are issued, in the same order as the calendar and group callbacks.
            yf5mdDNX8we.Chromium.Browser.GetFrame("main").ExecuteJavaScript(ConstData.JO_JSQIAOBJECT_METHOD_WXKF_EIDTURL);
        }

        private void fnWXKF_Load_Finished()
        {
            yf5mdDNX8we.Chromium.ExecuteJavascript("window.location='" + ConstData.CEF_URL_WEIXINKEFU + "'");
        }

        private void fnWXKF_OpenUrl_Message()
        {
            yf5mdDNX8we.Chromium.ExecuteJavascript("window.location='" + ConstData.CEF_URL_WEIXINKEFU_MESSAGE + "'");
        }

        private void fnWXKF_OpenUrl_Page()
        {
            // string.Format fills the page URL template's placeholder with WXKF_PAGE_NAME before
            // it is quoted into the script.
            yf5mdDNX8we.Chromium.ExecuteJavascript("window.location='" + string.Format(ConstData.CEF_URL_WEIXINKEFU_PAGE, ConstData.WXKF_PAGE_NAME) + "'");
        }

        private void fnWXKF_Reload()
        {
            yf5mdDNX8we.Chromium.ExecuteJavascript("window.location='" + ConstData.CEF_URL_WEIXINKEFU + "'");
        }

        private void fnWXKF_GoBack()
        {
            yf5mdDNX8we.Chromium.ExecuteJavascript("window.location='" + ConstData.CEF_URL_WEIXINKEFU + "'");
        }

        private void fnWXKF_Refresh()
        {
            yf5mdDNX8we.Chromium.ExecuteJavascript("window.location='" + ConstData.CEF_URL_WEIXINKEFU + "'");
        }

        private void fnWXKF_OpenUrl_For_All_Group()
        {
            yf5mdDNX8we.Chromium.ExecuteJavascript("CefWinForm.BrowserOffLine();window.location='" + ConstData.CEF_URL_WEIXINKEFU_GROUP + "'");
            // Same two-step pattern as the calendar callback, with the group URL and group script.
            yf5mdDNX8we.Chromium.Browser.GetFrame("main").ExecuteJavaScript(ConstData.JO_JSQIAOBJECT_METHOD_WXKF_GROUP);
        }

        /// <summary>
        /// 得到生成二维码
        /// </summary>
        /// <param name="data"></param>
        private void fnWXKF_GetQRURL(JObject data)
        {
            // Delegate BeginInvoke runs the encoding on a thread-pool thread with no completion
            // callback, so the caller returns at once and errors surface only through the catch
            // below.
            new Action(delegate
            {
                string show_url = null;
                try
                {
                    //生成图片
                    string sendOpenId = (string)CheckData.Check_String(data["openid"]);
                    QRCodeEncoder encoder;
                    encoder = new QRCodeEncoder();
                    // Byte mode encodes the openid text as raw bytes; scale 5 draws each module as
                    // 5 by 5 pixels; error correction level M lets roughly 15% of the code be
                    // restored.
                    encoder.QRCodeEncodeMode = QRCodeEncoder.ENCODE_MODE.BYTE;
                    encoder.QRCodeScale = 5;
                    encoder.QRCodeVersion = 0;
                    encoder.QRCodeErrorCorrect = QRCodeEncoder.ERROR_CORRECTION.M;
                    Image image;

                    image = encoder.Encode(sendOpenId);

                    // The Base64 text is later placed into a JavaScript format string, so it must
                    // be a form the page script can take as an image source.
                    show_url = CImageLibrary.ToBase64(image);

                    // Control.BeginInvoke throws when the window handle is missing or disposed, so
                    // in that case the image is dropped and the page gets nothing.
                    if (!yf5mdDNX8we.IsHandleCreated || yf5mdDNX8we.IsDisposed)
                    {
                        return;
                    }
                    // The frame is reached from the UI thread by marshalling through BeginInvoke
                    // instead of from this worker thread.
                    yf5mdDNX8we.BeginInvoke(new Action(delegate
                    {
                        yf5mdDNX8we.Chromium.Browser.GetFrame("main").ExecuteJavaScript(string.Format(ConstData.JS_STARTWEI_METHOD_CHATQR_SHOW_IMAGE, show_url));
                    }));
                }
                catch (Exception ex)
                {
                    // Any failure while encoding or posting is only logged, and the page receives
                    // no image.
                    LogHelper.Log("创建二维码出错" + ex.ToString());
                }
            }).BeginInvoke(null, null);
        }

        #endregion

    }
}
