/*
 * Uploads an image file to the server in the background and then reports the result to the hosting
 * web page on the UI thread. gxe runs the upload, records success, the measured image size and the
 * returned URL on a bnu instance, and posts that instance's Notify through BeginInvoke. Notify
 * reads act from its bnt to choose which window function to call, adding width and height for the
 * size and style actions.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Chromium;
using Chromium.WebBrowser;
using WCClient.Code.Common;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace WCClient.Code.JSObjects
{
    public partial class JsWebPluginObject : JSObject
    {
        private sealed partial class bnt
        {
            /// <summary>
            /// 上传图片并回调页面
            /// </summary>
            internal void gxe()
            {
                try
                {
                    bnu result = new bnu();
                    result.gxf = this;
                    result.size = new Size(0, 0);
                    // Only the style and size actions measure the image; for other actions size
                    // stays 0×0, and Notify reads it only for those same actions.
                    if (act == "getpicstyle" || act == "getpicfilestyle" || act == "getpicsize" || act == "getpicfilesize")
                    {
                        result.size = CImageLibrary.GetImageSize(filename);
                    }

                    // Appending the current tick count makes each request URL unique.
                    string url = Config.ServerURL + "/webhandel/fileupload.ashx?accountid=" + Config.AccountID.ToString() + "&t=" + DateTime.Now.Ticks.ToString();
                    string response = string.Empty;
                    // Files larger than Config.Pic_Normal_Size_Max are sent as compressed bytes;
                    // smaller ones are sent from the file unchanged.
                    if (fi.Length > Config.Pic_Normal_Size_Max)
                    {
                        byte[] list = CImageLibrary.CompressToBytes(filename, 50);
                        response = RequestCommon.HttpGetData(url, "GET", list, filename, (Dictionary<string, string>)null);
                    }
                    else
                    {
                        response = RequestCommon.HttpGetData(url, "GET", filename, (Dictionary<string, string>)null);
                    }

                    result.success = false;
                    JObject info = null;
                    if (response != string.Empty)
                    {
                        // A reply that is not a JSON object leaves info null, so the next indexer
                        // throws; the catch below logs it, and no callback reaches the page.
                        info = JsonConvert.DeserializeObject(response) as JObject;
                        if (!CheckData.Check_Bool(info["error"]))
                        {
                            result.success = true;
                            data.Add("url", info["data"]["url"]);
                        }
                    }

                    // Notify touches browser controls, so it is posted to the control's UI thread,
                    // and only while its handle exists and it is not disposed.
                    if (gxd.COtmNX8NpkP.IsHandleCreated && !gxd.COtmNX8NpkP.IsDisposed)
                    {
                        gxd.COtmNX8NpkP.BeginInvoke(new Action(result.Notify));
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Log("JsWebPluginObject.GetPicStyle.Error:" + ex.ToString());
                }
            }
        }

        private sealed partial class bnu
        {
            public bool success;
            public Size size;
            public bnt gxf;

            /// <summary>
            /// 将上传结果返回给页面
            /// </summary>
            internal void Notify()
            {
                if (!success)
                {
                    string message = GetUploadFailedMessage();
                    // On any failure the page gets only an alert and none of its window callbacks.
                    gxf.gxd.COtmNX8NpkP.Chromium.ExecuteJavascript("alert('" + message + "');");
                    return;
                }

                string act = gxf.act;
                string prefix = null;
                if (act == "uploadpic" || act == "upload")
                {
                    prefix = "window.uploadpic(JSON.parse('";
                }
                else if (act == "uploadheadpic" || act == "uploadhead")
                {
                    prefix = "window.uploadheadpic(JSON.parse('";
                }
                else if (act == "uploadchatpic" || act == "uploadchatimage" || act == "uploadmsgpic" || act == "uploadmsgimage" || act == "uploadgrouppic")
                {
                    prefix = "window.uploadchatpic(JSON.parse('";
                }
                else if (act == "uploadmomentpic" || act == "uploadmomentimage")
                {
                    prefix = "window.uploadmomentpic(JSON.parse('";
                }
                else if (act == "uploadmaterialpic" || act == "uploadmaterialimage" || act == "uploadarticlepic" || act == "uploadarticleimage" || act == "uploadcoverpic")
                {
                    prefix = "window.uploadmaterialpic(JSON.parse('";
                }
                else if (act == "getpicstyle" || act == "getpicfilestyle")
                {
                    gxf.data.Add("width", size.Width);
                    gxf.data.Add("height", size.Height);
                    prefix = "window.picstyle(JSON.parse('";
                }
                else if (act == "getpicsize" || act == "getpicfilesize")
                {
                    gxf.data.Add("width", size.Width);
                    gxf.data.Add("height", size.Height);
                    prefix = "window.picsize(JSON.parse('";
                }

                // An act that matches none of the branches leaves prefix null, so nothing runs in
                // the page.
                if (prefix != null)
                {
                    CfxFrame frame = gxf.gxd.COtmNX8NpkP.Chromium.Browser.GetFrame("main");
                    string json = JsonConvert.SerializeObject(gxf.data, Formatting.None);
                    // ToString wraps json in single quotes and escapes it, so {"url":"a'b"}
                    // becomes '{"url":"a\'b"}'; Substring then drops the outer quotes, because the
                    // prefix and suffix already supply them inside JSON.parse('...').
                    string literal = JsonConvert.ToString(json, '\'');
                    frame.ExecuteJavaScript(prefix + literal.Substring(1, literal.Length - 2) + "'));");
                }
            }
        }
    }
}
