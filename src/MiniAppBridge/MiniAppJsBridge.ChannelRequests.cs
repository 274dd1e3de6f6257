/*
 * Two bridge entry points run BQdm3YTNxVJ with the parameter list and status code, then use
 * BeginInvoke to move the outcome onto the UI thread of OtBm3wPiLJk. There each reports back by
 * calling RealyClick in the "MiniIndex" frame with the status code and either the result or an
 * empty string, both quoted by ToJsString. Nothing is posted once the form's handle is missing or
 * it is disposed.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Windows.Forms;

using Newtonsoft.Json;
using Chromium;
using Chromium.WebBrowser;
using Newtonsoft.Json.Linq;
using WCClient.Code.Models;

using WCClient.Code;
using System.Timers;
using WCClient.Code.Common;
using System.Resources;
using Net.HtmlUI;
using System.Security.Policy;
using System.Security.Cryptography;
using System.Data.SQLite;
using ICSharpCode.SharpZipLib.Zip;

namespace MiniAppBridge
{
    partial class MiniAppJsBridge : JSObject
    {
        public void MiniClickchannel(List<MiniParamItem> list, string statcode)
        {
            try
            {
                Tuple<bool, JToken> ret = null;

                ret = BQdm3YTNxVJ(list, statcode);

                // BeginInvoke needs a created window handle, so the result is dropped rather than
                // posted to a form that cannot take it.
                if (!OtBm3wPiLJk.IsHandleCreated || OtBm3wPiLJk.IsDisposed)
                {
                    return;
                }

                OtBm3wPiLJk.BeginInvoke((Action)delegate
                {
                    if (ret.Item2 == null)
                    {
                        // A null result shows a browser alert with the text from MQJ6C9iUfv
                        // instead of calling RealyClick.
                        OtBm3wPiLJk.Chromium.ExecuteJavascript("alert('" + LN8K0GDVoautjanoaK.ut9Du2WVWKguLglrjN.MQJ6C9iUfv() + "')");

                        return;
                    }
                    else
                    {
                        Chromium.CfxFrame frame = OtBm3wPiLJk.Chromium.Browser.GetFrame("MiniIndex");
                        // Item2 is passed as its JToken.ToString text, which Json.NET formats with
                        // indentation.
                        frame.ExecuteJavaScript("RealyClick(" + ToJsString(statcode) + "," + ToJsString(ret.Item2.ToString()) + ")");

                        return;
                    }
                });
            }
            catch (Exception ex)
            {
                // Only the request call and handle check are covered; the queued delegate runs
                // later on the UI thread, outside this catch.
                LogHelper.Log(statcode + ex.ToString());
            }
        }

        private static string ToJsString(string value)
        {
            // Null becomes ''. Quotes and backslashes are escaped, so O'Brien becomes 'O\'Brien'
            // and cannot close the literal early.
            return JsonConvert.ToString(value ?? string.Empty, '\'');
        }

        public void sendajaxrequest(List<MiniParamItem> list, string statcode)
        {
            try
            {
                Tuple<bool, JToken> ret = null;


                ret = BQdm3YTNxVJ(list, statcode);

                if (!OtBm3wPiLJk.IsHandleCreated || OtBm3wPiLJk.IsDisposed)
                {
                    return;
                }

                OtBm3wPiLJk.BeginInvoke((Action)delegate
                {
                    if (ret.Item2 != null )
                    {
                        // Item2's text is parsed again as an object to read base.code.
                        string code = (JObject.Parse(Convert.ToString(ret.Item2)))["base"]["code"].ToString();

                        // These three codes send an empty second argument to the page.
                        if(code == "cookie_check_failed" || code == "unzero_dialog" || code == "send_message_success")
                        {
                            Chromium.CfxFrame frame = OtBm3wPiLJk.Chromium.Browser.GetFrame("MiniIndex");

                            frame.ExecuteJavaScript("RealyClick(" + ToJsString(statcode) + ",'')");
                        }
                        else if((JObject.Parse(Convert.ToString(MiniAppJsBridge.AoKSoihXfeVz9G8ibqll.STR)))["message"].ToString() == "OK" && ret.Item2 != null)
                        {
                            Chromium.CfxFrame frame = OtBm3wPiLJk.Chromium.Browser.GetFrame("MiniIndex");
                            // SerializeObject gives compact JSON here, unlike the indented text
                            // MiniClickchannel passes.
                            frame.ExecuteJavaScript("RealyClick(" + ToJsString(statcode) + "," + ToJsString(JsonConvert.SerializeObject(ret.Item2)) + ")");
                        }
                        else
                        {
                            Chromium.CfxFrame frame = OtBm3wPiLJk.Chromium.Browser.GetFrame("MiniIndex");

                            frame.ExecuteJavaScript("RealyClick(" + ToJsString(statcode) + ",'')");
                        }
                    }
                    else
                    {
                        // Unlike MiniClickchannel, a null result reports an empty string rather
                        // than an alert.
                        Chromium.CfxFrame frame = OtBm3wPiLJk.Chromium.Browser.GetFrame("MiniIndex");

                        frame.ExecuteJavaScript("RealyClick(" + ToJsString(statcode) + ",'')");
                    }
                });
            }
            catch (Exception ex)
            {
                LogHelper.Log(statcode + ex.ToString());
            }


        }

    }
}
