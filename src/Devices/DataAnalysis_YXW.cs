/*
 * Sends values taken from a JObject as request parameters through the main form's MiniHttpRequest,
 * parses the JSON reply and reports the result to the embedded Chromium browser. Both handlers
 * follow the same path: build the parameter dictionary, send, decide success, then queue the
 * browser calls onto the UI thread with BeginInvoke. Any exception thrown before that point, such
 * as from a missing input key, is logged, and no browser callback runs.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code.Common;
using WCClient.Forms;
using Net.HtmlUI;
using Chromium.WebBrowser;
using Chromium;

namespace WCClient.Devices
{
    partial class DataAnalysis_YXW : JSObject
    {
        //提交多项数据并回调到浏览器
        private void SendDetailRequest(JObject obj)
        {
            String response;
            Dictionary<string, string> param;
            try
            {
                param = new Dictionary<string, string>();
                param.Add("<param_a>", obj["<param_a>"].ToString());
                param.Add("<param_b>", obj["<param_b>"].ToString());
                // The value is read from a different key than the one it is sent under.
                param.Add("<param_c>", obj["<param_c_source>"].ToString());
                param.Add("<param_d>", obj["<param_d>"].ToString());
                // The cast requires mainForm to be a frmSetting. Otherwise it throws
                // InvalidCastException, which the catch below logs.
                response = ((WCClient.Forms.frmSetting)mainForm).MiniHttpRequest("<detail_request_url>", param, "", "");

                bool success = false;
                JObject json = null;
                // A "cancel" reply is never parsed and leaves success false, so the error callback
                // runs.
                if (string.Compare(response, "cancel") != 0)
                {
                    json = JsonConvert.DeserializeObject<JObject>(response);
                    // Success is set only when Check_Bool returns false for the status value.
                    if (!CheckData.Check_Bool(json["<status_key>"]))
                        success = true;
                }

                // The request may finish after the form has closed. In that case the result is
                // dropped, because BeginInvoke needs a live window handle.
                if (!mainForm.IsHandleCreated || mainForm.IsDisposed)
                    return;
                // BeginInvoke returns at once, so exceptions raised inside this lambda happen on
                // the UI thread and are not caught by the catch block below.
                mainForm.BeginInvoke(new Action(() =>
                {
                    if (success)
                    {
                        mainForm.Chromium.ExecuteJavascript("<success_js_prefix>" + LN8K0GDVoautjanoaK.ut9Du2WVWKguLglrjN.TumJ0fsBDN() + ");");
                        mainForm.Chromium.Browser.GetFrame("_yxw_ui").ExecuteJavaScript("<detail_frame_script>");
                    }
                    else
                    {
                        mainForm.Chromium.ExecuteJavascript("window.err(" + LN8K0GDVoautjanoaK.ut9Du2WVWKguLglrjN.HoM6G6wN0S() + ");");
                    }
                }));
            }
            catch (Exception ex)
            {
                // Logs the full exception text, including the stack trace.
                LogHelper.Log("数据服务中心_云享五(DataAnalysis_YXW.SendDetailRequest)：" + ex.ToString());
            }
        }

        //提交单项数据并回调到浏览器
        private void SendSimpleRequest(JObject obj)
        {
            String response;
            Dictionary<string, string> param;
            try
            {
                param = new Dictionary<string, string>();
                param.Add("<param_a>", obj["<param_a>"].ToString());
                // Same flow as SendDetailRequest, but only one parameter is sent.
                response = ((WCClient.Forms.frmSetting)mainForm).MiniHttpRequest("<simple_request_url>", param, "", "");

                bool success = false;
                JObject json = null;
                if (string.Compare(response, "cancel") != 0)
                {
                    json = JsonConvert.DeserializeObject<JObject>(response);
                    if (!CheckData.Check_Bool(json["<status_key>"]))
                        success = true;
                }

                // Same closed-form guard as in SendDetailRequest.
                if (!mainForm.IsHandleCreated || mainForm.IsDisposed)
                    return;
                mainForm.BeginInvoke(new Action(() =>
                {
                    if (success)
                    {
                        mainForm.Chromium.ExecuteJavascript("<success_js_prefix>" + LN8K0GDVoautjanoaK.ut9Du2WVWKguLglrjN.TumJ0fsBDN() + ");");
                        mainForm.Chromium.Browser.GetFrame("_yxw_ui").ExecuteJavaScript("<simple_frame_script>");
                    }
                    else
                    {
                        mainForm.Chromium.ExecuteJavascript("window.err(" + LN8K0GDVoautjanoaK.ut9Du2WVWKguLglrjN.HoM6G6wN0S() + ");");
                    }
                }));
            }
            catch (Exception ex)
            {
                LogHelper.Log("数据服务中心_云享五(DataAnalysis_YXW.SendSimpleRequest)：" + ex.ToString());
            }
        }
    }
}
