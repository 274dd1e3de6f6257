/*
 * Bridges three payment-code requests from page script to a server API and reports the outcome
 * back into the browser. Each method copies fields from the incoming JObject into a parameter
 * dictionary, sends it through frmSetting.MiniHttpRequest to a DataApi endpoint, and treats the
 * call as successful when CheckData.Check_Bool on the JSON "error" field is false. The result is
 * then marshalled onto the form's UI thread with BeginInvoke, where script runs in the main frame
 * or the "payframe_" frame: QRCodeReady on success, QRCodeComplete on failure. Exceptions are only
 * logged, so the page receives no callback when one occurs.
 */
using System;
using Chromium;
using System.Runtime;
using System.Windows.Forms;
using Chromium.Event;
using Chromium.Remote;
using Chromium.WebBrowser;
using System.Collections.Generic;
using Chromium.Remote.Event;
using Net.HtmlUI;
using WCClient.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code.Common;
using System.Web;
using WCClient.Code;
using System.Media;

namespace MiniAppBridge
{
    partial class MiniAppJsBridge : JSObject
    {
        /// <summary>
        /// AlipayQueryInstall
        /// </summary>
        /// <param name="obj"></param>
        public void AlipayQueryInstall(JObject obj)
        {

            try
            {
                JObject jData = null;
                Dictionary<string, string> urlParam = new Dictionary<string, string>();
                // A missing "codeId" or "WcOrderNo" key makes ToString throw on null; the catch
                // below logs it and no script is run.
                urlParam.Add("codeId", obj["codeId"].ToString());
                urlParam.Add("WcOrderNo", obj["WcOrderNo"].ToString());
                string html = ((frmSetting)OtBm3wPiLJk).MiniHttpRequest("api/ioc/DataApi/AlipayQueryInstall", urlParam, "", "");
                jData = JsonConvert.DeserializeObject<JObject>(html);//解析数据
                // Unlike the other two methods, there is no "0" check here, so a non-JSON reply
                // throws during parsing and is only logged.
                bool success = !CheckData.Check_Bool(jData["error"]);
                // BeginInvoke requires a created handle and cannot run on a disposed form; in
                // those cases the server result is dropped without notifying the page.
                if (OtBm3wPiLJk.IsHandleCreated && !OtBm3wPiLJk.IsDisposed)
                {
                    // Queues the callback asynchronously on the UI thread; success is captured by
                    // the lambda.
                    OtBm3wPiLJk.BeginInvoke(new Action(() =>
                    {
                        if (success)
                        {
                            OtBm3wPiLJk.Chromium.ExecuteJavascript("QRCodeReady('" + LN8K0GDVoautjanoaK.ut9Du2WVWKguLglrjN.TumJ0fsBDN() + "')");
                            // Runs after QRCodeReady and clicks the first element with class
                            // J_payBtn inside payframe_; a missing element fails inside the page,
                            // not here.
                            OtBm3wPiLJk.Chromium.Browser.GetFrame("payframe_").ExecuteJavaScript("document.getElementsByClassName('J_payBtn')[0].click()");
                        }
                        else
                        {
                            OtBm3wPiLJk.Chromium.ExecuteJavascript("QRCodeComplete('" + LN8K0GDVoautjanoaK.ut9Du2WVWKguLglrjN.HoM6G6wN0S() + "')");
                        }
                    }));
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("[GetPayCodeByHtml]" + ex.ToString());
            }
        }

        public void GetPayCodeByHtml(JObject obj)
        {
            try
            {
                JObject jData = null;
                bool success = false;
                Dictionary<string, string> urlParam = new Dictionary<string, string>();
                urlParam.Add("url", obj["url"].ToString());
                string html = ((frmSetting)OtBm3wPiLJk).MiniHttpRequest("api/ioc/DataApi/GetPayCodeByHtml", urlParam, "", "");
                // A reply of exactly "0" is treated as failure without parsing, leaving success
                // false and jData null, which the success branch never touches.
                if (string.Compare("0", html) != 0)
                {
                    jData = JsonConvert.DeserializeObject(html) as JObject;//解析数据
                    success = !CheckData.Check_Bool(jData["error"]);
                }
                if (OtBm3wPiLJk.IsHandleCreated && !OtBm3wPiLJk.IsDisposed)
                {
                    OtBm3wPiLJk.BeginInvoke(new Action(() =>
                    {
                        if (success)
                        {
                            // JsonConvert.ToString turns info into a quoted, escaped script
                            // literal, so for example a"b becomes "a\"b" and quotes or newlines in
                            // the HTML cannot break the call.
                            OtBm3wPiLJk.Chromium.Browser.GetFrame("payframe_").ExecuteJavaScript("QRCodeReady(" + JsonConvert.ToString(jData["info"].ToString()) + ")");
                        }
                        else
                        {
                            // Reached both for a "0" reply and for a reply whose error flag is
                            // set.
                            OtBm3wPiLJk.Chromium.ExecuteJavascript("QRCodeComplete('" + LN8K0GDVoautjanoaK.ut9Du2WVWKguLglrjN.MQJ6C9iUfv() + "')");
                        }
                    }));
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("[GetPayCodeByHtml]" + ex.ToString());
            }
        }

        public void RequestPayCode(JObject obj)
        {
            try
            {
                JObject jData = null;
                bool success = false;
                // All four keys must be present; a missing one throws before any request is sent.
                string html = ((frmSetting)OtBm3wPiLJk).MiniHttpRequest("api/ioc/DataApi/RequestPayCode", new Dictionary<string, string>
                {
                    {
                        "price",
                       obj["price"].ToString()
                    },
                    {
                        "goods_name",
                        obj["goods_name"].ToString()
                    },
                    {
                        "custom1",
                        obj["custom1"].ToString()
                    },
                    {
                        "orderid",
                        obj["orderid"].ToString()
                    }
                }, "", "");
                // Same "0" failure rule as GetPayCodeByHtml.
                if (string.Compare(html, "0") != 0)
                {
                    jData = JsonConvert.DeserializeObject<JObject>(html);//解析数据
                    success = !CheckData.Check_Bool(jData["error"]);
                }
                if (OtBm3wPiLJk.IsHandleCreated && !OtBm3wPiLJk.IsDisposed)
                {
                    OtBm3wPiLJk.BeginInvoke(new Action(() =>
                    {
                        if (success)
                        {
                            // The HTML is handed to payframe_ first, then QRCodeReady is signalled
                            // in the main frame.
                            OtBm3wPiLJk.Chromium.Browser.GetFrame("payframe_").ExecuteJavaScript("QRCodeHtmlReady(" + JsonConvert.ToString(jData["info"].ToString()) + ")");
                            OtBm3wPiLJk.Chromium.ExecuteJavascript("QRCodeReady('" + tw.DwbYlsovBlsHGKq84u8D() + "')");
                        }
                        else
                        {
                            OtBm3wPiLJk.Chromium.ExecuteJavascript("QRCodeComplete('" + tw.aNE829ovQRwwulREpK4K() + "')");
                        }
                    }));
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("[GetPayCodeByHtml]" + ex.ToString());
            }
        }
    }
}
