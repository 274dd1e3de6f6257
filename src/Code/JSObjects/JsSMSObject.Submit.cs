/*
 * Sends SMS form data from the page to a server through the main form's HTTP helper, parses the
 * JSON reply, and reports the result in the embedded Chromium browser by running script built from
 * SmsTips messages. The request and parsing run on the caller's thread, and the script calls are
 * queued onto the UI thread with BeginInvoke. ShowSendResult builds the same kind of success or
 * failure script from a flag and a parsed reply that its caller supplies.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Web;
using Chromium;
using Chromium.WebBrowser;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace WCClient.Code.JSObjects
{
    public partial class JsSMSObject : JSObject
    {
        /// <summary>
        /// Errors from the request or from parsing are logged and swallowed, so the page gets no
        /// tip when they occur before the UI work is queued.
        /// </summary>
        private void SubmitSmsData(Newtonsoft.Json.Linq.JObject data)
        {
            Newtonsoft.Json.Linq.JObject jData = null;
            bool success = false;
            string strResult = null;
            try
            {
                Dictionary<string, string> dictParams = new Dictionary<string, string>();
                // The compact JSON is URL-encoded so it can travel as one parameter value.
                dictParams.Add("", HttpUtility.UrlEncode(JsonConvert.SerializeObject(data, Formatting.None)));
                strResult = mainForm.ClientSmsHttpRequest("", "", dictParams, "");

                if (string.Compare("", strResult) != 0)
                {
                    // If the reply is valid JSON but not an object, the cast yields null and the
                    // indexing below throws, which lands in the catch.
                    jData = Newtonsoft.Json.JsonConvert.DeserializeObject(strResult) as Newtonsoft.Json.Linq.JObject;
                    if (!Code.Common.CheckData.Check_Bool(jData[""]))
                    {
                        success = true;
                    }
                }

                // BeginInvoke needs a live window handle, so the UI update is skipped once the
                // form is gone or not yet created.
                if (mainForm.IsHandleCreated && !mainForm.IsDisposed)
                {
                    // The lambda reads the captured success and jData later on the UI thread;
                    // neither changes after this point.
                    mainForm.BeginInvoke(new Action(() =>
                    {
                        if (success)
                        {
                            mainForm.Chromium.ExecuteJavascript("" + SmsTips.SubmitSuccessTip() + "");
                            mainForm.Chromium.Browser.GetFrame("").ExecuteJavaScript("");
                        }
                        else
                        {
                            // With no parsed reply, strCode is null, and string.Compare ranks null
                            // below any string, so no code matches and FailedTip is kept.
                            string strCode = jData == null ? null : Code.Common.CheckData.Check_String(jData[""]);
                            string strTip = SmsTips.FailedTip();
                            // These checks do not exclude each other, so when more than one
                            // matches, the last matching tip wins.
                            if (string.Compare(strCode, "") == 0)
                            {
                                strTip = SmsTips.FirstCodeTip();
                            }
                            if (string.Compare(strCode, "") == 0)
                            {
                                strTip = SmsTips.SecondCodeTip();
                            }
                            if (string.Compare(strCode, "") == 0)
                            {
                                strTip = SmsTips.ThirdCodeTip();
                            }
                            mainForm.Chromium.ExecuteJavascript("" + strTip + "");
                        }
                    }));
                }
            }
            catch (Exception exp)
            {
                Code.Common.LogHelper.Log("请求函数：" + exp.ToString());
            }
        }

        /// <summary>
        /// Unlike SubmitSmsData, this method calls the browser directly and does not marshal onto
        /// the UI thread itself.
        /// </summary>
        private void ShowSendResult(bool success, Newtonsoft.Json.Linq.JObject jData)
        {
            if (success)
            {
                mainForm.Chromium.ExecuteJavascript("" + SmsTips.SendSuccessTip() + "");
                mainForm.Chromium.Browser.GetFrame("").ExecuteJavaScript("");
            }
            else
            {
                // As above, a null reply gives a null code and leaves the generic failure tip.
                string strCode = jData == null ? null : Code.Common.CheckData.Check_String(jData[""]);
                string strTip = SmsTips.FailedTip();
                if (string.Compare(strCode, "") == 0)
                {
                    strTip = SmsTips.FirstCodeTip();
                }
                if (string.Compare(strCode, "") == 0)
                {
                    strTip = SmsTips.SecondCodeTip();
                }
                if (string.Compare(strCode, "") == 0)
                {
                    strTip = SmsTips.ThirdCodeTip();
                }
                mainForm.Chromium.ExecuteJavascript("" + strTip + "");
            }
        }
    }
}
