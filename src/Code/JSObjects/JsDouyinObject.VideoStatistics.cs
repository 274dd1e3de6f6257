/*
 * Each method reads fields from a JSON object, posts them through mainForm.DoYinHttpRequest, and
 * parses the JSON reply. A reply counts as a success only when its flag field checks false under
 * CheckData.Check_Bool. The result is then handed to the UI thread with BeginInvoke, but only
 * while the form has a handle and is not disposed. Account submission ends by running script in
 * the browser. Statistics loading first turns a range value into start and end bounds, and it adds
 * a page count to the reply. Any exception is logged, and no UI callback happens in that case.
 */
#pragma warning disable 0108,0114,1591
using System;

namespace WCClient.Code.JSObjects {
    using System.Collections.Generic;
    using System.Windows.Forms;
    using System.Web;
    using Chromium;
    using Chromium.Remote;
    using Chromium.Remote.Event;
    using Chromium.WebBrowser;
    using Net.HtmlUI;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using WCClient.Code.Common;

    public partial class JsDouyinObject : Chromium.WebBrowser.JSObject {

        /// <summary>
        /// A missing key makes obj[...] null, so ToString throws; the catch logs it and the UI gets
        /// no result.
        /// </summary>
        private void SubmitDouyinAccount(JObject obj)
        {
            bool success = false;
            try
            {
                Dictionary<string, string> post_data = new Dictionary<string, string>();
                post_data.Add("str_9410", obj["str_9410"].ToString());
                // Only this field is HTML-encoded before sending, and it is set through the
                // indexer rather than Add.
                post_data["str_8346"] = HttpUtility.HtmlEncode(obj["str_8346"].ToString());
                post_data.Add("str_36036", Config.OperatorID.ToString());
                post_data.Add("str_391072", obj["str_391072"].ToString());
                post_data.Add("str_394334", obj["str_394334"].ToString());

                string ret_text = mainForm.DoYinHttpRequest("str_394358", post_data, "");
                if (!string.IsNullOrEmpty(ret_text))
                {
                    obj = JsonConvert.DeserializeObject<JObject>(ret_text);
                    // An empty reply, an unparsable reply or a true flag all leave success false.
                    if (obj != null && !CheckData.Check_Bool(obj["str_27622"]))
                    {
                        success = true;
                    }
                }

                // BeginInvoke on a form without a handle throws, so this guard skips the callback
                // instead; success is captured by the lambda.
                if (mainForm.IsHandleCreated && mainForm.IsDisposed == false)
                {
                    mainForm.BeginInvoke(new Action(() => ShowSubmitResult(success)));
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("str_394394" + ex.ToString());
            }
        }

        /// <summary>
        /// Runs on the UI thread. On success, script runs in the main page and in one named frame;
        /// on failure, only in the main page.
        /// </summary>
        private void ShowSubmitResult(bool success)
        {
            if (success)
            {
                mainForm.Chromium.ExecuteJavascript("str_119420" + MessageTexts.Default.GetSuccessText() + "str_8526");
                mainForm.Chromium.Browser.GetFrame("str_19246").ExecuteJavaScript("str_394462");
            }
            else
            {
                mainForm.Chromium.ExecuteJavascript("str_43056" + MessageTexts.Default.GetFailureText() + "str_8526");
            }
        }

        private void LoadDouyinVideoStatistics(JObject obj)
        {
            bool success = false;
            try
            {
                Dictionary<string, string> post_data = new Dictionary<string, string>();
                post_data.Add("str_392776", obj["str_392776"].ToString());
                post_data.Add("str_59376", obj["str_59376"].ToString());
                post_data.Add("str_9410", obj["str_9410"].ToString());
                post_data.Add("str_391072", obj["str_391072"].ToString());
                post_data.Add("str_24464", obj["str_24464"].ToString());
                post_data.Add("str_42374", obj["str_42374"].ToString());
                post_data.Add("str_8346", obj["str_8346"].ToString());

                // Two range values mean the last 7 days and one means the last 30 days. Any other
                // value is split on ';' as start and end, and the end bound is set one day after
                // the given end. A value with no ';' makes dates[1] throw, and the catch logs it.
                if (!string.IsNullOrEmpty(post_data["str_42374"]))
                {
                    string range = post_data["str_42374"];
                    DateTime now = DateTime.Now;
                    if (range == "str_17908" || range == "str_188078")
                    {
                        post_data["str_394516"] = now.AddDays(-7).ToString("str_157430");
                        post_data["str_13994"] = now.ToString("str_157430") + "str_394530";
                    }
                    else if (range == "str_394552")
                    {
                        post_data["str_394516"] = now.AddDays(-30).ToString("str_157430");
                        post_data["str_13994"] = now.ToString("str_157430") + "str_394530";
                    }
                    else
                    {
                        string[] dates = range.Split(new char[] { ';' });
                        post_data["str_394516"] = Convert.ToDateTime(dates[0]).ToString("str_157430");
                        post_data["str_13994"] = Convert.ToDateTime(dates[1]).AddDays(1).ToString("str_157430");
                    }
                    // The raw range is dropped so that only the derived bounds are posted.
                    post_data.Remove("str_42374");
                }

                string ret_text = mainForm.DoYinHttpRequest("str_394560", post_data, "");
                // Stays null unless the reply succeeds, so the callback gets null together with
                // false.
                JObject jobj = null;
                if (!string.IsNullOrEmpty(ret_text))
                {
                    obj = JsonConvert.DeserializeObject<JObject>(ret_text);
                    if (obj != null && !CheckData.Check_Bool(obj["str_27622"]))
                    {
                        // The page count rounds up: a total of 45 with a page size of 20 gives
                        // 45/20+1 = 3 pages, while a total of 40 gives 2. A page size of 0 throws
                        // DivideByZeroException, which is caught and logged.
                        long total = Convert.ToInt64(obj["str_27676"]["str_65190"]);
                        long page_size = Convert.ToInt64(post_data["str_59376"]);

                        jobj = new JObject();
                        jobj["str_69438"] = obj["str_27676"]["str_69438"];
                        jobj["str_65190"] = total;
                        jobj["str_392776"] = post_data["str_392776"];
                        jobj["str_59376"] = post_data["str_59376"];

                        if (total % page_size != 0)
                        {
                            jobj["str_204502"] = total / page_size + 1;
                        }
                        else
                        {
                            jobj["str_204502"] = total / page_size;
                        }
                        success = true;
                    }
                }

                if (mainForm.IsHandleCreated && mainForm.IsDisposed == false)
                {
                    // The same guard as for submission applies, so a closed form receives nothing.
                    mainForm.BeginInvoke(new Action(() => ShowVideoStatistics(jobj, success)));
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("str_394584" + ex.ToString());
            }
        }
    }
}
