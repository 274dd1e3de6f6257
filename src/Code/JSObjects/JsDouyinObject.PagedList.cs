/*
 * Sends a paged-list request built from fields of a page-supplied object through the browser's
 * HTTP helper, then reports the outcome to the embedded Chromium page by running script.
 * LoadPagedList also derives a page count from the response total and the requested page size
 * before reporting. ShowDistributionResult reports a separately produced result the same way but
 * calls the browser directly, without BeginInvoke.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Chromium.WebBrowser;
using Net.HtmlUI;
using WCClient.Code.Common;

namespace WCClient.Code.JSObjects
{
    public partial class JsDouyinObject: JSObject
    {
        /// <summary>
        /// On success, the serialized object is embedded in script run on the "main" frame; on
        /// failure, the message from MessageHelper is shown and a second script runs on that frame.
        /// </summary>
        private void ShowDistributionResult(bool success, JObject jobj)
        {
            if (success)
            {
                browser.Chromium.Browser.GetFrame("main").ExecuteJavaScript("S394138" + JsonConvert.SerializeObject(jobj) + ")");
            }
            else
            {
                browser.Chromium.ExecuteJavascript("S43056" + MessageHelper.GetMessage() + ")");
                browser.Chromium.Browser.GetFrame("main").ExecuteJavaScript("S391976");
            }
        }

        private void LoadPagedList(JObject obj)
        {
            bool success = false;
            try
            {
                Dictionary<string, string> dic = new Dictionary<string, string>();
                // A missing key makes ToString throw on null, so the catch block logs it and no
                // script runs.
                dic.Add("S9410", obj["S9410"].ToString());
                dic.Add("S392776", obj["S392776"].ToString());
                dic.Add("S59376", obj["S59376"].ToString());
                dic.Add("S394188", obj["S394188"].ToString());
                dic.Add("S8364", obj["S8364"].ToString());
                string str = browser.DoYinHttpRequest("S394206", dic, "");
                JObject jobj = null;
                if (!string.IsNullOrEmpty(str))
                {
                    obj = JsonConvert.DeserializeObject<JObject>(str);
                    // Success needs a parsed response whose flag field checks false; an empty
                    // response leaves success false.
                    if (obj != null && !CheckData.Check_Bool(obj["S27622"]))
                    {
                        if (obj["S27676"] != null)
                        {
                            jobj = new JObject();
                            jobj = JsonConvert.DeserializeObject<JObject>(obj["S27676"].ToString());
                            // Ceiling division: a total of 45 with page size 10 gives 4 with
                            // remainder 5, so 5 pages.
                            int pages = CheckData.Check_Int(jobj["S65190"]) / CheckData.Check_Int(dic["S59376"]);
                            int rest = CheckData.Check_Int(jobj["S65190"]) % CheckData.Check_Int(dic["S59376"]);
                            if (rest > 0)
                            {
                                pages++;
                            }
                            jobj.Add("S117090", pages);
                        }
                        // Success is set even without the data field, so jobj stays null and
                        // serializes as "null".
                        success = true;
                    }
                }
                // BeginInvoke needs a live window handle, so nothing is reported once the control
                // is gone.
                if (browser.IsHandleCreated && !browser.IsDisposed)
                {
                    browser.BeginInvoke(new Action(() =>
                    {
                        if (success)
                        {
                            browser.Chromium.Browser.GetFrame("main").ExecuteJavaScript("S394278" + JsonConvert.SerializeObject(jobj) + "S702");
                        }
                        else
                        {
                            browser.Chromium.ExecuteJavascript("S43056" + MessageHelper.GetMessage() + ")");
                        }
                    }));
                }
            }
            catch (Exception ex)
            {
                // Failures here are only logged, so the page receives no message.
                LogHelper.Log("S394226" + ex.ToString());
            }
        }
    }
}
